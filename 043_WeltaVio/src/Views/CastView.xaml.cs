/*
 * Makes a WPF cast button whose background fill tracks hover, press and an active flag shared
 * through the ButtonStateChangeEvent singleton. The mouse handlers set IsPress and IsHover, and
 * each setter repaints right away. The singleton calls ActiveChange back when its active state
 * changes. Releasing the button reports a click tagged "button". A separate handler opens the
 * drop-down menu and then reports that the menu is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WeltaVio.Common;
using System;
using System.Threading.Tasks;
using BelvaRel.Util;

namespace WeltaVio.Views
{
    /// <summary>
    /// CastView.xaml 的交互逻辑
    /// </summary>
    public partial class CastView : UserControl
    {
        /// <summary>
        /// These are ARGB hex brushes; the normal and pressed fills are the same value, so on
        /// screen only the hover and active fills look different.
        /// </summary>
        private static readonly Brush NORMAL_BACK_COLOR = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a000000"));
        private static readonly Brush HOVER_BACK_COLOR = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#26000000"));
        private static readonly Brush PRESS_BACK_COLOR = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a000000"));
        private static readonly Brush ACTIVED_BACK_COLOR = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));

        private bool isPress;
        /// <summary>
        /// The setter repaints on every assignment, even when the value does not change.
        /// </summary>
        public bool IsPress
        {
            get => isPress;
            set
            {
                isPress = value;
                ChangeBackColor();
            }
        }

        private bool isHover;
        public bool IsHover
        {
            get => isHover;
            set
            {
                isHover = value;
                ChangeBackColor();
            }
        }

        public CastView()
        {
            InitializeComponent();
            // The control subscribes once, in its constructor, so the fill follows the shared
            // active state for the whole life of the control.
            Singleton<ButtonStateChangeEvent>.GetInstance.RegisterActiveChangeEvent(ActiveChange);
            ChangeBackColor();
        }

        /// <summary>
        /// The isActive argument is ignored; ChangeBackColor reads the singleton's IsActive again
        /// instead.
        /// </summary>
        public void ActiveChange(bool isActive)
        {
            ChangeBackColor();
        }

        //鼠标监控事件
        private void ButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsPress = false;
            Singleton<ButtonStateChangeEvent>.GetInstance.NotifyClick("button");
        }

        private void ButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsPress = true;
        }

        private void EnterToImg(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsHover = true;
        }

        private void LeaveFromImg(object sender, System.Windows.Input.MouseEventArgs e)
        {
            IsHover = false;
        }

        private async void PullDownMenuShow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Logger.Warn("show menu item", "PullDownMenuShow");
            // Task.Yield lets the rest of the mouse event finish before the menu opens, because
            // the code after it runs later as a separate dispatcher callback.
            await Task.Yield();
            menu.IsOpen = true;
            Singleton<ButtonStateChangeEvent>.GetInstance.NotifyShowMenu();
        }

        //颜色监控事件
        private void ChangeBackColor()
        {
            // Dispatcher.Invoke runs the repaint synchronously on the UI thread, so a callback
            // from the singleton can come from any thread.
            Dispatcher.Invoke(() =>
            {
                // A disabled control only turns semi-transparent; its fill keeps whatever colour
                // it had last.
                if (!IsEnabled)
                {
                    Opacity = 0.7;
                    return;
                }
                Opacity = 1;
                // The states are checked in priority order: active, then pressed, then hover, then
                // normal.
                if (Singleton<ButtonStateChangeEvent>.GetInstance.IsActive)
                {
                    imgBk.Fill = ACTIVED_BACK_COLOR;
                }
                else if (IsPress)
                {
                    imgBk.Fill = PRESS_BACK_COLOR;
                }
                else if (IsHover)
                {
                    imgBk.Fill = HOVER_BACK_COLOR;
                }
                else imgBk.Fill = NORMAL_BACK_COLOR;
            });
        }
    }
}
