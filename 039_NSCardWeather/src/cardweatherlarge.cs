/*
 * Runs a large weather card as one shared instance. The constructor builds a 24-item hourly strip
 * and binds the card's visibility flags to a shared UIData. It then starts a five-minute timer and
 * asks WeatherData to query weather through a BackgroundWorker, or to show stored data when
 * offline. Later queries come from the timer, network reconnection, message-center opening, global
 * refresh, city selection and relocation. Each of them builds a ParaQryWeather that carries this
 * card, m_address and m_data. Dispose runs when the main window closes: it unhooks global events
 * and the worker, stops the timer and clears the singleton, so GetInstance creates a new card
 * afterwards.
 */
namespace NS_CardWeather
{
    /// <summary>
    /// cardweatherlarge.xaml 的交互逻辑
    /// </summary>
    /// 

        using NS_Controls;
        using System;
        using System.ComponentModel;
        using System.Linq;
        using System.Net.NetworkInformation;
        using System.Windows;
        using System.Windows.Data;
        using System.Windows.Markup;
        using System.Windows.Media;
        using System.Windows.Media.Animation;
        using System.Windows.Media.Effects;
        using System.Windows.Media.Imaging;
        using System.Timers;
        using System.Threading;
        using System.Windows.Controls;
        using NS_CardTools;
        using System.Windows.Input;
        using log4net;
    public partial class CardWeatherLarge : Card, IRefreshUI, ICardData, ITranslate, ICommunication, IDisposable, IBigData
    {
        /// <summary>
        /// Rebuilds the localized weather text in m_data.m_sunny from the stored resource IDs, so
        /// the card can switch language without a new query.
        /// </summary>
        public   void RefreshLanguage()
        {
            object strObj = GlobalTools.GetResourceValue(m_data.m_sunnyID);
            string sunnyTemp = strObj as string;
            m_data.m_sunny = sunnyTemp;

            // The emptiness test uses the air text from the previous language; when it is null or
            // empty, m_sunny keeps only the weather description.
            if (m_data.m_air != null && m_data.m_air.Length > 0)
            {
                strObj = GlobalTools.GetResourceValue(m_data.m_airID);
                string airTemp = strObj as string;
                m_data.m_air = airTemp;

                // For a Chinese UI the air text gets the localized air-quality label as a prefix;
                // otherwise it is joined with one space, so a description "Cloudy" and air "Good"
                // become "Cloudy Good".
                string strAir = "";
                if (GlobalTools.g_currentLanguage != null && GlobalTools.g_currentLanguage.StartsWith("zh"))
                {
                    strAir = GlobalTools.GetResourceValue("IDS_Weather_AirQuality").ToString() + m_data.m_air;
                }
                else
                {
                    strAir = " " + m_data.m_air;
                }

                m_data.m_sunny += strAir;
            }
        }
        /// <summary>
        /// Replaces the stored address reference; later queries pass m_address by reference into
        /// ParaQryWeather.
        /// </summary>
        public void SaveAddress(NS_CardTools.Address address)
        {
            m_address = address;
        }
        /// <summary>
        /// Replaces the data object and lets the change-city dialog update its city name from it;
        /// the data is passed by ref, so the dialog may change it.
        /// </summary>
        public void SaveData(UIData data)
        {
            m_data = data;
            m_changeCityDialog.syncCityName(ref data);
        }

        /// <summary>
        /// Creates the card lazily on first call. Dispose sets g_cardWeatherLarge back to null, so
        /// the next call after a window close builds a fresh card.
        /// </summary>
        public static CardWeatherLarge GetInstance()
        {
            if (g_cardWeatherLarge == null)
            {
                g_cardWeatherLarge = new CardWeatherLarge();
            }

            return g_cardWeatherLarge;
        }

