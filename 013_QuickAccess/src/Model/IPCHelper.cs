/*
 * Bridges native callbacks to managed events. A lazily created single instance builds two
 * delegates in StartMonitor and registers them with the native DLL. When native code calls back
 * with a packed status or authorization struct, the matching handler copies it into a model object
 * and raises the managed event that CommonVM subscribes to.
 */
using QuickAccess.Common;
using static QuickAccess.Common.ConstDefine;

namespace QuickAccess.Model
{
    internal class IPCHelper
    {
        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterPhoneStatusCallback(PhoneStatusCallback ptr);

        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterPhoneAuthorizeResultCallback(PhoneAuthorizeResultCallback ptr);

        /// <summary>
        /// Winapi selects the platform's default calling convention, which must match how the
        /// native side invokes the pointer.
        /// </summary>
        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
        public delegate void PhoneStatusCallback(PhoneStatusMessage_IPC message);

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
        public delegate void PhoneAuthorizeResultCallback(PhoneAuthorizeResult_IPC message);

        /// <summary>
        /// Kept in fields so the delegates stay reachable while native code holds their function
        /// pointers; a collected delegate would leave native code calling freed memory.
        /// </summary>
        private PhoneStatusCallback phone_status_callback;
        private PhoneAuthorizeResultCallback phone_authorize_result_callback;
        private static IPCHelper instance = null;


        public delegate void OnRecvPhoneStatusEventHandler(PhoneStatusMessage phone_status);
        public event OnRecvPhoneStatusEventHandler OnRecvPhoneStatusEvent;

        public delegate void OnRecvPhoneAuthorizeResultEventHandler(PhoneAuthorizeResult result);
        public event OnRecvPhoneAuthorizeResultEventHandler OnRecvPhoneAuthorizeResultEvent;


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
        }

        /// <summary>
        /// Handlers should be attached before this runs, since a callback with no subscriber only
        /// builds the model object.
        /// </summary>
        public void StartMonitor()
        {
            phone_status_callback = new PhoneStatusCallback(OnRecvPhoneStatus);
            phone_authorize_result_callback = new PhoneAuthorizeResultCallback(OnRecvSyncAuthorizeResult);

            RegisterPhoneStatusCallback(phone_status_callback);
            RegisterPhoneAuthorizeResultCallback(phone_authorize_result_callback);
        }

        /// <summary>
        /// Runs on whichever thread the native code calls from, and subscribers are invoked on that
        /// same thread.
        /// </summary>
        private void OnRecvPhoneStatus(PhoneStatusMessage_IPC message)
        {
            PhoneStatusMessage phone_status = new PhoneStatusMessage();
            if (phone_status != null)
            {
                phone_status.CopyFromPhoneStatusMessage_IPC(message);
                OnRecvPhoneStatusEvent?.Invoke(phone_status);
            }
        }

        private void OnRecvSyncAuthorizeResult(PhoneAuthorizeResult_IPC message)
        {
            PhoneAuthorizeResult result = new PhoneAuthorizeResult();
            if (result != null)
            {
                result.CopyFromSyncAuthorizeResult_IPC(message);
                OnRecvPhoneAuthorizeResultEvent?.Invoke(result);
            }
        }
    }
}
