/*
 * A full-screen playback control takes over an existing VlcVideoPlayer, shows its frames in an
 * Image, and puts a volume slider at the bottom. Volume is a 0–1 dependency property, two-way
 * bound to the slider and passed to the player as 0–100. Frames are fetched again on every
 * TimeChanged tick through the UI dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 全屏播放：显示正在播放的播放器画面，下方滑块调音量，关闭后调用方读回 Volume
    /// </summary>
    public class VideoPlayer : UserControl
    {
        /// <summary>
        /// The callback scales to the player's whole-number range: 0.35 gives 35, and 0.357 is cut
        /// down to 35. Until SetFullScreen supplies a player, the value is only stored.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(VideoPlayer), new PropertyMetadata(0.0, (d, e) =>
        {
            VideoPlayer obj = (VideoPlayer)d;
            if (obj.player != null)
            {
                obj.player.Volume = (int)(obj.Volume * 100);
            }
        }));

        private readonly Image videoImage = new Image();
        private VlcVideoPlayer player;

        /// <summary>
        /// 播放路径
        /// </summary>
        public string Source { get; set; }

        public bool IsAutoPlay { get; set; }

        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        public VideoPlayer()
        {
            // The slider's 0–1 range matches Volume, so dragging it goes through the property
            // callback to the player.
            Slider volumeSlider = new Slider { Minimum = 0, Maximum = 1, Width = 200, Margin = new Thickness(10) };
            volumeSlider.SetBinding(RangeBase.ValueProperty, new Binding("Volume") { Source = this, Mode = BindingMode.TwoWay });
            DockPanel.SetDock(volumeSlider, Dock.Bottom);
            DockPanel panel = new DockPanel { Background = Brushes.Black };
            panel.Children.Add(volumeSlider);
            panel.Children.Add(videoImage);
            Content = panel;
        }

        /// <summary>
        /// 接过小窗口的播放器，显示它的画面
        /// </summary>
        public void SetFullScreen(VlcVideoPlayer player)
        {
            // The player is stored even when null, so later Volume changes reach no player at all.
            this.player = player;
            if (player == null) { return; }

            // The current volume is pushed here because the property callback had no player to
            // update when the value was set earlier.
            player.Volume = (int)(Volume * 100);
            // 刚开始播放时画面可能还没有，播放时间变化时再取
            videoImage.Source = player.VideoSource;
            player.TimeChanged += Player_TimeChanged;
            // The subscription lasts only while the control is loaded, so a player handed back
            // after full screen stops updating this Image.
            this.Unloaded += (d, e) =>
            {
                player.TimeChanged -= Player_TimeChanged;
            };
            if (IsAutoPlay)
            {
                player.Play(null);
            }
        }

        private void Player_TimeChanged(object sender, long newTime)
        {
            // BeginInvoke sets Image.Source on the UI thread, whichever thread raised TimeChanged.
            DispatcherHelper.BeginInvoke(() =>
            {
                videoImage.Source = player.VideoSource;
            });
        }
    }
}
