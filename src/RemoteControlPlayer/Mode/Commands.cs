/*
 * Runs remote-control commands such as play_1 or startspeed_500_10 against the main window's video
 * player, the separate audio player, the image view, one shared PowerPoint helper and the tiled
 * window, and answers each with "ok" or "error". CommandsMenu splits the text at each underscore
 * and hands the parts to one handler. Play, PreviousVideo, NextVideo, the seek timer and the
 * end-of-video handler all rely on currentVideoId, which is 0-based. isRepeat and isOrder decide
 * what happens when the player reports Ended, and the sign of speedStep records whether fast
 * forward or fast reverse is running. The static constructor subscribes to hsServer._vp, so that
 * player must already exist when Commands is first used.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Meta.Vlc;

namespace RemoteControlPlayer.Mode
{
    /// <summary>
    /// 中控命令：命令名和参数用下划线分开，如 play_1、startspeed_500_10
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// These two texts are also the replies MyServerSocket sends when it rejects a command
        /// before it reaches CommandsMenu.
        /// </summary>
        public static string ReturnSuccess = "ok";
        public static string ReturnError = "error";

        /// <summary>
        /// 最后播放的视频序号（从0开始），还没播放过为 -1
        /// </summary>
        public static int currentVideoId = -1;

        /// <summary>
        /// 单曲循环、顺序循环
        /// </summary>
        public static bool isRepeat = false;
        /// <summary>
        /// When both flags are set, Player_StateChanged tests isRepeat first, so single-video
        /// repeat wins over playing in order.
        /// </summary>
        public static bool isOrder = false;

        /// <summary>
        /// 快进快退：每隔一段时间跳 speedStep 秒，快退时为负
        /// </summary>
        public static DispatcherTimer speedTimer = new DispatcherTimer();
        /// <summary>
        /// Seconds moved on each tick, negative for reverse: startfastreverse_500_10 gives -10
        /// every half second. It is 0 before any seek, and Math.Sign(0) matches neither direction
        /// in StopSpeed.
        /// </summary>
        public static int speedStep = 0;

        /// <summary>
        /// 整个程序只用一个PPT对象和一个拼接窗口
        /// </summary>
        private static OperatePPT operatePPT = new OperatePPT();
        /// <summary>
        /// Null until PlayAll creates the window, and set back to null when it closes, so StopAll
        /// does nothing while no window exists.
        /// </summary>
        public static winMenu menu;

        static Commands()
        {
            speedTimer.Tick += SpeedTimer_Tick;
            // A static constructor runs once, so each handler is attached exactly once, however
            // many commands arrive.
            hsServer._vp.StateChanged += Player_StateChanged;
        }

        /// <summary>
        /// 执行一条命令，返回 ReturnSuccess 或 ReturnError
        /// </summary>
        public static string CommandsMenu(string command)
        {
            try
            {
                // "startspeed_500_10" becomes ["startspeed", "500", "10"]. Names must match
                // exactly, extra parts are ignored, and a missing argument throws when it is
                // indexed, which the catch turns into the error reply.
                string[] args = command.Split('_');
                // Starts as true, so commands whose handler returns nothing answer ok unless they
                // throw.
                bool result = true;
                switch (args[0])
                {
                    // play_3 reaches Play(3), which reads listVideos[2]. A non-number or
                    // out-of-range number throws and becomes error.
                    case "play": result = Play(int.Parse(args[1])); break;
                    case "pause": Pause(); break;
                    case "previousvideo": PreviousVideo(); break;
                    case "nextvideo": NextVideo(); break;
                    case "startspeed": result = StartSpeed(args, 1); break;
                    case "stopspeed": StopSpeed(1); break;
                    case "startfastreverse": result = StartSpeed(args, -1); break;
                    case "stopfastreverse": StopSpeed(-1); break;
                    case "singlecycleplay": result = SetRepeat(); break;
                    case "unsinglecycleplay": result = SetUnRepeat(); break;
                    case "ordercycleplay": result = OrderCyclePlay(); break;
                    case "unordercycleplay": result = UnOrderCyclePlay(); break;
                    case "playaudio": PlayAudio(int.Parse(args[1])); break;
                    case "stopaudio": hsServer.audioPlayer.Stop(); break;
                    case "showimage": ShowImage(int.Parse(args[1])); break;
                    // openppt and autoppt number their files from 1, and the subtraction happens
                    // here rather than in OperatePPT.
                    case "openppt": operatePPT.PPTOpen(hsServer.listPPTs[int.Parse(args[1]) - 1]); break;
                    case "nextslide": result = operatePPT.NextSlide(); break;
                    case "previousslide": result = operatePPT.PreviousSlide(); break;
                    case "closeppt": operatePPT.PPTClose(); break;
                    // autoppt_2_5 shows the second file at 5 seconds a slide. The reply is ok as
                    // soon as the thread starts, before the show ends or PowerPoint fails.
                    case "autoppt": AutoPPT(hsServer.listPPTs[int.Parse(args[1]) - 1], int.Parse(args[2])); break;
                    case "playall": PlayAll(); break;
                    case "stopall": StopAll(); break;
                    case "menu": ShowMenu(); break;
                    // An unknown command name gives error without an exception.
                    default: result = false; break;
                }
                return result ? ReturnSuccess : ReturnError;
            }
            catch (Exception)
            {
                // Every exception, whatever its source, gives the same reply with no detail.
                return ReturnError;
            }
        }

        /// <summary>
        /// 在主窗口播放第 index 个视频（从1开始），视频不存在时抛出异常。暂停中的当前视频从暂停处继续
        /// </summary>
        public static bool Play(int index)
        {
            // The lookup comes first, so a bad index throws before anything on screen changes.
            string file = hsServer.listVideos[index - 1];
            hsServer.gridImage.Visibility = Visibility.Collapsed;
            hsServer.gridPlayer.Visibility = Visibility.Visible;
            hsServer.videoTitle.Text = Path.GetFileNameWithoutExtension(file);
            // Reloads unless it is the same video and it is paused. play_2 while video 2 is paused
            // resumes it; while video 2 is playing or stopped, the file is loaded again.
            if (index - 1 != currentVideoId || hsServer._vp.State != MediaState.Paused)
            {
                hsServer._vp.LoadMedia(file);
            }
            hsServer._vp.Play();
            // Updated only after the calls above return, so if loading throws, the previous id is
            // kept.
            currentVideoId = index - 1;
            hsServer.mainWindow.Visibility = Visibility.Visible;
            hsServer.mainWindow.MoveToShow();
            return true;
        }

        public static void Pause()
        {
            hsServer._vp.Pause();
        }

        /// <summary>
        /// 上一个视频，第一个之前是最后一个
        /// </summary>
        public static void PreviousVideo()
        {
            // Passes a 1-based index. currentVideoId 3 (the fourth video) gives Play(3), the
            // third. Ids 0 and -1 (nothing played yet) wrap to the last video. With an empty list,
            // Play(0) throws.
            Play(currentVideoId <= 0 ? hsServer.listVideos.Count : currentVideoId);
        }

        /// <summary>
        /// 下一个视频，最后一个之后是第一个
        /// </summary>
        public static void NextVideo()
        {
            // With 3 videos, currentVideoId 2 gives 3 >= 3 and so Play(1), and currentVideoId 0
            // gives Play(2). With an empty list, 0 >= 0 leads to Play(1), which throws.
            Play(currentVideoId + 1 >= hsServer.listVideos.Count ? 1 : currentVideoId + 2);
        }

        /// <summary>
        /// startspeed_间隔毫秒_秒数 / startfastreverse_间隔毫秒_秒数；快进和快退互相取消
        /// </summary>
        private static bool StartSpeed(string[] args, int direction)
        {
            int interval, seconds;
            // Fails quietly when no video has played yet or an argument is not an integer. A
            // missing argument throws on args[1] or args[2] instead.
            if (currentVideoId < 0 || !int.TryParse(args[1], out interval) || !int.TryParse(args[2], out seconds))
            {
                return false;
            }
            speedTimer.Interval = TimeSpan.FromMilliseconds(interval);
            // A second start overwrites the step and interval of the same timer, so a reverse
            // started during fast forward simply replaces it.
            speedStep = direction * seconds;
            speedTimer.Start();
            hsServer.btnKJ.Switch = direction > 0 ? "y" : "n";
            hsServer.btnKT.Switch = direction > 0 ? "n" : "y";
            return true;
        }

        /// <summary>
        /// 停止快进（direction 为 1）或快退（为 -1）
        /// </summary>
        private static void StopSpeed(int direction)
        {
            // The timer stops only if the running direction matches the request, but that
            // direction's button is always switched off. With fast forward running (speedStep 10),
            // stopfastreverse leaves the timer going and only clears btnKT.
            if (Math.Sign(speedStep) == direction) speedTimer.Stop();
            (direction > 0 ? hsServer.btnKJ : hsServer.btnKT).Switch = "n";
        }

        /// <summary>
        /// 到片头或片尾时停止
        /// </summary>
        private static void SpeedTimer_Tick(object sender, EventArgs e)
        {
            // At 00:05 with a step of -10, this gives -00:05, which is clamped to zero and ends
            // the seek.
            TimeSpan time = hsServer._vp.Time + TimeSpan.FromSeconds(speedStep);
            // If Length is zero, any non-negative time passes this test, so the first tick jumps
            // to Length and stops.
            if (time <= TimeSpan.Zero || time >= hsServer._vp.Length)
            {
                time = time <= TimeSpan.Zero ? TimeSpan.Zero : hsServer._vp.Length;
                // Passing the current sign stops the timer and clears the button of the direction
                // that was running.
                StopSpeed(Math.Sign(speedStep));
            }
            hsServer._vp.Time = time;
        }

        /// <summary>
        /// The four cycle commands share SetCycle and pass the flag by ref, so the chosen static
        /// field is changed in place.
        /// </summary>
        public static bool SetRepeat()
        {
            return SetCycle(ref isRepeat, true, hsServer.btnSingle);
        }

        public static bool SetUnRepeat()
        {
            return SetCycle(ref isRepeat, false, hsServer.btnSingle);
        }

        public static bool OrderCyclePlay()
        {
            return SetCycle(ref isOrder, true, hsServer.btnOrder);
        }

        public static bool UnOrderCyclePlay()
        {
            return SetCycle(ref isOrder, false, hsServer.btnOrder);
        }

        /// <summary>
        /// 没有视频时失败；成功时按键显示新的状态
        /// </summary>
        private static bool SetCycle(ref bool mode, bool on, QuateDex.ucControl.ucRepeatButton button)
        {
            // With no videos, the flag keeps its old value and the command answers error.
            if (hsServer.listVideos.Count == 0) return false;
            mode = on;
            button.Switch = on ? "y" : "n";
            return true;
        }

        /// <summary>
        /// 播放第 index 个音频
        /// </summary>
        public static void PlayAudio(int index)
        {
            // A separate player from _vp, so audio can play alongside a video. A bad index throws
            // before anything loads.
            hsServer.audioPlayer.LoadMedia(hsServer.listAudios[index - 1]);
            hsServer.audioPlayer.Play();
        }

        /// <summary>
        /// 在主窗口显示第 index 张图片，停止视频
        /// </summary>
        public static void ShowImage(int index)
        {
            // Uri needs an absolute path; a relative one throws UriFormatException. The image is
            // built before the video stops, so a bad index leaves the video running.
            hsServer.image.Source = new BitmapImage(new Uri(hsServer.listImages[index - 1]));
            hsServer._vp.Stop();
            hsServer.gridPlayer.Visibility = Visibility.Collapsed;
            hsServer.gridImage.Visibility = Visibility.Visible;
            hsServer.mainWindow.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 自动播放PPT，每页 playTime 秒。PPTAuto 要等放映结束才返回，所以在后台线程运行
        /// </summary>
        public static void AutoPPT(string file, int playTime)
        {
            // The thread uses the same operatePPT that openppt, nextslide and closeppt use on the
            // UI thread.
            Thread thread = new Thread(() =>
            {
                try
                {
                    operatePPT.PPTAuto(file, playTime);
                }
                catch (Exception)
                {
                    //PowerPoint 出错只结束这个线程
                }
            });
            // A background thread does not keep the process alive after the app exits.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 拼接窗口播放全部视频。窗口加载之前 PlayAll 什么也不做，所以第一次在 Loaded 时播放
        /// </summary>
        public static void PlayAll()
        {
            // The first call creates the window and plays once it has loaded. Later calls show and
            // replay the window that already exists.
            if (menu == null)
            {
                menu = new winMenu();
                menu.Loaded += (sender, e) => menu.PlayAll();
                // Only closing the window resets menu. StopAll merely hides it, so the next
                // PlayAll reuses it.
                menu.Closed += (sender, e) => menu = null;
                menu.Show();
            }
            else
            {
                menu.Show();
                menu.PlayAll();
            }
        }

        public static void StopAll()
        {
            // Hiding rather than closing keeps the window for the next PlayAll.
            if (menu == null) return;
            menu.StopAll();
            menu.Hide();
        }

        /// <summary>
        /// 主窗口显示视频目录，停止视频
        /// </summary>
        public static void ShowMenu()
        {
            // Both grids are collapsed, so neither a video nor an image covers the rest of the
            // main window.
            hsServer._vp.Stop();
            hsServer.gridPlayer.Visibility = Visibility.Collapsed;
            hsServer.gridImage.Visibility = Visibility.Collapsed;
            hsServer.mainWindow.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 视频播完：单曲循环重播当前视频，顺序循环播放下一个
        /// </summary>
        private static void Player_StateChanged(object sender, Meta.Vlc.Event.MediaStateChangedEventArgs e)
        {
            // StateChanged fires on every change, including the Stopped raised by LoadMedia and
            // Stop. Only Ended is acted on.
            if (hsServer._vp.State != MediaState.Ended) return;
            if (isRepeat)
            {
                // Adding one turns the 0-based id back into Play's 1-based index. The state is not
                // Paused, so the same file is loaded again from the start.
                Play(currentVideoId + 1);
            }
            else if (isOrder)
            {
                // NextVideo wraps from the last video to the first.
                NextVideo();
            }
        }
    }
}
