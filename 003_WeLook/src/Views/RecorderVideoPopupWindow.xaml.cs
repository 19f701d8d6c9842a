/*
 * Shows a thumbnail popup after a recording and ends the application when the popup goes away. The
 * popup is sized to 15% of the primary screen and docked in the bottom corner of the working area:
 * the right corner normally, the left for right-to-left text. ShowWnd fits the path labels, shows
 * the bitmap and starts a five-second countdown; hovering pauses it. A quick click opens the
 * folder or the file. A horizontal drag toward the screen edge slides the content through
 * GridTipsViews.Margin, and a drag far enough makes the release play a slide-out storyboard. Every
 * exit goes through StopWnd.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WeLook.Common;
using static WeLook.Common.RecorderTrans;

namespace WeLook.Views
{
    /// <summary>
    /// RecorderVideoPopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecorderVideoPopupWindow : Window
    {
        private const int WINDOW_EFFECT_MARGIN = 2;
        private const int MOUSE_CLICK_TIME_INTERVEL = 500;
        private const int MOUSE_CLICK_TIME_INTERVEL_TRANSFERSTATION = 1000;
        private const int INTERVAL = 1000;
        private const int CLOSE_TIME = 5000;
        private const double MOVE_SCALE = 0.15;
        private const int WND_MARGIN = 10;
        private const int EFFECT_WIDTH = 16;
        private const double ANIMATION_TIME = 0.5;
        private const int IMAGE_PATH_MARGON = 40;
        private const int TTANSFERPOPUPWIDTH = 110;
        /// <summary>
        /// Ticks once per second on a thread-pool thread; a new timer is created on each ShowWnd
        /// call.
        /// </summary>
        System.Timers.Timer autoCloseTimer;
        /// <summary>
        /// Milliseconds left before the popup closes itself; it is reset to CLOSE_TIME whenever the
        /// countdown is paused, resumed or stopped.
        /// </summary>
        private int closeDisplay;
        private static RecorderVideoPopupWindow instance;
        /// <summary>
        /// Set by Window_MouseMove once the drag has passed the slide-out threshold; releasing the
        /// button then runs MoveAnimation instead of snapping back.
        /// </summary>
        private bool isAnimation;
        /// <summary>
        /// Set when the slide-out storyboard starts, after which further mouse moves are ignored
        /// while the window is visible.
        /// </summary>
        private bool isAnimationProceed;
        /// <summary>
        /// Thumbnail width in device-independent units; it is also the margin at which the content
        /// has fully slid out.
        /// </summary>
        private double width;
        /// <summary>
        /// Screen-pixel position of the mouse at button-down, taken from WinForms; the drag logic
        /// may move it forward.
        /// </summary>
        System.Drawing.Point startPoint;
        /// <summary>
        /// Resting Left of the docked window; drags that are cancelled or reversed snap back to it.
        /// </summary>
        private double wndLeft;
        /// <summary>
        /// Tick count at button-down, masked to a non-negative value; the click handlers measure
        /// the press duration against it.
        /// </summary>
        private int startTick;
        private bool isRightToLeft;
        private double dpixRatio;
        public RecorderVideoPopupWindow()
        {
            InitializeComponent();
            this.dpixRatio = WeLookUIMainWindow.dpi;
            // Example: a 1920 x 1080 screen at dpi 1.25 gives a thumbnail of 230.4 x 129.6 and a
            // window of 248.4 (230.4 + 16 + 2) x 145.6 (129.6 + 16).
            this.width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * MOVE_SCALE / this.dpixRatio;
            thumbnail.Width = width;
            thumbnail.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height * MOVE_SCALE / this.dpixRatio;
            this.Width = thumbnail.Width + EFFECT_WIDTH + WINDOW_EFFECT_MARGIN;
            this.Height = thumbnail.Height + EFFECT_WIDTH;
            LogTools.LOGGER_DEBUG("Thumbnail dpi:" + dpixRatio);
            // Places the bottom edge 2 units above the bottom of the working area, so the popup
            // stays above the taskbar.
            this.Top = System.Windows.Forms.SystemInformation.WorkingArea.Height / this.dpixRatio - this.Height - WINDOW_EFFECT_MARGIN;
            this.isRightToLeft = (bool)Application.Current.Properties["Text_Direction"];
            FilePathText.MaxWidth=thumbnail.Width - IMAGE_PATH_MARGON - EFFECT_WIDTH;
            TransferstationText.MaxWidth=thumbnail.Width - IMAGE_PATH_MARGON - EFFECT_WIDTH;
            if (!this.isRightToLeft)
            {
                this.Left = System.Windows.Forms.SystemInformation.WorkingArea.Width / this.dpixRatio - this.Width;
            }
            else
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                this.Left = WINDOW_EFFECT_MARGIN;
                openVidoImmage.FlowDirection = FlowDirection.RightToLeft;
                arrowImage.FlowDirection = FlowDirection.RightToLeft;
            }
            this.wndLeft = Left;
        }

        /// <summary>
        /// Measures the label text in Microsoft YaHei at its current size and lowers FontSize by 2
        /// until the text fits MaxWidth. If the text is still too wide at 10 or below, it is shown
        /// with an ellipsis and the full text goes into a tooltip. Example: at size 14 with the
        /// text too wide at 14, 12 and 10, the label ends at 10 with an ellipsis. FontSize is
        /// changed in place, so a later call starts from the reduced size.
        /// </summary>
        private void SetPathText(TextBlock textBlock)
        {
            FormattedText formattedText = null;
            bool flag = false;
            do
            {
                formattedText = new FormattedText(textBlock.Text,
                System.Globalization.CultureInfo.CurrentCulture,
                this.FlowDirection,
                new Typeface("Microsoft YaHei"), textBlock.FontSize,
                System.Windows.Media.Brushes.White,
                this.dpixRatio);
                if (formattedText.Width > textBlock.MaxWidth)
                {
                    if (textBlock.FontSize <= 10)
                    {
                        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                        textBlock.ToolTip = textBlock.Text;
                        return;
                    }
                    flag = true;
                    textBlock.FontSize=textBlock.FontSize - 2;
                }
                else
                {
                    flag = false;
                }
            } while (flag);
        }

        public static RecorderVideoPopupWindow GetInstance()
        {
            if (instance == null)
            {
                instance = new RecorderVideoPopupWindow();
            }
            return instance;
        }

        public void ShowWnd(System.Drawing.Bitmap bitmap)
        {
            LogTools.LOGGER_DEBUG("Thumbnail Show");
            SetPathText(FilePathText);
            SetPathText(TransferstationText);
            // After each label has been fitted on its own, both labels are set to the smaller of
            // the two sizes so they match.
            if (TransferstationText.FontSize > FilePathText.FontSize)
            {
                TransferstationText.FontSize= FilePathText.FontSize;
            }
            else
            {
                FilePathText.FontSize= TransferstationText.FontSize;
            }
            if (bitmap == null)
            {
                LogTools.LOGGER_ERROR("bitmap is null");
            }
            else
            {
                BitmapImage bitmapImage = CommonTools.BitmapToBitmapImage(bitmap);
                thumbnailImage.ImageSource = bitmapImage;
            }

            this.autoCloseTimer = new System.Timers.Timer();
            if (autoCloseTimer != null)
            {
                // Five ticks of 1000 ms bring the count from 5000 to zero.
                this.closeDisplay = CLOSE_TIME;
                this.autoCloseTimer.Interval = INTERVAL;
                this.autoCloseTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.AutoCloseTimerElapsed);
                this.autoCloseTimer.Start();
            }
            this.Show();
            // Marks the thumbnail as the current record state once the popup is shown.
            System.Windows.Application.Current.Properties["recordstatus"] = ConstDefine.RecordStatus.RECORD_THUMBNAIL;
        }

        public void StopWnd()
        {
            if (autoCloseTimer != null)
            {
                this.closeDisplay = CLOSE_TIME;
                autoCloseTimer?.Stop();
            }
            // StopWnd can be called from the timer thread, so the hide and shutdown are queued to
            // the UI Dispatcher. The IsVisible check makes any later call after the popup is
            // hidden do nothing.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.IsVisible)
                {
                    LogTools.LOGGER_DEBUG("Thumbnail Stop");
                    this.Hide();
                    Application.Current.Shutdown();
                }
            }));
        }

        /// <summary>
        /// Runs on the timer's thread-pool thread and calls StopWnd when the count reaches zero.
        /// </summary>
        private void AutoCloseTimerElapsed(object sender, EventArgs e)
        {
            closeDisplay -= INTERVAL;
            if (closeDisplay <= 0)
            {
                LogTools.LOGGER_DEBUG("AutoCloseTimerElapsed Stop");
                this.StopWnd();
            }
        }

        private void OpenVideoPath(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A release counts as a click only if it comes within 500 ms of the button-down in
            // Window_MouseLeftButtonDown. For example, a down at tick 1000 and an up at tick 1400
            // give 400, so the folder opens; a slower release is treated as the end of a drag.
            int tickDiff = (Environment.TickCount & Int32.MaxValue) - startTick;
            if (tickDiff > MOUSE_CLICK_TIME_INTERVEL)
            {
                return;
            }
            try
            {
                // Opens the recording folder; the OpenVideo handler below opens the quoted full
                // file path instead.
                Process.Start(CommonTools.filePath);
            }
            catch
            {
                LogTools.LOGGER_ERROR("System.Diagnostics.Process.Start fail.");
            }
            LogTools.LOGGER_DEBUG("OpenVideoPath:" + CommonTools.filePath);
            ReportDataOnFilePathChecking(ConstDefine.ACCESSFILES.THUMBNAIL);
            StopWnd();
        }

        private void OpenVideo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int tickDiff = (Environment.TickCount & Int32.MaxValue) - startTick;
            if (tickDiff > MOUSE_CLICK_TIME_INTERVEL)
            {
                return;
            }
            try
            {
                Process.Start("\"" + CommonTools.filePath + "\\" + CommonTools.fileName + "\"");
            }
            catch
            {
                LogTools.LOGGER_ERROR("System.Diagnostics.Process.Start fail.");
            }
            LogTools.LOGGER_DEBUG("OpenVideoPath:" + CommonTools.fileName);
            ReportDataOnFilePathChecking(ConstDefine.ACCESSFILES.THUMBNAIL);
            StopWnd();
        }

        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LogTools.LOGGER_DEBUG("Mouse enter");

            if (autoCloseTimer != null)
            {
                autoCloseTimer?.Stop();
            }
        }

        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LogTools.LOGGER_DEBUG("Mouse Leave");

            if (autoCloseTimer != null)
            {
                this.closeDisplay = CLOSE_TIME;
                autoCloseTimer?.Start();
            }
        }

        private void ShowFilePath_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LogTools.LOGGER_DEBUG("ShowFilePath_MouseEnter");
            // While the pointer is over the path area, the open-folder and transfer controls are
            // shown.
            if (FilePathOpen.Visibility == System.Windows.Visibility.Collapsed)
            {
                FilePathOpen.Visibility = System.Windows.Visibility.Visible;
            }
            if (TransferstationShow.Visibility == System.Windows.Visibility.Collapsed)
            {
                TransferstationShow.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void ShowFilePath_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LogTools.LOGGER_DEBUG("ShowFilePath_MouseLeave");
            if (FilePathOpen.Visibility == System.Windows.Visibility.Visible)
            {
                // They are set to Hidden rather than Collapsed so they keep their layout space.
                FilePathOpen.Visibility = System.Windows.Visibility.Hidden;
            }
            if (TransferstationShow.Visibility == System.Windows.Visibility.Visible)
            {
                TransferstationShow.Visibility = System.Windows.Visibility.Hidden;
            }
            // Unless the slide-out threshold was reached, any partial drag is undone when the
            // pointer leaves.
            if (!isAnimation)
            {
                this.Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0);
            }
        }

        private void Window_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FrameworkElement grid = (FrameworkElement)e.OriginalSource;
            // Releases the capture taken in Window_MouseLeftButtonDown.
            grid.ReleaseMouseCapture();
            if (!isAnimation)
            {
                this.Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0);
                LogTools.LOGGER_DEBUG("Window_MouseLeftButtonUp");
                return;
            }
            LogTools.LOGGER_DEBUG("Window_MouseLeftButtonUp, animation start");
            this.MoveAnimation();
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.isAnimationProceed && this.IsVisible)
            {
                return;
            }
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                return;
            }

            System.Drawing.Point thisPoint = System.Windows.Forms.Control.MousePosition;

            // If the pointer has moved back past the start point, away from the screen edge, the
            // start point follows it and the window resets, so the drag is measured from the
            // furthest inward point.
            bool bBeyondStart = (this.isRightToLeft) ? (thisPoint.X > startPoint.X) : (thisPoint.X < startPoint.X);
            if (bBeyondStart)
            {
                startPoint = thisPoint;
                this.Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
                LogTools.LOGGER_DEBUG("startPoint update:" + startPoint.X);
            }

            int nDeltaX = thisPoint.X - startPoint.X;
            int nOffsetY = Math.Abs(thisPoint.Y - startPoint.Y);
            int nOffsetX = Math.Abs(nDeltaX);
            // Mostly vertical movement is ignored.
            if (nOffsetX <= nOffsetY)
            {
                return;
            }

            // Movement away from the edge (left for left-to-right, right for right-to-left) undoes
            // the drag.
            bool bMoveOutScreen = (this.isRightToLeft) ? (nDeltaX > 0) : (nDeltaX <= 0);
            if (bMoveOutScreen)
            {
                this.Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
                return;
            }

            // Arms the slide-out once the horizontal offset minus 10 exceeds 15% of the window
            // width. For a width of 248.4 the limit is 37.26, so an offset of 48 or more arms it.
            if (nOffsetX - WND_MARGIN > this.Width * MOVE_SCALE)
            {
                this.isAnimation = true;
            }
            else
            {
                this.isAnimation = false;
            }

            // Small drags of up to 8 pixels move the whole window; larger drags keep the window
            // still and shift the content through its margin instead.
            if (nOffsetX <= 8)
            {
                this.Left = this.isRightToLeft ? (this.wndLeft - nOffsetX) : (this.wndLeft + nOffsetX);
                return;
            }
            // Example: a 30-pixel drag gives a margin of 20 for left-to-right, or 22 for
            // right-to-left, which adds WINDOW_EFFECT_MARGIN.
            int marginX = (this.isRightToLeft) ? (nOffsetX - WND_MARGIN + WINDOW_EFFECT_MARGIN) : (nOffsetX - WND_MARGIN);
            GridTipsViews.Margin = new Thickness(marginX, 0, 0, 0);
        }

        private void MoveAnimation()
        {
            this.isAnimationProceed = true;
            // If the content has already slid past the thumbnail width, nothing is left to
            // animate, so the popup closes at once.
            if (GridTipsViews.Margin.Left > width)
            {
                LogTools.LOGGER_DEBUG("MoveAnimation is not start");
                this.StopWnd();
                return;
            }

            // Reuses the HideAction storyboard. The two key frames of its first thickness
            // animation are retargeted to go from the current margin to a full thumbnail-width
            // offset.
            Storyboard widthAnimationStoryboard = this.Resources["HideAction"] as Storyboard;
            ThicknessAnimationUsingKeyFrames widthAnimationUsingKeyFrame = (ThicknessAnimationUsingKeyFrames)widthAnimationStoryboard.Children[0];
            EasingThicknessKeyFrame easingThicknessFrame1 = (EasingThicknessKeyFrame)widthAnimationUsingKeyFrame.KeyFrames[0];
            EasingThicknessKeyFrame easingThicknessFrame2 = (EasingThicknessKeyFrame)widthAnimationUsingKeyFrame.KeyFrames[1];

            easingThicknessFrame1.Value = GridTipsViews.Margin;
            easingThicknessFrame2.Value = new Thickness(width, 0, 0, 0);

            // The time scales with the distance left: with a width of 230.4 and a margin of 50,
            // the duration is (230.4 - 50) / (0.85 * 230.4) * 0.5 ≈ 0.46 s.
            double duration = 1.0 * (width - GridTipsViews.Margin.Left) / (width * 0.85) * ANIMATION_TIME;
            easingThicknessFrame2.KeyTime = TimeSpan.FromSeconds(duration);
            LogTools.LOGGER_DEBUG("MoveAnimation Begin value:" + GridTipsViews.Margin.Left + " end value :" + width + " time :" + duration);
            widthAnimationStoryboard.Completed += this.Story_Completed;
            widthAnimationStoryboard.Begin();
        }

        private void Story_Completed(object sender, EventArgs e)
        {
            // Removes the animation on Margin so the animated value no longer overrides the
            // element's own margin.
            GridTipsViews.BeginAnimation(MarginProperty, null);
            LogTools.LOGGER_DEBUG("MoveAnimation stop");
            this.StopWnd();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FrameworkElement grid = (FrameworkElement)e.OriginalSource;
            // Capturing the mouse keeps move and up events coming while the pointer is dragged
            // outside the element.
            grid.CaptureMouse();

            // Once the slide-out is armed, the recorded start point and tick are kept unchanged.
            if (!isAnimation)
            {
                startPoint = System.Windows.Forms.Control.MousePosition;
                this.startTick = Environment.TickCount & Int32.MaxValue;
                LogTools.LOGGER_DEBUG("Mouse Down start Point:" + startPoint.X);

            }
        }

        private void Grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int tickDiff = (Environment.TickCount & Int32.MaxValue) - startTick;
            // This handler allows up to 1000 ms between button-down and release, instead of the
            // 500 ms used by the open handlers.
            if (tickDiff > MOUSE_CLICK_TIME_INTERVEL_TRANSFERSTATION)
            {
                return;
            }
            string fileName = CommonTools.filePath + "\\" + CommonTools.fileName;
            LogTools.LOGGER_DEBUG("Grid_MouseLeftButtonUp， fileName : " + fileName);
            // Passes the full recording path and its character length to
            // BasicTools.NotifyTransferUI.
            BasicTools.NotifyTransferUI(fileName, fileName.Length);

        }
    }
}
