using System;
using System.Runtime.InteropServices;

namespace DalleDex.Common
{
    /// <summary>
    /// Data exchanged with TransferStationUITrans.dll about devices and transfers.
    /// </summary>
    public class TransmissionTools
    {
        public const int MAX_DEVICE_NUM = 16;

        [StructLayout(LayoutKind.Sequential)]
        public struct DevicesInfoList
        {
            public int deviceCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DEVICE_NUM)]
            public IntPtr[] devices;
        }

        /// <summary>
        /// Each field is copied into the DeviceModel property of the same name with a capital first letter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SingleDeviceInfo
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string deviceId;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string deviceName;
            public int deviceType;
        }

        public struct SendToRemoteFilesInfo
        {
            public int isSendFinish;
            public long allSendFileSize;
            public int successFileNum;
            public int failFileNum;
            public int errorType;
            public int errorCode;
        }

        public struct RecieveFromRemoteFilesInfo
        {
            public int isSendFinish;
            public int allFileNum;
            public int successFileNum;
            public int failFileNum;
            public int errorType;
        }
    }
}
