/*
 * A WPF image button that swaps its rectBK fill among image paths as the mouse enters, leaves,
 * presses and releases it. Each path is a dependency property. Only NormalImagePath and DisableTag
 * have change callbacks that repaint at once, so new hover, press and disable paths show on the
 * next event that reads them. While DisableTag is true every mouse handler does nothing and hit
 * testing is off, so the disable image stays. All painting goes through ChangeRectBKImage, which
 * turns a path into an application pack URI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelveNia.Common.SimpleControls
{
    /// <summary>
    /// ToolsButton.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsButton : UserControl
    {
        public ToolsButton()
        {
            this.InitializeComponent();
        }

        #region property

        public string PressImagePath
        {
            get { return (string)GetValue(PressImagePathProperty); }
            set { SetValue(PressImagePathProperty, value); }
        }
        public static readonly DependencyProperty PressImagePathProperty =
            DependencyProperty.Register("PressImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        public string HoverImagePath
        {
            get { return (string)GetValue(HoverImagePathProperty); }
            set { SetValue(HoverImagePathProperty, value); }
        }
        public static readonly DependencyProperty HoverImagePathProperty =
            DependencyProperty.Register("HoverImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        public string NormalImagePath
        {
            get { return (string)GetValue(NormalImagePathProperty); }
            set { SetValue(NormalImagePathProperty, value); }
        }
        public static readonly DependencyProperty NormalImagePathProperty =
            DependencyProperty.Register("NormalImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", new PropertyChangedCallback(OnNormalImagePathChangedCallback)));
        /// <summary>
        /// The metadata needs a static callback, so this one forwards the new value to the instance
        /// method, which can then read the other properties.
        /// </summary>
        private static void OnNormalImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnNormalImagePathChanged((string)e.NewValue);
        }

        public string DisableImagePath
        {
            get { return (string)GetValue(DisableImagePathProperty); }
            set { SetValue(DisableImagePathProperty, value); }
        }
        public static readonly DependencyProperty DisableImagePathProperty =
            DependencyProperty.Register("DisableImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        public bool DisableTag
        {
            get { return (bool)GetValue(DisableTagProperty); }
            set { SetValue(DisableTagProperty, value); }
        }
        public static readonly DependencyProperty DisableTagProperty =
            DependencyProperty.Register("DisableTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, new PropertyChangedCallback(OnDisableTagChangedCallback)));
        private static void OnDisableTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnDisableTagChanged((bool)e.NewValue);
        }
        #endregion

        #region function

        /// <summary>
        /// This is skipped while disabled so a new normal image does not replace the disable image.
        /// It shows once DisableTag turns false.
        /// </summary>
        private void OnNormalImagePathChanged(string path)
        {
            if (!DisableTag)
            {
                ChangeRectBKImage(path);
            }
        }

        /// <summary>
        /// This reads DisableTag rather than the argument, and both hold the new value when the
        /// callback runs. Turning hit testing off stops rectBK from receiving the mouse events
        /// handled below.
        /// </summary>
        private void OnDisableTagChanged(bool disable)
        {
            if (DisableTag)
            {
                this.IsHitTestVisible = false;
                ChangeRectBKImage(DisableImagePath);
            }
            else
            {
                this.IsHitTestVisible = true;
                ChangeRectBKImage(NormalImagePath);
            }
        }

        private void ChangeRectBKImage(string path)
        {
            this.rectBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,," + path)));
        }

        public void rectBK_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!DisableTag)
            {
                ChangeRectBKImage(HoverImagePath);
            }
        }

        public void rectBK_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!DisableTag)
            {
                ChangeRectBKImage(NormalImagePath);
            }
        }

        public void rectBK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!DisableTag)
            {
                ChangeRectBKImage(PressImagePath);
            }
        }

        /// <summary>
        /// Releasing the button returns it to the hover image, not the normal one, because the
        /// pointer is still over the control.
        /// </summary>
        public void rectBK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!DisableTag)
            {
                ChangeRectBKImage(HoverImagePath);
            }
        }

        #endregion
    }
}