        // preload start /////////////////////////
        private void openPreloadStyle()
        {
            m_preloadOpen = true;
            ui_preload.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Does nothing unless openPreloadStyle ran since the last close, so repeated calls are
        /// harmless.
        /// </summary>
        private void closePreloadStyle()
        {
            if (!m_preloadOpen)
            {
                return;
            }
            m_preloadOpen = false;
            ui_preload.Visibility = Visibility.Collapsed;
        }
        // preload end  //////////////////////////

        private void setTextLanguage()
        {
            // Gives the temperature text blocks the current UI language, so their bound values are
            // formatted in that culture.
            XmlLanguage lang = XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
            ui_maxTemp.Language = lang;
            ui_minTemp.Language = lang;
            ui_curCalcius.Language = lang;
        }

        /// <summary>
        /// Binding source and DataContext of the card and its hour items; WeatherData queries write
        /// into this same object.
        /// </summary>
        public UIData m_data = new UIData();
        /// <summary>
        /// Shared by reference with every ParaQryWeather, so changes made by qryByAddress are seen
        /// by the next timer-driven query.
        /// </summary>
        public NS_CardTools.Address m_address = new NS_CardTools.Address();
        private ILog m_log = NS_CardTools.Log.getLog("logger_weather");
        /// <summary>
        /// Interval 5 * 60 * 1000 = 300000 ms, i.e. five minutes. Elapsed is raised on a
        /// thread-pool thread and repeats until Stop.
        /// </summary>
        System.Timers.Timer m_timer = new System.Timers.Timer(5 * 60 * 1000);
        private ChangeCityDialog m_changeCityDialog = new ChangeCityDialog();

        /// <summary>
        /// Singleton slot filled by GetInstance and cleared by Dispose.
        /// </summary>
        public static CardWeatherLarge g_cardWeatherLarge = null;
        private BitmapImage sm_preview_zh = new BitmapImage(new Uri("pack://application:,,,/DllCardWeather;component/Resources/images/large_perview.png"));
        private BitmapImage sm_preview_en = new BitmapImage(new Uri("pack://application:,,,/DllCardWeather;component/Resources/images/previewLargeEn.png"));


        private BitmapImage sm_icon = new BitmapImage(new Uri("pack://application:,,,/DllCardWeather;component/Resources/images/weatherLogoInServiceMarkert.png"));

        private CardWeatherLarge()
        {
            InitializeComponent();
            setTextLanguage();

            CardName = GlobalTools.GetResourceValue("IDS_Weather_WeatherIconText").ToString();
            CardType = enumCardType.TwoSmallRoundCorner;
            // The Visibility set here is replaced a few lines later when ui_preload is bound to
            // m_data.m_preloadVisible, which starts as Visible as well.
            openPreloadStyle();

            m_timer.Elapsed += new System.Timers.ElapsedEventHandler(onRequestTimeout);
            m_timer.Start();

            m_cardID = "BUILTIN_WEATHER";

            // Initial state: preload panel shown and no-network panel hidden until a query result
            // or showConnectNetwork changes the flags.
            m_data.m_connectNetVisible = Visibility.Collapsed;
            m_data.m_preloadVisible = Visibility.Visible;
            Binding b0 = new Binding("m_connectNetVisible");
            b0.Source = m_data;
            ui_noData.SetBinding(Border.VisibilityProperty, b0);

            Binding b1 = new Binding("m_preloadVisible");
            b1.Source = m_data;
            ui_preload.SetBinding(Border.VisibilityProperty, b1);

            m_data.m_locIcon1 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_white.png";

            this.DataContext = m_data;

            // Creates one hour item per entry of m_data.m_arr, so that array needs at least 24
            // entries.
            for (int i = 0; i < 24; i++)
            {
                WeatherHourItem item = new WeatherHourItem();
                item.DataContext = m_data.m_arr[i];
                item.Language = XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
                ui_hourStack.Children.Add(item);
            }

            ParaQryWeather para = new ParaQryWeather();
            para.m_address = m_address;
            para.m_ui = this;
            para.m_data = m_data;
            // Chooses between locating by physical position and using the stored address,
            // according to the auto-position setting.
            para.m_checkByPhysicalPosition = RegeditConfigData.getInstance().AutoPosit;

            if (CheckNetworkState.getNetConnected())
            {
                m_log.Info("in contruct , qry weather,para:" + para.text());
                WeatherData.run_qryWeather(m_bgw, para, false);
            }
            else
            {
                WeatherData.showOldData(para);
                m_log.Info("Network not connected ,show old data");
            }

            // These subscriptions keep the card reachable from GlobalTools until Dispose removes
            // them.
            NS_CardTools.GlobalTools.NetworkAvailabilityChanged += onNetworkAvailableChanged;
            GlobalTools.MainWindowClosing += onMainWinodwClosing;

            GlobalTools.SleepAllHandler += OnSleep; 

            refreshLocationIcon(RegeditConfigData.getInstance().AutoPosit);
        }

        // 下面是休眠广播定义
        public void OnSleep(object sender, EventArgs args)
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }
        }
        /// <summary>
        /// Switches the location icon between the automatic and manual images to match the
        /// positioning mode.
        /// </summary>
        public void refreshLocationIcon(bool auto)
        {
            if (auto)
            {
                m_data.m_locIcon1 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/auto_white.png";
            }
            else
            {
                m_data.m_locIcon1 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_white.png";
            }
        }
        /// <summary>
        /// Replaces the preload panel with the no-network panel through the bound visibility flags.
        /// </summary>
        public void showConnectNetwork()
        {
            m_data.m_preloadVisible = Visibility.Collapsed;
            m_data.m_connectNetVisible = Visibility.Visible;
        }
        /// <summary>
        /// Runs on a timer thread every five minutes and hands the periodic refresh to WeatherData
        /// with the card's address, data and worker.
        /// </summary>
        private void onRequestTimeout(object sender, ElapsedEventArgs e)
        {
            WeatherData.onRequestTimeout(m_address, (IRefreshUI)this, m_data, m_bgw);
        }
        private void onChangeCityClicked(object sender, RoutedEventArgs e)
        {
            showChangeCityDialog();
        }
        private void onRemoveThisClicked(object sender, RoutedEventArgs e)
        {
            // Reports the removal with the slot number formatted to two digits, so slot 3 gives
            // "02_03", before the card is deleted from the panel.
            NS_CardTools.IPC_Base.report("A005", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID, BigData.GetType1(CardType), "", "", "rmv weather clicked");
            CardPanel.DeleteCard(this);
        }
        private void onLocationBtnClicked(object sender, RoutedEventArgs e)
        {
            showChangeCityDialog();
        }
        /*********************下面是changecitydialog 的弹出代码***************************************/

