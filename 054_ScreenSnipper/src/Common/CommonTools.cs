/*
 * Declares static entry points into two native libraries, passing file names as UTF-16 strings,
 * raw image bytes, and a callback delegate that native code invokes.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ScreenSnipper.Common
{
    public class CommonTools
    {
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void OpenImageThumbnailPath([MarshalAs(UnmanagedType.LPWStr)]string filename);

        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void OpenImageThumbnail([MarshalAs(UnmanagedType.LPWStr)]string filename);

        /// <summary>
        /// The I1 attribute reads the result as a one-byte bool, while other bool imports use the
        /// four-byte Win32 BOOL.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SendToMessageCenterUi([MarshalAs(UnmanagedType.LPWStr)]string filename);

        /// <summary>
        /// The array reaches native code as a bare pointer, so length supplies the byte count.
        /// </summary>
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void SendBitmapData(byte[] data, int length,bool isFreetouch);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void WndCloseCallback();

        /// <summary>
        /// Callers must keep the delegate instance referenced while native code may invoke it, or
        /// the garbage collector can reclaim it.
        /// </summary>
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern bool RegisterWndCloseCallback(WndCloseCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool SendHideThumbnailDone();

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool IsSupportPhone();

        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void NotifyTransferUI([MarshalAs(UnmanagedType.LPWStr)] string filename, int length);

    }
}
