// 替身：编辑器用 VLC 解码视频，这里交给 WPF 自带的 MediaPlayer，画面经 VideoDrawing 显示在目标 Image 中。
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DalviTra
{
    public class VlcVideoPlayer
    {
        private readonly MediaPlayer player = new MediaPlayer();
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        private long lastTime;
        private bool isEnded;

        /// <summary>
        /// 播放时间前进时通知，毫秒
        /// </summary>
        public event Action<object, long> TimeChanged;
        public event Action<object> EndReached;

        public VlcVideoPlayer(Image target)
        {
            player.MediaOpened += (s, e) =>
            {
                VideoSource = new DrawingImage(new VideoDrawing { Player = player, Rect = new Rect(0, 0, player.NaturalVideoWidth, player.NaturalVideoHeight) });
                target.Source = VideoSource;
            };
            player.MediaFailed += (s, e) => LogHelper.Log(e.ErrorException);
            player.MediaEnded += (s, e) =>
            {
                isEnded = true;
                timer.Stop();
                EndReached?.Invoke(this);
            };
            timer.Tick += (s, e) =>
            {
                long time = Time;
                if (VideoSource != null && time != lastTime)
                {
                    lastTime = time;
                    TimeChanged?.Invoke(this, time);
                }
            };
        }

        /// <summary>
        /// 画面，大小为视频大小；打开视频前为空
        /// </summary>
        public ImageSource VideoSource { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// 已有媒体且未播完，可以继续播放
        /// </summary>
        public bool CouldPlay
        {
            get { return player.Source != null && !isEnded; }
        }

        /// <summary>
        /// MediaPlayer 报告的已是显示方向的大小，不需要再旋转
        /// </summary>
        public bool IsVideoOrientation
        {
            get { return false; }
        }

        /// <summary>
        /// 0到100
        /// </summary>
        public int Volume
        {
            get { return (int)Math.Round(player.Volume * 100); }
            set { player.Volume = value / 100.0; }
        }

        public long Time
        {
            get { return (long)player.Position.TotalMilliseconds; }
        }

        public long Length
        {
            get { return player.NaturalDuration.HasTimeSpan ? (long)player.NaturalDuration.TimeSpan.TotalMilliseconds : 0; }
        }

        /// <summary>
        /// 0到1
        /// </summary>
        public float Position
        {
            get { return Length > 0 ? (float)Time / Length : 0; }
            set { player.Position = TimeSpan.FromMilliseconds(value * Length); }
        }

        /// <summary>
        /// 传入地址则重新打开，传空则继续当前媒体
        /// </summary>
        public void Play(Uri source)
        {
            if (source != null)
            {
                VideoSource = null;
                lastTime = 0;
                player.Open(source);
            }
            isEnded = false;
            player.Play();
            timer.Start();
        }

        public void Pause()
        {
            player.Pause();
        }

        /// <summary>
        /// 交出的画面换成当前帧的静止图后再关闭，释放后仍显示最后一帧
        /// </summary>
        public void Dispose()
        {
            timer.Stop();
            if (VideoSource is DrawingImage image && image.Drawing is VideoDrawing video)
            {
                image.Drawing = new ImageDrawing(ImageConvertHelper.Render(image), video.Rect);
            }
            player.Close();
            IsDisposed = true;
        }
    }
}
