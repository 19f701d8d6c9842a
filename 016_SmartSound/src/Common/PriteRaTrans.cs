using System.Runtime.InteropServices;

namespace SmartSound.Common
{
    /// <summary>
    /// Single instance created lazily without locking. GetSupportStatus returns the native
    /// IsSupportBridaFen result unchanged.
    /// </summary>
    internal class PriteRaTrans
    {
        private static PriteRaTrans instance;

        public enum SupportMachineType { NOT_SUPPORT = 0 };

        [DllImport("PriteRaTrans.dll")]
        private static extern int IsSupportBridaFen();

        public static PriteRaTrans GetInstance()
        {
            if (instance == null)
            {
                instance = new PriteRaTrans();
            }

            return instance;
        }

        public int GetSupportStatus()
        {
            return IsSupportBridaFen();
        }
    }
}
