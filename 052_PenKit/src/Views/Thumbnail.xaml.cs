/*
 * Shows a small screenshot thumbnail at a bottom corner of the work area: bottom-right normally
 * and bottom-left for right-to-left layout. It plays a sound when loaded and closes itself after
 * the number of milliseconds held in its Tag. Hovering pauses that timer, and leaving the window
 * restarts it. A horizontal drag slides the inner grid by changing its left margin; releasing past
 * a threshold animates the grid off and closes the window, otherwise the grid snaps back. A press
 * and release under 300 ms with no drag opens the image, or on the path text selects the file in
 * Explorer, then closes the window.
 */
using PenKit.EventArgs;
using System;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PenKit.Properties;
using PenKit.Utils;
using PenUtils;

namespace PenKit.Views
{
    /// <summary>
    /// Thumbnail.xaml 的交互逻辑
    /// </summary>
    public partial class Thumbnail : System.Windows.Window
    {
        private const int WINDOW_MARGIN = 2;          // 在一般情况下，与窗体右侧的距离，用来实现阴影效果
        private const int EFFECT_MAGIN = 8;           // 特殊情况下，与窗体右侧的距离，用来实现阴影效果
        private const double MOVE_SCALE = 0.15;       // 窗体动画滑动消失的条件系数
        /// <summary>
        /// Smallest font size SetPathText shrinks to before it switches to ellipsis trimming.
        /// </summary>
        private const double BIGGER_TEN = 10D;
        private const int IMAGE_PATH_MARGON = 40;     // 计算filepath.width的边距
        private const int INTERVAL = 1000;
        /// <summary>
        /// Set during a drag once the slide passes the dismissal threshold; on button release it
        /// decides whether the grid animates away or snaps back.
        /// </summary>
        private bool isAnimation = false;
        private System.Drawing.Point startPoint;
        /// <summary>
        /// Set when the dismissal animation starts and not cleared here, so MouseMove ignores later
        /// drags while the window is visible.
        /// </summary>
        private bool isAnimationProceed = false;
        private const double ANIMATION_TIME = 0.5D;   // 动画滑动消失的时间
        private const int WND_MARGIN = 10;            // 窗体的左右边界
        /// <summary>
        /// Resting Left computed by SetPosition; every snap-back restores it.
        /// </summary>
        private double wndLeft;
        private int CLOSE_TIME = 5000;                // 窗体自动关闭的时间
        /// <summary>
        /// Taken from Consts.DefaultFlowDirection at construction; it flips the slide direction,
        /// the edge margin and the corner the window is placed in.
        /// </summary>
        private bool isRightToLeft = Consts.DefaultFlowDirection == FlowDirection.RightToLeft;
        /// <summary>
        /// Tick count recorded at thumbnail mouse-down; the click handlers compare it on release to
        /// tell a click from a hold.
        /// </summary>
        private int startTick = 0;
        /// <summary>
        /// Cleared by any left-button mouse move and restored on button-up; while it is false, the
        /// open handlers treat the release as a drag.
        /// </summary>
        private bool isSupportClick = true;
        private DispatcherTimer autoCloseTimer;
        private DpiScale dpi;

        public Thumbnail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Longest press, in milliseconds, that OpenPicture and OpenPicturePath still count as a
        /// click.
        /// </summary>
        private const int MOUSE_CLICK_TIME_INTERVEL = 300; //ms

        #region 窗体加载相关的事件

        // 窗口加载后
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 播放截屏音效
            PlayScreenShotSound();
            // 初始化窗口自动关闭的计时器
            InitAutoCloseTimer();
        }

