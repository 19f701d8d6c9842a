/*
 * Bridges a native message DLL to managed code. StartMonitor wraps six private handlers in Winapi
 * delegates, stores them in fields and passes each one to its Register export. When native code
 * calls back, each handler does one of two things: it turns the marshalled struct into a managed
 * model (a PopupMessage, an array of them, or a MessageNewFunc), or it passes the value straight
 * through. It then raises the matching public event. The class is a lazily created singleton, so
 * subscribers such as MessageVM must attach before StartMonitor, because a callback with no
 * subscriber is dropped by the null-conditional invoke.
 */
using System;
using System.Runtime.InteropServices;
using MessageTips.Common;

namespace MessageTips.Models
{
    /// <summary>
    /// Registers the managed callbacks with the native message centre and raises one managed event per message.
    /// The delegates are kept in fields so they stay alive while native code holds their pointers.
    /// </summary>
    public class IPCHelper
    {
        /// <summary>
        /// Winapi means stdcall on x86 Windows and the platform default elsewhere. It must match
        /// the native callback declaration, or the stack is unbalanced on return.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void PopupMessageCallback(ConstDefine.PopupStyle1Message message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void TipsCloseUpdateCallback(ConstDefine.TipsCloseUpdate_IPC message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UISyncMessageCallback(ConstDefine.UISyncMessage_IPC message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void NewFuncCallback(ConstDefine.MessageNewFunc_IPC message);

        /// <summary>
        /// Takes a bare ulong. The same delegate type also serves as the managed event type on
        /// OnRecvUpdateMsgUiNumEvent.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UpdateMsgUiNumCallback(ulong message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UpdateButtonInfoCallback(ConstDefine.UpdateButtonInfo message);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterPopupMessageCallback(PopupMessageCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterTipsCloseUpdateCallback(TipsCloseUpdateCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUISyncMessageCallback(UISyncMessageCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterNewFuncCallback(NewFuncCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUpdateMsgUiNumCallback(UpdateMsgUiNumCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUpdateButtonInfoCallback(UpdateButtonInfoCallback ptr);

        /// <summary>
        /// The key is marshalled as a null-terminated UTF-16 string for the duration of the call.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        public static extern void SendNewFuncReply(ConstDefine.NEW_FUNC_REPLY_EVENT reply_event, [MarshalAs(UnmanagedType.LPWStr)] string key);

        /// <summary>
        /// Managed events carry converted models rather than the raw IPC structs. The exceptions
        /// are the close notice, reduced to its guid, and UpdateButtonInfo, which is passed through
        /// unchanged.
        /// </summary>
        public delegate void OnRecvPopupMessageEventHandler(PopupMessage message);
        public delegate void OnRecvTipsCloseEventHandler(string guid);
        public delegate void OnRecvUISyncEventHandler(PopupMessage[] messages);
        public delegate void OnRecvNewFuncEventHandler(MessageNewFunc message);
        public delegate void OnRecvUpdateButtonInfoEventHandler(ConstDefine.UpdateButtonInfo buttonInfo);

        public event OnRecvPopupMessageEventHandler OnRecvPopupMessageEvent;
        public event OnRecvTipsCloseEventHandler OnRecvTipsCloseEvent;
        public event OnRecvUISyncEventHandler OnRecvUISyncEvent;
        public event OnRecvNewFuncEventHandler OnRecvNewFuncEvent;
        public event UpdateMsgUiNumCallback OnRecvUpdateMsgUiNumEvent;
        public event OnRecvUpdateButtonInfoEventHandler OnRecvUpdateButtonInfoEvent;

        private PopupMessageCallback popupMessageCallback;
        private TipsCloseUpdateCallback tipsCloseUpdateCallback;
        private UISyncMessageCallback uiSyncMessageCallback;
        private NewFuncCallback newFuncCallback;
        private UpdateMsgUiNumCallback updateMsgUiNumCallback;
        private UpdateButtonInfoCallback updateButtonInfoCallback;

        /// <summary>
        /// Created on the first GetInstance call and kept for the rest of the process.
        /// </summary>
        private static IPCHelper instance;

