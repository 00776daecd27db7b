// 替身：编辑器 SDK 的图形模型与插件接口（编辑器本体无法获得）。只有视频图形用到的成员。
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    public enum ShapeType
    {
        Video
    }

    /// <summary>
    /// 工具栏上的图形按钮，编辑器只是把它传给插件
    /// </summary>
    public class ShapeButton
    {
    }

    public class ShapeStyle : ObservableObject
    {
        private double width;
        public double Width
        {
            get { return width; }
            set { Set(ref width, value); }
        }

        private double height;
        public double Height
        {
            get { return height; }
            set { Set(ref height, value); }
        }

        private double x;
        public double X
        {
            get { return x; }
            set { Set(ref x, value); }
        }

        private double y;
        public double Y
        {
            get { return y; }
            set { Set(ref y, value); }
        }

        public void SetRect(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public class VideoExtStyle : ObservableObject
    {
        private bool autoPlay;
        public bool AutoPlay
        {
            get { return autoPlay; }
            set { Set(ref autoPlay, value); }
        }

        private bool onlinePlay;
        public bool OnlinePlay
        {
            get { return onlinePlay; }
            set { Set(ref onlinePlay, value); }
        }

        private string snapshot = "";
        public string Snapshot
        {
            get { return snapshot; }
            set { Set(ref snapshot, value); }
        }

        /// <summary>
        /// 时长，毫秒
        /// </summary>
        private long duration;
        public long Duration
        {
            get { return duration; }
            set { Set(ref duration, value); }
        }

        private bool isFold;
        public bool IsFold
        {
            get { return isFold; }
            set { Set(ref isFold, value); }
        }

        private bool isHorizontalFold;
        public bool IsHorizontalFold
        {
            get { return isHorizontalFold; }
            set { Set(ref isHorizontalFold, value); }
        }

        private bool isHidePlayButton;
        public bool IsHidePlayButton
        {
            get { return isHidePlayButton; }
            set { Set(ref isHidePlayButton, value); }
        }

        private bool isHideProgressBar;
        public bool IsHideProgressBar
        {
            get { return isHideProgressBar; }
            set { Set(ref isHideProgressBar, value); }
        }

        /// <summary>
        /// 音量 0到1，新视频满音量
        /// </summary>
        private double volume = 1;
        public double Volume
        {
            get { return volume; }
            set { Set(ref volume, value); }
        }
    }

    public class Shape
    {
        public int id { get; set; }
        public string media { get; set; }
        public object extensionStyle { get; set; }
        public ShapeStyle shapeStyle { get; set; } = new ShapeStyle();
    }

    public static class ShapeFactory
    {
        private static int lastId;

        /// <summary>
        /// 新图形交给编辑器当前页，宿主在此显示它
        /// </summary>
        public static event Action<Shape> ShapeAdded;

        public static Shape VideoShapeFromPresentation(string media)
        {
            return new Shape { id = ++lastId, media = media, extensionStyle = new VideoExtStyle() };
        }

        /// <summary>
        /// 在线视频：大小为0，由播放器读到视频后填入
        /// </summary>
        public static Shape VideoShapeWithUrl(string url)
        {
            Shape shape = VideoShapeFromPresentation(url);
            ShapeAdded?.Invoke(shape);
            return shape;
        }
    }

    public interface IShapeBaseVM
    {
        Shape Shape { get; set; }
        ShapeType ShapeType { get; set; }
        void OnDataLoaded();
    }

    public class ShapeBaseWithCtrlBarVM : ViewModelBase, IShapeBaseVM
    {
        /// <summary>
        /// 八个缩放点与旋转点
        /// </summary>
        public Visibility[] ThumbVisibilities { get; } = Enumerable.Repeat(Visibility.Visible, 9).ToArray();

        public Shape Shape { get; set; }
        public ShapeType ShapeType { get; set; }
        public bool IsTemplateShape { get; set; }

        /// <summary>
        /// 数据加载后可用，移出页面后不可用
        /// </summary>
        private bool ifCanUse;
        public bool IfCanUse
        {
            get { return ifCanUse; }
            set { Set(ref ifCanUse, value); }
        }

        public virtual void OnDataLoaded()
        {
            IfCanUse = true;
        }

        public virtual void OnUnUsed()
        {
            IfCanUse = false;
        }
    }

    public delegate void IsShowChangedDelegate();

    public interface ISolutionVM
    {
        Visibility IsShow { get; set; }
        IsShowChangedDelegate IsShowChangedEvent { get; set; }
        void Show();
    }

    public interface IShapeManager
    {
        ShapeType ShapeType { get; }
        bool IfSetLocation { get; }
        List<string> GetUsedResources(Shape shape);
        IShapeBaseVM CreateShapeVM();
        UserControl CreateShapeView();
    }

    public interface IShapeDropCreate
    {
        Shape CreateDefaultShape(ShapeButton shapeButton);
    }

    public interface IShapeRightMenu
    {
        List<MultiRightMenuModel> GetMenuList(IShapeBaseVM vm);
        void ExcuteMenu(IShapeBaseVM vm, RightMenuType type);
    }

    public interface IShapeAttribute
    {
        UserControl CreateAttributeView(string attributeType);
        void ShowAttribute(string type = null);
    }

    public interface IShapeSolution
    {
        ISolutionVM GetSolutionVM(string name);
        UserControl GetSolutionView(string name);
    }
}
