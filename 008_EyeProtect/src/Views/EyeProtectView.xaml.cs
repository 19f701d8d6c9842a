/*
 * Code-behind for the eye-protection toggle button. It paints the background for the active,
 * pressed, hovered or idle state, disables itself while e-book color mode is on, and flips eye
 * protection on mouse-up. It shares the active flag with the view model through
 * ButtonSateChangeEvent, so any change repaints here and swaps the icon there. After each click, a
 * data-report event carrying the resulting state is published from a background task.
 */
using System.Windows.Input;
using System.Windows.Media;
using EyeProtect.Common;
using GarvoDor;
using System.Threading.Tasks;
using System.Collections.Generic;
using Prism.Events;

namespace EyeProtect.Views
{
    /// <summary>
    /// EyeProtectView.xaml 的交互逻辑
    /// </summary>
    public partial class EyeProtectView
    {
        /// <summary>
        /// Colors are ARGB hex. Pressed uses the same translucent black as normal, and hover uses a
        /// slightly more opaque black.
        /// </summary>
        private static readonly Brush NORMAL_BACK_COLOR =
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a000000"));

        private static readonly Brush HOVER_BACK_COLOR =
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#26000000"));

        private static readonly Brush PRESS_BACK_COLOR =
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1a000000"));

        private static readonly Brush ACTIVED_BACK_COLOR =
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0A59F7"));
        private bool isPress;
        private bool isHover;
        private static readonly string EYE_PROTECT_DTTA_REPORT = "992614800";

        public EyeProtectView()
        {
            this.InitializeComponent();
            InitSubscribes();

            ToolSingleton<ButtonSateChangeEvent>.GetInstance.RegisterActiveChangeEvent(ActiveChange);

            UpdateStatus();
        }

        public void ActiveChange(bool isActive)
        {
            ChangeBackColor();
        }

        private void InitSubscribes()
        {
            ToolSingleton<ToolEventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolEvent>().Subscribe(UpdateStatus, filt => "mainWindow_show".Equals(filt.type) || "refresh_state".Equals(filt.type));
        }

        private void UpdateStatus()
        {
           // E-book mode is read first. Setting IsActive next repaints through ActiveChange while
           // IsEnabled still holds its old value, and the final ChangeBackColor repaints again
           // with the updated IsEnabled.
           var isEbookOpened = LCDInterface.CallLCDColorField.IsEBookOpened();
            ToolSingleton<ButtonSateChangeEvent>.GetInstance.IsActive = LCDInterface.CallLCDEyeProtection.IsOpened();
            // Dispatcher.Invoke blocks until the UI thread applies the change, so the
            // ChangeBackColor below already sees the new IsEnabled.
            this.Dispatcher.Invoke(() => { this.IsEnabled = !isEbookOpened; });
            ChangeBackColor();
        }

        private void UpdateStatus(ToolEventPara obj)
        {
            UpdateStatus();
        }

        private void ButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsPress = false;
            var isSuccess = false;
            // The choice rests on the cached flag, not a fresh query, so it depends on the last
            // UpdateStatus having matched the display.
            if (ToolSingleton<ButtonSateChangeEvent>.GetInstance.IsActive)
            {
                isSuccess = LCDInterface.CallLCDEyeProtection.Close();
            }
            else
            {
                isSuccess = LCDInterface.CallLCDEyeProtection.Open();
            }

            //未成功则不改变状态
            if (isSuccess)
            {
                ToolSingleton<ButtonSateChangeEvent>.GetInstance.IsActive = !ToolSingleton<ButtonSateChangeEvent>.GetInstance.IsActive;
            }
           
            // The task reads IsActive when it runs, after the flip above, so it reports "1" for on
            // and "0" for off unless another change lands first.
            Task.Run(() =>
            {
                var dataInfo = new ToolExternalDataReport();
                dataInfo.id = EYE_PROTECT_DTTA_REPORT;
                dataInfo.type = 1;
                dataInfo.reportPairs = new Dictionary<string, string>();
                dataInfo.reportPairs.Add("eyeprotect", ToolSingleton<ButtonSateChangeEvent>.GetInstance.IsActive ?"1" :"0");

                var eventData = new ToolEventPara()
                {
                    type = "dataReport",
                    Para = dataInfo
                };
                ToolSingleton<ToolEventAggregatorRepository>.GetInstance.PublishEvent<ToolEvent, ToolEventPara>(eventData);
            });
        }

        private void ButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsPress = true;
        }

        private void EnterToImg(object sender, MouseEventArgs e)
        {
            IsHover = true;
        }

        private void LeaveFromImg(object sender, MouseEventArgs e)
        {
            IsHover = false;
        }

        public bool IsPress
        {
            get => isPress;
            set
            {
                isPress = value;
                ChangeBackColor();
            }
        }

        public bool IsHover
        {
            get => isHover;
            set
            {
                isHover = value;
                ChangeBackColor();
            }
        }

        /// <summary>
        /// Priority runs active, then pressed, then hovered, then normal, so an active button keeps
        /// its active color on hover or press. When the view is disabled, only Opacity changes and
        /// the last Fill is kept.
        /// </summary>
        private void ChangeBackColor()
        {
            this.Dispatcher.Invoke(() =>
            {
                if (!this.IsEnabled)
                {
                    this.Opacity = 0.7;
                }
                else
                {
                    this.Opacity = 1.0;
                    if (ToolSingleton<ButtonSateChangeEvent>.GetInstance.IsActive)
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
                    else
                        imgBk.Fill = NORMAL_BACK_COLOR;
                }
            });
        }
    }
}
