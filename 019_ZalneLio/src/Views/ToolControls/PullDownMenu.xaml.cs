/*
 * Header control for a collapsible menu, whose parts are fed by three dependency properties
 * through change callbacks. ButtonContent feeds the text, the tooltip and the picture height;
 * ButtonIsEnabled feeds the picture's visibility; and ButtonImage feeds an arrow icon. WPF runs
 * these callbacks only when a value changes, so until a property is set, the child elements keep
 * their initial state rather than the registered defaults.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace ZalneLio.Views.ToolControls
{
    /// <summary>
    /// Interaction logic for PullDownMenu.xaml
    /// </summary>
    public partial class PullDownMenu : UserControl
    {
        public static readonly DependencyProperty ButtonContentProperty =
           DependencyProperty.Register("ButtonContent", typeof(string), typeof(PullDownMenu),
            new PropertyMetadata("content", OnButtonContentChangedCallback));

        /// <summary>
        /// 伸缩菜单文字属性
        /// </summary>
        public string ButtonContent
        {
            get { return (string)GetValue(ButtonContentProperty); }
            set { SetValue(ButtonContentProperty, value); }
        }

        private static void OnButtonContentChangedCallback(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            (d as PullDownMenu).OnButtonContentChanged((string)e.NewValue);
        }
        private void OnButtonContentChanged(string content)
        {
            buttonValue.Text = content;
            // Height is the text block's explicitly set height, not its laid-out ActualHeight. If
            // none is set, the picture receives NaN, which WPF treats as automatic sizing.
            picture.Height = buttonValue.Height;
            buttonToolTip.Content = content;
        }


        public static readonly DependencyProperty ButtonIsEnabledProperty =
            DependencyProperty.Register("ButtonIsEnabled", typeof(bool), typeof(PullDownMenu),
             new PropertyMetadata(true, OnButtonIsEnabledChangedCallback));

        /// <summary>
        /// 伸缩菜单激活属性
        /// </summary>
        public bool ButtonIsEnabled
        {
            get { return (bool)GetValue(ButtonIsEnabledProperty); }
            set { SetValue(ButtonIsEnabledProperty, value); }
        }

        private static void OnButtonIsEnabledChangedCallback(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            (d as PullDownMenu).OnButtonIsEnabledChanged((bool)e.NewValue);
        }


        /// <summary>
        /// Despite its name, ButtonImage holds a bool: true shows the down arrow and false clears
        /// it.
        /// </summary>
        public static readonly DependencyProperty ButtonImageProperty =
            DependencyProperty.Register("ButtonImage", typeof(bool), typeof(PullDownMenu),
             new PropertyMetadata(false, OnButtonImagetChangedCallback));

        /// <summary>
        /// 伸缩菜单图片属性
        /// </summary>
        public bool ButtonImage
        {
            get { return (bool)GetValue(ButtonImageProperty); }
            set { SetValue(ButtonImageProperty, value); }
        }

        private static void OnButtonImagetChangedCallback(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
        {
            (d as PullDownMenu).OnButtonImagetChanged((bool)e.NewValue);
        }

        private void OnButtonImagetChanged(bool isDown)
        {
            // A SiteOfOrigin pack URI resolves against the application's folder, so the file must
            // exist on disk under res/drawable/hwmdc. False shows no arrow, as before it is set.
            icImage.Source = isDown ? new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_down@2x.png")) : null;
        }

        private void OnButtonIsEnabledChanged(bool value)
        {
            if (value)
            {
                picture.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the picture's layout space, so the header does
                // not shift when the picture is hidden.
                picture.Visibility = Visibility.Hidden;
            }
        }
        public PullDownMenu()
        {
            InitializeComponent();
        }
    }
}
