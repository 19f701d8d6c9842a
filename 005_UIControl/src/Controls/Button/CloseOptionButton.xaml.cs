/*
 * Implements a text menu option whose label is bound through the OptionContent dependency
 * property. It tints its background and text on hover, and it can report the width its label needs
 * so that a container can size the option.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UIControl.Common;

namespace UIControl.Controls.Button
{
    /// <summary>
    /// CloseOptionButton.xaml 的交互逻辑
    /// </summary>
    public partial class CloseOptionButton : UserControl
    {
        /// <summary>
        /// WPF does not run the change callback for the default value "content", so txtContent
        /// shows its XAML text until OptionContent is first assigned.
        /// </summary>
        public static readonly DependencyProperty OptionContentProperty = DependencyProperty.Register(
            "OptionContent", typeof(string), typeof(CloseOptionButton), new PropertyMetadata("content", OnOptionContentChangedCallback));
        public CloseOptionButton()
        {
            InitializeComponent();
        }

        public string OptionContent
        {
            get { return (string)GetValue(OptionContentProperty); }
            set { SetValue(OptionContentProperty, value); }
        }
        private static void OnOptionContentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CloseOptionButton).OnOptionContentChanged((string)e.NewValue);
        }
        private void OnOptionContentChanged(string option_content)
        {
            txtContent.Text = option_content;
        }
        /// <summary>
        /// The 9999 width limit keeps the label on one line, and 20 is added as padding; for
        /// example, a label 56 wide gives 76.
        /// </summary>
        public double GetOptionWidth()
        {
            FormattedText text_size = UITools.GetNormalStringSize(OptionContent, txtContent, 9999);
            double option_width = text_size.Width + 20;
            return option_width;
        }

        private void GridBK_MouseEnter(object sender, MouseEventArgs e)
        {
            // The background uses the same RGB as the text at a low alpha of 0x1A, so the
            // highlight is a faint tint of the text color.
            gridBK.Background = new SolidColorBrush(Color.FromArgb(0x1A, (byte)0x4E, (byte)0x7F, (byte)0xEE));
            txtContent.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, (byte)0x4E, (byte)0x7F, (byte)0xEE));
        }

        private void GridBK_MouseLeave(object sender, MouseEventArgs e)
        {
            gridBK.Background = new SolidColorBrush(Colors.Transparent);
            // Restores the resting look; this must match the XAML defaults, or the option will
            // look different after the first hover.
            txtContent.Foreground = new SolidColorBrush(Color.FromArgb(0xFF, (byte)0x33, (byte)0x33, (byte)0x33));
        }
    }
}
