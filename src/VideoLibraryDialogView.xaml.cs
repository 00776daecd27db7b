/*
 * Code-behind for the second video library dialog, bound to the single VideoLibraryDialogVM
 * instance. The serchbg element changes background on mouse enter and leave and shows a coloured
 * border only while the text box has focus. Selection changes uncheck Comboxbutton, and
 * bring-into-view requests from a stack panel are swallowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// VideoLibraryDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoLibraryDialogView : UserControl
    {
        public VideoLibraryDialogView()
        {
            InitializeComponent();
            this.DataContext = VideoLibraryDialogVM.Instance;
        }
        /// <summary>
        /// Handling the request keeps an enclosing scroll viewer from jumping when this panel or a
        /// child is brought into view.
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
        /// Any selection change unchecks the toggle so the toggle-driven list closes after a pick.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Comboxbutton.IsChecked = false;
        }
    }
}
