/*
 * Holds a single boolean option, m_checkPackageLater, which starts false.
 */
namespace NS_CardExpress
{
    public class ParaCheckBindPhone
    {
        public bool m_checkPackageLater;
        public ParaCheckBindPhone()
        {
            m_checkPackageLater = false;
        }
    }
}
