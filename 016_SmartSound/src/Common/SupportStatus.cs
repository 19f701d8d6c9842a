/*
 * Forwards a call to a function in a native library and returns its integer result unchanged.
 */
using System.Runtime.InteropServices;

namespace SmartSound.Common
{
    class SupportStatus
    {
        [DllImport("PriteRaTrans.dll")]
        private static extern int IsSupportBridaFen();
        public static int GetSupportStatus()
        {
            return IsSupportBridaFen();
        }
    }
}
