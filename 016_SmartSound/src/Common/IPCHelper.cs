using BelvaRel.Util;
using System.Runtime.InteropServices;

namespace SmartSound.Common
{
    /// <summary>
    /// Process-wide wrapper around the native message callback. The instance is created lazily on
    /// the first GetInstance call.
    /// </summary>
    class IPCHelper
    {
        private static IPCHelper instance = null;
        /// <summary>
        /// The field keeps the delegate reachable, so the GC cannot collect it while native code
        /// holds the function pointer.
        /// </summary>
        private RECV_BRIDAFEN_DATA_CALLBACK recvBridaFenDataCallback;
        public delegate void OnRecvSmartSoundDataHandler(string message);
        /// <summary>
        /// Smart audio data event, Notify the main thread to receive the smart audio data sent by the child thread
        /// </summary>
        public event OnRecvSmartSoundDataHandler OnRecvBridaFenData;

        public bool IsStarted { get; set; }

        /// <summary>
        /// Delegate class definition for acquiring song messages
        /// </summary>
        /// <param name="messgae"></param>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void RECV_BRIDAFEN_DATA_CALLBACK(string messgae);

        /// <summary>
        /// Get smart audio callback, callback triggered when the sub thread sends data, and notify the main thread to receive the task.
        /// </summary>
        /// <param name="callback"></param>
        [DllImport("PriteRaTrans.dll")]
        private static extern void RegisterRecvBridaFenDataCallback(RECV_BRIDAFEN_DATA_CALLBACK callback);


        [DllImport("PriteRaTrans.dll")]
        private static extern void SmartSoundUnRegisterAllMessage();


        public static IPCHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new IPCHelper();
            }
            return instance;

        }

        private IPCHelper()
        {
            this.IsStarted = false;
        }

        /// <summary>
        /// Replaces any earlier delegate in the field and registers again with the native side.
        /// </summary>
        public void StartRegisterBridaFenCallback()
        {
            Logger.Warn("RegisterRecvBridaFenDataCallback");
            // Register the callback function in the UI process.
            recvBridaFenDataCallback = new RECV_BRIDAFEN_DATA_CALLBACK(OnRecvBridaFenDataEvent);
            RegisterRecvBridaFenDataCallback(recvBridaFenDataCallback);
        }

        /// <summary>
        /// Handlers run on whatever thread the native side calls from, not necessarily the UI
        /// thread.
        /// </summary>
        private void OnRecvBridaFenDataEvent(string message)
        {
            OnRecvBridaFenData?.Invoke(message);
        }

        /// <summary>
        /// Uninstall Callback
        /// </summary>
        public void UnRegisterAllMessageCallback()
        {
            // Does nothing unless IsStarted is true. Clearing it afterward makes repeat calls
            // no-ops.
            if (this.IsStarted)
            {
                Logger.Warn("Unregister IPC Message");
                SmartSoundUnRegisterAllMessage();
                this.IsStarted = false;
            }
        }
    }
}
