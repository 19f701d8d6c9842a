/*
 * Declares static P/Invoke entry points into a native bridge library and Win32 for sending UI
 * status, replies and tip closes, reading and writing per-user registry values, posting mode and
 * audio IPC messages, reporting data and formatting strings; the class keeps no state of its own.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MessageTips.Common
{
    class CommonTools
    {
        /// <summary>
        /// The bool is marshaled as a single byte rather than the default four-byte Win32 BOOL,
        /// like the other I1 declarations here.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", EntryPoint = "SendUIStatusChange")]
        public static extern void SendUIStatusChange([MarshalAs(UnmanagedType.I1)] bool status);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "SendMessageReply")]
        public static extern void SendMessageReply([MarshalAs(UnmanagedType.LPWStr)] string guid, ConstDefine. REPLY_EVENT reply_event, [MarshalAs(UnmanagedType.LPWStr)] string para);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "SendUICloseTips")]
        public static extern void SendUICloseTips([MarshalAs(UnmanagedType.LPWStr)] string guid);

        /// <summary>
        /// The native side writes raw bytes into the caller's buffer; length tells it how many it
        /// may use and defaults to 256.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", EntryPoint = "GetCurUserRegistValue")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetCurUserRegistValue([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string item, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value, int length = 256);

        /// <summary>
        /// The ref parameter lets the native side write the integer it read back into value.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", EntryPoint = "GetCurUserRegistInt")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetCurUserRegistInt([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string item, ref int value);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "SetCurUserRegistInt")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetCurUserRegistInt([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string item, int value);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "PostModeIPCMessage")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool PostModeIPCMessage(int value);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "PostAudioIPCMessage")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool PostAudioIPCMessage(int value);

        /// <summary>
        /// CharSet.Unicode binds the wide-character export; the returned icon handle belongs to the
        /// caller.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern System.IntPtr ExtractAssociatedIcon(System.IntPtr hInst, StringBuilder lpIconPath, out ushort lpiIcon);

        /// <summary>
        /// Unlike the other string calls, id and msg cross as ANSI strings.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", EntryPoint = "DataReport")]
        public static extern void DataReport([MarshalAs(UnmanagedType.LPStr)] string id, [MarshalAs(UnmanagedType.LPStr)] string msg = "");

        /// <summary>
        /// nums travels with its count in numsLength, since a bare array carries no length to
        /// native code.
        /// </summary>
        [DllImport("MessageCenterICU.dll", EntryPoint = "GetMultiVarStrForDotnet")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetMultiVarStrForDotnet([MarshalAs(UnmanagedType.LPWStr)] string localStr, int[] nums, int numsLength, [MarshalAs(UnmanagedType.LPWStr)] string language, [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value,int length = 1024);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "SendRefreshMessageRequire")]
        public static extern void SendRefreshMessageRequire(uint moduleId);

        /// <summary>
        /// Returns a Win32 error code, zero on success; with fAsynchronus false the call blocks
        /// until the key changes.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegNotifyChangeKeyValue(System.IntPtr hKey, bool bWatchSubtree, int dwNotifyFilter, int hEvent, bool fAsynchronus);

        /// <summary>
        /// A key opened into phkResult must later be released with RegCloseKey.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int RegOpenKey(uint hKey, string lpSubKey, ref System.IntPtr phkResult);
      
        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(System.IntPtr hKey);
    }
}