        public void closeBlurEffect()
        {
            DependencyObject te = (DependencyObject)ControlTools.FindVisualParent<Window>(this);

            var parentWindow = te as Window;

            if (parentWindow != null)
                parentWindow.Effect = null;
        }
        /// <summary>
        /// Ignores a null or empty city and leaves the address unchanged. Otherwise it copies
        /// country, province and city into the shared m_address and clears district and Ip.
        /// </summary>
        public void qryByAddress(ref NS_CardTools.Address addr)
        {
            if (addr.city == null || addr.city.Length <= 0)
            {
                return;
            }
            m_address.country = addr.country;
            m_address.province = addr.province;
            m_address.city = addr.city;
            m_address.district = "";
            m_address.Ip = "";

            ParaQryWeather para = new ParaQryWeather();
            para.m_address = m_address;
            para.m_ui = this;
            // Forces a query by the chosen city instead of by physical position.
            para.m_checkByPhysicalPosition = false;
            para.m_data = m_data;

            if (CheckNetworkState.getNetConnected())
            {
                m_log.Info("qry weather by selected city,para:" + para.text());
                WeatherData.run_qryWeather(m_bgw, para, false);
            }
            else
            {
                m_log.Info("Network not connected , data not updated");
            }
        }

        /// <summary>
        /// Requests a query by physical position and leaves m_address as it is.
        /// </summary>
        public void qryByIP()
        {
            ParaQryWeather para = new ParaQryWeather();
            para.m_address = m_address;
            para.m_ui = this;
            para.m_data = m_data;
            para.m_checkByPhysicalPosition = true;

            if (NS_CardTools.CheckNetworkState.getNetConnected())
            {
                m_log.Info("relocate button clicked ,qry weather,para:" + para.text());
                WeatherData.run_qryWeather(m_bgw, para, false);
            }
            else
            {
                m_log.Info("Network not connected , data not updated after refreshing");
            }
        }
        private void showChangeCityDialog()
        {
            DependencyObject te = (DependencyObject)ControlTools.FindVisualParent<Window>(this);
            var parentWindow = te as Window;
            // The blur and the dialog position are set only when the card sits inside a Window;
            // otherwise the dialog opens at its previous position.
            if (parentWindow != null)
            {
                var pixelateEffet = new BlurEffect();
                pixelateEffet.Radius = 50;
                parentWindow.Effect = pixelateEffet;

                double posX = this.PointToScreen(new Point(0, 0)).X;
                // For Arabic layouts the dialog is placed at the fixed x of arabicMirrorLocationX
                // instead of the card's screen x.
                if (GlobalTools.g_currentLanguage != null && GlobalTools.g_currentLanguage.StartsWith("ar"))
                {
                    posX = arabicMirrorLocationX;
                }
                else
                {
                    posX = this.PointToScreen(new Point(0, 0)).X;
                }


                double posY = this.PointToScreen(new Point(0, 0)).Y;

                // PointToScreen returns device pixels, while Window.Left/Top use
                // device-independent units. Dividing by M11 converts them: at 150% scale, screen x
                // 300 becomes 200. Without a composition target the identity matrix leaves the
                // values unchanged.
                CompositionTarget ct = PresentationSource.FromVisual(this)?.CompositionTarget;
                Matrix m = ct == null ? Matrix.Identity : ct.TransformToDevice;
                var DpiWidthFactor = m.M11;
                try
                {
                    posX /= DpiWidthFactor;
                    // The horizontal factor is used for y as well.
                    posY /= DpiWidthFactor;
                }
                catch
                {
                    posX = this.PointToScreen(new Point(0, 0)).X;
                    posY = this.PointToScreen(new Point(0, 0)).Y;
                }
                m_changeCityDialog.Left = posX;
                m_changeCityDialog.Top = posY;
            }
            m_changeCityDialog.show();
        }

