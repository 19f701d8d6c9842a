/*
 * A user control that shows a caption and two images, each driven by a string dependency property.
 * Changing OptionContent copies the text into the content text block. Changing ModePic or
 * SelectPic loads a bitmap from res/drawable/hwmdc/ under the application's site of origin into
 * pic or selectPic. All three properties use the same pattern: a static callback casts the sender
 * and forwards the new value to an instance method.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace VelveNia.Ctrl
{
    /// <summary>
    /// MultiScExchangeButton.xaml 的交互逻辑
    /// </summary>
    public partial class MultiScExchangeButton : UserControl
    {
        public static readonly DependencyProperty OptionContentProperty = DependencyProperty.Register(
            "OptionContent", typeof(string), typeof(MultiScExchangeButton),
            new PropertyMetadata("content", OnOptionContentChangedCallback));

        /// <summary>
        /// The "content" default never produces an image, because WPF runs the change callback only
        /// when the value changes.
        /// </summary>
        public static readonly DependencyProperty ModePicProperty = DependencyProperty.Register(
            "ModePic", typeof(string), typeof(MultiScExchangeButton),
            new PropertyMetadata("content", OnModePicChangedCallback));

        public static readonly DependencyProperty SelectPicProperty = DependencyProperty.Register(
            "SelectPic", typeof(string), typeof(MultiScExchangeButton),
            new PropertyMetadata("content", OnSelectPicChangedCallback));

        public MultiScExchangeButton()
        {
            InitializeComponent();
        }

        public string OptionContent
        {
            get => (string)GetValue(OptionContentProperty);
            set => SetValue(OptionContentProperty, value);
        }

        private static void OnOptionContentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiScExchangeButton)?.OnOptionContentChanged((string)e.NewValue);
        }

        private void OnOptionContentChanged(string optionContent)
        {
            content.Text = optionContent;
        }

        public string ModePic
        {
            get => (string)GetValue(ModePicProperty);
            set => SetValue(ModePicProperty, value);
        }

        private static void OnModePicChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiScExchangeButton)?.OnModePicChanged((string)e.NewValue);
        }

        private void OnModePicChanged(string picPath)
        {
            pic.Source = new BitmapImage(new System.Uri("pack://SiteOfOrigin:,,,/res/drawable/hwmdc/" + picPath));
        }

        public string SelectPic
        {
            get => (string)GetValue(SelectPicProperty);
            set => SetValue(SelectPicProperty, value);
        }

        private static void OnSelectPicChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiScExchangeButton)?.OnSelectPicChanged((string)e.NewValue);
        }

        private void OnSelectPicChanged(string path)
        {
            // PadModeAudioExchange changes this value between radio image names to show the
            // selected, hover and pressed looks.
            selectPic.Source = new BitmapImage(new System.Uri("pack://SiteOfOrigin:,,,/res/drawable/hwmdc/" + path));
        }
    }
}
