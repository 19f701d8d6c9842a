/*
 * Drives an express-package inquiry screen with three parts: tabs of uncollected and collected
 * packages, a search pane and a tracking-detail page. SetPackageInfo rebuilds the tab lists inside
 * the parent view's unsignPanel and signPanel. Those panels are also the lookup source for Exist
 * and NoPackageInfo. Typing goes through SearchBoxTextChanged and then SearchBoxPreviewKeyUp,
 * which either shows a local match in AllSearchPanelList or sends a query with m_showOriginalPage
 * set false, so AddSearchResult and ShowNoResTip may show the no-result tip. Clicking an item
 * opens ShowPackageDetail, which stores m_curTrackingDetail and shows at most three records;
 * ShowMoreDetail later appends the rest.
 */
using NS_CardTools;
using NS_Controls;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static NS_CardExpress.ExpressData;

namespace NS_CardExpress
{
    /// <summary>
    /// Must be built with a non-null view, because almost every method reaches into that view's
    /// panels and loading animation.
    /// </summary>
    public class ExpressInquiryViewModel : BindableBase
    {/// <summary>
     /// 从Express里用 expressInquiry = view; 也就是ExpressInquiry包含ExpressInquiryViewModel，并对其控制
     /// </summary>
     /// <param name="view"></param>
        public ExpressInquiryViewModel(ExpressInquiry view)
        {
            // The view is stored before InitData, and the commands are created last. The tab
            // styling is therefore already set to the uncollected tab before any command can run.
            expressInquiry = view;
            InitData();
            InitCommond();
        }
        #region field

        /// <summary>
        /// Both brushes are looked up once, when the object is created, and are then reused for
        /// every tab switch. FindResource throws if the key is missing, so these resources must
        /// exist in the application before construction.
        /// </summary>
        private SolidColorBrush m_selectedBtnBrush = (SolidColorBrush)Application.Current.FindResource("brushTextLink");
        private SolidColorBrush m_normalBtnBrush = (SolidColorBrush)Application.Current.FindResource("brushTextSecondary");
        //退回点击查询按钮，显示我的包裹时，此标志应置真
        private bool m_showOriginalPage = true;



        /// <summary>
        /// The panels of this parent view hold the real package list: SetPackageInfo fills them,
        /// and Exist, NoPackageInfo and ShowMyPackagePage read their child counts.
        /// </summary>
        private ExpressInquiry expressInquiry;   //原来父控件，目的是用来遍历统计包裹数，add 进SearchPanel里


        /// <summary>
        /// Set by ShowPackageDetail, and read by ShowMoreDetail to append the records beyond the
        /// first three. It may be null if the detail page was opened with null info.
        /// </summary>
        public PackageInfo m_curTrackingDetail;

        //物流详情显示最大数量
        private const int maxLogisticRecordCnt = 3;

        /// <summary>
        /// Tab界面的可见性
        /// </summary>
        private Visibility _tabControlVisibility;
        /// <summary>
        /// ContentControl Visibility
        /// </summary>
        private Visibility _mainPageVisibility;

        /// <summary>
        /// Content Visibility
        /// </summary>
        private Visibility _searchGridVisibility = Visibility.Collapsed;

        /// <summary>
        /// 无物流信息提示
        /// </summary>
        private Visibility _noInfoTipVisibility = Visibility.Collapsed;

        /// <summary>
        /// 等待动画
        /// </summary>
        private Visibility _loadingAnimVisibility = Visibility.Collapsed;

        /// <summary>
        /// 无网提示
        /// </summary>
        private Visibility _noNetTipVisibility = Visibility.Collapsed;

        /// <summary>
        /// 物流详情展示界面
        /// </summary>
        private Visibility _logisticsDetailVisibility = Visibility.Hidden;

        /// <summary>
        /// 返回按钮是否可见
        /// </summary>
        private Visibility _backButtonVisibility = Visibility.Hidden;

        /// <summary>
        /// 查询页搜索框文本
        /// </summary>
        private string _txtSearchBox;

        /// <summary>
        /// 详情页快递公司
        /// </summary>
        private string _txtCpName;

