/*
 * Code-behind for a user control that shows one text value: the OptionContent dependency property
 * copies each new value into the txtContent text block through its change callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace MessageTips.UIControl.BottomButton
{
    /// <summary>
    /// CloseOptionButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class CloseOptionButtonView : UserControl
    {
        #region DLLProperty
        public static readonly DependencyProperty OptionContentProperty =
            DependencyProperty.Register("OptionContent", typeof(string),
                typeof(CloseOptionButtonView),
                new PropertyMetadata("content", OnOptionContentChangedCallback));

        public string OptionContent
        {
            get { return (string)GetValue(OptionContentProperty); }
            set { SetValue(OptionContentProperty, value); }
        }
        #endregion

        public CloseOptionButtonView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF calls this only when the value changes, so the default "content" is never copied;
        /// txtContent keeps its XAML text until OptionContent is set to a different value.
        /// </summary>
        private static void OnOptionContentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CloseOptionButtonView).OnOptionContentChanged((string)e.NewValue);
        }

        private void OnOptionContentChanged(string option_content)
        {
            txtContent.Text = option_content;
        }
    }
}
