/*
 * A single screenshot preview window sits in a corner of the primary screen's work area, sized
 * from the screen and the DPI. ShowWnd first runs SetThumbnailPos, which shows the window
 * transparently so its DPI can be read, then sets the image, may play a tone, makes the window
 * visible and starts a five-second countdown. Hovering pauses the countdown. A short click opens
 * the image, its folder or the transfer UI. A horizontal drag toward the screen edge either snaps
 * back or runs the HideAction storyboard. Every closing path ends in StopWnd, which clears the
 * static instance so that GetInstance builds a new window next time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.IO;
using System.Media;
using System.Timers;
using ThumbnailWnd.Common;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Globalization;

namespace ThumbnailWnd
{
    public partial class Thumbnail : Window
    {

        /// <summary>
        /// Border width, added to the window width and used as the left offset when the layout is
        /// right-to-left.
        /// </summary>
        private const int WINDOW_MARGIN = 2;

        /// <summary>
        /// Width of the elastic drag zone, in which the whole window moves before only its content
        /// slides.
        /// </summary>
        private const int WND_MARGIN = 10;

        /// <summary>
        /// Smallest font size that SetPathText will shrink to, and the ×10 factor that both aspect
        /// ratios in ResetPos use.
        /// </summary>
        private const double BIGGER_TEN = 10.0;

        /// <summary>
        /// Tick period of autoCloseTimer in ms; each tick subtracts this from closeDisplay.
        /// </summary>
        private const int INTERVAL = 1000;
        // 工具栏显示时间
        private const int CLOSE_TIME = 5000;

        /// <summary>
        /// Fraction of the primary screen size used for the thumbnail, and also the share of the
        /// window width a drag must pass to trigger dismissal.
        /// </summary>
        private const double MOVE_SCALE = 0.15;

        /// <summary>
        /// Shadow margin around the image, added to the window size and removed from the border and
        /// text widths.
        /// </summary>
        private const int EFFECT_MAGIN = 16;

        // 缩小比例系数
        private const int SCALE_RATIO = 96;

        //鼠标点击至传输站及打开原图的操作和预览接收消息至显示工具的时间，预览接收消息在前， xml初始化在后， up事件比down事件慢
        private const int MOUSE_CLICK_TIME_INTERVEL = 300;

        // 点击传输站的鼠标按下与抬起的时间间隔
        private const int MOUSE_CLICK_TIME_INTERVEL_TRANSFERSTATION = 1000;

        // 动画持续时间
        private const double ANIMATION_TIME = 0.5;

        // 图片路径
        private const int IMAGE_PATH_MARGON = 16 * 2 + 8;

        private const int TTANSFERPOPUPWIDTH = 110;

        #region 私有变量
        
        // 关闭工具栏的定时器
        private Timer autoCloseTimer;

        /// <summary>
        /// Milliseconds left before auto-close; reset to CLOSE_TIME whenever the countdown restarts
        /// or stops.
        /// </summary>
        private int closeDisplay;

        /// <summary>
        /// Cached window returned by GetInstance; StopWnd sets it back to null after Close.
        /// </summary>
        private static Thumbnail instance;

        // 是否允许移动
        private bool isAnimation = false;

        // 拖动的起始点
        private System.Drawing.Point startPoint;

        //窗口的左侧位置
        private double wndLeft;

        // 窗口的宽高比
        private double wndRatio;

        // 缩略图上鼠标按下的时刻
        private int startTick;

        // 底部方向通过语言改变，默认从右开始显示
        private bool isRightToLeft = false;

        //动画是否开始，防止动画过程中再执行动画
        private bool isAnimationProceed;

        // 窗口宽度
        private double width;

        // 显示器dpix缩放比例，125%为1.25， 100%为1
        private double dpixRatio;
        #endregion

        /// <summary>
        /// Named XAML elements must exist before GetLanguage sets their FlowDirection, so
        /// InitializeComponent runs first.
        /// </summary>
        public Thumbnail()
        {
            InitializeComponent();
            GetLanguage();
        }

        /// <summary>
        /// Path passed to the native open, transfer and message-center calls; set by ShowWnd.
        /// </summary>
        private string fileName = "";
        /// <summary>
        /// Cleared as soon as a drag starts in Window_MouseMove and set again on button up, so the
        /// click handlers ignore the release that ends a drag.
        /// </summary>
        private bool isSupportClick = true;

        /// <summary>
        /// 获取当前语言
        /// </summary>
        private void GetLanguage()
        {
            // The tag is normalised so that the last two characters are upper case and everything
            // before them is lower case, e.g. "fr-CA" becomes "fr_CA". Only "ar_SA" switches the
            // window to right-to-left.
            string language = Util.GetCurrentLanguage();
            // 语言需要修正，如fr-CA校正为fr_CA
            language = language.Replace('-', '_');
            language = language.Substring(0, language.Length - 2).ToLower() + language.Substring(language.Length - 2, 2).ToUpper();
            if (language == "ar_SA")
            {
                isRightToLeft = true;
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            arrowImage.FlowDirection = this.FlowDirection;
            thumbnailBorder.FlowDirection = this.FlowDirection;
        }
        private void SetPathText(TextBlock textBlock)
        {
            // Shrinks the font two points at a time until the text fits MaxWidth, e.g. 14 → 12 →
            // 10. If it still does not fit at 10 or below, it stops shrinking and shows an
            // ellipsis with a tooltip instead.
            FormattedText formattedText = null;
            bool isSuitableFont = false;
            do
            {
                formattedText = new FormattedText(textBlock.Text, CultureInfo.CurrentCulture, FlowDirection, 
                                    new Typeface("Microsoft YaHei"), textBlock.FontSize, Brushes.White as Brush, dpixRatio);
                if (formattedText.Width > textBlock.MaxWidth)
                {
                    if (textBlock.FontSize <= BIGGER_TEN)
                    {
                        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                        textBlock.ToolTip = FilePathText.Text;
                        return;
                    }
                    isSuitableFont = true;
                    textBlock.FontSize -= 2;
                }
                else
                {
                    isSuitableFont = false;
                }
            } while (isSuitableFont);

        }

        /// <summary>
        /// 设置字体及缩略图在屏幕的位置
        /// </summary>
        public void SetThumbnailPos()
        {
            // Showing at zero opacity creates the window handle, so the DPI can be read without
            // the user seeing an empty window.
            isAnimation = false;
            this.Opacity = 0.0;
            try
            {
                Show();
            }
            catch (Exception e)
            {
                LogerHelper.Error("show false" + e.HResult);
                return;
            }
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(this).Handle);
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);
            dpixRatio = dpiScale.DpiScaleX;
            // For example, a 1920×1080 screen at 100% gives an image area of 288×162. The swap
            // below keeps the width at least as large as the height on portrait screens.
            thumbnail.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * MOVE_SCALE / dpixRatio;
            thumbnail.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height * MOVE_SCALE / dpixRatio;
            if (thumbnail.Width < thumbnail.Height)
            {
                double tempWidth = thumbnail.Width;
                thumbnail.Width = thumbnail.Height;
                thumbnail.Height = tempWidth;
            }
            // 需要计算阴影16px和边框2px
            width = thumbnail.Width + EFFECT_MAGIN + WINDOW_MARGIN;
            this.Width = width;
            this.Height = thumbnail.Height + EFFECT_MAGIN;

            // Stored ×10 to match ResetPos. With a 288-wide image the window is 288+16+2 = 306 by
            // 162+16 = 178, which gives about 17.19.
            wndRatio = (this.Width / (this.Height)) * 10;

            // 路径文字的最大宽度
            FilePathText.MaxWidth = thumbnail.Width - IMAGE_PATH_MARGON - EFFECT_MAGIN;
            TransferstationText.MaxWidth = thumbnail.Width - IMAGE_PATH_MARGON - EFFECT_MAGIN;

            SetPathText(FilePathText);
            SetPathText(TransferstationText);

            // Both labels end up at the smaller of the two sizes that SetPathText chose, so they
            // match.
            if (TransferstationText.FontSize > FilePathText.FontSize)
            {
                TransferstationText.FontSize = FilePathText.FontSize;
            }
            else
            {
                FilePathText.FontSize = TransferstationText.FontSize;
            }

            LogerHelper.Debug("Thumbnail wndRatio:" + wndRatio);
            // Places the window at the bottom of the work area, 2 units above its edge;
            // PrimaryScreen values are divided by dpixRatio like the screen sizes above.
            Top = PrimaryScreen.WorkArea.Height / dpixRatio - this.Height - 2;
            if (!isRightToLeft)
            {
                Left = PrimaryScreen.WorkArea.Width / dpixRatio - this.Width;
            }
            else
            {
                Left = WINDOW_MARGIN;
            }
            // Home position that the drag and mouse-leave handlers snap back to.
            wndLeft = Left;
        }

        public static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            // The PNG is written to a memory stream, and OnLoad decodes it fully in EndInit, so
            // the stream can be disposed straight after. Freeze makes the image read-only.
            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            return bitmapImage;
        }

        /// <summary>
        /// Lazy creation; a new window is built after StopWnd has closed the previous one and
        /// cleared this field.
        /// </summary>
        public static Thumbnail GetInstance()
        {
            if (instance == null)
            {
                instance = new Thumbnail();
            }
            return instance;
        }
        // 图片宽高比与窗口宽高比接近时拉伸填充，否则等比显示
        private bool ResetPos(int width, int height)
        {
            // Fill is used when the image ratio is within 2 of the window ratio. With wndRatio ≈
            // 17.19 the range is [15, 20], so a 1920×1080 capture (17.78) is stretched and a
            // 1000×1000 capture (10) is shown uniformly.
            double ratio = (double)(BIGGER_TEN * width) / height;
            LogerHelper.Debug("Thumbnail ResetPos:" + ratio);
            if (ratio <= (Math.Ceiling(wndRatio)) + 2 && ratio >= (Math.Floor(wndRatio) - 2))
            {
                return true;
            }
            return false;
        }

        public void ShowWnd(string file, System.Drawing.Bitmap bitmap)
        {
            SetThumbnailPos();
            // An empty bitmap stops here, before the image, sound, visibility and countdown are
            // set up.
            if (bitmap.Width == 0 || bitmap.Height == 0)
            {
                return;
            }
            fileName = file;
            thumbnailBorder.Width  = thumbnail.Width - EFFECT_MAGIN;
            thumbnailBorder.Height = thumbnail.Height - EFFECT_MAGIN;

            BitmapImage imagebmp = BitmapToBitmapImage(bitmap);

            if (ResetPos(bitmap.Width, bitmap.Height))
            {
                LogerHelper.Debug("Thumbnail image fill.");
                thumbnailImageBrush.Stretch = Stretch.Fill;
            }
            else
            {
                LogerHelper.Debug("Thumbnail image Uniform.");
                thumbnailImageBrush.Stretch = Stretch.Uniform;
            }
            thumbnailImageBrush.ImageSource = imagebmp;
            // PlaySync blocks until the sound finishes, so the thumbnail becomes visible only
            // after the tone.
            if (CommonTools.IsNeedFreeTouchScreenShotTone())
            {
                PlayScreenShotSound();
            }
            LogerHelper.Debug("Thumbnail Show");
            Opacity = 1.0;
            try
            {
                Show();
            }
            catch (Exception)
            {
                LogerHelper.Error("Thumbnail Show fail");
            }
            CommonTools.SendToMessageCenterUi(file);
            // 定时关闭
            if (autoCloseTimer == null)
            {
                autoCloseTimer = new Timer();
            }
            // Counts 5000 ms down in 1000 ms ticks, so the window closes after about five ticks.
            // Removing the handler before adding it keeps repeated ShowWnd calls from subscribing
            // twice.
            closeDisplay = CLOSE_TIME;
            autoCloseTimer.Interval = INTERVAL;
            autoCloseTimer.Elapsed -= new ElapsedEventHandler(AutoCloseTimerElapsed);
            autoCloseTimer.Elapsed += new ElapsedEventHandler(AutoCloseTimerElapsed);
            autoCloseTimer.Start();
        }

        public void SetOpenFilePathText(string filePathText)
        {
            FilePathText.Text = filePathText;
        }

        public void PlayScreenShotSound()
        {
            // Returns quietly if the sound file is absent. Playback is synchronous and holds up
            // the caller until the sound ends.
            string soundPath = System.Windows.Forms.Application.StartupPath;
            SoundPlayer soundPlayer = new SoundPlayer();
            soundPath += "\\\\skin\\\\MBAMessageCenter\\\\audio\\\\TriFinger\\\\screenshot.wav";  
            if (!File.Exists(soundPath))
            {
                return;
            }
            soundPlayer.SoundLocation = soundPath;
            LogerHelper.Debug("Thumbnail PlayScreenShotSound");
            soundPlayer.PlaySync();
        }

        // 工具栏显示完之后会发送显示完成消息，定时关闭
        private void AutoCloseTimerElapsed(object sender, EventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so closing is marshalled to the window's
            // dispatcher.
            closeDisplay -= INTERVAL;
            if (closeDisplay <= 0)
            {
                LogerHelper.Debug("AutoCloseTimerElapsed closeDisplay stopwnd");
                Dispatcher.BeginInvoke(new Action(() => StopWnd()));
            }
        }

        // 关闭显示工具，reply表明是否向外发送隐藏完成的消息
        public void StopWnd(bool reply = false)
        {
            // When the window is already hidden, the native side can still be told that hiding is
            // done if reply is set.
            if (this.IsVisible == false)
            {
                if (reply)
                {
                    // 发送显示在绘制过程中发送通知停止的消息， 否则缩略图会隐藏， 截图会继续绘制
                    CommonTools.SendHideThumbnailDone();
                }
                return;
            }

            // Stops the countdown and resets it so that a later show starts from the full time.
            if ((autoCloseTimer != null) && (autoCloseTimer.Enabled))
            {
                autoCloseTimer.Stop();
                autoCloseTimer.Elapsed -= new ElapsedEventHandler(AutoCloseTimerElapsed);
                closeDisplay = CLOSE_TIME;
            }
            
            // The close runs later on the UI thread, so visibility is checked again inside in case
            // it changed meanwhile.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (this.IsVisible == false)
                    {
                        return;
                    }
                    LogerHelper.Debug("Thumbnail close");
                    Close();
                    if (reply)
                    {
                        CommonTools.SendHideThumbnailDone();
                    }
                    // Lets GetInstance build a fresh window after this one has closed.
                    instance = null;
                }
                catch (Exception)
                {
                    LogerHelper.Error("Thumbnail Stop fail");
                }
            }));

        }

        /// <summary>
        /// The mask keeps TickCount non-negative after it wraps. The release must come within 300
        /// ms of the press recorded in Thumbnail_MouseLeftButtonDown and must not end a drag; e.g.
        /// press at 1000, release at 1250 gives 250 and opens the folder.
        /// </summary>
        private void OpenPicturePath(object sender, MouseButtonEventArgs e)
        {
            // 不支持时间变更兼容更改
            int intervel = (Environment.TickCount & Int32.MaxValue) - startTick;
            if ((!isSupportClick) || intervel > MOUSE_CLICK_TIME_INTERVEL)
            {
                return;
            }
            LogerHelper.Debug("Open Picture path:" + fileName + " Intrevel :" + intervel);
            CommonTools.OpenImageThumbnailPath(fileName);
            StopWnd();
        }

        /// <summary>
        /// Same short-click rule as OpenPicturePath, but opens the image itself before closing the
        /// window.
        /// </summary>
        private void OpenPicture(object sender, MouseButtonEventArgs e)
        {
            // 不支持时间变更兼容更改
            int intervel = (Environment.TickCount & Int32.MaxValue) - startTick;
            if ((!isSupportClick) || intervel > MOUSE_CLICK_TIME_INTERVEL)
            {
                return;
            }
            LogerHelper.Debug("Open Picture:" + fileName + " Intrevel :" + intervel);
            CommonTools.OpenImageThumbnail(fileName);
            StopWnd();
        }
        private void Thumbnail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Press time that OpenPicturePath, OpenPicture and Grid_MouseLeftButtonUp measure
            // against.
            startTick = Environment.TickCount & Int32.MaxValue;
        }

        /// <summary>
        /// Pauses the countdown while the pointer is over the window; closeDisplay keeps its
        /// remaining value here.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // 自动关闭倒计时停止
            if ((autoCloseTimer != null) && (autoCloseTimer.Enabled))
            {
                autoCloseTimer.Elapsed -= new ElapsedEventHandler(AutoCloseTimerElapsed);
                LogerHelper.Debug("Window_MouseEnter， close timer stop");
                autoCloseTimer.Stop();
            }
        }

        /// <summary>
        /// Restarts the full five-second countdown on leave, but only while the window is still
        /// visible.
        /// </summary>
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            //自动关闭倒计时重新开始计时
            if ((autoCloseTimer != null) && (IsVisible))
            {
                closeDisplay = CLOSE_TIME;
                autoCloseTimer.Elapsed -= new ElapsedEventHandler(AutoCloseTimerElapsed);
                autoCloseTimer.Elapsed += new ElapsedEventHandler(AutoCloseTimerElapsed);
                LogerHelper.Debug("Window_MouseLeave， close timer start");
                autoCloseTimer.Start();
            }
        }

        /// <summary>
        /// The open-folder overlay is always shown; the transfer overlay is shown only when
        /// IsSupportPhone returns true.
        /// </summary>
        private void ShowFilePath_MouseEnter(object sender, MouseEventArgs e)
        {
            LogerHelper.Debug("ShowFilePath_MouseEnter");
            if (FilePathOpen.Visibility == Visibility.Collapsed)
            {
                FilePathOpen.Visibility = Visibility.Visible;
            }
            if (TransferstationShow.Visibility == Visibility.Collapsed && (CommonTools.IsSupportPhone()))
            {
                TransferstationShow.Visibility = Visibility.Visible;
            }
        }

        private void ShowFilePath_MouseLeave(object sender, MouseEventArgs e)
        {
            if (FilePathOpen.Visibility == Visibility.Visible)
            {
                FilePathOpen.Visibility = Visibility.Collapsed;
            }
            if (TransferstationShow.Visibility == Visibility.Visible && (CommonTools.IsSupportPhone()))
            {
                TransferstationShow.Visibility = Visibility.Collapsed;
            }
            LogerHelper.Debug("ShowFilePath_MouseLeave");
            // Unless a dismissal is pending, the window and its content return to their home
            // position.
            if (isAnimation == false && (IsVisible))
            {
                Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
            }
            
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releases the capture taken in Window_MouseLeftButtonDown. A drag that passed the
            // threshold slides out; anything shorter snaps back.
            FrameworkElement ae = (FrameworkElement)e.OriginalSource;
            ae.ReleaseMouseCapture();
            if (isAnimation == false)
            {
                Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
                LogerHelper.Debug("Mouse Left ButtonUp");
            }
            else
            {
                LogerHelper.Debug("Mouse Left ButtonUp, MoveAnimation start");
                MoveAnimation();
            }

            isSupportClick = true;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are ignored while the dismissal animation is running.
            if (isAnimationProceed && (IsVisible))
            {
                return;
            }
            // 没有按下鼠标，返回
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            isSupportClick = false;
            // 获取鼠标位置
            System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;
            // Moving back past the start point (left in LTR, right in RTL) rebases the drag and
            // restores the home position.
            bool overPoint = isRightToLeft ? point.X > startPoint.X : point.X < startPoint.X;
            // 鼠标往回移动，更新起始点并复原位置
            if (overPoint)
            {
                startPoint = point;//更新鼠标位置
                Left = wndLeft;//位置复原
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
            }
            int diffX = point.X - startPoint.X;
            int diffY = System.Math.Abs(point.Y - startPoint.Y);
            int absDiffX = System.Math.Abs(diffX);
            // x方向上的变化不大于y方向，返回
            if (absDiffX <= diffY)
            {
                return;
            }
            // 从右到左的语言方向相反
            bool rightDirection = isRightToLeft ? diffX > 0 : diffX <= 0;
            if (rightDirection)
            {
                Left = wndLeft;
                GridTipsViews.Margin = new Thickness(0, 0, 0, 0);
                return;
            }
            //移动位置超过宽度的15%，需要动画模式返回
            if (absDiffX - WND_MARGIN  > this.Width * MOVE_SCALE)
            {
                isAnimation = true;
            }
            else
            {
                isAnimation = false;
            }
            // 底部移动从左向右，弹性范围减小保证隐藏统一
            int ELASTIC_TOP_LEFT = isRightToLeft ? WND_MARGIN - 2 : WND_MARGIN;
            // 弹性区域内移动窗口
            if (absDiffX <= ELASTIC_TOP_LEFT)
            {
                // Inside the zone the window follows the pointer, e.g. a 6-unit drag moves Left by
                // 6.
                Left = isRightToLeft ? wndLeft - absDiffX : wndLeft + absDiffX;
                return;
            }
            // 超过弹性区域后移动内容
            int actualDiffX = isRightToLeft ? (absDiffX + WND_MARGIN - 2) : (absDiffX - WND_MARGIN);
            GridTipsViews.Margin = new Thickness(actualDiffX, 0, 0, 0);
        }

        private void MoveAnimation()
        {
            // Set for the rest of this window's life, because the window closes once the animation
            // completes.
            isAnimationProceed = true;
            // When the content is already past the window width, the window closes at once without
            // animating.
            if (GridTipsViews.Margin.Left > width)
            {
                StopWnd();
                return;
            }
            // Relies on the HideAction resource having a keyframe thickness animation as its first
            // child, with at least two easing keyframes.
            Storyboard story = (Storyboard)Resources["HideAction"];
            var animate = (ThicknessAnimationUsingKeyFrames)story.Children[0];
            var key1 = (EasingThicknessKeyFrame)animate.KeyFrames[0];
            var key2 = (EasingThicknessKeyFrame)animate.KeyFrames[1];
            key1.Value = GridTipsViews.Margin;
            key2.Value = new Thickness(width, 0, 0, 0);
            // The duration scales with the distance left: width 306 and margin 46 give about 0.5
            // s, and margin 200 gives about 0.2 s.
            double keyTime = 1.0 * (width - GridTipsViews.Margin.Left) / (width * 0.85) * ANIMATION_TIME;
            key2.KeyTime = TimeSpan.FromSeconds(keyTime);
            LogerHelper.Debug("Animation start begin value:" + GridTipsViews.Margin.Left + " end value:" + width + " time:" + keyTime);
            story.Completed += new EventHandler(Story_Completed);
            story.Begin();
        }

        private void Story_Completed(object sender, EventArgs e)
        {
            // Clears any animation held on GridTipsViews' margin before closing.
            GridTipsViews.BeginAnimation(FrameworkElement.MarginProperty, null);
            LogerHelper.Debug("Animation end");
            StopWnd();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move and up events coming while the cursor leaves the
            // element during a drag.
            FrameworkElement ae = (FrameworkElement)e.OriginalSource;
            ae.CaptureMouse();
            if (isAnimation == false)
            {
                // The start point is not moved while a dismissal is armed.
                startPoint = System.Windows.Forms.Control.MousePosition;
                LogerHelper.Debug("Mouse Down start Point:" + startPoint.X);
            }
        }

        // 设置hook 监听显示器设置改变的消息
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The HwndSource exists only from this point on, so the hook has to be added here.
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source?.AddHook(WndProc);
        }

        //添加 hook 函数
        const int WM_DISPLAYCHANGE = 0x007E;
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The size and position come from the old screen metrics, so a display change closes a
            // visible thumbnail. Returning zero without setting handled lets normal processing
            // continue.
            if(msg == WM_DISPLAYCHANGE && IsVisible)
            {
                LogerHelper.Warn("DPI change stop");
                StopWnd();
            }
            return IntPtr.Zero;
        }

        // 传输站内容点击，按下与抬起的时间间隔过长则不处理
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 不支持时间变更兼容更改 
            int intervel = (Environment.TickCount & Int32.MaxValue) - startTick;
            // Same rule as the picture clicks, but with a 1000 ms limit; it passes the name and
            // its length in characters.
            if ((!isSupportClick) || intervel > MOUSE_CLICK_TIME_INTERVEL_TRANSFERSTATION)
            {
                return;
            }

            LogerHelper.Debug("Grid_MouseLeftButtonUp， fileName : " + fileName);
            CommonTools.NotifyTransferUI(fileName, fileName.Length);
        }

        public void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LogerHelper.Warn("Closing ThumbnailWnd Window");
            // The close is not cancelled here, so the window still closes after it is hidden.
            this.Hide();
        }

        public void Window_Closed(object sender, System.EventArgs e)
        {
            LogerHelper.Warn("Closed ThumbnailWnd Window");
            this.Hide();
        }
    }
}
