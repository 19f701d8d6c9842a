/*
 * Wraps the message-center calls in PriteRaTrans.dll behind a lazily created singleton.
 * StartMonitor hands native code a callback that raises OnRecvMessageCenterQuit to managed
 * subscribers. NavigateUseMachineSkills and SendDataToSmartSound pass requests straight through.
 * IsStarted gates the teardown in UnRegisterAllMessageCallback: the native unregister runs only
 * while it is true, and the flag is cleared afterwards so a second call does nothing.
 */
using System.Runtime.InteropServices;

namespace PriteRa.Common
{
    class IPCHelper
    {

        public delegate void OnRecvMessageCenterQuitHandler();
        public event OnRecvMessageCenterQuitHandler OnRecvMessageCenterQuit;

        [UnmanagedFunctionPointer((System.Runtime.InteropServices.CallingConvention.Winapi))]
        public delegate void MESSAGE_CENTER_QUIT_CALLBACK();

        [DllImport("PriteRaTrans.dll")]
        private static extern void RegisterMessageCenterQuitCallback(MESSAGE_CENTER_QUIT_CALLBACK callback);

        [DllImport("PriteRaTrans.dll")]
        private static extern void OpenUseMachineSkills();

        [DllImport("PriteRaTrans.dll")]
        public static extern void SendDataToSmartSound(string message);

        [DllImport("PriteRaTrans.dll")]
        private static extern void UnRegisterAllMessage();

        /// <summary>
        /// Holds the delegate given to native code so the garbage collector cannot reclaim it while
        /// the native side may still call it.
        /// </summary>
        private MESSAGE_CENTER_QUIT_CALLBACK messageCenterQuitCallback;
        private static IPCHelper instance = null;

        public bool IsStarted {get; set;}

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
            IsStarted = false;
        }

        public void StartMonitor()
        {
            Logger.Warn("BridaFen IPCMessage Monitor Start.", "StartMonitor");
            messageCenterQuitCallback = new MESSAGE_CENTER_QUIT_CALLBACK(OnRecvMessageCenterQuitEvent);
            RegisterMessageCenterQuitCallback(messageCenterQuitCallback);
        }

        public void NavigateUseMachineSkills()
        {
            Logger.Warn("Navigate to UseMachineSkills.", "NavigateUseMachineSkills");
            OpenUseMachineSkills();
        }

        public void UnRegisterAllMessageCallback()
        {
            if (IsStarted)
            {
                Logger.Warn("Unregister IPC Message", "UnRegisterAllMessageCallback");
                UnRegisterAllMessage();
                IsStarted = false;
            }
        }

        private void OnRecvMessageCenterQuitEvent()
        {
            // Does nothing when no handler is subscribed.
            OnRecvMessageCenterQuit?.Invoke();
        }
    }
}
