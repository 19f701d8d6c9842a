/*
 * P/Invoke entry points into two native UI-transfer libraries. The thumbnail window uses them to
 * open a captured image or its folder, hand the file to the message center or the transfer UI,
 * report that hiding finished, and ask about phone support and whether the screenshot tone should
 * play.
 */
using System.Runtime.InteropServices;

namespace ThumbnailWnd.Common
{
    /// <summary>
    /// Strings go out as UTF-16 through LPWStr. The two methods marked I1 read a one-byte native
    /// bool; the other bool returns use the default four-byte BOOL marshaling.
    /// </summary>
    public class CommonTools
    {
        // 打开缩略图文件路径
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void OpenImageThumbnailPath([MarshalAs(UnmanagedType.LPWStr)]string filename);

        // 打开缩略图文件
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void OpenImageThumbnail([MarshalAs(UnmanagedType.LPWStr)]string filename);

        // 发送文件到消息中心
        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SendToMessageCenterUi([MarshalAs(UnmanagedType.LPWStr)]string filename);

        // 发送图片数据
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void SendBitmapData(byte[] data, int length, bool isFreetouch);

        // 发送隐藏完成消息
        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool SendHideThumbnailDone();

        // 是否支持手机
        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool IsSupportPhone();

        // 通知传输站
        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern void NotifyTransferUI([MarshalAs(UnmanagedType.LPWStr)]string filename, int length);

        // 是否需要播放截屏声音
        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsNeedFreeTouchScreenShotTone();

    }
}
