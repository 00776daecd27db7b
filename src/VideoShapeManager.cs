/*
 * Plugs the video shape type into the editor through a MEF export under the "IShapeManager"
 * contract: it creates default shapes, view models and views, binds the view to the view model's
 * Shape and its VideoExtStyle, supplies attribute and library panels by name, lists the media
 * files a shape uses, and builds and runs the right-click menu. Fold and replace commands act on
 * the shapes in SelectShapeVMManager's current selection and end by recording a ShapeAttrChanged
 * action. Fold state lives in IsFold and IsHorizontalFold; this code sets at most one at a time,
 * and each halves the matching dimension until undone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace DalviTra
{
    [Export("IShapeManager", typeof(IShapeManager))]
    public class VideoShapeManager : IShapeManager, IShapeDropCreate, IShapeRightMenu, IShapeAttribute, IShapeSolution
    {
        #region 接口实现
        public ShapeType ShapeType
        {
            get
            {
                return ShapeType.Video;
            }
        }

        public bool IfSetLocation
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Lists the media file name and, when set, the snapshot name; because the snapshot check
        /// sits inside the media check, a shape without media yields an empty list even if it has a
        /// snapshot.
        /// </summary>
        public List<string> GetUsedResources(Shape shape)
        {
            List<string> resourceList = new List<string>();
            if (!string.IsNullOrEmpty(shape.media))
            {
                resourceList.Add(shape.media);
                VideoExtStyle ess = shape.extensionStyle as VideoExtStyle;
                if (ess != null && !string.IsNullOrEmpty(ess.Snapshot))
                {
                    resourceList.Add(ess.Snapshot);
                }
            }
            return resourceList;
        }
        /// <summary>
        /// 创建图形ViewModel
        /// </summary>
        /// <returns></returns>
        public IShapeBaseVM CreateShapeVM()
        {
            return new VideoShapeVM();
        }

        /// <summary>
        /// Binding paths resolve against the data context the view later receives: Shape paths
        /// reach the model, while VideoSource, NaturalWidth, NaturalHeight and IfCanFull are read
        /// from the context object itself. The TwoWay bindings let values set inside the view, such
        /// as snapshot name, duration, natural size and volume, flow back into the shape and view
        /// model.
        /// </summary>
        public UserControl CreateShapeView()
        {
            VideoShapeView videoView = new VideoShapeView();
            videoView.SetBinding(VideoShapeView.ShapeIdProperty, new System.Windows.Data.Binding("Shape.id"));
            videoView.SetBinding(VideoShapeView.IsAutoPlayProperty, new System.Windows.Data.Binding("Shape.extensionStyle.AutoPlay"));
            videoView.SetBinding(VideoShapeView.IsFoldProperty, new System.Windows.Data.Binding("Shape.extensionStyle.IsFold"));
            videoView.SetBinding(VideoShapeView.IsHorizontalFoldProperty, new System.Windows.Data.Binding("Shape.extensionStyle.IsHorizontalFold"));
            videoView.SetBinding(VideoShapeView.SourceProperty, new System.Windows.Data.Binding("VideoSource"));
            videoView.SetBinding(VideoShapeView.SnapshotNameProperty, new System.Windows.Data.Binding("Shape.extensionStyle.Snapshot") { Mode = System.Windows.Data.BindingMode.TwoWay });
            videoView.SetBinding(VideoShapeView.DurationProperty, new System.Windows.Data.Binding("Shape.extensionStyle.Duration") { Mode = System.Windows.Data.BindingMode.TwoWay });
            videoView.SetBinding(VideoShapeView.NaturalVideoWidthProperty, new System.Windows.Data.Binding("NaturalWidth") { Mode = System.Windows.Data.BindingMode.TwoWay });
            videoView.SetBinding(VideoShapeView.NaturalVideoHeightProperty, new System.Windows.Data.Binding("NaturalHeight") { Mode = System.Windows.Data.BindingMode.TwoWay });

            videoView.SetBinding(VideoShapeView.IsHidePlayButtonProperty, new System.Windows.Data.Binding("Shape.extensionStyle.IsHidePlayButton"));
            videoView.SetBinding(VideoShapeView.IsHideProgressBarProperty, new System.Windows.Data.Binding("Shape.extensionStyle.IsHideProgressBar"));

            videoView.SetBinding(VideoShapeView.IfCanFullScreenProperty, new System.Windows.Data.Binding("IfCanFull"));

            videoView.SetBinding(VideoShapeView.VolumeProperty, new System.Windows.Data.Binding("Shape.extensionStyle.Volume") { Mode = System.Windows.Data.BindingMode.TwoWay });

            return videoView;
        }

        /// <summary>
        /// Only the "function" panel exists for video; every other key yields null, so callers must
        /// cope with a missing panel.
        /// </summary>
        public UserControl CreateAttributeView(string attributeType)
        {
            if (attributeType == "function")   //以文件的名字用来区分不同的属性面板
            {
                return new VideoEditorView();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 创建图像解决方案视图
        /// </summary>
        /// <returns></returns>
        public ISolutionVM GetSolutionVM(string name)
        {
            // The two library names map to the same singleton view models that the matching dialog
            // views use as data context; any other name gives null.
            if (name == "视频库")
                return VideoLibraryByEnglishDialogVM.Instance;
            if (name == "知识点视频库")
                return VideoLibraryDialogVM.Instance;
            return null;
        }

        /// <summary>
        /// 创建图像解决方案视图
        /// </summary>
        /// <returns></returns>
        public UserControl GetSolutionView(string name)
        {
            // A new view is built on each call, but it binds to the singleton returned by
            // GetSolutionVM for the same name.
            if (name == "视频库")
                return new VideoLibraryByEngLishDialogView();
            if (name == "知识点视频库")
                return new VideoLibraryDialogView();
            return null;
        }

        /// <summary>
        /// 创建图形属性视图
        /// </summary>
        public void ShowAttribute(string type = null)
        {
            ((EditorPage)EditorInstance<VideoEditorVM>.Instance).Show();
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// The fold submenu and the play-time submenu appear only when the shape has a
        /// VideoExtStyle; replace and save-out are added in every case.
        /// </summary>
        public List<MultiRightMenuModel> GetMenuList(IShapeBaseVM vm)
        {
            List<MultiRightMenuModel> menuList = new List<MultiRightMenuModel>();
            VideoExtStyle ess = vm.Shape.extensionStyle as VideoExtStyle;
            if (ess != null)
            {
                menuList.Add(new MultiRightMenuModel() { MenuType = RightMenuType.MulTi_FoldVideo, Name = "折叠视频", ChildList = new List<MultiRightMenuModel>() { MultiRightMenuModel.FoldVideoVertical, MultiRightMenuModel.FoldVideoHorizontal, MultiRightMenuModel.FoldVideoBack } });

                // The fold children are shared static items, so their IsAshDisposal flags are
                // reset on every call to match this shape. Example: a vertically folded video sets
                // the flag on FoldVideoVertical only, while an unfolded one sets it on
                // FoldVideoBack only.
                MultiRightMenuModel.FoldVideoVertical.IsAshDisposal = ess.IsFold;
                MultiRightMenuModel.FoldVideoHorizontal.IsAshDisposal = ess.IsHorizontalFold;
                MultiRightMenuModel.FoldVideoBack.IsAshDisposal = !ess.IsFold && !ess.IsHorizontalFold;
            }
            menuList.Add(MultiRightMenuModel.VideoReplace);
            menuList.Add(MultiRightMenuModel.SaveVideoOut);
            if (ess != null)
            {
                // These items are created fresh each time with IsCheckedMenu copied from the
                // shape's current flags, so the checks mirror stored state.
                MultiRightMenuModel palyMouth = new MultiRightMenuModel() { MenuType = RightMenuType.MultiPalyMouth, Name = "授课时", ChildList = new List<MultiRightMenuModel>() { new MultiRightMenuModel() { MenuType = RightMenuType.PlayVideoHidePalyButton, Name = "隐藏播放按钮", IsCheckedMenu = ess.IsHidePlayButton }, new MultiRightMenuModel() { MenuType = RightMenuType.PalyVideoHideProgressBar, Name = "隐藏播放进度条", IsCheckedMenu = ess.IsHideProgressBar } } };
                menuList.Add(palyMouth);
            }
            return menuList;
        }

        /// <summary>
        /// Fold and replace ignore vm and work on the current selection, SaveOut exports only vm's
        /// file, and the two hide toggles read vm's current flag and pass its inverse. Menu types
        /// not listed here, such as the submenu headers, do nothing.
        /// </summary>
        public void ExcuteMenu(IShapeBaseVM vm, RightMenuType type)
        {
            switch (type)
            {
                case RightMenuType.FoldVideoVertical:
                    FoldVideo();
                    break;
                case RightMenuType.FoldVideoHorizontal:
                    FoldVideo(true);
                    break;
                case RightMenuType.FoldVideoBack:
                    FoldVideoBack();
                    break;
                case RightMenuType.VideoReplace:    //视频替换
                    VideoReplace();
                    break;
                case RightMenuType.SaveOut:
                    SaveOut(vm);
                    break;
                case RightMenuType.PlayVideoHidePalyButton:
                    {
                        VideoExtStyle ext_style = vm.Shape.extensionStyle as VideoExtStyle;
                        // Acts as a toggle: true is passed when the button is currently shown, and
                        // false when it is hidden or the shape has no VideoExtStyle.
                        PlayVideoHidePalyButton(ext_style != null && !ext_style.IsHidePlayButton);
                    }
                    break;
                case RightMenuType.PalyVideoHideProgressBar:
                    {
                        VideoExtStyle ext_style = vm.Shape.extensionStyle as VideoExtStyle;
                        PlayVideoHideProgressBar(ext_style != null && !ext_style.IsHideProgressBar);
                    }
                    break;
            }
        }

        /// <summary>
        /// Switching direction first undoes the other fold so the size stays consistent, and
        /// folding again in the same direction changes nothing. Example: 220x138 folded vertically
        /// is 220x69; folding it horizontally doubles height back to 138 and halves width to 110,
        /// giving 110x138.
        /// </summary>
        private void FoldVideo(bool isHorizontal = false)   //折叠视频
        {
            foreach (IShapeBaseVM item in SelectShapeVMManager.CurrentSelectShapeVMs)
            {
                if (item.ShapeType == ShapeType.Video)
                {
                    VideoExtStyle ext_style = item.Shape.extensionStyle as VideoExtStyle;
                    if (ext_style != null)
                    {
                        if (isHorizontal && !ext_style.IsHorizontalFold)  //横向折叠
                        {
                            if (ext_style.IsFold)   //如果是竖向折叠的，就返回到原始大小
                            {
                                ext_style.IsFold = false;
                                //直接改为原始大小
                                item.Shape.shapeStyle.Height = item.Shape.shapeStyle.Height * 2;
                            }
                            item.Shape.shapeStyle.Width = item.Shape.shapeStyle.Width / 2;
                            ext_style.IsHorizontalFold = true;
                        }
                        else if (!isHorizontal && !ext_style.IsFold)  //纵向折叠
                        {
                            if (ext_style.IsHorizontalFold)  //如果是横向折叠的,就返回到原始大小
                            {
                                ext_style.IsHorizontalFold = false;
                                //直接改为原始大小
                                item.Shape.shapeStyle.Width = item.Shape.shapeStyle.Width * 2;
                            }
                            item.Shape.shapeStyle.Height = item.Shape.shapeStyle.Height / 2;
                            ext_style.IsFold = true;
                        }
                    }
                }
            }
            // Called once after the loop, including when no shape was folded.
            ShapesEditParams.PrepareEditorVM.AddAction(ActionType.ShapeAttrChanged);
        }


        /// <summary>
        /// Doubles whichever dimension its set flag had halved and clears that flag; shapes with
        /// neither flag set are left alone. Example: a horizontally folded 110x138 video returns to
        /// 220x138.
        /// </summary>
        private void FoldVideoBack()   //视频展开
        {
            foreach (IShapeBaseVM item in SelectShapeVMManager.CurrentSelectShapeVMs)
            {
                if (item.ShapeType == ShapeType.Video)
                {
                    VideoExtStyle ext_style = item.Shape.extensionStyle as VideoExtStyle;
                    if (ext_style != null)
                    {
                        if (ext_style.IsFold || ext_style.IsHorizontalFold)
                        {
                            if (ext_style.IsFold)
                            {
                                ext_style.IsFold = false;
                                //直接改为原始大小
                                item.Shape.shapeStyle.Height = item.Shape.shapeStyle.Height * 2;
                            }
                            if (ext_style.IsHorizontalFold)  //如果是横向折叠的,就返回到原始大小
                            {
                                ext_style.IsHorizontalFold = false;
                                //直接改为原始大小
                                item.Shape.shapeStyle.Width = item.Shape.shapeStyle.Width * 2;
                            }
                        }
                    }
                }
            }
            ShapesEditParams.PrepareEditorVM.AddAction(ActionType.ShapeAttrChanged);
        }

        /// <summary>
        /// Only the first selected video shape is repointed at the copied file, because the loop
        /// breaks after it even when several are selected.
        /// </summary>
        private void VideoReplace() //视频替换
        {
            string sourceFile = FileManager.ImportFileByType(FileManager.LocalFileType.Video, false);
            // Cancelling the picker returns before the loading indicator appears and before any
            // action is recorded.
            if (sourceFile == null || sourceFile.Equals(""))
                return;
            LoadingManager.Show("视频替换中...");
            try
            {
                // A null or empty name from the copy counts as failure, and no shape is changed.
                string mediaName = FileManager.CopyFileToPresentation(sourceFile);
                if (!string.IsNullOrEmpty(mediaName))
                {
                    foreach (IShapeBaseVM vm in SelectShapeVMManager.CurrentSelectShapeVMs)
                    {
                        if (vm.ShapeType == ShapeType.Video)
                        {
                            //直接替换
                            vm.Shape.media = mediaName;
                            // Width, height, duration and snapshot are reset to zero or empty
                            // so they can be filled again from the new file through the TwoWay
                            // bindings. The fold flags are cleared because the zero size no
                            // longer matches a halved one.
                            vm.Shape.shapeStyle.Width = 0;
                            vm.Shape.shapeStyle.Height = 0;
                            VideoExtStyle es_style = vm.Shape.extensionStyle as VideoExtStyle;
                            es_style.Duration = 0;
                            es_style.Snapshot = "";
                            es_style.IsFold = false;
                            es_style.IsHorizontalFold = false;
                            vm.OnDataLoaded();
                            MessengerHelper.Send(PrepareEvents.刷新媒体资源, vm.Shape.id);
                            break;
                        }
                    }
                    // Success is reported through a 1000 ms timer, while the failure and exception
                    // paths call HideDelay directly.
                    TimerHelper.Deley(1000, () =>
                    {
                        LoadingManager.HideDelay("视频替换成功");
                    });
                }
                else
                {
                    LoadingManager.HideDelay("视频替换失败");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("视频替换失败" + ex.ToString());
                LoadingManager.HideDelay("视频替换失败");
            }

            // Recorded after success, failure or exception alike, but not when the pick was
            // cancelled.
            ShapesEditParams.PrepareEditorVM.AddAction(ActionType.ShapeAttrChanged);
        }
        /// <summary>
        /// Copies the shape's media file out of the presentation to a path chosen by the user;
        /// nothing happens without media or when the save dialog yields no path.
        /// </summary>
        private void SaveOut(IShapeBaseVM currentVM)    //视频外部保存
        {
            if (string.IsNullOrEmpty(currentVM.Shape.media))
                return;
            string extName = FileManager.GetFileExtName(currentVM.Shape.media);
            // Falling back to mp4 ensures the suggested file name always carries an extension.
            if (string.IsNullOrEmpty(extName))
            {
                extName = "mp4";
            }
            string destinationFilePath = FileManager.ExportFileByType(FileManager.LocalFileType.Video, "课件内部视频." + extName);
            if (!string.IsNullOrEmpty(destinationFilePath))
            {
                FileManager.CopyFileTo(FileManager.GetPresentationPath(currentVM.Shape.media), destinationFilePath);
                // The success tip is posted through DispatcherHelper after the copy call returns;
                // a cancelled save shows no tip.
                DispatcherHelper.BeginContextIdleInvoke(() =>
                {
                    TipManager.Tips("视频保存成功");
                });
            }
        }


        /// <summary>
        /// ShapeStyleChangeManager receives only the new flag, not a shape, so which shapes it
        /// updates is decided there.
        /// </summary>
        private void PlayVideoHidePalyButton(bool ifHidePlayButton)    //播放时隐藏播放按钮
        {
            ShapeStyleChangeManager.SetPlayVideoPlayButton(ifHidePlayButton);
        }

        private void PlayVideoHideProgressBar(bool ifHideProgressBar)  //播放时隐藏进度条
        {
            ShapeStyleChangeManager.SetPlayVideoHideProgressBar(ifHideProgressBar);
        }



        #endregion

        #region 创建
        /// <summary>
        /// Builds a video shape with no media at 220 by 138 and passes -110 and -69 to SetRect,
        /// half of each size negated, so the shape is centred on the origin.
        /// </summary>
        public Shape CreateDefaultShape(ShapeButton shapeButton)
        {
            Shape shape = ShapeFactory.VideoShapeFromPresentation(string.Empty);
            shape.shapeStyle.Width = 220;
            shape.shapeStyle.Height = 138;
            shape.shapeStyle.SetRect(-shape.shapeStyle.Width / 2, -shape.shapeStyle.Height / 2);
            return shape;
        }
        #endregion
    }
}
