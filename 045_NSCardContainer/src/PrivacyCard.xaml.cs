/*
 * Shows a privacy consent card whose text, link list and button labels depend on the current site,
 * and records the user's answer. PrivacyTools builds the privacy and terms links from an agreement
 * domain, the region, the system language and a per-site version, and keeps a per-user, per-site
 * protocol record in RegeditConfigData. Agreeing or cancelling writes that record through
 * SetCurUserIsAgrre, which also sends it to TMS on a background worker when a stored user id and
 * access token exist; a successful upload marks the record as sent. GetCurUserProtocolStatus reads
 * the record, may start an upload or a server check, and returns the stored status without waiting
 * for either.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Microsoft.Win32;
using NS_CardTools;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;

using System.Windows.Media.Animation;
using NS_Controls;

namespace NS_CardContainer
{
    /// <summary>
    /// PrivacyCard.xaml 的交互逻辑
    /// </summary>
    public partial class PrivacyCard : Card
    {
        public EventHandler AgreeHandler;
        public EventHandler CancelHandler;
        /// <summary>
        /// Number of the page being shown. It stays 0 for single-page sites, so the first agree
        /// click records consent. EU sets it to 1, so the first click turns the page and moves it
        /// to 2, and the second click records consent.
        /// </summary>
        int pageIndex = 0;//0 1
        public PrivacyCard()
        {
            m_cardID = "PrivacyCard";
            InitializeComponent();
            
            this.CardType = enumCardType.NoTransparent;
            // These two links serve the invalid-site case, which keeps them. Every other case
            // clears the list before adding its own links, so none are duplicated.
            ui_textMain.uris.Add(PrivacyTools.GetPrivacyLink());
            ui_textMain.uris.Add(PrivacyTools.GetTermsLink());

            ui_checkbox.SetWidth(36);
            ui_checkbox.SetHeight(20);
            int iSite = IPC_Base.GetCurrentSite();
            switch (iSite)
            {
                // An unknown site only logs. The card keeps the links added above and the text and
                // labels set in XAML.
                case (int)enumEMUISite.invalid:
                    CardContainer.sm_log.Info("can not find site");
                    break;
                case (int)enumEMUISite.China:
                    {
                        ui_textMain.uris.Clear();
                        ui_textMain.uris.Add(PrivacyTools.GetPrivacyLink());
                        ui_textMain.uris.Add(PrivacyTools.GetTermsLink());
                        string strText1 =
                        "<f></f>";
                        // Insert at index 3 puts the resource text between the opening and closing
                        // f tags of the wrapper string.
                        strText1 = strText1.Insert(3, (GlobalTools.GetResourceValue("IDS_Navigation_zh")).ToString());
                        EMUI_TextBlock.SetText(ui_textMain,
                                                strText1
                                                );
                        break;
                    }
                // EU splits consent over two pages. This first page shows only the privacy link
                // and relabels the agree button to advance instead of agree.
                case (int)enumEMUISite.EU:
                    {
                        ui_textMain.Text = "";
                        ui_textMain.uris.Clear();
                        ui_textMain.uris.Add(PrivacyTools.GetPrivacyLink());
                        pageIndex = 1;
                        string strText2 =
                        "<f></f>";
                        strText2 = strText2.Insert(3, (GlobalTools.GetResourceValue("IDS_Navigation_Foreign1")).ToString());
                        EMUI_TextBlock.SetText(ui_textMain,
                                                strText2
                                                );
                        ui_agree_button.SetResourceReference(ContentControl.ContentProperty, "IDS_Navigation_Next");
                        break;
                    }
                // These sites get the same text and links as China, but the cancel button is
                // relabelled as an explicit disagree.
                case (int)enumEMUISite.AALA:
                case (int)enumEMUISite.Russia:
                    {
                        ui_button.SetResourceReference(ContentControl.ContentProperty, "IDS_Navigation_Disagree");
                        ui_textMain.uris.Clear();
                        ui_textMain.uris.Add(PrivacyTools.GetPrivacyLink());
                        ui_textMain.uris.Add(PrivacyTools.GetTermsLink());
                        string strText1 =
                       "<f></f>";
                        strText1 = strText1.Insert(3, (GlobalTools.GetResourceValue("IDS_Navigation_zh")).ToString());
                        EMUI_TextBlock.SetText(ui_textMain,
                                                strText1
                                                );
                        break;

                    }
            }

            this.Loaded += PrivacyCard_Loaded;
        }

        private void PrivacyCard_Loaded(object sender, RoutedEventArgs e)
        {
            ui_textMain.TextWrapping = TextWrapping.Wrap;
        }

        private void Cancel_button_Click(object sender, RoutedEventArgs e)
        {
            // The caller's handler runs first. Then the refusal is stored, and the card is removed
            // from its panel.
            if(CancelHandler!=null)
            {
                CancelHandler(this, new EventArgs());
            }
            PrivacyTools.SetCurUserIsAgrre(ProtocolStatus.UserNOTAgree);
            CardPanel.DeleteCard(this);
        }

        private void Agree_button_Click(object sender, RoutedEventArgs e)
        {
            // On the EU first page the click only turns the page. It scrolls back to the top and
            // swaps in the terms text and link, and nothing is stored yet.
            if (pageIndex == 1)
            {
                ui_scroll.ScrollToTop();
                ui_textMain.Text = "";
                ui_textMain.uris.Clear();
                ui_textMain.uris.Add(PrivacyTools.GetTermsLink());
                string strText =
                   "<f></f>";
                strText = strText.Insert(3, (GlobalTools.GetResourceValue("IDS_Navigation_Foreign2")).ToString());
                EMUI_TextBlock.SetText(ui_textMain,
                                        strText
                                        );
                ui_agree_button.SetResourceReference(ContentControl.ContentProperty, "IDS_Container_Agree");
                ui_button.SetResourceReference(ContentControl.ContentProperty, "IDS_Navigation_Disagree");
                pageIndex++;
            }
            else
            {
                //记录本次修改用户协议的时间
                PrivacyTools.SetCurUserIsAgrre(ProtocolStatus.UserAgree);
                GlobalTools.g_config.m_showPrivacyCardTime = DateTime.Now;
                GlobalTools.g_config.m_dataReportOpened = ui_checkbox.IsChecked == true;
                GlobalTools.SaveConfigData(); //确定后写入 保证稳定性
                if (AgreeHandler != null)
                {
                    AgreeHandler(this, new EventArgs());
                }
            }
        }
    }
    public class PrivacyTools
    {
        /// <summary>
        /// Read from global scan data when the type is first used. It is the default link base for
        /// every site except Russia.
        /// </summary>
        private static string strNewUri = GlobalTools.g_jsonDataForSafeScan.m_privacyRealUri;
        private static string strterms = "terms.htm";
        private static string strPrivate = "privacy-statement.htm";
        private static string brachid = "0";
        private static string versionCN = "20240226";
        private static string versionRU = "20210828";
        private static string versionAALA = "20210828";
        private static string versionEU = "20210828";
        /// <summary>
        /// The language comes from GetCurLan and overwrites the one returned by GetRegionAndLang.
        /// The version comes from the current site, so an earlier UpdateVersion changes the link.
        /// </summary>
        public static Uri GetPrivacyLink()
        {
            string region = "";
            string lang = "";
            GlobalTools.GetRegionAndLang(ref region, ref lang);
            bool bInChina = IPC_Base.IsInChina();
            lang = GetCurLan();
            string str = GetHttps() + strPrivate + "?code=" + region + "&branchid=" + brachid + "&language=" + lang + "&version=" + getVersion();

            return new Uri(str);
        }

        /// <summary>
        /// An invalid site yields latest, and any site value outside the listed ones yields an
        /// empty string.
        /// </summary>
        public static string getVersion()
        {
            int nSite = IPC_Base.GetCurrentSite();
            string strversion = "";
            switch (nSite)
            {
                case (int)enumEMUISite.invalid: strversion = "latest"; break;
                case (int)enumEMUISite.China: strversion = versionCN; break;
                case (int)enumEMUISite.EU: strversion = versionEU; break;
                case (int)enumEMUISite.AALA: strversion = versionAALA; break;
                case (int)enumEMUISite.Russia: strversion = versionRU; break;
            }
            return strversion;
        }

        /// <summary>
        /// UpdateVersion calls this once the server reports a newer version. An invalid or unknown
        /// site changes nothing, but the call still logs and returns the value.
        /// </summary>
        public static string setDefaultVersion(string strver)
        {
            int nSite = IPC_Base.GetCurrentSite();
            switch (nSite)
            {
                case (int)enumEMUISite.China: versionCN = strver; break;
                case (int)enumEMUISite.EU: versionEU = strver; break;
                case (int)enumEMUISite.AALA: versionAALA = strver; break;
                case (int)enumEMUISite.Russia: versionRU = strver; break;
            }
            CardContainer.sm_log.Info(String.Format("update default version site:{0} version:{1}", nSite, strver));
            return strver;
        }
        public static Uri GetTermsLink()
        {
            string region = "";
            string lang = "";
            GlobalTools.GetRegionAndLang(ref region, ref lang);
            bool bInChina = IPC_Base.IsInChina();
            lang = GetCurLan();
            string str = GetHttps() + strterms + "?code=" + region + "&branchid=" + brachid + "&language=" + lang + "&version=" + getVersion();

            return new Uri(str);
        }

        /// <summary>
        /// A domain returned through IPC is used only if the call succeeds and the string starts
        /// with http; the fixed legal path is then appended. Otherwise Russia gets its own URI, and
        /// every other site, including invalid, gets strNewUri.
        /// </summary>
        public static string GetHttps()
        {
            StringBuilder sb = new StringBuilder(BufSize.BufSize_1K);
            bool bRes = IPC_Base.GetAgreementContentDomain(sb, sb.Capacity);
            if (bRes)
            {
                string strres = sb.ToString();
                if (!String.IsNullOrEmpty(strres))
                {
                    if (strres.StartsWith("http"))
                    {
                        return strres + "/legal/galvorio-assistant-today-pc/";
                    }
                }
            }
            string strDefault = strNewUri;
            int nSite = IPC_Base.GetCurrentSite();
            switch (nSite)
            {
                case (int)enumEMUISite.China:
                case (int)enumEMUISite.EU:
                case (int)enumEMUISite.AALA:
                    {
                        strDefault = strNewUri;
                        break;
                    }
                case (int)enumEMUISite.Russia:
                    {
                        strDefault = GlobalTools.g_jsonDataForSafeScan.m_privacyRealUri_RU;
                        break;
                    }
            }
            return strDefault;
        }

        /// <summary>
        /// If reading the system language throws, en-US is used, so link building never fails on
        /// the language.
        /// </summary>
        public static string GetCurLan()
        {
            try
            {
                return GlobalTools.getSystemLanguage();
            }
            catch
            {
                return "en-US";
            }
        }

        /// <summary>
        /// The user id from GetUserIdAtAndRegion is replaced by GetCurrentUserId; only the access
        /// token and region are kept from that call. GetUserConfigConfirmUsrId finds the id under
        /// which a record already exists, so older or differently cased records are still found.
        /// </summary>
        public static ProtocolStatus GetCurUserProtocolStatus()
        {
            string strUserId = "";
            string strAT = "";
            string strRegion = "";
            IPC_Base.GetUserIdAtAndRegion(out strUserId, out strAT, out strRegion, false); //get id
            strUserId = IPC_Base.GetCurrentUserId();
            string strCurentSite = IPC_Base.GetCurrentSite().ToString();
            //为了兼容新旧协议的配置文件
            string strExistsUserId = GlobalTools.GetUserConfigConfirmUsrId(strUserId, strCurentSite, RegeditConfigData.getInstance().checkProtocolExists);
            if (!string.IsNullOrEmpty(strUserId))
            {
                CardContainer.sm_log.Info("default" + GlobalTools.getAnonymousString(strUserId) + "_" + strCurentSite);
            }
            else
            {
                CardContainer.sm_log.Info("default" + strCurentSite.ToString().GetHashCode());
            }
            // The status returned at the end is read here, so the background work started below
            // does not change this call's result.
            ProtocolInfo info = RegeditConfigData.getInstance().getProtocol(strExistsUserId, strCurentSite);
            //开机第一次启动可能会上传时候联网失败，登录流程再进来多发送上传一次tms
            //如果注册表里没有或者错误的版本回传是默认值获取不到，需要修改注册表
            if (!string.IsNullOrEmpty(strUserId) && string.IsNullOrEmpty(strExistsUserId))
            {
                RegeditConfigData.getInstance().setProtocol(strUserId, info, strCurentSite);
            }
            // An unsigned record that has not reached TMS (isToTMS 0) is uploaded again whenever a
            // token is available. This is how a failed upload is retried on later calls.
            if (info.status != ProtocolStatus.UserWasSignedToTMS && info.isToTMS == 0 && !string.IsNullOrEmpty(strAT))
            {
                DoBackGroudSetTMSSigin(strAT, strRegion, info, strUserId, strCurentSite);
            }
            //如果是已同意就去同步一次TMS,本地同意动作已回写 如果是改成已同意回写TMS odmid(umid)
            if (info.status == ProtocolStatus.UserWasSignedToTMS && !string.IsNullOrEmpty(strAT))
            {
                DoBackGroudCheckTMSSigin(strAT, strRegion, info, strUserId, strCurentSite);
            }
            return info.status;
        }
        /// <summary>
        /// Set when a check starts and cleared on completion. A call made while it is set returns
        /// without starting another worker.
        /// </summary>
        private static bool checkTMSSiginIsBusy = false;
        public static void DoBackGroudCheckTMSSigin(string strAt, string strRegion, ProtocolInfo info, string strUsrId, string strCurrentSite)
        {
            // Server checks run only where GlobalTools.IsSupportMinilauncher is true.
            if (!GlobalTools.IsSupportMinilauncher)
            {
                return;
            }
            if (checkTMSSiginIsBusy)
            {
                CardContainer.sm_log.Info("isbusy");
                return;
            }
            BackgroundWorker downloadWorker = new BackgroundWorker();
            downloadWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                checkTMSSiginIsBusy = true;
                CheckSiginResponse response = new CheckSiginResponse();
                bool bres = ProtocolTMS.checkTMSSignAsync(strAt, ProtocolTMS.getCheckSignRequest(strRegion), out response);
                if (bres)
                {
                    e.Result = response;
                }
                else
                {
                    e.Result = null;
                }
            };
            // BackgroundWorker raises this on the synchronization context of the thread that
            // called RunWorkerAsync. Error is checked first because reading Result after a failed
            // DoWork throws.
            downloadWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                //不再隐私声明页
                checkTMSSiginIsBusy = false;
                CheckSiginResponse response = e.Error == null ? e.Result as CheckSiginResponse : null;
                if(response!=null)
                {
                    UserSignatureStatus status = new UserSignatureStatus();
                    ProtocolStatus cstatus = ProtocolTMS.CheckResult(response, ref status);
                    ProtocolInfo curinfo = RegeditConfigData.getInstance().getProtocol(strUsrId, strCurrentSite);
                    CardContainer.sm_log.Info("checkSignTMS" + cstatus.ToString());
                    //上一次在树莓看上同意了隐私声明，再去树莓拉取发现树莓不同意
                    if (curinfo.status == ProtocolStatus.UserWasSignedToTMS && cstatus != ProtocolStatus.UserWasSignedToTMS)
                    {
                        CardContainer container= GlobalTools.g_container as CardContainer;
                        // While the privacy window is open, the server result is dropped and the
                        // local record is left as is.
                        if (container!=null&&(container.GetPrivacyWindow().IsVisible))
                        {
                            return;
                        }
                        info.version = status.version.ToString();
                        info.status = cstatus;
                        info.isToTMS = 1;
                        try
                        {
                            // signTime is read as milliseconds after 1970-01-01, so 86400000
                            // becomes 1970-01-02 00:00:00. If parsing or adding fails, the current
                            // time is used.
                            info.time = DateTime.Parse("1970-01-01 00:00:00").AddMilliseconds(status.signTime);
                        }
                        catch
                        {
                            CardContainer.sm_log.Info("sigintime time is " + status.signTime);
                            info.time = DateTime.Now;
                        }
                        RegeditConfigData.getInstance().setProtocol(strUsrId, info, IPC_Base.GetCurrentSite().ToString());
                        if(container!=null)
                        {
                            
                            // After the downgraded status is stored, the container reloads its
                            // content and message display is unfrozen.
                            container.ReloadContent();
                           
                        }
                        CardContainer.FreezeMsgShow(false);
                    }
                }
                
            };
            downloadWorker.RunWorkerAsync();
            return;
        }
        static object locker = new object();
        /// <summary>
        /// Stores the given status for the current user and site, then uploads it. It returns
        /// whether the local write succeeded, not whether the upload did.
        /// </summary>
        public static bool SetCurUserIsAgrre(ProtocolStatus agree)
        {
            string strUserId = "";
            string strAT = "";
            string strRegion = "";
            IPC_Base.GetUserIdAtAndRegion(out strUserId, out strAT, out strRegion, false); //get id
            strUserId = IPC_Base.GetCurrentUserId();
            string strCurrentSite = IPC_Base.GetCurrentSite().ToString();
            //为保证安全，大小写不一致并不能算别人的配置文件(要去注册表查找大小写不敏感的，已存在的就继续使用，不存在的才创建大小写敏感的)
            string strExistsUserId = GlobalTools.GetUserConfigConfirmUsrId(strUserId, strCurrentSite, RegeditConfigData.getInstance().checkProtocolExists);
            //info.version不改“-”分割符了
            if(!String.IsNullOrEmpty(strExistsUserId))
            {
                string strUidLast4X = "";
                // Only the last four characters are logged. An id shorter than four makes
                // Substring throw, and the whole id is logged instead; for example, "12" gives
                // Length-4 = -2.
                try { strUidLast4X = strExistsUserId.Substring(strExistsUserId.Length - 4); }
                catch
                {
                    strUidLast4X = strExistsUserId;
                    CardContainer.sm_log.Info("id get failed");
                }
                CardContainer.sm_log.Info("default" + strUidLast4X + strCurrentSite.ToString().GetHashCode() + " " + agree.ToString());
            }
            else
            {
                CardContainer.sm_log.Info("default" + strCurrentSite.ToString().GetHashCode() + " " + agree.ToString());
            }

            // The record text is version-0-status-time. The status is the enum's integer value,
            // and the time uses literal slashes and the invariant culture, so the stored format
            // does not depend on the user's locale.
            ProtocolInfo info = new ProtocolInfo(String.Format("{0}-{1}-{2}-{3}", getVersion(), '0', ((int)agree).ToString(), DateTime.Now.ToString("yyyy\\/MM\\/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));//且本次声明时间戳
            // The record is written under the existing stored id, which may be empty when none was
            // found.
            bool bres = RegeditConfigData.getInstance().setProtocol(strExistsUserId, info, strCurrentSite);//覆盖存储配置文件
            // An upload is attempted only when a stored id and an access token both exist.
            // Otherwise only the local record changes.
            if (!String.IsNullOrEmpty(strExistsUserId) && !String.IsNullOrEmpty(strAT))
            {
                DoBackGroudSetTMSSigin(strAT, strRegion, info, strExistsUserId, strCurrentSite);//否则异步上送状态 如果在这之前用户进行了不同意发生覆盖，在回传中会重置状态
            }
            return bres;
        }
        /// <summary>
        /// 异步上送TMS隐私声明状态 info.status要赋值
        /// </summary>
        public static void DoBackGroudSetTMSSigin(string strAt, string strRegion, ProtocolInfo info, string strUsrId, string strCurrentSite, bool Writeback = true)
        {
            if (isbusy)
            {
                CardContainer.sm_log.Info("isbusy");
                return;
            }
            BackgroundWorker downloadWorker = new BackgroundWorker();
            downloadWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                isbusy = true;
                e.Result = ProtocolTMS.SetTMSSignAsync(strAt, ProtocolTMS.getSetSiginRequest(strRegion, GlobalTools.g_currentLanguage, info.status == ProtocolStatus.UserAgree));
            };
            downloadWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                isbusy = false;
                // An error or null result means the worker threw before producing a result; the
                // failure is dropped without a log.
                if (e.Error != null || e.Result == null)
                {
                    return;
                }
                // On a false result nothing is written and isToTMS stays 0, so
                // GetCurUserProtocolStatus uploads again later.
                if ((bool)e.Result)
                {
                    CardContainer.sm_log.Info("sign success");
                    info.isToTMS = 1;//回传成功之后设置为1，防止本次信息是第一次record进来的并未上传成功
                    RegeditConfigData.getInstance().setProtocol(strUsrId, info, strCurrentSite);//回写本地协议状态（顺带版本）
                }
            };
            downloadWorker.RunWorkerAsync();
            return;
        }
        static bool isbusy = false;
        static bool isVersionbusy = false;

        /// <summary>
        /// 异步更新默认版本
        /// </summary>
        public static void UpdateVersion(string Regin)
        {
            BackgroundWorker downloadWorker = new BackgroundWorker();
            downloadWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                isVersionbusy = true;
                string Version = "";
                if (ProtocolTMS.CheckProtocolVersionAsync(ProtocolTMS.getCheckProtocolVersionReauest(Regin), ref Version) && !string.IsNullOrEmpty(Version))
                {
                    lock (locker)
                    {
                        setDefaultVersion(Version);
                    }
                }
                
            };
            downloadWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                isVersionbusy = false;
                
            };
            downloadWorker.RunWorkerAsync();
            return;
        }
    }
}
