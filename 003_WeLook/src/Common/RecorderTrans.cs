using System;
using System.Runtime.InteropServices;

namespace WeLook.Common
{
    /// <summary>
    /// Entry points of the native screen and camera recorder in WeLookUITrans.dll. Calls that
    /// return int give 0 on success.
    /// </summary>
    class RecorderTrans
    {
        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderGetCameras(out IntPtr devices);

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderGetMics(out IntPtr devices);

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderGetSpeakers(out IntPtr devices);

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderGetCameraOptions([MarshalAs(UnmanagedType.LPWStr)] string cameraName, out IntPtr options, ref int num);

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderInit2(ref ConstDefine.RecorderSetting setting);

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderStart();

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderStop();

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderPause();

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderResume();

        [DllImport("WeLookUITrans.dll")]
        public static extern void RecorderRelease();

        [DllImport("WeLookUITrans.dll")]
        public static extern int RecorderAcquireVideoFrame(out IntPtr buffer, ref int length);

        [DllImport("WeLookUITrans.dll")]
        public static extern int CameraInit(ref ConstDefine.RecorderSetting setting);

        [DllImport("WeLookUITrans.dll")]
        public static extern int CameraStart();

        [DllImport("WeLookUITrans.dll")]
        public static extern int CameraStop();

        [DllImport("WeLookUITrans.dll")]
        public static extern int CameraAcquireFrame(out IntPtr buffer, ref int length);

        /// <summary>
        /// Frames the camera has delivered so far; negative when it cannot be read.
        /// </summary>
        [DllImport("WeLookUITrans.dll")]
        public static extern long CameraAcquireFrameCount();

        [DllImport("WeLookUITrans.dll")]
        public static extern int CameraAcquirePixels(out IntPtr buffer, int width, int height);

        /// <summary>
        /// bgra is width * height * 4 bytes at the camera option size, or null for no image.
        /// </summary>
        [DllImport("WeLookUITrans.dll")]
        public static extern int CameraSetBackground(byte[] bgra, int isTransparent);

        [DllImport("WeLookUITrans.dll")]
        public static extern int InspectCameraCapturer();

        [DllImport("WeLookUITrans.dll")]
        public static extern int InspectMicrophoneCapturer();

        [DllImport("WeLookUITrans.dll")]
        public static extern int InspectSpeakerCapturer();

        /// <summary>
        /// Streams the screen to the phone at iPv4Addr; port comes back as the port the phone is
        /// to connect to. The stop callback is kept by native code until the recording ends.
        /// </summary>
        [DllImport("WeLookUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool StartPhoneScreenRecording([MarshalAs(UnmanagedType.LPWStr)] string iPv4Addr, ref int port, [MarshalAs(UnmanagedType.I1)] bool speaker, BasicTools.WeLookStop weLookStop);

        [DllImport("WeLookUITrans.dll")]
        public static extern void StopPhoneScreenRecording();

        [DllImport("WeLookUITrans.dll")]
        public static extern void ReportDataOnRecoderMode(ConstDefine.WeLookStartModeMsg reportInfo);

        [DllImport("WeLookUITrans.dll")]
        public static extern void ReportDataOnFilePathChecking(ConstDefine.ACCESSFILES accessFile);
    }
}
