/*
 * Keeps the app running as a single tray-resident instance. OnStartup exits early when another
 * process with the same name is running. Otherwise it gives the tray icon resource a
 * NotifyIconViewModel, and the tray menu handlers either shut the app down or open the settings
 * dialog modally.
 */
using System.Windows;
using System.Windows.Controls;
using RemoteControlPlayer.Mode;

namespace RemoteControlPlayer
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private Hardcodet.Wpf.TaskbarNotification.TaskbarIcon taskbar;

        protected override void OnStartup(StartupEventArgs e)
        {
            System.Diagnostics.Process instance = System.Diagnostics.Process.GetCurrentProcess();
            //判断是否已有进程在运行
            if (System.Diagnostics.Process.GetProcessesByName(instance.ProcessName).Length > 1)
            {
                MessageBox.Show("程序已在后台运行，请勿重复运行！");
                //结束当前进程
                App.Current.Shutdown();
                // Shutdown does not end this method, so the return keeps a duplicate instance from
                // creating the tray icon or running base.OnStartup.
                return;
            }
            //通过应用程序资源查找  Taskbar 资源对象  
            taskbar = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)FindResource("Taskbar");
            //将TaskbarIcon的数据上下文设为自定义的 NotifyIconViewModel 。
            taskbar.DataContext = new NotifyIconViewModel();

            
            base.OnStartup(e);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }
        private void Set_Click(object sender, RoutedEventArgs e)
        {
            winSetting win = new winSetting();
            win.Owner = App.Current.MainWindow;//设置父窗口，保证Z轴顺序
            win.ShowDialog();
        }
    }
}
