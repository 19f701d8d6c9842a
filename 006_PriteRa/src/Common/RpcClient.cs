/*
 * Forwards audio settings to the native RpcClient.dll through P/Invoke, one public static method
 * per export. Every call shares one static native handle that Initialize fills and Close passes
 * back; other calls pass whatever handle is stored, which is IntPtr.Zero before Initialize has
 * run. Each wrapper turns the Int64 native status into true only when it equals
 * Errors.ERROR_SUCCESS, logging the code otherwise.
 */
using System;
using System.Runtime.InteropServices;

namespace PriteRa.Common
{
    class RpcClient
    {
        /// <summary>
        /// ExactSpelling makes the loader look up each export by exactly this name, without A or W
        /// suffixes.
        /// </summary>
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 RpcClientInitialize(out IntPtr rpcClient);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 RpcClientClose(IntPtr rpcClient);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 RpcSetSampleRate(IntPtr rpcClient, Int32 rate);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetSpeakerMode(IntPtr rpcClient, Int32 speakerMode);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetMicrophoneMode(IntPtr rpcClient, Int32 microphoneMode);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetHeadphoneMode(IntPtr rpcClient, Int32 headphoneMode);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetPeerNrStatus(IntPtr rpcClient, Int32 peerNrStatus);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetAudioRemoteShareStatus(IntPtr rpcClient, Int32 status);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetMicrophoneAutoVolumnStatus(IntPtr rpcClient, Int32 status);

        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetSpeakerAuditionMode(IntPtr rpcClient, Int32 speakerAuditionMode);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetMicrophoneAuditionMode(IntPtr rpcClient, Int32 microphoneAuditionMode);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetHeadphoneAuditionMode(IntPtr rpcClient, Int32 headphoneAuditionMode);
        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 NotifyAuditionOver(IntPtr rpcClient);

        [DllImport("RpcClient.dll", ExactSpelling = true)]
        static extern Int64 SetPrivacyStatus(IntPtr rpcClient, Int32 status);

        /// <summary>
        /// Maps a native status to a bool; any result other than Errors.ERROR_SUCCESS is logged
        /// with its decimal code and yields false.
        /// </summary>
        static bool IsRpcSuccess(Int64 val)
        {
            if (val != (long)Errors.ERROR_SUCCESS)
            {
                Logger.Error("Rpc error: " + val.ToString(), "IsRpcSuccess");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Settable flag that starts true; Initialize and Close in this class do not change it.
        /// </summary>
        public static bool IsInitialized { get; set; } = true;
        /// <summary>
        /// Single native handle shared by every call; written through the out parameter of
        /// RpcClientInitialize.
        /// </summary>
        static IntPtr rpcClient = IntPtr.Zero;
        /// <summary>
        /// Fills the shared handle that every other method passes to the native side; returns
        /// false, after logging, when the native call reports an error.
        /// </summary>
        public static bool Initialize()
        {
            long result = RpcClientInitialize(out rpcClient);
            return IsRpcSuccess(result);
        }

        /// <summary>
        /// Hands the shared handle back to the native side for closing and reports its status.
        /// </summary>
        public static bool Close()
        {
            long result = RpcClientClose(rpcClient);
            return IsRpcSuccess(result);
        }
        /// <summary>
        /// The rate is forwarded unchanged; no range check is done here.
        /// </summary>
        public static bool SetSampleRate(Int32 val)
        {
            long result = RpcSetSampleRate(rpcClient, val);
            return IsRpcSuccess(result);
        }
        /// <summary>
        /// These wrappers reuse the extern names; the extra IntPtr argument in the inner call
        /// selects the extern overload rather than calling the wrapper itself.
        /// </summary>
        public static bool SetSpeakerMode(Int32 val)
        {
            long result = SetSpeakerMode(rpcClient, val);
            return IsRpcSuccess(result);
        }
        public static bool SetMicrophoneMode(Int32 val)
        {
            long result = SetMicrophoneMode(rpcClient, val);
            return IsRpcSuccess(result);
        }
        public static bool SetHeadphoneMode(Int32 val)
        {
            long result = SetHeadphoneMode(rpcClient, val);
            return IsRpcSuccess(result);
        }
        /// <summary>
        /// Converts the flag to the native integer form: true sends 1, false sends 0.
        /// </summary>
        public static bool SetPeerNrStatus(Boolean val)
        {
            int status = val ? 1 : 0;
            long result = SetPeerNrStatus(rpcClient, status);
            return IsRpcSuccess(result);
        }
        public static bool SetAudioRemoteShareStatus(Int32 val)
        {
            long result = SetAudioRemoteShareStatus(rpcClient, val);
            return IsRpcSuccess(result);
        }
        public static bool SetMicrophoneAutoVolumnStatus(Int32 val)
        {
            long result = SetMicrophoneAutoVolumnStatus(rpcClient, val);
            return IsRpcSuccess(result);
        }

        /// <summary>
        /// The audition setters mirror the mode setters through separate native exports;
        /// NotifyAuditionOver takes only the handle.
        /// </summary>
        public static bool SetSpeakerAuditionMode(Int32 val)
        {
            long result = SetSpeakerAuditionMode(rpcClient, val);
            return IsRpcSuccess(result);
        }
        public static bool SetMicrophoneAuditionMode(Int32 val)
        {
            long result = SetMicrophoneAuditionMode(rpcClient, val);
            return IsRpcSuccess(result);
        }
        public static bool SetHeadphoneAuditionMode(Int32 val)
        {
            long result = SetHeadphoneAuditionMode(rpcClient, val);
            return IsRpcSuccess(result);
        }
        public static bool NotifyAuditionOver()
        {
            long result = NotifyAuditionOver(rpcClient);
            return IsRpcSuccess(result);
        }

        /// <summary>
        /// Privacy status is passed through as the raw integer, unlike SetPeerNrStatus, which takes
        /// a bool.
        /// </summary>
        public static bool SetPrivacyStatus(Int32 val)
        {
            long result = SetPrivacyStatus(rpcClient, val);
            return IsRpcSuccess(result);
        }
    }
}
