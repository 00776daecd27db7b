/*
 * Shows a video shape with a cover image, playback controls and a progress bar, driving a
 * VLC-based player that renders into an off-screen Image painted onto the view through a
 * VisualBrush. Loading calls Start, which either auto-plays or shows a cached or freshly captured
 * snapshot. Captures come from the shell thumbnail first and fall back to a muted second player
 * whose first decoded frame is saved. Messenger events and UI clicks both go through PlayVideo,
 * PauseVideo and StopVideo. The player's TimeChanged events feed ShowProcess, which keeps Process,
 * Duration and the time text in step and drives timed "smart" playback between a start and an end
 * time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Shell;


namespace DalviTra
{
    public partial class VideoShapeView : UserControl
    {
        #region 字段

        /// <summary>
        /// Created lazily by PlayVideo and disposed by StopVideo and OnUnloaded, so null means the
        /// next play has to reload Source from the beginning.
        /// </summary>
        private VlcVideoPlayer MediaPlayer;
        /// <summary>
        /// While true, ShowProcess ignores updates so player ticks do not move the slider under the
        /// user's finger.
        /// </summary>
        private bool isDraggingProgress = false;//是否在拖拽进度条
        /// <summary>
        /// The position last passed to ShowProcess; TimeChanged uses it as the previous time, both
        /// in progress broadcasts and in the smart end check.
        /// </summary>
        private long _lastChangeTime = 0;//最后一次播放时间
        /// <summary>
        /// While true, TimeChanged and EndReached do nothing here, because the full-screen window
        /// is driving the shared player.
        /// </summary>
        public bool isBeFullScreen = false;//是否正在全屏

        /// <summary>
        /// Time of the previous click on the video area; media_MouseDown compares it with the next
        /// click to detect a double click.
        /// </summary>
        private long lastClickTime = 0;
        //截图专用播放器
        private VlcVideoPlayer SnapshotPlayer;

        /// <summary>
        /// -1 means unset. Any other value makes PlayVideo start muted, and the first TimeChanged
        /// seeks to this time and then clears it.
        /// </summary>
        long _smartPlayStartTime = -1;//智能互动中使用的视频起始时间
        /// <summary>
        /// -1 means unset. Otherwise playback pauses once a tick crosses this time, and the value
        /// is then reset to -1.
        /// </summary>
        long _smartPlayEndTime = -1;//智能互动中视频播放的结束时间
        /// <summary>
        /// Off-screen target that the playing video renders into; it is shown through VideoImage's
        /// VisualBrush rather than placed in the tree.
        /// </summary>
        private readonly Image VideoImageMask = new Image();
        /// <summary>
        /// Off-screen holder for the cover snapshot, shown through VideoCoverImage's VisualBrush.
        /// </summary>
        private readonly Image VideoCoverImageMask = new Image();

        #endregion

        #region 自定义属性
        public static readonly DependencyProperty ShapeIdProperty = DependencyProperty.Register("ShapeId", typeof(string), typeof(VideoShapeView));
        public static readonly DependencyProperty IsPlayProperty = DependencyProperty.Register("IsPlay", typeof(bool), typeof(VideoShapeView), new PropertyMetadata { DefaultValue = false });
        /// <summary>
        /// Changing the fold flag re-crops both brushes, but only once loaded; before that, Start
        /// applies the crop itself.
        /// </summary>
        public static readonly DependencyProperty IsFoldProperty = DependencyProperty.Register("IsFold", typeof(bool), typeof(VideoShapeView), new PropertyMetadata(false, (d, e) =>
        {
            VideoShapeView obj = (VideoShapeView)d;

            if (obj.IsLoaded)
            {
                obj.FoldToMakeTransparent();
            }
        }));

        //横向折叠
        public static readonly DependencyProperty IsHorizontalFoldProperty = DependencyProperty.Register("IsHorizontalFold", typeof(bool), typeof(VideoShapeView), new PropertyMetadata(false, (d, e) =>
        {
            VideoShapeView obj = (VideoShapeView)d;

            if (obj.IsLoaded)
            {
                obj.FoldToMakeTransparent();
            }
        }));
        /// <summary>
        /// When either hide flag is set, media_MouseDown ignores clicks, so double-click full
        /// screen is off.
        /// </summary>
        public static readonly DependencyProperty IsHidePlayButtonProperty = DependencyProperty.Register("IsHidePlayButton", typeof(bool), typeof(VideoShapeView));
        public static readonly DependencyProperty IsHideProgressBarProperty = DependencyProperty.Register("IsHideProgressBar", typeof(bool), typeof(VideoShapeView));
        public static readonly DependencyProperty IsAutoPlayProperty = DependencyProperty.Register("IsAutoPlay", typeof(bool), typeof(VideoShapeView));
        /// <summary>
        /// 媒体播放的路径
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(VideoShapeView));
        /// <summary>
        /// 视频截图的名字
        /// </summary>
        public static readonly DependencyProperty SnapshotNameProperty = DependencyProperty.Register("SnapshotName", typeof(string), typeof(VideoShapeView));
        //时长
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(long), typeof(VideoShapeView));
        //视频宽度
        public static readonly DependencyProperty NaturalVideoWidthProperty = DependencyProperty.Register("NaturalVideoWidth", typeof(double), typeof(VideoShapeView));
        //视频高度
        public static readonly DependencyProperty NaturalVideoHeightProperty = DependencyProperty.Register("NaturalVideoHeight", typeof(double), typeof(VideoShapeView));
        //是否显示详细
        public static readonly DependencyProperty IsShowDetailProperty = DependencyProperty.Register("IsShowDetail", typeof(bool), typeof(VideoShapeView), new PropertyMetadata(true));
        /// <summary>
        /// 是否可以全屏
        /// </summary>
        public static readonly DependencyProperty IfCanFullScreenProperty = DependencyProperty.Register("IfCanFullScreen", typeof(bool), typeof(VideoShapeView));
        // 音量
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(VideoShapeView));
        /// <summary>
        /// 进度 - 0到1
        /// </summary>
        public static readonly DependencyProperty ProcessProperty = DependencyProperty.Register("Process", typeof(double), typeof(VideoShapeView));
        /// <summary>
        /// CLR wrappers for the dependency properties above; Process holds the playback fraction
        /// from 0 to 1 and Volume a level that PlayVideo multiplies by 100.
        /// </summary>
        public string ShapeId
        {
            get { return (string)GetValue(ShapeIdProperty); }
            set { SetValue(ShapeIdProperty, value); }
        }
        public bool IsPlay
        {
            get { return (bool)GetValue(IsPlayProperty); }
            set { SetValue(IsPlayProperty, value); }
        }
        public bool IsFold
        {
            get { return (bool)GetValue(IsFoldProperty); }
            set { SetValue(IsFoldProperty, value); }
        }
        public bool IsHorizontalFold
        {
            get { return (bool)GetValue(IsHorizontalFoldProperty); }
            set { SetValue(IsHorizontalFoldProperty, value); }
        }
        public bool IsHidePlayButton
        {
            get { return (bool)GetValue(IsHidePlayButtonProperty); }
            set { SetValue(IsHidePlayButtonProperty, value); }
        }
        public bool IsHideProgressBar
        {
            get { return (bool)GetValue(IsHideProgressBarProperty); }
            set { SetValue(IsHideProgressBarProperty, value); }
        }
        public bool IsAutoPlay
        {
            get { return (bool)GetValue(IsAutoPlayProperty); }
            set { SetValue(IsAutoPlayProperty, value); }
        }
        /// <summary>
        /// 播放路径
        /// </summary>
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// 截图名
        /// </summary>
        public string SnapshotName
        {
            get { return (string)GetValue(SnapshotNameProperty); }
            set { SetValue(SnapshotNameProperty, value); }
        }
        /// <summary>
        /// 总时长
        /// </summary>
        public long Duration
        {
            get { return (long)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
        /// <summary>
        /// 视频的真实宽度
        /// </summary>
        public double NaturalVideoWidth
        {
            get { return (double)GetValue(NaturalVideoWidthProperty); }
            set { SetValue(NaturalVideoWidthProperty, value); }
        }
        /// <summary>
        /// 视频的真实高度
        /// </summary>
        public double NaturalVideoHeight
        {
            get { return (double)GetValue(NaturalVideoHeightProperty); }
            set { SetValue(NaturalVideoHeightProperty, value); }
        }
        public bool IsShowDetail
        {
            get { return (bool)GetValue(IsShowDetailProperty); }
            set { SetValue(IsShowDetailProperty, value); }
        }
        /// <summary>
        /// iwb或者是其他的播放模式下可能会无法全屏，可以传值此值
        /// </summary>
        public bool IfCanFullScreen
        {
            get { return (bool)GetValue(IfCanFullScreenProperty); }
            set { SetValue(IfCanFullScreenProperty, value); }
        }
        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }
        public double Process
        {
            get { return (double)GetValue(ProcessProperty); }
            set { SetValue(ProcessProperty, value); }
        }
        #endregion


        /// <summary>
        /// Registers for the playback and refresh messages and builds the two VisualBrushes whose
        /// Viewbox FoldToMakeTransparent later crops.
        /// </summary>
        public VideoShapeView()
        {
            InitializeComponent();
            ShapeBehavior.SetCtrlGrid(this, ctrlGrid);

            MessengerHelper.Register(this, PrepareEvents.指定音频视频开始, ReceiveMessenger);
            MessengerHelper.Register(this, PrepareEvents.智能指定音频视频开始, ReceiveMessenger);
            MessengerHelper.Register(this, PrepareEvents.指定音频视频暂停, ReceiveMessenger);
            MessengerHelper.Register(this, PrepareEvents.音频视频公共暂停, ReceiveMessenger);
            MessengerHelper.Register(this, PrepareEvents.音频视频公共停止, ReceiveMessenger);

            MessengerHelper.Register(this, PrepareEvents.刷新媒体资源, ReceiveMessenger);

            this.Loaded += (d, e) =>
            {
                this.OnLoaded();
            };
            this.Unloaded += (d, e) =>
            {
                this.OnUnloaded();
            };

            // The mask images take their size from bindings on the NaturalVideo dimensions, so the
            // brushes keep the video's proportions.
            VideoImageMask.SetBinding(FrameworkElement.WidthProperty, new Binding("NaturalVideoWidth"));
            VideoImageMask.SetBinding(FrameworkElement.HeightProperty, new Binding("NaturalVideoHeight"));

            VideoCoverImageMask.SetBinding(FrameworkElement.WidthProperty, new Binding("NaturalVideoWidth"));
            VideoCoverImageMask.SetBinding(FrameworkElement.HeightProperty, new Binding("NaturalVideoHeight"));

            VisualBrush imgVb = new VisualBrush(VideoImageMask);
            // Relative Viewbox (0,0,1,1) shows the whole image, the unfolded state.
            imgVb.Viewbox = new Rect(0, 0, 1, 1);
            VideoImage.Fill = imgVb;

            VisualBrush imgVbCover = new VisualBrush(VideoCoverImageMask);
            imgVbCover.Viewbox = new Rect(0, 0, 1, 1);
            VideoCoverImage.Fill = imgVbCover;
        }

        /// <summary>
        /// Messages may arrive from any thread, so handling is queued on the dispatcher at Loaded
        /// priority. A message is acted on only if the view is loaded and its VideoShapeVM is
        /// usable. For targeted messages, msg.data is compared, as an int, with the shape id.
        /// </summary>
        private void ReceiveMessenger(MsgBase msg)
        {
            try
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    if (this.IsLoaded && DataContext is VideoShapeVM viewModel && viewModel.IfCanUse)
                    {
                        switch (msg.msgId)
                        {
                            // Broadcast pause affects every loaded video, but only if it is
                            // playing.
                            case PrepareEvents.音频视频公共暂停:
                                {
                                    if (this.IsPlay)
                                    {
                                        this.PauseVideo();
                                    }
                                }
                                return;
                            // Broadcast stop disposes the player and brings back the cover.
                            case PrepareEvents.音频视频公共停止:
                                {
                                    this.StopVideo();
                                }
                                return;
                            case PrepareEvents.指定音频视频暂停:
                                {
                                    if (viewModel.Shape.id == (int)msg.data)
                                    {
                                        if (this.IsPlay)
                                        {
                                            this.PauseVideo();
                                        }
                                    }
                                }
                                return;
                            // msg.tag carries a two-element array: index 0 is the start time and
                            // index 1 the end time. The start is applied by the first TimeChanged
                            // after play begins, and the end pauses playback.
                            case PrepareEvents.智能指定音频视频开始:
                                {
                                    if (viewModel.Shape.id == (int)msg.data)
                                    {
                                        long[] times = (long[])msg.tag;
                                        this._smartPlayStartTime = times[0];
                                        this._smartPlayEndTime = times[1];

                                        // An already playing video keeps its player and only
                                        // receives the new times, which take effect on its next
                                        // tick.
                                        if (!this.IsPlay)
                                        {
                                            this.PlayVideo();
                                        }
                                    }
                                }
                                return;
                            case PrepareEvents.指定音频视频开始:
                                {
                                    if (viewModel.Shape.id == (int)msg.data)
                                    {
                                        if (!this.IsPlay)
                                        {
                                            this.PlayVideo();
                                        }
                                    }
                                }
                                return;
                            case PrepareEvents.刷新媒体资源:
                                {
                                    // Refresh tears the player and images down and runs Start
                                    // again, so a changed Source or snapshot is picked up.
                                    if (viewModel.Shape.id == (int)msg.data)
                                    {
                                        this.StopVideo();
                                        this.OnUnloaded();
                                        this.OnLoaded();
                                    }
                                }
                                return;
                            default:
                                {

                                }
                                break;
                        }
                    }
                }));
            }
            catch { }
        }


        /// <summary>
        /// Loading always runs Start, so every reload repeats the autoplay-or-snapshot decision.
        /// </summary>
        private void OnLoaded()
        {
            Start();
        }

        private void OnUnloaded()
        {
            // Dispose failures are swallowed so unloading still clears the images below.
            try
            {
                if (MediaPlayer != null)
                {
                    MediaPlayer.Dispose();
                    MediaPlayer = null;
                }
            }
            catch
            {
            }

            this.VideoCoverImageMask.Source = null;
            this.VideoImageMask.Source = null;
        }

        /// <summary>
        /// Crops the video and cover brushes to match the fold mode, and sets the effects on the
        /// mask images. IsFold wins when both flags are set: it shows the top half, (0,0,1,0.5).
        /// Horizontal fold shows the left half, (0,0,0.5,1). With neither flag the whole frame is
        /// shown and the effects are removed.
        /// </summary>
        public void FoldToMakeTransparent()
        {
            if (IsFold)
            {
                if (VideoImage.Fill is VisualBrush imgVB)
                {
                    imgVB.Viewbox = new Rect(0, 0, 1, 0.5);
                }
                if (VideoCoverImage.Fill is VisualBrush imgVBCover)
                {
                    imgVBCover.Viewbox = new Rect(0, 0, 1, 0.5);
                }

                VideoImageMask.Effect = ShaderFactory.ColorTransparent;
                VideoCoverImageMask.Effect = ShaderFactory.ColorTransparent;
            }
            else if (IsHorizontalFold)
            {
                if (VideoImage.Fill is VisualBrush imgVB)
                {
                    imgVB.Viewbox = new Rect(0, 0, 0.5, 1);
                }
                if (VideoCoverImage.Fill is VisualBrush imgVBCover)
                {
                    imgVBCover.Viewbox = new Rect(0, 0, 0.5, 1);
                }

                VideoImageMask.Effect = ShaderFactory.ColorTransparentHorizontal;
                VideoCoverImageMask.Effect = ShaderFactory.ColorTransparentHorizontal;
            }
            else
            {
                if (VideoImage.Fill is VisualBrush imgVB)
                {
                    imgVB.Viewbox = new Rect(0, 0, 1, 1);
                }
                if (VideoCoverImage.Fill is VisualBrush imgVBCover)
                {
                    imgVBCover.Viewbox = new Rect(0, 0, 1, 1);
                }

                VideoImageMask.Effect = null;
                VideoCoverImageMask.Effect = null;
            }
        }

        /// <summary>
        /// Attaches the two player events only when a new player is created, so handlers are never
        /// added twice to the same instance.
        /// </summary>
        private void CreateMediaPlayer()
        {
            if (MediaPlayer == null)
            {
                MediaPlayer = new VlcVideoPlayer(VideoImageMask);
                MediaPlayer.TimeChanged += MediaPlayer_TimeChanged;
                MediaPlayer.EndReached += MediaPlayer_EndReached;
            }
        }
        #region 公用方法

        /// <summary>
        /// Resets the drag, smart-play and full-screen state and zeroes the progress, then plays
        /// automatically only on the ManageClassRoom page with IsAutoPlay set; otherwise it loads
        /// the cover snapshot. An empty Source leaves the view untouched.
        /// </summary>
        public void Start()
        {
            if (string.IsNullOrEmpty(Source)) { return; }

            this.BottomBar.Visibility = Visibility.Visible;

            FoldToMakeTransparent();

            isDraggingProgress = false;
            _smartPlayStartTime = -1;
            _smartPlayEndTime = -1;
            isBeFullScreen = false;
            ShowProcess(0, this.Duration);


            if (PageManager.Instance.CurrentPage == PageType.ManageClassRoom && IsAutoPlay)
            {
                // Play is queued at background priority rather than run inline.
                DispatcherHelper.BeginBackGroundInvoke(() =>
                {
                    this.PlayVideo();
                });
            }
            else
            {
                ShowSnapshot();//加载截图
            }
        }

        /// <summary>
        /// Switches to the cover, deriving a snapshot name if none is set, and loads it from the
        /// image cache; on a cache miss it captures a new one.
        /// </summary>
        public void ShowSnapshot()
        {
            IsPlay = false;
            VideoImage.Visibility = Visibility.Hidden;
            VideoCoverImage.Visibility = Visibility.Visible;

            if (string.IsNullOrEmpty(SnapshotName))
            {
                // Sources starting with "http" get an MD5-based name. Local files use their own
                // name, so "C:\v\lesson.mp4" gives "lesson.png", which is saved beside the video.
                if (Source.IndexOf("http") == 0)
                {
                    SnapshotName = DataHelper.Md5(Source) + ".png";
                }
                else
                {
                    SnapshotName = System.IO.Path.GetFileNameWithoutExtension(Source) + ".png";
                }
            }

            var imageCache = ImageCacheHelper.GetImageCache(SnapshotName, 0);
            if (imageCache != null)
            {
                VideoCoverImageMask.Source = imageCache.bitmapImage;

                // A cached cover sets the display size only when no size is known yet, halving the
                // folded axis: a 1920x1080 image with IsFold gives 1920x540.
                if (this.NaturalVideoWidth == 0 || this.NaturalVideoHeight == 0)
                {
                    this.NaturalVideoWidth = IsHorizontalFold ? imageCache.bitmapImage.Width / 2 : imageCache.bitmapImage.Width;
                    this.NaturalVideoHeight = IsFold ? imageCache.bitmapImage.Height / 2 : imageCache.bitmapImage.Height;
                }
            }
            else
            {
                GetSnapshot();
            }
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        /// <param name="isForceStart">强制重新开始播放</param>
        public void PlayVideo(bool isForceStart = false)
        {
            // Marks the view as playing, creating the player on first use. A new player, a forced
            // start, or one that reports it cannot play reloads from new Uri(Source), so Source
            // must form an absolute Uri; otherwise Play(null) resumes the current media.
            if (string.IsNullOrEmpty(Source)) { return; }

            IsPlay = true;
            if (MediaPlayer == null)
            {
                CreateMediaPlayer();
                isForceStart = true;
            }

            if (isForceStart || !MediaPlayer.CouldPlay)
            {
                MediaPlayer.Play(new Uri(Source));
            }
            else
            {
                MediaPlayer.Play(null);
            }

            // Pending smart playback starts muted; the volume-slider sync in TimeChanged restores
            // the sound on the tick after the seek. Otherwise Volume 0.35 becomes player volume
            // 35.
            if (_smartPlayStartTime != -1)
            {
                MediaPlayer.Volume = 0;
            }
            else
            {
                MediaPlayer.Volume = (int)(Volume * 100);
            }
        }

        /// <summary>
        /// Keeps the player and its position, so a later PlayVideo resumes it through Play(null).
        /// </summary>
        public void PauseVideo()
        {
            IsPlay = false;
            MediaPlayer?.Pause();
        }

        /// <summary>
        /// Acts only when loaded with a live player. It disposes the player, so the next play
        /// starts over, resets the progress to zero, restores the cover and reports a stop for this
        /// ShapeId through the block manager.
        /// </summary>
        public void StopVideo()
        {
            if (this.IsLoaded)
            {
                if (MediaPlayer != null)
                {
                    IsPlay = false;
                    if (MediaPlayer != null)
                    {
                        MediaPlayer.Dispose();
                        MediaPlayer = null;
                    }

                    ShowProcess(0, Duration);

                    if (!string.IsNullOrEmpty(Source))
                    {
                        ShowSnapshot();
                    }

                    PrepareGlobalParams.BlockManager?.Trigger(new BlockSendObject
                    {
                        Type = BlockSendType.视频停止,
                        TargetId = ShapeId
                    });
                }
            }
        }

        /// <summary>
        /// 正在播放时，播放器通知pro发生了位置变化
        /// </summary>
        private void MediaPlayer_TimeChanged(object sender, long newTime)
        {
            if (isBeFullScreen) { return; }//此时在全屏，不刷新

            DispatcherHelper.BeginInvoke(() =>
            {
                if (MediaPlayer == null || !this.IsLoaded) { return; }

                // The slider value from 0 to 1 becomes the player's integer 0 to 100 scale; it is
                // written only when different.
                if (MediaPlayer.Volume != (int)(volumeSlider.Value * 100))
                {
                    MediaPlayer.Volume = (int)(volumeSlider.Value * 100);
                }

                if (VideoImage.Visibility != Visibility.Visible)
                {
                    VideoImage.Visibility = Visibility.Visible;
                    VideoCoverImage.Visibility = Visibility.Collapsed;
                    VideoCoverImageMask.Source = null;
                }

                // The first tick after a smart start turns the start time into a fraction through
                // ShowProcess and seeks there; the tick returns early so no progress is broadcast
                // for the old position.
                if (_smartPlayStartTime != -1)
                {
                    long startTime = _smartPlayStartTime;
                    _smartPlayStartTime = -1;
                    ShowProcess(startTime, MediaPlayer.Length);

                    // Position takes a fraction, not a time: a start of 30000 in a 120000 video
                    // sets Process to 0.25 and seeks to 0.25.
                    MediaPlayer.Position = (float)this.Process;
                    return;
                }
                else
                {
                    //上课中，播放了才广播
                    var blockManager = PrepareGlobalParams.BlockManager;
                    if (blockManager != null)
                    {
                        // The value is the pair of the previous time and the current time, so
                        // receivers see the span just played.
                        blockManager.Trigger(new BlockSendObject()
                        {
                            Type = BlockSendType.视频进度,
                            TargetId = ShapeId,
                            Value = new double[] { _lastChangeTime, MediaPlayer.Time }
                        });
                    }
                }

                if (_smartPlayEndTime != -1)
                {
                    // The end counts as reached when it falls between the last and the current
                    // tick, so a coarse tick step does not skip it: last 9800, now 10050, end
                    // 10000 pauses.
                    bool ifEnd = (_smartPlayEndTime >= _lastChangeTime) && (_smartPlayEndTime <= MediaPlayer.Time);
                    if (ifEnd)
                    {
                        this.PauseVideo();
                        _smartPlayEndTime = -1;
                    }
                }

                ShowProcess(MediaPlayer.Time, MediaPlayer.Length);
            });
        }

        /// <summary>
        /// Reaching the end stops and disposes the player, which brings the cover and zero progress
        /// back, unless full screen is active.
        /// </summary>
        private void MediaPlayer_EndReached(object sender)
        {
            if (isBeFullScreen) { return; }//此时在全屏，不刷新

            DispatcherHelper.BeginInvoke(() =>
            {
                StopVideo();
            });
        }

        /// <summary>
        /// Two clicks less than 500 GetTimeStamp units apart open full screen. Resetting
        /// lastClickTime to 0 keeps a third quick click from counting as another double click.
        /// </summary>
        private void media_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsHidePlayButton || IsHideProgressBar) { return; }

            long now = TimeHelper.GetTimeStamp();
            if (now - this.lastClickTime < 500)
            {
                e.Handled = true;
                this.lastClickTime = 0;
                this.fullMin_Click(null, null);
                return;
            }
            this.lastClickTime = now;
        }

        /// <summary>
        /// Starts or resumes playback so that a player exists, then hands it to a full-screen
        /// VideoPlayer. While full screen is shown, this view's player handlers stay idle. Closing
        /// it copies the volume back, pauses, and redraws the progress from the shared player.
        /// </summary>
        private void fullMin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.IfCanFullScreen)
                {
                    TipManager.Tips("此模式下无法全屏");
                    return;
                }

                PlayVideo();
                this.isBeFullScreen = true;

                VideoPlayer player = new VideoPlayer { Source = Source, Volume = Volume, IsAutoPlay = true };
                player.SetFullScreen(MediaPlayer);
                FullScreenWindow.GetInstance().ShowView(player, new Action<UIElement>((d) =>
                {
                    this.isBeFullScreen = false;
                    Volume = player.Volume;
                    this.PauseVideo();
                    if (MediaPlayer != null)
                    {
                        ShowProcess(MediaPlayer.Time, MediaPlayer.Length);
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("全屏播放失败了" + ex.ToString());
            }
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo();
        }

        private void CenterPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo();
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            PauseVideo();
        }

        /// <summary>
        /// Set on press so that player ticks do not move the thumb during a drag.
        /// </summary>
        private void timelineSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            isDraggingProgress = true;
        }
        /// <summary>
        /// Seeks to the release point. The pointer x over the slider width, clamped to 0..1, gives
        /// the fraction: x 100 on a 400-wide slider with a 120000 duration gives 0.25 and 30000.
        /// </summary>
        private void timelineSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            isDraggingProgress = false;

            double per = 0;
            Slider view = (Slider)sender;
            if (view.ActualWidth > 0)
            {
                per = Mouse.GetPosition(view).X / (view.ActualWidth);
                if (per > 1) { per = 1; }
                if (per < 0) { per = 0; }
            }

            long current = (long)(per * Duration);
            // Called after the drag flag is cleared, otherwise ShowProcess would ignore it.
            ShowProcess(current, Duration);

            // While the cover is up there is no live video to seek, so the time is stored as a
            // smart start for the next play to apply.
            if (VideoCoverImage.Visibility == Visibility.Visible)
            {
                this._smartPlayStartTime = current;
            }
            else
            {
                if (MediaPlayer != null)
                {
                    MediaPlayer.Position = (float)per;
                }
            }
        }

        /// <summary>
        /// Updates Process, the time text and _lastChangeTime, doing nothing during a drag. A zero
        /// total gives progress 0. Duration is filled in only once, from the first non-zero total:
        /// current 30000 of total 120000 gives Process 0.25.
        /// </summary>
        private void ShowProcess(long current, long total)
        {
            if (isDraggingProgress) { return; }
            this.Process = total > 0 ? (double)current / total : 0;
            if (this.Duration == 0 && total != 0) { this.Duration = total; }
            timer.Text = TimeHelper.GetPlayerTimeText(current, total);

            _lastChangeTime = current;
        }
        /// <summary>
        /// Marks mouse moves handled so they do not bubble past this control.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Plays Source muted in a throwaway player and saves its first decoded frame as the cover.
        /// checkTime caps retries. If no tick arrives within 1500 the player is dropped and
        /// GetSnapshot runs again with one fewer try. With the default of 2 there are at most two
        /// VLC attempts, and a call with 0 returns at once.
        /// </summary>
        private void GetSnapshotByVLC(int checkTime = 2)
        {
            if (checkTime == 0) { return; }
            // The bottom bar stays hidden until a frame is saved; SavePlayerSnapshotByVLC shows it
            // again.
            this.BottomBar.Visibility = Visibility.Hidden;

            if (SnapshotPlayer != null && !SnapshotPlayer.IsDisposed)
            {
                SnapshotPlayer.Dispose();
                SnapshotPlayer = null;
            }

            Image image = new Image();
            SnapshotPlayer = new VlcVideoPlayer(image);

            bool ifHaveSnapshot = false;
            bool ifTimeChanged = false;
            // A tick means the media decoded. Each tick pauses the player, and the ifHaveSnapshot
            // flag limits saving to the first tick.
            SnapshotPlayer.TimeChanged += (sender, newTime) =>//已经开始播放了，代表视频格式正确
            {
                ifTimeChanged = true;

                if (SnapshotPlayer == null || SnapshotPlayer.VideoSource == null) { return; }

                SnapshotPlayer.Pause();
                if (!ifHaveSnapshot)
                {
                    ifHaveSnapshot = true;
                    SavePlayerSnapshotByVLC();
                }
            };

            SnapshotPlayer.Volume = 0;
            SnapshotPlayer.Play(new Uri(Source));
            TimerHelper.Deley(1500, () =>
            {
                if (!ifTimeChanged)
                {
                    try
                    {
                        if (SnapshotPlayer != null && !SnapshotPlayer.IsDisposed)
                        {
                            SnapshotPlayer.Dispose();
                        }
                        SnapshotPlayer = null;
                    }
                    catch
                    {
                    }

                    GetSnapshot(--checkTime);
                }
            });
        }

        /// <summary>
        /// Runs on the dispatcher. It sizes the view from the captured frame, shows it as the
        /// cover, and saves a copy under SnapshotName, in the temp folder for http sources and
        /// beside the video otherwise. The capture player is then disposed.
        /// </summary>
        private void SavePlayerSnapshotByVLC()
        {
            DispatcherHelper.BeginInvoke(() =>
            {
                if (!this.IsLoaded || string.IsNullOrEmpty(SnapshotName))
                {
                    // No cover is saved, but the capture player is still released.
                    if (SnapshotPlayer != null && !SnapshotPlayer.IsDisposed)
                    {
                        SnapshotPlayer.Dispose();
                    }
                    SnapshotPlayer = null;
                    return;
                }

                if (SnapshotPlayer != null && !SnapshotPlayer.IsDisposed)
                {
                    int isDetele = 0;
                    //折叠逻辑
                    this.NaturalVideoWidth = IsHorizontalFold ? SnapshotPlayer.VideoSource.Width / 2 : SnapshotPlayer.VideoSource.Width;
                    this.NaturalVideoHeight = IsFold ? SnapshotPlayer.VideoSource.Height / 2 : SnapshotPlayer.VideoSource.Height;

                    //判断是否是要反转
                    if (SnapshotPlayer.IsVideoOrientation)
                    {
                        this.NaturalVideoWidth = this.NaturalVideoHeight;
                        this.NaturalVideoHeight = SnapshotPlayer.VideoSource.Width;
                    }

                    // Fills in the length from the capture player only when Duration is still
                    // unknown.
                    if (this.Duration == 0)
                    {
                        ShowProcess(0, SnapshotPlayer.Length);
                    }

                    VideoCoverImageMask.Source = SnapshotPlayer.VideoSource;//加载截图
                    this.BottomBar.Visibility = Visibility.Visible;

                    //保存截图
                    string path = "";
                    if (Source.IndexOf("http") == 0)
                    {
                        path = FileManager.GetTempPath(SnapshotName);
                    }
                    else
                    {
                        path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Source), SnapshotName);
                    }

                    if (isDetele != 0)
                    {
                        var transgroup = new TransformedBitmap();
                        transgroup.BeginInit();
                        transgroup.Source = (BitmapSource)SnapshotPlayer.VideoSource;
                        transgroup.Transform = new ScaleTransform(SnapshotPlayer.VideoSource.Height / SnapshotPlayer.VideoSource.Width, SnapshotPlayer.VideoSource.Width / SnapshotPlayer.VideoSource.Height);
                        transgroup.EndInit();

                        var bitmap = ImageCompressHelper.CompressBitmapSize(ImageConvertHelper.ImageSourceToBitmap(transgroup), 1024);

                        bitmap.Save(path);
                        bitmap.Dispose();
                    }
                    else
                    {
                        var bitmap = ImageCompressHelper.CompressBitmapSize(ImageConvertHelper.ImageSourceToBitmap(SnapshotPlayer.VideoSource), 1024);

                        bitmap.Save(path);
                        bitmap.Dispose();
                    }

                    SnapshotPlayer.Dispose();
                    SnapshotPlayer = null;
                }
            });
        }

        /// <summary>
        /// Fills Duration from the shell details if it is zero, then tries the shell thumbnail as
        /// the cover. It saves the thumbnail beside the video, or in the temp folder for http
        /// sources, and reloads it through the image cache. Any failure is logged and the cover
        /// stays empty.
        /// </summary>
        private void GetSnapshot(int checkTime = 2)
        {
            try
            {
                //尝试获取时长
                if (Duration == 0)
                {
                    try
                    {
                        var shell = new Shell32.ShellClass();
                        Shell32.Folder objectFolder = shell.NameSpace(System.IO.Path.GetDirectoryName(Source));
                        Shell32.FolderItem file = objectFolder.ParseName(System.IO.Path.GetFileName(Source));
                        // Takes the first h:mm:ss match from the file's shell details text:
                        // "0:03:25" gives 205 seconds, so 205000. A missing or partial match fails
                        // parsing and is only logged.
                        var durationString = System.Text.RegularExpressions.Regex.Match(objectFolder.GetDetailsOf(file, -1), @"\d:\d{2}:\d{2}").Value.Split(':');
                        var totalSeconds = (int.Parse(durationString[0]) * 60 * 60 + int.Parse(durationString[1]) * 60 + int.Parse(durationString[2]));
                        long duration = totalSeconds * 1000;

                        ShowProcess(0, duration);
                    }
                    catch (Exception t)
                    {
                        LogHelper.Log("获取视频时长失败");
                        LogHelper.Log(t);
                    }
                }

                ShellFile shellFile = ShellFile.FromFilePath(Source);
                System.Drawing.Bitmap shellThumb = shellFile.Thumbnail.ExtraLargeBitmap;
                shellFile.Dispose();

                // Any other size counts as a real frame and is compressed, sized and saved as the
                // cover.
                if (shellThumb.Width == 1024 && shellThumb.Height == 1024)//获取不到图片就用VLC截取
                {
                    shellThumb.Dispose();
                    GetSnapshotByVLC(checkTime);
                }
                else
                {
                    shellThumb = ImageCompressHelper.CompressBitmapSize(shellThumb, 1024);

                    // The folded axis is halved here too, as with cached covers.
                    this.NaturalVideoWidth = IsHorizontalFold ? shellThumb.Width / 2 : shellThumb.Width;
                    this.NaturalVideoHeight = IsFold ? shellThumb.Height / 2 : shellThumb.Height;

                    string SnapshotSource = "";
                    if (Source.IndexOf("http") == 0)
                    {
                        SnapshotSource = FileManager.GetTempPath(SnapshotName);
                    }
                    else
                    {
                        SnapshotSource = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Source), SnapshotName);
                    }
                    shellThumb.Save(SnapshotSource);
                    shellThumb.Dispose();

                    var imageCache = ImageCacheHelper.GetImageCache(SnapshotName, 0);
                    if (imageCache != null)
                    {
                        VideoCoverImageMask.Source = imageCache.bitmapImage;
                        BottomBar.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("视频截图失败:");
                LogHelper.Log(ex);
            }
        }


        #endregion

        /// <summary>
        /// Marks touch-down on the volume slider handled so the touch does not bubble past this
        /// control.
        /// </summary>
        private void volumeSlider_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }
    }
}
