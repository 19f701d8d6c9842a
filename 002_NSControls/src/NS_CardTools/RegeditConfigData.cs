/*
 * Reads and writes launcher settings as registry values under one HKEY_CURRENT_USER key, through
 * the single instance returned by getInstance. Every accessor goes through getRegedit and
 * setRegedit, which catch exceptions, log them, and report "-1" or false. Callers then treat "-1"
 * or an empty string as "missing". Per-user data sits in the ProtocolV0, CardIndex and UserConfig
 * subkeys, in a value named from the user id and region. The EX methods instead use a subkey named
 * by the user id, and single settings sit directly under the base key.
 */
using Microsoft.Win32;
using System;

namespace NS_CardTools
{
    public class RegeditConfigData
    {
        /// <summary>
        /// Subkey paths are formed by appending to this, so the trailing backslash is required; for
        /// example, path + "CardIndex" gives ...\MiniLauncher\CardIndex.
        /// </summary>
        private const string path= @"HKEY_CURRENT_USER\Software\Galvorio\PCManager\MiniLauncher\";
        private const string PreStr = "Hiboard_";
        private const string Default = "default";
        /// <summary>
        /// Returned by getRegedit for a missing value, a missing key or any read error. A stored
        /// "-1" is therefore indistinguishable from an absent value.
        /// </summary>
        private const string Erro = "-1";
        private const string strProtocol = "ProtocolV0";
        private const string strCloudNewsSwitch = "cloudNewsSwitch";
        private const string strUserCardIndex = "CardIndex";
        private const string strUserConfig= "UserConfig";                       //用户配置，用于存储广告的订阅等信息

        private const string initTime = "InitTime";                       //用户初始化时间
        private const string initCnt = "InitCnt";                       //用户初始化次数
        private const string marketReaded = "marketReaded";                       //应用市场已点击

        private const string win10UpdateWebview2 = "win10UpdateWebview2";                       //Win10同步webview2
        private const string strAutoPosit = "AutoPosit";                  //气象预警权限
        private const string weatherCountry = "wCountry";
        private const string weatherProvince = "wProvince";
        private const string weatherCity = "wCity";
        private const string weatherDistrict = "wDistrict";
        private const string strEpidemicUrl = "EpidemicUrl";       // 疫情风险查询地址
        private const string strInheritUserId = "InheritUserId";  // 前一个用户账号
        private const string strAnonymosMaterial = "AnonymosMaterial";  // 允许匿名查询  

        static object locker = new object();
        /// <summary>
        /// Created lazily by getInstance. The lock and the second null check make concurrent first
        /// calls share one instance.
        /// </summary>
        static RegeditConfigData data = null;

        private RegeditConfigData()
        {

        }

