using System;

namespace NS_Node
{
    /// <summary>
    /// The per-user settings behind GlobalTools.g_config, stored as JSON in the registry by
    /// GlobalTools.SaveConfigData.
    /// </summary>
    public class ConfigData
    {
        public bool m_fistStart;
        public DateTime m_showPrivacyCardTime;
        public int m_lastIsInChina;
        public bool m_openRegListener;
        public bool m_dataReportOpened;
        public bool m_posBasedFunctionOpen;
        public bool m_agendaSyncAgreed;
        public bool m_browserIsInit;
        public int m_sys_loadCardNews;
        public bool m_isLoadCardNews;

        public ConfigData()
        {
            InitConfig();
        }

        /// <summary>
        /// The settings of a user who has not used the launcher yet.
        /// </summary>
        public void InitConfig()
        {
            m_fistStart = true;
            m_showPrivacyCardTime = DateTime.Now;
            m_lastIsInChina = -1;
            m_openRegListener = false;
            m_dataReportOpened = false;
            m_posBasedFunctionOpen = false;
            m_agendaSyncAgreed = false;
            m_browserIsInit = false;
            m_sys_loadCardNews = 1;
            m_isLoadCardNews = true;
        }
    }
}
