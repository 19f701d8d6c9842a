/*
 * Lazily created singleton over queries in PriteRaTrans.dll. GetSupportStatus returns the raw
 * value that CommonUtils.GetBridaFenSupportStatus reads as 0 for unsupported, 1 for full support
 * and anything else for partial support.
 */
using System;
using System.Runtime.InteropServices;

namespace PriteRa.Common
{
    class PriteRaTrans
    {
        private static PriteRaTrans instance;

        [DllImport("PriteRaTrans.dll")]
        private static extern int IsSupportBridaFen();

        [DllImport("PriteRaTrans.dll")]
        private static extern IntPtr GetPrivacyStatementLink();

        [DllImport("PriteRaTrans.dll")]
        private static extern void DeletePrivacyLink(IntPtr path);

        [DllImport("PriteRaTrans.dll")]
        public static extern bool IsSupportChina();

        [DllImport("PriteRaTrans.dll")]
        public static extern bool IsNoHeadphoneJack();

        public int GetSupportStatus()
        {
            return IsSupportBridaFen();
        }

        public static PriteRaTrans GetInstance()
        {
            if (instance == null)
            {
                instance = new PriteRaTrans();
            }
            return instance;
        }

        public string GetPrivacyLink()
        {
            IntPtr ptr = GetPrivacyStatementLink();
            // The native ANSI text is copied into a managed string before DeletePrivacyLink
            // releases it, so reading after the release would touch freed memory. A zero pointer
            // yields null.
            string link = Marshal.PtrToStringAnsi(ptr);
            DeletePrivacyLink(ptr);
            Logger.Debug("link = (PtrToStringAnsi) " + link, "GetPrivacyLink");
            return link;
        }
    }
}
