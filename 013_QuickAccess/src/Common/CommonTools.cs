/*
 * Declares entry points into a native DLL for sending usage reports, reading a current-user
 * registry value into a byte buffer, showing and closing the document-authorization tip, and
 * querying feature flags that CommonVM and UICommonTools use to decide what to show or launch.
 */
using System;

namespace QuickAccess.Common
{
    public class CommonTools
    {
        // 数据上报
        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        public static extern void DataReport([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
         String id, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] String msg = "");

        /// <summary>
        /// Returns true when the value was found and written into the caller's buffer, with the
        /// bool marshalled as one byte (I1); UICommonTools.GetSnipperType decodes that buffer as
        /// UTF-16 text.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
        public static extern bool GetCurUserRegistValue([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        String path, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] String item, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeConst = 1024)] byte[] value, Int32 length = 256);

        /// <summary>
        /// CharSet.Auto marshals the three strings as UTF-16 on Windows; CommonVM passes the tip
        /// body, button caption and title taken from resources.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool ShowDocAuthorizeTip(string content, string iconTitle, string titleTxt);

        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        public static extern void CloseDocAuthorizeTips();

        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        public static extern bool GetDocCardAndClipboardCardStatus();
        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        public static extern bool GetNeedAuthorize();

        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        public static extern bool IsSupportMicrosoftSnipper();
    }
}
