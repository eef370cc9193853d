// 替身：代替 Meta.Vlc.Wpf 的 VlcPlayer（NuGet 上拿不到）。这个控件不解码、不显示任何媒体，
// 只记下载入的路径、状态、时间、长度、进度和音量：Play、Pause、Stop 改变状态并引发 StateChanged。
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meta.Vlc
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum MediaState
    {
        /// <summary>
        /// Only five states here; libvlc's player state also has Opening, Buffering and Error.
        /// </summary>
        NothingSpecial,
        Playing,
        Paused,
        Stopped,
        Ended
    }
}

namespace Meta.Vlc.Event
{
    /// <summary>
    /// 播放状态改变事件的参数
    /// </summary>
    public class MediaStateChangedEventArgs : EventArgs
    {
    }
}

namespace Meta.Vlc.Wpf
{
    /// <summary>
    /// 播放器控件
    /// </summary>
    public class VlcPlayer : Control, IDisposable
    {
        /// <summary>
        /// 进度 0..1，设置它就跳到相应的时间
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(double), typeof(VlcPlayer), new PropertyMetadata(0d, OnPositionChanged));

        /// <summary>
        /// 音量 0..100
        /// </summary>
        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume", typeof(double), typeof(VlcPlayer), new PropertyMetadata(100d));

        public ImageSource _videoSource;
        private string path;
        private TimeSpan time = TimeSpan.Zero;

        public event EventHandler TimeChanged;
        public event EventHandler LengthChanged;
        public event EventHandler<Meta.Vlc.Event.MediaStateChangedEventArgs> StateChanged;

        public double Position
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        public Stretch Stretch { get; set; }

        public MediaState State { get; private set; }

        /// <summary>
        /// 媒体长度：不解码，所以始终为 0
        /// </summary>
        public TimeSpan Length { get; private set; }

        /// <summary>
        /// 当前时间，设置它就跳过去
        /// </summary>
        public TimeSpan Time
        {
            get { return time; }
            set
            {
                time = value;
                if (Length > TimeSpan.Zero) Position = time.TotalMilliseconds / Length.TotalMilliseconds;
                TimeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VlcPlayer player = (VlcPlayer)d;
            player.time = TimeSpan.FromMilliseconds(player.Length.TotalMilliseconds * (double)e.NewValue);
            player.TimeChanged?.Invoke(player, EventArgs.Empty);
        }

        public void LoadMedia(string path)
        {
            Stop();
            this.path = path;
            LengthChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// In this stub, Play switches to Playing at once and the time never moves, so Ended is
        /// never reached. A real player advances the time and reports Ended when the media
        /// finishes.
        /// </summary>
        public void Play()
        {
            if (path != null) SetState(MediaState.Playing);
        }

        public void Pause()
        {
            if (State == MediaState.Playing) SetState(MediaState.Paused);
        }

        public void Stop()
        {
            Time = TimeSpan.Zero;
            SetState(MediaState.Stopped);
        }

        public void Dispose()
        {
            Stop();
            path = null;
        }

        private void SetState(MediaState state)
        {
            State = state;
            StateChanged?.Invoke(this, new Meta.Vlc.Event.MediaStateChangedEventArgs());
        }
    }
}