        /// <summary>
        /// Chooses the Chinese preview for any language code starting with "zh" and the English one
        /// otherwise.
        /// </summary>
        public override BitmapImage GetCardpPreview()
        {
            if (GlobalTools.g_currentLanguage.StartsWith("zh"))
            {
                return sm_preview_zh;
            }
            else
            {
                return sm_preview_en;
            }
        }
        /// <summary>
        /// Keeps the context menu on the card side. In left-to-right layout, a menu that opened
        /// left of the card's origin is shifted right by its own width; in right-to-left layout, a
        /// menu that opened right of it is shifted left.
        /// </summary>
        private void onContextMenuOpened(object sender, RoutedEventArgs e)
        {
            Point pt_mp_0_0 = ui_contextMenu.PointToScreen(new Point(0, 0));
            Point pt_c_0_0 = this.PointToScreen(new Point(0, 0));

            if (this.FlowDirection == FlowDirection.LeftToRight)
            {
                if (pt_mp_0_0.X < pt_c_0_0.X)
                {
                    ui_contextMenu.HorizontalOffset = ui_contextMenu.ActualWidth;
                }
            }
            else
            {
                if (pt_mp_0_0.X > pt_c_0_0.X)
                {
                    ui_contextMenu.HorizontalOffset = -1.0 * ui_contextMenu.ActualWidth;
                }
            }
        }

        public string getCardName()
        {
            return GlobalTools.GetResourceValue("IDS_Weather_WeatherIconText").ToString();
        }

