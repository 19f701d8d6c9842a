/*
 * Static wrapper over the native RpcClient.dll functions. Initialize obtains a client handle and
 * stores it in a shared static field, which every later call passes back, so Initialize must come
 * first and Close last. Each wrapper returns true only when the native call returns 0; any other
 * code is logged.
 */
using System;
using System.Runtime.InteropServices;
using BelvaRel.Util;

namespace SmartSound.Common
{
    internal class RpcClient
    {
        /// <summary>
        /// Starts as a zero handle and is filled by Initialize through its out parameter.
        /// </summary>
        private static IntPtr rpcClient = new IntPtr();

        public static bool IsInitialized { get; set; }

        //DLL Import 
        [DllImport("RpcClient.dll", CallingConvention = CallingConvention.StdCall)]
        static extern long RpcClientInitialize(out IntPtr rpcClient);

        [DllImport("RpcClient.dll", CallingConvention = CallingConvention.StdCall)]
        static extern long RpcClientClose(IntPtr rpcClient);

        [DllImport("RpcClient.dll", CallingConvention = CallingConvention.StdCall)]
        static extern long RpcSetSampleRate(IntPtr rpcClient, int rate);

        [DllImport("RpcClient.dll", CallingConvention = CallingConvention.StdCall)]
        static extern long SetMicrophoneMode(IntPtr rpcClient, int microphoneMode);

        [DllImport("RpcClient.dll", CallingConvention = CallingConvention.StdCall)]
        static extern long SetPeerNrStatus(IntPtr rpcClient, int peerNrStatus);

        /// <summary>
        /// Any non-zero native result counts as failure; the code itself is written to the log.
        /// </summary>
        private static bool IsRpcSuccess(long val)
        {
            if (val != 0)
            {
                Logger.Error("Rpc error: " + val);
                return false;
            }

            return true;
        }

        public static bool Initialize()
        {
            IsInitialized = false;
            long ret = RpcClientInitialize(out rpcClient);
            return IsRpcSuccess(ret);
        }

        public static bool Close()
        {
            long ret = RpcClientClose(rpcClient);
            return IsRpcSuccess(ret);
        }

        public static bool SetSampleRate(int val)
        {
            long ret = RpcSetSampleRate(rpcClient, val);
            return IsRpcSuccess(ret);
        }

        public static bool SetMicrophoneMode(int val)
        {
            long ret = SetMicrophoneMode(rpcClient, val);
            return IsRpcSuccess(ret);
        }

        /// <summary>
        /// The native side takes an int, so true is sent as 1 and false as 0.
        /// </summary>
        public static bool SetPeerNrStatus(bool val)
        {
            int value = val ? 1 : 0;
            long ret = SetPeerNrStatus(rpcClient, value);
            return IsRpcSuccess(ret);
        }
    }
}
