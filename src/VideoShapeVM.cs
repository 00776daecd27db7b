/*
 * View model for a video shape on a page. It resolves the shape's media name to a local file path
 * and sets the play button and progress bar visibility from the current page type and the shape's
 * VideoExtStyle. The NaturalWidth and NaturalHeight setters take the video's natural size only
 * while the stored size is zero, scale it down to fit the editor capture area and center it on the
 * origin. OnDataLoaded and OnUnUsed raise notifications so bindings read these computed values
 * again.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;

namespace DalviTra
{
    public class VideoShapeVM : ShapeBaseWithCtrlBarVM
    {
        /// <summary>
        /// Collapses the thumbs at indices 2, 4, 6 and 8 of the base class's ThumbVisibilities and
        /// leaves the other entries as the base set them.
        /// </summary>
        public VideoShapeVM()
            : base()
        {
            this.ThumbVisibilities[2] = System.Windows.Visibility.Collapsed;
            this.ThumbVisibilities[4] = System.Windows.Visibility.Collapsed;
            this.ThumbVisibilities[6] = System.Windows.Visibility.Collapsed;
            this.ThumbVisibilities[8] = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Returns an empty string when IfCanUse is false or media is empty. Reading it can rename
        /// the file and change Shape.media, so media "abc" becomes "abc.mp4" and later reads skip
        /// the rename.
        /// </summary>
        public string VideoSource
        {
            get
            {
                if (this.IfCanUse && !string.IsNullOrEmpty(this.Shape.media))
                {
                    string videoPath = FileManager.GetPresentationPath(this.Shape.media);
                    // Media stored without an extension is renamed on disk to end in ".mp4"; the
                    // returned path and the shape's media name are only updated when the file
                    // already exists or the move succeeded.
                    if (!this.Shape.media.Contains("."))
                    {
                        bool bChange = true;
                        // When "abc.mp4" already exists, the bare file is not moved, but the path
                        // and media name still switch to the ".mp4" name.
                        if (!FileManager.IsFileExist(videoPath + ".mp4"))
                            bChange = FileManager.MoveFileTo(videoPath, videoPath + ".mp4");

                        if (bChange)
                        {
                            videoPath += ".mp4";
                            this.Shape.media += ".mp4";
                        }
                    }
                    return videoPath;
                }
                else
                {
                    return "";
                }
            }
        }

        public bool IfCanFull
        {
            get
            {
                // Full screen is offered only on the beamer page.
                return PageManager.Instance.CurrentPage == PageType.BeamerPage;
            }
        }


        public bool IsShowPlayButton
        {
            get 
            {
                // Off the beamer page, non-template shapes always show the play button; template
                // shapes never do.
                if ((PageManager.Instance.CurrentPage != PageType.BeamerPage) && (!IsTemplateShape)) return true;
                // On the beamer page, the button shows only when a VideoExtStyle is present and
                // does not hide it; with no extension style it is hidden.
                if (Shape.extensionStyle != null && !(Shape.extensionStyle as VideoExtStyle).IsHidePlayButton && !IsTemplateShape) return true;
                return false;
            }
        }

        public bool IsShowProgressBar
        {
            get 
            {
                // The progress bar always shows off the beamer page, template or not; on the
                // beamer page it needs a style that does not hide it.
                if (PageManager.Instance.CurrentPage != PageType.BeamerPage) return true;
                if (Shape.extensionStyle != null && (!(Shape.extensionStyle as VideoExtStyle).IsHideProgressBar)) return true;
                return false;
            }
        }

        public double NaturalWidth
        {
            get 
            {
                return this.Shape.shapeStyle.Width;
            }
            set
            {
                // Only the first value is taken while Width is 0; fitting happens in whichever
                // Natural setter runs second, once both sizes are known, and only that setter's
                // limit is applied.
                if (Shape.shapeStyle.Width == 0)
                {
                    Shape.shapeStyle.Width = value;
                    if (Shape.shapeStyle.Height != 0)
                    {
                        // Caps width at 65% of the capture width; for example, capture width 1000
                        // gives rMax 650, and a 1280x720 video becomes 650x365.625.
                        double rMax = ShapesEditParams.PrepareEditorVM.PrepareEditorCaptureContent.Width * 0.65;
                        if (this.Shape.shapeStyle.Width > rMax)
                        {
                            this.Shape.shapeStyle.Height = this.Shape.shapeStyle.Height * rMax / this.Shape.shapeStyle.Width;
                            this.Shape.shapeStyle.Width = rMax;
                        }
                        // Only a shape still at the origin is moved, so it is centered on the
                        // origin; the 650x365.625 example gets X -325 and Y -182.8125.
                        if (Shape.shapeStyle.X == 0 && Shape.shapeStyle.Y == 0)
                        {
                            Shape.shapeStyle.X = -Shape.shapeStyle.Width / 2;
                            Shape.shapeStyle.Y = -Shape.shapeStyle.Height / 2;
                        }
                        ShapeAttachManager.RefreshMovingRect(null, false);
                    }
                }
            }
        }

        public double NaturalHeight
        {
            get
            {
                return this.Shape.shapeStyle.Height;
            }
            set
            {
                if (Shape.shapeStyle.Height == 0)
                {
                    Shape.shapeStyle.Height = value;
                    if (Shape.shapeStyle.Width != 0)
                    {
                        // Caps height at 85% of the capture height; for example, capture height
                        // 800 gives rMax 680, and a 720x1280 video becomes 382.5x680.
                        double rMax = ShapesEditParams.PrepareEditorVM.PrepareEditorCaptureContent.Height * 0.85;
                        if (this.Shape.shapeStyle.Height > rMax)
                        {
                            this.Shape.shapeStyle.Width = this.Shape.shapeStyle.Width * rMax / this.Shape.shapeStyle.Height;
                            this.Shape.shapeStyle.Height = rMax;
                        }
                        if (Shape.shapeStyle.X == 0 && Shape.shapeStyle.Y == 0)
                        {
                            Shape.shapeStyle.X = -Shape.shapeStyle.Width / 2;
                            Shape.shapeStyle.Y = -Shape.shapeStyle.Height / 2;
                        }
                        ShapeAttachManager.RefreshMovingRect(null, false);
                    }
                }
            }
        }


        /// <summary>
        /// The computed properties all read from Shape or the current page, so they are raised
        /// again after data loads; binding VideoSource can then trigger the media rename.
        /// </summary>
        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            RaisePropertyChanged("VideoSource");
            RaisePropertyChanged("NaturalWidth");
            RaisePropertyChanged("NaturalHeight");
            RaisePropertyChanged("IfCanFull");
            RaisePropertyChanged("IsShowPlayButton");
            RaisePropertyChanged("IsShowProgressBar");
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            // Raised so bindings read the path again after the shape's use state changes; when
            // IfCanUse is false it yields an empty string.
            RaisePropertyChanged("VideoSource");
        }
    }
}
