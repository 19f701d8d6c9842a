/*
 * Image button drawn by filling the rectangle rectBK with one of four bitmaps chosen by mouse
 * state. It shows the normal image at rest, the hover image on enter and after release, the
 * pressed image while the left button is down, and the disabled image while DisableTag is true.
 * Only NormalImagePath and DisableTag have change callbacks, so a new hover, press or disabled
 * path takes effect only at the next mouse event or toggle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DllCardDoc.Controls
{
    /// <summary>
    /// ToolsButton.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsButton : UserControl
    {
        public static readonly DependencyProperty PressImagePathProperty =
            DependencyProperty.Register("PressImagePath", typeof(string), typeof(ToolsButton),
                new PropertyMetadata(""));

        public static readonly DependencyProperty HoverImagePathProperty =
            DependencyProperty.Register("HoverImagePath", typeof(string), typeof(ToolsButton),
                new PropertyMetadata(""));

        public static readonly DependencyProperty NormalImagePathProperty =
            DependencyProperty.Register("NormalImagePath", typeof(string), typeof(ToolsButton),
                new PropertyMetadata("", OnNormalImagePathChangedCallback));

        public static readonly DependencyProperty DisableImagePathProperty =
            DependencyProperty.Register("DisableImagePath", typeof(string), typeof(ToolsButton),
                new PropertyMetadata(""));

        public static readonly DependencyProperty DisableTagProperty =
            DependencyProperty.Register("DisableTag", typeof(bool), typeof(ToolsButton),
                new PropertyMetadata(false, OnDisableTagChangedCallback));

        public ToolsButton()
        {
            InitializeComponent();
        }

        public string PressImagePath
        {
            get { return (string)GetValue(PressImagePathProperty); }
            set { SetValue(PressImagePathProperty, value); }
        }

        public string HoverImagePath
        {
            get { return (string)GetValue(HoverImagePathProperty); }
            set { SetValue(HoverImagePathProperty, value); }
        }

        public string NormalImagePath
        {
            get { return (string)GetValue(NormalImagePathProperty); }
            set { SetValue(NormalImagePathProperty, value); }
        }

        private static void OnNormalImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnNormalImagePathChanged((string)e.NewValue);
        }

        public string DisableImagePath
        {
            get { return (string)GetValue(DisableImagePathProperty); }
            set { SetValue(DisableImagePathProperty, value); }
        }

        public bool DisableTag
        {
            get { return (bool)GetValue(DisableTagProperty); }
            set { SetValue(DisableTagProperty, value); }
        }

        private static void OnDisableTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnDisableTagChanged((bool)e.NewValue);
        }

        /// <summary>
        /// While disabled, a new normal path is stored but not drawn; it appears when DisableTag is
        /// turned off.
        /// </summary>
        private void OnNormalImagePathChanged(string path)
        {
            if (!DisableTag)
            {
                ChangeRectBKImage(path);
            }
        }

        private void OnDisableTagChanged(bool disable)
        {
            // Reads the property rather than the parameter; inside the callback both already hold
            // the new value.
            if (DisableTag)
            {
                // With hit testing off the rectangle's mouse handlers no longer fire, so hover or
                // press images cannot replace the disabled one until it is re-enabled.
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
            ImageBrush brush = new ImageBrush();
            // The path is appended straight after the pack authority, so it must begin with a
            // slash and name a resource, as in /Assembly;component/Image.png; each call builds a
            // new brush and bitmap.
            brush.ImageSource = new BitmapImage(new System.Uri("pack://application:,,," + path));
            this.rectBK.Fill = brush;
        }

        public void rectBK_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each mouse handler checks DisableTag again, a second guard besides hit testing.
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

        public void rectBK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release returns to the hover image because the pointer is still over the button;
            // leaving later restores the normal one.
            if (!DisableTag)
            {
                ChangeRectBKImage(HoverImagePath);
            }
        }
    }
}
