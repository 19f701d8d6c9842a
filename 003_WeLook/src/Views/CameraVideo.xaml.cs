/*
 * A borderless camera preview window is positioned, shown and hidden by its public methods.
 * ShowCameraVideo and HideCameraVideo hold cameraChangeLocker while they set isVisible and swap
 * the DispatcherTimer. Camera start and stop run as thread-pool work items that share
 * cameraStartLocker and cameraStartStatus, and they send UI work back to the dispatcher. While the
 * camera is started and the window is visible, a 40 ms timer pulls a frame, mirrors it and shows
 * it. Otherwise a stop placeholder is shown. The user can drag the window by its body, or resize
 * it from four bezel borders, and the video aspect ratio is kept.
 */
using System;
using System.Windows;
using System.Windows.Input; 
using System.Drawing;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using WeLook.Common;
using System.Windows.Threading;

namespace WeLook.Views
{
    /// <summary>
    /// CameraVideo.xaml 的交互逻辑
    /// </summary>
    public partial class CameraVideo : Window
    {
        /// <summary>
        /// This matches the success code returned by CommonTools.CameraStart and CameraStop.
        /// </summary>
        const int CAMERA_STATUS_SUCCESS = 0;
        /// <summary>
        /// This means the camera is not running; a successful stop resets the status to this value,
        /// so the next start calls CameraStart again.
        /// </summary>
        const int CAMERA_STATUS_INIT = 1;

        private DispatcherTimer cameraTimer = new DispatcherTimer();
        /// <summary>
        /// Either CAMERA_STATUS_INIT, CAMERA_STATUS_SUCCESS or a failure code from
        /// CommonTools.CameraStart. It is written on a worker thread and read on the UI thread.
        /// </summary>
        public int cameraStartStatus = CAMERA_STATUS_INIT;
        const int CAMERA_VIDEO_LEFT = 40;
        const int CAMERA_VIDEO_TOP = 112;
        const int CAMERA_VIDEO_WIDTH = 268;
        const int CAMERA_VIDEO_HEIGHT = 150;
        /// <summary>
        /// CAMERA_VIDEO_HEIGHT, not this value, is the limit the bezel resize checks against.
        /// </summary>
        const int CAMERA_MIN_HEIGHT = 9;

        /// <summary>
        /// Width divided by height, rounded to one decimal. Resizing multiplies Height by this
        /// value to get Width.
        /// </summary>
        double ratio;
        bool isRightToLeft;
        /// <summary>
        /// This is the baseline DPI: DpiX / 96 converts screen pixels to WPF units, e.g. 144 DPI
        /// gives 1.5.
        /// </summary>
        const int SCALE_RATIO = 96;

        /// <summary>
        /// These flags skip a start or stop request that arrives while one of the same kind is
        /// still running.
        /// </summary>
        private bool isStart = false;
        private bool isStop = false;
        /// <summary>
        /// True from ShowCameraVideo until HideCameraVideo. Worker threads check it so they do not
        /// start or stop against a newer request.
        /// </summary>
        private bool isVisible = false;
        public delegate void CameraStatusDelegate();
        public CameraStatusDelegate cameraStartDone;
        private static object cameraStartLocker = new object();
        private static object cameraChangeLocker = new object();
        private double dpixRatio;
        private System.Drawing.Point startPoint;
        private double widthOld ;
        private double heightOld ;
        private double leftOld ;
        private double topOld ;
        /// <summary>
        /// False while a bezel resize is in progress, so the body drag does not compete with it.
        /// </summary>
        private bool supportMove = true;

        public CameraVideo()
        {
            InitializeComponent();
        }

