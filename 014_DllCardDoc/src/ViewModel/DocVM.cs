/*
 * Keeps a thread-locked dictionary of documents keyed by Index and turns IPC notifications into
 * its own add, refresh, move, remove and clear events. It passes phone status and sync results on
 * unchanged. Incoming IPC events and outgoing user replies both pass through the single instance.
 * The dictionary is only touched under the lock. Events are always raised after the lock is
 * released, so handlers can call back without deadlocking.
 */
using DllCardDoc.IPC;
using DllCardDoc.Model;
using System.Collections.Generic;
using UIControl.Common;

namespace DllCardDoc.ViewModel
{
    /// <summary>
    /// Singleton view model holding the recent documents keyed by their Index. IPCHelper events
    /// drive it, and the card subscribes to its events; user actions go back through SetUIReply.
    /// </summary>
    internal class DocVM
    {
        /// <summary>
        /// Created lazily on the first GetInstance call, which is also when the IPC subscriptions
        /// are made. Nothing reaches the view model before then.
        /// </summary>
        private static DocVM instance = null;
        /// <summary>
        /// Keyed by DocMessage.Index. Adding an Index that is already present replaces the old
        /// entry instead of throwing.
        /// </summary>
        private Dictionary<int, DocMessage> messages = new Dictionary<int, DocMessage>();
        /// <summary>
        /// Guards only the dictionary. Handlers of the public events run outside it.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// The subscriptions are never removed, so the single instance keeps receiving IPC events
        /// for as long as IPCHelper raises them.
        /// </summary>
        private DocVM()
        {
            IPCHelper.GetInstance().OnRecvRefreshDocEvent += DocVM_OnRecvRefreshDocEvent;
            IPCHelper.GetInstance().OnRecvAddDocEvent += DocVM_OnRecvAddDocEvent;
            IPCHelper.GetInstance().OnRecvRemoveDocEvent += DocVM_OnRecvRemoveDocEvent;
            IPCHelper.GetInstance().OnRecvUpdateDocProgressEvent += DocVM_OnRecvUpdateDocProgressEvent;
            IPCHelper.GetInstance().OnRecvPhoneStatusEvent += DocVM_OnRecvPhoneStatusEvent;
            IPCHelper.GetInstance().OnRecvDocSyncResultEvent += DocVM_OnRecvDocSyncResultEvent;
            IPCHelper.GetInstance().OnRecvDocSyncCompleteEvent += DocVM_OnRecvDocSyncCompleteEvent;
        }

        public static DocVM GetInstance()
        {
            if (instance == null)
            {
                instance = new DocVM();
            }
            return instance;
        }

        public delegate void AddDocEventHandler(DocMessage doc);
        public event AddDocEventHandler AddDocEvent;
        public delegate void RefreshDocEventHandler(List<DocMessage> docs);
        public event RefreshDocEventHandler RefreshDocEvent;
        public delegate void MoveDocEventHandler(DocMessage doc);
        public event MoveDocEventHandler MoveDocEvent;
        public delegate void RemoveDocEventHandler(int index);
        public event RemoveDocEventHandler RemoveDocEvent;
        public delegate void ClearDocEventHandler();
        public event ClearDocEventHandler ClearDocEvent;
        public delegate void DocSyncResultEventHandler(DocSyncResult result);
        public event DocSyncResultEventHandler OnRecvDocSyncResultEvent;
        public delegate void DocSyncCompleteEventHandler();
        public event DocSyncCompleteEventHandler OnRecvDocSyncCompleteEvent;
        public delegate void PhoneStatusEventHandler(PhoneStatusMessage phone_status);
        public event PhoneStatusEventHandler OnRecvPhoneStatusEvent;

