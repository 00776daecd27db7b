/*
 * A WPF host loads a video shape plugin through MEF and drives it the way an editor would. A
 * toolbar inserts shapes, switches the page type, sends play, pause and clip messages, and opens
 * library panels. Each shape gets a view-model and a view placed on a 960×540 slide canvas, with
 * click selection, a context menu and a shared attribute view. The one exported manager object is
 * cast to several plugin interfaces, so it must implement all of them. The shapes list mirrors the
 * slide's children, is rebuilt in order on page change, and on close each shape's used resources
 * are printed to the console.
 */
using DalviTra;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VideoHost
{
    /// <summary>
    /// 宿主示例：像编辑器一样用 MEF 加载视频图形插件，提供幻灯片、选择、右键菜单、属性面板和视频库面板
    /// </summary>
    public class HostWindow : Window
    {
        /// <summary>
        /// The exported manager is also cast to IShapeDropCreate, IShapeAttribute, IShapeRightMenu,
        /// IShapeSolution and IShapeSelectedVM; a plugin lacking one of these throws
        /// InvalidCastException when that feature is first used.
        /// </summary>
        private readonly IShapeManager manager;
        /// <summary>
        /// Place treats the centre of this fixed 960×540 area as the origin, and ClipToBounds hides
        /// any part of a shape that falls outside it.
        /// </summary>
        private readonly Canvas slide = new Canvas { Width = 960, Height = 540, Background = Brushes.White, ClipToBounds = true };
        private readonly Grid panelHost = new Grid { Width = 520 };
        /// <summary>
        /// Solution views are cached by name, so OpenPanel creates and adds each view only once and
        /// HidePanels knows which panels exist.
        /// </summary>
        private readonly Dictionary<string, UserControl> panels = new Dictionary<string, UserControl>();
        /// <summary>
        /// View-models are kept in insertion order and in step with slide.Children; ChangePage
        /// rebuilds both lists from this one.
        /// </summary>
        private readonly List<IShapeBaseVM> shapes = new List<IShapeBaseVM>();

        [STAThread]
        public static void Main(string[] args)
        {
            // 启动参数为页面：BeamerPage（可全屏）、ManageClassRoom（自动播放），默认为编辑页
            if (args.Length > 0 && Enum.TryParse(args[0], out PageType page))
            {
                // The page must be set before the window is built, because the constructor reads
                // CurrentPage for the page picker and the title; an argument that does not parse
                // leaves the default page.
                PageManager.Instance.CurrentPage = page;
            }
            // OnMainWindowClose ends the application when this window closes, even if tip, preview
            // or full-screen windows are still open.
            new Application { ShutdownMode = ShutdownMode.OnMainWindowClose }.Run(new HostWindow());
        }

        public HostWindow()
        {
            // Only DalviTraVideo.dll in the application folder is catalogued; if it is missing or
            // exports no IShapeManager contract, GetExportedValue throws and the window is never
            // shown.
            CompositionContainer container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "DalviTraVideo.dll"));
            manager = container.GetExportedValue<IShapeManager>("IShapeManager");
            // This is set before any shape exists, so every shape the plugin creates can already
            // find the slide canvas.
            ShapesEditParams.PrepareEditorVM.PrepareEditorCaptureContent = slide;
            // Shapes that the plugin adds by itself through ShapeFactory go through AddShape, the
            // same path as the insert button.
            ShapeFactory.ShapeAdded += AddShape;

            StackPanel toolbar = new StackPanel { Orientation = Orientation.Horizontal };
            // The default shape is built from a fresh ShapeButton and goes through AddShape like
            // any other shape.
            toolbar.Children.Add(ToolButton("插入视频", () => AddShape(((IShapeDropCreate)manager).CreateDefaultShape(new ShapeButton()))));
            toolbar.Children.Add(ToolButton("视频库", () => OpenPanel("视频库")));
            toolbar.Children.Add(ToolButton("知识点视频库", () => OpenPanel("知识点视频库")));
            toolbar.Children.Add(ToolButton("关闭面板", HidePanels));
            ComboBox pagePicker = new ComboBox { ItemsSource = Enum.GetValues(typeof(PageType)), SelectedItem = PageManager.Instance.CurrentPage, Margin = new Thickness(4) };
            // Every change of page moves all current shapes through ChangePage, which re-creates
            // their views and view-models.
            pagePicker.SelectionChanged += (s, e) => ChangePage((PageType)pagePicker.SelectedItem);
            toolbar.Children.Add(pagePicker);
            // 编辑器的动画与课堂控制发给视频的消息
            toolbar.Children.Add(ToolButton("播放", () => SendToSelected(PrepareEvents.指定音频视频开始, null)));
            toolbar.Children.Add(ToolButton("暂停", () => SendToSelected(PrepareEvents.指定音频视频暂停, null)));
            TextBox rangeBox = new TextBox { Text = "2000-5000", Width = 80, Margin = new Thickness(4), ToolTip = "片段：开始-结束，毫秒" };
            toolbar.Children.Add(rangeBox);
            toolbar.Children.Add(ToolButton("片段播放", () =>
            {
                // For example, "2000-5000" splits into two parts and sends {2000, 5000} as the
                // tag; text that does not give exactly two integers, such as "2000" or "-100-500",
                // sends nothing.
                string[] range = rangeBox.Text.Split('-');
                if (range.Length == 2 && long.TryParse(range[0], out long start) && long.TryParse(range[1], out long end))
                {
                    SendToSelected(PrepareEvents.智能指定音频视频开始, new long[] { start, end });
                }
            }));
            // These two messages carry no shape id, so they are sent whether or not a shape is
            // selected.
            toolbar.Children.Add(ToolButton("全部暂停", () => MessengerHelper.Send(PrepareEvents.音频视频公共暂停, null)));
            toolbar.Children.Add(ToolButton("全部停止", () => MessengerHelper.Send(PrepareEvents.音频视频公共停止, null)));

            DockPanel root = new DockPanel();
            DockPanel.SetDock(toolbar, Dock.Top);
            root.Children.Add(toolbar);
            UserControl attributeView = ((IShapeAttribute)manager).CreateAttributeView("function");
            attributeView.Width = 160;
            DockPanel.SetDock(attributeView, Dock.Left);
            root.Children.Add(attributeView);
            DockPanel.SetDock(panelHost, Dock.Right);
            root.Children.Add(panelHost);
            root.Children.Add(new Border { Background = Brushes.Gray, Child = slide });

            Title = "视频图形宿主示例 - " + PageManager.Instance.CurrentPage;
            Width = 1700;
            Height = 700;
            Content = root;
            Closing += (s, e) =>
            {
                foreach (IShapeBaseVM vm in shapes)
                {
                    // Each shape's resource list is joined with commas on one line, for example
                    // "id: a.mp4, b.png".
                    Console.WriteLine(vm.Shape.id + ": " + string.Join(", ", manager.GetUsedResources(vm.Shape)));
                }
            };
        }

        private static Button ToolButton(string text, Action action)
        {
            Button button = new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            button.Click += (s, e) => action();
            return button;
        }

        /// <summary>
        /// 新图形放到幻灯片上，位置与大小随 shapeStyle 变化
        /// </summary>
        private void AddShape(Shape shape)
        {
            // When the plugin does not position new shapes itself, the host calls SetRect(0, 0) on
            // the style before the first Place.
            if (!manager.IfSetLocation)
            {
                shape.shapeStyle.SetRect(0, 0);
            }
            IShapeBaseVM vm = manager.CreateShapeVM();
            UserControl view = manager.CreateShapeView();
            // Shape and ShapeType are assigned before OnDataLoaded, so the view-model loads with
            // its data in place; the view only gets it as DataContext afterwards.
            vm.Shape = shape;
            vm.ShapeType = manager.ShapeType;
            vm.OnDataLoaded();
            view.DataContext = vm;
            view.BorderBrush = Brushes.LightGray;
            view.BorderThickness = new Thickness(1);
            view.ContextMenu = new ContextMenu();
            // The menu is rebuilt from the manager on every opening, so enabled and checked states
            // always reflect the shape's current state.
            view.ContextMenuOpening += (s, e) => FillMenu(view.ContextMenu.Items, ((IShapeRightMenu)manager).GetMenuList(vm), vm);
            view.PreviewMouseDown += (s, e) =>
            {
                // A press selects only this shape, replacing any earlier selection;
                // PreviewMouseDown tunnels, so this runs before controls inside the view handle
                // the press.
                SelectShapeVMManager.CurrentSelectShapeVMs.Clear();
                SelectShapeVMManager.CurrentSelectShapeVMs.Add(vm);
                ((IShapeAttribute)manager).ShowAttribute();
            };
            Place(view, shape.shapeStyle);
            // Any property change on the style re-runs Place, which keeps size and position in
            // step as the plugin edits the style.
            shape.shapeStyle.PropertyChanged += (s, e) => Place(view, shape.shapeStyle);
            slide.Children.Add(view);
            shapes.Add(vm);
        }

        /// <summary>
        /// 像编辑器进入页面一样：图形停用并移出幻灯片，换页，清除选择，再按原顺序重新加入
        /// </summary>
        private void ChangePage(PageType page)
        {
            List<Shape> onSlide = new List<Shape>();
            foreach (IShapeBaseVM vm in shapes)
            {
                ((ShapeBaseWithCtrlBarVM)vm).OnUnUsed();
                onSlide.Add(vm.Shape);
            }
            slide.Children.Clear();
            shapes.Clear();
            // The new page is set before the shapes are re-added, so the new view-models load
            // under it; the selection is cleared because it still holds the discarded view-models.
            PageManager.Instance.CurrentPage = page;
            SelectShapeVMManager.CurrentSelectShapeVMs.Clear();
            Title = "视频图形宿主示例 - " + page;
            onSlide.ForEach(AddShape);
        }

        /// <summary>
        /// 消息带选中图形的 id；没有选中时不发
        /// </summary>
        private void SendToSelected(PrepareEvents msgId, object tag)
        {
            if (SelectShapeVMManager.CurrentSelectShapeVMs.Count > 0)
            {
                // Only the first selected shape is addressed; its id goes as the message data and
                // the caller's value as the tag.
                MessengerHelper.Send(msgId, SelectShapeVMManager.CurrentSelectShapeVMs[0].Shape.id, tag);
            }
        }

        /// <summary>
        /// 幻灯片的原点在中心
        /// </summary>
        private void Place(UserControl view, ShapeStyle style)
        {
            view.Width = style.Width;
            view.Height = style.Height;
            // For example, a 320×180 style with X -160 and Y -90 lands at Left 480-160 = 320 and
            // Top 270-90 = 180, centred on the slide.
            Canvas.SetLeft(view, slide.Width / 2 + style.X);
            Canvas.SetTop(view, slide.Height / 2 + style.Y);
        }

        private void FillMenu(ItemCollection items, List<MultiRightMenuModel> models, IShapeBaseVM vm)
        {
            items.Clear();
            foreach (MultiRightMenuModel model in models)
            {
                // A greyed model gives a disabled item.
                MenuItem item = new MenuItem { Header = model.Name, IsEnabled = !model.IsAshDisposal, IsChecked = model.IsCheckedMenu };
                // Items with children become submenus with no click action of their own; the
                // recursion handles any depth.
                if (model.ChildList != null)
                {
                    FillMenu(item.Items, model.ChildList, vm);
                }
                else
                {
                    item.Click += (s, e) => ((IShapeRightMenu)manager).ExcuteMenu(vm, model.MenuType);
                }
                items.Add(item);
            }
        }

        /// <summary>
        /// 打开视频库面板；面板随 IsShowChangedEvent 显示或隐藏
        /// </summary>
        private void OpenPanel(string name)
        {
            IShapeSolution solution = (IShapeSolution)manager;
            ISolutionVM vm = solution.GetSolutionVM(name);
            if (!panels.ContainsKey(name))
            {
                UserControl view = solution.GetSolutionView(name);
                panels[name] = view;
                panelHost.Children.Add(view);
                // Visibility is driven by the view-model: the view follows whenever the callback
                // runs, so showing and hiding go through IsShow, not through the view.
                vm.IsShowChangedEvent = () => view.Visibility = vm.IsShow;
            }
            // Every cached panel, including this one, is hidden first and then the requested one
            // is shown, so opened panels do not stack in panelHost.
            HidePanels();
            vm.Show();
        }

        /// <summary>
        /// Only panels already opened through OpenPanel are in the cache, so a panel never opened
        /// is untouched.
        /// </summary>
        private void HidePanels()
        {
            foreach (string name in panels.Keys)
            {
                ((IShapeSolution)manager).GetSolutionVM(name).IsShow = Visibility.Collapsed;
            }
        }
    }
}
