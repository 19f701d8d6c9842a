/*
 * Declares the delegate types and native entry points that the managed UI uses to talk to
 * WeLookUITrans.dll and gdi32.dll. Callbacks such as window close, free touch, mirror startup and
 * received IP messages are handed to the matching Register function. Queries return paths,
 * registry settings and feature flags, and fire-and-forget calls push notifications back out. Path
 * queries fill a caller-owned 1024-byte buffer that CommonTools decodes as UTF-16 up to the first
 * NUL. The static fields give each callback type a place to keep a live reference, because a
 * delegate that is only reachable from native code can be garbage-collected while native code
 * still calls it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows;
using static System.Net.Mime.MediaTypeNames;

namespace WeLook.Common
{
    class BasicTools
    {
        /// <summary>
        /// Unlike the callback types below, this one carries no UnmanagedFunctionPointer attribute
        /// and is not passed to any import in this class.
        /// </summary>
        public delegate void WeLookStop();
        public static WeLookStop weLookStop;

        /// <summary>
        /// The Winapi calling convention makes the function pointer that is generated for this
        /// delegate match the stdcall-style callback that the native Register functions expect.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WeLookUIClose();
        public static WeLookUIClose weLookUIClose;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WeLookUIFreetouch();
        public static WeLookUIFreetouch weLookUIFreetouch;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void HwMirrorStartUp();
        public static HwMirrorStartUp hwMirrorStartUp;

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WeLookUIRecvIpMsg([MarshalAs(UnmanagedType.LPWStr)] string fileName);
        public static WeLookUIRecvIpMsg weLookUIRecvIpMsg;

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("WeLookUITrans.dll")]
        public static extern void RegisterWndCloseCallback(WeLookUIClose ptr);

        [DllImport("WeLookUITrans.dll")]
        public static extern void RegisterWndFreetouchCallback(WeLookUIFreetouch ptr);

        [DllImport("WeLookUITrans.dll")]
        public static extern void SendToMessageCenterUi([MarshalAs(UnmanagedType.LPWStr)] string fileName);

        /// <summary>
        /// The native side writes a NUL-terminated UTF-16 path into the 1024-byte buffer, so a path
        /// can hold at most 511 characters plus the terminator.
        /// </summary>
        [DllImport("WeLookUITrans.dll")]
        public static extern bool GetScreenshotSavePath([MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value, int length = 1024);

        [DllImport("WeLookUITrans.dll")]
        public static extern bool GetDefaultPath([MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value, int length = 1024);

        [DllImport("WeLookUITrans.dll")]
        public static extern void SendToPhone(int port);

        /// <summary>
        /// The I1 return marshaling reads a one-byte native bool. Without it, the default four-byte
        /// BOOL would be assumed and the upper bytes could turn false into true.
        /// </summary>
        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CheckHwMirrorExists();

        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CheckMessageCenterExists();

        [DllImport("WeLookUITrans.dll")]
        public static extern void GetRegistrySetting(ref bool micSound, ref bool systemSound);

        [DllImport("WeLookUITrans.dll")]
        public static extern void RegisterHwMirrorStartCallback(HwMirrorStartUp ptr);

        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsSupportSmartQuickRecord();

        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsUnHaveSmartQuickRecordEntrance();

        [DllImport("WeLookUITrans.dll")]
        public static extern void SetWeLookRegistrySetting(ConstDefine.RecordSetting recordSet);

        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsComsumerTypeToB();

        [DllImport("WeLookUITrans.dll")]
        public static extern void GetWeLookRegistrySetting(ref ConstDefine.RecordSetting recordSet);        

        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsAgreeClause();        

        [DllImport("WeLookUITrans.dll")]
        public static extern void RegisterRecvIpMsgCallback(WeLookUIRecvIpMsg ptr);

        [DllImport("WeLookUITrans.dll")] 
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool NotifyIPCReady();

        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SendWeLookStartToMsgCenter();

        /// <summary>
        /// The string array is marshaled as an array of UTF-16 string pointers, and len must equal
        /// the array length so the native side knows how many entries to read.
        /// </summary>
        [DllImport("WeLookUITrans.dll")]
        public static extern int SetFriendlyAppName([MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string [] oldAppName, [MarshalAs(UnmanagedType.I4)]int len, [MarshalAs(UnmanagedType.LPWStr)] string appName);

        [DllImport("WeLookUITrans.dll")]
        public static extern void NotifyTransferUI([MarshalAs(UnmanagedType.LPWStr)] string filename, int length);
        /// <summary>
        /// Returns the Name of the second drive in the order DriveInfo.GetDrives reports them, for
        /// example "D:\\" when the drives are C:\ and D:\. With fewer than two drives it falls back
        /// to "C:\\".
        /// </summary>
        public static string GetObtainDiskPartitons()
        {
            DriveInfo[] drivers = DriveInfo.GetDrives();
            string obtainDiskPartitons = "C:\\";
            if (drivers.Length >= 2)
            {
                obtainDiskPartitons = drivers[1].ToString();
            } 
 
            return obtainDiskPartitons;
        }
    }
}