        // 截图路径加载后
        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // 路径的错误处理
            SetPathText();
            // 缩略图窗口的定位
            SetPosition();
        }

        /// <summary>
        /// The window's Tag must hold a boxed int, the close delay in milliseconds. A
        /// DispatcherTimer ticks on the UI thread, so its handler can close the window directly.
        /// </summary>
        private void InitAutoCloseTimer()
        {
            CLOSE_TIME = (int)ThumbnailWindow.Tag;

            //auto close
            if (autoCloseTimer == null)
            {
                autoCloseTimer = new DispatcherTimer();
            }
            autoCloseTimer.Interval = TimeSpan.FromMilliseconds(CLOSE_TIME);
            autoCloseTimer.Tick += AutoCloseTimerElapsed;
            autoCloseTimer.Start();
        }

        private void AutoCloseTimerElapsed(object sender, System.EventArgs e)
        {
            StopWindow();
        }

        /// <summary>
        /// Detaches the handler and stops the timer only while it is running; Close runs in either
        /// case.
        /// </summary>
        private void StopWindow()
        {
            if (autoCloseTimer != null && autoCloseTimer.IsEnabled == true)//关闭窗体时重置定时器
            {
                autoCloseTimer.Stop();
                autoCloseTimer.Tick -= AutoCloseTimerElapsed;
            }
            Close();
        }

        /// <summary>
        ///  播放截屏音效
        /// </summary>
        public void PlayScreenShotSound()
        {
            // PlaySync blocks the UI thread until the sound ends, so Window_Loaded starts the
            // close timer only after the sound has played.
            using (var player = new SoundPlayer(PenKit.Properties.Resources.screenshot))
            {
                player.PlaySync();
            }
        }

        // 设置缩略图窗口定位
        private void SetPosition()
        {
            // load屏幕尺寸
            MinHeight = ActualWidth * 0.7d;
            // Height is fixed at 0.7 of the width (a width of 240 gives 168). UpdateLayout
            // refreshes ActualHeight before Top uses it.
            MaxHeight = ActualWidth * 0.7d;
            UpdateLayout();
            // Offsets the window by EFFECT_MAGIN from the bottom edge and the right (or left) edge
            // of the work area, leaving room for the shadow.
            Top = SystemParameters.WorkArea.Size.Height - ActualHeight - EFFECT_MAGIN;
            if (isRightToLeft)
            {
                Left = EFFECT_MAGIN;
            }
            else
            {
                Left = SystemParameters.WorkArea.Size.Width - ActualWidth - EFFECT_MAGIN;
            }

            // Remembered so that drags and snap-backs can return the window to this spot.
            wndLeft = Left;
        }

        // 设置路径
        private void SetPathText()
        {
            var isRelayout = false;
            // Text is measured at the display's pixels-per-dip, so the 176 limit is compared
            // against the rendered width.
            dpi = VisualTreeHelper.GetDpi(this);
            do
            {
                // 计算文本是否越界
                var txt = new FormattedText(
                        FilePathText.Text,
                        System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection,
                        new Typeface("Microsoft YaHei"),
                        FilePathText.FontSize,
                        System.Windows.Media.Brushes.White,
                        dpi.PixelsPerDip);

                // Shrinks the font by 2 each pass until the text fits. A too-wide path at size 14
                // tries 12, then 10; if it is still too wide at 10, it is trimmed with an ellipsis
                // and the full path becomes the tooltip.
                if (txt.Width > 176d)
                {
                    if (FilePathText.FontSize <= BIGGER_TEN)
                    {
                        // 超出最小字体后直接显示可显示字符
                        FilePathText.TextTrimming = TextTrimming.CharacterEllipsis;
                        // 降低字号一次后，将完整路径可设置为tooltip
                        FilePathText.ToolTip = FilePathText.Text;
                        break;
                    }
                    isRelayout = true;
                    FilePathText.FontSize -= 2d;
                }
                else
                {
                    isRelayout = false;
                }
            }
            while (isRelayout);

            //重新布局界面
            UpdateLayout();
        }

        #endregion

        #region 鼠标相关操作事件

        // 鼠标进入后，显示路径
        private void ShowFilePathMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Logger.LoggerDebug("ShowFilePath_MouseEnter");
            if (FilePathOpen.Visibility == Visibility.Hidden)
            {
                FilePathOpen.Visibility = Visibility.Visible;
            }
        }

        // 鼠标离开后，隐藏路径
        private void ShowFilePathMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (FilePathOpen.Visibility == Visibility.Visible)
            {
                FilePathOpen.Visibility = Visibility.Hidden;
            }

            Logger.LoggerDebug("ShowFilePath_MouseLeave");
            // Snaps back only when no dismissal is pending, so leaving the path text during a
            // qualifying drag keeps the slide.
            if ((!isAnimation) && (IsVisible))
            {
                this.Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        //鼠标覆盖窗体，关闭窗口关闭定时器
        private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // 鼠标覆盖中关闭定时器
            if ((autoCloseTimer != null) && (autoCloseTimer.IsEnabled == true))
            {
                // Pauses the timer while the pointer is over the window. Window_MouseLeave
                // reattaches the handler and restarts the timer, which then waits the full delay
                // again.
                autoCloseTimer.Tick -= AutoCloseTimerElapsed;
                Logger.LoggerDebug("Window_MouseEnter， close timer stop");
                autoCloseTimer.Stop();
            }
        }

        //鼠标覆盖窗体范围，开启定时器
        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // 开始关闭定时器
            if ((autoCloseTimer != null) && (IsVisible))
            {
                autoCloseTimer.Tick += AutoCloseTimerElapsed;
                Logger.LoggerDebug("Window_MouseLeave， close timer start");
                autoCloseTimer.Start();
            }
        }
        // 鼠标当前所点位置
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Drags are ignored once the dismissal animation has started.
            if (this.isAnimationProceed && (this.IsVisible))
                return;

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Any move with the button held marks the gesture as a drag, so the click handlers
            // ignore the release.
            isSupportClick = false;

            // Screen coordinates from Windows Forms, the same source as startPoint in
            // Window_MouseLeftButtonDown.
            System.Drawing.Point endPoint = System.Windows.Forms.Control.MousePosition;
            // 视图的左移与右移控制
            if (isRightToLeft ? endPoint.X > startPoint.X : endPoint.X < startPoint.X)
            {
                Logger.LoggerDebug(string.Format("startPoint.X:{0}startPoint.Y:{1}", startPoint.X, startPoint.Y));
                this.startPoint = endPoint;
                this.Left = this.wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
            }

            // 计算水平滑动距离
            var diffValueX = endPoint.X - startPoint.X;
            // 计算垂直滑动距离
            var diffValueY = Math.Abs(endPoint.Y - startPoint.Y);
            // 获取绝对值，水平滑动距离
            var moveX = Math.Abs(diffValueX);

            Logger.LoggerDebug(string.Format("diffValueX:{0},moveX:{1}", diffValueX, moveX));

            // 水平滑动距离大于垂直滑动距离
            if (moveX <= diffValueY)
            {
                return;
            }

            // 回滚到起始位置
            if (isRightToLeft ? diffValueX > 0 : diffValueX <= 0)
            {
                this.Left = this.wndLeft;
                GridTipsViews.Margin = new Thickness(0d, 0d, 0d, 0d);
                return;
            }

            // 判断是否显示窗体滑动消失动画
            if (moveX - WND_MARGIN > (this.Width * MOVE_SCALE))
            {
                this.isAnimation = true;
            }
            else
            {
                this.isAnimation = false;
            }

            // 特殊情况下贴着窗体边框，限制视图的滑动
            var edgeMargon = isRightToLeft ? EFFECT_MAGIN : WND_MARGIN;
            // Within the first few pixels (8 for right-to-left, 10 otherwise) the grid stays in
            // place.
            if (moveX <= edgeMargon)
            {
                this.Left = this.wndLeft;
                return;
            }

            // 视图滑动
            var sliderMargin = isRightToLeft ? moveX + WND_MARGIN - 2 : moveX - WND_MARGIN;
            GridTipsViews.Margin = new Thickness(sliderMargin, 0, 0, 0);
        }

        //鼠标左键按下移动窗体
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)e.OriginalSource;
            // Capturing the mouse keeps move and button-up events coming to this element even when
            // the pointer leaves it during a drag.
            element.CaptureMouse();

            // startPoint is kept unchanged while a dismissal is pending.
            if (!this.isAnimation)
            {
                this.startPoint = System.Windows.Forms.Control.MousePosition;
                Logger.LoggerDebug("Mouse Down start Point:" + this.startPoint.X);
            }
        }

        //鼠标左键松开
        private void Window_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)e.OriginalSource;
            element.ReleaseMouseCapture();

            // 滑动不过界，返回原始的位置
            if (!this.isAnimation)
            {
                this.Left = this.wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
                Logger.LoggerDebug("Mouse Left ButtonUp");
            }
            else
            {
                Logger.LoggerDebug("Mouse Left ButtonUp, MoveAnimation start");
                // 滑动过界，方块图片消失
                this.MoveAnimation();
            }

            // Restored after every release so the next press can count as a click.
            isSupportClick = true;
        }

        #region 窗体动画滑动消失
        // 窗体滑动消失动画效果
        private void MoveAnimation()
        {
            // Blocks further drags from this point on.
            this.isAnimationProceed = true;
            // The grid has already slid past the window width, so there is nothing left to
            // animate.
            if (GridTipsViews.Margin.Left > this.Width)
            {
                Close();
                return;
            }

            // The HideAction storyboard must have a thickness key-frame animation as its first
            // child, with two easing key frames; otherwise these casts yield null and the next
            // member access throws.
            var story = this.Resources["HideAction"] as System.Windows.Media.Animation.Storyboard;
            var mlAnimation = story.Children[0] as System.Windows.Media.Animation.ThicknessAnimationUsingKeyFrames;
            var kf1 = mlAnimation.KeyFrames[0] as System.Windows.Media.Animation.EasingThicknessKeyFrame;
            var kf2 = mlAnimation.KeyFrames[1] as System.Windows.Media.Animation.EasingThicknessKeyFrame;

            kf1.Value = GridTipsViews.Margin;
            kf2.Value = new Thickness(this.Width, 0, 0, 0);
            // Duration scales with the remaining distance. Width 240 and margin 50 give (240 - 50)
            // / (240 * 0.85) * 0.5, about 0.47 s; half a second covers 85% of the width.
            var time = 1d * (this.Width - GridTipsViews.Margin.Left) / (this.Width * 0.85) * 0.5;
            kf2.KeyTime = System.TimeSpan.FromSeconds(time);

            Logger.LoggerDebug("Animation start begin value:" + GridTipsViews.Margin.Left + " end value:" + this.Width + " time:" + time);
            // A Completed handler is added on each call; the window closes when the storyboard
            // finishes.
            story.Completed += new EventHandler(this.Story_Completed);
            story.Begin();
        }

        // 窗体滑动消失动画完成后
        private void Story_Completed(object sender, System.EventArgs e)
        {
            // Passing null clears the animations on the grid's margin so its local value applies
            // again.
            GridTipsViews.BeginAnimation(FrameworkElement.MarginProperty, null);
            Logger.LoggerDebug("Animation end");
            Close();
        }

        #endregion

        #endregion 鼠标事件

        #region 鼠标操作截图缩略图
        private void Thumbnail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Masking with Int32.MaxValue clears the sign bit, so the stored tick count is never
            // negative.
            startTick = System.Environment.TickCount & System.Int32.MaxValue;
        }

        // 图片打开缩略图
        private void OpenPicture(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var filePath = thumbnailBorder.Tag.ToString();
            // The file check comes before the click test, so a missing file closes the window even
            // at the end of a drag.
            if ((filePath == null) || (!File.Exists(filePath)))
            {
                Logger.LoggerError("The File is NULL or not Exists.");
                Close();
                return;
            }

            var endTick = System.Environment.TickCount & System.Int32.MaxValue;
            var diffTick = endTick - startTick;
            // A release more than 300 ms after the press, or after any drag move, is not treated
            // as a click.
            if (!isSupportClick || diffTick > MOUSE_CLICK_TIME_INTERVEL)
            {
                Logger.LoggerInfo("Currently a drag operation.");
                return;
            }

            try
            {
                // With UseShellExecute, the shell opens the file name with its associated
                // application; the start info asks for a hidden window style.
                var pro = new System.Diagnostics.Process
                {
                    StartInfo =
				    {
								//获取或设置要启动的应用程序或文档的名称
								FileName = filePath,
						    //获取或设置启动该进程时使用的一组命令行参数
						    Arguments = "rundll32.exe C:\\WINDOWS\\system32\\shimgvw.dll,ImageView_Fullscreen",
						    //获取或设置一个值，该值指示是否使用操作系统 shell 来启动进程
						    UseShellExecute = true,
						    //获取或设置启动进程的窗口状态
						    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
				    }
                };
                pro.Start();
                // Close frees this Process object's resources; the started program keeps running.
                pro.Close();
            }
            catch (Exception ex)
            {
                Logger.LoggerError("Open File is unexpected, exception message :" + ex.Message);
            }
            finally
            {
                // The window closes whether or not the launch succeeded.
                Close();
            }
        }

        // 缩略图窗口文件路径
        private void OpenPicturePath(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var endTick = System.Environment.TickCount & System.Int32.MaxValue;
            var diffTick = endTick - startTick;
            if (!isSupportClick || diffTick > MOUSE_CLICK_TIME_INTERVEL)
            {
                Logger.LoggerInfo("Currently a drag operation.");
                return;
            }

            // An empty path only logs and leaves the window open, unlike OpenPicture.
            if (thumbnailBorder.Tag.ToString() == string.Empty)
            {
                Logger.LoggerError("The File is NULL.");
                return;
            }

            try
            {
                // Explorer's /select switch opens the containing folder with the file highlighted;
                // the path is quoted so that spaces survive.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + thumbnailBorder.Tag + "\"");
            }
            catch (Exception ex)
            {
                Logger.LoggerError("Exception is :" + ex.Message);
            }
            finally
            {
                Close();
            }
        }
        #endregion
    }
}
