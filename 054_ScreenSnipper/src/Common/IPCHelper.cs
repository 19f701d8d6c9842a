using System.Runtime.InteropServices;

namespace ScreenSnipper.Common
{
    /// <summary>
    /// Messages to the process that shows the thumbnail and writes the capture file, sent through
    /// ScreenSnipperUITrans.dll.
    /// </summary>
    class IPCHelper
    {
        /// <summary>
        /// data is the UTF-8 path of the capture.
        /// </summary>
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void ShowSnipperImageThumbnail(byte[] data, int length);

        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void SendUICloseMsg();

        /// <summary>
        /// data is "path|len|mapName", the bitmap lying in the named shared memory.
        /// </summary>
        public static void SendBitmapData(byte[] data, int length)
        {
            CommonTools.SendBitmapData(data, length, false);
        }
    }
}
