/*
 * Wraps two native functions from SmartCameraUITrans.dll, a feature-support check and a
 * product-name query, behind one lazily created shared instance.
 */
using System;
using System.Runtime.InteropServices;

namespace SmartCamera.Common
{
    class HwSmartUITrans
    {
        private static HwSmartUITrans instance = null;

        [DllImport("SmartCameraUITrans.dll")]
        private static extern bool IsSupportFeature();

        [DllImport("SmartCameraUITrans.dll")]
        public static extern void GetProductName(System.Text.StringBuilder productName, int size);

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        static public HwSmartUITrans GetInstance()
        {
            if (instance == null)
            {
                instance = new HwSmartUITrans();
            }
            return instance;
        }

        public bool IsSupport()
        {
            return IsSupportFeature();
        }

        public string GetProductNameString()
        {
            // The buffer capacity and the size passed to the native call are both 255, so the
            // native side is told how much room the buffer has.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(255);
            try
            {
                GetProductName(sb, 255);
                BelvaRel.Util.Logger.Warn("[SmartCamera]SmartCamera_ProductName, ProductName:" + sb.ToString(), nameof(GetProductNameString));
            }
            catch (Exception ex)
            {
                BelvaRel.Util.Logger.Warn("[SmartCamera]Set_Function_GetProductName exception: " + ex.ToString(), nameof(GetProductNameString));
            }
            // If the native call throws, the exception is logged and whatever the buffer holds is
            // returned, which is empty when nothing was written.
            return sb.ToString();
        }
    }
}
