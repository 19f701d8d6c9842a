/*
 * Implements an image button that swaps the fill of rectBK among four packed-resource images in
 * response to mouse enter, leave, press and release. DisableTag overrides everything else: it
 * shows the disabled image and turns off hit testing. Only NormalImagePath and DisableTag have
 * change callbacks, so new hover, press or disabled paths take effect only at the next mouse event
 * or disable toggle. Each path is resolved by ChangeRectBKImage as an application pack URI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UIControl.Controls.Button
{
    /// <summary>
    /// ToolsButton.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsButton : UserControl
    {
        //按钮按下时图片的路径
        public static readonly DependencyProperty PressImagePathProperty = DependencyProperty.Register(
            "PressImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        //按钮Hover时图片的路径
        public static readonly DependencyProperty HoverImagePathProperty = DependencyProperty.Register(
            "HoverImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        //按钮Normal图片的路径
        public static readonly DependencyProperty NormalImagePathProperty = DependencyProperty.Register(
            "NormalImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata("", OnNormalImagePathChangedCallback));

        //按钮不可用时图片的路径
        public static readonly DependencyProperty DisableImagePathProperty = DependencyProperty.Register(
            "DisableImagePath", typeof(string), typeof(ToolsButton), new PropertyMetadata(""));

        //按钮是否置为不可用的标志位
        public static readonly DependencyProperty DisableTagProperty = DependencyProperty.Register(
            "DisableTag", typeof(bool), typeof(ToolsButton), new PropertyMetadata(false, OnDisableTagChangedCallback));

        public ToolsButton()
        {
            InitializeComponent();
        }

        //按钮按下时图片的路径
        public string PressImagePath
        {
            get { return (string)GetValue(PressImagePathProperty); }
            set { SetValue(PressImagePathProperty, value); }
        }

        //按钮Hover时图片的路径
        public string HoverImagePath
        {
            get { return (string)GetValue(HoverImagePathProperty); }
            set { SetValue(HoverImagePathProperty, value); }
        }

        //按钮Normal图片的路径
        public string NormalImagePath
        {
            get { return (string)GetValue(NormalImagePathProperty); }
            set { SetValue(NormalImagePathProperty, value); }
        }
        /// <summary>
        /// Handles a change of NormalImagePath by passing the new path on to
        /// OnNormalImagePathChanged.
        /// </summary>
        private static void OnNormalImagePathChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnNormalImagePathChanged((string)e.NewValue);
        }

        //按钮Disalble图片的路径
        public string DisableImagePath
        {
            get { return (string)GetValue(DisableImagePathProperty); }
            set { SetValue(DisableImagePathProperty, value); }
        }

        //按钮是否置为不可用的标志位
        public bool DisableTag
        {
            get { return (bool)GetValue(DisableTagProperty); }
            set { SetValue(DisableTagProperty, value); }
        }
        /// <summary>
        /// This runs only when the value actually changes, so setting DisableTag to false on a new
        /// button, which already has the default false, does nothing.
        /// </summary>
        private static void OnDisableTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToolsButton).OnDisableTagChanged((bool)e.NewValue);
        }

        /// <summary>
        /// While the button is disabled a new normal path is only stored; OnDisableTagChanged picks
        /// it up when the button is enabled again.
        /// </summary>
        private void OnNormalImagePathChanged(String path)
        {
            if (DisableTag == false)
            {
                ChangeRectBKImage(path);
            }
        }

        private void OnDisableTagChanged(bool disable)
        {
            if (DisableTag == true)
            {
                // With hit testing off, mouse events stop reaching rectBK; the DisableTag checks
                // in the handlers below are a second guard.
                this.IsHitTestVisible = false;
                ChangeRectBKImage(DisableImagePath);
            }
            else
            {
                this.IsHitTestVisible = true;
                ChangeRectBKImage(NormalImagePath);
            }
        }
        /* 修改背景图片 */
        private void ChangeRectBKImage(string path)
        {
            rectBK.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,," + path)));
        }
        public void rectBK_MouseEnter(object sender, MouseEventArgs e)
        {
            if (DisableTag == false)
            {
                ChangeRectBKImage(HoverImagePath);
            }
        }

        public void rectBK_MouseLeave(object sender, MouseEventArgs e)
        {
            if (DisableTag == false)
            {
                ChangeRectBKImage(NormalImagePath);
            }
        }

        public void rectBK_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DisableTag == false)
            {
                ChangeRectBKImage(PressImagePath);
            }
        }

        public void rectBK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release goes back to the hover image rather than the normal one, because the pointer
            // is usually still over the button.
            if (DisableTag == false)
            {
                ChangeRectBKImage(HoverImagePath);
            }
        }
    }
}
