/*
 * Runs a full-screen, topmost overlay that shows a snapshot of the screen and lets the user pick
 * part of it to save as an image. The mode comes from App.capture_type: FULLSCREEN saves at once
 * on load, REGION drags a rectangle, WINDOW highlights the window under the pointer, ARBITARY
 * draws a freehand mouse loop, and TOUCH sorts a finger stroke into a tap, a closed loop, a
 * near-loop or a rectangle. Pointer positions are in window units; they are multiplied by
 * zoom_scale for image pixels and by the DPI scales for Win32 window lookups. A successful shot is
 * written through the App.image_path pattern, usually copied to the clipboard and shown as a
 * thumbnail, and then MainWindowExit shuts the application down; a failed shot calls ResetState so
 * the user can try again. WindowResize, which runs from Window_Loaded, creates the stroke
 * collections that the mouse and touch handlers use.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;
using ScreenSnipper.Common;
using ScreenSnipper.Motion;
using ScreenSnipper.View;
using System.Drawing;

using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Color = System.Windows.Media.Color;

namespace ScreenSnipper
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Ratio of the screen DPI to 96, read in the constructor; at 144 DPI it is 1.5. Dividing
        /// physical pixels by it gives window units, and multiplying window units by it gives
        /// pixels for Win32 calls.
        /// </summary>
        private float dpi_x_scale = 1.0f;
        private float dpi_y_scale = 1.0f;
        /// <summary>
        /// Ratio of the pixel width reported by BitmapCreator.GetResolution to the window width in
        /// window units; every capture rectangle and polygon is multiplied by it before it reaches
        /// the bitmap helpers.
        /// </summary>
        private float zoom_scale = 1.0f;
        /// <summary>
        /// Corner radius of the rounded outline that SetMask builds when Util.CheckDiracMachine
        /// returns true.
        /// </summary>
        private const double diracRadius = 20.1;

        /// <summary>
        /// Id of the one touch device whose stroke is tracked in TOUCH mode; -1 means that no
        /// finger is being tracked yet.
        /// </summary>
        private int touchId = -1;
        /// <summary>
        /// Gates stroke recording: the mouse move handler in ARBITARY mode and the touch move
        /// handler in TOUCH mode add points only while this is true.
        /// </summary>
        private bool isDrawing = true;
        private int screen_width;
        private int screen_height;
        /// <summary>
        /// Number of fingers currently down; the touch handlers use it to tell when the last finger
        /// has lifted.
        /// </summary>
        private int totalFingers = 0;
        /// <summary>
        /// Points of the current stroke in window units, without consecutive duplicates in most
        /// paths; the shape tests and bounding rectangles are computed from this list, not from
        /// line.Points.
        /// </summary>
        private PointCollection fingerTrack;
        /// <summary>
        /// Lock taken around every increment and decrement of totalFingers in the touch handlers.
        /// </summary>
        public static object lockObj = new object();

        /// <summary>
        /// Visible polyline of the stroke; its point count is compared with _Step to decide when to
        /// test the stroke for a closed loop early.
        /// </summary>
        private Polyline line = null;
        /// <summary>
        /// Angle from the first stroke point to each new touch point, in radians from Math.Atan,
        /// with 1.57 for vertical segments; it is passed to PointCalculator.IsRectangle.
        /// </summary>
        private List<double> angle = null;
        /// <summary>
        /// Direction of each new touch segment, folded into the range 0 to about 3.14; it is passed
        /// to PointCalculator.IsRectangle together with angle.
        /// </summary>
        private List<double> relativeAngles = null;
        private static object obj = new object();

        /// <summary>
        /// Visual that follows the pointer or finger while drawing; it is created only in TOUCH and
        /// ARBITARY modes, so it stays null in the other modes.
        /// </summary>
        private Colorful flash = null;
        /// <summary>
        /// Toggled on each mouse move in ARBITARY mode and each touch point in TOUCH mode, so the
        /// follower moves on every other event; the release handlers set it back to true.
        /// </summary>
        private bool addFlash = true;
        /// <summary>
        /// Set once a shot has been saved; MainWindowExit skips bringing the earlier foreground
        /// window back when it is true.
        /// </summary>
        private bool shotOk = false;
        /// <summary>
        /// True while a finger is down in ARBITARY mode; during that time the mouse move handler
        /// stops toggling addFlash, so the follower moves on every event.
        /// </summary>
        private bool fingerWhenArbitary = false;
        /// <summary>
        /// Point count of the drawn line above which each new stroke point triggers a closed-loop
        /// test; it starts at 2000 and grows by 500 each time the test fails.
        /// </summary>
        private int _Step = 2000;
        /// <summary>
        /// True from a left button press to its release in REGION mode; the release handler
        /// captures the selection only when it is set.
        /// </summary>
        private bool snipper_tag = false;
        /// <summary>
        /// The touch release handler waits in 10 ms steps while this is true before it classifies
        /// the stroke.
        /// </summary>
        private bool picIsUsing = false;
        private Point snipper_start = new Point(); // Save the snipper's start point
        /// <summary>
        /// Set by WindowResize; ShowWindowSnipper reads the window handle from it.
        /// </summary>
        public static MainWindow Global_MainWindow = null;

        public MainWindow()
        {
            // Only hooks events and measures the screen here; the window is sized and filled later
            // by WindowResize from Window_Loaded.
            LogerHelper.Instance.Debug("MainWindow create");
            InitializeComponent();
            LogerHelper.Instance.Debug("MainWindow InitializeComponent ok");
            //总是捕获
            ctlSnipper.CaptureEvent += ctlSnipper_CaptureEvent;   //当截图控件触发Capture事件时，执行Capture
            // The handler for display changes re-reads the resolution and rebuilds the window, the
            // mask and the background snapshot.
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            // A Graphics object for the desktop handle (IntPtr.Zero) reports the DPI of the
            // screen; 96 is the base DPI, so 120 DPI gives a scale of 1.25.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpi_x_scale = graphics.DpiX / 96;
                dpi_y_scale = graphics.DpiY / 96;
            }
            // Fills screen_width and screen_height through ref parameters.
            BitmapCreator.GetResolution(ref screen_width, ref screen_height);
            LogerHelper.Instance.Debug("GetResolution ok");
            // Example: GetResolution gives 2880, the primary bounds width is 2880 and dpi_x_scale
            // is 1.5, so the window is 2880 / 1.5 = 1920 units wide and zoom_scale is 2880 / 1920
            // = 1.5.
            zoom_scale = screen_width / (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpi_x_scale);

            // The overlay stays above other windows and has no taskbar button.
            ShowInTaskbar = false;
            Topmost = true;
            LogerHelper.Instance.Debug("MainWindow exit");
        }
        /// <summary>
        /// Runs again whenever the display settings change: the size is set from the new
        /// resolution, then WindowResize replaces it with the primary screen bounds divided by the
        /// DPI scale.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            
            BitmapCreator.GetResolution(ref screen_width, ref screen_height);
            this.Width = screen_width;
            this.Height = screen_height;
            // The window is hidden before the background is refreshed, and the thread sleeps 500
            // ms in between, so the new snapshot passed to GetFullScreenImage(true) is taken while
            // the overlay is off screen.
            this.Hide();
            this.WindowResize();
            this.InitMask();
            Thread.Sleep(500);
            rectBKImage.Fill = new ImageBrush(BitmapCreator.GetFullScreenImage(true));
            this.Show();
        }
        /// <summary>
        /// Places the window at the top-left corner, sizes it to the primary screen in window units
        /// and sets up the per-mode drawing objects. Calling it again, as the display-change
        /// handler does, creates fresh collections and adds another line and follower to gridBK.
        /// </summary>
        private void WindowResize()
		{
			LogerHelper.Instance.Debug("WindowResize");
			this.Top = 0;
			this.Left = 0;

			// Example: a primary screen 2880 pixels wide at dpi_x_scale 1.5 gives a window 1920
			// units wide.
			this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpi_x_scale;
			this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / dpi_y_scale;

			// The close button, and right-to-left layout when App.reverseDirection is set, apply
			// to every mode except FULLSCREEN, which never waits for input.
			if (CAPTURE_TYPE.FULLSCREEN != App.capture_type)
			{
				if (App.reverseDirection == true)
				{
					SetRTL();
				}
				SetCloseShow();
			}

            // TOUCH and ARBITARY modes need a stroke list, a cyan polyline 3 units thick and a
            // follower; the two modes use different follower classes, and ARBITARY starts with
            // isDrawing false until the mouse is pressed.
            if (CAPTURE_TYPE.TOUCH == App.capture_type)
            {
                rectBKImage.Fill = new ImageBrush(BitmapCreator.GetFullScreenImage(false));

                // The input handlers use these collections without null checks, so they must exist
                // before any touch or mouse stroke arrives.
                fingerTrack = new PointCollection();
                line = new Polyline();
                line.Stroke = new SolidColorBrush(Color.FromArgb(255, 54, 201, 217));
                line.StrokeThickness = 3;
                line.Points = new PointCollection();

                angle = new List<double>();
                relativeAngles = new List<double>();

                gridBK.Children.Add(line);
                flash = new ColorfulFollowFinger();
                gridBK.Children.Add(flash);
            }
            else if (CAPTURE_TYPE.ARBITARY == App.capture_type)     //Arbitrary Snip
            {
                relativeAngles = new List<double>();
                angle = new List<double>();

                isDrawing = false;

                fingerTrack = new PointCollection();
                line = new Polyline();
                line.Stroke = new SolidColorBrush(Color.FromArgb(255, 54, 201, 217));
                line.StrokeThickness = 3;
                line.Points = new PointCollection();

                gridBK.Children.Add(line);

                flash = new ColorFollowMouse();
                gridBK.Children.Add(flash);

                rectBKImage.Fill = new ImageBrush(BitmapCreator.GetFullScreenImage(false));
            }
            else
            {
                // REGION, WINDOW and FULLSCREEN only need the background snapshot.
                rectBKImage.Fill = new ImageBrush(BitmapCreator.GetFullScreenImage(false));
            }
            // ShowWindowSnipper uses this static reference to get the window handle.
            Global_MainWindow = this;  //用于控制遮罩层的截图状态
        }

        /// <summary>
        /// Clears the current stroke, angles, follower and selection so the user can draw again;
        /// the collections are assumed non-null, which holds only after WindowResize has run in
        /// TOUCH or ARBITARY mode.
        /// </summary>
        private void ResetState()
        {
            if (flash != null)
            {
                flash.Children.Clear();
            }

            this.ctlSnipper.Visibility = System.Windows.Visibility.Hidden;  //松手后截图控件（虚线）隐藏

            fingerTrack.Clear();
            line.Points.Clear();

            angle.Clear();
            relativeAngles.Clear();
            // A zero-sized selection makes the mask cover the whole window.
            SetMask(0,0,0,0);

            rectMask.StrokeThickness = 1;
        }

        /// <summary>
        /// Sizes the mask to the window and shows it with no selection.
        /// </summary>
        private void InitMask()
        {
            rectMask.Width = this.Width;
            rectMask.Height = this.Height;
            SetMask(0, 0, 0, 0);
        }

        /// <summary>
        /// Builds the dimming path: a selection rectangle followed by a rectangle over the whole
        /// window. Path markup fills with the even-odd rule unless told otherwise, so the selection
        /// becomes an undimmed hole.
        /// </summary>
        private void SetMask(double x_1, double y_1, double x_2, double y_2)
        {
            // Example: SetMask(10.4, 20.6, 200, 150) on a 1920 by 1080 window gives the path
            // M10,21 L10,150 200,150 200,21 z M0,0 L1920,0 1920,1080 0,1080 z. Math.Round rounds
            // halves to even, so 2.5 becomes 2.
            int left = (int)Math.Round(x_1);
            int top = (int)Math.Round(y_1);
            int right = (int)Math.Round(x_2);
            int bottom = (int)Math.Round(y_2);

            // The left and top edges are clamped only at zero, and the right and bottom edges only
            // at the window size.
            if (left < 0) left = 0;
            if (top < 0) top = 0;
            if (right > Math.Round(this.Width)) right = (int)Math.Round(this.Width);
            if (bottom > Math.Round(this.Height)) bottom = (int)Math.Round(this.Height);

            int bigRight = (int)Math.Round(this.Width);
            int bigBottom = (int)Math.Round(this.Height);
            string mask = string.Format("M{0},{1} L{2},{3} {4},{5} {6},{7} z M{8},{9} L{10},{11} {12},{13} {14},{15} z",
                left, top, left, bottom, right, bottom, right, top,0, 0, bigRight, 0, bigRight, bigBottom, 0, bigBottom);

            // In this branch the path is a single outline of the whole window with corners that
            // are arcs of radius diracRadius, and the selection rectangle is not part of it.
            if (Util.CheckDiracMachine())
            {
                mask = string.Format("M{0},{1} A{2},{3} 90 0 1 {4},{5} L{6},{7} A{8},{9} 0 0 1 {10},{11} L{12},{13} A{14},{15} 0 0 1 {16},{17} L{18},{19} A{20},{21} 0 0 1 {22},{23}z",
                0, diracRadius, diracRadius, diracRadius, diracRadius, 0, bigRight - diracRadius, 0,
                diracRadius, diracRadius, bigRight, diracRadius, bigRight, bigBottom - diracRadius,
                diracRadius, diracRadius, bigRight - diracRadius, bigBottom, diracRadius, bigBottom,
                diracRadius, diracRadius, 0, bigBottom - diracRadius);
             }

            rectMask.Data = Geometry.Parse(mask);
        }

        /// <summary>
        /// Converts a selection in window units to image pixels, trims it to the window, and saves
        /// it through BitmapCreator; if App.image_path is empty nothing is saved and the
        /// application exits.
        /// </summary>
        private void Capture(double ctl_x, double ctl_y, double ctl_width, double ctl_height)
        {
            if (App.image_path != "")
            {
                // Example: with zoom_scale 1.5, a selection at (100, 50) that is 400 by 300 units
                // becomes pixels (150, 75) that are 600 by 450.
                int picture_x = (int)Math.Round(ctl_x * zoom_scale);
                int picture_y = (int)Math.Round(ctl_y * zoom_scale);
                int picture_width = (int)Math.Round(ctl_width * zoom_scale);
                int picture_height = (int)Math.Round(ctl_height * zoom_scale);
                // A selection under one pixel on either side returns without saving and without
                // exiting, so the window stays open.
                if (picture_width < 1 || picture_height < 1)
                    return;
                // A selection that starts left of or above the screen loses the part that is off
                // screen; for example, x = -10 with width 100 becomes x = 0 with width 90.
                if (picture_x < 0)
                {
                    picture_width = picture_width + picture_x;
                    picture_x = 0;
                }
                if (picture_y < 0)
                {
                    picture_height = picture_height + picture_y;
                    picture_y = 0;
                }
                // The right and bottom edges are trimmed to the window size in pixels.
                if ((picture_x + picture_width) > Math.Round(this.Width * zoom_scale))
                {
                    picture_width = (int)Math.Round((this.Width * zoom_scale)) - (int)picture_x;
                }
                if ((picture_y + picture_height) > Math.Round(this.Height * zoom_scale))
                {
                    picture_height = (int)Math.Round((this.Height * zoom_scale)) - (int)picture_y;
                }
                // The shot is skipped, and the window stays open, only when both sides are under
                // 30 pixels; a selection 10 by 200 pixels is still saved.
                if (picture_width < 2 * 15 && picture_height < 2 * 15)
                {
                    return;
                }
                this.Hide();
                // App.image_path is a format pattern whose {0} receives a timestamp accurate to
                // the millisecond, so each shot gets its own name.
                string tempFileName = string.Format(App.image_path, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                BitmapCreator.SaveBitmapImageIntoFile(tempFileName, picture_x, picture_y, picture_width, picture_height);
                
                LogerHelper.Instance.Debug("Capture:filename=" + tempFileName);
                Util.ShowSnipperImageThumbnail(tempFileName);

            }
            // Reached after a save and also when App.image_path is empty; either way the
            // application shuts down.
            MainWindowExit();
        }
        
       

        /// <summary>
        /// Ends the session: it restores focus, notifies the other process over IPC, removes
        /// temporary bitmaps and shuts down the WPF application.
        /// </summary>
        private void MainWindowExit()
        {
            LogerHelper.Instance.Debug("MainWindowExit");
            // Command 5 for ShowWindow is SW_SHOW, as the log line below records.
            int ret = Win32.ShowWindow(App.foreWnd, 5);  //Active window
            LogerHelper.Instance.Debug("ShowWindow SW_SHOW ret=" + ret.ToString());
            // Only when no shot was saved does focus go back to the window that was in front
            // before, and then to each window GetWndHwnd finds for the given string.
            if (!shotOk && App.foreWnd != IntPtr.Zero)  //Active window
            {
                Win32.SetForegroundWindow(App.foreWnd); //To avoid only one windows can be snipped by touchscreen
                Hide();
                GetWndHwnd GetHwnd = new GetWndHwnd("Image viewer");
                List<IntPtr> hwnds = GetHwnd.GetHwnd();
                foreach (IntPtr hwnd in hwnds)
                {
                    Win32.SetForegroundWindow(hwnd);
                }
            }
            // The IPC message is sent before the files are deleted and the window closes.
            IPCHelper.SendUICloseMsg();
            try
            {
                // A failure while deleting is logged and does not stop shutdown.
                DeleteTempFile();
            }
            catch (Exception ex)
            {
                LogerHelper.Instance.Error("delete file fail,error:" + ex.Message);
            }
            Close();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Deletes two fixed-name bitmaps in the application's data folder if they exist.
        /// </summary>
        private void DeleteTempFile()
        {
            string snipperShowPath = @"C:\ProgramData\Comms\PCManager";
            if (File.Exists(snipperShowPath + @"\capture_{0}.bmp"))//snipper stage pic
            {
                File.Delete(snipperShowPath + @"\capture_{0}.bmp");
            }
            if (File.Exists(snipperShowPath + @"\fingertemp.bmp"))//touch screen snipper picture which maybe black for no gps
            {
                File.Delete(snipperShowPath + @"\fingertemp.bmp");
            }
        }

       
        //Keyboard

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape exits unless a hint is showing; Enter saves the visible selection, but only
            // in REGION mode.
            LogerHelper.Instance.Debug("Window_KeyDown");
            Key key = e.Key;
            if (key == Key.Escape)
            {
                // While a hint is visible, Escape is ignored so the hint cannot be skipped by the
                // keyboard.
                if(IsHintExist())
                {
                    return;
                }
                LogerHelper.Instance.Debug("esc down");
                MainWindowExit();
            }
            else if(key == Key.Enter)   //当截图范围确认时，按回车截图
            {
                if (CAPTURE_TYPE.REGION == App.capture_type)
                {
                    if (ctlSnipper.Visibility == System.Windows.Visibility.Visible)
                    {
                        Capture(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Width, ctlSnipper.Height);
                    }
                }               
            }
        }

		/// <summary>
		/// Runs once the window is loaded: it sizes the window, captures at once in FULLSCREEN
		/// mode, otherwise shows the mask, and schedules the first-use hints.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			LogerHelper.Instance.Debug("Window_Loaded");
			//Make window fullscreen
			WindowResize();

            if (CAPTURE_TYPE.FULLSCREEN == App.capture_type)    //全屏截图
            {
                // Capture saves the whole window and then calls MainWindowExit, so in FULLSCREEN
                // mode the overlay closes without waiting for input.
                Capture(0, 0, this.Width, this.Height);
            }
            else if (App.capture_type == CAPTURE_TYPE.TOUCH && Util.IsFirstTriFinger())
            {
                // The TOUCH first-use case and the default case both show the full mask; only
                // WINDOW mode also changes the cursor to a hand.
                InitMask();
            }
            else
            {
                InitMask();                                     //默认开启蒙板层
                if (App.capture_type == CAPTURE_TYPE.WINDOW)
                {
                    ctlSnipper.Cursor = Cursors.Hand;
                }
            }
            // position the cursor at the top right corner,in case of highlight the any button int the background
            if (CAPTURE_TYPE.TOUCH == App.capture_type)
            {
                // Coordinates are screen pixels; for example, a 1920-unit window at zoom_scale 1.5
                // and dpi_y_scale 1.5 puts the cursor at (2880, 92).
                Win32.SetCursorPos((int)(this.Width * zoom_scale), (int)(55 * dpi_y_scale + 10));
            }

            // BeginInvoke queues the hint display to run after this handler returns. While a hint
            // is visible, IsHintExist makes the input handlers and the close button ignore input,
            // and the close button is also disabled.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (CAPTURE_TYPE.TOUCH == App.capture_type)//TOUCH
                {
                    // In TOUCH mode the touch hint appears only when Util.IsFirstTriFinger returns
                    // true.
                    if (Util.IsFirstTriFinger())
                    {
                        Thread.Sleep(200);
                        touchHint.Visibility = System.Windows.Visibility.Visible;
                        this.closeWindow.IsEnabled = false;
                        if (App.reverseDirection == true)
                        {
                            touchHint.FlowDirection = FlowDirection.RightToLeft;
                        }
                    }
                }
                else
                {
                    // In other modes, touch-capable systems that are not Windows 11 may get the
                    // three-finger tip, and all other systems may get the tip for non-touch use,
                    // each only when its first-use check returns true.
                    if (Util.SupportTouchDevice() && !Util.IsWindows11System())
                    {
                        if (Util.IsFirstTriFinger() && Util.IsFirstMouseSnipperTouch())
                        {
                            Thread.Sleep(200);
                            trifingerTip.Visibility = System.Windows.Visibility.Visible;
                            this.closeWindow.IsEnabled = false;
                            if (App.reverseDirection == true)
                            {
                                trifingerTip.FlowDirection = FlowDirection.RightToLeft;
                                // The inner move animation keeps left-to-right direction even when
                                // the tip is mirrored.
                                trifingerTip.triFingerMove.FlowDirection = FlowDirection.LeftToRight;
                            }
                        }
                    }
                    else
                    {
                        if (Util.IsFirstMouseSnipperUnTouch())
                        {
                            Thread.Sleep(200);
                            unTouchTip.Visibility = System.Windows.Visibility.Visible;
                            this.closeWindow.IsEnabled = false;
                            if (App.reverseDirection == true)
                            {
                                unTouchTip.FlowDirection = FlowDirection.RightToLeft;
                            }
                        }
                    }
                }
            }));
            // Both calls use this window's Win32 handle to bring it to the front, so the first
            // touch or click goes to the overlay.
            Win32.SetForegroundWindow(new WindowInteropHelper(this).Handle); //To avoid only one windows can be snipped by touchscreen
            Win32.SetWindowUp(new WindowInteropHelper(this).Handle);
            this.Focus();
		}

        /*
                Mouse推荐使用Window自带的三个事件MouseLeftButtonDowm MouseMove MouseLeftButtonUp 实现，
                因为它的捕获范围可以延伸到窗口外也会捕获鼠标事件
                实现思路：
           1、Mouse left button down  if rectangle,在背景图层的鼠标按下去的位置出现遮罩层，并且截图控件的宽高为0,点设置在按下的位置
                                if arbitary，这些点的集合会增加
           2、Mouse move 
                if rectangle,更新遮罩层和截图控件的宽高 
                if arbitary，这些点的集合会增加
           3、Mouse up
                判断截图控件的宽高大小，如果是窗口就产生截屏，截屏的区域应当同样缩放。
         */

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // While a hint is visible, IfFlash consumes the press and flashes the hint if the
            // press landed outside it.
            Point pt = e.GetPosition(this);
            if (IfFlash(pt))
            {
                return;
            }
            // WINDOW and TOUCH modes do nothing on a left press; WINDOW mode saves through the
            // selection control's CaptureEvent instead.
            if (CAPTURE_TYPE.REGION == App.capture_type)   //Rectangle Snip
            {
                // Mouse capture keeps move and release events coming to this window even when the
                // pointer leaves it.
                rectMask.StrokeThickness = 0;
                this.CaptureMouse();
                this.snipper_tag = true;
                snipper_start = e.GetPosition(this);   //The relative point where mouse mousedown event occurred
                InitCtlSnipper();

                 // The mask is reset to full cover at the start of each new drag.
                 SetMask(0, 0, 0, 0);
                 return;
             }

             else if (CAPTURE_TYPE.ARBITARY == App.capture_type)     //Arbitrary Snip
             {
                 rectMask.StrokeThickness = 0;
                 this.CaptureMouse();
                 rectBKImage.StrokeThickness = 0;
                 // In ARBITARY mode the press starts a stroke: isDrawing lets the move handler
                 // record points, and the first point goes into both the line and fingerTrack.
                 snipper_start = e.GetPosition(this);   //The relative point where mouse mousedown event occurred
                 InitCtlSnipper();

                 isDrawing = true;
                 line.Points.Add(pt);
                 if (fingerTrack.Count == 0)
                 {
                     fingerTrack.Add(e.GetPosition(this));
                 }
                 else
                 {
                     // A press at the same spot as the last recorded point is not added again, so
                     // the shape tests do not see zero-length segments.
                     if ((pt.X != fingerTrack.Last().X) || (pt.Y != fingerTrack.Last().Y))
                     {
                         fingerTrack.Add(e.GetPosition(this));
                     }
                 }
                 // The mask opens over the bounding rectangle of the stroke so far.
                 MyRect tempRect = PointCalculator.FindMinRect(fingerTrack);
                 SetMask(tempRect.left, tempRect.top, tempRect.right, tempRect.bottom);
                 return;
             }
         }


        /// <summary>
        /// On release, an ARBITARY stroke is closed into a polygon and saved, and a REGION drag is
        /// saved through Capture. Every failure path ends in ResetState so a new stroke can start.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsHintExist())
            {
                return;
            }
            LogerHelper.Instance.Debug("Window_MouseLeftButtonUp");
            if (CAPTURE_TYPE.ARBITARY == App.capture_type)     //Arbitrary Snip
            {
                // Releasing capture first means any early return below still gives mouse control
                // back.
                this.ReleaseMouseCapture();
                addFlash = true;//reset
                try
                {
                    // A release with no recorded points returns from the whole method.
                    if (fingerTrack.Count <= 0)
                        return;
                    isDrawing = false;
                    int testFirst = 0;
                    int testLast = fingerTrack.Count - 1;

                    // The target name is computed before any shape test, so the same timestamp is
                    // used whichever branch saves.
                    string tempFileName = string.Format(App.image_path, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                    System.Windows.Point ptA = e.GetPosition(this);
                    line.Points.Add(ptA);
                    // The release point closes the stroke before it is tested.
                    fingerTrack.Add(ptA);
                    // When the stroke crosses itself, IsCrossCircle reports through testFirst and
                    // testLast the range of points that form the loop, and only that range is
                    // turned into the polygon.
                    if (PointCalculator.IsCrossCircle(fingerTrack, ref testFirst, ref testLast))
                    {
                        // The arrays hold the loop points plus one closing point. Example:
                        // testFirst = 3 and testLast = 40 give 39 slots; slots 0 to 37 hold points
                        // 3 to 40 and slot 38 holds the closing point.
                        int[] x = new int[testLast - testFirst + 2];
                        int[] y = new int[testLast - testFirst + 2];
                        for (int i = testFirst; i <= testLast; i++)
                        {
                            // Points are scaled from window units to image pixels and truncated
                            // toward zero.
                            x[i - testFirst] = (int)(fingerTrack[i].X * zoom_scale);
                            y[i - testFirst] = (int)(fingerTrack[i].Y * zoom_scale);
                        }
                        // When there are points on both sides of the loop, the closing point is
                        // the one GetCrossPoint returns for the segment entering testFirst and the
                        // segment leaving testLast; otherwise the last loop point is repeated.
                        if (testFirst >= 1 && testLast < (fingerTrack.Count - 1))
                        {
                            bool flag = false;
                            System.Windows.Point newAddPoint = PointCalculator.GetCrossPoint(fingerTrack[testFirst - 1], fingerTrack[testFirst], fingerTrack[testLast], fingerTrack[testLast + 1], out flag);
                            x[testLast - testFirst + 1] = (int)((newAddPoint.X) * zoom_scale);
                            y[testLast - testFirst + 1] = (int)((newAddPoint.Y) * zoom_scale);
                        }
                        else
                        {
                            x[testLast - testFirst + 1] = x[testLast - testFirst];
                            y[testLast - testFirst + 1] = y[testLast - testFirst];
                        }


                        // work around for distorted screenshot saved on tablet PC
                        this.Hide();
                        // The polygon is passed with its full length, closing point included.
                        Util.CalcAndSavePicture(x, y, testLast - testFirst + 2, tempFileName);
                        // Success is judged by whether the file exists afterwards; if it does, it
                        // is copied to the clipboard, shown as a thumbnail and the application
                        // exits.
                        if (System.IO.File.Exists(tempFileName))
                        {
                            shotOk = true;
                            System.Windows.Forms.Clipboard.SetImage(new Bitmap(tempFileName));
                            Util.ShowSnipperImageThumbnail(tempFileName);
                            MainWindowExit();
                        }
                        else
                        {
                            ResetState();
                        }
                    }
                    else if (PointCalculator.IsNearCircle(fingerTrack))
                    {
                        testFirst = 0;
                        testLast = fingerTrack.Count - 1;
                        int newSecond = 1;
                        int newLast2 = testLast - 1;
                        int i = 0;
                        // newSecond becomes the first index in the first half that is more than 30
                        // units from the start point on either axis; if there is none it stays 1.
                        for (i = 0; i < (fingerTrack.Count / 2); i++)
                        {
                            if (Math.Abs(fingerTrack[i].X - fingerTrack[0].X) <= 30 && Math.Abs(fingerTrack[i].Y - fingerTrack[0].Y) <= 30)
                                continue;
                            else
                            {
                                newSecond = i;
                                break;
                            }
                        }
                        // newLast2 becomes the last index in the second half that is more than 15
                        // units from the end point on either axis; if there is none it stays at
                        // the second-last index.
                        for (i = (fingerTrack.Count - 1); i > (fingerTrack.Count / 2); i--)
                        {
                            if (Math.Abs(fingerTrack[i].X - fingerTrack.Last().X) <= 15 && Math.Abs(fingerTrack[i].Y - fingerTrack.Last().Y) <= 15)
                                continue;
                            else
                            {
                                newLast2 = i;
                                break;
                            }
                        }
                        bool flag = false;
                        // GetCrossPoint is given the start segment (newSecond to first) and the
                        // end segment (newLast2 to last); the point it returns is the middle point
                        // passed to BezierCurve together with the first and last points.
                        System.Windows.Point newAddPoint = PointCalculator.GetCrossPoint(fingerTrack[newSecond], fingerTrack[0], fingerTrack[newLast2], fingerTrack[testLast], out flag);
                        BezierCurve bezier = new BezierCurve(fingerTrack.First(), newAddPoint, fingerTrack.Last());
                        PointCollection curvePoints = bezier.GetBezierCurve();
                        // The arrays hold the whole stroke followed by the curve points. Example:
                        // 100 stroke points and 20 curve points give 120 slots; slots 0 to 99 hold
                        // the stroke, slots 100 to 118 hold curve points 0 to 18, and 119 points
                        // are passed on.
                        int[] x = new int[testLast - testFirst + curvePoints.Count + 1];
                        int[] y = new int[testLast - testFirst + curvePoints.Count + 1];
                        for (i = testFirst; i <= testLast; i++)
                        {
                            x[i - testFirst] = (int)(fingerTrack[i].X * zoom_scale);
                            y[i - testFirst] = (int)(fingerTrack[i].Y * zoom_scale);
                        }
                        i = 0;
                        for (int j = (testLast + 1); j < (testLast - testFirst + curvePoints.Count); i++, j++)
                        {
                            // A curve point outside the window repeats the previous polygon vertex
                            // instead of being used.
                            if (curvePoints[i].X < 0 || curvePoints[i].X > this.Width || curvePoints[i].Y < 0 || curvePoints[i].Y > this.Height)
                            {
                                x[j] = x[j - 1];
                                y[j] = y[j - 1];
                            }
                            else
                            {
                                x[j] = (int)(curvePoints[i].X * zoom_scale);
                                y[j] = (int)(curvePoints[i].Y * zoom_scale);
                            }
                        }


                        // work around for distorted screenshot saved on tablet PC
                        this.Hide();
                        // The count passed is one less than the array length, which covers exactly
                        // the slots filled above.
                        Util.CalcAndSavePicture(x, y, testLast - testFirst + curvePoints.Count, tempFileName);
                        if (System.IO.File.Exists(tempFileName))
                        {
                            try
                            {
                                System.Windows.Forms.Clipboard.SetImage(new Bitmap(tempFileName));
                                Util.ShowSnipperImageThumbnail(tempFileName);
                                shotOk = true;
                                MainWindowExit();
                            }
                            catch (Exception ex)
                            {
                                LogerHelper.Instance.Error("arbitary screen fail1,saveName=" + tempFileName + ",error:" + ex.Message);
                                ResetState();
                            }
                        }
                        else
                        {
                            ResetState();
                        }
                    }
                    else
                    {
                        // A stroke that neither crosses nor nearly closes is thrown away; the
                        // follower is moved to where the pointer was released.
                        flash.MoveWithFinger(e.GetPosition(this).X, e.GetPosition(this).Y);
                        ResetState();
                    }
                }
                catch (Exception ex)
                {
                    LogerHelper.Instance.Error("crash at somewhere" + ex.Message);
                    ResetState();
                }
            }
            else if (CAPTURE_TYPE.REGION == App.capture_type)
                this.ReleaseMouseCapture();
            // In REGION mode the selection is saved on release. When Capture returns without
            // exiting, the selection shrinks back to the drag start and the mask covers the window
            // again.
            if (snipper_tag)
            {
                Capture(this.ctlSnipper.Margin.Left, this.ctlSnipper.Margin.Top, this.ctlSnipper.Width, this.ctlSnipper.Height);
                shotOk = true;
                this.snipper_tag = false;
                SetMask(0, 0, 0, 0);
                InitCtlSnipper();
                this.rectMask.StrokeThickness = 1;
            }
        }
        
        /// <summary>
        /// The selection is updated while the pointer moves: a rectangle drag in REGION mode, the
        /// window under the pointer in WINDOW mode, and a growing freehand stroke in ARBITARY mode.
        /// </summary>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if(IsHintExist())
            {
                return;
            }
            if (CAPTURE_TYPE.REGION == App.capture_type)   //Rectangle Snip
            {
                if (snipper_tag)
                {
                    Point cur_pos = e.GetPosition(this);
                    // The rectangle between the drag start and the pointer is normalised; for
                    // example, a start at (300, 200) and a pointer at (100, 250) give a margin of
                    // (100, 200) and a size of 200 by 50.
                    SetCtlSnipper(Math.Min(cur_pos.X, snipper_start.X), Math.Min(cur_pos.Y, snipper_start.Y), Math.Abs(cur_pos.X - snipper_start.X), Math.Abs(cur_pos.Y - snipper_start.Y));
                    SetMask(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Margin.Left + ctlSnipper.Width, ctlSnipper.Margin.Top + ctlSnipper.Height);
                    return;
                }
            }
            else if (CAPTURE_TYPE.WINDOW == App.capture_type)
            {
                rectMask.StrokeThickness = 0;
                Point cur_pos = e.GetPosition(this);
                ctlSnipper.Visibility = System.Windows.Visibility.Visible;

                IntPtr hnd = new WindowInteropHelper(this).Handle;
                //get the handle of window from point
                IntPtr hwnd = Win32.GetWindowFromPoint((int)Math.Round(cur_pos.X * dpi_x_scale), (int)Math.Round(cur_pos.Y * dpi_y_scale), hnd, true, false);
                // DrawWindowEdge fits the selection control to the window found, or to the whole
                // overlay when none is found.
                DrawWindowEdge(hwnd);
                SetMask(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Margin.Left + ctlSnipper.Width, ctlSnipper.Margin.Top + ctlSnipper.Height);
                return;
            }
            else if ((CAPTURE_TYPE.ARBITARY == App.capture_type) && isDrawing)   //Arbitrary Snip
            {
                System.Windows.Point tempPoint = e.GetPosition(this);
                // Points are added here without checking for duplicates, unlike in the press
                // handler.
                fingerTrack.Add(tempPoint);
                // Once the line passes _Step points, a stroke that already forms a loop is
                // cleared; otherwise the threshold rises by 500, so the next test comes 500 points
                // later.
                if (line.Points.Count() > _Step)
                {
                    int testFirst = 0;
                    int testLast = 0;
                    if (PointCalculator.IsCrossCircle(fingerTrack, ref testFirst, ref testLast))
                    {
                        ResetState();
                    }
                    else
                    {
                        _Step += 500;
                    }
                }
                line.Points.Add(tempPoint);
                if (addFlash)
                    flash.MoveWithFinger(tempPoint.X, tempPoint.Y);
                // addFlash toggles, so the follower moves on every other mouse move, but only
                // while no finger is down in ARBITARY mode.
                if (!fingerWhenArbitary)
                    addFlash = !addFlash;
                MyRect tempRect = PointCalculator.FindMinRect(fingerTrack);
                SetCtlSnipper(tempRect.left, tempRect.top, tempRect.right - tempRect.left, tempRect.bottom - tempRect.top);
                SetMask(tempRect.left, tempRect.top, tempRect.right, tempRect.bottom);
            }
        }

        /// <summary>
        /// Raised by the selection control; only WINDOW mode answers it, by saving the highlighted
        /// window rectangle.
        /// </summary>
        private void ctlSnipper_CaptureEvent(object sender)
        {
            if (CAPTURE_TYPE.WINDOW == App.capture_type)
            {
                Capture(this.ctlSnipper.Margin.Left, this.ctlSnipper.Margin.Top, this.ctlSnipper.Width, this.ctlSnipper.Height);
            }
        }

        /// <summary>
        /// Counts fingers and starts a stroke in TOUCH mode; in the other modes it only hides the
        /// mask border.
        /// </summary>
        private void Window_TouchDown(object sender, TouchEventArgs e)
        {
            if(IsHintExist())
            {
                // While a hint is showing, the event is left unhandled and no stroke starts.
                e.Handled = false;
                return;
            }
            if (CAPTURE_TYPE.TOUCH == App.capture_type)   //Touch Snip
            {
                // totalFingers changes under lockObj here and in the release handler.
                lock (lockObj)
                {
                    totalFingers++;
                }
                this.Cursor = System.Windows.Input.Cursors.None;
                rectMask.StrokeThickness = 0;
                // Capturing the touch device keeps its moves coming to this window when the finger
                // drags outside it.
                this.CaptureTouch(e.TouchDevice);
                snipper_start = e.GetTouchPoint(this).Position;
                InitCtlSnipper();
                // Only the first finger down while touchId is -1 is tracked; fingers added later
                // are counted but do not add points.
                if (touchId < 0)
                {
                    touchId = e.TouchDevice.Id;
                    fingerTrack.Add(e.GetTouchPoint(this).Position);
                }
            }
            else if (CAPTURE_TYPE.ARBITARY == App.capture_type)     //Arbitrary Snip
            {
                rectMask.StrokeThickness = 0;
                // Marks that a finger is in use, so mouse moves promoted from the touch stop
                // toggling addFlash.
                fingerWhenArbitary = true;
            }
            else                                        //Windows Snip
            {
                rectMask.StrokeThickness = 0;
            }
        }

        /// <summary>
        /// Extends the tracked finger's stroke in TOUCH mode, one point for each intermediate touch
        /// point, and records the angle data that the rectangle test uses.
        /// </summary>
        private void Window_TouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            if (IsHintExist())
            {
                return ;
            }
            if (CAPTURE_TYPE.TOUCH == App.capture_type && isDrawing)   //Touch Snip
            {
                // Moves from any finger other than the tracked one are ignored.
                if (e.TouchDevice.Id!=touchId)
                    return ;
                TouchPointCollection collection = e.GetIntermediateTouchPoints(this);
                foreach(TouchPoint item in collection)
                {
                    System.Windows.Point tempPoint = item.Position;

                    line.Points.Add(tempPoint);

                    // Without a follower the whole method returns at the first point, before any
                    // point reaches fingerTrack.
                    if (flash == null)
                    {
                        return;
                    }
                    // Touch events arrive on the UI thread, so Invoke runs the follower update at
                    // once; the follower moves on every other point.
                    this.Dispatcher.Invoke((Action)(() =>
                   {
                       if (addFlash)
                        flash.MoveWithFinger(tempPoint.X, tempPoint.Y);
                    addFlash = !addFlash;

                   }));
                                    
                    if (line.Points.Count() > _Step)
                    {
                        int testFirst = 0;
                        int testLast = 0;
                        if (PointCalculator.IsCrossCircle(fingerTrack, ref testFirst, ref testLast))
                        {
                            ResetState();
                        }
                        else
                        {
                            _Step += 500;
                        }
                    }
                    // fingerTrack may be empty here after ResetState cleared it in the step above;
                    // the finger's current position then restarts the stroke.
                    if (fingerTrack.Count == 0)
                    {
                        fingerTrack.Add(e.GetTouchPoint(this).Position);
                    }
                    else
                    {

                        // A point identical to the last one adds nothing to fingerTrack or the
                        // angle lists.
                        if ((tempPoint.X != fingerTrack.Last().X) || (tempPoint.Y != fingerTrack.Last().Y))
                        {
                            fingerTrack.Add(tempPoint);
                            if (tempPoint.X != fingerTrack.First().X)
                            {
                                // Math.Atan gives the angle of the line from the first point,
                                // between about -1.57 and 1.57; a vertical line would divide by
                                // zero, so 1.57 is stored instead.
                                double curAngle = Math.Atan((tempPoint.Y - fingerTrack.First().Y) / (tempPoint.X - fingerTrack.First().X));
                                angle.Add(curAngle);
                            }
                            else
                            {
                                angle.Add(1.57);
                            }
                            //Used to judge rectangle
                            if (tempPoint.X != fingerTrack[fingerTrack.Count - 2].X)
                            {

                                // The direction of the newest segment is folded into 0 to 3.14.
                                // Example: a step from (0, 0) to (10, -10) gives atan(-1) =
                                // -0.785, which becomes 2.355.
                                double curAngle = Math.Atan((tempPoint.Y - fingerTrack[fingerTrack.Count - 2].Y) / (tempPoint.X - fingerTrack[fingerTrack.Count - 2].X));
                                if (curAngle < 0)
                                {
                                    curAngle = curAngle + 3.14;
                                }
                                else if (curAngle == 0 && relativeAngles.Count > 0 && relativeAngles[relativeAngles.Count - 1] > 1.57)
                                {
                                    curAngle = curAngle + 3.14;
                                }
                                relativeAngles.Add(curAngle);
                            }
                            else
                            {
                                // For a vertical segment no value goes into relativeAngles;
                                // another 1.57 is added to angle instead.
                                angle.Add(1.57);
                            }
                        }
                    }
                    // The selection control and the mask follow the bounding rectangle of the
                    // stroke.
                    MyRect tempRect = PointCalculator.FindMinRect(fingerTrack);
                    SetCtlSnipper(tempRect.left, tempRect.top, tempRect.right - tempRect.left, tempRect.bottom - tempRect.top);
                    SetMask(tempRect.left, tempRect.top, tempRect.right, tempRect.bottom);
                }
            }
        }

        /// <summary>
        /// Finishes a TOUCH stroke when the tracked finger lifts: a tap, a closed loop, a near-loop
        /// or a rectangle is saved, and anything else is cleared. Other modes only update the
        /// finger count.
        /// </summary>
        private void Window_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            if(IsHintExist())
            {
                return;
            }
            lock (lockObj)
            {
                totalFingers--;
            }

            // In ARBITARY mode touch only affects the follower; the stroke itself is handled
            // through the mouse events.
            if (CAPTURE_TYPE.ARBITARY == App.capture_type)     //Arbitrary Snip
            {
                if (totalFingers == 0)
                {
                    addFlash = true;//reset
                    fingerWhenArbitary = false;
                }
                return;
            }
            else if (CAPTURE_TYPE.TOUCH != App.capture_type)
            {
                return;
            }

            if (totalFingers == 0)
            {
                this.Cursor =System.Windows.Input.Cursors.Arrow;
            }
            // Touch capture is released for every finger, tracked or not.
            this.ReleaseTouchCapture(e.TouchDevice);

            int testFirst = 0;
            int testLast = fingerTrack.Count - 1;
            string tempFileName = string.Format(App.image_path, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            // Only the tracked finger's release, while drawing is enabled, classifies the stroke;
            // other fingers skip straight to the final reset check.
            if (isDrawing && (e.TouchDevice.Id == touchId))
            {
                System.Windows.Point ptA = e.GetTouchPoint(this).Position;
                line.Points.Add(ptA);
                fingerTrack.Add(ptA);
                MyRect TempRect = PointCalculator.FindMinRect(fingerTrack);
                double width = TempRect.right - TempRect.left;
                double height = TempRect.bottom - TempRect.top;
                while (picIsUsing)
                {
                    Thread.Sleep(10);
                }
                //when user do touch click event in the end of the snipper,in order to adapt the start snipper event. 
                if (fingerTrack.Count < 150 && width < 20 && height < 20)
                {
                    // A tap inside a 55-unit square scaled by the DPI, at the top left in
                    // right-to-left layout and at the top right otherwise, exits. Example: a width
                    // of 2880 pixels and a scale of 1.5 give a square from x = 2797.5 that is 82.5
                    // pixels wide.
                    int x_res = 0;
                    int y_res = 0;
                    BitmapCreator.GetResolution(ref x_res, ref y_res);
                    System.Windows.Rect Rect;
                    if (App.reverseDirection == true)
                    {
                        Rect = new System.Windows.Rect(0, 0, 55 * dpi_x_scale, 55 * dpi_y_scale);
                    }
                    else
                    {
                        Rect = new System.Windows.Rect( x_res-55 * dpi_x_scale, 0, 55 * dpi_x_scale, 55 * dpi_y_scale);
                    }
                    // The tap position is scaled to pixels so it can be compared with the corner
                    // square.
                    System.Windows.Point ptPicture = new Point(ptA.X * zoom_scale, ptA.Y * zoom_scale);
                    if (!Rect.Contains(ptPicture))
                    {
                        try
                        {
                            // A tap anywhere else saves the whole window through Capture, which
                            // then exits.
                            Capture(0, 0, this.Width, this.Height); //To save a temp bitmap file,but not to show snipper ui
                        }
                        catch (Exception e1)
                        {
                            LogerHelper.Instance.Error("Capture failed, error:" + e1.Message);
                            ResetState();
                        }
                    }
                    else
                    {
                        MainWindowExit();
                    }
                }
                else if (PointCalculator.IsCrossCircle(fingerTrack, ref testFirst, ref testLast))
                {
                    int[] x = new int[testLast - testFirst + 2];
                    int[] y = new int[testLast - testFirst + 2];
                    for (int i = testFirst; i <= testLast; i++)
                    {
                        x[i - testFirst] = (int)(fingerTrack[i].X * zoom_scale);
                        y[i - testFirst] = (int)(fingerTrack[i].Y * zoom_scale);
                    }
                    if (testFirst >= 1 && testLast < (fingerTrack.Count - 1))
                    {
                        bool flag = false;
                        System.Windows.Point newAddPoint = PointCalculator.GetCrossPoint(fingerTrack[testFirst - 1], fingerTrack[testFirst], fingerTrack[testLast], fingerTrack[testLast + 1], out flag);
                        x[testLast - testFirst + 1] = (int)((newAddPoint.X) * zoom_scale);
                        y[testLast - testFirst + 1] = (int)((newAddPoint.Y) * zoom_scale);
                    }
                    else
                    {
                        x[testLast - testFirst + 1] = x[testLast - testFirst];
                        y[testLast - testFirst + 1] = y[testLast - testFirst];
                    }
                    Util.CalcAndSavePicture(x, y, testLast - testFirst + 2, tempFileName);
                    // When no file was written, the stroke is cleared and, if no finger is down,
                    // drawing is re-enabled here because the return skips the final reset block.
                    if (!System.IO.File.Exists(tempFileName))
                    {
                        ResetState();
                        if (totalFingers == 0)
                        {
                            isDrawing = true;
                        }
                        LogerHelper.Instance.Error("cut circle bu with no pic");
                        return;
                    }
                    else
                    {
                        try
                        {
                            System.Windows.Forms.Clipboard.SetImage(new Bitmap(tempFileName));
                            Util.ShowSnipperImageThumbnail(tempFileName);
                            shotOk = true;
                            MainWindowExit();
                        }
                        catch (Exception e2)
                        {
                            LogerHelper.Instance.Error("circle screen fail" + e2.ToString());
                            ResetState();
                        }
                    }
                }
                else if (PointCalculator.IsNearCircle(fingerTrack))
                {
                    testFirst = 0;
                    testLast = fingerTrack.Count - 1;
                    int newSecond = 1;
                    int newLast2 = testLast - 1;
                    int i = 0;
                    for (i = 0; i < (fingerTrack.Count / 2); i++)
                    {
                        if (Math.Abs(fingerTrack[i].X - fingerTrack[0].X) <= 30 && Math.Abs(fingerTrack[i].Y - fingerTrack[0].Y) <= 30)
                            continue;
                        else
                        {
                            newSecond = i;
                            break;
                        }
                    }
                    for (i = (fingerTrack.Count - 1); i > (fingerTrack.Count / 2); i--)
                    {
                        if (Math.Abs(fingerTrack[i].X - fingerTrack.Last().X) <= 15 && Math.Abs(fingerTrack[i].Y - fingerTrack.Last().Y) <= 15)
                            continue;
                        else
                        {
                            newLast2 = i;
                            break;
                        }
                    }
                    bool flag = false;
                    System.Windows.Point newAddPoint = PointCalculator.GetCrossPoint(fingerTrack[newSecond], fingerTrack[0], fingerTrack[newLast2], fingerTrack[testLast], out flag);
                    BezierCurve bezier = new BezierCurve(fingerTrack.First(), newAddPoint, fingerTrack.Last());
                    PointCollection curvePoints = bezier.GetBezierCurve();
                    int[] x = new int[testLast - testFirst + curvePoints.Count + 1];
                    int[] y = new int[testLast - testFirst + curvePoints.Count + 1];
                    for (i = testFirst; i <= testLast; i++)
                    {
                        x[i - testFirst] = (int)(fingerTrack[i].X * zoom_scale);
                        y[i - testFirst] = (int)(fingerTrack[i].Y * zoom_scale);
                    }
                    i = 0;
                    for (int j = (testLast + 1); j < (testLast - testFirst + curvePoints.Count); i++, j++)
                    {
                        if (curvePoints[i].X < 0 || curvePoints[i].X > this.Width || curvePoints[i].Y < 0 || curvePoints[i].Y > this.Height)
                        {
                            x[j] = x[j - 1];
                            y[j] = y[j - 1];
                        }
                        else
                        {
                            x[j] = (int)(curvePoints[i].X * zoom_scale);
                            y[j] = (int)(curvePoints[i].Y * zoom_scale);
                        }

                    }

                    if (Util.CalcAndSavePicture(x, y, testLast - testFirst + curvePoints.Count, tempFileName) == true)//该条件语句可以规避用户在握笔划出规整圆形时被误判成不规则几何形，导致截图保存无图片的场景。
                    {
                        if (System.IO.File.Exists(tempFileName))
                        {
                            try
                            {
                                System.Windows.Forms.Clipboard.SetImage(new Bitmap(tempFileName));
                                Util.ShowSnipperImageThumbnail(tempFileName);
                                shotOk = true;
                                MainWindowExit();
                            }
                            catch (Exception e2)
                            {
                                LogerHelper.Instance.Error("circle screen fail" + e2.ToString());
                                ResetState();
                            }
                        }
                    }
                }
                else if (PointCalculator.IsRectangle(angle, relativeAngles, fingerTrack))
                {
                    LogerHelper.Instance.Debug("IsRectangle");
                    IntPtr hnd = new WindowInteropHelper(this).Handle;
                    float x_scale = dpi_x_scale;
                    float y_scale = dpi_y_scale;
                    IntPtr hwnd = IntPtr.Zero;
                    try
                    {
                        // The first and last points are converted to pixels with the DPI scales;
                        // the overlay's own handle is passed along with them.
                        hwnd = Win32.GetNearWindowFromLine((int)(fingerTrack.First().X * x_scale), (int)(fingerTrack.First().Y * y_scale),
                        (int)(fingerTrack.Last().X * x_scale), (int)(fingerTrack.Last().Y * y_scale), hnd);
                    }
                    catch(Exception ex)
                    {
                        LogerHelper.Instance.Error("GetNearWindowFromLine failed, error:" + ex.Message);
                        MainWindowExit();
                    }                  
                    bool ret = false;
                    // When a window is found, its outline becomes the selection and Capture saves
                    // it and exits; ret stays false, so the clipboard block below does not run for
                    // this case.
                    if (hwnd != IntPtr.Zero)
                    {
                        DrawWindowEdge(hwnd);
                        Capture(this.ctlSnipper.Margin.Left, this.ctlSnipper.Margin.Top, this.ctlSnipper.Width, this.ctlSnipper.Height);
                        shotOk = true;
                    }
                    else
                    {
                        // Corners in order: first point, first X with last Y, last point, last X
                        // with first Y. Example: (100, 100) to (400, 300) at zoom_scale 1.5 gives
                        // (150, 150), (150, 450), (600, 450), (600, 150).
                        int[] x = new int[4];
                        int[] y = new int[4];
                        x[0] = (int)(fingerTrack[0].X * zoom_scale);
                        y[0] = (int)(fingerTrack[0].Y * zoom_scale);
                        x[1] = (int)(fingerTrack[0].X * zoom_scale);
                        y[1] = (int)(fingerTrack.Last().Y * zoom_scale);
                        x[2] = (int)(fingerTrack.Last().X * zoom_scale);
                        y[2] = (int)(fingerTrack.Last().Y * zoom_scale);
                        x[3] = (int)(fingerTrack.Last().X * zoom_scale);
                        y[3] = (int)(fingerTrack[0].Y * zoom_scale);

                        ret = Util.CalcAndSavePicture(x, y, 4, tempFileName);

                    }

                    if (ret && System.IO.File.Exists(tempFileName))
                    {
                        try
                        {
                            Util.ShowSnipperImageThumbnail(tempFileName);
                            System.Windows.Forms.Clipboard.SetImage(new Bitmap(tempFileName));
                            shotOk = true;
                            MainWindowExit();
                        }
                        catch (Exception e1)
                        {
                            LogerHelper.Instance.Error("rectangle screen fail" + e1.ToString());
                            ResetState();
                        }
                    }
                }
                // The stroke state is cleared after whichever branch above returns control here.
                ResetState();
            }
            // When the last finger lifts, the mask border comes back, no finger is tracked and a
            // new stroke can start.
            if (totalFingers == 0)
            {
                rectMask.StrokeThickness = 1;
                touchId = -1;
                isDrawing = true;
            }
        }

        /// <summary>
        /// Sets the selection control to a Win32 window's rectangle, converted from pixels to
        /// window units; a zero handle selects the whole overlay.
        /// </summary>
        private void DrawWindowEdge(IntPtr hwnd)
        {
            if(hwnd != IntPtr.Zero)
            {
                WindowInfo wi = Win32.GetWindowInfo(hwnd);
                // Left, right and bottom come from the client area, while top comes from the outer
                // window top plus 2.
                int left = wi.WndInfo.rcClient.Left;
                int top = wi.WndInfo.rcWindow.Top + 2;
                int right = wi.WndInfo.rcClient.Right;
                int bottom = wi.WndInfo.rcClient.Bottom;

                // Example: client left 300, right 1500, bottom 900 and window top 98 (so top 100)
                // at scale 1.5 give a margin of (200, 66.7) and a size of 800 by 533.3.
                ctlSnipper.Margin = new Thickness(left / dpi_x_scale,
                                    top / dpi_y_scale, 0, 0);
                ctlSnipper.Width = (right - left) / dpi_x_scale;
                ctlSnipper.Height = (bottom - top) / dpi_y_scale;
            }
            else
            {
                ctlSnipper.Margin = new Thickness(0);
                ctlSnipper.Width = this.Width;
                ctlSnipper.Height = this.Height;
            }
        }

        /// <summary>
        /// The close button does nothing while a hint is showing.
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            if(IsHintExist())
            {
                return ;
            }
            MainWindowExit();
        }



        /// <summary>
        /// Init the snipper ctrl
        /// </summary>
        private void InitCtlSnipper()
        {
            // A zero-sized control at snipper_start marks the start of a new selection.
            ctlSnipper.Visibility = System.Windows.Visibility.Visible;  //截图控件（虚线）显示出来
            ctlSnipper.Margin = new Thickness(snipper_start.X, snipper_start.Y, 0, 0);
            ctlSnipper.Width = 0;
            ctlSnipper.Height = 0;
        }

        /// <summary>
        /// Depend on the left, top, width, height to draw snipper ctrl
        /// </summary>
        private void SetCtlSnipper(double left, double top, double width, double height)
        {
            ctlSnipper.Margin = new Thickness(left, top, 0, 0);
            ctlSnipper.Width = width;
            ctlSnipper.Height = height;
        }

        /// <summary>
        /// Mirrors the button row and the tip for non-touch use for right-to-left languages.
        /// </summary>
        public void SetRTL()
        {
            btnGrid.FlowDirection = FlowDirection.RightToLeft;
            UnTouchTipGrid.FlowDirection = FlowDirection.RightToLeft;
        }
        public void SetCloseShow()
        {
            closeWindow.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// A right-click clears the selection back to snipper_start and restores the full mask and
        /// its border.
        /// </summary>
        private void ScreenSnipper_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetMask(0, 0, 0, 0);
            InitCtlSnipper();
            rectMask.StrokeThickness = 1;
        }

        /// <summary>
        /// The hint flashes only when the point lies outside its rectangle.
        /// </summary>
        private void FlashHint(Point point,Rect rect,BaseHint hint)
        {
            if(rect.Contains(point))
            {
                //do nothing
            }
            else
            {
                hint.Flash();
            }
        }
        /// <summary>
        /// Returns true when a hint is visible, whether or not it flashed; the hints are checked in
        /// a fixed order and only the first visible one is tested.
        /// </summary>
        private bool IfFlash(Point point)
        {
            bool flag = false;
            if(this.touchHint.Visibility == Visibility.Visible)
            {
                flag = true;
                // The touch hint and the three-finger tip are placed at the centre of the screen
                // in window units; the tip for non-touch use sits 20 units in from the
                // bottom-right corner.
                double left = (screen_width / zoom_scale - this.touchHint.Width) / 2;
                double top = (screen_height / zoom_scale - this.touchHint.Height) / 2;
                Rect rect = new Rect(left, top, this.touchHint.wholeHint.ActualWidth,this.touchHint.wholeHint.ActualHeight);
                FlashHint(point,rect,this.touchHint);
                
            }
            else if(this.trifingerTip.Visibility== Visibility.Visible)
            {
                flag = true;
                double left = (screen_width / zoom_scale - this.trifingerTip.Width) / 2;
                double top = (screen_height / zoom_scale - this.trifingerTip.Height) / 2;
                Rect rect = new Rect(left, top, this.trifingerTip.wholeHint.ActualWidth,this.trifingerTip.wholeHint.ActualHeight);
                FlashHint(point, rect, this.trifingerTip);
            }
            else if(this.unTouchTip.Visibility == Visibility.Visible)
            {
                flag = true;
                double left = screen_width / zoom_scale -this.unTouchTip.Width -20;
                double top = screen_height / zoom_scale - this.unTouchTip.Height-20;
                Rect rect = new Rect(left, top, this.unTouchTip.wholeHint.ActualWidth,this.unTouchTip.wholeHint.ActualHeight);
                FlashHint(point, rect, this.unTouchTip);
            }
            return flag;
        }

        /// <summary>
        /// True while any of the three hints is visible; input handlers return early in that case.
        /// </summary>
        private bool IsHintExist()
        {
            if(this.touchHint.Visibility == Visibility.Visible
                ||this.trifingerTip.Visibility ==Visibility.Visible
                ||this.unTouchTip.Visibility ==Visibility.Visible)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Highlights the window at the centre of the screen as if the pointer were there; it reads
        /// Global_MainWindow, so WindowResize must have run first.
        /// </summary>
        public void ShowWindowSnipper()
        {
            rectMask.StrokeThickness = 0;
            // The screen centre is computed in window units from the pixel resolution; for
            // example, 2880 by 1620 pixels at zoom_scale 1.5 gives (960, 540).
            Point cur_pos = new Point((screen_width / zoom_scale / 2), (screen_height / zoom_scale / 2));
            ctlSnipper.Visibility = System.Windows.Visibility.Visible;
            IntPtr hnd = new WindowInteropHelper(Global_MainWindow).Handle;
            //get the handle of window from point
            IntPtr hwnd = Win32.GetWindowFromPoint((int)Math.Round(cur_pos.X * dpi_x_scale), (int)Math.Round(cur_pos.Y * dpi_y_scale), hnd, true, false);
            DrawWindowEdge(hwnd);
            SetMask(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Margin.Left + ctlSnipper.Width, ctlSnipper.Margin.Top + ctlSnipper.Height);
        }
    }
}
