/*
 * Draws a custom square check box: a filled inner square that turns blue with a visible mark when
 * checked, and an outer square that appears as a hover and press highlight. The constructor hides
 * the highlight and attaches the Checked and Unchecked handlers, which swap the inner fill. The
 * mouse handlers only change the outer square's visibility and opacity. The public setters resize
 * the squares and set the label's text and spacing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NS_Controls
{
    /// <summary>
    /// CheckboxRect.xaml 的交互逻辑
    /// </summary>
    public partial class CheckBoxRect : System.Windows.Controls.CheckBox
    {
        public CheckBoxRect()
        {
            InitializeComponent();
            // The handlers are attached only after IsChecked is set to false, so neither runs here
            // and the unchecked fill comes from the markup until the first toggle.
            ui_outRect.Visibility = Visibility.Hidden;
            IsChecked = false;
            Checked += CheckBoxRect_Checked;
            Unchecked += CheckBoxRect_Unchecked;
        }

        private void CheckBoxRect_Unchecked(object sender, RoutedEventArgs e)
        {
            ui_mark.Visibility = Visibility.Hidden;
            SolidColorBrush b = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            // Unchecked fill is white at 38 percent opacity, so the background partly shows
            // through.
            b.Opacity = 0.38;
            ui_innerRect.Background = b;
        }

        private void CheckBoxRect_Checked(object sender, RoutedEventArgs e)
        {
            ui_mark.Visibility = Visibility.Visible;
            SolidColorBrush b = new SolidColorBrush(Color.FromRgb(10, 89, 247));
            ui_innerRect.Background = b;
        }

        public void SetRectWidth(double w)
        {
            ui_innerRect.Width = w;
            // The outer square is 1.33 times the inner one, so w = 15 gives an outer side of
            // 19.95.
            ui_outRect.Width = 1.33 * w;
            ui_innerRect.Height = ui_innerRect.Width;
            ui_outRect.Height = ui_outRect.Width;
        }

        public void SetGap(double gap)
        {
            // Only the left margin is set, which gives the gap between the box and the label.
            ui_textBox.Margin = new Thickness(gap, 0, 0, 0);
        }
        public void SetText(string str)
        {
            ui_textBox.Text = str;
        }

        public void SetTextResourceRef(string id)
        {
            // A resource reference, unlike SetText, makes the label follow the resource with this
            // key if it is later replaced.
            ui_textBox.SetResourceReference(TextBlock.TextProperty, id);
        }

        private void CheckBox_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ui_outRect.Visibility = Visibility.Visible;
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void CheckBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ui_outRect.Visibility = Visibility.Hidden;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ui_outRect.Visibility = Visibility.Visible;
            SolidColorBrush b = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            // Opacity is set on the element, so it stays at 0.2 while pressed and drops to 0.1 on
            // release until MouseLeave hides the square.
            ui_outRect.Opacity = 0.2;
            ui_outRect.Background = b;
        }

        private void CheckBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ui_outRect.Visibility = Visibility.Visible;
            SolidColorBrush b = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            ui_outRect.Opacity = 0.1;
            ui_outRect.Background = b;
        }
    }
}
