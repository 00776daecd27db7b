/*
 * Exposes the auto-play and online-play switches of the video shapes in the current selection as
 * two bindable booleans. Each getter walks the selection's VideoExtStyle entries through
 * SetExtension and reports a value only when all of them agree. Each setter writes every selected
 * video style, records one 调整 action on PrepareEditorVM and raises its own change. RaiseProperty
 * refreshes both switches at once.
 */
using System.Windows;

namespace DalviTra
{
    public class VideoEditorVM : EditorInstance<VideoEditorVM>
    {
        /// <summary>
        /// The editor created last replaces any earlier one in the inherited instance field.
        /// </summary>
        public VideoEditorVM()
        {
            instance = this;
            RegisterPage(this);
        }
        /// <summary>
        /// 自动播放
        /// </summary>
        public bool AutoPlay
        {
            get
            {
                // The entry at index 0 sets the result and every later entry is compared with it.
                // For example true, true, false leaves isSame false, so the getter returns false.
                // A selection with no video style also reads as false. A null entry at index 0
                // leaves the starting value at false, and later entries are compared with that.
                bool auto = false;
                bool isSame = true;
                SetExtension<VideoExtStyle>((item, i) =>
                {
                    if (item != null)
                    {
                        var result = item.AutoPlay;
                        if (i == 0)
                        {
                            auto = result;
                        }
                        else
                        {
                            if (auto != result)
                            {
                                isSame = false;
                            }
                        }
                    }

                });
                return isSame ? auto : false;
            }
            set
            {
                // Shapes without a VideoExtStyle are skipped, so a mixed selection still updates its
                // video shapes.
                foreach (var item in SelectShapeVMManager.CurrentSelectShapeVMs)
                {
                    if (item.Shape.extensionStyle is VideoExtStyle style)
                    {
                        style.AutoPlay = value;
                    }
                }
                // The change is recorded once for the whole selection, after every style has been
                // written, not once per shape.
                ShapesEditParams.PrepareEditorVM.AddAction(ActionType.调整, null);
                RaisePropertyChanged("AutoPlay");
            }
        }
        /// <summary>
        /// 在线播放视频
        /// </summary>
        public bool OnlinePlay
        {
            get
            {
                // Uses the same agreement rule as AutoPlay, so mixed values read as false.
                bool online = false;
                bool isSame = true;
                SetExtension<VideoExtStyle>((item, i) =>
                {
                    if (item != null)
                    {
                        var result = item.OnlinePlay;
                        if (i == 0)
                        {
                            online = result;
                        }
                        else
                        {
                            if (online != result)
                            {
                                isSame = false;
                            }
                        }
                    }

                });
                return isSame ? online : false;
            }
            set
            {
                // As in AutoPlay, shapes without a VideoExtStyle are skipped.
                foreach (var item in SelectShapeVMManager.CurrentSelectShapeVMs)
                {
                    if (item.Shape.extensionStyle != null)
                    {
                        if (item.Shape.extensionStyle is VideoExtStyle style)
                        {
                            style.OnlinePlay = value;
                        }
                    }
                }
                ShapesEditParams.PrepareEditorVM.AddAction(ActionType.调整, null);
                RaisePropertyChanged("OnlinePlay");
            }
        }


        /// <summary>
        /// Raises both switches so that bound controls read their values again from the current
        /// selection.
        /// </summary>
        public override void RaiseProperty()
        {
            RaisePropertyChanged("AutoPlay");
            RaisePropertyChanged("OnlinePlay");
        }
    }
}
