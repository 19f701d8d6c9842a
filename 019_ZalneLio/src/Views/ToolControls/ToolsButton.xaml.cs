/*
 * Drives an image button's look through three states: normal (with hover and press images),
 * disabled, and animating. Each state-changing dependency property goes through a static callback
 * to an instance handler, which picks an image and a border background. ChangeRectBKImage loads
 * the image into one of two rectangles, chosen by AnimationTag, and ChangeBorderBKColor paints the
 * border. The mouse handlers swap images only while neither DisableTag nor AnimationTag is set.
 * The press, hover and disabled paths have no callbacks, so changing them shows only at the next
 * state change or mouse event.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace ZalneLio.Views.ToolControls
{
    /// <summary>
    /// ToolsButton.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsButton : UserControl
    {
        /// <summary>
        /// Hex ARGB string for the resting border background: black with alpha 0x1a, lighter than
        /// the alpha 0x26 used on hover. It is also used while animating.
        /// </summary>
        private string NormalBkPath = "#1a000000";

        public ToolsButton()
        {
            InitializeComponent();

        }
        #region 自定义依赖参数
        /// <summary>
        /// 按下图片的绝对路径
        /// </summary>
        public static readonly DependencyProperty PressImagePathProperty =
            DependencyProperty.Register("PressImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        
        public string PressImagePath
        {
            set
            {
                SetValue(PressImagePathProperty, value);
            }
            get
            {
                return (string)GetValue(PressImagePathProperty);
            }
        }

        /// <summary>
        /// 悬停时图片的绝对路径
        /// </summary>
        public static readonly DependencyProperty HoverImagePathProperty =
            DependencyProperty.Register("HoverImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        
        public string HoverImagePath
        {
            set
            {
                SetValue(HoverImagePathProperty, value);
            }
            get
            {
                return (string)GetValue(HoverImagePathProperty);
            }
        }

        /// <summary>
        /// 默认情况下图片的绝对路径
        /// </summary>
        public static readonly DependencyProperty NormalImagePathProperty =
     DependencyProperty.Register("NormalImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", OnNormalImagePathChangedCallback));
        
        public string NormalImagePath
        {
            set
            {
                SetValue(NormalImagePathProperty, value);
            }
            get
            {
                return (string)GetValue(NormalImagePathProperty);
            }
        }
        /// <summary>
        /// Hands a NormalImagePath change to the instance handler. The property is registered only
        /// on ToolsButton, so d is always a ToolsButton here.
        /// </summary>
        private static void OnNormalImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnNormalImagePathChanged((string)e.NewValue);
        }


        /// <summary>
        /// 禁用是图片背景
        /// </summary>
        public static readonly DependencyProperty DisableBkPathProperty =
            DependencyProperty.Register("DisableBkPath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        
        public string DisableBkPath
        {
            set
            {
                SetValue(DisableBkPathProperty, value);
            }
            get
            {
                return (string)GetValue(DisableBkPathProperty);
            }
        }

        /// <summary>
        /// 禁用时的图片路径
        /// </summary>
        public static readonly DependencyProperty DisableImagePathProperty =
            DependencyProperty.Register("DisableImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));
        
        public string DisableImagePath
        {
            set
            {
                SetValue(DisableImagePathProperty, value);
            }
            get
            {
                return (string)GetValue(DisableImagePathProperty);
            }
        }

        /// <summary>
        /// 是否禁用
        /// </summary>
        public static readonly DependencyProperty DisableTagProperty =
     DependencyProperty.Register("DisableTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, OnDisableTagChangedCallback));
        
        public bool DisableTag
        {
            set
            {
                SetValue(DisableTagProperty, value);
            }
            get
            {
                return (bool)GetValue(DisableTagProperty);
            }
        }

        private static void OnDisableTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnDisableTagChanged((bool)e.NewValue);
        }


        /// <summary>
        /// 动图使用的通用绝对路径
        /// </summary>
        public static readonly DependencyProperty AnimationImagePathProperty =
           DependencyProperty.Register("AnimationImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", OnAnimationImagePathChangedCallback));
        
        public string AnimationImagePath
        {
            set
            {
                SetValue(AnimationImagePathProperty, value);
            }
            get
            {
                return (string)GetValue(AnimationImagePathProperty);
            }
        }

        private static void OnAnimationImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnAnimationImagePathChanged((string)e.NewValue);
        }

        /// <summary>
        /// A new animation path is shown at once only while animating. Otherwise it waits until
        /// AnimationTag turns true.
        /// </summary>
        private void OnAnimationImagePathChanged(string path)
        {
            if (AnimationTag)
                ChangeRectBKImage(path);
        }

        /// <summary>
        /// 动图Tag
        /// </summary>
        public static readonly DependencyProperty AnimationTagProperty =
            DependencyProperty.Register("AnimationTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, OnAnimationTagChangedCallback));
        
        public bool AnimationTag
        {
            set
            {
                SetValue(AnimationTagProperty, value);
            }
            get
            {
                return (bool)GetValue(AnimationTagProperty);
            }
        }

        private static void OnAnimationTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnAnimationTagChanged((bool)e.NewValue);
        }
        /// <summary>
        /// Reads the properties rather than the argument, since WPF has already stored the new
        /// value when the callback runs. Animation takes precedence over disabled, and disabled
        /// over normal. Once AnimationTag is false, ChangeRectBKImage draws into rectBK again, so
        /// turning animation off restores the disabled or normal look there.
        /// </summary>
        private void OnAnimationTagChanged(bool disable)
        {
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

        /// <summary>
        /// Applied at once only in the plain normal state, so a new normal image never replaces a
        /// disabled or animation image.
        /// </summary>
        private void OnNormalImagePathChanged(string path)
        {
            if (DisableTag == false && AnimationTag == false)
                ChangeRectBKImage(path);
        }

        /// <summary>
        /// Setting DisableTag shows the disabled image and background whatever AnimationTag is.
        /// ChangeRectBKImage picks the rectangle from AnimationTag, so while animating the disabled
        /// image goes into rectIngBK. Clearing DisableTag during animation leaves the current look
        /// as it is.
        /// </summary>
        private void OnDisableTagChanged(bool disable)
        {
            if (DisableTag)
            {
                ChangeRectBKImage(DisableImagePath);
                ChangeBorderBKColor(DisableBkPath);
            }
            else
            {
                if (AnimationTag == false)
                {
                    ChangeRectBKImage(NormalImagePath);
                    ChangeBorderBKColor(NormalBkPath);
                }
            }
        }
        #endregion

        void ChangeRectBKImage(string path)
        {

            // Empty paths, including the default of every image property, leave the current fill
            // unchanged. A null path passes this check and is concatenated as empty.
            if (path == string.Empty)
                return;
            // Any exception while building the URI or image is swallowed, so a bad path keeps the
            // previous fill.
            try
            {
                // The target rectangle comes from AnimationTag, not from the caller: rectIngBK
                // while animating, rectBK otherwise. The other rectangle is hidden so only one
                // image shows.
                if (AnimationTag)
                {
                    
                    rectIngBK.Visibility = Visibility.Visible;
                    rectBK.Visibility = Visibility.Hidden;
                    rectIngBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://SiteOfOrigin:,,,"+path)));
                }
                else
                {
                    rectIngBK.Visibility = Visibility.Hidden;
                    rectBK.Visibility = Visibility.Visible;
                    rectBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://SiteOfOrigin:,,," + path)));
                }
               
            }
            catch (Exception)
            {
            }
         
        }
        /// <summary>
        /// Parses any string that BrushConverter accepts, such as "#26000000". Unlike image loading
        /// this is not wrapped in a try, so an unparsable string throws to the caller.
        /// </summary>
        void ChangeBorderBKColor(string color)
        {
            BrushConverter c = new BrushConverter();
            backBorder.Background = (Brush)c.ConvertFromString(color);
        }
        /// <summary>
        /// In the plain normal state, hover shows the hover image and darkens the border to alpha
        /// 0x26.
        /// </summary>
        public void rectBK_MouseEnter(object sender, MouseEventArgs e)
        {
            if (DisableTag == false && AnimationTag == false)
            {
                ChangeRectBKImage(HoverImagePath);
                ChangeBorderBKColor("#26000000");
            }
            
        }

        /// <summary>
        /// Restores the normal image and background, undoing both hover and press. Disabled and
        /// animation looks are left alone.
        /// </summary>
        public void rectBK_MouseLeave(object sender, MouseEventArgs e)
        {
            if (DisableTag == false && AnimationTag==false)
            {
                ChangeRectBKImage(NormalImagePath);
                ChangeBorderBKColor(NormalBkPath);
            }
        }

        /// <summary>
        /// Press swaps only the image. The border keeps the hover background set on MouseEnter.
        /// </summary>
        public void rectBK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DisableTag == false && AnimationTag == false)
                ChangeRectBKImage(PressImagePath);
        }

        /// <summary>
        /// Release goes back to the hover image; the normal image returns only on MouseLeave.
        /// </summary>
        public void rectBK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DisableTag == false && AnimationTag == false)
                ChangeRectBKImage(HoverImagePath);
        }
    }
}