        /// <summary>
        /// 详情页快递单号
        /// </summary>
        private string _txtPackageId;

        /// <summary>
        /// 详情页快递柜名称
        /// </summary>
        private string _cabinetName;
        /// <summary>
        /// 详情页更多信息
        /// </summary>
        private Visibility _checkMoreVisibility;
        /// <summary>
        /// 快递柜Logo
        /// </summary>
        private AsyncImageLoaderModel _asyncImageModel = new AsyncImageLoaderModel();

        /// <summary>
        /// 未取件/已取件视图
        /// </summary>
        private Visibility _unsignViewVisibility = Visibility.Collapsed;

        /// <summary>
        /// 已签收视图
        /// </summary>
        private Visibility _signedViewVisibility = Visibility.Collapsed;
        /// <summary>
        /// 已取件视角
        /// </summary>
        private Visibility _lineSignedVisibility = Visibility.Collapsed;

        /// <summary>
        /// 未取件视角
        /// </summary>
        private Visibility _lineUnSignVisibility = Visibility.Collapsed;

        /// <summary>
        /// 未取件无包提示图片显示
        /// </summary>
        private Visibility _imageTipForUnsignVisibility;

        /// <summary>
        /// 已取件无包提示图片显示
        /// </summary>
        private Visibility _imageTipForSignVisibility;

        /// <summary>
        /// 已取件字体加粗
        /// </summary>
        private FontWeight _signTabFontWeight;

        /// <summary>
        /// 未取件字体
        /// </summary>
        private FontWeight _unSignTabFontWeight;

        /// <summary>
        /// 未取件字体颜色
        /// </summary>
        private Brush _unSignTabForeground;

        /// <summary>
        /// 已取件字体颜色
        /// </summary>
        private Brush _signTabForeground;

        /// <summary>
        /// 滚轮选中项
        /// </summary>
        private int _trackInfoSelectedIndex;

        /// <summary>
        /// Records shown on the detail page; ShowPackageDetail clears and refills it, and
        /// ShowMoreDetail appends to it.
        /// </summary>
        private ObservableCollection<TrackDetailListItem> _allTrakingInfoList = new ObservableCollection<TrackDetailListItem>();
        /// <summary>
        /// Search-pane items; each one is unsubscribed and disposed in ClearSearchPanel before the
        /// collection is cleared.
        /// </summary>
        private ObservableCollection<PackageItem> _allSearchPanelList = new ObservableCollection<PackageItem>();

        #endregion


        #region attri

        /// <summary>
        /// 查询页搜索框文本
        /// </summary>
        public string TxtSearchBox
        {
            get { return _txtSearchBox; }
            // Like every setter here, this raises PropertyChanged on each assignment, even when
            // the value is unchanged.
            set { _txtSearchBox = value; RaisePropertyChanged("TxtSearchBox"); }
        }

        /// <summary>
        /// Tab界面的可见性
        /// </summary>
        public Visibility TabControlVisibility
        {
            get { return _tabControlVisibility; }
            set { _tabControlVisibility = value; RaisePropertyChanged("TabControlVisibility"); }
        }

        /// <summary>
        /// ContentControl Visibility
        /// </summary>
        public Visibility SearchGridVisibility
        {
            get { return _searchGridVisibility; }
            set { _searchGridVisibility = value; RaisePropertyChanged("SearchGridVisibility"); }
        }
        /// <summary>
        /// 无物流信息提示
        /// </summary>
        public Visibility NoInfoTipVisibility
        {
            get { return _noInfoTipVisibility; }
            set { _noInfoTipVisibility = value; RaisePropertyChanged("NoInfoTipVisibility"); }
        }

        /// <summary>
        /// 等待动画
        /// </summary>
        public Visibility LoadingAnimVisibility
        {
            get { return _loadingAnimVisibility; }
            set { _loadingAnimVisibility = value; RaisePropertyChanged("LoadingAnimVisibility"); }
        }

        /// <summary>
        /// 无网提示
        /// </summary>
        public Visibility NoNetTipVisibility
        {
            get { return _noNetTipVisibility; }
            set { _noNetTipVisibility = value; RaisePropertyChanged("NoNetTipVisibility"); }
        }

