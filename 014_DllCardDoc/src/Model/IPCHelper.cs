/*
 * Turns native push notifications about document cards, phone status, authorization and sync
 * results into managed events. GetInstance returns one shared object, and StartMonitor has to run
 * before anything arrives: it wraps private handler methods in delegates, keeps them in fields and
 * passes them to the native Register functions. When native code calls a handler, the handler
 * copies the unmanaged data into model objects such as DocMessage, PhoneStatusMessage,
 * PhoneAuthorizeResult and DocSyncResult. It uses Marshal.PtrToStructure where the data sits
 * behind pointers, then raises the matching event, so subscribers only ever see these managed
 * copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using UIControl.Common;

namespace DllCardDoc.Model
{
    internal class IPCHelper
    {
        #region 读取管理中心的消息回调定义

        // 刷新全量文档卡片
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void RefreshDocCallback(ConstDefine.ListDocMessage_IPC message);

        // 对文档卡片增量更新
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UpdateDocCallback(ConstDefine.ListDocUpdate_IPC message);

        // 终端上线时资源管理器的同步信息处理
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UISyncDocCallback(ConstDefine.UISyncDoc_IPC message);

        // 接收到用户的回复手机在线、手机不在线等状态，或者终端同步开关变更时，资源管理器的状态通知
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void UISyncStatusDocCallback(ConstDefine.UISyncStatus_IPC message);

        /// <summary>
        /// Registered by StartMonitor through RegisterPhoneStatusDocCallback. PhoneStatusCallback
        /// below has the same signature but is paired with RegisterPhoneStatusCallback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void PhoneStatusDocCallback(ConstDefine.PhoneStatusMessage_IPC message);

        // 文档同步回调
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void DocSyncResultCallback(ConstDefine.DocSyncResult_IPC message);

        // 终端授权结果回调
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void PhoneAuthorizeResultDocCallback(ConstDefine.PhoneAuthorizeResult_IPC message);

        // 文档接收结果回调
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void DocSyncCompleteCallback();

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void PhoneStatusCallback(ConstDefine.PhoneStatusMessage_IPC message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void AutoRecordDocsCallback(ConstDefine.AutoReocrdResult_IPC message);

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        public delegate void ProgressMessageCallback(ConstDefine.ProgressMessage_IPC message);

        /// <summary>
        /// Each Register function takes a delegate that the marshaler turns into a native function
        /// pointer. That pointer stays valid only while the delegate is reachable from managed
        /// code, which is why StartMonitor stores each one in a field. StartMonitor does not check
        /// the bool results.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterProgressMessageCallback(ProgressMessageCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterRefreshDocCallback(RefreshDocCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUpdateDocCallback(UpdateDocCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterDocSyncResultCallback(DocSyncResultCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterDocSyncCompleteCallback(DocSyncCompleteCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterPhoneStatusCallback(PhoneStatusCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterPhoneStatusDocCallback(PhoneStatusDocCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUISyncDocCallback(UISyncDocCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterUISyncStatusDocCallback(UISyncStatusDocCallback ptr);

        /// <summary>
        /// Unlike the other Register imports, this one returns nothing, so success cannot be read
        /// back.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        public static extern void RegisterAutoRecordDocsCallback(AutoRecordDocsCallback ptr);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern bool RegisterPhoneAuthorizeResultDocCallback(PhoneAuthorizeResultDocCallback ptr);

        #endregion

        #region 事件通知接口定义

        /// <summary>
        /// Handler types for the managed events below. Each one receives fresh model objects built
        /// from the native data, never the native structs themselves.
        /// </summary>
        public delegate void OnRecvRefreshDocEventHandler(List<DocMessage> docItems);

        public delegate void OnRecvAddDocEventHandler(DocMessage message);

        /// <summary>
        /// Carries only the index from a remove update; no DocMessage is built for a removal.
        /// </summary>
        public delegate void OnRecvRemoveDocEventHandler(int index);

        public delegate void OnRecvUpdateDocProgressEventHandler(DocMessage message);

        /// <summary>
        /// Raised from the sync-status callback with the document authorization, the clipboard
        /// authorization and the last sync result, all taken from that one message.
        /// </summary>
        public delegate void OnRecvUIAuthorizeSyncEventHandler(
            PhoneAuthorizeResult doc_authorize,
            PhoneAuthorizeResult clipboard_authorize,
            DocSyncResult result);

        public delegate void OnRecvPhoneStatusEventHandler(PhoneStatusMessage phone_status);

        public delegate void OnRecvDocSyncResultEventHandler(DocSyncResult result);

        public delegate void OnRecvDocSyncCompleteEventHandler();

        public delegate void OnRecvPhoneAuthorizeResultEventHandler(PhoneAuthorizeResult result);

        /// <summary>
        /// Every event is raised with ?.Invoke, so converted data is dropped when nobody
        /// subscribes. OnRecvRefreshDocEvent serves both the full-refresh callback and the UI sync
        /// callback.
        /// </summary>
        public event OnRecvRefreshDocEventHandler OnRecvRefreshDocEvent;
        public event OnRecvAddDocEventHandler OnRecvAddDocEvent;
        public event OnRecvRemoveDocEventHandler OnRecvRemoveDocEvent;
        public event OnRecvUpdateDocProgressEventHandler OnRecvUpdateDocProgressEvent;
        public event OnRecvUIAuthorizeSyncEventHandler OnRecvUIAuthorizeSyncEvent;
        public event OnRecvPhoneStatusEventHandler OnRecvPhoneStatusEvent;
        public event OnRecvDocSyncResultEventHandler OnRecvDocSyncResultEvent;
        public event OnRecvDocSyncCompleteEventHandler OnRecvDocSyncCompleteEvent;
        public event OnRecvPhoneAuthorizeResultEventHandler OnRecvPhoneAuthorizeResultEvent;
        #endregion

        /// <summary>
        /// These fields hold the delegates registered in StartMonitor. They must stay referenced as
        /// long as native code may call them, otherwise the garbage collector could free a delegate
        /// while the native side still holds its pointer.
        /// </summary>
        private RefreshDocCallback refreshDocCallback;
        private UpdateDocCallback updateDocCallback;

        private UISyncDocCallback uiSyncDocCallback;

        private UISyncStatusDocCallback uiSyncStatusDocCallback;

        private static IPCHelper instance;

        private PhoneStatusDocCallback phoneStatusDocCallback;

        private DocSyncResultCallback docSyncResultCallback;

        private DocSyncCompleteCallback docSyncCompleteCallback;

        private PhoneAuthorizeResultDocCallback phoneAuthorizeResultDocCallback = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call;
        /// the constructor is private, so this is the only way to get one.
        /// </summary>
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
        /// Builds all eight delegates first and then registers them, so every field is set before
        /// native code receives any pointer. Calling it again replaces the fields with new
        /// delegates and registers those instead.
        /// </summary>
        public void StartMonitor()
        {
            LogTools.LOGGER_DEBUG("DllCardDoc StartMonitor Start.");

            refreshDocCallback = new RefreshDocCallback(OnRecvRefreshDoc);
            updateDocCallback = new UpdateDocCallback(OnRecvUpdateDoc);
            uiSyncDocCallback = new UISyncDocCallback(OnRecvUISyncDoc);
            uiSyncStatusDocCallback = new UISyncStatusDocCallback(OnRecvUISyncStatus);
            phoneStatusDocCallback = new PhoneStatusDocCallback(OnRecvPhoneStatus);
            docSyncResultCallback = new DocSyncResultCallback(OnRecvDocSyncResultCallback);
            docSyncCompleteCallback = new DocSyncCompleteCallback(OnRecvDocSyncCompleteCallback);
            phoneAuthorizeResultDocCallback = new PhoneAuthorizeResultDocCallback(OnRecvSyncAuthorizeResult);

            IPCHelper.RegisterRefreshDocCallback(refreshDocCallback);
            IPCHelper.RegisterUpdateDocCallback(updateDocCallback);
            IPCHelper.RegisterUISyncDocCallback(uiSyncDocCallback);
            IPCHelper.RegisterUISyncStatusDocCallback(uiSyncStatusDocCallback);
            IPCHelper.RegisterPhoneStatusDocCallback(phoneStatusDocCallback);
            IPCHelper.RegisterDocSyncResultCallback(docSyncResultCallback);
            IPCHelper.RegisterDocSyncCompleteCallback(docSyncCompleteCallback);
            IPCHelper.RegisterPhoneAuthorizeResultDocCallback(phoneAuthorizeResultDocCallback);

        }

        /// <summary>
        /// Copies the authorization result into a PhoneAuthorizeResult, which raises its own
        /// PropertyChanged twice while copying, then hands it to OnRecvPhoneAuthorizeResultEvent.
        /// </summary>
        private void OnRecvSyncAuthorizeResult(ConstDefine.PhoneAuthorizeResult_IPC message)
        {
            PhoneAuthorizeResult result = new PhoneAuthorizeResult();
            if (result != null)
            {
                result.CopyFromSyncAuthorizeResult_IPC(message);
                OnRecvPhoneAuthorizeResultEvent?.Invoke(result);
            }
        }

        /// <summary>
        /// Full refresh: builds a new list of every card in the message and raises
        /// OnRecvRefreshDocEvent once with it, so subscribers get the whole set rather than the
        /// changes. With an ItemsLength of zero the event still fires, with an empty list.
        /// </summary>
        private void OnRecvRefreshDoc(ConstDefine.ListDocMessage_IPC message)
        {
            LogTools.LOGGER_DEBUG("OnRecvRefreshDoc enter.");

            List<DocMessage> docItems = new List<DocMessage>();
            if (docItems == null)
            {
                return;
            }

            // Items is indexed as an array of pointers, each pointing to its own DocMessageIPC, so
            // each element is dereferenced on its own. OnRecvUpdateDoc instead reads one
            // contiguous block.
            for (int i = 0; i < message.ItemsLength; i++)
            {
                DocMessage docMessage = new DocMessage();
                if (docMessage != null)
                {
                    // 非指针形式获取结构体数据
                    ConstDefine.DocMessageIPC copy = (ConstDefine.DocMessageIPC)Marshal.PtrToStructure(message.Items[i], typeof(ConstDefine.DocMessageIPC));
                    docMessage.CopyFromDocMessageIPC(copy);

                    docItems.Add(docMessage);
                }
            }
            // The list is built completely before the event fires, so subscribers never see a
            // partly filled list.
            OnRecvRefreshDocEvent?.Invoke(docItems);
        }

        /// <summary>
        /// Incremental update: each element is a DocUpdateIPC whose DocUpdateType selects one
        /// event. Events are raised once per element in array order, so an add followed by a remove
        /// reaches subscribers in that order. Types other than add, remove and progress are
        /// skipped.
        /// </summary>
        private void OnRecvUpdateDoc(ConstDefine.ListDocUpdate_IPC message)
        {
            LogTools.LOGGER_DEBUG("OnRecvUpdateDoc enter.");
            for (int i = 0; i < message.ItemsLength; i++)
            {
                // Here Items is a single pointer to a packed array, so element i sits at Items
                // plus i times the struct size. For example, with a 40-byte struct, element 2 is
                // read at offset 80.
                ConstDefine.DocUpdateIPC copy = (ConstDefine.DocUpdateIPC)Marshal.PtrToStructure(IntPtr.Add(message.Items, i * Marshal.SizeOf(typeof(ConstDefine.DocUpdateIPC))), typeof(ConstDefine.DocUpdateIPC));

                if (copy.DocUpdateType == ConstDefine.DOC_UPDATE_TYPE.DOC_UPDATE_TYPE_ADD)
                {
                    DocMessage message1 = new DocMessage();
                    if (message1 != null)
                    {
                        message1.CopyFromDocUpdateIPC(copy);
                        OnRecvAddDocEvent?.Invoke(message1);
                    }
                }
                else if (copy.DocUpdateType == ConstDefine.DOC_UPDATE_TYPE.DOC_UPDATE_TYPE_REMOVE)
                {
                    // Only the index is forwarded; none of the removed card's other fields are
                    // read.
                    OnRecvRemoveDocEvent?.Invoke(copy.Index);
                }
                else if (copy.DocUpdateType == ConstDefine.DOC_UPDATE_TYPE.DOC_UPDATE_TYPE_UPDATE_PROGRESS)
                {
                    // A progress update produces a new DocMessage instead of changing an existing
                    // one, so matching it to a card already shown is up to the subscriber.
                    DocMessage message1 = new DocMessage();
                    if (message1 != null)
                    {
                        message1.CopyFromDocUpdateIPC(copy);
                        OnRecvUpdateDocProgressEvent?.Invoke(message1);
                    }
                }

            }

        }

        /// <summary>
        /// Mirrors OnRecvRefreshDoc but reads DocItems and DocItemsLength, and it raises the same
        /// OnRecvRefreshDocEvent, so subscribers cannot tell the two apart.
        /// </summary>
        private void OnRecvUISyncDoc(ConstDefine.UISyncDoc_IPC message)
        {
            LogTools.LOGGER_DEBUG("OnRecvUISyncDoc enter.");

            List<DocMessage> docItems = new List<DocMessage>();
            if (docItems == null)
            {
                return;
            }

            for (int i = 0; i < message.DocItemsLength; i++)
            {
                DocMessage docMessage = new DocMessage();
                if (docMessage != null)
                {
                    // 非指针形式获取结构体数据
                    ConstDefine.DocMessageIPC copy = (ConstDefine.DocMessageIPC)Marshal.PtrToStructure(message.DocItems[i], typeof(ConstDefine.DocMessageIPC));
                    docMessage.CopyFromDocMessageIPC(copy);
                    docItems.Add(docMessage);
                }
            }
            OnRecvRefreshDocEvent?.Invoke(docItems);
        }

        private void OnRecvPhoneStatus(ConstDefine.PhoneStatusMessage_IPC message)
        {
            PhoneStatusMessage phone_status = new PhoneStatusMessage();
            if (phone_status != null)
            {
                phone_status.CopyFromPhoneStatusMessage_IPC(message);
                OnRecvPhoneStatusEvent?.Invoke(phone_status);
            }
        }

        /// <summary>
        /// One status message fans out to two events in a fixed order. First comes
        /// OnRecvPhoneStatusEvent with only Status set, then OnRecvUIAuthorizeSyncEvent with both
        /// authorizations and the last sync result.
        /// </summary>
        private void OnRecvUISyncStatus(ConstDefine.UISyncStatus_IPC message)
        {
            PhoneStatusMessage phone_status = new PhoneStatusMessage();
            if (phone_status != null)
            {
                // A C# enum cast does not check its value, so a number with no named PHONE_STATUS
                // member passes through unchanged.
                phone_status.Status = (ConstDefine.PHONE_STATUS)message.PhoneStatus;

                OnRecvPhoneStatusEvent?.Invoke(phone_status);
            }

            // Built field by field rather than from a PhoneAuthorizeResult_IPC: the type is fixed
            // to DOC and the status comes from DocAuthorize, while the clipboard result below
            // takes ClipboardAuthorize.
            PhoneAuthorizeResult doc_auth = new PhoneAuthorizeResult();
            if (doc_auth != null)
            {
                doc_auth.SyncType = ConstDefine.PHONE_AUTHORIZE_TYPE.PHONE_AUTHORIZE_TYPE_DOC;
                doc_auth.SyncStatus = message.DocAuthorize;
            }

            PhoneAuthorizeResult clipoard_auth = new PhoneAuthorizeResult();
            if (clipoard_auth != null)
            {
                clipoard_auth.SyncType = ConstDefine.PHONE_AUTHORIZE_TYPE.PHONE_AUTHORIZE_TYPE_CLIPBOARD;
                clipoard_auth.SyncStatus = message.ClipboardAuthorize;

                DocSyncResult last_sync_result = new DocSyncResult();
                if (last_sync_result != null)
                {
                    // DocSync points to a separate DocSyncResult_IPC that is dereferenced here,
                    // and the authorize-sync event is raised only after this copy completes.
                    ConstDefine.DocSyncResult_IPC sync_result = (ConstDefine.DocSyncResult_IPC)Marshal.PtrToStructure(message.DocSync, typeof(ConstDefine.DocSyncResult_IPC));
                    last_sync_result.CopyFromDocSyncResult_IPC(sync_result);
                    OnRecvUIAuthorizeSyncEvent?.Invoke(doc_auth, clipoard_auth, last_sync_result);
                }
            }
        }

        private void OnRecvDocSyncResultCallback(ConstDefine.DocSyncResult_IPC message)
        {
            DocSyncResult result = new DocSyncResult();
            if (result != null)
            {
                result.CopyFromDocSyncResult_IPC(message);

                OnRecvDocSyncResultEvent?.Invoke(result);
            }
        }

        /// <summary>
        /// This callback carries no data, so it only forwards the signal to
        /// OnRecvDocSyncCompleteEvent.
        /// </summary>
        private void OnRecvDocSyncCompleteCallback()
        {
            OnRecvDocSyncCompleteEvent?.Invoke();
        }
    }
}