        public static RegeditConfigData getInstance()
        {
            if (data == null)
            {
                lock (locker)
                {
                    if (data == null)
                    {
                        data = new RegeditConfigData();
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// The default kind is DWord, so callers storing text pass RegistryValueKind.String.
        /// Registry.SetValue creates the key path if it is missing. Returns true only when the
        /// write did not throw.
        /// </summary>
        public bool setRegedit(string key, string value,string keypath= @"HKEY_CURRENT_USER\Software\Galvorio\PCManager\MiniLauncher\", RegistryValueKind valueKind = RegistryValueKind.DWord)
        {
            try
            {
                Registry.SetValue(keypath, key, value, valueKind);
                return true;
            }
            catch (Exception e)
            {
                string strErrMsg = e.Message;
                GlobalTools.StripNonEnglish(ref strErrMsg);
                Log.sm_log.Error("setRegedit failed, key = " + key + "  message: " + strErrMsg);
            }
            return false;
        }

        public string getRegedit(string key, string keypath= @"HKEY_CURRENT_USER\Software\Galvorio\PCManager\MiniLauncher\")
        {
            try
            {
                // Registry.GetValue returns the default when the value is missing, but null when
                // the key itself is missing. ToString on null throws, so that case also lands in
                // the catch, returns "-1" and writes a log entry.
                return Registry.GetValue(keypath, key, Erro).ToString();
            }
            catch (Exception e)
            {
                string strErrMsg = e.Message;
                GlobalTools.StripNonEnglish(ref strErrMsg);
                Log.sm_log.Error("getRegedit failed, key = " + key + "  message: " + strErrMsg);
            }
            return Erro;
        }

        /// <summary>
        /// When userid is null or empty, the value name is "Hiboard_default" plus region with no
        /// separator; otherwise it is "Hiboard_" plus userid, "_" and region. Example: region "XX"
        /// reads "Hiboard_u1_XX" for userid "u1" and "Hiboard_defaultXX" for an empty userid. The
        /// same rule is used for the CardIndex and UserConfig subkeys below.
        /// </summary>
        public ProtocolInfo getProtocol(string userid,string region, string version = null)
        {
            string info = "20210707-0-3";

            if (string.IsNullOrEmpty(userid))
            {
                info = getRegedit(PreStr + Default+region, path + strProtocol);
            }
            else
            {
                info = getRegedit(PreStr + userid +"_"+ region, path + strProtocol);
            }
            // A missing or empty record falls back to the built-in three-part string, which
            // ProtocolInfo parses as isToTMS 0 and status 3.
            if (Erro == info || string.IsNullOrEmpty(info))
            {
                info = "20210707-0-3";
            }
            return new ProtocolInfo(info);
        }

        public bool setProtocol(string userid, ProtocolInfo value,string region)
        {
            if (string.IsNullOrEmpty(userid))
            {
                // Stores value.ToString(), the four-part form the ProtocolInfo constructor reads
                // back, under the same value name getProtocol uses.
                setRegedit(PreStr + Default + region, value.ToString(), path + strProtocol, RegistryValueKind.String);
            }
            else
            {
                setRegedit(PreStr + userid +"_"+ region, value.ToString(), path + strProtocol, RegistryValueKind.String);
            }
            return false;
        }

        public bool checkProtocolExists(string userid,string region)
        {
            string info = "";
            if (string.IsNullOrEmpty(userid))
            {
                info = getRegedit(PreStr + Default + region, path + strProtocol);
            }
            else
            {
                info = getRegedit(PreStr + userid + "_" + region, path + strProtocol);
            }
            // True only when a non-empty value other than "-1" is stored under that name.
            if (Erro == info || string.IsNullOrEmpty(info))
            {
                return false;
            }
            return true;
        }

        public int cloudNewsSwitch {
            get
            {
                // A missing value reads as "-1" and parses to -1. Any stored text that is not an
                // integer makes this getter throw.
                return int.Parse(getRegedit(strCloudNewsSwitch));
            }
            set
            {
                // Written with setRegedit's default DWord kind.
                setRegedit(strCloudNewsSwitch, value.ToString());
            }
        }

        public string getCardIndex(string userid, string region)
        {
            string info = "";
            if (string.IsNullOrEmpty(userid))
            {
                info = getRegedit(PreStr + Default + region, path + strUserCardIndex);
            }
            else
            {
                info = getRegedit(PreStr + userid + "_" + region, path + strUserCardIndex);
            }
            // A missing CardIndex value comes back as "" rather than "-1".
            if (Erro == info || string.IsNullOrEmpty(info))
            {
                info = "";
            }
            return info;
        }

        public string setCardIndex(string userid, string value,string region)
        {
            if (string.IsNullOrEmpty(userid))
            {
                setRegedit(PreStr + Default+region, value, path + strUserCardIndex, RegistryValueKind.String);
            }
            else
            {
                setRegedit(PreStr + userid + "_" + region, value, path + strUserCardIndex, RegistryValueKind.String);
            }
            // Returns "" regardless of whether the write succeeded; failures appear only in the
            // log.
            return "";
        }

        public bool checkExists(string userid,string region)
        {
            string info = "";
            if (string.IsNullOrEmpty(userid))
            {
                info = getRegedit(PreStr + Default + region, path + strUserCardIndex);
            }
            else
            {
                info = getRegedit(PreStr + userid +"_"+ region, path + strUserCardIndex);
            }
            // Tests the CardIndex subkey only; checkOfflineExists below gives the same answer.
            if (Erro == info||string.IsNullOrEmpty(info))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the card index kept on this machine (read when the cloud cannot be reached)
        /// exists for the user.
        /// </summary>
        public bool checkOfflineExists(string userid, string region)
        {
            return checkExists(userid, region);
        }

        //使用户配置一，用于保存一些广告的订阅信息等
        public string getUserConfig(string userid,string region)
        {
            string info = "";
            if (string.IsNullOrEmpty(userid))
            {
                info = getRegedit(PreStr + Default + region, path + strUserConfig);
            }
            else
            {
                info = getRegedit(PreStr + userid + "_" + region, path + strUserConfig);
            }
            // A missing UserConfig value comes back as "" rather than "-1".
            if (Erro == info || string.IsNullOrEmpty(info))
            {
                info = "";
            }
            return info;
        }

        public string setUserConfig(string userid, string value,string region)
        {
            if (string.IsNullOrEmpty(userid))
            {
                setRegedit(PreStr + Default + region, value, path + strUserConfig, RegistryValueKind.String);
            }
            else
            {
                setRegedit(PreStr + userid + "_" + region, value, path + strUserConfig, RegistryValueKind.String);
            }
            return "";
        }

        public bool checkUserConfigExists(string userid,string region)
        {
            string info = "";
            if (string.IsNullOrEmpty(userid))
            {
                info = getRegedit(PreStr + Default + region, path + strUserConfig);
            }
            else
            {
                info = getRegedit(PreStr + userid + "_" + region, path + strUserConfig);
            }
            if (Erro == info || string.IsNullOrEmpty(info))
            {
                return false;
            }
            return true;
        }

        //应用市场注册表-start
        public string m_initTime
        {
            get
            {
                // Unlike most getters here, a missing value is returned as "-1", not "".
                return getRegedit(initTime);
            }
            set
            {
                setRegedit(initTime, value.ToString(), keypath: path, RegistryValueKind.String);
            }
        }

        public int m_initCnt
        {
            get
            {

                int info = 0;
                try
                {
                    // A missing value reads as "-1", which parses to -1. Only non-numeric text
                    // reaches the catch and yields 0.
                    info = int.Parse(getRegedit(initCnt));
                }
                catch
                {
                    info = 0;
                }
                return info;
            }
            set
            {
                setRegedit(initCnt, value.ToString(), keypath: path, RegistryValueKind.DWord);
            }
        }

        public bool m_marketReaded
        {
            get
            {
                string info = getRegedit(marketReaded);
                // The setter stores bool.ToString(), "True" or "False"; a missing value reads "-1"
                // and gives false.
                return (info == "true") || info == "True";
            }
            set
            {
                setRegedit(marketReaded, value.ToString(), keypath: path, RegistryValueKind.String);
            }
        }

        public int m_win10UpdateWebview2
        {
            get
            {
                // As with cloudNewsSwitch, a missing value gives -1 and non-numeric text throws,
                // even though the setter stores a string kind.
                return int.Parse(getRegedit(win10UpdateWebview2));
            }
            set
            {
                setRegedit(win10UpdateWebview2, value.ToString(), path, RegistryValueKind.String);
            }
        }
        //应用市场注册表-end

        public bool AutoPosit
        {
            get
            {
                bool info=true;
                try
                {
                    // A missing value reads "-1", which bool.Parse rejects, so this is true until
                    // written. The setter stores "True" or "False".
                    info =bool.Parse( getRegedit(strAutoPosit));
                }
                catch
                {
                    info =true;
                }
                return info;
            }
            set
            {
                setRegedit(strAutoPosit, value.ToString(), path, RegistryValueKind.String);
            }
        }

        //使用户配置二，使用用户的region，用于保存用户的定位信息等
        public string getUserConfigEX(string userid, string key, string defaultstring = "")
        {
            string info = "";
            try
            {
                info = Registry.GetValue(path + userid, key, defaultstring).ToString();
            }
            catch
            {
                info = defaultstring;
            }

            return info;
        }

        public string setUserConfigEX(string userid, string key, string value)
        {
            // Writes the value named key as a string under path plus userid; setRegedit creates
            // that subkey if it is missing.
            if (string.IsNullOrEmpty(userid))
            {
                setRegedit(key, value, path + userid, RegistryValueKind.String);
            }
            else
            {
                setRegedit(key, value, path + userid, RegistryValueKind.String);
            }
            return "";
        }

        public bool checkUserConfigExistsEX(string userid)
        {
            string info = "";

            // An empty value name reads the key's unnamed default value. The result is true only
            // when the userid subkey exists and its default value is set to something other than
            // "-1"; a subkey holding only named values gives false.
            info = Registry.GetValue(path + userid, info, Erro)?.ToString() ?? Erro;

            if (Erro == info)
            {
                return false;
            }
            return true;
        }

        public string WeatherCountry
        {
            get
            {
                string info = "";
                try
                {
                    // Maps "-1" from getRegedit to "", so a missing location part reads as empty;
                    // WeatherProvince, WeatherCity and WeatherDistrict below do the same.
                    info = getRegedit(weatherCountry);
                }
                catch
                {
                    info = "";
                }
                if (Erro == info)
                {
                    info = "";
                }
                return info;
            }
            set
            {
                setRegedit(weatherCountry, value.ToString(), path, RegistryValueKind.String);
            }
        }

        public string WeatherProvince
        {

            get
            {
                string info = "";
                try
                {
                    info = getRegedit(weatherProvince);
                }
                catch
                {
                    info = "";
                }
                if (Erro == info)
                {
                    info = "";
                }
                return info;
            }
            set
            {
                setRegedit(weatherProvince, value.ToString(), path, RegistryValueKind.String);
            }
        }

        public string WeatherCity
        {
            get
            {
                string info = "";
                try
                {
                    info = getRegedit(weatherCity);
                }
                catch
                {
                    info = "";
                }
                if (Erro == info)
                {
                    info = "";
                }
                return info;
            }
            set
            {
                setRegedit(weatherCity, value.ToString(), path, RegistryValueKind.String);
            }
        }

        public string WeatherDistrict
        {
            get
            {
                string info = "";
                try
                {
                    info = getRegedit(weatherDistrict);
                }
                catch
                {
                    info = "";
                }
                if (Erro == info)
                {
                    info = "";
                }
                return info;
            }

            set
            {
                setRegedit(weatherDistrict, value.ToString(), path, RegistryValueKind.String);
            }
        }

        public string EpidemicUrl
        {
            get
            {
                string info = "";
                try
                {
                    // A missing address reads as "" rather than "-1".
                    info = getRegedit(strEpidemicUrl);
                }
                catch
                {
                    info = "";
                }
                if (Erro == info)
                {
                    info = "";
                }
                return info;
            }

            set
            {
                setRegedit(strEpidemicUrl, value.ToString(), path, RegistryValueKind.String);
            }
        }


        public string getInheritUserId(string regin)
        {
            string info = "";
            try
            {

                // Reads a value named by the region inside the InheritUserId subkey, the one
                // setInheritUserId writes; a missing one comes back as "".
                info = getRegedit(regin, @"HKEY_CURRENT_USER\Software\Galvorio\PCManager\MiniLauncher\" + strInheritUserId);

            }
            catch
            {
                info = "";
            }
            if (Erro == info)
            {
                info = "";
            }
            return info;
        }


        public void setInheritUserId(string userId,string regin)
        {
            
            try
            {
                // Stores the user id as a string value named by the region; setRegedit already
                // catches and logs write failures.
                setRegedit(regin, userId, @"HKEY_CURRENT_USER\Software\Galvorio\PCManager\MiniLauncher\" + strInheritUserId, RegistryValueKind.String);
            }
            catch
            {

            }
            
        }


        public string AnonymosMaterial
        {
            get
            {
                string info = "";
                try
                {
                    info = getRegedit(strAnonymosMaterial);
                }
                catch
                {
                    Log.sm_log.Error("AnonymosMaterial error.");
                    info = "";
                }
                // Unlike the other getters, a missing value is logged as an error before being
                // returned as "".
                if (Erro == info)
                {
                    Log.sm_log.Error($"AnonymosMaterial failed. code:{info}");
                    info = "";
                }
                return info;
            }

            set
            {
                setRegedit(strAnonymosMaterial, value.ToString(), path, RegistryValueKind.String);
            }
        }
    }
}
