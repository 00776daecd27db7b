/*
 * Code-behind that loads the control's XAML, then makes the shared VideoEditorVM instance its data
 * context for all bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// VideoEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoEditorView : UserControl
    {
        public VideoEditorView()
        {
            InitializeComponent();
            this.DataContext = EditorInstance<VideoEditorVM>.Instance;
        }
    }
}
