/*
 * Keeps one shared view model through which the user binds phone numbers (when logged in), each
 * with a dial code from an embedded XML list, and unbinds them, holding a data list and a bound UI
 * list in step. Commands switch among main, add and delete tabs and start BackgroundWorker jobs
 * that send a verification code, bind, unbind, or fetch logo-and-name entries. Workers are built
 * on first use; while busy, unbind requests queue and the others are dropped. A successful bind or
 * unbind makes ExpressData.g_comTool recheck parcels for every stored phone, and Dispose detaches
 * the workers.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace NS_CardExpress
{
    public class SettingPageViewModel : BindableBase
    {
        /// <summary>
        /// Created lazily by CreatInstance; because the constructor is private, every caller shares
        /// its lists, tab state and workers.
        /// </summary>
        private static SettingPageViewModel _instance = null;
        /// <summary>
        /// 创建单例对象
        /// </summary>
        public static SettingPageViewModel CreatInstance()
        {
            if (_instance == null) _instance = new SettingPageViewModel();
            return _instance;
        }

        /// <summary>
        /// Full "ISO+tel" form; GetSectionCode keeps only the digits after the last '+'.
        /// TxtSectionCode writes back here whenever it holds an entry from the region list.
        /// </summary>
        private string m_sectionCode = "CN+86";
        /// <summary>
        /// Data side of the bound numbers, kept in step with PhoneNumberList: AddBindPhone2UI
        /// appends to both and DeleteOK removes from both.
        /// </summary>
        public List<PhoneNo> m_phoneNumberList = new List<PhoneNo>();
        /// <summary>
        /// Entries of the form "CN+86" built from the resource XML; m_plainCodeList holds the
        /// matching tel-code at the same index.
        /// </summary>
        private List<string> m_regionCodeList = new List<string>();
        private List<string> m_plainCodeList = new List<string>();
        //最多可以添加几个手机号
        const int m_phoneCount = 5;
        /// <summary>
        /// TabWidgetSelectedIndex is only ever set to one of these three values in this class.
        /// </summary>
        const int m_tabIdx_main = 0;
        const int m_tabIdx_addPhone = 1;
        const int m_tabIdx_deletePhone = 2;

        /// <summary>
        /// GetRegionCodeList must run before InitSectionCode, which copies the list it fills into
        /// SectionCodeList; in the other order SectionCodeList would stay empty.
        /// </summary>
        private SettingPageViewModel()
        {
            GetRegionCodeList();
            InitSectionCode();
            InitCommand();
            InitValidationCodeCommand();
        }

        int _tabWidgetSelectedIndex = 0;
        public int TabWidgetSelectedIndex
        {
            get { return _tabWidgetSelectedIndex; }
            set
            {
                _tabWidgetSelectedIndex = value;
                RaisePropertyChanged("TabWidgetSelectedIndex");
            }
        }

        Visibility _loginGridVisibility = Visibility.Collapsed;
        public Visibility LoginGridVisibility
        {
            get { return _loginGridVisibility; }
            set { _loginGridVisibility = value;
                RaisePropertyChanged("LoginGridVisibility");
            }
        }
        Visibility _confirmDeleteDialogVisibility = Visibility.Collapsed;
        public Visibility ConfirmDeleteDialogVisibility
        {
            get { return _confirmDeleteDialogVisibility; }
            set {
                _confirmDeleteDialogVisibility = value;
                RaisePropertyChanged("ConfirmDeleteDialogVisibility");
            }
        }

        /// <summary>
        /// Set on the delete tab from the network state at the moment a number is clicked.
        /// </summary>
        Visibility _noNetTipTwo = Visibility.Collapsed;
        public Visibility NoNetTipTwo
        {
            get { return _noNetTipTwo; }
            set
            {
                _noNetTipTwo = value;
                RaisePropertyChanged("NoNetTipTwo");
            }
        }

        Visibility _noNetTipVisibility= Visibility.Collapsed;
        public Visibility NoNetTipVisibility
        {
            get { return _noNetTipVisibility; }
            set {
                _noNetTipVisibility = value;
                RaisePropertyChanged("NoNetTipVisibility");
            }
        }

        /// <summary>
        /// RefreshUIPhoneCount turns this off once PhoneNumberList reaches m_phoneCount entries,
        /// which is how the limit of five is held.
        /// </summary>
        bool _isAddPhoneBtnEnable = true;
        public bool IsAddPhoneBtnEnable
        {
            get { return _isAddPhoneBtnEnable; }
            set {
                _isAddPhoneBtnEnable = value;
                RaisePropertyChanged("IsAddPhoneBtnEnable");
            }
        }

        /// <summary>
        /// Text such as "3/5", written by RefreshUIPhoneCount.
        /// </summary>
        string _phoneNumberCount = null;
        public string PhoneNumberCount
        {
            get { return _phoneNumberCount; }
            set {
                _phoneNumberCount = value;
                RaisePropertyChanged("PhoneNumberCount");
            }
        }

        /// <summary>
        /// Masked number shown on the delete tab, set by OnContactListItemClicked.
        /// </summary>
        string _deletePhoneInfo = null;
        public string DeletePhoneInfo
        {
            get { return _deletePhoneInfo; }
            set {
                _deletePhoneInfo = value;
                RaisePropertyChanged("DeletePhoneInfo");
            }
        }

        /// <summary>
        /// Turned off by AddPhoneOver while a bind is pending and turned back on by
        /// OnBindPhoneCompleted after a successful bind.
        /// </summary>
        bool _isAddPhoneOverBtnEnable;
        public bool IsAddPhoneOverBtnEnable
        {
            get { return _isAddPhoneOverBtnEnable; }
            set {
                _isAddPhoneOverBtnEnable = value;
                RaisePropertyChanged("IsAddPhoneOverBtnEnable");
            }
        }

        public DelegateCommand<SettingPage> BtnAddPhone { get; set; }
        public DelegateCommand BtnDeleteTabReturn { get; set; }
        public DelegateCommand BtnAddPhoneReturn { get; set; }
        public DelegateCommand BtnDeleteOK { get; set; }
        public DelegateCommand BtnDeleteCancle { get; set; }
        public DelegateCommand<SettingPage> BtnAddPhoneOver { get; set; }
        public DelegateCommand BtnLogin { get; set; }
        public DelegateCommand BtnCancleLogin { get; set; }

        /// <summary>
        /// UI items for the bound numbers; RefreshUIPhoneCount counts this collection, not
        /// m_phoneNumberList.
        /// </summary>
        ObservableCollection<ContactListItem> _phoneNumberList = new ObservableCollection<ContactListItem>();
        /// <summary>
        /// ShowCpSource puts sources at positions 0 to 9 here and later ones in _cpPanelTwoList.
        /// </summary>
        ObservableCollection<BottomCpInfoItem> _cpPanelOneList = new ObservableCollection<BottomCpInfoItem>();
        ObservableCollection<BottomCpInfoItem> _cpPanelTwoList = new ObservableCollection<BottomCpInfoItem>();
        public ObservableCollection<ContactListItem> PhoneNumberList
        {
            get { return _phoneNumberList; }
            set {
                _phoneNumberList = value;
                RaisePropertyChanged("PhoneNumberList");
            }
        }
        public ObservableCollection<BottomCpInfoItem> CpPanelOneList
        {
            get { return _cpPanelOneList; }
            set {
                _cpPanelOneList = value;
                RaisePropertyChanged("CpPanelOneList");
            }
        }
        public ObservableCollection<BottomCpInfoItem> CpPanelTwoList 
        {
            get { return _cpPanelTwoList; }
            set
            {
                _cpPanelTwoList = value;
                RaisePropertyChanged("CpPanelTwoList");
            }
        
        }
        /// <summary>
        /// AddPhone and AddPhoneOver receive the SettingPage as the command parameter; the other
        /// handlers take none.
        /// </summary>
        private void InitCommand()
        {
            BtnAddPhone = new DelegateCommand<SettingPage>(AddPhone);
            BtnDeleteTabReturn = new DelegateCommand(DeleteTabReturn);
            BtnAddPhoneReturn = new DelegateCommand(AddPhoneReturn);
            BtnDeleteOK = new DelegateCommand(DeleteOK);
            BtnAddPhoneOver = new DelegateCommand<SettingPage>(AddPhoneOver);
            BtnLogin = new DelegateCommand(Login);            
            BtnCancleLogin = new DelegateCommand(CancleLogin);
            BtnDeleteCancle = new DelegateCommand(DeleteCancle);
        }

        /// <summary>
        /// Page captured by AddPhone and AddPhoneOver; Run_sendCode and OnBindPhoneCompleted reach
        /// the page's controls through it, so one of those commands must have run first.
        /// </summary>
        SettingPage addPhoneSetPage;
        private void AddPhone(SettingPage window)
        {
            addPhoneSetPage = window;
            // When logged in, opens the add tab with empty inputs, a code widget whose timer is
            // stopped and text restored, and the agreement box ticked; otherwise only the login
            // overlay appears.
            if (NS_CardTools.GlobalTools.IsLogin())
            {
                TabWidgetSelectedIndex = m_tabIdx_addPhone;
                TxtPhoneEdit = "";
                TxtLineEidt = "";
                window.ui_lineEditValidationCode.stopTimer();
                window.ui_lineEditValidationCode.UpdateGetCodeTxt(true);
                window.ui_agreeCheck.IsChecked = true;
            }
            else
            {
                LoginGridVisibility = Visibility.Visible;
            }
            // The click is reported in both branches.
            NS_CardTools.IPC_Base.report("A018", "19", "", "", "", "", "", "", "add phone clicked", "");
        }
        private void DeleteTabReturn()
        {
            TabWidgetSelectedIndex = m_tabIdx_main;
        }
        private void AddPhoneReturn()
        {
            TabWidgetSelectedIndex = m_tabIdx_main;
        }
        //确认删除
        private void DeleteOK()
        {
            // Acts on m_curPhoneItem, which OnContactListItemClicked stored when the user chose
            // the number.
            ConfirmDeleteDialogVisibility = Visibility.Collapsed;
            TabWidgetSelectedIndex = m_tabIdx_main;
            if (m_curPhoneItem == null) return;
            //删除添加按钮变为可点击状态
            IsAddPhoneBtnEnable = true;
            if (m_curPhoneItem != null) {
                // The number is removed from the data list, from g_comTool and from the UI before
                // the unbind request is made; Run_unbindPhone and its worker only log a failure
                // and do not put it back.
                m_phoneNumberList.Remove(m_curPhoneItem.m_data);
                if (ExpressData.g_comTool != null) {
                    ExpressData.g_comTool.delPhoneInfo(m_curPhoneItem.m_data);
                }
                //删除UI
                PhoneNumberList.Remove(m_curPhoneItem);
                // PhoneNumberList already lacks the item here, so the count and add button reflect
                // the removal.
                RefreshUIPhoneCount();
                ParaBindPhone para = new ParaBindPhone();
                para.data = new BindPhoneNoData();
                para.data.operateType = ExpressData.OP_UNBIND_PHONE;             
                // The request uses the item's stored number and section code, not the current
                // dial-code selection.
                para.data.phoneNoList = new PhoneNo[] { new PhoneNo() { phoneNo = m_curPhoneItem.m_data.phoneNo, sectionCode = m_curPhoneItem.m_data.sectionCode } };
                Run_unbindPhone(para);
            }
            // Cleared so a second confirm does nothing until another number is clicked.
            m_curPhoneItem = null;
        }
        void DeleteCancle()
        {
            // Only hides the dialog; the delete tab and m_curPhoneItem stay as they are.
            ConfirmDeleteDialogVisibility = Visibility.Collapsed;
        }
        private void AddPhoneOver(SettingPage window)
        {
            addPhoneSetPage = window;
            //禁用确认按钮，防止频繁点击
            IsAddPhoneOverBtnEnable = false;
            ParaBindPhone para = new ParaBindPhone();
            para.data = new BindPhoneNoData();
            para.data.operateType = ExpressData.OP_BIND_PHONE;
            // The section code comes from m_sectionCode, which follows the country chosen in
            // TxtSectionCode.
            para.data.phoneNoList = new PhoneNo[] { new PhoneNo() { phoneNo = TxtPhoneEdit,verifyCode=TxtLineEidt,sectionCode=GetSectionCode() } };
            // The typed verification code travels with the number in one request; the server's
            // reply code, checked in ThreadBindPhone, decides whether the bind took.
            Run_bindPhone(para);
            
        }
        private void Login()
        {
            LoginGridVisibility = Visibility.Collapsed;
            // The overlay is hidden before the login window opens.
            NS_CardTools.GlobalTools.OpenLoginWindow();
        }
        private void CancleLogin()
        {
            LoginGridVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Turns whatever was typed into one exact list entry: a tel-code after '+' is looked up
        /// first, then any entry containing the text, and otherwise the box is emptied.
        /// </summary>
        public void SectionCodeTextLostFocus()
        {
            string inputSectionCode = TxtSectionCode.Trim();
            string inputCodeNumbersOnly = "";
            // Blank input leaves both the text and m_sectionCode unchanged.
            if (inputSectionCode.Length<=0)
            {
                return;
            }
            if(inputSectionCode.Contains("+"))
            {
                // Example: "CN+86" splits into "CN" and "86", so "86" is matched against the
                // tel-codes; "+44" yields "44". Without a '+' this stays empty.
                inputCodeNumbersOnly = inputSectionCode.Split('+').ElementAt(1);
            }
            for (int i = 0; i < m_plainCodeList.Count; i++)
            {
                // A hit at index i selects m_regionCodeList[i]; when several entries share a
                // tel-code, the first index wins.
                if (inputCodeNumbersOnly == m_plainCodeList[i])
                {
                    TxtSectionCode = m_regionCodeList[i];
                    return;
                }
            }
            for (int i = 0; i < m_regionCodeList.Count; i++)
            {
                // Substring match on the raw text, first hit wins: typing "86" picks the first
                // entry containing "86" anywhere, which need not be the entry whose tel-code is
                // exactly 86.
                if (m_regionCodeList[i].Contains(inputSectionCode))
                {
                    TxtSectionCode = m_regionCodeList[i];
                    return;
                }
            }
            // Unmatched text empties the box; the setter does not treat "" as a list entry, so
            // m_sectionCode keeps the last valid choice.
            TxtSectionCode = "";
        }
        void GetRegionCodeList()
        {
            // Loads only once; later calls return because the lists are already filled.
            if (m_regionCodeList.Count() > 0)
            {
                return;
            }
            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Embedded resource name; GetManifestResourceStream returns null if the assembly has
            // no resource of this name.
            string file_path = "DllCardExpress.Resources.sectionCode.xml";
            var stream = assembly.GetManifestResourceStream(file_path);
            XElement doc = XElement.Load(stream);
            // Each child of country-list must carry iso-2code and tel-code attributes; Attribute
            // returns null for a missing one and reading Value would then throw.
            var countries = doc.Element("country-list").Elements();
            foreach(var node in countries)
            {
                //region code
                string regionCode = node.Attribute("iso-2code").Value;
                //plain code
                regionCode += '+' + node.Attribute("tel-code").Value;
                // Both lists grow together, one item per country, so an index means the same
                // country in each.
                m_plainCodeList.Add(node.Attribute("tel-code").Value);
                m_regionCodeList.Add(regionCode);
            }
        }
        ObservableCollection<string> _sectionCodeList = new ObservableCollection<string>();
        string _txtSectionCode = "CN+86";
        public string TxtSectionCode
        {
            get { return _txtSectionCode; }
            set
            {
                _txtSectionCode = value;
                // Only an exact list entry updates m_sectionCode; partial text is displayed but
                // ignored until SectionCodeTextLostFocus replaces it.
                if (m_regionCodeList.Contains(value)) m_sectionCode = value;
                RaisePropertyChanged("TxtSectionCode");                
            }
        }
        public ObservableCollection<string> SectionCodeList
        {
            get { return _sectionCodeList; }
            set
            {
                _sectionCodeList = value;
                RaisePropertyChanged("SectionCodeList");
            }
        }

        private void InitSectionCode()
        {
            // Copies the entries in file order into the bound collection; called once from the
            // constructor.
            for (int i = 0; i < m_regionCodeList.Count(); i++)
            {
                SectionCodeList.Add(m_regionCodeList[i]);
            }
        }

        //更新UI上已添加手机号的数目及判断是否可以继续添加
        void RefreshUIPhoneCount()
        {
            // Counted from the UI list, so callers add or remove the ContactListItem before
            // calling. Example: three items give "3/5" with adding enabled; five give "5/5".
            int sum = PhoneNumberList.Count;
            PhoneNumberCount = sum.ToString() + "/" + m_phoneCount.ToString();
            // This disables the button at the limit and enables it below the limit.
            if (sum >= m_phoneCount)
            {
                IsAddPhoneBtnEnable = false;
            }
            else
            {
                IsAddPhoneBtnEnable = true;
            }
        }

        //解绑手机
        void Run_unbindPhone(ParaBindPhone para)
        {
            // Checked before queueing, so a request made while offline is dropped rather than
            // queued.
            if (!ExpressData.NetAvailable())
            {
                ExpressData.sm_log.Warn("network not connected,unbind phone failed");
                return;
            }
            if(para==null)
            {
                return;
            }
            // On the first call the worker is created and wired; it cannot be busy yet, so control
            // goes straight to RunWorkerAsync.
            if (m_bgwUnbindPhone == null)
            {
                m_bgwUnbindPhone = new BackgroundWorker();
                m_bgwUnbindPhone.WorkerSupportsCancellation = true;
                m_bgwUnbindPhone.DoWork += new DoWorkEventHandler(ThreadUnbindPhone);
                m_bgwUnbindPhone.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnUnbindPhoneCompleted);

            }
            else
            {
                // One request at a time: a second request while busy is queued and run when the
                // current one completes.
                if (m_bgwUnbindPhone.IsBusy == true)
                {
                    ExpressData.sm_log.Info("unbind phone is busy,queued");
                    m_pendingUnbind.Enqueue(para);
                    return;
                }
            }
            m_bgwUnbindPhone.RunWorkerAsync(para);
        }
        void ThreadUnbindPhone(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; e.Result is set only at the end, so every early return
            // leaves it null and OnUnbindPhoneCompleted stops at its null check.
            ParaBindPhone para = e.Argument as ParaBindPhone;
            ExpressData.sm_log.Info("unbinding phone");
            // IPC_Express writes its reply text into this buffer, which is parsed as JSON below.
            StringBuilder base64Res = new StringBuilder(NS_Controls.BufSize.BufSize_1M);
            bool invokeRes = true;
            String requestId;
            try
            {
                invokeRes = IPC_Express.BindUnbindPhonePackage(
                    para.data, base64Res, out requestId);
            }
            catch
            {
                ExpressData.sm_log.Warn("unbind phone failed in dll");
                return;
            }
            if (invokeRes == false)
            {
                ExpressData.sm_log.Error("unbind phone number with wrong param,quit");
                return;
            }
            ResBindUnbind response = NS_CardTools.JsonSerialization.JsonToObject<ResBindUnbind>(base64Res.ToString());
            bool isRequestSucceed = false;
            try
            {
                // Success means the code parses to zero: "0" passes, "1001" fails, and a null
                // response or non-numeric code throws and is logged as invalid.
                isRequestSucceed = long.Parse(response.code) == 0;
            }
            catch
            {
                ExpressData.sm_log.Warn("response of unbinding phone no is invalid,quit requestId " + requestId);
                return;
            }
            if (!isRequestSucceed)
            {
                ExpressData.sm_log.Error("unbind phone no fail,error code:" + response.code + "requestId : " + requestId);
                return;
            }
            ExpressData.sm_log.Info("unbind phone success");
            // OnUnbindPhoneCompleted requeries parcels only when it sees m_errCode 0.
            para.m_errCode = 0;
            
            e.Result = para;
        }
        void OnUnbindPhoneCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Starts the next queued unbind before this result is handled; BackgroundWorker clears
            // IsBusy before raising RunWorkerCompleted, so the worker can be restarted from here.
            if (m_pendingUnbind.Count > 0 && m_bgwUnbindPhone != null && !m_bgwUnbindPhone.IsBusy)
            {
                m_bgwUnbindPhone.RunWorkerAsync(m_pendingUnbind.Dequeue());
            }
            if ((e.Error == null) && (!e.Cancelled))
            {
                ParaBindPhone para = e.Result as ParaBindPhone;
                if (para == null)
                {
                    return;
                }
                if ((para.m_errCode == 0))
                {                  
                    // With no g_comTool the unbind still stands but no parcel recheck runs.
                    if (ExpressData.g_comTool != null)
                    {
                        //解绑成功后，重新查询一遍所有手机的快递包裹
                        ExpressData.sm_log.Info("unbind phone succeed,qry all packageInfo");
                        ParaCheckPackage para2 = new ParaCheckPackage();
                        para2.data = new PackageInfoData();
                        // DeleteOK has already passed this number to delPhoneInfo before the
                        // request was sent.
                        para2.data.phoneNoList = ExpressData.g_comTool.GetPhoneArray();
                        ExpressData.g_comTool.run_checkPackageInfo(para2);
                    }
                }
            }

        }
        string GetSectionCode()
        {
            // Keeps the digits after the last '+': "CN+86" gives "86". With no '+', LastIndexOf
            // returns -1, so the whole string comes back; the "86" fallback applies only when an
            // exception occurs, such as m_sectionCode being null.
            string sectionCode = m_sectionCode;
            try
            {
                sectionCode = sectionCode.Substring(sectionCode.LastIndexOf('+')+1);
            }
            catch
            {
                sectionCode = "86";
            }
            return sectionCode;
        }
        void Run_bindPhone(ParaBindPhone para)
        {
            if (!ExpressData.NetAvailable())
            {
                ExpressData.sm_log.Warn("network not connected,bind phone failed");
                return;
            }
            // Unlike unbinding, binding also requires a login.
            if (!NS_CardTools.GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login,bind phone fail");
                return;
            }
            if (m_bgwBindPhone == null)
            {
                m_bgwBindPhone = new BackgroundWorker();
                m_bgwBindPhone.WorkerSupportsCancellation = true;
                m_bgwBindPhone.DoWork += new DoWorkEventHandler(ThreadBindPhone);
                m_bgwBindPhone.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnBindPhoneCompleted);

            }
            else
            {
                // A bind request made while one is running is dropped, not queued.
                if (m_bgwBindPhone.IsBusy == true)
                {
                    ExpressData.sm_log.Info("bind phone is busy,quit");
                    return;
                }
            }
            m_bgwBindPhone.RunWorkerAsync(para);
        }
        void ThreadBindPhone(object sender, DoWorkEventArgs e)
        {
            
            ParaBindPhone para = e.Argument as ParaBindPhone;
            if (para == null)
            {
                return;
            }
            StringBuilder base64Res = new StringBuilder(NS_Controls.BufSize.BufSize_1M);
            bool invokeRes = true;
            String requestId;
            try
            {
                invokeRes = IPC_Express.BindUnbindPhonePackage(
                    para.data, base64Res, out requestId);
            }
            catch
            {
                ExpressData.sm_log.Warn("bind phone failed in dll");
                return;
            }
            if (invokeRes == false)
            {
                ExpressData.sm_log.Error("bind phone number with wrong param");
                return;
            }
            ResBindUnbind response = NS_CardTools.JsonSerialization.JsonToObject<ResBindUnbind>(base64Res.ToString());
           
            // A non-zero code is not treated as a failure here: the result goes on with m_success
            // false, which OnBindPhoneCompleted reports as a wrong verification code. Only a
            // failed call, a false return or an unparsable code ends without a result.
            bool isRequestSucceed = false;
            try
            {
                isRequestSucceed = long.Parse(response.code) == 0;
            }
            catch
            {
                ExpressData.sm_log.Warn("bind phone fail,response:" + base64Res.ToString() + "requestId " + requestId);
                return;
            }
            para.m_errCode = 0;
            para.m_success = isRequestSucceed;
            e.Result = para;
        }
        void OnBindPhoneCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((e.Error == null) && (!e.Cancelled))
            {
                ParaBindPhone para = e.Result as ParaBindPhone;
                if (para == null)
                {
                    return;
                }
                if ((para.m_errCode == 0))
                {
                    if (!para.m_success)
                    {
                        //验证码错误
                        ValidationCodeTipVisibility = Visibility.Visible;
                        ExpressData.sm_log.Error("wrong varification code");                      
                        return;
                    }
                    IsAddPhoneOverBtnEnable = true;
                    ExpressData.sm_log.Info("bind phone number success");                    
                    addPhoneSetPage.ui_lineEditValidationCode.UpdateGetCodeTxt(true);
                    addPhoneSetPage.ui_lineEditValidationCode.stopTimer();
                    TabWidgetSelectedIndex = m_tabIdx_main;
                    //UI更新                  
                    string addedPhoneTxt = TxtPhoneEdit;
                    PhoneNo phoneInfo = new PhoneNo();
                    phoneInfo.phoneNo = addedPhoneTxt;
                    phoneInfo.sectionCode = GetSectionCode();
                    AddBindPhone2UI(phoneInfo);
                    if (ExpressData.g_comTool != null)
                    {
                        ExpressData.g_comTool.addPhoneInfo(phoneInfo);
                        //绑定手机后，重新查询一遍所有手机的快递包裹
                        ParaCheckPackage para2 = new ParaCheckPackage();
                        para2.data = new PackageInfoData();
                        para2.data.phoneNoList = ExpressData.g_comTool.GetPhoneArray();
                        ExpressData.g_comTool.run_checkPackageInfo(para2);
                        ExpressData.sm_log.Info("bindPhone over,check pack info for new phone");
                    }
                    
                }
            }

        }
        //从本地加载绑定手机信息，先清空UI上已有的，再加载新的
        public void AddBindPhone2UI(List<PhoneNo> phoneList)
        {
            // Any selected item is dropped, since its ContactListItem is about to leave
            // PhoneNumberList.
            m_curPhoneItem = null;
            m_phoneNumberList.Clear();
            PhoneNumberList.Clear();
            // Shows "0/5" and re-enables the add button before refilling.
            RefreshUIPhoneCount();
            // A null list leaves nothing bound and the count at "0/5".
            if (phoneList == null) return; 
            foreach (var phone in phoneList)
            {               
                AddBindPhone2UI(phone);
            }
        }
        public void AddBindPhone2UI(PhoneNo phone)
        {
            // The entry boxes are cleared for every number added, including each one loaded from a
            // list.
            TxtPhoneEdit = "";
            TxtLineEidt = "";
            // Appended to the data list and the UI list together so the two stay in step.
            m_phoneNumberList.Add(phone);
            ContactListItem item = new ContactListItem();
            item.SetData(phone);
            PhoneNumberList.Add(item);
            //手机号条目的点击事件
            item.m_clickContactItem = OnContactListItemClicked;
            RefreshUIPhoneCount();
        }
        public void OnContactListItemClicked(ContactListItem item)
        {
            string phoneShowTxt = item.Phone();
            // Masks the fourth to seventh characters for display: "13812345678" becomes
            // "138****5678", and a seven-character number keeps only its first three. Shorter or
            // null text is left as it is.
            if (phoneShowTxt != null && phoneShowTxt.Length >= 7)
            {
                phoneShowTxt = phoneShowTxt.Substring(0, 3) + "****" + phoneShowTxt.Substring(7);
            }
            DeletePhoneInfo = phoneShowTxt;
            TabWidgetSelectedIndex = m_tabIdx_deletePhone;
            // Remembered for DeleteOK, which acts on this item once the delete is confirmed.
            m_curPhoneItem = item;
            // The no-network tip is decided when the delete tab opens; Run_unbindPhone checks the
            // network again when the request is made.
            if (!ExpressData.NetAvailable())
            {
                NoNetTipTwo = Visibility.Visible;
            }
            else
            {
                NoNetTipTwo = Visibility.Collapsed;
            }
        }
        //查询快递cp源列表
        public void Run_checkCPSourceList()
        {            
            // Same lazy worker setup as binding; a query started while one is running is dropped.
            if (m_bgwQryCPSource == null)
            {
                m_bgwQryCPSource = new BackgroundWorker();
                m_bgwQryCPSource.WorkerSupportsCancellation = true;
                m_bgwQryCPSource.DoWork += new DoWorkEventHandler(ThreadQryCPSourceList);
                m_bgwQryCPSource.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnQryCPSourceListOver);
            }
            else
            {
                if (m_bgwQryCPSource.IsBusy == true)
                {
                    ExpressData.sm_log.Info("qry cp source list is busy ,quit");
                    return;
                }
            }
            m_bgwQryCPSource.RunWorkerAsync();
        }   
        BackgroundWorker m_bgwUnbindPhone = null;
        Queue<ParaBindPhone> m_pendingUnbind = new Queue<ParaBindPhone>();
        private void OnQryCPSourceListOver(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((e.Error == null) && (!e.Cancelled))
            {
                // The worker hands its result over through the m_cpSource field rather than
                // e.Result; if this run stopped before parsing, the field still holds any earlier
                // result and that is shown again.
                if (m_cpSource == null)
                {
                    ExpressData.sm_log.Info("invalid cp source list data,quit");
                    return;
                }
                // ShowCpSource creates BottomCpInfoItem objects and changes bound collections, so
                // it is posted to the application dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowCpSource();
                }));
                
            }
        }

        BackgroundWorker m_bgwBindPhone = null;
        BackgroundWorker m_bgwQryCPSource = null;
        CPSourceRes m_cpSource = null;
        private void ThreadQryCPSourceList(object sender, DoWorkEventArgs e)
        {
            // The list is requested in the current UI language.
            string localLanguage = NS_CardTools.GlobalTools.g_currentLanguage;
            StringBuilder base64Res = new StringBuilder(NS_Controls.BufSize.BufSize_50K);
            bool success = false;
            string requestId;
            try
            {
                success= IPC_Express.QryCPSourceList(localLanguage, base64Res,out requestId);
            }
            catch
            {
                ExpressData.sm_log.Error("qry cp source list went wrong in dll , quit");
                return;
            }
            string resData = base64Res.ToString();
            if (!success)
            {               
                ExpressData.sm_log.Info("qry cp source list return false,res:" + resData+ "requestId " + requestId);
                return;
            }
            // A null parse result is stored as well, which makes OnQryCPSourceListOver stop
            // without showing anything.
            m_cpSource = NS_CardTools.JsonSerialization.JsonToObject<CPSourceRes>(resData);
            if (m_cpSource == null)
            {
               ExpressData.sm_log.Info("qry cp source Serialize failed requestId " + requestId);
            }             
           
        }
        public void ShowCpSource()
        {
            AbilityDataSource[] dataList = null;
            try
            {
                // Only the first ability's sources are used; a null anywhere on this path or an
                // empty abilities array throws, is caught, and leaves both panels untouched.
                dataList = m_cpSource.data.abilities[0].dataSource;
            }
            catch
            {
                ExpressData.sm_log.Warn("invalid cp source data , cp source not shown,quit");
                return;
            }
            if (dataList == null|| dataList.Count() <= 0)
            {
                ExpressData.sm_log.Warn("cp source data count = 0 , cp source not shown,quit");
                return;
            }   
            CpPanelOneList.Clear();
            for (int i = 0; i < dataList.Count(); i++)
            {
                AbilityDataSource dataSource = dataList[i];
                if (dataSource != null)
                {
                    var item = new BottomCpInfoItem();
                    item.SetLogo(dataSource.logoUrl);
                    item.ui_text.Text = dataSource.name;
                    // Split by source position: 0 to 9 fill panel one, later ones panel two. A
                    // null entry is skipped but still takes its position, so a null at position 3
                    // leaves panel one with nine items.
                    if(i<=9)
                    {
                        CpPanelOneList.Add(item);
                    }
                    else
                    {
                        CpPanelTwoList.Add(item);
                    }
                }
            }
        }
        public bool CheckIsExist(string phoneTxt)
        {
            // Text shorter than seven characters is never reported as bound. A match needs both
            // the number and the section code compared with the digits of the current dial-code
            // choice: "13812345678" with "CN+86" matches a stored entry whose sectionCode is "86".
            if (phoneTxt.Length >= 7)
            {
                for (int i=0;i<m_phoneNumberList.Count();i++)
                {
                    if (m_phoneNumberList[i]!=null && m_phoneNumberList[i].phoneNo == phoneTxt && m_phoneNumberList[i].sectionCode == GetSectionCode())
                    {
                            return true;                           
                        
                    }
                }
            }
            return false;
        }

        public void ShowLoginPage()
        {
            // The overlay is shown only when not logged in.
            if (NS_CardTools.GlobalTools.IsLogin())
            {
                LoginGridVisibility = Visibility.Collapsed;
            }
            else
            {
                LoginGridVisibility = Visibility.Visible;
            }
        }

        //发送验证码box的内容变化
        string _txtPhoneEdit = null;
        public string TxtPhoneEdit
        {
            get { return _txtPhoneEdit; }
            set
            {
                _txtPhoneEdit = value;
                RaisePropertyChanged("TxtPhoneEdit");
            }
        }
        string _txtLineEidt = null;
        public string TxtLineEidt
        {
            get { return _txtLineEidt; }
            set
            {
                _txtLineEidt = value;
                RaisePropertyChanged("TxtLineEidt");
            }
        }
        public void Run_sendCode()
        {
            if (!ExpressData.NetAvailable())
            {
                ExpressData.sm_log.Warn("network not connected,send code failed");
                return;
            }
            if (!NS_CardTools.GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login,send code fail");
                return;
            }
            // The page saved by AddPhone or AddPhoneOver supplies the input check and the message
            // box.
            SettingPage window = addPhoneSetPage;
            string phoneNumber = TxtPhoneEdit;
            // Empty input asks the page to check its fields and sends nothing.
            if(phoneNumber.Length<=0)
            {
                window.checkInput();
                return;
            }
            //手机号打码
            if (phoneNumber.Length >= 7)
            {
                phoneNumber = phoneNumber.Substring(0,3)+"****"+phoneNumber.Substring(7);
            }
            // Placeholders {0} and {1} are replaced with the masked number and "5".
            string str = NS_CardTools.GlobalTools.GetResourceValue("IDS_Express_CodeHasSentValidIn5Min").ToString();
            str = str.Replace("{0}", phoneNumber);
            str = str.Replace("{1}", "5");
            window.ui_animMsgBox.Content = str;
            // The message is shown before the busy check, so it also appears when a send is
            // already running and this request is dropped.
            window.ui_animMsgBox.Show();            
            if (m_bgwSendCode == null)
            {
                m_bgwSendCode = new BackgroundWorker();
                m_bgwSendCode.WorkerSupportsCancellation = true;

                m_bgwSendCode.DoWork += new DoWorkEventHandler(ThreadSendCode);
                m_bgwSendCode.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnSendCodeCompleted);
            }
            else
            {
                if (m_bgwSendCode.IsBusy == true)
                {
                    return;
                }
            }
            m_bgwSendCode.RunWorkerAsync();

        }
        /// <summary>
        /// Empty: the outcome of sending the code is only logged in ThreadSendCode and nothing
        /// reaches the page.
        /// </summary>
        void OnSendCodeCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }
        BackgroundWorker m_bgwSendCode = null;
        void ThreadSendCode(object sender, DoWorkEventArgs e)
        {            
            // Builds the number as dial digits plus phone, leaving out "86": "CN+86" with
            // "13812345678" gives "13812345678", while a code "44" with "7700900123" gives
            // "447700900123".
            string phoneNoH5 = GetSectionCode();
            if (phoneNoH5 == "86")
            {
                phoneNoH5 = "";
            }
            // TxtPhoneEdit is read on the worker thread, at the time the job runs.
            phoneNoH5 += TxtPhoneEdit;
            StringBuilder base64Res = new StringBuilder(NS_Controls.BufSize.BufSize_128B);
            try
            {
                string requestId;
                bool invokeRes = IPC_Express.SendVerifyCode(phoneNoH5, base64Res, out requestId);
                ExpressData.sm_log.Info("sending varification code :" + invokeRes);
            }
            catch
            {
                ExpressData.sm_log.Warn("send verification code failed in dll");
            }

        }
        //窗口退出时
        public void Dispose()
        {
            // Each busy worker gets CancelAsync before its handlers are detached; removing with a
            // new delegate works because delegates compare equal by target and method.
            if (m_bgwBindPhone != null)
            {
                if (m_bgwBindPhone.IsBusy)
                {
                    m_bgwBindPhone.CancelAsync();
                }
                m_bgwBindPhone.DoWork -= new DoWorkEventHandler(ThreadBindPhone);
                m_bgwBindPhone.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnBindPhoneCompleted);

            }
            if (m_bgwUnbindPhone != null)
            {
                if (m_bgwUnbindPhone.IsBusy)
                {
                    m_bgwUnbindPhone.CancelAsync();
                }
                m_bgwUnbindPhone.DoWork -= new DoWorkEventHandler(ThreadUnbindPhone);
                m_bgwUnbindPhone.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnUnbindPhoneCompleted);

            }

            if (m_bgwQryCPSource != null)
            {
                if (m_bgwQryCPSource.IsBusy)
                {
                    m_bgwQryCPSource.CancelAsync();
                }
                m_bgwQryCPSource.DoWork -= new DoWorkEventHandler(ThreadQryCPSourceList);
                m_bgwQryCPSource.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnQryCPSourceListOver);

            }
            if (m_bgwSendCode != null)
            {
                if (m_bgwSendCode.IsBusy)
                {
                    m_bgwSendCode.CancelAsync();
                }
                m_bgwSendCode.DoWork -= new DoWorkEventHandler(ThreadSendCode);
                m_bgwSendCode.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnSendCodeCompleted);

            }

           
            // With the fields nulled, each Run_ method builds and wires a new worker on its next
            // call, so the shared instance stays usable after Dispose.
            m_bgwBindPhone = null;
            m_bgwQryCPSource = null;
            m_bgwUnbindPhone = null;
            m_bgwSendCode = null;
        }

        Visibility _vlidationCodeTipVisibility = Visibility.Collapsed;
        public Visibility ValidationCodeTipVisibility
        {
            get { return _vlidationCodeTipVisibility; }
            set
            {
                _vlidationCodeTipVisibility = value;
                RaisePropertyChanged("ValidationCodeTipVisibility");
            }
        }
        /// <summary>
        /// Set by OnContactListItemClicked, used and cleared by DeleteOK, and cleared when the list
        /// is reloaded.
        /// </summary>
        ContactListItem m_curPhoneItem = null;
        public DelegateCommand<LineEditValidationCode> BtnGetCode { get; set; }
        private void InitValidationCodeCommand()
        {
            BtnGetCode = new DelegateCommand<LineEditValidationCode>(GetCode);
        }
        private void GetCode(LineEditValidationCode lineEdit)
        {
            // The widget changes its text and starts its timer before Run_sendCode, so the
            // countdown runs even when that method returns early for no network, no login or empty
            // input.
            lineEdit.UpdateGetCodeTxt(false);            
            lineEdit.startTimer();
            Run_sendCode();
        }
        
    }
}
