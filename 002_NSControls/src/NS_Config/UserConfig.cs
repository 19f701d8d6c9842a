/*
 * Eagerly created singleton whose properties read and write per-user settings through
 * RegeditConfigData, keyed by the current user id. On construction and on every user switch it
 * compares the stored version with the running version. When the stored one is older, it appends
 * the cards introduced since then to unReadedCard and then stores the running version.
 */
using System;
using NS_CardTools;

namespace NS_Config
{
    public class UserConfig
    {
        static UserConfig userConfig = new UserConfig();
        private string m_userid = "";
        /// <summary>
        /// Field initializers run before the constructor body, so the running version is already
        /// set when updateConfig first runs with an empty user id.
        /// </summary>
        private readonly string m_version = IPC_Base.GetHiboardVersion();

        private UserConfig()
        {
            updateConfig();
        }

        public static UserConfig getInstance()
        {
            return userConfig;
        }

        private void updateConfig()
        {
            System.Version version;
            System.Version.TryParse(this.version, out version);
            System.Version m_version;
            System.Version.TryParse(this.m_version, out m_version);
            // If either string fails to parse, its Version stays null and the method returns
            // without recording the running version.
            if (null == version || null == m_version)
            {
                return;
            }

            if (version < m_version)
            {
                unReadedCard += VersionConfig.getInstatnce().getNewCards(version);
            }
            // Storing the running version here keeps the same cards from being appended again on
            // the next start.
            this.version = this.m_version;
        }

        public string unReadedCard
        {
            get
            {
                return RegeditConfigData.getInstance().getUserConfigEX(m_userid, "unReadedCard", "");
            }
            set
            {
                RegeditConfigData.getInstance().setUserConfigEX(m_userid, "unReadedCard", value.ToString());
            }
        }

        public T GetValue<T>(string strKey)
        {
            T ret = default(T);
            try
            {
                // Conversion failures, such as an empty stored string requested as int, are
                // swallowed and default(T) is returned.
                ret = (T)Convert.ChangeType(RegeditConfigData.getInstance().getUserConfigEX(m_userid, strKey, ""), typeof(T));
            }
            catch
            {
            }
            return ret;
        }

        public void SetValue(string strKey, object value)
        {
            RegeditConfigData.getInstance().setUserConfigEX(m_userid, strKey, value.ToString());
        }

        public string version
        {
            get
            {
                return RegeditConfigData.getInstance().getUserConfigEX(m_userid, "version", "11.1.1.300");
            }
            set
            {
                RegeditConfigData.getInstance().setUserConfigEX(m_userid, "version", value.ToString());
            }
        }

        public void UpdateUserId(string userid)
        {
            // Switching user reruns the version check against that user's stored values.
            m_userid = userid;
            updateConfig();
        }

        public string cloudCardConfig
        {
            get
            {
                return RegeditConfigData.getInstance().getUserConfigEX(m_userid, "cloudCardConfig", "");
            }
            set
            {
                RegeditConfigData.getInstance().setUserConfigEX(m_userid, "cloudCardConfig", value.ToString());
            }
        }
    }
}
