// 替身：代替 Hardcodet 的 WPF 托盘图标（NuGet 上拿不到）。它只是一个 FrameworkElement，
// 带着 App.xaml 给的右键菜单和 App 给的 DataContext，不在系统托盘里显示图标。
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// 托盘图标
    /// </summary>
    public class TaskbarIcon : FrameworkElement
    {
    }
}
