/*
 * Holds one PackageInfo and decides whether another PackageInfo is the same parcel by comparing
 * tracking numbers.
 */
using NS_Controls;
using System.Windows;

namespace NS_CardExpress
{
    public class Package
    {
        public PackageInfo m_info;
        public Package()
        {
            m_info = null;
        }
        public bool equals(PackageInfo info)
        {
            try
            {
                // Any exception, such as m_info or info being null, is swallowed and the method
                // reports not equal.
                if (m_info.trackingNo == info.trackingNo)
                {                    
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        ~Package()
        {
            m_info = null;
        }
        
    }
    
}
