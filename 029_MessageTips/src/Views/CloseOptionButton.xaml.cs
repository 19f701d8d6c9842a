/*
 * A user control that shows one option label, tints its background and text while the mouse is
 * over it, and reports a width for layout. Setting OptionContent goes through the static change
 * callback to the instance handler, which copies the string into txtContent. GetOptionWidth then
 * measures that same string against txtContent.
 */
using MessageTips.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MessageTips.Views
{
    /// <summary>
    /// CloseOptionButton.xaml 的交互逻辑
    /// </summary>
    public partial class CloseOptionButton : UserControl
    {
        /// <summary>
        /// The default "content" does not raise the change callback, so txtContent keeps its XAML
        /// text until OptionContent is first set to a different value.
        /// </summary>
        public static readonly DependencyProperty OptionContentProperty =
            DependencyProperty.Register("OptionContent", typeof(string), typeof(CloseOptionButton),
            new PropertyMetadata(@"content", new PropertyChangedCallback(OnOptionContentChangedCallback)));

        public CloseOptionButton()
        {
            InitializeComponent();
        }

        public string OptionContent
        {
            get { return (string)GetValue(OptionContentProperty); }
            set { SetValue(OptionContentProperty, value); }
        }

        private static void OnOptionContentChangedCallback(DependencyObject d,
DependencyPropertyChangedEventArgs e)
        {
            (d as CloseOptionButton).OnOptionContentChanged((string)e.NewValue);
        }
        private void OnOptionContentChanged(string option_content)
        {
            this.txtContent.Text = option_content;
        }
        /// <summary>
        /// Measures OptionContent with txtContent's text settings and adds a fixed 20, so a string
        /// measured at 60 wide yields 80.
        /// </summary>
        public double GetOptionWidth()
        {
            var size = UICommonTools.GetNormalStringSize(this.OptionContent, this.txtContent, 9999);
            return size.Width+20;
        }
        private void GridBKMouseEnter(object sender, MouseEventArgs e)
        {
            // The background uses the same color as the hover text but with a low alpha, giving a
            // faint tint behind the full-strength text.
            this.gridBK.Background = new SolidColorBrush(Color.FromArgb(0x1A, 0x4E, 0x7F, 0xEE));
            this.txtContent.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x4E, 0x7F, 0xEE));
        }

        private void GridBKMouseLeave(object sender, MouseEventArgs e)
        {
            // Undoes both hover changes: the background goes back to transparent and the text to
            // its dark idle color.
            this.gridBK.Background = new SolidColorBrush(Colors.Transparent);
            this.txtContent.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, 0x33, 0x33, 0x33));
        }
    }
}
