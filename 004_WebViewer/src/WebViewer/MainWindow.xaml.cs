/*
 * Plays a video in a WPF window by loading a local play.html into a hosted WebBrowser and driving
 * the page through script calls such as Init, SetText, Play and Pause. The page calls back through
 * a COM-visible VideoCallback object, whose methods raise events that MainWindow handles to switch
 * between the loading, error, browser and picture layers, toggle full screen, minimize or exit.
 * Settings in App.startup_para choose the window size, the video type and which panels show, and a
 * one-second timer turns a stalled load into the network error layer. A WMI registry watcher
 * reloads the zh_CN or en_US resource dictionary when the user's locale changes. Arabic locales
 * set the layout direction to right to left, and a native library both reports and receives the
 * time-back switch state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Security.Principal;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Threading;
using System.Management;
using WebViewer.common;


namespace WebViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Bindable holder for the layout direction, used as the window's DataContext when the UI
        /// language is Arabic.
        /// </summary>
        public class ChangeDirection : System.ComponentModel.INotifyPropertyChanged
        {
            public System.Windows.FlowDirection isRightToLeft;
            public System.Windows.FlowDirection IsRightToLeft
            {
                get { return this.isRightToLeft; }
                set
                {
                    isRightToLeft = value;
                    // Writing the public field directly, as the window does, skips this
                    // notification.
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsRightToLeft"));
                }
            }
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }    

        [DllImport("user32.dll", EntryPoint = "GetDC")]
        static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// Tells the native library that the user flipped the time-back switch.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", EntryPoint = "OnSwitchChange")]
        static extern void OnSwitchStateChange(SwitchState switchstate);

        /// <summary>
        /// Signature the native library uses to report a switch state back to the window; 1 means
        /// on.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void SwitchStateChangeCallback(int switchState);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "RegisterSwitchStateChangeCallback")]
        public static extern bool RegisterSwitchStateChangeCallback(SwitchStateChangeCallback ptr);

        /// <summary>
        /// Asks GDI for the physical desktop size in pixels, using the DESKTOPHORZRES and
        /// DESKTOPVERTRES device-cap indices on the screen DC, then releases the DC.
        /// </summary>
        public void GetResolution(ref int x, ref int y)
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            x = GetDeviceCaps(hdc, DESKTOPHORZRES);
            y = GetDeviceCaps(hdc, DESKTOPVERTRES);
            ReleaseDC(IntPtr.Zero, hdc);
        }


        //是否为需要切换成阿拉伯语
        public bool IsNeedToChangeDirection()
        {
            String strCurrentLanguage = LanguageHelper.GetCurrentLanguage();

            strCurrentLanguage = strCurrentLanguage.Replace('-', '_');
            strCurrentLanguage = strCurrentLanguage.Substring(0, strCurrentLanguage.Length - 2).ToLower()
                + strCurrentLanguage.Substring(strCurrentLanguage.Length - 2, 2).ToUpper(); //ar_SA,大小写敏感
            if (strCurrentLanguage.IndexOf("ar_") != -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        //监听注册表变化
        private WqlEventQuery query;
        private ManagementEventWatcher watcher;
        /// <summary>
        /// Kept in a field so the garbage collector cannot reclaim the delegate while the native
        /// library still holds its function pointer.
        /// </summary>
        private SwitchStateChangeCallback switchStateChangeCallback;

        /// <summary>
        /// Subscribes to WMI registry change events for this user's LocaleName value under
        /// HKEY_USERS\&lt;SID&gt;\Control Panel\International. The C# literal "\\\\" yields two
        /// backslashes because WQL string literals escape each backslash. Events arrive on a WMI
        /// thread, not the UI thread.
        /// </summary>
        private void MonitorRegistryLanguageChange()
        {
            WindowsIdentity currentLoginUser = WindowsIdentity.GetCurrent();
            String strSubKeyName = "Control Panel\\\\International";
            String strValueName = "LocaleName";
            String strQuery
                = String.Format(
                "SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_USERS' AND KeyPath='{0}\\\\{1}' AND ValueName='{2}'",
                currentLoginUser.User.Value,
                strSubKeyName,
                strValueName
            );
            query = new WqlEventQuery(strQuery);
            watcher = new ManagementEventWatcher(query);
            watcher.EventArrived += new EventArrivedEventHandler(Watcher_EventArrived);

            // Start listening for events
            watcher.Start();
        }

        /// <summary>
        /// Runs on a WMI thread, so all UI work is queued to the window's dispatcher. Any locale
        /// other than zh_CN falls back to en_US. For example, "fr-FR" loads en_US.xaml.
        /// </summary>
        private void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //切换语言资源文件
                //当资源文件不存时,设为默认英语文件
                String strCurrentLanguage = LanguageHelper.GetCurrentLanguage();
                strCurrentLanguage = strCurrentLanguage.Replace('-', '_');
                strCurrentLanguage = strCurrentLanguage.Substring(0, strCurrentLanguage.Length - 2).ToLower()
                    + strCurrentLanguage.Substring(strCurrentLanguage.Length - 2, 2).ToUpper(); //zh_CN,大小写敏感

                if (!strCurrentLanguage.Equals("zh_CN")) //中文只有一个资源文件
                {
                    strCurrentLanguage = "en_US";
                }

                try
                {
                    String strAssembly = strCurrentLanguage + ".xaml";
                    // Loads the dictionary as a relative component URI. If it cannot be loaded,
                    // the exception is caught and the handler returns before the direction check.
                    ResourceDictionary resource_dictionary = System.Windows.Application.LoadComponent(new Uri(strAssembly, UriKind.Relative)) as ResourceDictionary;
                    if (resource_dictionary != null)
                    {
                        //先清空之前的资源
                        if (this.Resources.MergedDictionaries.Count > 0)
                        {
                            // The old language dictionary is cleared before the new one is added,
                            // so keys from both languages never sit side by side.
                            this.Resources.MergedDictionaries.Clear();
                        }
                        //并指定新的资源
                        this.Resources.MergedDictionaries.Add(resource_dictionary);
                    }

                }
                catch
                {
                    return;
                }

                // This step only switches to right to left; nothing in this handler sets the
                // direction back to left to right.
                if (IsNeedToChangeDirection())
                {
                    DataContext = arDirectoin;
                    arDirectoin.isRightToLeft = System.Windows.FlowDirection.RightToLeft;
                }            

            }), null);
        }


        private enum PAGE_TYPE
        {
            PAGE_NONE = 0,
            PAGE_BROWSER = 1,
            PAGE_NFC = 2,
            PAGE_NET = 3
        }

        /// <summary>
        /// Hosts the WebBrowser above the window content; its WebBrowser property is the control
        /// that receives every script call.
        /// </summary>
        WebBrowserOverlay webOverLay = null;
        System.Windows.Controls.WebBrowser formWebBrowser;

        /// <summary>
        /// WPF units per physical pixel, from the screen DPI divided by 96. At 144 DPI this gives
        /// 1.5.
        /// </summary>
        float dpi_x_scale = 1;
        float dpi_y_scale = 1;
        float zoom_scale = 1;
        const int window_default_width = 880;
        const int window_default_height = 501;
        /// <summary>
        /// Object exposed to the page as its scripting object; its events drive most of the layer
        /// changes.
        /// </summary>
        VideoCallback callback = new VideoCallback();
        /// <summary>
        /// Watchdog for loading. It ticks once a second while the loading layer shows and is
        /// stopped when the page reports it can play.
        /// </summary>
        DispatcherTimer connect_timer = new DispatcherTimer();
        const int DESKTOPVERTRES = 117;
        const int DESKTOPHORZRES = 118;
        /// <summary>
        /// Width and height of the window's drop shadow, subtracted before the video size is sent
        /// to the page.
        /// </summary>
        const int SHADOWSWIDTH = 34;
        const int SHADOWSHEIGHT = 34;
        /// <summary>
        /// Number of seconds inserted into the time-back description text.
        /// </summary>
        const String FALLBACKTIME = "30";
        /// <summary>
        /// Height in WPF units of the time-back panel row. It is also taken off the video height in
        /// ChangeVideo so the two stay consistent.
        /// </summary>
        double gridSecondHeight = 140;
        //当系统为阿拉伯语时，改变写死的label位置
        ChangeDirection arDirectoin = new ChangeDirection();

        /// <summary>
        /// The watchdog allows this many one-second ticks before the network error layer appears.
        /// </summary>
        const int time_out_max = 10;
        int time_out_index = 0;

        /// <summary>
        /// The constructor sets things up in an order that matters. The overlay must exist before
        /// ShowLoadingLayer hides it, and the DPI scales must be set before the resolution ratio is
        /// computed. The callback events are wired before Window_Loaded hands the callback object
        /// to the page.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Sets the DataContext first so that bindings on the right-to-left direction resolve
            // when the layout is first measured.
            if (IsNeedToChangeDirection())
            {
                DataContext = arDirectoin;
                arDirectoin.isRightToLeft = System.Windows.FlowDirection.RightToLeft;
            }          

            webOverLay = new WebBrowserOverlay(gridBrowser);
            formWebBrowser = webOverLay.WebBrowser;

            ShowLoadingLayer();
            formWebBrowser.Navigated += Browser_Navigated;
            callback.OnPageLoadedEvent += Callback_OnPageLoadedEvent;
            callback.OnCloseEvent += Callback_OnCloseEvent;
            callback.OnMinimizeEvent += Callback_OnMinimizeEvent;
            callback.OnQueryNFCEvent += Callback_OnQueryNFCEvent;
            callback.OnQueryMoreEvent += Callback_OnQueryMoreEvent;
            callback.OnReplayEvent += Callback_OnReplayEvent;
            callback.OnCanplayEvent += Callback_OnCanplayEvent;
            callback.OnVideoErrorEvent += Callback_OnVideoErrorEvent;
            callback.OnFullScreenChangedEvent += Callback_OnFullScreenChangedEvent;

            switchTimeBack.Open += new RoutedEventHandler(this.UserSwitch_Open);
            switchTimeBack.Close += new RoutedEventHandler(this.UserSwitch_Close);


            //设置缩放系数
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // DPI is read through GDI+ on the desktop window, so both scales come from the
                // system DPI.
                dpi_x_scale = graphics.DpiX / 96.0F;
                dpi_y_scale = graphics.DpiY / 96.0F;
            }

            SetTimeBackStatus();

            int x = 0, y = 0;
            //获取屏幕分辨率
            GetResolution(ref x, ref y);
            // Ratio of physical desktop pixels to logical virtual-screen width. For example, x =
            // 3840, a virtual width of 3840 and a scale of 1.5 give 3840 / 2560 = 1.5.
            zoom_scale = x / (SystemInformation.VirtualScreen.Width / dpi_x_scale);

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetDetailBtnStatus();
            SetPhoneStatus();

            connect_timer.Interval = new TimeSpan(0, 0, 1);
            connect_timer.Tick += Connect_timer_Tick;

            // The delegate is stored before registering so that the field keeps it alive.
            switchStateChangeCallback = OnRecvSwitchStateChange;
            RegisterSwitchStateChangeCallback(switchStateChangeCallback);
        }

        /// <summary>
        /// Maps 1 to on and any other value to off. The call can come from a native thread, so the
        /// checkbox is updated through its dispatcher.
        /// </summary>
        private void OnRecvSwitchStateChange(int message)
        {
            bool state = (message == 1) ? true : false;
            if (switchTimeBack != null)
            {
                switchTimeBack.Dispatcher.BeginInvoke(new Action(() =>
                {
                    switchTimeBack.IsChecked = state;
                }), null);
            }
            return;
        }

        /// <summary>
        /// Called once a second while loading. After ShowLoadingLayer resets the index to 0, ticks
        /// 1 to 10 raise it to 10, and tick 11 shows the error layer and stops the timer, about 11
        /// seconds after loading starts.
        /// </summary>
        private void Connect_timer_Tick(object sender, EventArgs e)
        {
            if (time_out_index >= time_out_max)
            {
                ShowNetErrorLayer();
                connect_timer.Stop();
            }
            time_out_index++;
        }

        /// <summary>
        /// Centres the window on the primary screen using the current Width and Height, so callers
        /// resize first and centre second.
        /// </summary>
        private void SetWindowCenter()
        {
            //根据窗口大小设置位置
            double screenHeight = SystemParameters.FullPrimaryScreenHeight;
            double screenWidth = SystemParameters.FullPrimaryScreenWidth;
            Top = (screenHeight - Height) / 2;
            Left = (screenWidth - Width) / 2;
        }

        /// <summary>
        /// Sizes the window to the video plus the browser grid's margins, then sends the page its
        /// settings and starts playback. The page receives sizes in physical pixels with the shadow
        /// removed. For example, a width of 880 at scale 1.5 gives (880 − 34) × 1.5 = 1269.
        /// </summary>
        public void ChangeVideo()
        {
            Width = App.startup_para.width + gridBrowser.Margin.Left + gridBrowser.Margin.Right;
            Height = App.startup_para.height + gridBrowser.Margin.Top + gridBrowser.Margin.Bottom;
            SetWindowCenter();
            String controlSide = "";

            // In right-to-left layouts the page is told to place its controls on the left.
            if (IsNeedToChangeDirection())
            {
                controlSide = "left";
            }
            else
            {
                controlSide = "right";
            }

            int width = (int)Math.Round((App.startup_para.width - SHADOWSWIDTH) * dpi_x_scale);
            // Math.Round rounds halves to even. A height of 501 at scale 1.5 gives (501 − 34) ×
            // 1.5 = 700.5, which rounds to 700.
            int height = (int)Math.Round((App.startup_para.height - SHADOWSHEIGHT) * dpi_y_scale);
            //时光倒流视频时，缩小高度
            if (App.startup_para.video_type == VIDEO_TYPE.VIDEO_TIME_BACK)
            {
                // Removes the time-back panel height in pixels: at scale 1.5, 700 − 140 × 1.5 =
                // 490.
                height = (int)(height - gridSecondHeight * dpi_y_scale);
            }
            // Init arguments: control side, pixel width and height, the DPI scale, whether this is
            // an NFC video, and whether a phone type was given.
            formWebBrowser.InvokeScript("Init", controlSide, width, height, dpi_x_scale,
                App.startup_para.video_type == VIDEO_TYPE.NFC_VIDEO,
                App.startup_para.phone_type != ""
                );
            // Passes localized button and label texts from the application resources, so the page
            // shows the current UI language.
            formWebBrowser.InvokeScript("SetText",
                System.Windows.Application.Current.FindResource("web_replay").ToString(),
                System.Windows.Application.Current.FindResource("net_func_intro").ToString(),
                System.Windows.Application.Current.FindResource("net_nfc_pos").ToString()
                );
            formWebBrowser.InvokeScript("Play", App.startup_para.video_url);

            // For time-back videos the browser grid is left as it is here, and
            // Callback_OnCanplayEvent reveals it once playback can start.
            if (App.startup_para.video_type != VIDEO_TYPE.VIDEO_TIME_BACK)
            {
                gridBrowser.Visibility = Visibility.Visible;
                webOverLay.OnSizeLocationChanged();
            }
        }

        /// <summary>
        /// Shows the spinner and restarts the watchdog. In time-back picture mode ("ShowPicture")
        /// only the background image shows and no timer starts, because no video loads.
        /// </summary>
        private void ShowLoadingLayer()
        {
            HideAllLayer();
            if (App.startup_para.video_type == VIDEO_TYPE.VIDEO_TIME_BACK && App.startup_para.video_url == "ShowPicture")
            {
                gridTimeBackBg.Visibility = Visibility.Visible;
                return;
            }
            gridLoading.Visibility = Visibility.Visible;
            loading.Start();
            time_out_index = 0;
            connect_timer.Start();
        }

        /// <summary>
        /// Logs both URLs for diagnosis, swaps to the error layer, re-centres the window and pauses
        /// the page's video through script.
        /// </summary>
        private void ShowNetErrorLayer()
        {
            LogHelper.Log.Debug("func_url:" + App.startup_para.func_url);
            LogHelper.Log.Debug("video_url:" + App.startup_para.video_url);

            HideAllLayer();
            gridNet.Visibility = Visibility.Visible;
            SetWindowCenter();

            formWebBrowser.InvokeScript("Pause", null);
        }


        /// <summary>
        /// Used by the retry button: it restarts the watchdog and then re-sends all settings and
        /// the video URL to the page.
        /// </summary>
        private void RefreshNetwork()
        {
            ShowLoadingLayer();
            ChangeVideo();
        }

        /// <summary>
        /// Reaches the private ActiveX IWebBrowser2 object inside the WPF WebBrowser by reflection
        /// and sets its Silent property, which stops the browser from showing dialog boxes such as
        /// script errors. It returns quietly if the field does not exist or the COM object has not
        /// been created yet.
        /// </summary>
        private void SetWebBrowserSilent(System.Windows.Controls.WebBrowser webBrowser, bool silent)
        {
            System.Reflection.FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (fiComWebBrowser == null)
            {
                return;
            }
            object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
            if (objComWebBrowser == null)
            {
                return;
            }
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { silent });

        }
        /// <summary>
        /// Hides every layer, including the native overlay. The overlay's Hide call is guarded
        /// because the overlay may not be assigned.
        /// </summary>
        private void HideAllLayer()
        {
            gridBrowser.Visibility = Visibility.Hidden;
            formWebBrowser.Visibility = Visibility.Hidden;
            if (webOverLay != null)
            {
                webOverLay.Hide();
            }
            gridNet.Visibility = Visibility.Hidden;
            gridLoading.Visibility = Visibility.Hidden;
            gridTimeBackBg.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Minimizes the window and opens func_url through the shell, which hands a URL to the
        /// default handler. Picture mode does nothing beyond minimizing.
        /// </summary>
        private void OpenMore()
        {
            WindowState = WindowState.Minimized;
            if (App.startup_para.video_type == VIDEO_TYPE.VIDEO_TIME_BACK && App.startup_para.video_url == "ShowPicture")
            {
                return;
            }
            System.Diagnostics.Process.Start(App.startup_para.func_url);
        }

        /// <summary>
        /// VIDEO_NET shows both the feature and retry buttons, while VIDEO_ONLY hides the feature
        /// button and its spacer. Other video types keep the XAML defaults.
        /// </summary>
        private void SetDetailBtnStatus()
        {
            if (App.startup_para.video_type == VIDEO_TYPE.VIDEO_NET)
            {
                btnNet_Func.Visibility = Visibility.Visible;
                btnNet_Retry.Visibility = Visibility.Visible;
            }
            else if (App.startup_para.video_type == VIDEO_TYPE.VIDEO_ONLY)
            {
                btnNet_Func.Visibility = Visibility.Hidden;
                btnSpace.Visibility = Visibility.Hidden;
                btnNet_Retry.Visibility = Visibility.Visible;                
            }
        }

        /// <summary>
        /// Time-back mode shows its panel, sets the switch from the startup state and gives the
        /// second grid row 140 units. Every other mode hides both time-back grids and collapses the
        /// row to 0.
        /// </summary>
        private void SetTimeBackStatus()
        {
            if (App.startup_para.video_type == VIDEO_TYPE.VIDEO_TIME_BACK)
            {
                if (App.startup_para.video_url == "ShowPicture")
                {
                    gridTimeBackBg.Visibility = Visibility.Visible;
                    // Picture mode sizes the window to the image grid, taking the shadow off the
                    // requested size and adding the grid's margins.
                    Width = App.startup_para.width - SHADOWSWIDTH + gridTimeBackBg.Margin.Left + gridTimeBackBg.Margin.Right;
                    Height = App.startup_para.height - SHADOWSHEIGHT + gridTimeBackBg.Margin.Top + gridTimeBackBg.Margin.Bottom;
                }

                gridTimeBack.Visibility = Visibility.Visible;

                //设置开关的状态
                if(App.startup_para.switch_state == SwitchState.ON)
                {
                    switchTimeBack.IsChecked = true;
                }
                
                //设置时光倒流的高度
                gridSecond.Height = new GridLength(gridSecondHeight, GridUnitType.Pixel);
            }
            else
            {
                gridTimeBack.Visibility = Visibility.Hidden;
                gridTimeBackBg.Visibility = Visibility.Hidden;
                gridSecond.Height = new GridLength(0, GridUnitType.Pixel);
            }
        }



        private void SetPhoneStatus()
        {

            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + App.startup_para.nfc_image))
            {
                new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + App.startup_para.nfc_image, UriKind.RelativeOrAbsolute));
            }
        }

        private void Callback_OnPageLoadedEvent(object sender)
        {
            ChangeVideo();
        }

        private void Callback_OnQueryMoreEvent(object sender)
        {
            OpenMore();
        }

        private void Callback_OnReplayEvent(object sender)
        {
            ShowLoadingLayer();
            ChangeVideo();
        }

        /// <summary>
        /// Stops the watchdog on every canplay. The browser layer is revealed only while the
        /// loading layer is showing, so a canplay that arrives after an error or from the play
        /// button leaves the current layer alone.
        /// </summary>
        private void Callback_OnCanplayEvent(object sender)
        {
            //播放按钮响应时，不会出现错误，所以需要排除
            if (gridLoading.Visibility == Visibility.Visible)
            {
                HideAllLayer();
                loading.Stop();
                gridBrowser.Visibility = Visibility.Visible;
                formWebBrowser.Visibility = Visibility.Visible;
                webOverLay?.Show();
            }
            time_out_index = 0;
            connect_timer.Stop();
        }

        private void Callback_OnVideoErrorEvent(object sender)
        {
            ShowNetErrorLayer();
        }

        /// <summary>
        /// Full screen uses negative margins so the video covers the shadow area, and sets the
        /// window to the primary screen size in WPF units. For example, 3840 pixels at scale 1.5
        /// gives 2560. Leaving full screen restores the normal margins and resizes the window the
        /// same way ChangeVideo does.
        /// </summary>
        private void Callback_OnFullScreenChangedEvent(object sender, bool is_fullscreen)
        {
            if (is_fullscreen)
            {
                gridBrowser.Margin = new Thickness(-13, -13, -21, -21);
                Left = 0;
                Top = 0;
                Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpi_x_scale;
                Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / dpi_y_scale;
            }
            else
            {
                gridBrowser.Margin = new Thickness(0, 32, 0, 15);
                Width = App.startup_para.width + gridBrowser.Margin.Left + gridBrowser.Margin.Right;
                // With a height of 501 and margins of 32 and 15, the window becomes 548 units
                // tall.
                Height = App.startup_para.height + gridBrowser.Margin.Top + gridBrowser.Margin.Bottom;


                SetWindowCenter();
            }
        }

        private void Callback_OnQueryNFCEvent(object sender)
        {
            HideAllLayer();
        }

        private void Callback_OnMinimizeEvent(object sender)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Stops the WMI watcher, closes the window, then kills the process so it ends at once. The
        /// mouse close handlers below do the same.
        /// </summary>
        private void Callback_OnCloseEvent(object sender)
        {
            watcher?.Stop();
            Close();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the time-back description: {0} and {1} receive FALLBACKTIME, and {2} and {3}
            // receive the localized setting-center and accessibility names.
            timeBackContext.Text = string.Format(
                LanguageHelper.GetResourceValue("webbrowers_Timeback_Context").ToString(),
                new object[]{ FALLBACKTIME, FALLBACKTIME,
                              LanguageHelper.GetResourceValue("webbrowers_Setting_Center").ToString(),
                              LanguageHelper.GetResourceValue("webbrowers_Accessibility").ToString() }
                );


            // The scripting object is set before Source, so play.html can reach VideoCallback
            // through window.external from its first script.
            formWebBrowser.ObjectForScripting = callback;
            formWebBrowser.Source = new Uri(AppDomain.CurrentDomain.BaseDirectory + "play.html", UriKind.RelativeOrAbsolute);

            // Registry watching starts only after the page is requested, once the window has
            // loaded.
            MonitorRegistryLanguageChange();
        }

        private void Browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The ActiveX object exists by the time Navigated fires, so suppressing dialogs works
            // here and not earlier.
            SetWebBrowserSilent(sender as System.Windows.Controls.WebBrowser, true);
        }

        /// <summary>
        /// Hover effect: the close button's fill is swapped between the hover and normal images
        /// loaded from the application folder. The minimize handlers below work the same way.
        /// </summary>
        private void gridClose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var bitmap = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"res\drawable\WebViewer\ic_close_round_16_hover.png", UriKind.RelativeOrAbsolute));
            rectClose.Fill = new ImageBrush(bitmap);
        }

        private void gridClose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var bitmap = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"res\drawable\WebViewer\ic_close_round_16_normal.png", UriKind.RelativeOrAbsolute));
            rectClose.Fill = new ImageBrush(bitmap);
        }

        private void gridClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            watcher?.Stop();
            Close();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void gridMinimize_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var bitmap = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"res\drawable\WebViewer\ic_min_hover.png", UriKind.RelativeOrAbsolute));
            rectMinimize.Fill = new ImageBrush(bitmap);
        }

        private void gridMinimize_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var bitmap = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"res\drawable\WebViewer\ic_min_normal.png", UriKind.RelativeOrAbsolute));
            rectMinimize.Fill = new ImageBrush(bitmap);
        }

        private void gridMinimize_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void btnNet_Retry_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RefreshNetwork();
        }

        private void btnNet_Func_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OpenMore();
        }

        /// <summary>
        /// Re-centres the window when it is restored from minimized, since its size may have
        /// changed while it was hidden.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                SetWindowCenter();
            }
        }

        /// <summary>
        /// Switch open and close events report the user's choice to the native library as on or
        /// off.
        /// </summary>
        private void UserSwitch_Open(object sender, RoutedEventArgs e)
        {
            OnSwitchStateChange(SwitchState.ON);
        }

        private void UserSwitch_Close(object sender, RoutedEventArgs e)
        {
            OnSwitchStateChange(SwitchState.OFF);
        }

        /// <summary>
        /// DragMove throws InvalidOperationException unless the left button is down, hence the
        /// state check.
        /// </summary>
        private void ForChangeDirection_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();            
        }

        private void GridMinimize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void GridClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            watcher?.Stop();
            Close();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }

    

    /// <summary>
    /// ComVisible lets the page's script call these public methods through window.external. Each
    /// method raises its matching event only when a handler is attached, and it runs on whichever
    /// thread the browser uses for the script call.
    /// </summary>
    [ComVisible(true)]
    public class VideoCallback
    {
        public delegate void OnPageLoadedEventHandler(object sender);
        public event OnPageLoadedEventHandler OnPageLoadedEvent;

        public delegate void OnCloseEventHandler(object sender);
        public event OnCloseEventHandler OnCloseEvent;

        public delegate void OnMinimizeEventHandler(object sender);
        public event OnMinimizeEventHandler OnMinimizeEvent;

        public delegate void OnQueryNFCEventHandler(object sender);
        public event OnMinimizeEventHandler OnQueryNFCEvent;

        public delegate void OnQueryMoreEventHandler(object sender);
        public event OnQueryMoreEventHandler OnQueryMoreEvent;

        public delegate void OnReplayEventHandler(object sender);
        public event OnReplayEventHandler OnReplayEvent;

        public delegate void OnCanplayEventHandler(object sender);
        public event OnCanplayEventHandler OnCanplayEvent;

        public delegate void OnVideoErrorEventHandler(object sender);
        public event OnVideoErrorEventHandler OnVideoErrorEvent;

        public delegate void OnFullScreenChangedEventHandler(object sender, bool is_fullscreen);
        public event OnFullScreenChangedEventHandler OnFullScreenChangedEvent;

        public void OnPageLoaded()
        {
            if (OnPageLoadedEvent != null)
            {
                OnPageLoadedEvent(this);
            }
        }

        public void OnClose()
        {
            if (OnCloseEvent != null)
            {
                OnCloseEvent(this);
            }
        }

        public void OnMinimize()
        {
            if (OnMinimizeEvent != null)
            {
                OnMinimizeEvent(this);
            }
        }

        public void OnQueryNFC()
        {
            if (OnQueryNFCEvent != null)
            {
                OnQueryNFCEvent(this);
            }
        }

        public void OnQueryMore()
        {
            if (OnQueryMoreEvent != null)
            {
                OnQueryMoreEvent(this);
            }
        }

        public void OnReplay()
        {
            if (OnReplayEvent != null)
            {
                OnReplayEvent(this);
            }
        }

        public void OnCanplay()
        {
            if (OnCanplayEvent != null)
            {
                OnCanplayEvent(this);
            }
        }

        public void OnVideoError()
        {
            if (OnVideoErrorEvent != null)
            {
                OnVideoErrorEvent(this);
            }
        }

        /// <summary>
        /// Forwards the page's full-screen flag, where true means entering full screen.
        /// </summary>
        public void OnFullScreenChanged(bool is_fullscreen)
        {
            if (OnFullScreenChangedEvent != null)
            {
                OnFullScreenChangedEvent(this, is_fullscreen);
            }
        }
    }
}
