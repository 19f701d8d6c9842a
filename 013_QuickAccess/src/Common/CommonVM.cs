/*
 * Holds the app-wide phone connection and authorization state and relays native IPC notifications
 * to UI code. A single CommonVM, created lazily by GetInstance, subscribes to IPCHelper's events
 * in its constructor, but nothing arrives until StartIPCMonitor registers the native callbacks.
 * Each status message is compared with the stored one to spot a drop from Connected, then stored
 * and re-raised. Each authorization result updates the per-type status, may close or show the
 * native tip, and is re-raised with ui_sync set to false.
 */
using QuickAccess.Common;
using QuickAccess.Model;
using System;
using System.Windows;
using static QuickAccess.Common.ConstDefine;

namespace QuickAccess.Common
{
    internal class CommonVM
    {
        public delegate void OnRecvPhoneDisconnectedEventHandler();
        public event OnRecvPhoneDisconnectedEventHandler OnRecvPhoneDisconnectedEvent;


        public delegate void OnRecvPhoneStatusEventHandler(PhoneStatusMessage phone_status);
        public event OnRecvPhoneStatusEventHandler OnRecvPhoneStatusEvent;

        public delegate void OnRecvPhoneAuthorizeResultEventHandler(PhoneAuthorizeResult result, bool ui_sync);
        public event OnRecvPhoneAuthorizeResultEventHandler OnRecvPhoneAuthorizeResultEvent;

        /// <summary>
        /// Starts as UnPaired until the first status message; the handler compares against it
        /// before overwriting.
        /// </summary>
        private PHONE_STATUS phoneStatus = PHONE_STATUS.UnPaired;

        private static CommonVM instance = null;

        private PHONE_AUTHORIZE_STATUS docAuthorize = PHONE_AUTHORIZE_STATUS.AUTHORIZE_STATUS_NONE;
        private PHONE_AUTHORIZE_STATUS clipboardAuthorize = PHONE_AUTHORIZE_STATUS.AUTHORIZE_STATUS_NONE;

        public PHONE_STATUS PhoneStatus
        {
            get
            {
                return phoneStatus;
            }
            set
            {
                phoneStatus = value;
            }
        }

        /// <summary>
        /// The first call runs the constructor, which may show the tip and hooks the IPC events.
        /// </summary>
        public static CommonVM GetInstance()
        {
            if (instance == null)
            {
                instance = new CommonVM();
            }
            return instance;
        }
        private CommonVM()
        {
            // When the native side says authorization is needed, the tip is requested at once with
            // START, subject to the checks in ShowDocAuthorizeTip.
            if (QuickAccess.Common.CommonTools.GetNeedAuthorize())
            {
                ShowDocAuthorizeTip(PHONE_AUTHORIZE_STATUS.AUTHORIZE_STATUS_START);
            }
            QuickAccess.Model.IPCHelper.GetInstance().OnRecvPhoneStatusEvent += CommonVM_OnRecvPhoneStatusEvent;
            QuickAccess.Model.IPCHelper.GetInstance().OnRecvPhoneAuthorizeResultEvent += CommonVM_OnRecvPhoneAuthorizeResultEvent;
        }

        /// <summary>
        /// Must be called for any event to fire, since IPCHelper only registers its native
        /// callbacks here.
        /// </summary>
        public void StartIPCMonitor()
        {
            IPCHelper.GetInstance().StartMonitor();
        }

        private void CommonVM_OnRecvPhoneStatusEvent(PhoneStatusMessage phone_status)
        {
            UIControl.Common.LogTools.LOGGER_DEBUG("Recv Phone Status is: " + phone_status.Status.ToString());
            // Only a transition away from Connected counts: Connected then Disconnected fires it,
            // UnPaired then Disconnected does not. This must run before PhoneStatus is overwritten
            // below.
            if (PhoneStatus == PHONE_STATUS.Connected && phone_status.Status != PHONE_STATUS.Connected)
            {
                if (OnRecvPhoneDisconnectedEvent != null)
                {
                    OnRecvPhoneDisconnectedEvent();

                    // The tip is closed here only when some handler is attached to the disconnect
                    // event.
                    QuickAccess.Common.CommonTools.CloseDocAuthorizeTips();
                }
            }
            PhoneStatus = phone_status.Status;
            OnRecvPhoneStatusEvent?.Invoke(phone_status);
        }

