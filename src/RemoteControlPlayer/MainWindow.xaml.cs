/*
 * Runs the player window that stays hidden until shown. On load it passes its controls to the
 * shared static hsServer object and sizes and places itself from app settings. It then checks
 * registration and collects the file paths from the video, audio, image and ppt folders beside the
 * executable. After that it opens the TCP server, wires two timers, updates autostart and joins a
 * UDP multicast group. Later, mouse movement shows the overlay controls, and a 5-second timer
 * hides them and the cursor again. The toggle handlers forward to Commands and set a switch back
 * when its command fails, and they rely on the hsServer fields filled in Window_Loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Configuration;
using RemoteControlPlayer.Mode;

namespace RemoteControlPlayer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

               
        /// <summary>
        /// Opened in Window_Loaded on the configured TcpPort and closed in OnClosing.
        /// </summary>
        private MyServerSocket myServerSocket = new MyServerSocket();        
        public List<Rectangle> listRectangles = new List<Rectangle>();
                

        public MainWindow()
        {
            InitializeComponent();
        }

        //窗体加载事件
      
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {   
            //加载窗口
            hsServer.mainWindow = this;            
            hsServer.gridPlayer = this.gridPlayer;
            hsServer.gridImage = this.gridImage;
            hsServer.tb = this.tbShow;
            hsServer.videoTitle = this.tbVideoTitle;
            hsServer.spClose = this.spClose;
            hsServer.spControl = this.spControl;
            hsServer.btnKJ = this.btnKJ;
            hsServer.btnKT = this.btnKT;
            hsServer.btnSingle = this.btnSingle;
            hsServer.btnOrder = this.btnOrder;
            //隐藏alt+tab（窗口已有句柄）
            HideAltTab();
            // The window starts hidden. BtnClose_Click and BtnCloseMainWindow_Click hide it again.
            this.Visibility = Visibility.Hidden;
            //加载配置文件
            hsServer.activationCode = ConfigurationManager.AppSettings["activationCode"];
            hsServer.AutoRun = ConfigurationManager.AppSettings["AutoRun"];                      
            // int.Parse throws if a key is missing or not an integer. Nothing here catches that,
            // so the rest of the load would be skipped.
            hsServer.TcpPort = int.Parse(ConfigurationManager.AppSettings["TcpPort"]);            
            hsServer.X = int.Parse(ConfigurationManager.AppSettings["X"]);
            hsServer.Y = int.Parse(ConfigurationManager.AppSettings["Y"]);
            hsServer.Width = int.Parse(ConfigurationManager.AppSettings["Width"]);
            hsServer.Height = int.Parse(ConfigurationManager.AppSettings["Height"]);
            hsServer.Top = ConfigurationManager.AppSettings["Topmost"];
            // The integer settings are applied directly as WPF device-independent units for
            // position and size.
            this.Left = hsServer.X;
            this.Top = hsServer.Y;
            this.Width = hsServer.Width;
            this.Height = hsServer.Height;
            // Only the exact string "1" makes the window topmost. Any other value, or a missing
            // key, leaves the default.
            if (hsServer.Top == "1") { this.Topmost = true; }
            //加载播放器
            hsServer._vp = Player;
            // Fill stretches the video to the whole player area without keeping its aspect ratio.
            Player.Stretch = System.Windows.Media.Stretch.Fill;
            //加载音频      
            hsServer.audioPlayer = Audio;
            //加载图片
            hsServer.image = image;
            image.Stretch = System.Windows.Media.Stretch.Fill;
            //验证是否合法登录
           
            if (hsServer.VerifyRegister())
            {
                this.tbShow.Visibility = Visibility.Hidden;
            }
            else
            {
                this.tbShow.Visibility = Visibility.Visible;
                //未注册时打开注册窗口
                if (new winRegiser().ShowDialog() == true) this.tbShow.Visibility = Visibility.Hidden;
            }

            //循环获取本文件目录下的指定文件夹中的所有文件---获取视频文件
            string path = AppDomain.CurrentDomain.BaseDirectory + "video";
            // Directory.GetFiles throws if the folder does not exist. The paths are appended in
            // the order the file system returns them, unsorted, and the same pattern repeats for
            // the other three folders.
            string[] files = System.IO.Directory.GetFiles(path);
            foreach (string file in files)  hsServer.listVideos.Add(file);            
           
            //循环获取本文件目录下的指定文件夹中的所有文件---获取音频文件
            string pathAudio = AppDomain.CurrentDomain.BaseDirectory + "audio";
            string[] filesAudio = System.IO.Directory.GetFiles(pathAudio);            
            foreach (string file in filesAudio) hsServer.listAudios.Add(file);
            
            //循环获取本文件目录下的指定文件夹中的所有文件---获取图片文件
            string pathImage = AppDomain.CurrentDomain.BaseDirectory + "image";
            string[] filesImage = System.IO.Directory.GetFiles(pathImage);
            foreach (string file in filesImage) hsServer.listImages.Add(file);

            //循环获取本文件目录下的指定文件夹中的所有文件---获取PPT文件
            string pathPPT = AppDomain.CurrentDomain.BaseDirectory + "ppt";
            string[] filesPPT = System.IO.Directory.GetFiles(pathPPT);
            foreach (string file in filesPPT) hsServer.listPPTs.Add(file);
            //初始化tcp服务
            myServerSocket.OpenServer(hsServer.TcpPort);
            // MoveToShow restarts this timer on each mouse move, so the overlay hides 5 seconds
            // after the last movement.
            hsServer.MouseTimer.Interval = TimeSpan.FromSeconds(5);
            hsServer.MouseTimer.Tick += MouseTimer_Tick;
            //设置regmerInput消息接收成功计时器
            hsServer.resposeTime.Interval = TimeSpan.FromMilliseconds(200);
            hsServer.resposeTime.Tick += ResposeTime_Tick;
            //加入开机启动
            try
            {
                // Only "1" adds the autostart entry. Any other value removes it, and any registry
                // exception is swallowed so loading goes on.
                if (hsServer.AutoRun == "1")
                {
                    // Assembly.Location gives the full path of the running assembly's file.
                    string AppLocate = this.GetType().Assembly.Location;
                    RegeditHelper.AutoRun("RemoteControlPlayer", AppLocate);
                }
                else
                {
                    RegeditHelper.RemoveAutoRun("RemoteControlPlayer");
                }
            }
            catch (Exception)
            {

            }
            //发起UDP广播组加入消息，搜索服务端
            hsServer.udpMulticast = new UdpMulticast();            
            hsServer.udpMulticast.JoinMulticastGroup();
        }
        //当regmerInput消息接收成功计时器触发时
        private void ResposeTime_Tick(object sender, EventArgs e)
        {
            // Stopping here makes the timer one-shot until it is started again.
            hsServer.isRespose = true;
            hsServer.resposeTime.Stop();
        }

  
        //当5秒倒计时到鼠标消失后：
        private void MouseTimer_Tick(object sender, EventArgs e)
        {
            // The overlay is hidden only while the window is visible. The timer stops in both
            // cases, so it stays idle until MoveToShow starts it.
            if (this.Visibility == Visibility.Visible)
            {
                System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.None);
                spClose.Visibility = Visibility.Hidden;
                spControl.Visibility = Visibility.Hidden;
                tbVideoTitle.Visibility = Visibility.Hidden;
            }
            hsServer.MouseTimer.Stop();            
        }
        //当窗体关闭时执行的事件
        protected override void OnClosing(CancelEventArgs e)
        {
            // An exception from any step skips the steps after it, base.OnClosing included, and is
            // swallowed.
            try
            {
            //容错处理
            hsServer._vp.Dispose();
            hsServer.audioPlayer.Dispose();
            myServerSocket.CloseServer();
            hsServer.udpMulticast.RemoveMulticastGroup();
            base.OnClosing(e);
            }
            catch (Exception)
            {
               
            }
        }
        //鼠标点击进度条
        private void ProgressBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The value becomes the click position as a fraction of the bar width. For example, a
            // click at x=150 on a 300-wide bar gives 0.5.
            float px = (float)e.GetPosition(ProgressBar).X;
            float wid = (float)ProgressBar.ActualWidth;
            float v = px / wid;
            ProgressBar.Value = v;
        }
      
        /// <summary>
        /// WS_EX_TOOLWINDOW marks a tool window, which Windows leaves out of the taskbar and the
        /// Alt+Tab list.
        /// </summary>
        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080
        }

        /// <summary>
        /// Index -20 selects the window's extended style for GetWindowLong and SetWindowLong.
        /// </summary>
        public enum GetWindowLongFields
        {          
            GWL_EXSTYLE = (-20)
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);
        /// <summary>
        /// SetWindowLongPtr is an export of 64-bit user32 only, so the 32-bit path below calls
        /// SetWindowLong instead.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        private static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern int IntSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
        public static extern void SetLastError(int dwErrorCode);

        /// <summary>
        /// Returns the previous value of the field. Zero can be a legitimate previous value, so the
        /// last error is cleared first, and only a zero result with a nonzero error throws
        /// Win32Exception.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0;
            IntPtr result = IntPtr.Zero;
            SetLastError(0);
            // A 4-byte IntPtr means a 32-bit process.
            if (IntPtr.Size == 4)
            {
                int tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                error = Marshal.GetLastWin32Error();
                result = new IntPtr(tempResult);
            }
            else
            {
                result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = Marshal.GetLastWin32Error();
            }
            if ((result == IntPtr.Zero) && (error != 0))
            {
                throw new System.ComponentModel.Win32Exception(error);
            }
            return result;
        }

        private static int IntPtrToInt32(IntPtr intPtr)
        {
            // unchecked keeps only the low 32 bits and discards the rest without an overflow
            // exception.
            return unchecked((int)intPtr.ToInt64());
        }

        /// <summary>
        /// 隐藏alt+tab
        /// </summary>
        private void HideAltTab()
        {

            // The handle already exists because this is called from Window_Loaded.
            System.Windows.Interop.WindowInteropHelper wndHelper = new System.Windows.Interop.WindowInteropHelper(this);
            int exStyle = (int)GetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE);

            // The OR keeps every existing extended style bit and adds only the tool-window flag.
            exStyle |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            SetWindowLong(wndHelper.Handle, (int)GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);

        }

        private void main_Closed(object sender, EventArgs e)
        {
            
        }


        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Stops audio and video and rewinds both, then clears the video source. The cursor is
            // restored because MouseTimer_Tick may have hidden it.
            hsServer.audioPlayer.Stop();
            hsServer.audioPlayer.Position = 0;
            hsServer._vp.Stop();
            hsServer._vp._videoSource = null;
            hsServer._vp.Position = 0;
            hsServer.MouseTimer.Stop();
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
            this.Visibility = Visibility.Hidden;
        }

        private void grid_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {                      
            // Every mouse move over the grid shows the overlay and restarts the hide countdown.
            MoveToShow();
        }

        /// <summary>
        /// Stop followed by Start restarts the 5-second countdown from zero instead of letting an
        /// earlier one finish.
        /// </summary>
        public void MoveToShow()
        {
            hsServer.MouseTimer.Stop();            
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
            spClose.Visibility = Visibility.Visible;
            spControl.Visibility = Visibility.Visible;
            tbVideoTitle.Visibility = Visibility.Visible;
            hsServer.MouseTimer.Start();
        }
              
        /// <summary>
        /// 点击快捷按钮设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btSet_Click(object sender, RoutedEventArgs e)
        {
            winSetting winset = new winSetting();
            // Setting Owner keeps the modal settings dialog above this window.
            winset.Owner = this;
            winset.ShowDialog();            
        }

        private void Player_TimeChanged(object sender, EventArgs e)
        {
            // The format gives hours, minutes and seconds, so 1 h 2 min 3 s shows as "01:02:03".
            // The hh part holds only the hours component, 0 to 23.
            tbStartTime.Text = Player.Time.ToString(@"hh\:mm\:ss");
        }

        private void Player_LengthChanged(object sender, EventArgs e)
        {
            tbEndTime.Text = Player.Length.ToString(@"hh\:mm\:ss");
        }
        #region 停止还是播放命令区域
        /// <summary>
        /// 点击停止或播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPlay_IsOpened(object sender, RoutedEventArgs e)
        {
            // A negative currentVideoId plays number 1. Otherwise it plays currentVideoId + 1, so
            // id 2 plays 3. If Play returns false, the switch is turned back off.
            if (Commands.currentVideoId < 0)
            {
                if (!Commands.Play(1)) { btnPlay.Switch = "n"; }
            }
            else
            {
                if (!Commands.Play(Commands.currentVideoId + 1)) { btnPlay.Switch = "n"; }                
            }
        }

        private void btnPlay_IsClosed(object sender, RoutedEventArgs e)
        {
            // Turning the play switch off pauses playback.
            Commands.Pause();
        }

        private void btnSYG_IsOpened(object sender, RoutedEventArgs e)
        {
            Commands.PreviousVideo();
        }

        private void btnKT_IsOpened(object sender, RoutedEventArgs e)
        {
            // btnKT is switched off first, so btnKT and btnKJ are never on together. On
            // ReturnError the switch is turned back off.
            btnKJ.Switch = "n";
            if (Commands.CommandsMenu("startfastreverse_500_10") == Commands.ReturnError) btnKT.Switch = "n";
        }

        private void btnKT_IsClosed(object sender, RoutedEventArgs e)
        {
            // If the stop command returns ReturnError, the switch goes back to "y" to match the
            // state that did not change.
            if (Commands.CommandsMenu("stopfastreverse") == Commands.ReturnError) btnKT.Switch = "y";            
        }

        private void btnKJ_IsOpened(object sender, RoutedEventArgs e)
        {
            // Mirrors btnKT_IsOpened: it turns btnKT off, sends startspeed_500_10, and turns
            // itself back off on ReturnError.
            btnKT.Switch = "n";
            if (Commands.CommandsMenu("startspeed_500_10") == Commands.ReturnError)  btnKJ.Switch = "n";
        }

        private void btnKJ_IsClosed(object sender, RoutedEventArgs e)
        {            
            if (Commands.CommandsMenu("stopspeed") == Commands.ReturnError) btnKJ.Switch = "y";
        }

        private void btnXYG_IsOpened(object sender, RoutedEventArgs e)
        {
            Commands.NextVideo();
        }

        private void btnSingle_IsOpened(object sender, RoutedEventArgs e)
        {
            // A false result from SetRepeat turns the switch back off.
            if (!Commands.SetRepeat()) btnSingle.Switch = "n";                    
        }

        private void btnSingle_IsClosed(object sender, RoutedEventArgs e)
        {
            // A false result from SetUnRepeat turns the switch back on.
            if (!Commands.SetUnRepeat()) btnSingle.Switch = "y";
        }

        private void btnOrder_IsOpened(object sender, RoutedEventArgs e)
        {
            // The on path goes through CommandsMenu and checks for ReturnError. The off path below
            // calls UnOrderCyclePlay and checks a bool.
            if (Commands.CommandsMenu("ordercycleplay") == Commands.ReturnError) btnOrder.Switch = "n";
        }

        private void btnOrder_IsClosed(object sender, RoutedEventArgs e)
        {
            if (!Commands.UnOrderCyclePlay()) btnOrder.Switch = "y";
        }
        #endregion
        private void Player_StateChanged(object sender, Meta.Vlc.Event.MediaStateChangedEventArgs e)
        {
            // The play switch follows the player state. Any state other than Playing, such as
            // paused or stopped, shows "n", and this overrides the switch values set by the play
            // handlers.
            if (Player.State== Meta.Vlc.MediaState.Playing )
            {
                btnPlay.Switch = "y";
            }
            else
            {
                btnPlay.Switch = "n";
            }
        }

        private void BtnCloseMainWindow_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the window. Unlike BtnClose_Click, it does not stop or rewind playback.
            this.Visibility = Visibility.Hidden;
        }

        private void Player1_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // If the source is not a Rectangle, the cast gives null and the Name access
                // throws. That exception, or any from Play, is caught and shown as the "video not
                // found" message. A Rectangle with another name does nothing.
                Rectangle rectangle = e.Source as Rectangle;
                if (rectangle.Name == "Player1")
                {
                    Commands.Play(1);
                }
                else if (rectangle.Name == "Player2")
                {
                    Commands.Play(2);
                }
                else if (rectangle.Name == "Player3")
                {
                    Commands.Play(3);
                }
                else if (rectangle.Name == "Player4")
                {
                    Commands.Play(4);
                }
                else if (rectangle.Name == "Player5")
                {
                    Commands.Play(5);
                }
                else if (rectangle.Name == "Player6")
                {
                    Commands.Play(6);
                }
                else if (rectangle.Name == "Player7")
                {
                    Commands.Play(7);
                }
                else if (rectangle.Name == "Player8")
                {
                    Commands.Play(8);
                }
            }
            catch (Exception)
            {

                System.Windows.MessageBox.Show("视频不存在！");
            }
        }

        private void Player1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The highlight border moves to the hovered cell. Player n goes to row (n-1)/2, column
            // (n-1)%2, so Player5 lands at row 2, column 0. Nothing here catches an exception.
            Rectangle rectangle = e.Source as Rectangle;
            if (rectangle.Name == "Player1")
            {               
                Grid.SetRow(boder, 0);
                Grid.SetColumn(boder, 0);
            }
            else if (rectangle.Name == "Player2")
            {
                Grid.SetRow(boder, 0);
                Grid.SetColumn(boder, 1);
            }
            else if (rectangle.Name == "Player3")
            {
                Grid.SetRow(boder, 1);
                Grid.SetColumn(boder, 0);
            }
            else if (rectangle.Name == "Player4")
            {
                Grid.SetRow(boder, 1);
                Grid.SetColumn(boder, 1);
            }
            else if (rectangle.Name == "Player5")
            {
                Grid.SetRow(boder, 2);
                Grid.SetColumn(boder, 0);
            }
            else if (rectangle.Name == "Player6")
            {
                Grid.SetRow(boder, 2);
                Grid.SetColumn(boder, 1);
            }
            else if (rectangle.Name == "Player7")
            {
                Grid.SetRow(boder, 3);
                Grid.SetColumn(boder, 0);
            }
            else if (rectangle.Name == "Player8")
            {
                Grid.SetRow(boder, 3);
                Grid.SetColumn(boder, 1);
            }
        }

    }
}
