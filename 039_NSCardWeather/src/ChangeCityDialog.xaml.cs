/*
 * A modal dialog for choosing the weather city: the user can type a search word, pick a result,
 * tap a popular-city button, or switch back to automatic positioning. Typed text starts a
 * background city-list query through WeatherData, carrying this dialog as the query's m_ui. The
 * public refresh, showQryCityBusy, showCityQryNoRes and showCityQryNetErr methods update the view
 * for a query's outcome by setting visibility flags on the shared UIData, which the tips and the
 * popular-city panel are bound to. A chosen city becomes an Address passed to the large card's
 * qryByAddress, and the AutoPosit setting is saved. Closing only hides the window unless dispose
 * has set m_realQuit.
 */
namespace NS_CardWeather
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using NS_CardTools;
    using NS_Controls;
    using Microsoft.Win32;

    public partial class ChangeCityDialog : Window, IUpdate_QryCityList
    {
        /// <summary>
        /// Passed to WeatherData.run_qryCityList for each search; dispose cancels it if it is busy,
        /// then detaches WeatherData's handlers before dropping it.
        /// </summary>
        private BackgroundWorker m_bgwQryCityList = null;
        /// <summary>
        /// Stays false while the dialog is reused, so onThisClosing turns a close into a hide; only
        /// dispose sets it to true, which lets the window really close.
        /// </summary>
        private bool m_realQuit;
        /// <summary>
        /// 聚焦到listview中的哪条消息
        /// </summary>
        private int m_curSelectionIdx;
        /// <summary>
        /// Set just before the code writes a picked city into the search box, so the TextChanged
        /// event that follows is skipped once instead of starting a new query.
        /// </summary>
        private bool m_addressAutoComplete = false;
        /// <summary>
        /// Starts true and is recomputed only when the display settings change; show reads it only
        /// for the "dirac" client layout.
        /// </summary>
        private bool m_landscape = true;
        /// <summary>
        /// Lower-cased once at construction so that show can match "dirac" regardless of case.
        /// </summary>
        private string m_clientModel = IPC_Base.ClientModel().ToLower();
        #region 成员变量
        /// <summary>
        /// 城市列表
        /// </summary>
        private List<CityListItemCity> sm_cityInfoList = new List<CityListItemCity>();
        /// <summary>
        /// Trimmed text of the last search that was started; it prevents a repeat query for the
        /// same word and lets checkCurrentSearchWord notice that the user kept typing while a query
        /// ran.
        /// </summary>
        public string m_lastSearchWord = "";
        /// <summary>
        /// The window's DataContext and the explicit Source of the four visibility bindings; the
        /// show* methods switch the tips and panel by setting its flags.
        /// </summary>
        public UIData m_data = new UIData();
        #endregion
        /// <summary>
        /// 失去激活时关闭
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Calls the private close, which hides instead of closing, empties the suggestion list
            // and removes the large card's blur.
            this.close();
        }
        #region 构造函数
        public ChangeCityDialog()
        {            
            this.InitializeComponent();
            this.ui_PopupCloseButton.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Weather_Cancel");
            this.Closing += this.onThisClosing;
            this.DataContext = this.m_data;

            // Each binding names m_data as its Source instead of relying on DataContext, and maps
            // one flag each to the no-result tip, the network-error tip, the loading tip and the
            // popular-city panel.
            var binding_noResultTip = new System.Windows.Data.Binding("m_noResTipVisible")
            {
                Source = this.m_data
            };
            this.ui_noResultTip.SetBinding(TextBlock.VisibilityProperty, binding_noResultTip);

            var binding_networkErrTip = new System.Windows.Data.Binding("m_netErrTipVisible")
            {
                Source = this.m_data
            };
            this.ui_networkErrTip.SetBinding(TextBlock.VisibilityProperty, binding_networkErrTip);

            var binding_showLoadingTip = new System.Windows.Data.Binding("m_loadingTipVisible")
            {
                Source = this.m_data
            };
            this.ui_loadingTip.SetBinding(TextBlock.VisibilityProperty, binding_showLoadingTip);

            var binding_popularCity = new System.Windows.Data.Binding("m_popularCityVisible")
            {
                Source = this.m_data
            };
            this.ui_popularCityRect.SetBinding(StackPanel.VisibilityProperty, binding_popularCity);

            // A default that refreshLocationIcon replaces below once AutoPosit has been read.
            this.m_data.m_locIcon2 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_black.png";
            this.showPopularCity();
            this.ui_lineEditCity.TextChanged += this.onSearchBoxTxtChanged;

            WeatherData.sm_log.Info("client model = " + this.m_clientModel);
            refreshLocationIcon(RegeditConfigData.getInstance().AutoPosit);

            // Removed in onThisClosing only when m_realQuit is set, so it stays attached while the
            // dialog is merely hidden.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            // Any language code that starts with "ar" gives a right-to-left layout; a null
            // language gets left to right.
            if (GlobalTools.g_currentLanguage != null && GlobalTools.g_currentLanguage.StartsWith("ar"))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            double cur_hei = System.Windows.SystemParameters.FullPrimaryScreenHeight;
            double cur_wid = System.Windows.SystemParameters.FullPrimaryScreenWidth;
            // Landscape means strictly wider than tall, so a square screen counts as portrait; for
            // example 1920 by 1080 gives true and 1080 by 1920 gives false.
            this.m_landscape = cur_wid > cur_hei;
        }
        #endregion

        #region 接口实现

        private void showCityQryLoading()
        {
            // Each of these five setters writes all four flags, so the last call alone decides
            // which tip or panel shows; here only the loading tip is visible.
            this.m_data.m_loadingTipVisible = Visibility.Visible;
            this.m_data.m_netErrTipVisible = Visibility.Collapsed;
            this.m_data.m_noResTipVisible = Visibility.Collapsed;
            this.m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        public void showCityQryNoRes()
        {
            this.m_data.m_loadingTipVisible = Visibility.Collapsed;
            this.m_data.m_netErrTipVisible = Visibility.Collapsed;
            this.m_data.m_noResTipVisible = Visibility.Visible;
            this.m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        public void showCityQryNetErr()
        {
            this.m_data.m_loadingTipVisible = Visibility.Collapsed;
            this.m_data.m_netErrTipVisible = Visibility.Visible;
            this.m_data.m_noResTipVisible = Visibility.Collapsed;
            this.m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        private void showNothing()
        {
            // Hides all four; refresh uses this while results are being shown in ui_listViewCity.
            this.m_data.m_loadingTipVisible = Visibility.Collapsed;
            this.m_data.m_netErrTipVisible = Visibility.Collapsed;
            this.m_data.m_noResTipVisible = Visibility.Collapsed;
            this.m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        private void showPopularCity()
        {
            this.m_data.m_loadingTipVisible = Visibility.Collapsed;
            this.m_data.m_netErrTipVisible = Visibility.Collapsed;
            this.m_data.m_noResTipVisible = Visibility.Collapsed;
            this.m_data.m_popularCityVisible = Visibility.Visible;
        }
        private void onSearchBoxTxtChanged(object sender, TextChangedEventArgs e)
        {
            //程序设置文本框的文本时触发的事件
            if (this.m_addressAutoComplete)
            {
                // Cleared at once so only that one programmatic change is skipped; the next edit
                // by the user searches normally.
                this.m_addressAutoComplete = false;
                return;
            }

            // Because the word is trimmed, adding or removing spaces around it does not start a
            // new query.
            var curWord = this.ui_lineEditCity.Text.Trim();
            if (this.m_lastSearchWord == curWord)
            {
                return;
            }

            this.m_lastSearchWord = curWord;
            // Emptying the box clears the stored results, restores the Cancel caption and returns
            // to the popular-city view without a query.
            if ((this.m_lastSearchWord == null) || (this.m_lastSearchWord.Length <= 0))
            {
                this.sm_cityInfoList.Clear();
                this.ui_listViewCity.Visibility = Visibility.Collapsed;
                this.ui_PopupCloseButton.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Weather_Cancel");
                this.showPopularCity();
                return;
            }

            this.showCityQryLoading();
            var para = new ParaQryCityList();
            para.m_keyword = this.m_lastSearchWord;
            para.m_ui = this;
            // The loading tip was already shown above; when offline it is replaced at once by the
            // network-error tip.
            if (CheckNetworkState.getNetConnected() == true)
            {
                WeatherData.run_qryCityList(this.m_bgwQryCityList, para);
            }
            else
            {
                this.showCityQryNetErr();
                WeatherData.sm_log.Info("Network not connected");
            }
        }

        public void syncCityName(ref UIData data)
        {
            // Copies only the location from the caller's UIData; the ref parameter is never
            // reassigned.
            this.m_data.m_location = data.m_location;
        }
        #endregion
        #region 析构
        public void dispose()
        {
            // Dispose is the only path that sets m_realQuit, so the Close at the end really closes
            // instead of hiding.
            if (m_bgwQryCityList != null)
            {
                if (this.m_bgwQryCityList.IsBusy)
                {
                    this.m_bgwQryCityList.CancelAsync();
                }

                this.m_bgwQryCityList.DoWork -= WeatherData.thread_qryCityList;
                this.m_bgwQryCityList.RunWorkerCompleted -= WeatherData.onQryCityListCompleted;
                this.m_bgwQryCityList = null;
            }

            this.sm_cityInfoList.Clear();
            // After this runs sm_cityInfoList is null, so this instance must not be searched or
            // refreshed again.
            this.sm_cityInfoList = null;
            this.m_realQuit = true;
            this.Close();
        }

        private void onThisClosing(object sender, CancelEventArgs e)
        {
            // Unfreezes the message center on every close attempt, including attempts turned into
            // a hide; cancelling keeps the window object for the next show.
            IPC_Base.FreezeMsgCenter(false);
            if (!this.m_realQuit)
            {
                e.Cancel = true;
                this.Hide();
            }
            else
            {
                SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            }
        }
        #endregion
        private double scale()
        {
            // Returns the horizontal device-pixel factor, e.g. 1.5 at 144 DPI; before the window
            // has a presentation source it falls back to the identity matrix and returns 1.
            var target = PresentationSource.FromVisual(this)?.CompositionTarget;
            var transform = target == null ? Matrix.Identity : target.TransformToDevice;
            return transform.M11;
        }
        // 显示编辑对话框
        public void show()
        {
            // The message center stays frozen while the dialog is open; close and onThisClosing
            // unfreeze it. Clearing the text fires TextChanged, which resets to the popular-city
            // view when the previous word was not empty.
            IPC_Base.FreezeMsgCenter(true);
            this.ui_lineEditCity.Text = "";
            this.ui_PopupCloseButton.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Weather_Cancel");

            // For the "dirac" model the list gets a quarter of the primary screen height: with a
            // 1080-high screen MaxHeight is 270, landscape Top is 135, and portrait Top is 1080/2
            // - 150 = 390.
            if (m_clientModel.Contains("dirac"))
            {
                double screenHei = System.Windows.SystemParameters.FullPrimaryScreenHeight;

                if (m_landscape)
                {
                    try
                    {
                        this.ui_listViewCityScrollview.MaxHeight = (screenHei / 4);
                        this.Top = this.ui_listViewCityScrollview.MaxHeight / 2;
                    }
                    catch
                    {
                        // Fixed fallbacks apply if setting the computed values throws: 200 and Top
                        // 100 in landscape, 320 in portrait.
                        this.ui_listViewCityScrollview.MaxHeight = 200;
                        this.Top = 100;
                    }
                }
                else
                {
                    try
                    {
                        this.ui_listViewCityScrollview.MaxHeight = screenHei / 4;
                    }
                    catch
                    {
                        this.ui_listViewCityScrollview.MaxHeight = 320;
                    }

                    this.Top = (screenHei / 2 - 150);
                }
            }
            else
            {
                // Other models keep the current Top and assume a 420-high window. If it would run
                // past the bottom, Top moves up by the overflow and the list gets no extra height:
                // screen 1040 with Top 700 gives surplus -80, so Top becomes 620. With Top 500 the
                // surplus of 120 is added to the popular-city panel's MaxHeight.
                double curdesHei = System.Windows.SystemParameters.FullPrimaryScreenHeight;
                double windowHei = 420;

                double surplus = curdesHei - (this.Top + windowHei);

                if (surplus < 0.0)
                {
                    this.Top += surplus;
                    surplus = 0.0;
                }

                this.ui_listViewCityScrollview.MaxHeight = this.ui_popularCityRect.MaxHeight + surplus;
            }

            this.ShowDialog();
        }
        private void close()
        {
            // Hides so the same instance can be shown again. Only the list view is emptied, and
            // sm_cityInfoList stays intact, so changeCity still works when it runs after this.
            this.Hide();
            IPC_Base.FreezeMsgCenter(false);
            CardWeatherLarge.g_cardWeatherLarge.closeBlurEffect();
            this.ui_listViewCity.Visibility = Visibility.Collapsed;
            this.ui_listViewCity.Items.Clear();
        }

        private void changeCity()
        {
            // Manual positioning is saved before the text is checked, so even an empty box turns
            // AutoPosit off.
            RegeditConfigData.getInstance().AutoPosit = false;
            GlobalTools.SaveConfigData();
            this.refreshLocationIcon(false);
            CardWeatherLarge.g_cardWeatherLarge?.refreshLocationIcon(false);

            string strCity = this.ui_lineEditCity.Text;
            if (strCity == null || strCity.Length <= 0)
            {
                return;
            }

            var addr = new Address();

            // Each part is read from sm_cityInfoList at m_curSelectionIdx inside its own catch, so
            // a bad index or a missing part leaves only that field empty. Beyond the emptiness
            // check, the typed text is never used.
            try
            {
                addr.country = this.sm_cityInfoList[this.m_curSelectionIdx].country.localizedname;
            }
            catch
            {
                addr.country = "";
            }

            try
            {
                addr.province = this.sm_cityInfoList[this.m_curSelectionIdx].administrativearea.localizedname;
            }
            catch
            {
                addr.province = "";
            }

            try
            {
                addr.city = this.sm_cityInfoList[this.m_curSelectionIdx].localizedname;
            }
            catch
            {
                addr.city = "";
            }

            CardWeatherLarge.g_cardWeatherLarge.qryByAddress(ref addr);
        }
        public void refreshLocationIcon(bool auto)
        {
            if (auto)
            {
                this.m_data.m_locIcon2 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/auto_black.png";
            }
            else
            {
                this.m_data.m_locIcon2 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_black.png";
            }
        }

        private void onRefreshLocationClicked(object sender, RoutedEventArgs e)
        {
            // Turns automatic positioning back on and saves it, updates both icons, closes the
            // dialog, and then asks the large card to locate by IP.
            RegeditConfigData.getInstance().AutoPosit = true;
            GlobalTools.SaveConfigData();
            this.refreshLocationIcon(true);
            CardWeatherLarge.g_cardWeatherLarge?.refreshLocationIcon(true);
            this.close();
            CardWeatherLarge.g_cardWeatherLarge.qryByIP();
        }

        private void onSearchBoxPrevKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //搜索操作
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Enter always commits index 0, the first result, even if another row was picked
                // earlier. It commits before close empties the list view.
                this.m_curSelectionIdx = 0;
                this.changeCity();
                this.close();
            }
        }

        private void onCityChangeCloseClicked(object sender, RoutedEventArgs e)
        {
            this.close();
            // The button serves as both Cancel and Confirm: its caption becomes Confirm only after
            // a result is picked, so comparing the shown content with the Confirm resource decides
            // whether to commit. The caption is then reset for the next opening.
            if (this.ui_PopupCloseButton.Content.ToString() == GlobalTools.GetResourceValue("IDS_Weather_Confirm").ToString())
            {
                this.changeCity();
            }
            this.ui_PopupCloseButton.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Weather_Cancel");
        }

        private void onCityListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null or non-TextBlock selection, such as the one left after the list is cleared,
            // is ignored.
            var item = this.ui_listViewCity.SelectedItem as TextBlock;
            if (item == null)
            {
                return;
            }

            // Set before writing Text so that onSearchBoxTxtChanged does not search for the whole
            // combined "country province city" string.
            this.m_addressAutoComplete = true;
            this.ui_lineEditCity.Text = item.Text;
            this.m_data.m_noResTipVisible = Visibility.Collapsed;
            this.ui_listViewCity.Visibility = Visibility.Collapsed;//响应一次之后就隐藏
            this.ui_PopupCloseButton.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Weather_Confirm");
            // changeCity reads sm_cityInfoList at this index, so the two lists line up only while
            // refresh adds exactly one row per stored entry.
            this.m_curSelectionIdx = this.ui_listViewCity.SelectedIndex;
        }

        #region 联网查询回调实现
        private void SaveCityList(ParaQryCityList para)
        {
            // Copies the first item's citys into sm_cityInfoList; any failure while reading the
            // result, such as null content or no items, leaves the list empty.
            this.sm_cityInfoList.Clear();
            var itemcount = 0;

            try
            {
                itemcount = para.m_templateContent.items[0].citys.Count();
            }
            catch
            {
                return;
            }

            if (itemcount <= 0)
            {
                return;
            }

            var citys = para.m_templateContent.items[0].citys;
            for (int i = 0; i < itemcount; ++i)
            {
                var node = new CityListItemCity();
                node.country = citys[i].country;
                node.citycode = citys[i].citycode;
                node.administrativearea = citys[i].administrativearea;
                node.localizedname = citys[i].localizedname;

                if (!this.sm_cityInfoList.Contains(node))
                {
                    this.sm_cityInfoList.Add(node);
                }
            }

            WeatherData.sm_log.Info("search res list size = " + this.sm_cityInfoList.Count.ToString());
        }

        //更新的界面
        public void refresh(ParaQryCityList para)
        {
            // Starts with every tip hidden, then rebuilds both the stored list and the visible
            // rows from this result.
            this.showNothing();
            this.SaveCityList(para);
            this.ui_listViewCity.Items.Clear();

            try
            {
                var cityInfoList = this.sm_cityInfoList;
                var len = cityInfoList.Count();
                for (int i = 0; i < len; i++)
                {
                    if (cityInfoList[i] == null)
                    {
                        continue;
                    }

                    // A part is added with a trailing space only when present: country X, no area
                    // and city Y give "X Y". An entry whose localizedname is null adds no row.
                    String city = "";
                    if (cityInfoList[i].country != null)
                    {
                        city = city + cityInfoList[i].country.localizedname + " ";
                    }

                    if (cityInfoList[i].administrativearea != null)
                    {
                        city = city + cityInfoList[i].administrativearea.localizedname + " ";
                    }

                    if (cityInfoList[i].localizedname != null)
                    {
                        city = city + cityInfoList[i].localizedname;
                        
                        var item = new TextBlock();
                        item.Padding = new Thickness(10, 0, 0, 0);
                        item.Text = city;
                        item.TextTrimming = TextTrimming.CharacterEllipsis;
                        this.ui_listViewCity.Items.Add(item);
                    }
                }
                cityInfoList = null;

                // A non-empty list is shown with every tip hidden; an empty one shows the
                // no-result tip.
                if (this.ui_listViewCity.Items.Count > 0)
                {
                    this.ui_listViewCity.Visibility = Visibility.Visible;
                    this.showNothing();
                }
                else
                {
                    this.showCityQryNoRes();
                }
            }
            catch
            {
                // An exception while building rows logs a warning and returns before the keyword
                // check, so no follow-up query is started.
                WeatherData.sm_log.Warn("city list is null,quit");
                return;
            }

            // The result may belong to an older word; if the user has typed on since,
            // checkCurrentSearchWord starts a query for the current word.
            this.checkCurrentSearchWord(para.m_keyword);
        }

        public void showQryCityBusy()
        {
            // Uses the untrimmed Text length, so a box holding only spaces shows the loading tip
            // rather than the popular cities.
            if (this.ui_lineEditCity.Text.Length <= 0)
            {
                this.showPopularCity();
            }
            else
            {
                this.showCityQryLoading();
            }
        }

        public void checkCurrentSearchWord(string lastKeyWord)
        {
            // Does nothing when the keywords match. Otherwise it repeats the search-box logic: it
            // returns to popular cities for an empty word, or starts a query after the network
            // check.
            if (this.m_lastSearchWord != lastKeyWord)
            {
                var word = this.m_lastSearchWord;
                if ((word == null) || (word.Length <= 0))
                {
                    this.showPopularCity();
                    this.ui_listViewCity.Items.Clear();
                    return;
                }

                this.showCityQryLoading();
                var para = new ParaQryCityList();
                para.m_keyword = word;
                para.m_ui = this;
                
                if (CheckNetworkState.getNetConnected() == true)
                {
                    WeatherData.run_qryCityList(this.m_bgwQryCityList, para);
                }
                else
                {
                    this.showCityQryNetErr();
                    WeatherData.sm_log.Info("Network not connected");
                }
            }
        }
        #endregion

        /// <summary>
        /// 热门城市点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onPopularCityButtonClicked(object sender, RoutedEventArgs e)
        {
            // The routed event's OriginalSource must be a CityButton with a non-empty City;
            // anything else is ignored.
            var btn = e.OriginalSource as CityButton;
            if (btn == null)
            {
                return;
            }

            var cityStr = btn.City;
            if ((cityStr == null) || (cityStr.Length <= 0))
            {
                return;
            }

            RegeditConfigData.getInstance().AutoPosit = false;
            GlobalTools.SaveConfigData();
            this.refreshLocationIcon(false);
            CardWeatherLarge.g_cardWeatherLarge?.refreshLocationIcon(false);

            // Only city and province are filled in; country is not set here.
            var address = new Address();
            address.city = cityStr;
            address.province = btn.Province;

            CardWeatherLarge.g_cardWeatherLarge.qryByAddress(ref address);

            this.close();
        }
    }
}