        private void CommonVM_OnRecvPhoneAuthorizeResultEvent(PhoneAuthorizeResult result)
        {
            UIControl.Common.LogTools.LOGGER_DEBUG("result.SyncType is:" + result.SyncType.ToString() + ", result.SyncStatus:" + result.SyncStatus.ToString());
            // Either success value closes an open tip, whatever the sync type.
            if (PHONE_AUTHORIZE_STATUS.AUTHORIZE_STATUS_SUCCESS == result.SyncStatus ||
                PHONE_AUTHORIZE_STATUS.AUTHORIZE_STATUS_SUCCESS_COMPLETE == result.SyncStatus)
            {
                QuickAccess.Common.CommonTools.CloseDocAuthorizeTips();
            }
            if (result.SyncType == PHONE_AUTHORIZE_TYPE.PHONE_AUTHORIZE_TYPE_DOC)
            {
                DocAuthorize = result.SyncStatus;

                // The tip only appears for START, so other statuses leave it as it is.
                ShowDocAuthorizeTip(result.SyncStatus);
            }
            if (result.SyncType == PHONE_AUTHORIZE_TYPE.PHONE_AUTHORIZE_TYPE_CLIPBOARD)
            {
                ClipboardAuthorize = result.SyncStatus;
            }
            OnRecvPhoneAuthorizeResultEvent?.Invoke(result, false);
        }

        public PHONE_AUTHORIZE_STATUS DocAuthorize
        {
            get
            {
                return docAuthorize;
            }
            set
            {
                docAuthorize = value;
            }
        }

        public PHONE_AUTHORIZE_STATUS ClipboardAuthorize
        {
            get
            {
                return clipboardAuthorize;
            }
            set
            {
                clipboardAuthorize = value;
            }
        }

        private void ShowDocAuthorizeTip(PHONE_AUTHORIZE_STATUS status)
        {
            // Nothing is shown while the native side reports the document and clipboard cards as
            // off.
            if (QuickAccess.Common.CommonTools.GetDocCardAndClipboardCardStatus() == false)
                return;

            if (!DevicePairedIsAuthorized() && status == PHONE_AUTHORIZE_STATUS.AUTHORIZE_STATUS_START)
            {
                string content = GetResourceValue("IDS_MESSAGE_TIPS_PHONE_SYNC_START_DES").ToString();
                string iconTitle = GetResourceValue("IDS_MESSAGE_TIPS_PHONE_SYNC_START_BTN").ToString();
                string titleTxt = GetResourceValue("IDS_MESSAGE_TIPS_GALVORIO_PC_MANAGER").ToString();

                QuickAccess.Common.CommonTools.ShowDocAuthorizeTip(content, iconTitle, titleTxt);
            }
        }

        /// <summary>
        /// Tries the application resources first, then the bundled en_US dictionary, and returns an
        /// empty string if neither has the key.
        /// </summary>
        private static object GetResourceValue(object resourceKey)
        {
            if (Application.Current.TryFindResource(resourceKey) == null)
            {
                ResourceDictionary stringResource = Application.LoadComponent(
                    new Uri("Xaml/en_US.xaml", UriKind.Relative)) as ResourceDictionary;
                if (stringResource == null || stringResource[resourceKey] == null)
                {
                    return "";
                }
                else
                {
                    return stringResource[resourceKey];
                }
            }

            return Application.Current.TryFindResource(resourceKey);
        }

        /// <summary>
        /// A missing key, missing value or non-numeric text all leave result at 0 and give false; a
        /// stored 1 becomes "1", parses to 1 and gives true.
        /// </summary>
        private bool DevicePairedIsAuthorized()
        {
            uint result = 0;
            //1、打开注册表
            var rootkey = Microsoft.Win32.Registry.CurrentUser;
            // Opened writable (second argument true) though only read; null when the key does not
            // exist.
            var newkey = rootkey.OpenSubKey("Software\\Galvorio\\PCManager\\HiShare\\PairPhone2", true);
            if (newkey != null)
            {
                uint.TryParse(Convert.ToString(newkey.GetValue("PairedIsAuthorized")), out result);
                newkey.Close();
                newkey = null;
            }
            rootkey.Close();
            rootkey = null;

            return result != 0;
        }
    }
}