        /// <summary>
        /// ContentControl Visibility
        /// </summary>
        public Visibility MainPageVisibility
        {
            get { return _mainPageVisibility; }
            set { _mainPageVisibility = value; RaisePropertyChanged("MainPageVisibility"); }
        }

        /// <summary>
        /// 物流展示界面
        /// </summary>
        public Visibility LogisticsDetailVisibility
        {
            get { return _logisticsDetailVisibility; }
            set { _logisticsDetailVisibility = value; RaisePropertyChanged("LogisticsDetailVisibility"); }
        }

        /// <summary>
        /// 返回按钮是否可见
        /// </summary>
        public Visibility BackButtonVisibility
        {
            get { return _backButtonVisibility; }
            set { _backButtonVisibility = value; RaisePropertyChanged("BackButtonVisibility"); }
        }

        /// <summary>
        /// 详情页快递公司
        /// </summary>
        public string TxtCpName
        {
            get { return _txtCpName; }
            set { _txtCpName = value; RaisePropertyChanged("TxtCpName"); }
        }

        /// <summary>
        /// 详情页快递单号
        /// </summary>
        public string TxtPackageId
        {
            get { return _txtPackageId; }
            set { _txtPackageId = value; RaisePropertyChanged("TxtPackageId"); }
        }

        /// <summary>
        /// 详情页快递柜名称
        /// </summary>
        public string CabinetName
        {
            get { return _cabinetName; }
            set { _cabinetName = value; RaisePropertyChanged("CabinetName"); }
        }

        /// <summary>
        /// 快递柜Logo
        /// </summary>
        public AsyncImageLoaderModel AsyncImageModel
        {
            get { return _asyncImageModel; }
            set { _asyncImageModel = value; RaisePropertyChanged("AsyncImageModel"); }
        }

        /// <summary>
        /// 详情页更多信息
        /// </summary>
        public Visibility CheckMoreVisibility
        {
            get { return _checkMoreVisibility; }
            set { _checkMoreVisibility = value; RaisePropertyChanged("CheckMoreVisibility"); }
        }

        /// <summary>
        /// 未取件/已取件视图
        /// </summary>
        public Visibility UnsignViewVisibility
        {
            get { return _unsignViewVisibility; }
            set { _unsignViewVisibility = value; RaisePropertyChanged("UnsignViewVisibility"); }
        }

        /// <summary>
        /// 已签收视图
        /// </summary>
        public Visibility SignedViewVisibility
        {
            get { return _signedViewVisibility; }
            set { _signedViewVisibility = value; RaisePropertyChanged("SignedViewVisibility"); }
        }

        /// <summary>
        /// 已取件视角
        /// </summary>
        public Visibility LineSignedVisibility
        {
            get { return _lineSignedVisibility; }
            set { _lineSignedVisibility = value; RaisePropertyChanged("LineSignedVisibility"); }
        }

        /// <summary>
        /// 未取件视角
        /// </summary>
        public Visibility LineUnSignVisibility
        {
            get { return _lineUnSignVisibility; }
            set { _lineUnSignVisibility = value; RaisePropertyChanged("LineUnSignVisibility"); }
        }

        /// <summary>
        /// 未取件无包提示图片显示
        /// </summary>
        public Visibility ImageTipForUnsignVisibility
        {
            get { return _imageTipForUnsignVisibility; }
            set { _imageTipForUnsignVisibility = value; RaisePropertyChanged("ImageTipForUnsignVisibility"); }
        }

        /// <summary>
        /// 已取件无包提示图片显示
        /// </summary>
        public Visibility ImageTipForSignVisibility
        {
            get { return _imageTipForSignVisibility; }
            set { _imageTipForSignVisibility = value; RaisePropertyChanged("ImageTipForSignVisibility"); }
        }

        /// <summary>
        /// 已取件字体加粗
        /// </summary>
        public FontWeight SignTabFontWeight
        {
            get { return _signTabFontWeight; }
            set { _signTabFontWeight = value; RaisePropertyChanged("SignTabFontWeight"); }
        }

