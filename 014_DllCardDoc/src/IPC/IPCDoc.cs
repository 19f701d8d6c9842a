/*
 * Declares entry points into two native libraries: reading and writing an integer by path and
 * item, formatting a localized string that contains numbers, and sending close, reply, report and
 * card-status notices. Strings are passed as UTF-16 everywhere except DataReport, and bool results
 * are read back as a single byte.
 */
using DllCardDoc.Model;
using System.Runtime.InteropServices;

namespace DllCardDoc.IPC
{
    internal class IPCDoc
    {
        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetCurUserRegistInt([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)]string item, ref int value);

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetCurUserRegistInt([MarshalAs(UnmanagedType.LPWStr)] string path, 
                                                    [MarshalAs(UnmanagedType.LPWStr)]string item, int value);

        /// <summary>
        /// Fills the caller's byte buffer with the formatted text, and nums and numsLength must
        /// agree. length defaults to 1024, which matches SizeConst and the 1024-byte array
        /// TipsMessage passes. TipsMessage reads that array back as UTF-16 text cut at the first
        /// null character.
        /// </summary>
        [DllImport("MessageCenterICU.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetMultiVarStrForDotnet([MarshalAs(UnmanagedType.LPWStr)] string localStr, 
                                                        int[] nums,
                                                        int numsLength,
                                                        [MarshalAs(UnmanagedType.LPWStr)] string language,
                                                        [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)]byte[] value,
                                                        int length = 1024);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern void SendUICloseTips([MarshalAs(UnmanagedType.LPWStr)] string guid);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern void SendDocReply(ConstDefine.DOC_REPLY_EVENT reply_event, [MarshalAs(UnmanagedType.LPWStr)] string para);

        /// <summary>
        /// Both strings are marshaled as ANSI (LPStr), unlike the UTF-16 strings of the other
        /// imports, and msg defaults to an empty string.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        public static extern void DataReport([MarshalAs(UnmanagedType.LPStr)] string id, [MarshalAs(UnmanagedType.LPStr)] string msg = "");

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetDocCardStatus(bool add);
    }
}
