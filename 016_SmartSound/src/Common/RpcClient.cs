/*
 * P/Invoke declarations for RpcClient.dll. They cover client setup and teardown, capture devices,
 * the microphone mode, peer noise reduction and audio device queries. A public wrapper exposes
 * only Init.
 */
using BelvaRel.Util;
using System.Runtime.InteropServices;

namespace SmartSound.Common
{
    class RpcClient
    {
        [DllImport("RpcClient.dll")]
        internal static extern bool Init(string guid);

        [DllImport("RpcClient.dll")]
        internal static extern void Deinit();

        [DllImport("RpcClient.dll")]
        internal static extern void InitCaptureStatus();

        [DllImport("RpcClient.dll")]
        internal static extern bool GetAudioDevicesList(ref string value);

        [DllImport("RpcClient.dll")]
        internal static extern bool SetCaptureDevice(string id, bool status);

        [DllImport("RpcClient.dll")]
        internal static extern bool SetMicrophoneMode(int mode);

        [DllImport("RpcClient.dll")]
        internal static extern bool SetPeerNrStatus(bool bEnable);

        [DllImport("RpcClient.dll")]
        internal static extern int InitSoundWither(string strAudioDeviceId, int existedELibrary);

        /// <summary>
        /// Marshals the ref string as a BSTR, unlike GetAudioDevicesList, which uses default string
        /// marshaling.
        /// </summary>
        [DllImport("RpcClient.dll")]
        internal static extern void GetAllAudioDevicesStatusLib([MarshalAs(UnmanagedType.BStr)] ref string values);
    }

    /// <summary>
    /// Public entry point, because the RpcClient class itself has default internal access.
    /// </summary>
    public class RpcClientHelper
    {
        public static bool Init(string guid)
        {
            return RpcClient.Init(guid);
        }
    }
}