        /// <summary>
        /// 未取件字体加粗
        /// </summary>
        public FontWeight UnSignTabFontWeight
        {
            get { return _unSignTabFontWeight; }
            set { _unSignTabFontWeight = value; RaisePropertyChanged("UnSignTabFontWeight"); }
        }

        /// <summary>
        /// 未取件字体颜色
        /// </summary>
        public Brush UnSignTabForeground
        {
            get { return _unSignTabForeground; }
            set { _unSignTabForeground = value; RaisePropertyChanged("UnSignTabForeground"); }
        }

        /// <summary>
        /// 已取件字体颜色
        /// </summary>
        public Brush SignTabForeground
        {
            get { return _signTabForeground; }
            set { _signTabForeground = value; RaisePropertyChanged("SignTabForeground"); }
        }

        /// <summary>
        /// 滚轮选中项
        /// </summary>
        public int TrackInfoSelectedIndex
        {
            get { return _trackInfoSelectedIndex; }
            set { _trackInfoSelectedIndex = value; RaisePropertyChanged("TrackInfoSelectedIndex"); }
        }

        /// <summary>
        /// 物流信息
        /// </summary>
        public ObservableCollection<TrackDetailListItem> AllTrakingInfoList
        {
            get { return _allTrakingInfoList; }
            set { _allTrakingInfoList = value; RaisePropertyChanged("AllTrakingInfoList"); }
        }
        /// <summary>
        /// 查询框直接返回的结果
        /// </summary>
        public ObservableCollection<PackageItem> AllSearchPanelList
        {
            get { return _allSearchPanelList; }
            set { _allSearchPanelList = value; RaisePropertyChanged("AllSearchPanelList"); }
        }
        #endregion


        #region 指令
        /// <summary>
        /// 返回按钮
        /// </summary>
        public DelegateCommand BackButtonClick { get; set; }

        /// <summary>
        /// 返回到查询页面
        /// </summary>
        public DelegateCommand ReturnToQueryTabClick { get; set; }

        /// <summary>
        /// 物流更多详情
        /// </summary>
        public DelegateCommand BtnMoreDetailClick { get; set; }

        /// <summary>
        /// Tab点击未取件
        /// </summary>
        public DelegateCommand BtnTabUnsignClicked { get; set; }

        /// <summary>
        /// Tab点击已签收
        /// </summary>
        public DelegateCommand BtnTabSignedClicked { get; set; }
        #endregion


        #region private funtion

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommond()
        {
            // The commands are created without a CanExecute delegate, so they are always enabled.
            BackButtonClick = new DelegateCommand(BackButton);
            ReturnToQueryTabClick = new DelegateCommand(ReturnToQueryTab);
            BtnMoreDetailClick = new DelegateCommand(ShowMoreDetail);
            BtnTabUnsignClicked = new DelegateCommand(TabUnsign);
            BtnTabSignedClicked = new DelegateCommand(TabSigned);
        }


        /// <summary>
        /// 点击查询框返回按钮
        /// </summary>
        public void BackButton()
        {
            // Only clears the bound search text; this method itself sets no visibility.
            TxtSearchBox = "";

        }

