/*
 * Fetches the list of delivery companies in the background and turns it into items on the
 * send-package page. Run_checkCpInfo starts a BackgroundWorker whose DoWork handler queries
 * through IPC_Express, parses the JSON into m_resCpQuery and signals success with a
 * ParaCheckCPList result. The completion handler then hands m_resCpQuery to ExpressData.g_window.
 * AddCpList2SendTab rebuilds the page's ui_cpStack from such a response, using SetCPInfo for each
 * item's name and brief and GetHref for its link, and toggles NoInternetImage when there is
 * nothing to show. Dispose detaches the worker, so a later Run_checkCpInfo starts with a new one.
 */
using DllCardExpress;
using NS_CardTools;
using NS_Controls;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace NS_CardExpress
{
    /// <summary>
    /// Prism's BindableBase supplies RaisePropertyChanged, which the NoInternetImage setter uses to
    /// notify bindings.
    /// </summary>
    public class SendPackagePageViewModel : BindableBase
    {
        /// <summary>
        /// The page passed to the constructor. AddCpList2SendTab adds and removes children of its
        /// ui_cpStack directly, so it must be set before a list arrives.
        /// </summary>
        SendPackagePage sendPackagePage;

        #region 数据绑定

        private Visibility _noInternetImage;
        #endregion

        #region 成员变量
        //检测cpList线程相关
        private System.ComponentModel.BackgroundWorker m_bgwCheckCp = null;

        /// <summary>
        /// ThreadCheckCpInfo writes this on the worker thread, and OnCheckCpCompleted reads it
        /// after that work has ended. A failed query leaves the previous value in place, while a
        /// failed parse sets it to null.
        /// </summary>
        public ResCpQuery m_resCpQuery;

        #endregion

        #region 初始化

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="view"></param>
        public SendPackagePageViewModel(SendPackagePage view)
        {
            sendPackagePage = view;
        }
        #endregion

        #region 公有属性
        public Visibility NoInternetImage
        {
            get { return this._noInternetImage; }
            // The string must match the property name, or bindings to NoInternetImage won't
            // refresh.
            set { this._noInternetImage = value;RaisePropertyChanged("NoInternetImage"); }
        }
        #endregion

        #region 业务逻辑
        /// <summary>
        /// 发起线程，向服务器查询cpList的信息
        /// </summary>
        public void Run_checkCpInfo()
        {
            //检测cpList表信息线程
            if (m_bgwCheckCp == null)
            {
                m_bgwCheckCp = new System.ComponentModel.BackgroundWorker();
                // CancelAsync in Dispose throws InvalidOperationException unless this is true.
                m_bgwCheckCp.WorkerSupportsCancellation = true;
                // Handlers are attached only when the worker is created, so reusing the same
                // worker never stacks duplicate handlers.
                m_bgwCheckCp.DoWork += ThreadCheckCpInfo;
                m_bgwCheckCp.RunWorkerCompleted += OnCheckCpCompleted;
            }
            else if (m_bgwCheckCp.IsBusy)
            {
                // RunWorkerAsync throws InvalidOperationException on a busy worker, so an
                // overlapping request is dropped with a warning instead.
                ExpressData.sm_log.Warn("check cpList is busy ,quit");
                return;
            }
            //开始线程
            m_bgwCheckCp.RunWorkerAsync();
        }

        /// <summary>
        /// 检测cpList结束后的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCheckCpCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                ParaCheckCPList paraCheckCPList = e.Result as ParaCheckCPList;
                // The early returns in ThreadCheckCpInfo leave e.Result null, and this check turns
                // those failures into no action.
                if (paraCheckCPList == null)
                    return;
                if(paraCheckCPList.m_errCode == 0)
                {
                    // errCode is 0 even when parsing produced null, so m_resCpQuery may be passed
                    // on as null here.
                    ExpressData.g_window.addCpInfoInSendPage(m_resCpQuery);
                }

            }
        }

        /// <summary>
        /// 查询快递公司信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreadCheckCpInfo(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //查询数据
            StringBuilder sb = new StringBuilder(BufSize.BufSize_1M);
            string requestID;
            bool bRet = false;

            try
            {
                // Fills sb with the JSON response text. sb is created with the capacity
                // BufSize.BufSize_1M.
                bRet = IPC_Express.QueryCpInfo(sb, out requestID);
            }
            catch
            {
                ExpressData.sm_log.Warn("query cpList info failed in dll");
                // Returning without setting e.Result makes OnCheckCpCompleted do nothing, and
                // m_resCpQuery keeps its previous value.
                return;
            }

            if (!bRet)
            {
                ExpressData.sm_log.Error("check cpList with wrong param");
                // As with the exception path, no result is set, so the page is not updated.
                return;
            }
            m_resCpQuery = JsonSerialization.JsonToObject<ResCpQuery>(sb.ToString());
            if (m_resCpQuery == null)
            {
                // This only logs. The code goes on and still reports errCode 0.
                ExpressData.sm_log.Error("Serialize data Failed requestId:" + requestID);
            }

            ParaCheckCPList paraCheckCPList = new ParaCheckCPList();
            paraCheckCPList.m_errCode = 0;
            e.Result = paraCheckCPList;
        }

        /// <summary>
        /// Touches WPF controls in ui_cpStack, so it must run on the UI thread.
        /// </summary>
        public void AddCpList2SendTab(ResCpQuery res)
        {
            // A null or empty response shows the no-companies image and returns before the clear
            // below, so any items already in ui_cpStack stay on screen.
            if(res == null || res.data == null|| res.data.cpList == null || res.data.cpList.Length == 0)
            {
                //如果没有快递公司可以发送
                NoInternetImage = Visibility.Visible;
                return;
            }
            NoInternetImage = Visibility.Collapsed;

            // The stack is cleared only once a non-empty list has arrived, so each call replaces
            // the items rather than appending to them.
            sendPackagePage.ui_cpStack.Children.Clear();

            for(int i=0;i< res.data.cpList.Length;i++)
            {
                CP cp = res.data.cpList[i];
                if(cp == null)
                {
                    continue;
                }
                // Reading webUrl throws NullReferenceException when deliveryLink is null, and the
                // catch logs a different line instead. A null webUrl alone concatenates as empty
                // and takes the first branch.
                try
                {
                    ExpressData.sm_log.Info("cp url for sending page:" + cp.deliveryLink.webUrl);
                }
                catch
                {
                    ExpressData.sm_log.Info("cp url for sending page is null");
                }
                

                DllCardExpress.SendCPItem item = new DllCardExpress.SendCPItem();
                DllCardExpress.SendCPItemViewModel model = item.DataContext as DllCardExpress.SendCPItemViewModel;

                model.SetLogo(cp.cpLogo.large.url);
                SetCPInfo(ref item, cp);
                model.m_url = GetHref(cp, res);
                model.m_cpCode = cp.cpCode;
                // m_index is the 1-based position in the original array and counts skipped nulls.
                // For cpList [A, null, B], A gets 1 and B gets 3.
                model.m_index = i+1;

                sendPackagePage.ui_cpStack.Children.Add(item);
            }
        }

        /// <summary>
        /// Sets the display name and brief from localized resources keyed by the upper-cased
        /// cpCode, so "sf" and "SF" both match. Only SF, DADA, FCSENDER, KUAIBAO, EMS and ZTO are
        /// mapped. Any other code leaves the item's name and brief unchanged, and the ref parameter
        /// is never reassigned.
        /// </summary>
        public void SetCPInfo(ref DllCardExpress.SendCPItem item, CP c)
        {
            if(item == null || c == null)
            {
                return;
            }
            string code = c.cpCode.ToUpper();
            if(code == "SF")
            {
                item._viewModel.CpName = GlobalTools.GetResourceValue("IDS_Express_CPName_SF") as string;
                item._viewModel.CpBrief = GlobalTools.GetResourceValue("IDS_Express_CPBrief_SF") as string;
            }
            else if (code == "DADA")
            {
                item._viewModel.CpName = GlobalTools.GetResourceValue("IDS_Express_CPName_DADA") as string;
                item._viewModel.CpBrief = GlobalTools.GetResourceValue("IDS_Express_CPBrief_DADA") as string;
            }
            else if (code == "FCSENDER")
            {
                item._viewModel.CpName = GlobalTools.GetResourceValue("IDS_Express_CPName_Fengchao") as string;
                string temp = GlobalTools.GetResourceValue("IDS_Express_CPBrief_Fengchao") as string;
                // Fills the {0} placeholder in the brief text with the fixed value 6.
                temp = temp.Replace("{0}", "6");
                item._viewModel.CpBrief = temp;
            }
            else if (code == "KUAIBAO")
            {
                item._viewModel.CpName = GlobalTools.GetResourceValue("IDS_Express_CPName_Weikuaidi") as string;
                item._viewModel.CpBrief = GlobalTools.GetResourceValue("IDS_Express_CPBrief_Weikuaidi") as string;
            }
            else if (code == "EMS")
            {
                item._viewModel.CpName = GlobalTools.GetResourceValue("IDS_Express_CPName_EMS") as string;
                item._viewModel.CpBrief = GlobalTools.GetResourceValue("IDS_Express_CPBrief_EMS") as string;
            }
            else if (code == "ZTO")
            {
                item._viewModel.CpName = GlobalTools.GetResourceValue("IDS_Express_CPName_ZTO") as string;
                item._viewModel.CpBrief = GlobalTools.GetResourceValue("IDS_Express_CPBrief_ZTO") as string;
            }
        }

        /// <summary>
        /// 获取CP的跳转链接，优先从customLinkList中查找，若未找到jumpUrl，则根据cpCode，
        /// 从JsonDataForSafeScan中获取
        /// </summary>
        /// <param name="c"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public string GetHref(CP c, ResCpQuery res)
        {
            // Null inputs give an empty string and an error log.
            if (c == null || res == null || res.data == null)
            {
                ExpressData.sm_log.Error("GetHref error. Param is null.");
                return "";
            }
            if(res.data.customLinkList != null)
            {
                int count = res.data.customLinkList.Count();
                for(int i=0;i<count;i++)
                {
                    CustomList custom = res.data.customLinkList[i];
                    if(custom == null)
                    {
                        continue;
                    }
                    // Entries are matched by cpName, not cpCode, using ordinal, case-sensitive
                    // string equality. Two null names also count as a match.
                    if(custom.cpName == c.cpName)
                    {
                        string url = custom.jumpUrl.webUrl;
                        if(url != null && url.Length > 0)
                        {
                            return url;
                        }
                        // Only the first entry with a matching name is considered. If its webUrl
                        // is null or empty, the loop stops and the code table below decides, even
                        // when a later entry with the same name has a URL.
                        break;
                    }
                }
            }
            // Fallback: the upper-cased cpCode selects a URL from
            // GlobalTools.g_jsonDataForSafeScan. For example, code "yto" becomes "YTO" and returns
            // m_expressUrl_yto.
            string code = c.cpCode.ToUpper();

            ExpressData.sm_log.Info("customeLink not found,code = " + code);

            if (code == "POST")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_post;
            }
            else if (code == "DADA")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_dada;
            }
            else if (code == "FCSENDER")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_fcsender;
            }
            else if (code == "KUAIBAO")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_kuaibao;
            }
            else if (code == "EMS")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_ems;
            }
            else if (code == "EYB")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_eyb;
            }
            else if (code == "STO")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_sto;
            }
            else if (code == "YTO")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_yto;
            }
            else if (code == "YUNDA")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_yunda;
            }
            else if (code == "ZJS")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_zjs;
            }
            else if (code == "DBKD")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_dbkd;
            }
            else if (code == "ZTO")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_zto;
            }
            else if (code == "HTKY")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_htky;
            }
            else if (code == "TTKDEX")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_ttkdex;
            }
            else if (code == "SF")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_sf;
            }
            else if (code == "CNEX")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_cnex;
            }
            else if (code == "POSTB")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_postb;
            }
            else if (code == "QFKD")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_qfkd;
            }
            else if (code == "UC")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_uc;
            }
            else if (code == "GTO")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_gto;
            }
            else if (code == "ANE56")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_ane56;
            }
            else if (code == "SURE")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_sure;
            }
            else if (code == "LB")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_lb;
            }
            else if (code == "AIR")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_air;
            }
            else if (code == "HOAU")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_hoau;
            }
            else if (code == "XLOBO")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_xlobo;
            }
            else if (code == "YCT")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_yct;
            }
            else if (code == "BJCS")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_bjcs;
            }
            else if (code == "XFWL")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_xfwl;
            }
            else if (code == "GZFY")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_gzfy;
            }
            else if (code == "XB")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_xb;
            }
            else if (code == "ZTKY")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_ztky;
            }
            else if (code == "RFD")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_rfd;
            }
            else if (code == "JDKD")
            {
                return GlobalTools.g_jsonDataForSafeScan.m_expressUrl_jdkd;
            }
            else 
            {
                // Unknown codes yield an empty string, the same value the null-input case returns.
                return "";
            }
        }

        #endregion

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            
            if (m_bgwCheckCp != null)
            {
                if (m_bgwCheckCp.IsBusy)
                {
                    // CancelAsync only sets CancellationPending. ThreadCheckCpInfo never reads it,
                    // so a running query still runs to its end.
                    m_bgwCheckCp.CancelAsync();
                }
                // With OnCheckCpCompleted detached, a query still in flight finishes without its
                // result reaching the window.
                m_bgwCheckCp.DoWork -= ThreadCheckCpInfo;
                m_bgwCheckCp.RunWorkerCompleted -= OnCheckCpCompleted;
            }

            // With the field cleared, the next Run_checkCpInfo builds and wires a fresh worker.
            m_bgwCheckCp = null;
        }

    }
}
