/*
 * Runs the large weather card. On construction it builds a UIData and either queries the weather
 * or, when offline, shows cached data. After that it refreshes on a five-minute timer and when the
 * network comes back. City choices arrive through the CityChanged event of the ChangeCityDialogVM
 * found in ViewModelManager under "CityChanged": an address with a city selects a manual query,
 * and anything else selects an IP query. Queries go through TaskQueryWeatherDataAsync or
 * TaskReadOldWeatherDataAsync, which pass the shared m_address and m_data to WeatherData and swap
 * in the UIData that comes back. The view is reached through the static
 * CardWeatherLarge.g_cardWeatherLarge, and closing the main window runs Dispose.
 */
using log4net;
using NS_CardTools;
using NS_CardWeather.Views;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace NS_CardWeather.ViewModels
{
    public class CardWeatherLargeVM:BindableBase,ITranslate,IDisposable
    {
        /// <summary>
        /// UpdateWeatherDate replaces this object as a whole and Dispose sets it to null.
        /// InitWeatherCard also replaces it, so the initializer's instance is discarded.
        /// </summary>
        public UIData m_data { get; set; } = new UIData();
        /// <summary>
        /// The same instance is handed by reference to every ParaQryWeather.
        /// QueryWeatherDataByAddress overwrites its fields in place instead of creating a new
        /// Address.
        /// </summary>
        public Address m_address = new Address();
        private ILog m_log = Log.getLog("logger_weather");
        /// <summary>
        /// The interval is in milliseconds: 300000 ms = 300 s = 5 minutes. Elapsed is raised on a
        /// thread-pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer m_timer = new System.Timers.Timer(300000);//天气5分钟刷新一次
        /// <summary>
        /// One dialog instance is kept and reused for every show. ShowChangeCityDialog only moves
        /// it and shows it again.
        /// </summary>
        private ChangeCityDialog m_changeCityDialog = new ChangeCityDialog();
        /// <summary>
        /// A fixed screen X, used in place of the card's own position when the current language
        /// starts with "ar". It is divided by the DPI scale like a measured position.
        /// </summary>
        private int arabicMirrorLocationX = 24;

        #region 命令

        public DelegateCommand UserControl_Loaded { get; set; }
        void Loaded()
        {
        }

        public DelegateCommand LocationBtn_Clicked { get; set; }
        void LocationBtnClicked()
        {
            ShowChangeCityDialog();
        }

        public DelegateCommand ChangeCityBtn_Clicked { get; set; }
        void ChangeCityBtnClicked()
        {
            ShowChangeCityDialog();
        }

        public DelegateCommand RemoveWeatherCardBtn_Clicked { get; set; }
        void RemoveWeatherCardBtnClicked()
        {
            // 大数据统计：删除天气卡片 108200202_xx
            IPC_Base.report("A005", "10", "02", "02_" + CardWeatherLarge.g_cardWeatherLarge.m_slotID.ToString("D2"), CardWeatherLarge.g_cardWeatherLarge.m_cardID, BigData.GetType1(CardWeatherLarge.g_cardWeatherLarge.CardType), "", "", "rmv weather clicked", "");
            // The usage report is sent first, while the global card instance still holds its slot
            // and card IDs. Then the card is removed from the panel.
            NS_Controls.CardPanel.DeleteCard(CardWeatherLarge.g_cardWeatherLarge);
        }
        #endregion


        #region 构造函数析构函数
        /// <summary>
        /// The commands are created first. InitWeatherCard then starts the timer and the first
        /// query. The dialog subscription comes last.
        /// </summary>
        public CardWeatherLargeVM()
        {
            UserControl_Loaded = new DelegateCommand(Loaded);

            LocationBtn_Clicked = new DelegateCommand(LocationBtnClicked);
            ChangeCityBtn_Clicked  = new DelegateCommand(ChangeCityBtnClicked);
            RemoveWeatherCardBtn_Clicked = new DelegateCommand(RemoveWeatherCardBtnClicked);

            InitWeatherCard();

            // If no view model is registered under this key, or it is not a ChangeCityDialogVM,
            // the card never learns about city changes.
            var vm = ViewModelManager.GetByKey("CityChanged") as ChangeCityDialogVM;
            if (vm != null)
            {
                vm.CityChanged += VmOnCityChanged;
            }
        }
        private void InitWeatherCard()
        {
            // The data is replaced before the timer and queries start, so they all work on this
            // fresh object with the network and preload panels hidden.
            m_data = new UIData();
            m_data.m_connectNetVisible = Visibility.Collapsed;
            m_data.m_preloadVisible = Visibility.Collapsed;
            m_data.m_locIcon1 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_white.png";

            // The timer starts before the first query, so the first automatic refresh comes five
            // minutes after construction, whatever the first query returns.
            m_timer.Elapsed += onRequestTimeout;
            m_timer.Start();

            // Online, the default arguments select Medium priority. Offline, the card shows the
            // cached result.
            if (CheckNetworkState.getNetConnected())
            {
                TaskQueryWeatherDataAsync();
            }
            else
            {
                //显示上次的缓存数据
                TaskReadOldWeatherDataAsync();
                m_log.Info("Network not connected ,show old data");
            }

            // These three subscriptions are removed again in Dispose.
            GlobalTools.NetworkAvailabilityChanged += onNetworkAvailableChanged;
            GlobalTools.MainWindowClosing += onMainWinodwClosing;
            GlobalTools.SleepAllHandler += OnSleep;
            // The icon follows the saved AutoPosit flag and overrides the manual icon set above.
            RefreshLocationIcon(RegeditConfigData.getInstance().AutoPosit);
        }
        private void VmOnCityChanged(object sender, CityChangedEventArgs e)
        {
            Address addr = e.Address;
            // RefreshLocationBtnClicked sends an Address without a city, so it lands in the IP
            // branch.
            if (addr !=null && !string.IsNullOrEmpty(addr.city))
            {
                //按城市查询
                QueryWeatherDataByAddress(addr);
            }
            else
            {
                //按IP查询
                QueryWeatherDataByIP();
            }
        }
        #endregion

        /// <summary>
        /// The texts are re-read from the resource IDs kept in m_data. m_sunny is overwritten
        /// first, so repeated calls do not pile up air-quality suffixes.
        /// </summary>
        public void RefreshLanguage()
        {
            string ReStr = GlobalTools.GetResourceValue(m_data.m_sunnyID) as string;
            m_data.m_sunny = ReStr;
            if (m_data.m_air != null && m_data.m_air.Length > 0)
            {
                ReStr = GlobalTools.GetResourceValue(m_data.m_airID) as string;
                m_data.m_air = ReStr;

                // Example: in a zh language the result is the weather text, then the AirQuality
                // label, then the air text. In any other language it is the weather text, a space,
                // then the air text. With m_air empty, only the weather text is refreshed.
                string TmpSt = "";
                //根据语言来区分空气质量间隔
                if (GlobalTools.g_currentLanguage != null &&
                    GlobalTools.g_currentLanguage.StartsWith("zh"))
                {
                    //中文用:线隔开
                    TmpSt = GlobalTools.GetResourceValue("IDS_Weather_AirQuality").ToString() + m_data.m_air;
                }
                else
                {
                    //非中文用空格隔开
                    TmpSt = " " + m_data.m_air;
                }

                m_data.m_sunny += TmpSt;
            }
        }
        public void ResetHoursScrollView(int idx)
        {
            CardWeatherLarge.g_cardWeatherLarge.ResetHoursScrollView(idx);
        }

        /// <summary>
        /// Called when the main window closes. The city handler stays subscribed; m_log
        /// and m_timer become null, so handlers that run later must not rely on them.
        /// </summary>
        public void Dispose()
        {
            GlobalTools.NetworkAvailabilityChanged -= onNetworkAvailableChanged;
            GlobalTools.MainWindowClosing -= onMainWinodwClosing;
            GlobalTools.SleepAllHandler -= OnSleep;
            m_timer.Stop();
            m_timer = null;
            m_data = null;
            m_log = null;
            WeatherData.sm_log = null;
        }

        private void onNetworkAvailableChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The static flag is also read by onRequestTimeout, so timer refreshes pause while the
            // network is down.
            WeatherData.sm_netAvailable = e.IsAvailable;

            //断网则停止刷新,等待下次连接网络一定会刷
            bool isAvailable = e.IsAvailable;
            if (!isAvailable)
            {
                m_log.Warn("Internet is disconnected");
                return;
            }
            //内网通了
            m_log.Info("internet reconnected , qry weather");

            //延时一下,用异步刷新不知道会不会存在并发
            Thread.Sleep(2000);
            // isNetChanged = true selects Low priority.
            TaskQueryWeatherDataAsync(false, true);
        }

        public void onMainWinodwClosing(object sender, EventArgs e)
        {            
            Dispose();
        }

        public void OnSleep(object sender, EventArgs args)
        {
            // After Dispose m_timer is null, hence the check. A sleep only stops periodic refresh;
            // it does not clear any data.
            if (m_timer != null)
                m_timer.Stop();         
        }

        #region 切换地址对话框

        /// <summary>显示修改城市对话框</summary>
        public void ShowChangeCityDialog()
        {
            //获取父窗口,然后设置父窗口为blur
            Window win = ControlTools.FindVisualParent<Window>(CardWeatherLarge.g_cardWeatherLarge, true) as Window;

            // When the card has a parent window, that window is blurred with radius 50 and the
            // dialog is placed at the card's top-left corner. Without a parent window the dialog
            // is shown at its previous position.
            if (win != null)
            {
                BlurEffect blur = new BlurEffect();
                blur.Radius = 50;
                win.Effect = blur;
                double X = CardWeatherLarge.g_cardWeatherLarge.PointToScreen(new Point(0, 0)).X;

                if(GlobalTools.g_currentLanguage != null &&
                   GlobalTools.g_currentLanguage.StartsWith("ar"))
                {
                    X = arabicMirrorLocationX;
                }
                else
                {
                    X = CardWeatherLarge.g_cardWeatherLarge.PointToScreen(new Point(0, 0)).X;
                }
                
                double Y = CardWeatherLarge.g_cardWeatherLarge.PointToScreen(new Point(0, 0)).Y;
                PresentationSource source = PresentationSource.FromVisual(CardWeatherLarge.g_cardWeatherLarge);
                // If the card is not connected to a presentation source, the identity matrix is
                // used: M11 = 1, so the coordinates are left unscaled.
                CompositionTarget ct = source == null ? null : source.CompositionTarget;
                Matrix transformMatrix = ct == null ? Matrix.Identity : ct.TransformToDevice;

                // PointToScreen gives device pixels, while Left/Top take device-independent units.
                // Example: at 150% scaling M11 = 1.5, so a screen X of 300 becomes Left 200, and
                // the Arabic X of 24 becomes 16.
                double X_offset = transformMatrix.M11;//像素独立的偏移
                try
                {
                    X = X / X_offset;
                    Y = Y / X_offset;
                }
                catch
                {
                    X = CardWeatherLarge.g_cardWeatherLarge.PointToScreen(new Point(0, 0)).X;
                    Y = CardWeatherLarge.g_cardWeatherLarge.PointToScreen(new Point(0, 0)).Y;
                }
                m_changeCityDialog.Left = X;
                m_changeCityDialog.Top = Y;
            }
            // The dialog receives the location text currently on the card.
            m_changeCityDialog.ShowCityDialog(m_data.m_location);
        }
        #endregion

        #region 定时器
        /// <summary>定时器超时后自动刷</summary>
        private void onRequestTimeout(object sender, ElapsedEventArgs e)
        {
            //注册的任务执行相关的方法
            bool allClosed = GlobalTools.AllWinClosed();
            WeatherData.sm_log.Info($"onRequestTimeout qry weather,allwindowClosed = {allClosed.ToString()}" +
                    $",net available ={WeatherData.sm_netAvailable.ToString()}");

            // A query runs only when at least one window is open and the network flag is set.
            // isNetChanged = true selects Low priority.
            if (!allClosed && WeatherData.sm_netAvailable)
            {
                TaskQueryWeatherDataAsync(false, true);
            }
        }
        #endregion

        #region 改变定位按钮的图标
        /// <summary>改变定位按钮的图标</summary>
        /// <param name="auto">是否自动定位</param>
        public void RefreshLocationIcon(bool auto)
        {
            if (auto)
            {
                // White icon variants are used on the card; the dialog's RefreshLocationIcon uses
                // black ones.
                m_data.m_locIcon1 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/auto_white.png";
            }
            else
            {
                m_data.m_locIcon1 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_white.png";
            }
        }
        #endregion

        #region 根据IP查询天气数据并显示
        /// <summary>根据ip查询天气数据并显示</summary>
        public void QueryWeatherDataByIP()
        {
            // The flag is set before the query, so ar_paraValue.m_checkByPhysicalPosition is true.
            // It stays set even when offline, so later timer refreshes also use the IP.
            RegeditConfigData.getInstance().AutoPosit = true;
            RefreshLocationIcon(true);

            if (CheckNetworkState.getNetConnected())
            {
                TaskQueryWeatherDataAsync();
                // AutoPosit is still true here, so the automatic icon is applied again.
                RefreshLocationIcon(RegeditConfigData.getInstance().AutoPosit);
            }
            else
            {
                m_log.Info("Network not connected , data not updated after refreshing");
            }
        }
        #endregion

        #region 根据地址查询天气数据并显示
        /// <summary>根据地址查询天气数据并显示</summary>
        public void QueryWeatherDataByAddress(Address address)
        {
            //清除地址
            if (address.city == null || address.city.Length <= 0)
            {
                // An address without a city leaves m_address, the AutoPosit flag and the icon
                // unchanged.
                return;
            }

            m_address.country = address.country;
            m_address.province = address.province;
            m_address.city = address.city;
            // District and Ip are cleared so values from an earlier address do not carry into the
            // new query.
            m_address.district = "";
            m_address.Ip = "";

            // False makes the next ParaQryWeather carry m_checkByPhysicalPosition = false.
            RegeditConfigData.getInstance().AutoPosit = false;
            RefreshLocationIcon(false);

            if (CheckNetworkState.getNetConnected())
            {
                TaskQueryWeatherDataAsync();
            }
            else
            {
                m_log.Info("Network not connected , data not updated after refreshing");
            }
        }
        #endregion

        #region 查询天气数据

        /// <summary>
        /// This is async void: callers continue at once and do not wait for the result. Priority is
        /// High for a global refresh, otherwise Low for a network change or timer tick, otherwise
        /// Medium. Example: the timer's call (false, true) gives Low.
        /// </summary>
        public async void TaskQueryWeatherDataAsync(bool IsGlobalRefresh = false, bool isNetChanged = false)
        {
            ParaQryWeather ar_paraValue = new ParaQryWeather();
            ar_paraValue.m_address = m_address;
            ar_paraValue.m_data = m_data;
            ar_paraValue.m_checkByPhysicalPosition = RegeditConfigData.getInstance().AutoPosit;
      

            WeatherData obj = new WeatherData();
            WeatherData.WeatherPriority priority;

            if(IsGlobalRefresh)
            {
                priority = WeatherData.WeatherPriority.High;
            }
            else if (isNetChanged)
            {
                priority = WeatherData.WeatherPriority.Low;
            }
            else
            {
                priority = WeatherData.WeatherPriority.Medium;
            }

            // The current m_address and m_data go in by reference. The UIData that returns
            // replaces m_data only afterwards, in UpdateWeatherDate.
            UIData data = await obj.QueryWeather(ar_paraValue, priority);

            if (IsGlobalRefresh)
            {
                //刷新时
                WeatherData.sm_log.Info("GlobalRefresh Not Excute!");
                // After a global refresh, the view's IsRefreshing flag is cleared once the query
                // has returned, whatever the result.
                CardWeatherLarge.g_cardWeatherLarge.IsRefreshing = false;
            }
            // A null result leaves the current data shown.
            UpdateWeatherDate(data);
        }

        #endregion

        #region 显示上次的缓存数据
        /// <summary>显示上次的缓存数据</summary>
        public async void TaskReadOldWeatherDataAsync()
        {
            try
            {
                ParaQryWeather ar_paraValue = new ParaQryWeather();
                ar_paraValue.m_address = m_address;
                ar_paraValue.m_data = m_data;
                // If getInstance returns null, ?. and ?? make the flag false.
                ar_paraValue.m_checkByPhysicalPosition = RegeditConfigData.getInstance()?.AutoPosit ?? false;

                UIData data = await WeatherData.ShowOldData(ar_paraValue);
                if (data == null)
                {
                    return;
                }
                UpdateWeatherDate(data);
            }
            catch(Exception ex)
            {
                // Only the failing method is logged, and the card keeps whatever it showed before.
                WeatherData.sm_log.Info($"TaskReadOldWeatherDataAsync erro {ex.TargetSite}");
            }
        }
        #endregion
        private void UpdateWeatherDate(UIData uiData)
        {
            if (uiData == null)
            {
                return;
            }

            // Replaces the whole UIData object instead of changing its fields; the change is
            // raised so the card's bindings move to the new object.
            m_data = uiData;
            RaisePropertyChanged("m_data");
            // The hourly list scrolls back to index 0 for the new data.
            ResetHoursScrollView(0);
        }
    }
}