        public static IPCHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new IPCHelper();
            }
            return instance;
        }

        /// <summary>
        /// The private constructor makes GetInstance the only way to obtain the instance.
        /// </summary>
        private IPCHelper()
        {
        }

        /// <summary>
        /// Each call creates fresh delegates, overwrites the fields and registers again.
        /// </summary>
        public void StartMonitor()
        {
            LogTools.LOGGER_DEBUG("MessageTips StartMonitor Start.");

            // All delegates are built and stored before any Register call, so no pointer handed to
            // native code refers to a temporary that could be collected.
            popupMessageCallback = new PopupMessageCallback(OnRecvPopupMessage);
            tipsCloseUpdateCallback = new TipsCloseUpdateCallback(OnRecvTipsCloseUpdate);
            uiSyncMessageCallback = new UISyncMessageCallback(OnRecvUISyncMessage);
            newFuncCallback = new NewFuncCallback(OnRecvNewFunc);
            updateMsgUiNumCallback = new UpdateMsgUiNumCallback(OnRecvUpdateMsgUiNum);
            updateButtonInfoCallback = new UpdateButtonInfoCallback(OnRecvUpdateButtonInfo);

            RegisterPopupMessageCallback(popupMessageCallback);
            RegisterTipsCloseUpdateCallback(tipsCloseUpdateCallback);
            RegisterUISyncMessageCallback(uiSyncMessageCallback);
            RegisterNewFuncCallback(newFuncCallback);
            RegisterUpdateMsgUiNumCallback(updateMsgUiNumCallback);
            RegisterUpdateButtonInfoCallback(updateButtonInfoCallback);
        }

        private void OnRecvPopupMessage(ConstDefine.PopupStyle1Message message)
        {
            // A new PopupMessage is built per callback, so each subscriber receives its own
            // managed copy.
            PopupMessage popup = new PopupMessage();
            popup.CopyFromPopupStyle1Message(message);
            OnRecvPopupMessageEvent?.Invoke(popup);
        }

        private void OnRecvTipsCloseUpdate(ConstDefine.TipsCloseUpdate_IPC message)
        {
            // Only the guid of the closed tip is passed on.
            OnRecvTipsCloseEvent?.Invoke(message.Guid);
        }

        /// <summary>
        /// The full list of pop-ups the native side holds; each pointer is read as a PopupStyle1Message.
        /// </summary>
        private void OnRecvUISyncMessage(ConstDefine.UISyncMessage_IPC message)
        {
            // The array is sized by PopupItemsLength, and the loop reads that many entries of
            // PopupItems. A length of 0 gives an empty array, which is still raised so the UI can
            // clear.
            PopupMessage[] popups = new PopupMessage[message.PopupItemsLength];
            for (int i = 0; i < message.PopupItemsLength; i++)
            {
                // PtrToStructure copies the native struct into a managed value, which
                // CopyFromPopupStyle1Message then copies field by field.
                var copy = (ConstDefine.PopupStyle1Message)Marshal.PtrToStructure(message.PopupItems[i], typeof(ConstDefine.PopupStyle1Message));
                popups[i] = new PopupMessage();
                popups[i].CopyFromPopupStyle1Message(copy);
            }
            OnRecvUISyncEvent?.Invoke(popups);
        }

        private void OnRecvNewFunc(ConstDefine.MessageNewFunc_IPC message)
        {
            MessageNewFunc new_func = new MessageNewFunc();
            // Copies the IPC struct into a bindable model before raising the event.
            new_func.CopyFromMessageNewFunc_IPC(message);
            OnRecvNewFuncEvent?.Invoke(new_func);
        }

        private void OnRecvUpdateMsgUiNum(ulong message)
        {
            // Forwarded as is, with no conversion.
            OnRecvUpdateMsgUiNumEvent?.Invoke(message);
        }

        private void OnRecvUpdateButtonInfo(ConstDefine.UpdateButtonInfo message)
        {
            // The struct is handed to subscribers unchanged.
            OnRecvUpdateButtonInfoEvent?.Invoke(message);
        }
    }
}