        public string getCardBrief()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_ServIntroWeather").ToString();
        }

        public string getCardIntroBody()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_ServDescWeather").ToString();
        }

        public string getCardDeveloper()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_DeveloperHW").ToString();
        }

        public BitmapImage getIcon()
        {
            return sm_icon;
        }

        /// <summary>
        /// Returns a one-element array holding only the Chinese preview, whatever the current
        /// language.
        /// </summary>
        public BitmapImage[] getCardPreview()
        {
            BitmapImage[] arr = { sm_preview_zh };
            return arr;
        }

        public string getCardID()
        {
            return m_cardID;
        }

        public Version getCardVersion()
        {
            return new Version(0, 0, 0, 1);
        }

        public string getCardPrivateDeclaim()
        {
            return "";
        }

        /// <summary>
        /// Stores the availability in the shared WeatherData flag before acting, so other
        /// WeatherData code sees the new state.
        /// </summary>
        private void onNetworkAvailableChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            WeatherData.sm_netAvailable = e.IsAvailable;
            bool isAvailable = e.IsAvailable;

            if (!isAvailable)
            {
                m_log.Warn("Internet is disconnected");
            }
            else
            {
                m_log.Info("internet reconnected , qry weather");
                ParaQryWeather para = new ParaQryWeather();
                para.m_address = m_address;
                para.m_ui = this;
                para.m_checkByPhysicalPosition = RegeditConfigData.getInstance().AutoPosit;
                para.m_data = m_data;

                // Blocks the thread that raised the event for two seconds before querying after a
                // reconnection.
                Thread.Sleep(2000);

                WeatherData.run_qryWeather(m_bgw, para, false);
            }
        }

        /// <summary>
        /// Detaches only the refresh handler, so later timer ticks no longer query for this card;
        /// the timer itself is stopped in OnSleep and Dispose.
        /// </summary>
        private void onThisUnloaded(object sender, RoutedEventArgs e)
        {
            if (m_timer != null)
            {
                m_timer.Elapsed -= onRequestTimeout;
            }
            if (m_log != null) { m_log.Info("WeatherLarge is unloading"); }
        }
        /// <summary>
        /// Disposes the card first and then the change-city dialog, so the dialog is gone only
        /// after the card has dropped its subscriptions.
        /// </summary>
        private void onMainWinodwClosing(object sender, EventArgs e)
        {
            Dispose();
            m_changeCityDialog.dispose();
            m_changeCityDialog = null;
        }
        public void onMsgCenterHidden()
        {

        }
        /// <summary>
        /// Refreshes on opening only when the last successful query is more than 300 seconds old; a
        /// query seven minutes old (420 s) triggers one. Restarting the timer puts the next
        /// automatic refresh a full five minutes later.
        /// </summary>
        public void onMsgCenterOpened()
        {
            TimeSpan span = DateTime.Now - WeatherData.sm_lastQryWeatherOKTime;
            if (span.TotalSeconds > 5 * 60)
            {
                m_timer.Stop();
                m_timer.Start();
                ParaQryWeather para = new ParaQryWeather();
                para.m_address = m_address;
                para.m_ui = this;
                para.m_data = m_data;
                para.m_checkByPhysicalPosition = RegeditConfigData.getInstance().AutoPosit;

                m_log.Info("message center is shown,qry weather,para:" + para.text());
                WeatherData.run_qryWeather(m_bgw, para, false);
            }
        }

        /// <summary>
        /// Cancels a running worker and detaches WeatherData's handlers from it. Then it
        /// unsubscribes from the global events, stops and drops the timer, and clears the
        /// singleton. After this, m_timer, m_data and m_log are null.
        /// </summary>
        public void Dispose()
        {
            if (m_bgw != null)
            {
                if (m_bgw.IsBusy)
                {
                    m_bgw.CancelAsync();
                }
                m_bgw.DoWork -= WeatherData.thread_queryWeather;
                m_bgw.RunWorkerCompleted -= WeatherData.onQryWeatherCompleted;
                m_bgw.RunWorkerCompleted -= WeatherData.W_RunWorkerCompleted;
                m_bgw = null;
            }
            GlobalTools.MainWindowClosing -= onMainWinodwClosing;
            GlobalTools.SleepAllHandler -= OnSleep;
            NS_CardTools.GlobalTools.NetworkAvailabilityChanged -= onNetworkAvailableChanged;

            m_timer.Stop();
            m_timer = null;
            this.DataContext = null;           
            g_cardWeatherLarge = null;
            m_data    = null;
            m_log     = null;
            // Also clears the logger shared through WeatherData.
            WeatherData.sm_log = null;

            // Each instance holds its own preview and icon images, so this releases only this card's.
            if (sm_preview_zh != null)
            {
                sm_preview_zh.UriSource = null;
            }
            sm_preview_zh = null;           
            if (sm_preview_en != null)
            {
                sm_preview_en.UriSource = null;
            }
            sm_preview_en = null;
            if (sm_icon != null)
            {
                sm_icon.UriSource = null;
            }
            sm_icon = null;
        }

        /// <summary>
        /// Snaps to the left stop nearest the current strip offset and moves 320 units toward 0,
        /// clamped at 0. At x = -700 the nearest stop is -576, so the strip animates to -256; at x
        /// = -100 the nearest is -256, +320 gives 64, clamped to 0, which hides the left arrow.
        /// </summary>
        private void onLeftArrowClicked(object sender, RoutedEventArgs e)
        {
            var ptDelta0 = ui_hourStack.TranslatePoint(new Point(0, 0), ui_scrollContainer);
            double curx = ptDelta0.X;
            double leftPoints = leftArrowPoints.OrderBy(v => Math.Abs(v - curx)).First();
            double endx = leftPoints + 320;
            if (endx > 0)
            {
                endx = 0;
            }
            check(endx);
            beginHourStackAnim(curx, endx);
        }
        /// <summary>
        /// Shows the arrows for an offset: at 0 or more only the right arrow, at -1216 or less only
        /// the left arrow, and both in between.
        /// </summary>
        private void check(double x)
        {
            if (x >= 0)
            {
                ui_leftArrow.Visibility = Visibility.Collapsed;
                ui_rightArrow.Visibility = Visibility.Visible;
            }
            else if (x <= -1216)
            {

                ui_rightArrow.Visibility = Visibility.Collapsed;
                ui_leftArrow.Visibility = Visibility.Visible;
            }
            else
            {
                ui_leftArrow.Visibility = Visibility.Visible;
                ui_rightArrow.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Mirror of the left arrow: at x = -300 the nearest right stop is -320, so the strip moves
        /// to -640; from -960 the result -1280 is clamped to -1216.
        /// </summary>
        private void onRightArrowClicked(object sender, RoutedEventArgs e)
        {
            var ptDelta0 = ui_hourStack.TranslatePoint(new Point(0, 0), ui_scrollContainer);
            double curx = ptDelta0.X;
            double rightPoints = rightArrowPoints.OrderBy(v => Math.Abs(v - curx)).First();
            double endx = rightPoints - 320;
            if (endx < -1216)
            {
                endx = -1216;
            }
            check(endx);
            beginHourStackAnim(curx, endx);
        }


        /// <summary>
        /// Skips the animation when both offsets fall in the same whole unit. Otherwise it animates
        /// a new MatrixTransform along a straight horizontal path from curx to endx in 0.5 s, which
        /// replaces any transform left by dragging.
        /// </summary>
        private void beginHourStackAnim(double curx, double endx)
        {
            var endxfloor = Math.Floor(endx);
            var curfloor = Math.Floor(curx);
            if (endxfloor == curfloor)
            {
                return;
            }
            PathGeometry p = new PathGeometry();
            PathFigure f = new PathFigure();
            f.StartPoint = new Point(curx, 0);
            LineSegment ls = new LineSegment();
            ls.Point = new Point(endx, 0);
            f.Segments.Add(ls);
            p.Figures.Add(f);
            p.Freeze();
            MatrixAnimationUsingPath mapanim = new MatrixAnimationUsingPath();
            mapanim.PathGeometry = p;
            mapanim.Duration = TimeSpan.FromSeconds(0.5);
            var mt = new MatrixTransform();
            ui_hourStack.RenderTransform = mt;
            mt.BeginAnimation(MatrixTransform.MatrixProperty, mapanim);

        }

        /// <summary>
        /// Fixed screen x used for the change-city dialog when the UI language is Arabic.
        /// </summary>
        private readonly int arabicMirrorLocationX = 24;
        /// <summary>
        /// Uses Dispatcher.Invoke, so a caller on a worker thread waits while the UI thread scrolls
        /// the strip back to offset 0 and shows only the right arrow.
        /// </summary>
        public void resetHoursScrollView(int idx)
        {
            this.Dispatcher.Invoke(() =>
            {
                var ptDelta0 = ui_hourStack.TranslatePoint(new Point(0, 0), ui_scrollContainer);
                double curx = ptDelta0.X;
                check(0);
                beginHourStackAnim(curx, 0);
            });
        }

        /// <summary>
        /// 大卡片左键点击响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnLeftButtonClick(object sender, RoutedEventArgs e)
        {
            reportClick();
        }
        /// <summary>
        /// Reports the flash event only once until setIsOutView clears isFlash, so repeated flashes
        /// while in view send one report.
        /// </summary>
        public void reportFlash()
        {
            if(!isFlash)
            {
                NS_CardTools.IPC_Base.report("E001", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID, BigData.GetType1(CardType), "", "", "weather flash");
                isFlash = true;
            }
        }
        public void setIsOutView()
        {
            isFlash = false;
        }
        public void reportClick()
        {
            NS_CardTools.IPC_Base.report("A004", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID, BigData.GetType1(CardType), "", "", "weather clicked");
        }
        /// <summary>
        /// Snap stops for the arrow buttons. Each left stop plus 320 and each right stop minus 320
        /// gives the next target, with targets kept between 0 and -1216.
        /// </summary>
        private readonly double[] leftArrowPoints = { -256, -576, -896, -1216 };
        private readonly double[] rightArrowPoints = { 0, -320, -640, -960 };

        /// <summary>
        /// Moves the strip by offsetx during a touch drag. The arrows are updated from the position
        /// before the move, and the move is dropped when the strip is already at 0 and is dragged
        /// right, or already at -1216 and is dragged left.
        /// </summary>
        private void manipulateDelta(double offsetx)
        {               
            var uie = ui_hourStack;          

            var currentPoint = ((MatrixTransform)uie.RenderTransform).Matrix;
            var centerPoint = new Point(uie.ActualWidth / 2, uie.ActualHeight / 2);
            centerPoint = currentPoint.Transform(centerPoint);
            currentPoint.Translate(offsetx, 0);
            var ptDelta0 = uie.TranslatePoint(new Point(0, 0), ui_scrollContainer);
            var deltax = ptDelta0.X;

            check(deltax);
            if (deltax >= 0 && offsetx > 0)
            {
                return;
            }
            if (deltax <= -1216 && offsetx < 0)
            {
                return;
            }

            var matrixTransform = new MatrixTransform(currentPoint);
            uie.RenderTransform = matrixTransform;
        }
        /// <summary>
        /// Ignores moves until a TouchDown has recorded a start point. Each move converts the
        /// previous and current points, stores the current one for the next event, and passes their
        /// horizontal difference to manipulateDelta.
        /// </summary>
        private void Ui_hourStack_TouchMove(object sender, TouchEventArgs e)
        {
            if (m_curTouchPoint == null)
            {
                return;
            }
            var currentTouchPoint = e.GetTouchPoint(ui_scrollContainer);


            var previousTouchPoint = m_curTouchPoint.Position;

            var point = currentTouchPoint.Position;
            previousTouchPoint = ui_hourStack.TranslatePoint(previousTouchPoint, ui_scrollContainer);
            point = ui_hourStack.TranslatePoint(point, ui_scrollContainer);
            m_curTouchPoint = currentTouchPoint;
            var offsetx = point.X - previousTouchPoint.X;
            manipulateDelta(offsetx);
        }

        private void Ui_hourStack_TouchDown(object sender, TouchEventArgs e)
        {
            m_curTouchPoint = e.GetTouchPoint(ui_scrollContainer);
        }
        TouchPoint m_curTouchPoint = null;
        /// <summary>
        /// Forces a refresh through WeatherData with the extra flag set, then restarts the timer so
        /// the next automatic refresh comes five minutes later; it returns true whether or not the
        /// query succeeds.
        /// </summary>
        public override bool RefreshData()
        {
            m_log.Info("GlobalRefresh Excute!");
            WeatherData.onRequestTimeout(m_address, (IRefreshUI)this, m_data, m_bgw,true);
            if (m_timer!=null)
            {
                m_timer.Stop();
                m_timer.Start();
            }
            return true;
        }
        bool m_preloadOpen;
        /// <summary>
        /// Worker handed to WeatherData.run_qryWeather for each query; Dispose detaches its
        /// handlers and drops it.
        /// </summary>
        BackgroundWorker m_bgw;
        const int m_weatherItemWidth = 64;
        const double m_animDuration = 0.5;
    }
}
