/*
 * Holds the parameters and results for binding a phone number, binding, checking and signing
 * packages, and checking a CP list. Each class starts m_errCode at -1, and the value stays -1
 * until a caller assigns a result.
 */
using log4net;

namespace NS_CardExpress
{
    public class ParaBindPhone
    {
        public BindPhoneNoData data;
        /// <summary>
        /// Starts false together with m_errCode at -1, so a successful bind needs both fields set.
        /// </summary>
        public bool m_success;
        public int m_errCode;

        public ParaBindPhone()
        {
            m_success = false;
            m_errCode = -1;
        }
    }

    public class ParaBindPackage
    {
        public BindPhoneNoData data;
        public PackageInfo m_packageInfo;
        public int m_errCode;

        public ParaBindPackage()
        {
            m_errCode = -1;
        }

        ~ParaBindPackage()
        {
            m_packageInfo = null;
        }
    }

    public class ParaCheckPackage
    {
        public PackageInfoData data;
        public int m_errCode;
        /// <summary>
        /// Stays null until a check fills in the details.
        /// </summary>
        public ResDetail m_res = null;

        public ParaCheckPackage()
        {
            m_errCode = -1;
        }

        ~ParaCheckPackage()
        {
            m_res = null;
        }
    }

    public class ParaSignPackage
    {
        public int m_errCode;

        public ParaSignPackage()
        {
            m_errCode = -1;
        }
    }

    public class ParaCheckCPList
    {
        public int m_errCode;
        public ParaCheckCPList()
        {
            m_errCode = -1;
        }
    }

}
