using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using BelvaRel.Util;

namespace EltaVel.Views.DeviceControls
{
    /// <summary>
    /// ToolsButton.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsButton: UserControl
    {

        /// <summary>
        /// This is the background colour for the normal and animating states, given as a hex ARGB
        /// string for BrushConverter, and it is a semi-transparent black.
        /// </summary>
        private string NormalBkPath = "#1a000000";
        public ToolsButton()
        {
            InitializeComponent();
        }

        //按下时图片路径
        public static readonly DependencyProperty PressImagePathProperty = DependencyProperty.Register("PressImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        public string PressImagePath
        {
            get { return (string)GetValue(PressImagePathProperty); }
            set { SetValue(PressImagePathProperty, value); }
        }

        //悬浮时图片路径
        public static readonly DependencyProperty HoverImagePathProperty = DependencyProperty.Register("HoverImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        public string HoverImagePath
        {
            get { return (string)GetValue(HoverImagePathProperty); }
            set { SetValue(HoverImagePathProperty, value); }
        }

        //常态时图片路径
        public static readonly DependencyProperty NormalImagePathProperty = DependencyProperty.Register("NormalImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", OnNormalImagePathChangedCallback));
        public string NormalImagePath
        {
            get { return (string)GetValue(NormalImagePathProperty); }
            set { SetValue(NormalImagePathProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so the empty default never triggers
        /// it.
        /// </summary>
        private static void OnNormalImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as ToolsButton;
            _this.OnNormalImagePathChanged((string)e.NewValue);
        }
        //禁用时背景颜色
        public static readonly DependencyProperty DisableBkPathProperty = DependencyProperty.Register("DisableBkPath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        public string DisableBkPath
        {
            get { return (string)GetValue(DisableBkPathProperty); }
            set { SetValue(DisableBkPathProperty, value); }
        }

        //禁用时图片路径
        public static readonly DependencyProperty DisableImagePathProperty = DependencyProperty.Register("DisableImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        public string DisableImagePath
        {
            get { return (string)GetValue(DisableImagePathProperty); }
            set { SetValue(DisableImagePathProperty, value); }
        }

        //禁用标志位（用于响应按键时检查） true禁用
        public static readonly DependencyProperty DisableTagProperty = DependencyProperty.Register("DisableTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, OnDisableTagChangedCallback));

        public bool DisableTag
        {
            get { return (bool)GetValue(DisableTagProperty); }
            set { SetValue(DisableTagProperty, value); }
        }

        private static void OnDisableTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as ToolsButton;
            _this.OnDisableTagChanged((bool)e.NewValue);
        }

        //动态过程图片路径
        public static readonly DependencyProperty AnimationImagePathProperty = DependencyProperty.Register("AnimationImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", OnAnimationImagePathChangedCallback));
        public string AnimationImagePath
        {
            get { return (string)GetValue(AnimationImagePathProperty); }
            set { SetValue(AnimationImagePathProperty, value); }
        }
        private static void OnAnimationImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as ToolsButton;
            _this.OnAnimationImagePathChanged((string)e.NewValue);
        }
        private void OnAnimationImagePathChanged(string path)
        {
            // An animation path set while the button is not animating is only stored;
            // OnAnimationTagChanged shows it once AnimationTag turns true.
            if (AnimationTag)
            {
                ChangeRectBKImage(path);
            }
        }

        //动态开始标志位（用于响应按钮动态时检查） true进行菜单动态渲染
        public static readonly DependencyProperty AnimationTagProperty = DependencyProperty.Register("AnimationTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, OnAnimationTagChangedCallback));

        public bool AnimationTag
        {
            get { return (bool)GetValue(AnimationTagProperty); }
            set { SetValue(AnimationTagProperty, value); }
        }

        private static void OnAnimationTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as ToolsButton;
            _this.OnAnimationTagChanged((bool)e.NewValue);
        }

        private void OnAnimationTagChanged(bool disable)
        {
            // Applies the whole visual state from the flags again. While animating,
            // AnimationImagePath goes on the animation rectangle with the normal background;
            // otherwise the disabled or normal image and colour are used. The property already
            // holds the new value when this runs.
            if (AnimationTag)
            {
                ChangeRectBKImage(AnimationImagePath);
                ChangeBorderBKColor(NormalBkPath);
            }
            else
            {
                if (DisableTag)
                {
                    ChangeRectBKImage(DisableImagePath);
                    ChangeBorderBKColor(DisableBkPath);
                }
                else
                {
                    ChangeRectBKImage(NormalImagePath);
                    ChangeBorderBKColor(NormalBkPath);
                }
            }

        }
        private void OnNormalImagePathChanged(string path)
        {
            // A new normal image is shown right away only in the normal state; otherwise it waits
            // until both flags clear.
            if (!DisableTag && !AnimationTag)
            {
                ChangeRectBKImage(path);
            }
        }
        private void OnDisableTagChanged(bool disable)
        {
            // Clearing DisableTag during an animation leaves the animation frame in place, and
            // OnAnimationTagChanged restores the normal look when the animation ends.
            if (DisableTag)
            {
                ChangeRectBKImage(DisableImagePath);
                ChangeBorderBKColor(DisableBkPath);
            }
            else
            {
                if (!AnimationTag)
                {
                    ChangeRectBKImage(NormalImagePath);
                    ChangeBorderBKColor(NormalBkPath);
                }
            }
        }
        private void ChangeRectBKImage(string path)
        {
            // An empty path leaves the previous image and the visibility of both rectangles
            // untouched.
            if (path == String.Empty)
            {
                Logger.Warn(string.Format("ChangeRectBKImage path is Empty, AnimationTag:{0}", AnimationTag), "ChangeRectBKImage");
                return;
            }
            try
            {
                if (AnimationTag)
                {
                    rectIngBK.Visibility = Visibility.Visible;
                    rectBK.Visibility = Visibility.Hidden;
                    rectIngBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://SiteOfOrigin:,,," + path)));
                }
                else
                {
                    rectIngBK.Visibility = Visibility.Hidden;
                    rectBK.Visibility = Visibility.Visible;
                    rectBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://SiteOfOrigin:,,," + path)));
                }
            }
            catch (System.Exception e)
            {
                // A bad path or a failed load is logged and the old fill stays, but the visibility
                // swap above has already taken effect.
                Logger.Error(string.Format("ChangeRectBKImage Exception:{0}", e), "ChangeRectBKImage");
            }
        }

        private void ChangeBorderBKColor(string color)
        {
            // Accepts hex colour strings like those used in this class, such as NormalBkPath.
            var bc = new BrushConverter();
            backBorder.Background = (Brush)bc.ConvertFromString(color);
        }
     
        public void rectBK_MouseEnter(object sender,MouseEventArgs e)
        {
            // Hover shows HoverImagePath on a background slightly darker than NormalBkPath. While
            // the button is disabled or animating, the mouse events change nothing.
            if(!DisableTag&&!AnimationTag)
            {
                ChangeRectBKImage(HoverImagePath);
                ChangeBorderBKColor("#26000000");
            }

        }
        public void rectBK_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!DisableTag && !AnimationTag)
            {
                ChangeRectBKImage(NormalImagePath);
                ChangeBorderBKColor(NormalBkPath);
            }
        }
        public void rectBK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!DisableTag && !AnimationTag)
            {
                // Press swaps only the image, so the hover background set on MouseEnter stays.
                ChangeRectBKImage(PressImagePath);
            }
        }
        public void rectBK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!DisableTag && !AnimationTag)
            {
                // Release goes back to the hover image rather than the normal one.
                ChangeRectBKImage(HoverImagePath);
            }
        }
    }
}
