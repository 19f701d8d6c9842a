/*
 * Keeps one shared BridaFenEventWraper reference with create and dispose helpers, exposes
 * device-type name constants, and passes the product-name lookup through to the wrapper type.
 */
using System;

namespace PriteRa.Common
{
    /// <summary>
    /// Holds a single process-wide BridaFenEventWraper. It is null before InitBridaFenWraper and
    /// after UninitBridaFenWraper.
    /// </summary>
    class Wraper
    {
        /// <summary>
        /// Short tags naming audio device kinds; nothing in this class uses them itself.
        /// </summary>
        public static readonly string NATIVE_AUDIO_DEVICE = "NATIVE";
        public static readonly string JACK_AUDIO_DEVICE = "JACK";
        public static readonly string USB_AUDIO_DEVICE = "USB";
        public static readonly string BLUETOOTH_AUDIO_DEVICE = "BTH";
        private static BridaFenClientW.BridaFenEventWraper bridaFenWraper = null;

        public static BridaFenClientW.BridaFenEventWraper GetBridaFenWraper()
        {
            return bridaFenWraper;
        }

        public static void InitBridaFenWraper()
        {
            // Replaces the held reference with a newly created wrapper.
            bridaFenWraper = BridaFenClientW.BridaFenEventWraper.Create();
        }

        public static void UninitBridaFenWraper()
        {
            // A second call finds null and does nothing; clearing the field afterwards makes
            // GetBridaFenWraper return null.
            if (bridaFenWraper != null)
            {
                Logger.Warn("BridaFenWraper Dispose", "UninitBridaFenWraper");
                bridaFenWraper.Dispose();
                bridaFenWraper = null;
            }
        }

        public static String GetProductName()
        {
            // A static call that does not use the held instance.
            String productName = BridaFenClientW.BridaFenEventWraper.GetLocalMachineName();
            return productName;
        }
    }
}
