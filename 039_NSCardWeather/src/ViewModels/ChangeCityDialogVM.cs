/*
 * Drives the change-city dialog. The keyword typed in the search box starts an asynchronous city
 * search through WeatherData.QueryCityList. The dialog body switches between loading, network
 * error, no result, result list and popular cities by setting the visibility fields on m_data.
 * Picking a list item fills the box and turns the cancel button into confirm; closing the dialog
 * then builds an Address from the picked entry and raises CityChanged, which CardWeatherLargeVM
 * handles. m_lastSearchWord holds the keyword last sent and m_isBusy allows one search at a time.
 * Stale results are caught by comparing that keyword with the one echoed in each response, and the
 * search is resent.
 */
using NS_CardTools;
using NS_CardWeather.Views;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace NS_CardWeather.ViewModels
{
    public class ChangeCityDialogVM:BindableBase
    {
        public UIData m_data { get; set; } = new UIData();
        public bool m_realQuit;
        /// <summary>
        /// This index into CityListInfo is set by CityListSelectChanged and applied by ChangeCity
        /// when the dialog is closed with m_isComplete set.
        /// </summary>
        public int m_curSelectionIdx;
        /// <summary>
        /// This is the keyword of the latest search. It is cleared on close, so reopening the
        /// dialog with the same text searches again.
        /// </summary>
        public string m_lastSearchWord = "";
        /// <summary>
        /// This is the trimmed text from every change, including changes made by auto-complete.
        /// ParseCityList checks it to find a box that was emptied while a search was running.
        /// </summary>
        public string m_tempSearchWord = "";
        /// <summary>
        /// It is set just before KeyWord is filled from a list pick, so the next
        /// SearchBoxTextChanged call skips one search.
        /// </summary>
        public bool m_addressAutoComplete;
        /// <summary>
        /// It is true while QueryCityList is awaited, and calls made during that time return at
        /// once.
        /// </summary>
        public bool m_isBusy;
        /// <summary>
        /// It is true after a list pick; closing the dialog then applies ChangeCity.
        /// </summary>
        public bool m_isComplete;

        /// <summary>
        /// These codes are compared with ParaQryCityList.m_errCode in TaskQueryCityListAsync.
        /// </summary>
        private const int RetQryCity_OK = 0;
        private const int RetQryCity_ErrInDLL = -100;
        private const int RetQryCity_ResParseErr = -101;
        private const int RetQryCity_TemplateParseErr = -102;

        public ChangeCityDialogVM()
        {
            CloseWindowBtn_Clicked = new DelegateCommand<Window>(CloseWindowBtnClicked);
            RefreshLocationBtn_Clicked = new DelegateCommand<Window>(RefreshLocationBtnClicked);
            RefreshLocationIcon(RegeditConfigData.getInstance().AutoPosit);
            ShowPopularCity();
        }

        /// <summary>
        /// Resets the search state, the button text and the result list before a show. It then
        /// displays the given location with the popular-city panel.
        /// </summary>
        public void InitChangeCityDialog(string location)
        {
            CancelComplete = GlobalTools.GetResourceValue("IDS_Weather_Cancel").ToString().Trim();
            CityListInfo = new ObservableCollection<CityListItemCity>();
            m_realQuit = false;
            m_curSelectionIdx = 0;
            m_isBusy = false;
            m_isComplete = false;
            KeyWord = "";
            RefreshLocationIcon(RegeditConfigData.getInstance().AutoPosit);
            m_data.m_location = location;

            ShowPopularCity();
        }

        public event EventHandler<CityChangedEventArgs> CityChanged;
        public virtual void OnCityChanged(CityChangedEventArgs e)
        {
            // With no subscriber, the change is dropped silently.
            CityChanged?.Invoke(this, e);
        }

        #region 属性

        private string _keyWord;
        public string KeyWord
        {
            get => _keyWord;
            set
            {
                _keyWord = value;
                RaisePropertyChanged("KeyWord");
            }
        }

        private string _cancelComplete;
        public string CancelComplete
        {
            get => _cancelComplete;
            set
            {
                _cancelComplete = value;
                RaisePropertyChanged("CancelComplete");
            }
        }

        private ObservableCollection<CityListItemCity> _cityListInfo;
        public ObservableCollection<CityListItemCity> CityListInfo
        {
            get => _cityListInfo;
            set
            {
                _cityListInfo = value;
                RaisePropertyChanged("CityListInfo");
            }
        }

        #endregion

        #region 命令

        public DelegateCommand<Window> CloseWindowBtn_Clicked { get; private set; }
        /// <summary>关闭窗体按钮点击事件</summary>
        /// <param name="window"></param>
        void CloseWindowBtnClicked(Window window)
        {
            if (window != null)
            {
                //关闭对话框前取消上一次的搜索关键字
                m_lastSearchWord = "";

                window.Hide();
                IPC_Base.FreezeMsgCenter(false);
                CardWeatherLarge.g_cardWeatherLarge.CloseBlurEffect();
            }
            if (m_isComplete)
            {
                // This must run before CityListInfo is replaced below, because ChangeCity reads
                // the picked entry from that list. The check on m_isComplete does not depend on
                // whether a window was passed.
                ChangeCity(m_curSelectionIdx);
            }

            m_isComplete = false;
            CancelComplete = GlobalTools.GetResourceValue("IDS_Weather_Cancel").ToString().Trim();
            CityListInfo = new ObservableCollection<CityListItemCity>();
        }

        public DelegateCommand<Window> RefreshLocationBtn_Clicked { get; private set; }
        void RefreshLocationBtnClicked(Window window)
        {
            // The flag is saved at once. A later ChangeCity sets it back to false.
            RegeditConfigData.getInstance().AutoPosit = true;
            GlobalTools.SaveConfigData();

            if (window != null)
            {
                KeyWord = "";
                m_lastSearchWord = "";
                CityListInfo = new ObservableCollection<CityListItemCity>();
                window.Hide();
                IPC_Base.FreezeMsgCenter(false);
                CardWeatherLarge.g_cardWeatherLarge.CloseBlurEffect();
            }

            //发送一个空值，调用IP定位方法
            Address address = new Address();
            OnCityChanged(new CityChangedEventArgs(address));
        }

        public DelegateCommand<object> CityItem_SelectChanged { get; set; }
        #endregion

        #region 搜索框

        /// <summary>
        /// Example: typing "Par" and then "Par " trims to the same word, so no second search
        /// starts.
        /// </summary>
        public void SearchBoxTextChanged(string keyWord)
        {
            m_tempSearchWord = keyWord.Trim();

            //标记已经自动补齐，就不再去搜索，搜索完会把这个标记重置回去
            if (m_addressAutoComplete)
            {
                m_addressAutoComplete = false;
                return;
            }

            var searchWord = keyWord.Trim();
            //字符串没有修改，就不需要再次搜索
            if (m_lastSearchWord == searchWord)
            {
                return;
            }
            m_lastSearchWord = searchWord;
            m_isComplete = false;
            CancelComplete = GlobalTools.GetResourceValue("IDS_Weather_Cancel").ToString().Trim();

            // An empty box shows popular cities instead of searching.
            if (string.IsNullOrEmpty(m_lastSearchWord))
            {
                CityListInfo = new ObservableCollection<CityListItemCity>();
                CancelComplete = GlobalTools.GetResourceValue("IDS_Weather_Cancel").ToString().Trim();
                m_isComplete = false;
                ShowPopularCity();
                return;
            }

            if (CheckNetworkState.getNetConnected())
            {
                TaskQueryCityListAsync();
            }
            else
            {
                // Offline, no search is sent and the network error panel is shown.
                ShowCityQryNetErr();
                WeatherData.sm_log.Info("Network not connected");
            }
        }

        /// <summary>网络异常提示</summary>
        public void ShowCityQryNetErr()
        {
            // Each Show* helper makes one of the five panels Visible and collapses the rest;
            // ShowNothing collapses all of them.
            m_data.m_loadingTipVisible = Visibility.Collapsed;
            m_data.m_netErrTipVisible = Visibility.Visible;
            m_data.m_noResTipVisible = Visibility.Collapsed;
            m_data.m_cityListVisible = Visibility.Collapsed;
            m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        /// <summary>查询城市返回空结果的提示</summary>
        public void ShowCityQryNoRes()
        {
            m_data.m_loadingTipVisible = Visibility.Collapsed;
            m_data.m_netErrTipVisible = Visibility.Collapsed;
            m_data.m_noResTipVisible = Visibility.Visible;
            m_data.m_cityListVisible = Visibility.Collapsed;
            m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        /// <summary>正在查询城市</summary>
        void ShowCityQryLoading()
        {
            m_data.m_loadingTipVisible = Visibility.Visible;
            m_data.m_netErrTipVisible = Visibility.Collapsed;
            m_data.m_noResTipVisible = Visibility.Collapsed;
            m_data.m_cityListVisible = Visibility.Collapsed;
            m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        /// <summary>显示热门城市</summary>
        void ShowPopularCity()
        {
            m_data.m_loadingTipVisible = Visibility.Collapsed;
            m_data.m_netErrTipVisible = Visibility.Collapsed;
            m_data.m_noResTipVisible = Visibility.Collapsed;
            m_data.m_cityListVisible = Visibility.Collapsed;
            m_data.m_popularCityVisible = Visibility.Visible;
        }

        /// <summary>显示搜索结果列表</summary>
        void ShowSearchCityList()
        {
            m_data.m_loadingTipVisible = Visibility.Collapsed;
            m_data.m_netErrTipVisible = Visibility.Collapsed;
            m_data.m_noResTipVisible = Visibility.Collapsed;
            m_data.m_cityListVisible = Visibility.Visible;
            m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        /// <summary>刚打开对话框中间的controls都不显示</summary>
        void ShowNothing()
        {
            m_data.m_loadingTipVisible = Visibility.Collapsed;
            m_data.m_netErrTipVisible = Visibility.Collapsed;
            m_data.m_noResTipVisible = Visibility.Collapsed;
            m_data.m_cityListVisible = Visibility.Collapsed;
            m_data.m_popularCityVisible = Visibility.Collapsed;
        }

        /// <summary>改变定位按钮的图标</summary>
        /// <param name="auto">是否自动定位</param>
        public void RefreshLocationIcon(bool auto)
        {
            if (auto)
            {
                // Black icon variants are used in the dialog; the card's RefreshLocationIcon uses
                // white ones.
                m_data.m_locIcon2 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/auto_black.png";
            }
            else
            {
                m_data.m_locIcon2 = "pack://application:,,,/DllCardWeather;component/Resources/images/weather/manual_black.png";
            }
        }

        /// <summary>搜索城市</summary>
        public async void TaskQueryCityListAsync()
        {
            // A call while busy is dropped, but the newer keyword is not lost. Example: "Lon" is
            // sent, and the user types "London" while it runs, so that call returns here. When the
            // "Lon" result arrives, its keyword differs from m_lastSearchWord and a search for
            // "London" is sent.
            if (m_isBusy)
            {
                WeatherData.sm_log.Info("QueryCityLis is busy");
                return;
            }
            ShowCityQryLoading();
            m_isBusy = true;

            ParaQryCityList para = new ParaQryCityList();
            // The keyword is captured now. m_lastSearchWord may change during the await, which is
            // what the comparisons afterwards detect.
            para.m_keyword = m_lastSearchWord;


            WeatherData weatherData = new WeatherData();
            var task = await weatherData.QueryCityList(para);

            // Busy is cleared before the result is handled, so the resend calls below pass the
            // guard.
            m_isBusy = false;

            // A null response is shown as no result and is not retried.
            if (task == null)
            {
                ShowCityQryNoRes();
                return;
            }

            if (task.m_errCode == RetQryCity_OK)
            {
                ParseCityList(task);
            }
            else if (task.m_errCode == RetQryCity_ErrInDLL)
            {
                //DLL计算错误，重新搜索
                ShowCityQryNetErr();
                // The error stays shown; the query is sent again only when the typed keyword
                // changed meanwhile, as ParseCityList does, so a lasting error does not loop.
                if (m_lastSearchWord != task.m_keyword)
                {
                    TaskQueryCityListAsync();
                }
            }
            else if (task.m_errCode == RetQryCity_ResParseErr || task.m_errCode == RetQryCity_TemplateParseErr)
            {
                //解析错误, 显示空结果，重新搜索
                ShowCityQryNoRes();
                if (m_lastSearchWord != task.m_keyword)
                {
                    TaskQueryCityListAsync();
                }
            }
        }

        /// <summary>解析搜索城市返回的数据</summary>
        void ParseCityList(ParaQryCityList para)
        {
            // If the box was emptied while the search ran, the results are discarded and popular
            // cities are shown.
            if (m_tempSearchWord == string.Empty)
            {
                CityListInfo = new ObservableCollection<CityListItemCity>();
                ShowPopularCity();
                return;
            }

            //判读输入框中的字符串是否与返回数据中的关键字一致
            if (m_lastSearchWord != para.m_keyword)
            {
                TaskQueryCityListAsync();
                return;
            }

            int cityCnt = 0;
            try
            {
                // Only the first entry of items is read. A null template, null items, an empty
                // items array or null citys all end as no result.
                cityCnt = para.m_templateContent.items[0].citys.Count();
            }
            catch
            {
                //para.m_templateContent is null / .items is null
                ShowCityQryNoRes();
                return;
            }

            if (cityCnt <= 0)
            {
                ShowCityQryNoRes();
                return;
            }

            CityListItemCity[] cityList = para.m_templateContent.items[0].citys;
            CityListInfo = new ObservableCollection<CityListItemCity>();
            for (int i = 0; i < cityCnt; i++)
            {
                // Only four fields are copied into new items for the list.
                CityListItemCity item = new CityListItemCity()
                {
                    country = cityList[i].country,
                    citycode = cityList[i].citycode,
                    administrativearea = cityList[i].administrativearea,
                    localizedname = cityList[i].localizedname
                };
                if (!CityListInfo.Contains(item))
                {
                    CityListInfo.Add(item);
                }
            }
            ShowSearchCityList();
        }

        /// <summary>城市列表选择变更</summary>
        public void CityListSelectChanged(CityListItemCity cityListItem,int selectedIndex)
        {
            m_addressAutoComplete = true;//字符串变化是因为自动补齐
            // This assignment can trigger SearchBoxTextChanged, which the flag above turns into a
            // no-op.
            KeyWord = cityListItem.localizedname;

            CancelComplete = GlobalTools.GetResourceValue("IDS_Weather_Confirm").ToString().Trim();
            m_isComplete = true;

            m_curSelectionIdx = selectedIndex;

            // All panels are hidden while the pick waits for confirmation on close.
            ShowNothing();
        }

        /// <summary>改变城市</summary>
        public void ChangeCity(int selectedIndex)
        {
            // Manual mode is set and saved before the null check, so a null list still switches to
            // manual without raising CityChanged.
            RegeditConfigData.getInstance().AutoPosit = false;
            GlobalTools.SaveConfigData();
            RefreshLocationIcon(false);

            if (CityListInfo == null)
            {
                return;
            }
            Address address = new Address();
            // Each field has its own try, so a missing country or area gives "" while the city is
            // still set. If the index is out of range, all three become "" and the event is still
            // raised; CardWeatherLargeVM treats an empty city as an IP query.
            try
            {
                address.country = CityListInfo[selectedIndex].country.localizedname;
            }
            catch
            {
                address.country = "";
            }

            try
            {
                address.province = CityListInfo[selectedIndex].administrativearea.localizedname;
            }
            catch
            {
                address.province = "";
            }

            try
            {
                address.city = CityListInfo[selectedIndex].localizedname;
            }
            catch
            {
                address.city = "";
                WeatherData.sm_log.Info("ChangeCity failed");
            }
            // The list is cleared after it is read and before the event, so the dialog holds no
            // stale results.
            CityListInfo = new ObservableCollection<CityListItemCity>();//清除搜索列表
            OnCityChanged(new CityChangedEventArgs(address));
        }

        #endregion
    }
}
