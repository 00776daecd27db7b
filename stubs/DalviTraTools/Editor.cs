// 替身：编辑器 SDK 的编辑服务（选择、撤销记录、属性页、右键菜单、页面）。编辑器本体无法获得。
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    public enum LoginEvents
    {
        Logout
    }

    public class BaseVM : ViewModelBase
    {
        /// <summary>
        /// 登记关心的登录事件；登录服务属于编辑器，这里不重建，所以不会有事件到来
        /// </summary>
        protected void Register(List<object> events)
        {
        }
    }

    public class EditorPage : ViewModelBase
    {
        /// <summary>
        /// 显示属性页，并按当前选择刷新
        /// </summary>
        public void Show()
        {
            RaiseProperty();
        }

        public virtual void RaiseProperty()
        {
        }
    }

    public class EditorInstance<T> : EditorPage where T : EditorInstance<T>, new()
    {
        protected static T instance;

        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }

        /// <summary>
        /// 属性页登记到编辑器的面板宿主；宿主示例直接摆放 CreateAttributeView 的视图，无需登记
        /// </summary>
        protected void RegisterPage(EditorPage page)
        {
        }

        /// <summary>
        /// 对每个选中图形的扩展样式执行，带上序号
        /// </summary>
        protected void SetExtension<TExt>(Action<TExt, int> action) where TExt : class
        {
            for (int i = 0; i < SelectShapeVMManager.CurrentSelectShapeVMs.Count; i++)
            {
                action(SelectShapeVMManager.CurrentSelectShapeVMs[i].Shape.extensionStyle as TExt, i);
            }
        }
    }

    public static class SelectShapeVMManager
    {
        public static List<IShapeBaseVM> CurrentSelectShapeVMs { get; } = new List<IShapeBaseVM>();
    }

    public enum ActionType
    {
        调整,
        ShapeAttrChanged
    }

    public class PrepareEditorVM
    {
        /// <summary>
        /// 撤销记录
        /// </summary>
        public List<KeyValuePair<ActionType, object>> Actions { get; } = new List<KeyValuePair<ActionType, object>>();

        /// <summary>
        /// 当前学科，0为全部
        /// </summary>
        public int SelectShapeSubjectTypeId { get; set; }

        /// <summary>
        /// 幻灯片区域
        /// </summary>
        public FrameworkElement PrepareEditorCaptureContent { get; set; }

        public void AddAction(ActionType type, object data = null)
        {
            Actions.Add(new KeyValuePair<ActionType, object>(type, data));
        }

        public void ShowVideoPlayDialogVM(string url)
        {
            ShowVideoPlay(url, "知识点视频预览");
        }

        public void ShowVideoPlayEnglishDialogVM(string url)
        {
            ShowVideoPlay(url, "视频预览");
        }

        private void ShowVideoPlay(string url, string title)
        {
            new Window { Title = title, Width = 800, Height = 500, Content = new MediaElement { Source = new Uri(url) } }.Show();
        }
    }

    public static class ShapesEditParams
    {
        public static PrepareEditorVM PrepareEditorVM { get; } = new PrepareEditorVM();
    }

    public enum RightMenuType
    {
        MulTi_FoldVideo,
        FoldVideoVertical,
        FoldVideoHorizontal,
        FoldVideoBack,
        VideoReplace,
        SaveOut,
        MultiPalyMouth,
        PlayVideoHidePalyButton,
        PalyVideoHideProgressBar
    }

    public class MultiRightMenuModel
    {
        public static MultiRightMenuModel FoldVideoVertical { get; } = new MultiRightMenuModel { MenuType = RightMenuType.FoldVideoVertical, Name = "纵向折叠" };
        public static MultiRightMenuModel FoldVideoHorizontal { get; } = new MultiRightMenuModel { MenuType = RightMenuType.FoldVideoHorizontal, Name = "横向折叠" };
        public static MultiRightMenuModel FoldVideoBack { get; } = new MultiRightMenuModel { MenuType = RightMenuType.FoldVideoBack, Name = "视频展开" };
        public static MultiRightMenuModel VideoReplace { get; } = new MultiRightMenuModel { MenuType = RightMenuType.VideoReplace, Name = "视频替换" };
        public static MultiRightMenuModel SaveVideoOut { get; } = new MultiRightMenuModel { MenuType = RightMenuType.SaveOut, Name = "视频另存为" };

        public RightMenuType MenuType { get; set; }
        public string Name { get; set; }
        public List<MultiRightMenuModel> ChildList { get; set; }
        /// <summary>
        /// 置灰
        /// </summary>
        public bool IsAshDisposal { get; set; }
        public bool IsCheckedMenu { get; set; }
    }

    public static class ShapeStyleChangeManager
    {
        public static void SetPlayVideoPlayButton(bool isHide)
        {
            SetSelectedVideoStyles(style => style.IsHidePlayButton = isHide);
        }

        public static void SetPlayVideoHideProgressBar(bool isHide)
        {
            SetSelectedVideoStyles(style => style.IsHideProgressBar = isHide);
        }

        private static void SetSelectedVideoStyles(Action<VideoExtStyle> change)
        {
            foreach (IShapeBaseVM item in SelectShapeVMManager.CurrentSelectShapeVMs)
            {
                if (item.Shape.extensionStyle is VideoExtStyle style)
                {
                    change(style);
                }
            }
        }
    }

    public enum PageType
    {
        PreparePage,
        BeamerPage,
        ManageClassRoom
    }

    public class PageManager
    {
        public static PageManager Instance { get; } = new PageManager();

        public PageType CurrentPage { get; set; }
    }

    public static class ShapeAttachManager
    {
        /// <summary>
        /// 编辑器重画选中框；宿主示例不画选中框
        /// </summary>
        public static void RefreshMovingRect(object sender, bool isMoving)
        {
        }
    }

    public static class ShapeBehavior
    {
        /// <summary>
        /// 控制条所在的 Grid，编辑器拖动图形时不拦截其中的鼠标
        /// </summary>
        public static readonly DependencyProperty CtrlGridProperty = DependencyProperty.RegisterAttached("CtrlGrid", typeof(Grid), typeof(ShapeBehavior));

        public static void SetCtrlGrid(DependencyObject element, Grid grid)
        {
            element.SetValue(CtrlGridProperty, grid);
        }
    }
}
