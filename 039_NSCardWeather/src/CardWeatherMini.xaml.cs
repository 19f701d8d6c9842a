/*
 * Runs a WPF weather card that shows the current sky, alert colors and air quality for a stored
 * address, and lets the user change that address. The constructor shows a loading overlay and
 * queues a weather query, whose result goes to SaveData. In the change-city popup, picking a list
 * entry relabels the close button as Confirm. Closing it with that label calls changeCity, which
 * rebuilds m_address from the static city list and queries again. The location button instead
 * queries with the physical-position flag set. setCurSky and changeTodayInfo read the first item
 * of m_templateContent to pick the sky image, background and air-quality text.
 */
using log4net;
using NS_CardTools;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace NS_CardWeather
{
    /// <summary>
    /// CardWeatherMini implements this and passes itself as m_ui in every ParaQryWeather it builds.
    /// </summary>
    public interface IRefreshUI
    {
        void showConnectNetwork();
        void SaveAddress(Address address);
        void SaveData(UIData data);
        void resetHoursScrollView(int idx = 0);
    }

    public partial class CardWeatherMini : Card, IRefreshUI
    {
        #region Public Method
        public void SaveData(UIData data)
        {

        }

        public void resetHoursScrollView(int idx = 0)
        {

        }
        #endregion
        /// <summary>
        /// InitializeComponent must run first, because every later step touches ui_ elements it
        /// creates.
        /// </summary>
        public CardWeatherMini()
        {
            InitializeComponent();

            ParaQryWeather para = new ParaQryWeather();
            para.m_address = m_address;
            para.m_ui = this;
            para.m_checkByPhysicalPosition = false;
            para.m_data = new UIData();
            // InvokeAsync always queues the lambda on the dispatcher, so the constructor finishes
            // before the awaited query result reaches SaveData.
            Dispatcher.InvokeAsync(async () => SaveData(await new WeatherData().QueryWeather(para, WeatherData.WeatherPriority.Medium)));

            ui_lineEidtCity.TextChanged += onLineEditCityTextChanged;

            //先用预加载，相当于初始化
            openPreloadStyle();

            //改成多语言后，必须调用下列函数才能初始化
            ui_PopupCloseButton.SetResourceReference(Button.ContentProperty, "IDS_Weather_Cancel");

            // The timer has a 1000 ms interval and AutoReset is left at its default, so Elapsed
            // repeats every second on a thread-pool thread, not the UI thread.
            m_timer.Elapsed += new System.Timers.ElapsedEventHandler(onRequestTimeout);
            m_timer.Start();

            m_cardID = "CardWeatherMedium";
        }

        void onRequestTimeout(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        #region Private Method

        #region Weather Change city

        /// <summary>
        /// This list is static, so every card instance shares it. SaveCityList refills it and
        /// changeCity reads one entry from it.
        /// </summary>
        private static List<CityListItemCity> m_cityInfoList = new List<CityListItemCity>();
        public void checkCurrentSearchWord(string key) { }
        public void showQryCityBusy() { }

        #endregion
        private void openPreloadStyle()
        {
            m_preloadOpen = true;
            ui_preload.Visibility = Visibility.Visible;
        }

        private void closePreloadStyle()
        {
            // The flag makes repeated calls harmless: only the first call after openPreloadStyle
            // collapses the overlay.
            if (!m_preloadOpen)
            {
                return;
            }
            m_preloadOpen = false;
            ui_preload.Visibility = Visibility.Collapsed;
        }

        public void showConnectNetwork()
        {
            // This swaps the loading overlay for the no-data panel, but m_preloadOpen stays true.
            ui_preload.Visibility = Visibility.Collapsed;
            ui_noData.Visibility = Visibility.Visible;
        }

        void setCurSky(WeatherTemplateContentItem item)
        {
            WeatherData.SkyCondition conditionItem = WeatherData.SkyCondition.Unkown;
            // The catch covers a null item or condition, since Enum.ToObject accepts undefined
            // numeric values. On failure the image and background stay as they were.
            try
            {
                long curSkyCode = item.condition.weatherid;
                // 天氣
                conditionItem = (WeatherData.SkyCondition)Enum.ToObject(typeof(WeatherData.SkyCondition), curSkyCode);
            }
            catch
            {
                m_log.Warn("condition is null");
                return;
            }

            string imageUrl = WeatherData.getWeatherImage(item);
            // The string from getWeatherImage is parsed as an absolute URI.
            ui_curSky.Source = new BitmapImage(new Uri(imageUrl, UriKind.Absolute));

            bool isDay = false;
            bool isAlert = false;
            {
                try
                {
                    // An alert counts only when the first alert has both a non-empty levelName and
                    // a non-empty TypeName. For example, a levelName of "" with any TypeName gives
                    // isAlert = false.
                    WeatherTemplateContentItemAlert[] alert = m_templateContent.items[0].alert;
                    if (alert == null || alert.Length == 0)
                        isAlert = false;
                    else
                    {
                        string alertColor = alert[0].levelName;
                        string alertCaption = alert[0].TypeName;
                        if (alertColor.Length > 0 && alertCaption.Length > 0)
                            isAlert = true;
                        else
                            isAlert = false;
                    }
                }
                catch
                {
                    // If items or alert fields cannot be read, the background falls back to night
                    // with no alert, and the hourly lookup is skipped.
                    this.Background = WeatherData.getBackground(conditionItem, false, false);
                    m_log.Warn("cannot access items[0] in setCurSky");
                    return;
                }

                try
                {
                    // Isdaynight is negated: true in the first hourly entry means night, so isDay
                    // becomes false.
                    isDay = !m_templateContent.items[0].hourlys.hourlyweathers[0].Isdaynight;
                }
                catch
                {
                    this.Background = WeatherData.getBackground(conditionItem, false, false);
                    m_log.Warn("cannot access hourlyweathers[0].isdaynight in setCurSky");
                    return;
                }
            }
            // This is reached only when both lookups succeeded, so the background combines the
            // condition, the day flag and the alert flag.
            this.Background = WeatherData.getBackground(conditionItem, isDay, isAlert);
        }
        private Address m_address = new Address();
        WeatherRes m_resData = new WeatherRes();
        ILog m_log = Log.getLog("logger_weather");
        public WeatherTemplateContent m_templateContent = new WeatherTemplateContent();

        System.Timers.Timer m_timer = new System.Timers.Timer(1000.0);
        private System.ComponentModel.BackgroundWorker m_bgw;
        private bool m_preloadOpen;

        #region Event Handler
        void onChangeCityClicked(object sender, RoutedEventArgs e)
        {
            // Opening the popup with an empty search box means the close button keeps its Cancel
            // label until a list item is picked.
            ui_changeCityDialog.IsOpen = true;
            ui_lineEidtCity.Text = "";
        }
        void onRemoveThisClicked(object sender, RoutedEventArgs e)
        {
            CardPanel.DeleteCard(this);
        }
        void onLocationBtnClicked(object sender, RoutedEventArgs e)
        {
            ui_changeCityDialog.IsOpen = true;
            ui_lineEidtCity.Text = "";
        }

        protected override void OnLeftButtonClick(object sender, RoutedEventArgs e)
        {
            // This passes an empty string and false to GlobalTools.browse.
            NS_CardTools.GlobalTools.browse("", false);
        }
        private void onBorderMouseEnter(object sender, MouseEventArgs e)
        {
            Brush brush = this.Background;
            // The background is null until a brush has been assigned, for example by setCurSky.
            if (brush == null)
            {
                return;
            }
            // On hover the current brush is dimmed to 0.9 and reassigned. onBorderMouseLeave
            // restores it to 1.0.
            brush.Opacity = 0.9;
            this.Background = brush;
        }

        private void onBorderMouseLeave(object sender, MouseEventArgs e)
        {
            Brush brush = this.Background;
            if (brush == null)
            {
                return;
            }
            brush.Opacity = 1.0;
            this.Background = brush;
        }

        private void onBorderPreKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ui_contextMenu.IsOpen = false;
                return;
            }
        }
        #endregion

        void changeTodayInfo()
        {
            var dt = DateTime.Now;
            string today = dt.ToLongDateString();
            try
            {
                // SetResourceReference binds the text dynamically to the resource id from
                // getAQITxtID, so it follows a language switch. Any missing link in items[0].aqi
                // is only logged.
                ui_airInfo.SetResourceReference(TextBlock.TextProperty, WeatherData.getAQITxtID(m_templateContent.items[0].aqi.aqivaluetext));
            }
            catch
            {
                m_log.Warn("cannot get air condition info");
            }
        }

        //色彩8规范设置alert区域颜色
        void setAlertRegionStyle(int color)
        {
            // Levels 4, 3, 2 and 1 map to red, orange, yellow and blue backgrounds. Yellow gets
            // dark brown text and the others white. Any other value leaves the current colors
            // unchanged.
            if (color == 4)
            {//red
                var c1 = System.Windows.Media.Color.FromRgb(199, 55, 39);
                ui_alertRegion.Background = new System.Windows.Media.SolidColorBrush(c1);

                var c2 = System.Windows.Media.Color.FromRgb(255, 255, 255);
                ui_alertInfo.Foreground = new System.Windows.Media.SolidColorBrush(c2);
            }
            else if (color == 3)
            {//orange
                var c1 = System.Windows.Media.Color.FromRgb(221, 107, 75);
                ui_alertRegion.Background = new System.Windows.Media.SolidColorBrush(c1);

                var c2 = System.Windows.Media.Color.FromRgb(255, 255, 255);
                ui_alertInfo.Foreground = new System.Windows.Media.SolidColorBrush(c2);
            }
            else if (color == 2)
            {//yellow
                var c1 = System.Windows.Media.Color.FromRgb(255, 225, 110);
                ui_alertRegion.Background = new System.Windows.Media.SolidColorBrush(c1);

                var c2 = System.Windows.Media.Color.FromRgb(111, 54, 0);
                ui_alertInfo.Foreground = new System.Windows.Media.SolidColorBrush(c2);
            }
            else if (color == 1)
            {//blue
                var c1 = System.Windows.Media.Color.FromRgb(19, 113, 210);
                ui_alertRegion.Background = new System.Windows.Media.SolidColorBrush(c1);

                var c2 = System.Windows.Media.Color.FromRgb(255, 255, 255);
                ui_alertInfo.Foreground = new System.Windows.Media.SolidColorBrush(c2);
            }
        }

        private void SaveCityList(ParaQryCityList para)
        {
            int nHour = 0;
            try
            {
                // Reading the count inside try means a missing items array or citys array returns
                // early and leaves the previous list intact. An empty array does the same through
                // the next check.
                nHour = para.m_templateContent.items[0].citys.Count();
            }
            catch
            {
                return;
            }
            if (nHour <= 0)
            {
                return;
            }

            m_cityInfoList.Clear();
            CityListItemCity[] city = para.m_templateContent.items[0].citys;
            // Capacity is set only after Clear, because setting it below the current Count would
            // throw.
            m_cityInfoList.Capacity = nHour;
            for (int i = 0; i < nHour; i++)
            {
                // Only country, citycode, administrativearea and localizedname are copied into
                // fresh objects.
                CityListItemCity info = new CityListItemCity();
                info.country = (city[i]).country;
                info.citycode = (city[i]).citycode;
                info.administrativearea = (city[i]).administrativearea;
                info.localizedname = (city[i]).localizedname;
                m_cityInfoList.Add(info);
            }
        }
        /// <summary>
        /// changeCity reads the city-list entry at this index.
        /// </summary>
        int m_curSelectionIdx = 0;
        private async void changeCity()
        {
            // The icon switches to manual even when the method returns early below.
            refreshLocationIcon(false);

            string key = ui_lineEidtCity.Text;
            // The typed text only gates the query. The address itself comes from the list entry,
            // not from the text.
            if (key.Length <= 0)
            {
                return;
            }
            // Each field has its own try, so a missing country or area becomes "" without losing
            // the city. If the list is empty, all three reads throw, the city ends up "", and the
            // method returns before querying.
            try
            {
                m_address.country = m_cityInfoList[m_curSelectionIdx].country.localizedname;
            }
            catch
            {
                m_address.country = "";
            }

            try
            {
                m_address.province = m_cityInfoList[m_curSelectionIdx].administrativearea.localizedname;
            }
            catch
            {
                m_address.province = "";
            }

            try
            {
                m_address.city = m_cityInfoList[m_curSelectionIdx].localizedname;
            }
            catch
            {
                m_address.city = "";
            }

            // District and Ip are cleared so parts of an earlier location do not carry into the
            // new query.
            m_address.district = "";

 

            if (m_address.city == "")
            {
                return;
            }
            m_address.Ip = "";
            ParaQryWeather para = new ParaQryWeather();
            para.m_address = m_address;
            para.m_ui = this;
            // This is false here, unlike onRefreshLocationClicked, which sets it to true for the
            // same m_address.
            para.m_checkByPhysicalPosition = false;
            para.m_data = new UIData();
            SaveData(await new WeatherData().QueryWeather(para, WeatherData.WeatherPriority.Medium));
        }

        private void onLineEditCityTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        void refreshLocationIcon(bool auto)
        {
            // Each state sets a white and a black variant, one for each of the two icon elements.
            if (auto)
            {
                ui_locationIcon1.Source =
                        new BitmapImage(
                        new Uri(@"pack://application:,,,/DllCardWeather;component/Resources/images/weather/auto_white.png", UriKind.Absolute));

                ui_locationIcon2.Source =
                        new BitmapImage(
                        new Uri(@"pack://application:,,,/DllCardWeather;component/Resources/images/weather/auto_black.png", UriKind.Absolute));
            }
            else
            {
                ui_locationIcon1.Source =
                        new BitmapImage(
                        new Uri(@"pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_white.png", UriKind.Absolute));

                ui_locationIcon2.Source =
                        new BitmapImage(
                        new Uri(@"pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_black.png", UriKind.Absolute));
            }

        }

        private async void onRefreshLocationClicked(object sender, RoutedEventArgs e)
        {
            refreshLocationIcon(true);

            // The popup is closed before the query, so Ui_changeCityDialog_Closed removes the
            // window blur right away.
            ui_changeCityDialog.IsOpen = false;

            ParaQryWeather para = new ParaQryWeather();
            para.m_address = m_address;
            para.m_ui = this;
            para.m_checkByPhysicalPosition = true;
            para.m_data = new UIData();
            SaveData(await new WeatherData().QueryWeather(para, WeatherData.WeatherPriority.Medium));
        }

        private void Ui_listViewCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListViewItem item = ui_listViewCity.SelectedItem as ListViewItem;
            if (item == null)
            {
                return;
            }
            // The Confirm label set here is what onCityChangeCloseClicked checks before calling
            // changeCity.
            ui_lineEidtCity.Text = item.Content.ToString();
            ui_PopupCloseButton.SetResourceReference(Button.ContentProperty, "IDS_Weather_Confirm");
        }

        public void showCityQryNoRes()
        {
        }

        public void showCityQryNetErr()
        {
        }

        private void onCityChangeCloseClicked(object sender, RoutedEventArgs e)
        {
            ui_changeCityDialog.IsOpen = false;

            // The button's content is compared with the resolved resource string. Only a match,
            // meaning a list item was picked, triggers changeCity. changeCity is async void and is
            // not awaited.
            if (ui_PopupCloseButton.Content.ToString() == GlobalTools.GetResourceValue("IDS_Weather_Confirm").ToString())
            {
                changeCity();
            }
            // The label is reset to Cancel after every close, so the next opening starts as a
            // plain cancel.
            ui_PopupCloseButton.SetResourceReference(Button.ContentProperty, "IDS_Weather_Cancel");
        }

        private void onChangeCityDialogMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-down as handled stops it from routing further up the element tree
            // from the popup.
            e.Handled = true;
        }

        private void Ui_changeCityDialog_Opened(object sender, EventArgs e)
        {
            Window window = ControlTools.FindVisualParent<Window>(this, true) as Window;
            if (window == null)
            {
                return;
            }
            // The whole window is blurred with radius 30 while the popup is open.
            // Ui_changeCityDialog_Closed clears the effect.
            BlurEffect ef = new BlurEffect();
            ef.Radius = 30;
            window.Effect = ef;

            UIElement panel = ControlTools.FindVisualParent<Panel>(this, true) as UIElement;
            Point p1 = this.TranslatePoint(new Point(0, 0), panel);
            // p1 is the card's position inside its nearest Panel ancestor. For example, a card at
            // X = 500 gives an offset of -500 + 320 = -180.
            ui_changeCityDialog.HorizontalOffset = -p1.X + 320;
        }

        private void Ui_changeCityDialog_Closed(object sender, EventArgs e)
        {
            Window window = ControlTools.FindVisualParent<Window>(this, true) as Window;
            if (window == null)
            {
                return;
            }
            window.Effect = null;
        }

        public void SaveAddress(Address addr)
        {
        }

        public override BitmapImage GetCardpPreview()
        {
            // This returns a fixed packaged image for the card preview.
            return new BitmapImage(new Uri(@"pack://application:,,,/DllCardWeather;component/Resources/images/mini_perview.png"));
        }
        #endregion

        #region Update from ui
        public void refresh(ParaQryCityList para)
        {
        }
        #endregion

        private void onContextMenuOpened(object sender, RoutedEventArgs e)
        {
            Point p1 = ui_contextMenu.PointToScreen(new Point(0, 0));
            Point p2 = this.PointToScreen(new Point(0, 0));
            // If the menu's left edge on screen lies left of the card's left edge, the menu is
            // shifted right by its own Width.
            if (p1.X < p2.X)
            {
                ui_contextMenu.HorizontalOffset = ui_contextMenu.Width;
            }
        }
    }

    /// <summary>
    /// CardWeatherMini has public members matching each of these, but its declaration lists only
    /// Card and IRefreshUI.
    /// </summary>
    public interface IUpdate_QryCityList
    {
        void refresh(ParaQryCityList para);
        void showCityQryNoRes();
        void showCityQryNetErr();
        void showQryCityBusy();
        void checkCurrentSearchWord(string lastKeyWord);
    }
}
