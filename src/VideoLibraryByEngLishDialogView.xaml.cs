/*
 * Code-behind for a video library dialog that binds to the single VideoLibraryByEnglishDialogVM
 * instance and styles its search area by hand: the serchbg element switches background colour on
 * mouse enter and leave, and shows a coloured border only while the text box has focus. It also
 * stops a stack panel from being scrolled into view, unchecks Comboxbutton once a selection is
 * made, and opens GradeCombox on a left mouse press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// VideoLibraryByEngLishDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoLibraryByEngLishDialogView : UserControl
    {
        public VideoLibraryByEngLishDialogView()
        {
            InitializeComponent();
            this.DataContext = VideoLibraryByEnglishDialogVM.Instance;
        }
        /// <summary>
        /// Marking the request handled keeps enclosing scroll viewers from scrolling when this
        /// panel or a child asks to be brought into view.
        /// </summary>
        private void StackPanel_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            serchbg.Background = ColorHelper.StringToBrush("#E6E9EF");
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            serchbg.Background = ColorHelper.StringToBrush("#F4F5F9");
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            serchbg.BorderBrush = ColorHelper.StringToBrush("#13C2C2");
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            serchbg.BorderBrush = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Unchecking the toggle after any selection change lets the toggle-driven popup close once
        /// a choice is made.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Comboxbutton.IsChecked = false;
        }

        private void UIElement_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GradeCombox.IsDropDownOpen = true;
        }
    }
}