        /// <summary>
        /// Handles a user action from the card. Remove and ignore drop the document by its Index
        /// (para); remove also closes its tip. Clear empties the list. SendDocReply is sent last
        /// for every reply_event.
        /// </summary>
        public void SetUIReply(ConstDefine.DOC_REPLY_EVENT reply_event, string para = "")
        {
            LogTools.LOGGER_DEBUG("SetUIReply reply_event:" + reply_event.ToString() + " para:" + para);
            int index;
            switch (reply_event)
            {
                case ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_REMOVE:
                case ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_IGNORE:
                {
                    // A para that is not a number skips the removal, but the reply below is still
                    // sent with the raw para.
                    if (int.TryParse(para, out index))
                    {
                        // The Guid is read before Remove runs, because once the entry is gone its
                        // tip can no longer be looked up.
                        if (reply_event == ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_REMOVE && this.messages.ContainsKey(index))
                        {
                            IPCDoc.SendUICloseTips(this.messages[index].Guid);
                        }
                        this.Remove(index);
                    }
                    break;
                }
                case ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_CLEAR:
                {
                    this.Clear();
                    break;
                }
            }
            IPCDoc.SendDocReply(reply_event, para);
        }

        private void Clear()
        {
            lock (locker)
            {
                this.messages.Clear();
            }
            ClearDocEvent?.Invoke();
        }

        /// <summary>
        /// RemoveDocEvent fires even when the Index was not stored, so the card can drop a row the
        /// dictionary never held. The return value says whether anything was removed.
        /// </summary>
        private bool Remove(int index)
        {
            bool result = false;
            lock (locker)
            {
                result = this.messages.Remove(index);
            }
            if (!result)
            {
                LogTools.LOGGER_DEBUG("doc index:" + index + " is not exist");
            }
            RemoveDocEvent?.Invoke(index);
            return result;
        }

        private void Add(DocMessage doc)
        {
            lock (locker)
            {
                this.messages[doc.Index] = doc;
            }
            AddDocEvent?.Invoke(doc);
        }

        /// <summary>
        /// A refresh replaces the whole list and hands it on in one event.
        /// </summary>
        private void DocVM_OnRecvRefreshDocEvent(List<DocMessage> docItems)
        {
            // Clearing and refilling happen under one lock, so no reader sees a half-built list.
            // If docItems repeats an Index, the last one wins in the dictionary.
            lock (locker)
            {
                this.messages.Clear();
                foreach (DocMessage doc in docItems)
                {
                    this.messages[doc.Index] = doc;
                }
            }
            // Passes the incoming list rather than the dictionary's values, so any duplicates in
            // it still reach the card.
            RefreshDocEvent?.Invoke(docItems);
        }

        private void DocVM_OnRecvAddDocEvent(DocMessage message)
        {
            this.Add(message);
        }

        private void DocVM_OnRecvRemoveDocEvent(int index)
        {
            this.Remove(index);
        }

        /// <summary>
        /// A progress update changes the document already shown, which the card then moves to its
        /// place again; an unknown Index is added as a new document.
        /// </summary>
        private void DocVM_OnRecvUpdateDocProgressEvent(DocMessage message)
        {
            // The lookup happens under the lock. The found document is then changed outside it,
            // and that same instance is the one held in the dictionary.
            DocMessage doc = null;
            lock (locker)
            {
                this.messages.TryGetValue(message.Index, out doc);
            }
            if (doc == null)
            {
                this.Add(message);
                return;
            }
            // Progress is always overwritten. FilePath is overwritten only when the update carries
            // one, so an update with an empty path keeps the known location.
            doc.Progress = message.Progress;
            if (!string.IsNullOrEmpty(message.FilePath))
            {
                doc.FilePath = message.FilePath;
            }
            MoveDocEvent?.Invoke(doc);
        }

        /// <summary>
        /// Passes phone status straight through with no state kept. The two sync handlers below do
        /// the same.
        /// </summary>
        private void DocVM_OnRecvPhoneStatusEvent(PhoneStatusMessage phone_status)
        {
            OnRecvPhoneStatusEvent?.Invoke(phone_status);
        }

        private void DocVM_OnRecvDocSyncResultEvent(DocSyncResult result)
        {
            OnRecvDocSyncResultEvent?.Invoke(result);
        }

        private void DocVM_OnRecvDocSyncCompleteEvent()
        {
            OnRecvDocSyncCompleteEvent?.Invoke();
        }
    }
}
