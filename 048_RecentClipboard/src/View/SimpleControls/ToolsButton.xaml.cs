/*
 * Draws a button whose look is an image painted into the rectBK element, switching between normal,
 * hover, pressed and disabled pictures as the mouse moves and clicks. Each picture is a dependency
 * property holding a resource path, which is turned into an application pack URI when shown. Only
 * changes to NormalImagePath and DisableTag repaint at once. The other paths are read only when a
 * mouse handler or a disable toggle next needs them. While DisableTag is true the control ignores
 * hit testing and keeps the disabled picture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace RecentClipboard.View.SimpleControls
{
    /// <summary>
    /// ToolsButton.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsButton : UserControl
    {
        public ToolsButton()
        {
            InitializeComponent();
        }

        #region PressImagePath
        /// <summary>
        /// Has no change callback, so a new value appears only on the next left-button press.
        /// </summary>
        public static readonly DependencyProperty PressImagePathProperty =
            DependencyProperty.Register("PressImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        public string PressImagePath
        {
            get { return (string)GetValue(PressImagePathProperty); }
            set { SetValue(PressImagePathProperty, value); }
        }
        #endregion

        #region HoverImagePath
        public static readonly DependencyProperty HoverImagePathProperty =
            DependencyProperty.Register("HoverImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        public string HoverImagePath
        {
            get { return (string)GetValue(HoverImagePathProperty); }
            set { SetValue(HoverImagePathProperty, value); }
        }
        #endregion

        #region NormalImagePath
        /// <summary>
        /// Unlike the other paths, this one registers a callback so that assigning it repaints
        /// straight away, making it the image that first appears.
        /// </summary>
        public static readonly DependencyProperty NormalImagePathProperty =
            DependencyProperty.Register("NormalImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", OnNormalImagePathChangedCallback));

        public string NormalImagePath
        {
            get { return (string)GetValue(NormalImagePathProperty); }
            set { SetValue(NormalImagePathProperty, value); }
        }

        private static void OnNormalImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) { (d as ToolsButton).OnNormalImagePathChanged(e.NewValue as string); }
        #endregion

        #region DisableImagePath
        public static readonly DependencyProperty DisableImagePathProperty =
            DependencyProperty.Register("DisableImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        public string DisableImagePath
        {
            get { return (string)GetValue(DisableImagePathProperty); }
            set { SetValue(DisableImagePathProperty, value); }
        }
        #endregion

        #region DisableTag
        /// <summary>
        /// Defaults to false, so a new button starts enabled and accepts mouse input.
        /// </summary>
        public static readonly DependencyProperty DisableTagProperty =
            DependencyProperty.Register("DisableTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, OnDisableTagChangedCallback));

        public bool DisableTag
        {
            get { return (bool)GetValue(DisableTagProperty); }
            set { SetValue(DisableTagProperty, value); }
        }

        private static void OnDisableTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) { (d as ToolsButton).OnDisableTagChanged((bool)e.NewValue); }
        #endregion

        #region private methods
        /// <summary>
        /// Skips the repaint while disabled so the disabled picture is not replaced; the new path
        /// then shows when DisableTag is cleared.
        /// </summary>
        private void OnNormalImagePathChanged(string path)
        {
            if (!DisableTag)
                ChangeRectBKImage(path);
        }

        /// <summary>
        /// Turning IsHitTestVisible off stops mouse events from reaching the element, and the
        /// DisableTag checks in the handlers guard the image as well. Re-enabling restores
        /// NormalImagePath, not the hover picture, even if the pointer is over the button.
        /// </summary>
        private void OnDisableTagChanged(bool disable)
        {
            if(DisableTag)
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
            rectBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,," + path)));
        }
        #endregion
        #region public event methods
        public void rectBK_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!DisableTag)
                ChangeRectBKImage(HoverImagePath);
        }
        public void rectBK_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!DisableTag)
                ChangeRectBKImage(NormalImagePath);
        }
        public void rectBK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!DisableTag)
                ChangeRectBKImage(PressImagePath);
        }
        /// <summary>
        /// Releasing the button returns to the hover picture rather than the normal one, because
        /// the pointer is still over the element.
        /// </summary>
        public void rectBK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!DisableTag)
                ChangeRectBKImage(HoverImagePath);
        }
        #endregion
    }
}
