/*
 * Keeps process-wide static state and helpers for a card-based launcher UI, plus the data classes
 * that hold its fixed JSON settings. ReadConfig resolves which stored user id to use through
 * GetUserConfigConfirmUsrId, loads that JSON through RegeditConfigData and parses it into
 * g_config. SaveConfigData and ClearAllConfigData then write or reset that same object, so
 * ReadConfig must run first. ReadFixedConf fills g_fixedConfigData and g_jsonDataForSafeScan from
 * an embedded resource and a file beside the executable. The static field initializers subscribe
 * to NetworkChange once, and NetAvailable combines the events received with direct checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using NS_Config;
using NS_Controls;
using NS_Node;

namespace NS_CardTools
{
    /// <summary>
    /// Holds the strings that ReadFixedConf parses from the embedded FixedConfig.json resource into
    /// g_fixedConfigData. When parsing throws or yields null, a new instance is used instead, and
    /// every property on it is null.
    /// </summary>
    public class FixedConfData
    {
        public string m_defProvince { get; set; }
        public string m_defCity { get; set; }
        public string m_defOverseaProvince { get; set; }
        public string m_defOverseaCity { get; set; }
        public string m_airGood { get; set; }
        public string m_airOK { get; set; }
        public string m_airMinorPollution { get; set; }
        public string m_airMediumPollution { get; set; }
        public string m_airHeavyPollution { get; set; }
        public string m_serviceNameExpress { get; set; }       //快递名称固定关键字
        public string m_serviceDescExpress { get; set; }       //快递描述固定关键字
        public string m_serviceNameWeather { get; set; }       //天气名称固定关键字
        public string m_serviceDescWeather { get; set; }       //天气描述固定文案
    }

    /// <summary>
    /// Holds the URL and setting strings that ReadFixedConf reads from FixedData.json in the
    /// application base directory into g_jsonDataForSafeScan. GetWebview2DownloadLink falls back to
    /// m_Webview2InstallUri when its service query fails.
    /// </summary>
    public class JsonDataForSafetyScan        //扫码对接文案url
    {
        public string m_weatherUrl { get; set; }
        public string m_expressUrl_post { get; set; }
        public string m_expressUrl_dada { get; set; }
        public string m_expressUrl_fcsender { get; set; }
        public string m_expressUrl_kuaibao { get; set; }
        public string m_expressUrl_ems { get; set; }
        public string m_expressUrl_eyb { get; set; }
        public string m_expressUrl_sto { get; set; }
        public string m_expressUrl_yto { get; set; }
        public string m_expressUrl_yunda { get; set; }
        public string m_expressUrl_zjs { get; set; }
        public string m_expressUrl_dbkd { get; set; }
        public string m_expressUrl_zto { get; set; }
        public string m_expressUrl_htky { get; set; }
        public string m_expressUrl_ttkdex { get; set; }
        public string m_expressUrl_sf { get; set; }
        public string m_expressUrl_cnex { get; set; }
        public string m_expressUrl_postb { get; set; }
        public string m_expressUrl_qfkd { get; set; }
        public string m_expressUrl_uc { get; set; }
        public string m_expressUrl_gto { get; set; }
        public string m_expressUrl_ane56 { get; set; }
        public string m_expressUrl_sure { get; set; }
        public string m_expressUrl_lb { get; set; }
        public string m_expressUrl_air { get; set; }
        public string m_expressUrl_hoau { get; set; }
        public string m_expressUrl_xlobo { get; set; }
        public string m_expressUrl_yct { get; set; }
        public string m_expressUrl_bjcs { get; set; }
        public string m_expressUrl_xfwl { get; set; }
        public string m_expressUrl_gzfy { get; set; }
        public string m_expressUrl_xb { get; set; }
        public string m_expressUrl_ztky { get; set; }
        public string m_expressUrl_rfd { get; set; }
        public string m_expressUrl_jdkd { get; set; }
        public string m_privacyRealUri { get; set; }
        public string m_privacyRealUri_RU { get; set; }
        public string m_OpenSourceUri { get; set; }
        public string m_ipAddressBot { get; set; }
        public string m_TMSCNUri { get; set; }
        public string m_TMSAALAUri { get; set; }
        public string m_TMSEUUri { get; set; }
        public string m_TMSRUUri { get; set; }
        public string m_ProxyUri { get; set; }
        public string m_BaiduUri { get; set; }
        public string m_Webview2InstallUri { get; set; }
        public string m_HwVideoGetPlayInfoUrl { get; set; }
        public string m_CalendarCalUrl { get; set; }
        public string m_CalendarOfficeUrl { get; set; }
        public string m_HwmSdkInstallUrl { get; set; }
        public string m_HwmSdkVersion { get; set; }
        public string m_ShareScheduleUrl { get; set; }
        public string m_ShareTaskUrl { get; set; }
        public string m_HwmSdkSize { get; set; }
        public string m_HwmSdkSha256 { get; set; }
        public string m_SparkleNavigateUrl { get; set; }
    }

    /// <summary>
    /// A single static element reference shared by the whole process; it starts null and keeps no
    /// copy per caller.
    /// </summary>
    public class StaticCard
    {
        public static UIElement sm_express = null;
    }

    /// <summary>
    /// Static-only class whose fields hold global UI, config and network state, so every caller in
    /// the process sees the same values.
    /// </summary>
    public class GlobalTools
    {
        #region  attribute

        /// <summary>
        /// Each of these handlers is raised with a null sender, by OnMainnWinodowClosing,
        /// DisableUsing, SeelpAll and SendMessageToCardContainer. Every raiser checks for null
        /// first, so an unsubscribed handler is skipped. NetworkAvailabilityChanged is forwarded
        /// from onNetworkAvailableChanged, and only while isListenNetwork is true.
        /// </summary>
        public static System.EventHandler MainWindowClosing = null;
        public static System.EventHandler DisableAllHandler = null;
        public static System.EventHandler<string> ShowTostHandler;
        public static System.EventHandler SleepAllHandler = null;
        public static System.EventHandler<NetworkAvailabilityEventArgs> NetworkAvailabilityChanged = null;


        /// <summary>
        /// Template identifiers are string constants, so any comparison against them is a string
        /// comparison, not a numeric one.
        /// </summary>
        public const string Template_WholeImage = "1";
        public const string Template_3Images = "3";
        public const string Template_TxtImage = "4";
        public const string Template_BigImage = "15";
        public const string Template_Txt = "16";
        #endregion

        #region  Function
        /// <summary>
        /// Attaches the handler only when isListenNetwork is false, so repeated calls in the
        /// listening state add no second subscription. It always returns false, and that result is
        /// what the static initializer of sm_netChanged stores.
        /// </summary>
        public static bool ListenNetwork()
        {
            if (!isListenNetwork)
            {
                NetworkChange.NetworkAvailabilityChanged += onNetworkAvailableChanged;
                isListenNetwork = true;
            }
            return false;
        }

        /// <summary>
        /// Writes g_headImage as a PNG named userpic.png in the current user's data directory and
        /// returns that path. It returns "" when no image is set, when the image is another
        /// ImageSource type rather than a BitmapImage, or when encoding or writing throws. Each
        /// call overwrites the same file.
        /// </summary>
        public static string GetLocalHeadPic()
        {
            if (g_headImage == null)
            {
                Log.sm_log.Info("headPic is NULL");
                return "";
            }
            string retPath;
            var bmp = g_headImage as BitmapImage;
            if (bmp == null)
            {
                Log.sm_log.Info("headPic is not BitmapImage");
                return "";
            }
            // The directory is created first because File.Create throws when the parent directory
            // is missing.
            string strDir = GetCurrentUserDataDir();
            var dir = new DirectoryInfo(strDir);
            if (!dir.Exists)
            {
                System.IO.Directory.CreateDirectory(strDir);
            }
            retPath = strDir + "/userpic.png";
            try
            {
                var pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(bmp));
                using (var fileStream = System.IO.File.Create(retPath))
                {
                    pngEncoder.Save(fileStream);
                    fileStream.Close();
                }
            }
            catch
            {
                retPath = "";
            }
            return retPath;
        }

        /// <summary>
        /// 取消监听
        /// </summary>
        public static bool UnLinstenNetwork(bool quit = false)
        {
            // Clearing the flag stops onNetworkAvailableChanged from forwarding events, but the
            // system subscription stays, so sm_netAvailable keeps tracking changes. Only quit=true
            // detaches the handler. The method returns false in every case.
            isListenNetwork = false;
            if (quit)
            {
                NetworkChange.NetworkAvailabilityChanged -= onNetworkAvailableChanged;
            }
            return false;
        }

        /// <summary>
        /// On machines where IsITBook is true, it always asks CheckNetworkState directly. On other
        /// machines, once any NetworkChange event has arrived, it returns the value that event
        /// recorded. Before the first event, it falls back to the direct check. IsITBook queries
        /// and logs on every call.
        /// </summary>
        public static bool NetAvailable()
        {
            if (IsITBook())
            {
                return CheckNetworkState.getNetConnected();
            }
            if (sm_netChanged)
            {
                return sm_netAvailable;
            }
            return CheckNetworkState.getNetConnected();
        }

        //监测到网络变化
        private static void onNetworkAvailableChanged(object sender,
            NetworkAvailabilityEventArgs e)
        {
            // The flag is only ever set here, never cleared, so after the first event NetAvailable
            // relies on sm_netAvailable for the rest of the process.
            if (!sm_netChanged)
            {
                sm_netChanged = true;
            }

            sm_netAvailable = e.IsAvailable;

            // Forwarding depends on isListenNetwork, so subscribers hear nothing after
            // UnLinstenNetwork even though the cached availability still updates.
            if (NetworkAvailabilityChanged != null && isListenNetwork)
            {
                NetworkAvailabilityChanged.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Builds the root path only on the first call and then reuses g_miniLauncherDir. The
        /// folder name is the GetHashCode value of the account name. The returned path ends in "/",
        /// which GetCurrentUserDataDir relies on when it appends the user folder. The directory is
        /// re-created on any call that finds it missing. A creation failure is logged with
        /// non-ASCII characters stripped, and the path is still returned.
        /// </summary>
        public static string GetRootDir() // 获取应用根目录
        {
            if (!sm_rootPathInitOver)
            {
                string currUser = WindowsIdentity.GetCurrent().Name;
                if (currUser.Contains("\\"))
                {
                    // ElementAt(1) keeps the part after the first backslash; for example,
                    // "DOMAIN\alice" becomes "alice" before hashing.
                    currUser = currUser.Split('\\').ElementAt(1);
                }
                g_miniLauncherDir = "C:/ProgramData/Comms/PCManager/MiniLauncher/users/" + currUser.GetHashCode() + "/";
                Log.sm_log.Info("root dir = " + g_miniLauncherDir);
                sm_rootPathInitOver = true;
            }
            System.IO.DirectoryInfo sw = new System.IO.DirectoryInfo(g_miniLauncherDir);
            if (!sw.Exists)
            {
                try
                {
                    sw.Create();
                }
                catch (Exception ex)
                {
                    var tmpMsg = ex.Message;
                    StripNonEnglish(ref tmpMsg);
                    Log.sm_log.Error("create root dir failed:" + tmpMsg);
                }
            }
            return g_miniLauncherDir;
        }

        /// <summary>
        /// True when the main window is hidden and every sub-window reports closed, or at any time
        /// while g_systemSleeping is set, whatever the windows' state.
        /// </summary>
        public static bool AllWinClosed()
        {
            return (!g_mainWindowVisible && AllSubWinClosed()) || g_systemSleeping;
        }
        public static bool AllSubWinClosed()
        {
            return MinilauncherWindowBase.IsAllWindowClosed();
        }

        public static void OnMainnWinodowClosing()
        {
            if (MainWindowClosing != null)
            {
                MainWindowClosing.Invoke(null, null);
            }
        }

        /// <summary>
        /// Resets g_config and saves it before deleting the user directory, so the stored config is
        /// already back to defaults even if the delete throws. g_config must be non-null here,
        /// which ReadConfig guarantees. The delete is recursive, then the database rows for the
        /// current user are cleared and AutoPosit is set back to true.
        /// </summary>
        private static void ClearAllConfigData()
        {
            g_config.InitConfig();
            SaveConfigData();
            string strUserDir = GetCurrentUserDataDir();
            if (System.IO.Directory.Exists(strUserDir))
            {
                System.IO.Directory.Delete(strUserDir, true);
            }
            DataBaseHelper.GetInstance().ClearCurrentUserData();
            RegeditConfigData.getInstance().AutoPosit = true;
        }

        /// <summary>
        /// Derives a per-user folder under GetRootDir. An empty or null id maps to the folder
        /// "useridEmpty". Otherwise only the last six characters are hashed; for example, an id
        /// "ab12345678" keeps "345678", and its hash code becomes the folder name. A shorter id is
        /// hashed whole because Math.Max clamps the start index to 0.
        /// </summary>
        private static string GetCurrentUserDataDir() // 获取用户数据根目录
        {
            string currUserId = IPC_Base.GetCurrentUserId();
            if (currUserId == null || currUserId.Length <= 0)
            {
                currUserId = "useridEmpty";
            }
            else
            {
                currUserId = currUserId.Substring(Math.Max(0, currUserId.Length - 6));
                currUserId = currUserId.GetHashCode().ToString();
            }
            return GetRootDir() + currUserId;
        }

        /// <summary>
        /// Sets CloseByUserChanged and then optionally wipes the config, the user directory and the
        /// database data. It raises DisableAllHandler last, so subscribers run after the wipe has
        /// finished.
        /// </summary>
        public static void DisableUsing(bool isClearConfigData = true)
        {
            CloseByUserChanged = true;
            if (isClearConfigData)
            {
                ClearAllConfigData();
            }
            if (DisableAllHandler != null)
            {
                DisableAllHandler.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// Raises SleepAllHandler with a null sender when anything is subscribed; nothing else
        /// changes here.
        /// </summary>
        public static void SeelpAll()
        {
            if (SleepAllHandler != null)
            {
                SleepAllHandler.Invoke(null, new EventArgs());
            }
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public static void SaveConfigData()
        {
            // Serialization runs before the try block, so only the id resolution and the registry
            // write are guarded, and their failures are silently ignored. The id is resolved with
            // checkUserConfigExists, so saving targets the same key that ReadConfig reads.
            string strJsonConfig = JsonSerialization.ObjectToJson(g_config);
            try
            {
                var strUserId = IPC_Base.GetCurrentUserId();
                var strCurrentSite = IPC_Base.GetCurrentSite().ToString();
                string strConfirmUsrId = GetUserConfigConfirmUsrId(strUserId, strCurrentSite,
                    RegeditConfigData.getInstance().checkUserConfigExists);
                RegeditConfigData.getInstance().setUserConfig(strConfirmUsrId, strJsonConfig, strCurrentSite);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Uses a three-state cache: -1 means not yet queried, then 1 or 0. IPC_Base is asked only
        /// once per process, and later calls return the stored answer.
        /// </summary>
        public static bool IsWhiteLogoMachineType
        {
            get
            {
                if (_iswhitelogomachinetye == -1)
                {
                    _iswhitelogomachinetye = IPC_Base.GetIsWhiteLogoMachineType() ? 1 : 0;
                }
                return _iswhitelogomachinetye == 1;
            }
        }

        /// <summary>
        /// Same three-state caching as IsWhiteLogoMachineType, backed by _issupportMinilauncher.
        /// </summary>
        public static bool IsSupportMinilauncher
        {
            get
            {
                if (_issupportMinilauncher == -1)
                {
                    _issupportMinilauncher = IPC_Base.GetIsSupportMinilauncher() ? 1 : 0;
                }
                return _issupportMinilauncher == 1;
            }
        }

        // 检查本机是否没有WiFi 和bt
        public static bool IsNoWiFiBT()
        {
            // Returns true only when no interface is of type Wireless80211 and IsNoBT also finds
            // no match. A null interface list or any exception yields false, so errors never
            // report the machine as lacking both.
            bool isWiFi = false;
            try
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                if (interfaces == null)
                {
                    return false;
                }
                foreach (NetworkInterface item in interfaces)
                {

                    // The loop does not stop early; any single wireless interface is enough to set
                    // the flag.
                    if (item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        isWiFi = true;
                    }
                }
                if (!isWiFi)
                {
                    if (GlobalTools.IsNoBT(interfaces))
                    {
                        Log.sm_log.Info("This computer does not have WiFi and BT.");
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("IsNoWiFiBT error." + ex.Message);
                return false;
            }
        }

        public static  bool IsNoBT(NetworkInterface[] interfaces)
        {
            // Matches interface names containing "蓝牙" anywhere in the name; it never inspects the
            // interface type.
            return !interfaces.Any(i => i.Name.Contains("蓝牙"));
        } 
        /// <summary>
        /// Resolves the id the same way ReadConfig does, but uses checkExists as the existence test
        /// instead of checkUserConfigExists.
        /// </summary>
        public static string GetCurrentConfigUserId()
        {
            var strUserId = IPC_Base.GetCurrentUserId();
            var strCurrentSite = IPC_Base.GetCurrentSite().ToString();
            return GetUserConfigConfirmUsrId(strUserId, strCurrentSite,
                RegeditConfigData.getInstance().checkExists);
        }

        /// <summary>
        /// Existence test that GetUserConfigConfirmUsrId calls with a user id, or with "", and the
        /// current site.
        /// </summary>
        public delegate bool CheckExistsFunc(string strId, string strCurrentSite);

        /// <summary>
        /// Chooses which stored id to use for a site. With no inherited id, strUsrId is returned
        /// unchanged. When the inherited id equals strUsrId and no config exists for it but one
        /// exists under "", the method returns "" so the empty-id config is used. When the
        /// inherited id differs and strUsrId is empty, the inherited id is returned. For example,
        /// with inherited "A", strUsrId "" and inherited "A" gives "A", while strUsrId "B" returns
        /// "B".
        /// </summary>
        public static string GetUserConfigConfirmUsrId(string strUsrId, string strCurrentSite, CheckExistsFunc existsFunc)
        {
            var inheritUserId = RegeditConfigData.getInstance().getInheritUserId(strCurrentSite);
            if (inheritUserId != null)
            {
                if (inheritUserId.Equals(strUsrId))
                {
                    //如果是同一个wlink,继续检测det是否存储该用户
                    //否则不需要检测det里面是否存在config了
                    if (!existsFunc(strUsrId, strCurrentSite))
                    {
                        //拥有者id，DES中读不到数据，使用系统的wlink账号 
                        if (existsFunc("", strCurrentSite))
                        {
                            return "";
                        }
                    }
                }
                else
                {
                    //wlink变化了不需要检测det
                    if (string.IsNullOrEmpty(strUsrId))
                    {
                        //拥有者id，Wlink中读不到数据，使用des的wlink账号 
                        return inheritUserId;
                    } 
                }
            }
            return strUsrId; 
        }

        public static void ReadConfig()
        {
            // Starts empty so that a failure in the lookup below still reaches the parse step,
            // which then falls back to a new ConfigData.
            string strJsonConfig = "";
            try
            {
                //1.Get Current Wlink id
                var strUserId = IPC_Base.GetCurrentUserId();
                var strCurrentSite = IPC_Base.GetCurrentSite().ToString();
                string strConfirmUsrId = GetUserConfigConfirmUsrId(strUserId, strCurrentSite,
                    RegeditConfigData.getInstance().checkUserConfigExists);
                //2.Read config by User id
                //2.1 Read Current user id
                strJsonConfig = RegeditConfigData.getInstance().getUserConfig(strConfirmUsrId, strCurrentSite);
                // When the real user id is known but the config was read under "", the same JSON
                // is also stored under the real id. Later lookups for that id then find their own
                // copy.
                if (!string.IsNullOrEmpty(strUserId) && string.IsNullOrEmpty(strConfirmUsrId))
                {
                    RegeditConfigData.getInstance().setUserConfig(strUserId, strJsonConfig, strCurrentSite);
                }
            }
            catch
            {
            }
            try
            {
                //3. Parse config
                g_config = JsonSerialization.JsonToObject<ConfigData>(strJsonConfig);
                // A null parse result and a parse exception are handled the same way, so g_config
                // is always non-null after ReadConfig returns.
                if (g_config == null)
                {
                    Log.sm_log.Error("g_config read error,g_config is null,create a new one");
                    g_config = new ConfigData();
                }
            }
            catch// when parse is error regeneration the config file
            {
                Log.sm_log.Error("g_config read went wrong,create a new one");
                g_config = new ConfigData();
            }
        }

        /// <summary>
        /// The window runs from start, inclusive, to end, exclusive, using dt's own year and
        /// comparing full timestamps. For example, 30 Oct 23:00 falls before an end of 31 Oct and
        /// returns true, while 31 Oct 00:00 returns false. An invalid month or day makes the
        /// DateTime constructor throw.
        /// </summary>
        private static bool InSummer(DateTime dt, int startm, int startd, int endm, int endd)
        {
            DateTime start = new DateTime(dt.Year, startm, startd);
            DateTime end = new DateTime(dt.Year, endm, endd);
            if (dt.CompareTo(start) >= 0 && dt.CompareTo(end) < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first matching prefix decides the window, so the order of the checks matters only
        /// where prefixes overlap. A null, empty or unlisted key returns false, so that zone always
        /// uses its standard offset.
        /// </summary>
        private static bool InSummer(string key, DateTime dt)
        {
            if (key == null || key.Length <= 0)
            {
                return false;
            }
            if (key.StartsWith("Europe"))
            {
                return InSummer(dt, 3, 28, 10, 31);
            }
            if (key.StartsWith("America") || key.StartsWith("Cuba") || key.StartsWith("Atlantic/Bermuda"))
            {
                return InSummer(dt, 3, 14, 11, 7);
            }
            if (key.StartsWith("Mexico"))
            {
                return InSummer(dt, 4, 4, 10, 31);
            }
            if (key.StartsWith("Asia/Gaza"))
            {
                return InSummer(dt, 3, 27, 10, 30);
            }
            if (key.StartsWith("Iran"))
            {
                return InSummer(dt, 3, 22, 9, 22);
            }
            if (key.StartsWith("Israel"))
            {
                return InSummer(dt, 3, 26, 10, 31);
            }
            if (key.StartsWith("Australia"))
            {
                return InSummer(dt, 4, 4, 10, 3);
            }
            if (key.StartsWith("Pacific/Fiji"))
            {
                return InSummer(dt, 1, 17, 11, 14);
            }
            if (key.StartsWith("Chile/Continental"))
            {
                return InSummer(dt, 4, 4, 9, 5);
            }
            if (key.StartsWith("Chile/EasterIsland"))
            {
                return InSummer(dt, 4, 3, 9, 4);
            }
            if (key.StartsWith("Antarctica/South_Pole") || key.StartsWith("Antarctica/McMurdo") || key.StartsWith("Pacific/Samoa"))
            {
                return InSummer(dt, 4, 4, 9, 26);
            }
            return false;
        }

        /// <summary>
        /// Picks the DST or the standard offset string by date and then converts it to seconds. A
        /// key missing from the resource table makes the dictionary lookup throw, and a null key
        /// throws before any lookup.
        /// </summary>
        public static int GetUTCOffsetSecs(string key, DateTime dt)
        {
            string offset = "";
            if (InSummer(key, dt))
            {
                offset = GetUTCDSTOffset(key);
            }
            else
            {
                offset = GetUTCOffset(key);
            }
            return getUTCOffsetSecs(offset);
        }

        /// <summary>
        /// Parses strings of the form "+hh:mm" or "-hh:mm". For example, "+05:30" gives 1×(3600×5 +
        /// 60×30) = 19800, and "-03:00" gives -10800. The first character is always dropped as the
        /// sign, and any "-" in the string makes the result negative. An empty string, a missing
        /// ":" or non-numeric parts yield 0.
        /// </summary>
        private static int getUTCOffsetSecs(string str)
        {
            if (str == null || str.Length <= 0)
            {
                return 0;
            }
            int sign = 1;
            if (str.Contains("-"))
            {
                sign = -1;
            }
            str = str.Substring(1);
            string[] parts = str.Split(':');
            if (parts.Length < 2)
            {
                return 0;
            }
            int hours;
            if (!int.TryParse(parts[0], out hours))
            {
                return 0;
            }
            int minutes;
            if (!int.TryParse(parts[1], out minutes))
            {
                return 0;
            }
            return sign * (3600 * hours + 60 * minutes);
        }

        public static void ReadFixedConf()
        {
            // The first half reads an embedded resource and the second half reads a file next to
            // the executable. A missing or unreadable file returns early and leaves
            // g_jsonDataForSafeScan as it was, which at startup is the empty instance set by its
            // initializer.
            Assembly curAssembly = Assembly.GetExecutingAssembly();
            const string strResourceName = "DllControl.Resources.FixedConfig.json";

            string strJsonFixedConfig;
            using (var stream = curAssembly.GetManifestResourceStream(strResourceName))
            {
                // A missing resource gives a null stream, and the StreamReader constructor then
                // throws outside any try block, so ReadFixedConf itself throws.
                strJsonFixedConfig = new StreamReader(stream).ReadToEnd();
            }
            try
            {
                g_fixedConfigData = JsonSerialization.JsonToObject<FixedConfData>(strJsonFixedConfig);
                if (g_fixedConfigData == null)
                {
                    g_fixedConfigData = new FixedConfData();
                }
            }
            catch
            {
                g_fixedConfigData = new FixedConfData();
            }

            //Read URL for security scan
            strJsonFixedConfig = "";
            try
            {
                strJsonFixedConfig = File.ReadAllText(System.AppDomain.CurrentDomain.BaseDirectory + "FixedData.json");
            }
            catch
            {
                Log.sm_log.Warn("Config file not found:FixedData.json");
                return;
            }

            try
            {
                // Only a parse exception is replaced by an empty instance; otherwise the parsed
                // result is stored as returned.
                g_jsonDataForSafeScan = JsonSerialization.JsonToObject<JsonDataForSafetyScan>(strJsonFixedConfig);
            }
            catch
            {
                Log.sm_log.Warn("Config file is damaged:FixedData.json");
                g_jsonDataForSafeScan = new JsonDataForSafetyScan();
            }
        }
        /// <summary>
        /// Both tables map a time zone key to an offset string: dict holds standard offsets and
        /// dst_dict holds daylight-saving offsets. ReadUTCDict fills both from the same lines.
        /// </summary>
        private static Dictionary<string, string> dict = new Dictionary<string, string>();
        private static Dictionary<string, string> dst_dict = new Dictionary<string, string>();
        /// <summary>
        /// Loads the tables only while dict is empty, so the resource is normally parsed once. Each
        /// line is split on tabs into key, standard offset and DST offset. Lines shorter than three
        /// characters or with fewer than three fields are skipped, and a repeated key keeps the
        /// values of its last line.
        /// </summary>
        private static void ReadUTCDict()
        {
            if (dict.Count <= 0)
            {
                Assembly curAssembly = Assembly.GetExecutingAssembly();
                const string strResourceName = "DllControl.Resources.utcList.txt";
                using (var stream = curAssembly.GetManifestResourceStream(strResourceName))
                {
                    var outlist = new StreamReader(stream).ReadToEnd().Replace("\r\n", "\n").Split('\n');
                    var item = "";
                    for (var i = 0; i < outlist.Length; i++)
                    {
                        item = outlist[i];
                        if (item.Length >= 3)
                        {
                            var splitItem = item.Split('\t');
                            if (splitItem.Length >= 3)
                            {
                                dict[splitItem[0]] = splitItem[1];
                                dst_dict[splitItem[0]] = splitItem[2];
                            }
                        }
                    }
                }
            }
        }
        public static string GetUTCDSTOffset(string key)
        {
            // Use a dictionary for efficient lookup
            ReadUTCDict();
            // The indexer throws KeyNotFoundException for a key the resource table does not
            // contain.
            return dst_dict[key];
        }

        public static string GetUTCOffset(string key)
        {
            // Use a dictionary for efficient lookup
            ReadUTCDict();
            // Same lookup rules as GetUTCDSTOffset, but it reads the standard-offset table.
            return dict[key];
        }

        /// <summary>
        /// Status values 1 and 2 both count as logged in here, while IsLoginOnline accepts only 1.
        /// Any exception from the IPC call counts as not logged in.
        /// </summary>
        public static bool IsLogin()
        {
            int resLogin = 0;
            try
            {
                resLogin = IPC_Base.LoginStatus();
                Log.sm_log.Info("login status = " + resLogin);
            }
            catch
            {
                return false;
            }
            if (resLogin == 1 || 2 == resLogin)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsLoginOnline()
        {
            int resLogin = 0;
            try
            {
               
                resLogin = IPC_Base.LoginStatus();
                Log.sm_log.Info("login status = " + resLogin);
            }
            catch
            {
                return false;
            }
            // Stricter than IsLogin: only status 1 returns true.
            return resLogin == 1;
        }

        public static void SetFixedRegionVisible(bool s)
        {
            // Any exception from the IPC call is swallowed, so callers get no signal of failure.
            try
            {
                IPC_Base.SetFixedRegionVisible(s);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both outputs are reset to "" before the call, so a failure leaves them empty. The
        /// returned flag comes from the IPC call, or is false if that call throws. The buffers hold
        /// up to BufSize_512B characters.
        /// </summary>
        public static bool GetRegionAndLang(ref string Region, ref string Lang)
        {
            bool ret = false;
            Region = "";
            Lang = "";
            try
            {
                StringBuilder Region1 = new StringBuilder(BufSize.BufSize_512B);
                StringBuilder Lang1 = new StringBuilder(BufSize.BufSize_512B);
                ret = IPC_Base.QueryRegionAndLang(Region1, Region1.Capacity, Lang1, Lang1.Capacity);
                Region = Region1.ToString();
                Lang = Lang1.ToString();
            }
            catch
            {
            }
            return ret;
        }

        public static void OpenLoginWindow()
        {
            // Errors from the IPC call are swallowed after logging the attempt.
            try
            {
                Log.sm_log.Info("OpenLoginWindow");
                IPC_Base.OpenLoginWindow();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The result is not cached; every call queries IPC_Base and writes a log line.
        /// </summary>
        public static bool IsITBook()
        {
            bool isit = IPC_Base.IsITBook();
            Log.sm_log.Info("Is IT Book = " + isit);
            return isit;
        }
        /// <summary>
        /// True only when the machine is not an IT book, the region is not "KR" (compared after
        /// ToUpper, so "kr" also matches), and isWin11 holds. IsITBook is called twice here, once
        /// for the log line and once for the result.
        /// </summary>
        public static bool IsLoadNewsCard()
        {
            StringBuilder region = new StringBuilder(BufSize.BufSize_512B);
            IPC_Base.GetRegion(region, region.Capacity);
            var regionStr = region.ToString();
            bool inKorea = false;
            if (regionStr.ToUpper() == "KR")
            {
                inKorea = true;
            }
            IPC_Base.IsInChina();
            Log.sm_log.Info("check load news:  isITBook:" + IsITBook() + " inKorea:" + inKorea);
            return !IsITBook() && !inKorea && isWin11();
        }
        /// <summary>
        /// Waits asynchronously and then invokes the delegate on the captured context, so a call
        /// from the UI thread runs delay there. Because the method is async void, an exception
        /// thrown by delay cannot be awaited by the caller.
        /// </summary>
        public static async void DelayInvokeAsync(int time, DelayInvokeDelegate delay)
        {
            await Task.Delay(time);
            delay();
        }
        /// <summary>
        /// Windows 11 is detected by build number; for example, 10.0.19045 is below 10.0.22000 and
        /// returns false, while 10.0.22621 returns true.
        /// </summary>
        public static bool isWin11()
        {
            var osVersion = ControlTools.getOSversion();
            if (osVersion < new Version("10.0.22000"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true unconditionally, whatever is installed on the machine.
        /// </summary>
        public static bool IsWebview2Installed()
        {
            return true;
        }

        private static int iwin10UpdateWebview2 = -1;
        private static string strWebview2DownloadLink = ""; // if webview2 is not installed, a download link will show 
        public static string g_NickName = null;
        /// <summary>
        /// Returns false unconditionally; iwin10UpdateWebview2 is not read here.
        /// </summary>
        public static bool GetWin10UpdateWebview2()
        {
            return false;
        }

        /// <summary>
        /// A successful service query is cached in strWebview2DownloadLink and reused. A failed
        /// query returns the FixedData.json URI without caching it, so the next call queries the
        /// service again.
        /// </summary>
        public static string GetWebview2DownloadLink()
        {
            if (string.IsNullOrEmpty(strWebview2DownloadLink))
            {
                var key = "webview2DownloadLink";
                StringBuilder content = new StringBuilder(BufSize.BufSize_1K);
                if (IPC_Base.CheckQueryServiceParam(key, content, content.Capacity))
                {
                    strWebview2DownloadLink = content.ToString();
                }
                else
                {
                    return g_jsonDataForSafeScan.m_Webview2InstallUri;
                }
            }
            return strWebview2DownloadLink;
        }

        /// <summary>
        /// Returns the string "NULL" both for a null key and for a key that has no resource, so
        /// callers cannot tell those cases from a resource whose value is that string. On a hit,
        /// the resource is looked up a second time to be returned.
        /// </summary>
        public static object GetResourceValue(object resourceKey)
        {
            if (resourceKey == null)
            {
                return "NULL";
            }

            if (Application.Current.TryFindResource(resourceKey) == null)
            {
                return "NULL";
            }
            return Application.Current.TryFindResource(resourceKey);
        }

        public static string getSystemLanguage()
        {
            // Returns the culture name including its region, for example "zh-CN", not just the
            // language part.
            string language = System.Globalization.CultureInfo.CurrentCulture.Name; // 带地区的
            return language;
        }

        /// <summary>
        /// Reads the per-user default http handler's Progid and compares it case-insensitively with
        /// "ie.http". A missing key or value returns false.
        /// </summary>
        private static bool defaultIE()
        {
            using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                if (userChoiceKey != null)
                {
                    object progIdValue = userChoiceKey.GetValue(@"Progid");
                    if (progIdValue != null)
                    {
                        if (progIdValue.ToString().ToLower() == "ie.http")
                        {
                            return true;
                        }
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// Returns the lowercased open command of the first registered browser whose command does
        /// not mention iexplore.exe. Any missing shell, open or command subkey throws inside the
        /// try block, and the loop then moves on to the next browser. The method returns "" when
        /// none qualifies or the root key is absent.
        /// </summary>
        private static string GetOtherBrowser()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet\", false))
            {
                if (key == null)
                {
                    return "";
                }
                string[] subKeyNames = key.GetSubKeyNames();
                foreach (string keyName in subKeyNames)
                {
                    using (RegistryKey subkey = key.OpenSubKey(keyName, false))
                    {
                        if (subkey == null)
                        {
                            continue;
                        }
                        try
                        {
                            string browser = subkey.OpenSubKey("shell", false).OpenSubKey("open", false).OpenSubKey("command", false).GetValue("").ToString().ToLower();
                            if (browser.Contains("iexplore.exe"))
                            {
                                continue;
                            }
                            return browser;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 脱敏显示前25% 和后25%为*
        /// </summary>
        public static string getAnonymousString(string str)
        {
            // Null or empty input returns the literal "Empty String". Lengths 2 and 3 mask
            // everything except the last character, so "abc" becomes "**c". Longer strings keep
            // the first and last quarters and mask the middle; for example, length 8 keeps 2
            // characters, masks 4 and keeps 2. For length 10 that is 2 kept, 5 masked and the last
            // 3 kept, starting at index 7. A single character comes back as is.
            if (string.IsNullOrEmpty(str))
            {
                return "Empty String";
            }

            int iLen = str.Length;
            string retStr = "";
            if (iLen < 4 && iLen > 1)
            {
                retStr = string.Concat(Enumerable.Repeat("*", iLen - 1)) + (Enumerable.Last(str).ToString());
            }
            else
            {
                retStr = str.Substring(0, iLen / 4) + string.Concat(Enumerable.Repeat("*", iLen / 2)) + str.Substring(iLen * 3 / 4);
            }
            return retStr;
        }
        /// <summary>
        /// An empty or null URL returns false. When skipIE is set and the default handler is the
        /// old browser, the URL is passed as arguments to the command found by GetOtherBrowser, and
        /// the method returns false if none is found. Otherwise the URL is opened through the
        /// shell. Launch exceptions are logged and return false.
        /// </summary>
        public static bool browse(string url, bool skipIE = false)
        {
            Log.sm_log.Info("browse start enter.");
            if (url == null || url.Length <= 0)
            {
                Log.sm_log.Error("browse error. because url is null.");
                return false;
            }

            try
            {
                if (skipIE && defaultIE())
                {
                    String targetBrowser = GetOtherBrowser();
                    if (targetBrowser == null || targetBrowser.Length <= 0)
                    {
                        return false;
                    }

                    Process.Start(new ProcessStartInfo(targetBrowser, url));
                }
                else
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("browse start browser exception." + ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// UTF-8 uses one byte only for characters up to U+007F, so the byte count equals the
        /// character count exactly when every character is ASCII. For example, "abc" gives 3 = 3,
        /// while "é" gives 2 bytes for 1 character. A null argument makes GetBytes throw.
        /// </summary>
        public static bool isEng(string content)
        {
            byte[] byt = System.Text.Encoding.UTF8.GetBytes(content);
            if (byt.Length == content.Length)
            {
                return true;
            }
            return false;
        }

        public static string GetLanSourceFileName(string key)
        {
            // When the language config is loaded it decides alone. Otherwise a case-sensitive
            // prefix match maps to one resource name per language. Only en-GB, es-MX and fr-CA are
            // kept as given, and every other input, including "en-AU", ends at "en-US".
            if (LanguageConfig.GetInstance().IsLoadConfig)
            {
                return LanguageConfig.GetInstance().GetLanguageSouce(key);
            }
            // 更多部分不切换语言
            if (key.StartsWith("zh")) // 简体中文
            {
                return "zh-CN";
            }
            else if (key.StartsWith("ar")) // "阿拉伯语"
            {
                return "ar-SA";
            }
            else if (key.StartsWith("cs")) // "捷克语"
            {
                return "cs-CZ";
            }
            else if (key.StartsWith("da")) // "丹麦语"
            {
                return "da-DK";
            }
            else if (key.StartsWith("de")) // "德语"
            {
                return "de-DE";
            }
            else if (key.StartsWith("el")) // "希腊语"
            {
                return "el-GR";
            }
            else if (key == "en-GB")
            {
                return key;
            }
            else if (key.StartsWith("es")) //西班牙语
            {
                if (key == "es-MX") // "es-MX"    "墨西哥语"
                {
                    return key;
                }
                return "es-ES";
            }
            else if (key.StartsWith("fi")) // "芬兰语"
            {
                return "fi-FI";
            }
            else if (key.StartsWith("fr")) //法国语言
            {
                if (key == "fr-CA")
                {
                    return key;
                }
                return "fr-FR";
            }
            else if (key.StartsWith("it")) // "意大利语"
            {
                return "it-IT";
            }
            else if (key.StartsWith("ja"))
            {
                return "ja-JP";
            }
            else if (key.StartsWith("ko"))
            {
                return "ko-KR";
            }
            else if (key.StartsWith("nb"))
            {
                return "nb-NO";
            }
            else if (key.StartsWith("nl"))
            {
                return "nl-NL";
            }
            else if (key.StartsWith("pl"))
            {
                return "pl-PL";
            }
            else if (key.StartsWith("pt"))
            {
                return "pt-PT";
            }
            else if (key.StartsWith("ru"))
            {
                return "ru-RU";
            }
            else if (key.StartsWith("sv"))
            {
                return "sv-SE";
            }
            else if (key.StartsWith("th"))
            {
                return "th-TH";
            }
            else if (key.StartsWith("tr"))
            {
                return "tr-TR";
            }
            else if (key.StartsWith("zz"))
            {
                return "zz-rZX";
            }
            return "en-US";
        }

        /// <summary>
        /// 打印错误信息时，因为日志的规范此处只能打印英文和数字
        /// </summary>
        /// <param name="str">报错时传进来的信息</param>
        public static void StripNonEnglish(ref string str)
        {
            // Null input is left as null.
            if (str == null)
            {
                return;
            }
            string res_str = "";

            // Every character outside printable ASCII 32–126 except CR and LF becomes a space, so
            // the length is preserved; for example, a tab or "é" in "é1" becomes " 1".
            for (int i = 0; i < str.Length; i++)
            {
                if ((str[i] >= 32 && str[i] <= 126) || '\n' == str[i] || '\r' == str[i])
                {
                    res_str += str[i];
                }
                else
                {
                    res_str += " ";
                }
            }
            str = res_str;
        }

        /// <summary>
        /// Hands the text to ShowTostHandler with a null sender; nothing is shown if no handler is
        /// attached.
        /// </summary>
        public static void SendMessageToCardContainer(string strTost)
        {
            //show the status tost on message card
            if (ShowTostHandler != null)
            {
                ShowTostHandler.Invoke(null, strTost);//NotifyMsg
            }
        }

        /// <summary>
        /// Returns the horizontal device scale factor of the visual's presentation source, for
        /// example 1.0 at 96 DPI or 1.5 at 144 DPI. A visual not yet attached to a source uses the
        /// identity matrix and so yields 1.0.
        /// </summary>
        public static double scale(Visual v)
        {
            double retdpi = 1.0;
            var target = PresentationSource.FromVisual(v)?.CompositionTarget;
            Matrix m = (target != null) ? target.TransformToDevice : Matrix.Identity;
            try
            {
                retdpi = m.M11;
                var ret = 1.0 / retdpi;
            }
            catch
            {
                return 1.0;
            }
            return retdpi;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch, taken from UTC, so the value does not depend on the
        /// local time zone.
        /// </summary>
        public static long GetTimeStamp()
        {
            return new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds();
        }
        #endregion

        #region SomeProperty
        // Held as object so the class loads where WPF is absent (Mono runs the tests).
        private static object sm_headImage = null;
        /// <summary>
        /// The getter casts the stored object back to ImageSource; only this typed setter writes
        /// the field, so the cast cannot meet another type.
        /// </summary>
        public static ImageSource g_headImage { get { return (ImageSource)sm_headImage; } set { sm_headImage = value; } }
        /// <summary>
        /// Declared before sm_netChanged, so its false initializer runs first; ListenNetwork,
        /// called from the next initializer, then sets it to true. Reordering the two fields would
        /// leave listening switched off after static initialization.
        /// </summary>
        public static bool isListenNetwork = false;
        private static bool sm_netAvailable = true;
        /// <summary>
        /// Static initialization subscribes to NetworkChange through ListenNetwork, whose false
        /// result also means no change has been seen yet.
        /// </summary>
        private static bool sm_netChanged = ListenNetwork();
        /// <summary>
        /// Guards the one-time path computation in GetRootDir; g_miniLauncherDir stays "" until
        /// then.
        /// </summary>
        private static bool sm_rootPathInitOver = false;
        private static string g_miniLauncherDir = "";
        //卡片结构树
        private static object sm_container = null;
        /// <summary>
        /// Same object-backed pattern as g_headImage; the getter casts back to UIElement.
        /// </summary>
        public static UIElement g_container { get { return (UIElement)sm_container; } set { sm_container = value; } }

        //状态中节点数据
        public static ConfigData g_config = null;

        /// <summary>
        /// Starts as an empty instance, so readers never see null even before ReadFixedConf runs.
        /// </summary>
        public static FixedConfData g_fixedConfigData = new FixedConfData();

        /// <summary>
        /// Starts empty; it keeps this value if FixedData.json is missing.
        /// </summary>
        public static JsonDataForSafetyScan g_jsonDataForSafeScan = new JsonDataForSafetyScan();

        /// <summary>
        /// Read by AllWinClosed together with sub-window state.
        /// </summary>
        public static bool g_mainWindowVisible = false;
        public static string g_currentLanguage = "";

        public static bool g_contextMenuOpened = false;

        public static bool g_msgCenterAutoOpened = false;

        public static string g_LoginFromCardId = "";

        /// <summary>
        /// When true, AllWinClosed returns true regardless of window visibility.
        /// </summary>
        public static bool g_systemSleeping = false;

        public static bool systemLocking = false;

        /// <summary>
        /// Each window-closed flag starts true, meaning that window is closed at startup.
        /// </summary>
        public static bool WinClosed_ServiceMarket = true;
        public static bool WinClosed_Setting = true;
        public static bool WinClosed_Express = true;
        public static bool WinClosed_NewsFlow = true;
        public static bool WinClosed_Agenda = true;
        /// <summary>
        /// Three-state caches for the two lazy properties above: -1 means not yet queried.
        /// </summary>
        private static int _iswhitelogomachinetye = -1;
        private static int _issupportMinilauncher = -1;
        /// <summary>
        /// Set by DisableUsing and never reset in this class.
        /// </summary>
        public static bool CloseByUserChanged = false;
        /// <summary>
        /// Callback type that DelayInvokeAsync invokes once after its delay.
        /// </summary>
        public delegate void DelayInvokeDelegate();
        #endregion
    }

    // 快应用链接
    public class DeepLink
    {
        /// <summary>
        /// Plain data holder with string properties for a link, an app name and a package name.
        /// </summary>
        public string url { get; set; }
        public string appName { get; set; }
        public string appPackage { get; set; }
    }
    public class QuickApp
    {
        public string url { get; set; }
    }
    /// <summary>
    /// Plain data holder for a package name, jump URL, jump parameter and download URL.
    /// </summary>
    public class AppShortcut
    {
        public string packageName { get; set; }
        public string jumpUrl { get; set; }
        public string jumpParam { get; set; }
        public string appDownloadUrl { get; set; }
    }

    /// <summary>
    /// Derives a short, repeatable hexadecimal token from an input string, using a per-installation
    /// random salt kept in RegeditConfigData.
    /// </summary>
    public class CryptoUtil
    {
        private const int SALT_SIZE = 24;
        private const int HASH_SIZE = 8;
        private const int ITERATIONS = 1000;
        public static string GenAnonymous(string input)
        {
            // Empty or null input gives "", the same value returned on any failure below.
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }
            try
            {
                string anonymosmaterial = RegeditConfigData.getInstance().AnonymosMaterial;
                // The salt is created only when none is stored: 24 random bytes become 48
                // uppercase hex characters. They are saved so that later calls, for the same
                // input, return the same token.
                if (string.IsNullOrEmpty(anonymosmaterial))
                {
                    var saltGenerator = new RNGCryptoServiceProvider();
                    var salt = new byte[SALT_SIZE];
                    saltGenerator.GetBytes(salt);
                    anonymosmaterial = BitConverter.ToString(salt).Replace("-", "");
                    RegeditConfigData.getInstance().AnonymosMaterial = anonymosmaterial;
                }
                // The ASCII bytes of the hex salt string are used as the salt, not the decoded
                // bytes. PBKDF2 runs 1000 iterations and takes 8 bytes, which become 16 hex
                // characters once the dashes are removed.
                var pbkdf2 = new Rfc2898DeriveBytes(input, Encoding.ASCII.GetBytes(anonymosmaterial), ITERATIONS);
                return BitConverter.ToString(pbkdf2.GetBytes(HASH_SIZE)).Replace("-", "");
            }
            catch
            {
                Log.sm_log.Error("GenAnonymous Exception occured.");
                return "";
            }
        }
    }
}