        /// <summary>
        /// 点击详情页返回按钮
        /// </summary>
        public void ReturnToQueryTab()
        {
            // Switches from the detail page back to the main page without touching the search pane
            // or the tab state.
            MainPageVisibility = Visibility.Visible;
            LogisticsDetailVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 详情页显示所有物流信息
        /// </summary>
        private void ShowMoreDetail()
        {
            // The "more" link is hidden first, so it disappears even when there is nothing to
            // append.
            CheckMoreVisibility = Visibility.Collapsed;
            if (m_curTrackingDetail == null || m_curTrackingDetail.trackingDetails == null)
                return;
            int iCount = m_curTrackingDetail.trackingDetails.Count();
            // Starts at index maxLogisticRecordCnt because ShowPackageDetail already added indices
            // 0 to 2. With 5 records this appends indices 3 and 4.
            for (int i = maxLogisticRecordCnt; i < iCount; i++)
            {
                var trackingDetail = m_curTrackingDetail.trackingDetails[i];
                Add(trackingDetail);
            }
        }

        /// <summary>
        /// 增加物流记录
        /// </summary>
        /// <param name="d"></param>
        public void Add(TrackDetail d)
        {
            // Each raw record is wrapped in a list item before it is added to the bound
            // collection.
            var newlistitem = new TrackDetailListItem(d);
            AllTrakingInfoList.Add(newlistitem);
        }

        /// <summary>
        /// 清空物流信息
        /// </summary>
        public void ClearTrackDetail()
        {
            AllTrakingInfoList.Clear();
        }

        /// <summary>
        /// 未签收状态按钮显示
        /// </summary>
        private void TabUnsign()
        {
            SignOrUnSignBtnShowChange(false);
        }


        /// <summary>
        /// 已签收状态按钮显示
        /// </summary>
        private void TabSigned()
        {
            SignOrUnSignBtnShowChange(true);
        }

        /// <summary>
        /// 切换未取件已取件状态
        /// </summary>
        /// <param name="IsSign"></param>
        private void SignOrUnSignBtnShowChange(bool IsSign)
        {
            // IsSign false shows the uncollected view, its underline, bold text and the link
            // brush, while the collected side is reversed. The views use Collapsed, but the
            // underlines use Hidden, so the underline keeps its layout space.
            UnsignViewVisibility = IsSign ? Visibility.Collapsed : Visibility.Visible;
            SignedViewVisibility = IsSign ? Visibility.Visible : Visibility.Collapsed;
            LineUnSignVisibility = IsSign ? Visibility.Hidden : Visibility.Visible;
            LineSignedVisibility = IsSign ? Visibility.Visible : Visibility.Hidden;
            UnSignTabFontWeight = IsSign ? FontWeights.Regular : FontWeights.Bold;
            SignTabFontWeight = IsSign ? FontWeights.Bold : FontWeights.Regular;
            UnSignTabForeground = IsSign ? m_normalBtnBrush : m_selectedBtnBrush;
            SignTabForeground = IsSign ? m_selectedBtnBrush : m_normalBtnBrush;
        }


        /// <summary>
        /// 按键抬起事件
        /// </summary>
        /// <param name="text"></param>
        public void SearchBoxPreviewKeyUp(string text)
        {
            // Empty text does nothing here; SearchBoxTextChanged handles the return to the tabs.
            if (!string.IsNullOrEmpty(text))
            {
                TabControlVisibility = Visibility.Collapsed;
                SearchGridVisibility = Visibility.Visible;
                PackageInfo info = null;
                // A package already listed in either tab is shown directly as a clickable result,
                // with no query sent.
                if (Exist(text, ref info))
                {
                    ClearSearchPanel();
                    AddSearchResult(info, true);
                    return;
                }
                ClearSearchPanel();
                // The spinner is started before the network check, and ShowNoNet turns it off
                // again if there is no network.
                ShowIsSearching();
                // The query is sent only when g_comTool is set; nothing in this method displays
                // the answer.
                if (ExpressData.g_comTool != null)
                {
                    if (!NetAvailable())
                    {
                        // Returns before m_showOriginalPage is cleared, so a later null result
                        // still shows no tip.
                        ShowNoNet();
                        return;
                    }
                    // The query carries exactly one tracking number: the text as typed, untrimmed.
                    ParaCheckPackage param = new ParaCheckPackage
                    {
                        data = new PackageInfoData()
                        {
                            trackingNoList = new TrackingNo[]{
                                new TrackingNo(){trackingNo=text},
                            }
                        }
                    };
                    ExpressData.g_comTool.run_qryPackage(param);
                    // Cleared only after a query is actually sent, so AddSearchResult(null) and
                    // ShowNoResTip can now show the no-result tip.
                    m_showOriginalPage = false;
                }
            }
        }

        /// <summary>
        /// 文本改变事件
        /// </summary>
        /// <param name="searchText"></param>
        public void SearchBoxTextChanged(string searchText)
        {
            // Every text change discards the previous results and tips before the new layout is
            // chosen.
            ClearSearchPanel();
            CloseAllTips();
            if (string.IsNullOrEmpty(searchText))
            {
                // Back on the tab view, the flag is set true, so ShowNoResTip and
                // AddSearchResult(null) show nothing until the next query is sent.
                m_showOriginalPage = true;
                TabControlVisibility = Visibility.Visible;
                SearchGridVisibility = Visibility.Collapsed;
                BackButtonVisibility = Visibility.Hidden;
            }
            else
            {
                TabControlVisibility = Visibility.Collapsed;
                SearchGridVisibility = Visibility.Visible;
                BackButtonVisibility = Visibility.Visible;
            }
        }

        private void InitData()
        {
            SignOrUnSignBtnShowChange(false);

        }
        /// <summary>
        /// 查询已取件和未取件
        /// </summary>
        /// <param name="packageList"></param>
        public void SetPackageInfo(List<Package> packageList)
        {
            // Old items are detached and disposed first, so the panels are rebuilt from scratch.
            // Null entries in packageList are skipped.
            ClearPackageData();
            for (int i = 0; i < packageList.Count(); i++)
            {
                if (packageList[i] != null)
                    AddPackage(packageList[i].m_info);
            }
            // The search text is reset each time the list is rebuilt.
            TxtSearchBox = "";
            // A tab's empty-state image is shown only when its panel has no children. Packages in
            // the CLOSE state are never added, so they do not count.
            if (expressInquiry.unsignPanel.Children.Count <= 0)
            {
                ImageTipForUnsignVisibility = Visibility.Visible;
            }
            else
            {
                ImageTipForUnsignVisibility = Visibility.Collapsed;
            }
            if (expressInquiry.signPanel.Children.Count <= 0)
            {
                ImageTipForSignVisibility = Visibility.Visible;
            }
            else
            {
                ImageTipForSignVisibility = Visibility.Collapsed;
            }
            TabControlVisibility = Visibility.Visible;
        }
        /// <summary>
        /// 按状态加入已取件或未取件列表
        /// </summary>
        /// <param name="info"></param>
        private void AddPackage(PackageInfo info)
        {
            if (info == null)
                return;
            PackageItem item = new PackageItem();
            // Item setup happens before the state check, so every item is configured the same way,
            // whichever panel receives it.
            item._viewModel.SetItemInCard(false);
            item.Margin = new Thickness(0, 12, 0, 0);
            item.itemClick += OnPackageItemClick;
            item._viewModel.SetInfo(info, true, true);
            // State matching ignores case through ToUpper. FINISH goes to the collected panel,
            // CLOSE is only logged and not added anywhere, and anything else, including a null
            // state, goes to the uncollected panel.
            if (info.state != null && info.state.ToUpper() == "FINISH")
            {
                // Records the 0-based position the item will take, which is the child count before
                // it is added; the third item added gets 2.
                item.m_indexInPanel = expressInquiry.signPanel.Children.Count;
                item.m_inUnSignPanel = false;
                expressInquiry.signPanel.Children.Add(item);
            }
            else if (info.state != null && info.state.ToUpper() == "CLOSE")
            {
                sm_log.Info("Express State:" + info.state.ToUpper());
            }
            else
            {
                item.m_indexInPanel = expressInquiry.unsignPanel.Children.Count;
                item.m_inUnSignPanel = true;
                expressInquiry.unsignPanel.Children.Add(item);
            }
            item = null;
        }

        /// <summary>
        /// 清除原有标签 
        /// </summary>
        private void ClearPackageData()
        {
            // Each PackageItem is unsubscribed from OnPackageItemClick and disposed before the
            // panel is cleared; other child types are only removed.
            for (int i = 0; i < expressInquiry.unsignPanel.Children.Count; i++)
            {
                PackageItem item = expressInquiry.unsignPanel.Children[i] as PackageItem;
                if (item != null)
                {
                    item.itemClick -= OnPackageItemClick;
                    item.Dispose();
                }
            }
            expressInquiry.unsignPanel.Children.Clear();
            for (int i = 0; i < expressInquiry.signPanel.Children.Count; i++)
            {
                PackageItem item = expressInquiry.signPanel.Children[i] as PackageItem;
                if (item != null)
                {
                    item.itemClick -= OnPackageItemClick;
                    item.Dispose();
                }
            }
            expressInquiry.signPanel.Children.Clear();
        }

        /// <summary>
        /// 增加查询结果
        /// </summary>
        /// <param name="info">物流信息</param>
        /// <param name="resultExist">有匹配结果</param>
        public void AddSearchResult(PackageInfo info, bool resultExist = false)
        {
            // CloseAllTips runs first, so any result, or the lack of one, stops the loading
            // spinner.
            CloseAllTips();
            if (info == null)
            {
                // The no-result tip appears only when a query was sent after the search text was
                // last emptied.
                if (!m_showOriginalPage)
                {
                    NoInfoTipVisibility = Visibility.Visible;
                }
                return;
            }
            PackageItem item = new PackageItem();
            item._viewModel.SetItemInCard(false);
            // resultExist is true only for local matches from SearchBoxPreviewKeyUp; with the
            // default false, the item gets no click handler and cannot open the detail page.
            item._viewModel.SetInfo(info, resultExist, false);
            if (resultExist)
                item.itemClick += OnPackageItemClick;
            AllSearchPanelList.Add(item);
        }

        /// <summary>
        /// 清空搜索框包裹项
        /// </summary>
        public void ClearSearchPanel()
        {
            for (int i = 0; i < AllSearchPanelList.Count; i++)
            {
                var item = AllSearchPanelList[i];
                if (item != null)
                {
                    item.itemClick -= OnPackageItemClick;
                }
                // Each item is disposed through IDisposable after its handler is removed, and the
                // list is cleared only after the loop.
                IDisposable temp = AllSearchPanelList[i];
                if (temp != null)
                {
                    temp.Dispose();
                }
            }
            AllSearchPanelList.Clear();
        }

        /// <summary>
        /// 检查查询列表中查询结果列表是否已经存在
        /// </summary>
        /// <param name="trackingNo"></param>
        public bool Exist(string trackingNo, ref PackageInfo info)
        {
            // The collected panel is searched before the uncollected one, using exact,
            // case-sensitive equality, and the first match wins. When it returns false, info is
            // left as it was.
            foreach (var comp in expressInquiry.signPanel.Children)
            {
                PackageItem item = comp as PackageItem;
                if (item != null && item._viewModel.m_packageInfo.trackingNo == trackingNo)
                {
                    info = item._viewModel.m_packageInfo;
                    return true;
                }
            }
            foreach (var comp in expressInquiry.unsignPanel.Children)
            {
                PackageItem item = comp as PackageItem;
                if (item != null && item._viewModel.m_packageInfo.trackingNo == trackingNo)
                {
                    info = item._viewModel.m_packageInfo;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 无包裹数据
        /// </summary>
        /// <returns></returns>
        public bool NoPackageInfo()
        {
            // True only when both panels are empty; packages in the CLOSE state were never added,
            // so they are not counted.
            if (expressInquiry.signPanel.Children.Count <= 0 && expressInquiry.unsignPanel.Children.Count <= 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 关闭所有提示
        /// </summary>
        public void CloseAllTips()
        {
            LoadingAnimVisibility = Visibility.Collapsed;
            // Both the visibility flag and the animation's running state are reset, as in
            // ShowNoNet and ShowNoResTip.
            EMUI_Loading.SetIsRunning(expressInquiry.ui_emuiLoadingAnim, false);
            NoInfoTipVisibility = Visibility.Collapsed;
            NoNetTipVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 包裹项被选中
        /// </summary>
        public void OnPackageItemClick(object sender, EventArgs e)
        {
            // Clicks from senders other than PackageItem are ignored.
            PackageItem packageItem = sender as PackageItem;
            if (packageItem == null)
                return;
            ShowPackageDetail(packageItem._viewModel.m_packageInfo);
        }

        /// <summary>
        /// 显示包裹详情
        /// </summary>
        /// <param name="info"></param>
        public void ShowPackageDetail(PackageInfo info)
        {
            // The page switch and the record clearing happen before the null check, so null info
            // still opens an empty detail page.
            MainPageVisibility = Visibility.Collapsed;
            LogisticsDetailVisibility = Visibility.Visible;
            m_curTrackingDetail = info;
            ClearTrackDetail();
            if (info == null)
                return;
            // Set as a resource reference, so the state text follows the resource that StateID
            // selects for the package state.
            expressInquiry.ui_packageState.SetResourceReference(TextBlock.TextProperty, ExpressData.StateID(info.state));
            TxtCpName = info.vendorName;
            TxtPackageId = info.trackingNo;
            CabinetName = info.cpName;
            string logoPath = "";
            try
            {
                // An exception anywhere in the logo chain, or from LoadImageAsync, is caught and
                // logged with whatever path was read. The rest of the page still fills.
                logoPath = info.cpLogo.small.url;
                AsyncImageModel.LoadImageAsync(logoPath);
            }
            catch
            {
                sm_log.Warn("cabinet icon info is null,logo path:" + logoPath);
            }
            // A null record list is treated as zero records.
            int iCount = info.trackingDetails == null ? 0 : info.trackingDetails.Count();
            for (int i = 0; i < iCount; i++)
            {
                // Adds at most maxLogisticRecordCnt records. With 5 records, indices 0 to 2 are
                // shown and the "more" link appears; with exactly 3, the link stays collapsed.
                if (i >= maxLogisticRecordCnt) break;
                var trackingDetail = info.trackingDetails[i];
                Add(trackingDetail);
            }
            if (AllTrakingInfoList != null && AllTrakingInfoList.Count > 0)
            {
                // The first record is selected whenever at least one record was added.
                TrackInfoSelectedIndex = 0;
            }
            if (iCount > maxLogisticRecordCnt)
            {
                CheckMoreVisibility = Visibility.Visible;
            }
            else
            {
                CheckMoreVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 正在搜索
        /// </summary>
        private void ShowIsSearching()
        {
            // Starts the animation and hides the other tips; CloseAllTips, ShowNoNet or
            // ShowNoResTip turns it off again.
            EMUI_Loading.SetIsRunning(expressInquiry.ui_emuiLoadingAnim, true);
            LoadingAnimVisibility = Visibility.Visible;
            NoInfoTipVisibility = Visibility.Collapsed;
            NoNetTipVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 无网络连接提示
        /// </summary>
        private void ShowNoNet()
        {
            // Same reset as CloseAllTips, except that the no-network tip is then shown.
            LoadingAnimVisibility = Visibility.Collapsed;
            EMUI_Loading.SetIsRunning(expressInquiry.ui_emuiLoadingAnim, false);
            NoInfoTipVisibility = Visibility.Collapsed;
            NoNetTipVisibility = Visibility.Visible;
        }

        /// <summary>
        /// 无查询结果提示
        /// </summary>
        public void ShowNoResTip()
        {
            // Stays silent while the tab view is showing, meaning no query has been sent since the
            // search text was emptied.
            if (m_showOriginalPage)
                return;
            LoadingAnimVisibility = Visibility.Collapsed;
            EMUI_Loading.SetIsRunning(expressInquiry.ui_emuiLoadingAnim, false);
            NoInfoTipVisibility = Visibility.Visible;
            NoNetTipVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 跳转我的包裹界面
        /// </summary>
        public void ShowMyPackagePage()
        {
            // Goes back to the main page and clears the search text before choosing a tab.
            ReturnToQueryTab();
            BackButton();
            // If the collected panel is empty, the uncollected tab is shown. If only the
            // uncollected panel is empty, the collected tab is shown. With both non-empty, or both
            // empty, the uncollected tab is the default.
            if (expressInquiry.signPanel.Children.Count <= 0)
            {
                SignOrUnSignBtnShowChange(false);
                return;
            }
            if (expressInquiry.unsignPanel.Children.Count <= 0)
            {
                SignOrUnSignBtnShowChange(true);
                return;
            }
            SignOrUnSignBtnShowChange(false);
        }
        #endregion

    }
}