        private void InitLanguage()
        {
            Title = LanguageTools.GetResourceValue("IDS_WELOOK_CAMERA").ToString();
            // Application.Current.Properties must already hold a bool under "Text_Direction", or
            // the unboxing throws.
            isRightToLeft = (bool)Application.Current.Properties["Text_Direction"];
            FlowDirection = isRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; 

            Graphics graphics = Graphics.FromHwnd(new WindowInteropHelper(this).Handle);
            dpixRatio = graphics.DpiX / SCALE_RATIO;
            //the position when display
            if (isRightToLeft == false)
            {
                Left = CAMERA_VIDEO_LEFT;
            }
            else
            {
                // In right-to-left layout the window is placed 40 units from the right edge of the
                // primary screen. For example, 1920 pixels at a ratio of 1.5 is 1280 units; with a
                // width of 270 the window's Left is 1280 - 270 - 40 = 970.
                double PrimaryScreenWidth = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpixRatio) - (double)(Width);
                Left = PrimaryScreenWidth - CAMERA_VIDEO_LEFT;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // SetPos runs once the window has a handle, which InitLanguage needs in order to read
            // the DPI.
            SetPos();
            var helper = new WindowInteropHelper(this);
            int exStyle = (int)(WindowAltTabHide.GetWindowLong(helper.Handle, (int)WindowAltTabHide.GetWindowLongFields.GWL_EXSTYLE));
            // This adds the Win32 tool-window extended style and keeps the other style bits. Tool
            // windows do not appear in the taskbar or in Alt+Tab.
            exStyle |= (int)WindowAltTabHide.ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            WindowAltTabHide.SetWindowLong(helper.Handle, (int)WindowAltTabHide.GetWindowLongFields.GWL_EXSTYLE, (IntPtr)exStyle);
        }

        public void SetPos()
        {
            // This resets the window to its default place and height each time the window is first
            // shown.
            Left = CAMERA_VIDEO_LEFT;
            Top = CAMERA_VIDEO_TOP;
            Height = CAMERA_VIDEO_HEIGHT;
            // For example, widthRatio 16 and heightRatio 9 give 1.777, which rounds to 1.8, so the
            // width is 150 * 1.8 = 270. A ratio of 0 leaves the width unchanged.
            ratio = Math.Round(CommonTools.aspectRatio.widthRatio / CommonTools.aspectRatio.heightRatio,1);
            if(ratio != 0)
                Width = Height * ratio;
            // This runs last because the right-to-left Left value uses the Width set above and
            // replaces the Left set earlier in this method.
            InitLanguage();
        }

        public void TimerTick(object sender, EventArgs e)
        {
            System.Action action = new System.Action(() =>
            {
                RefreshVideo();
            });

            // The tick is already on the UI thread; the refresh is queued so it runs as a separate
            // dispatcher operation.
            Dispatcher.BeginInvoke(action);
        }
        
        public void RefreshVideo()
        {
            //update BGRA32 to image
            if (cameraStartStatus == CAMERA_STATUS_SUCCESS && isVisible)
            {
                cameraBorder.Visibility = Visibility.Visible;
                cameraStop.Visibility = Visibility.Hidden;

                ConstDefine.ImageType imageType = ConstDefine.ImageType.CAMERA;
                // The frame is requested at the window's current size, truncated to whole units.
                Bitmap image = CommonTools.BGRA32ToBitmap(imageType, (int)Width, (int)Height);
                if (image != null)
                {
                    // The frame is mirrored horizontally before display.
                    image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    System.Windows.Media.Imaging.BitmapSource bitmapSource = CommonTools.BitmapToBitmapSource(image);
                    // The bitmap is disposed after it has been converted, because only the
                    // BitmapSource is kept.
                    image.Dispose();
                    cameraImage.ImageSource = bitmapSource;
                    return;
                }
            }
            cameraBorder.Visibility = Visibility.Hidden;
            cameraStop.Visibility = Visibility.Visible;
        }
        //mouse down to move the window frame
        private void CameraWnd_MouseMove(object sender, MouseEventArgs e)
        {
            if (supportMove && e.LeftButton == MouseButtonState.Pressed)
            {
                // Resizing is turned off while DragMove runs; DragMove returns only when the
                // button is released.
                ResizeMode = ResizeMode.NoResize;
                DragMove(); 
            }
        }

        private void CameraWnd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the left button turns resizing back on after a drag.
            ResizeMode = ResizeMode.CanResize;
        }

        //------------------------Camera Start--------------------------//
        //usb camera start register callback
        public void CameraStartCallback(CameraStatusDelegate ptr)
        {
            // This delegate is called by ThreadCameraStart when it runs with state true. It must
            // be set before that happens.
            cameraStartDone = ptr;
        }

        //usb camera start sync interface
        private void ThreadCameraStart(object state)
        {
            // The state is the isChange flag passed by ShowCameraVideo; with true, a second start
            // request that arrives during a start is dropped.
            if ((bool)state && isStart)
            {
                return;
            }

            isStart = true;
            try
            {
                // Holding this lock keeps a start and a stop from calling the camera at the same
                // time.
                lock (cameraStartLocker)
                {
                    LogTools.LOGGER_DEBUG("Camera is first show");
                    if (isVisible)
                    {
                        // CameraStart is called only when the camera is not already running, so
                        // repeated shows reuse it.
                        if (cameraStartStatus != CAMERA_STATUS_SUCCESS)
                        {
                            cameraStartStatus = CommonTools.CameraStart();
                            LogTools.LOGGER_WARN("Camera start:" + cameraStartStatus);
                        }
                        // The timer and Show must run on the UI thread, so the result is handled
                        // on the application dispatcher.
                        Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            if (cameraStartStatus == CAMERA_STATUS_SUCCESS)
                            {
                                LogTools.LOGGER_INFO("Camera Start success");
                                cameraTimer.Start();
                                LogTools.LOGGER_INFO("Camera Show:" + isVisible.ToString());
                                if (isVisible)
                                {
                                    this.Show();
                                }
                                    
                            }
                            else if (cameraStartStatus != CAMERA_STATUS_INIT)
                            {
                                LogTools.LOGGER_ERROR("Camera Start fail, cameraStartStatus:" + cameraStartStatus);
                                TipsView.GetInstance().SetTipText(LanguageTools.GetResourceValue("IDS_WELOOK_CAMERAUNAVAILABLE").ToString(), false);
                                TipsView.GetInstance().ShowDialog();
                            }
                        }));
                    }
                }
            }
            catch (Exception)
            {
                LogTools.LOGGER_ERROR("Camera Start Fail");
            }
            // The callback runs after the lock is released, whether or not the start succeeded or
            // threw.
            if ((bool)state)
            {
                cameraStartDone();
            }
            isStart = false;
        }

        /// <summary>
        /// This runs on the thread pool with a null state, queued by HideCameraVideo.
        /// </summary>
        private void ThreadCameraStop(object state)
        {
            if (isStop)
            {
                return;
            }

            isStop = true;
            try
            {
                lock (cameraStartLocker)
                {
                    // If ShowCameraVideo ran after the hide queued this work, the camera stays on
                    // and the stop is abandoned.
                    if (isVisible)
                    {
                        isStop = false;
                        return;
                    }
                    if (CommonTools.CameraStop() == CAMERA_STATUS_SUCCESS)
                    {
                        LogTools.LOGGER_INFO("Camera Hide");
                        cameraStartStatus = CAMERA_STATUS_INIT;
                    }
                    else
                    {
                        LogTools.LOGGER_ERROR("Camera Hide fail");
                    }
                }
            }
            catch (Exception)
            {
                LogTools.LOGGER_ERROR("Camera Stop Fail");
            }
            isStop = false;
        }

        /// <summary>
        /// With isFirst the position and size are reset. With isChange the camera is started in the
        /// background and the window is shown only after a successful start; otherwise the window
        /// and timer start at once, and the placeholder shows until the status is success.
        /// </summary>
        public void ShowCameraVideo(bool isFirst = false, bool isChange = false)
        {
            lock (cameraChangeLocker)
            {
                // A new timer is made on each call; HideCameraVideo stops the timer that is
                // current at that time.
                cameraTimer = new DispatcherTimer();
                isVisible = true;
                // The placeholder shows until the first frame has been drawn.
                cameraBorder.Visibility = Visibility.Hidden;
                cameraStop.Visibility = Visibility.Visible;
                LogTools.LOGGER_DEBUG("Camera Start");

                if (isFirst)
                {
                    LogTools.LOGGER_DEBUG("Camera is first show");
                    SetPos();
                }
                // 40 ms means up to 25 refreshes per second.
                cameraTimer.Interval = TimeSpan.FromMilliseconds(40);
                cameraTimer.Tick += TimerTick;
                if (isChange)
                {
                    ThreadPool.QueueUserWorkItem(ThreadCameraStart,isChange);
                }
                else
                {
                    this.Show();
                    cameraTimer.Start();
                }
            }
        }

        public void SetCameraBkValue(string bkImage, int showStatus, bool refresh = true)
        {
            // The background is always stored through CommonTools.SetCameraSetBackground. It is
            // sent to the running camera only when refresh is true and the camera has started.
            CommonTools.SetCameraSetBackground(bkImage, showStatus);
            //Call Camera SetBackground interface to modify the platform BkImage 
            if (refresh && cameraStartStatus == CAMERA_STATUS_SUCCESS)
            {
                int ret = CommonTools.CameraSetBackground(bkImage, showStatus);

                if (ret != 0)
                {
                    LogTools.LOGGER_ERROR("Failed to modify the bk image!");
                }
            }
        }

        /// <summary>
        /// With isHide false the camera keeps running and cameraStartStatus stays at success, so a
        /// later show can draw frames without calling CameraStart.
        /// </summary>
        public void HideCameraVideo(bool isHide = true)
        {
            lock (cameraChangeLocker)
            {
                // A second hide does nothing, so a second stop is never queued.
                if (isVisible == false)
                    return;
                isVisible = false;
                cameraTimer.Tick -= TimerTick;
                cameraTimer.Stop();

                this.Hide();
                LogTools.LOGGER_DEBUG("Camera Close");
                if (isHide)
                {
                    ThreadPool.QueueUserWorkItem(ThreadCameraStop);
                }
                // The calling thread blocks for 50 ms while it holds the lock.
                Thread.Sleep(50);
            }
        }

        //mouse down to change the window size
        private void Bezels_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ResizeMode = ResizeMode.CanResize;
            var border = (System.Windows.Controls.Border)e.OriginalSource;
            // Capturing the mouse keeps MouseMove events arriving at this border when the pointer
            // leaves it.
            border.CaptureMouse();
            // The screen position is in pixels and is divided by dpixRatio in Bezels_MouseMove.
            startPoint = System.Windows.Forms.Control.MousePosition;
            //Get the DPI rate
            Graphics graphics = Graphics.FromHwnd(new WindowInteropHelper(this).Handle);
            dpixRatio = graphics.DpiX / SCALE_RATIO;
            // The geometry at the start of the resize is saved so each move is applied to it from
            // scratch and small errors do not build up.
            widthOld = Width;
            heightOld = Height;
            leftOld = Left;
            topOld = Top;

            LogTools.LOGGER_DEBUG("mouse down, change camera size start.dpi" + dpixRatio + " btn:" + ((System.Windows.Controls.Border)sender).Name);
            // Clearing supportMove turns on Bezels_MouseMove and turns off the body drag.
            supportMove = false;
        }

        private void Bezels_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            supportMove = true;
            var border = (System.Windows.Controls.Border)e.OriginalSource;
            border.ReleaseMouseCapture();
            ResizeMode = ResizeMode.NoResize;
            LogTools.LOGGER_DEBUG("mouse up, change camera size end.");
        }

        private void Bezels_MouseMove(object sender, MouseEventArgs e)
        {
            if (supportMove)
            {
                return;
            }
            var endPoint = System.Windows.Forms.Control.MousePosition;
            
            // The total pointer offset since the button was pressed, converted to WPF units.
            var endX = (endPoint.X - startPoint.X) / dpixRatio;
            var endY = (endPoint.Y - startPoint.Y) / dpixRatio;

            System.Windows.Controls.Border moveBorder = (System.Windows.Controls.Border)sender;
            switch (moveBorder.Name)
            {
                // The top bezel keeps the right edge fixed. For example, with the old values
                // height 150, width 270 and ratio 1.8, dragging up 30 units gives endY = -30,
                // height 180, Top moved up 30, width 324 and Left moved left by 54.
                case "bezels1":
                {
                    // A move that would make the window shorter than 150 is ignored, so the window
                    // keeps its last valid size.
                    if (heightOld - endY < CAMERA_VIDEO_HEIGHT)
                        return;
                    Top = topOld + endY;
                    Height = heightOld - endY;
                    Width = Height * ratio;
                    Left = leftOld + (widthOld - Width);
                }
                break;
                // The bottom bezel keeps the top and right edges fixed.
                case "bezels2":
                {
                    if (heightOld + endY < CAMERA_VIDEO_HEIGHT)
                        return;
                    Height = heightOld + endY;
                    Width = Height * ratio;
                    Left = leftOld + (widthOld - Width);
                }
                break;
                // The top bezel keeps the left edge fixed.
                case "bezels3":
                {
                    if (heightOld - endY < CAMERA_VIDEO_HEIGHT)
                        return;
                    Height = heightOld - endY;
                    Width = Height * ratio;

                    Top = topOld + endY;
                }
                break;
                // The bottom bezel keeps the top and left edges fixed, so only Height and Width
                // change.
                case "bezels4":
                {
                    if (heightOld + endY < CAMERA_VIDEO_HEIGHT)
                        return;
                    Height = heightOld + endY;
                    Width = Height * ratio;
                }
                break;
                default:
                    break;
            } 
        }
    }
}
