/*
 * The view model that holds the current clipboard entries, keyed by their Date string, and relays
 * changes to the view. Its private constructor subscribes to IPCHelper's events, so GetInstance
 * must have run before native data arrives, or that data goes unheard. Native refreshes clear and
 * rebuild the dictionary, and native updates add or remove single entries. User actions go through
 * SetUIReply, which updates native state and local state. Dictionary changes happen under a lock,
 * and the view events are raised after the lock is released.
 */
using RecentClipboard.Common;
using RecentClipboard.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using UIControl.Common;
using CommonTools = RecentClipboard.Common.CommonTools;
using LogTools = RecentClipboard.Common.LogTools;
using static RecentClipboard.ConstDefine;

namespace RecentClipboard.ViewModel
{
    public class ClipboardVM
    {
        private static ClipboardVM instance = null;
        /// <summary>
        /// Keyed by ClipboardMessage.Date. GetMessages returns this same instance, so callers see
        /// later changes.
        /// </summary>
        private Dictionary<string, ClipboardMessage> messages = new Dictionary<string, ClipboardMessage>();
        private object locker = new object();
        private ClipboardVM()
        {
            IPCHelper.GetInstance().OnRecvRefreshClipboardEvent += ClipboardVM_OnRecvRefreshClipboardEvent;
            IPCHelper.GetInstance().OnRecvAddClipboardEvent += ClipboardVM_OnRecvAddClipboardEvent;
            IPCHelper.GetInstance().OnRecvRemoveClipboardEvent += ClipboardVM_OnRecvRemoveClipboardEvent;
            IPCHelper.GetInstance().OnRecvShowClipboardEvent += ClipboardVM_OnRecvShowClipboardEvent;
        }

        public static ClipboardVM GetInstance()
        {
            if(instance == null)
            {
                instance = new ClipboardVM();
            }
            return instance;
        }

        public delegate void AddClipboardEventHandler(ClipboardMessage clipboard);
        public event AddClipboardEventHandler AddClipboardEvent;
        public delegate void RemoveClipboardEventHandler(string key);
        public event RemoveClipboardEventHandler RemoveClipboardEvent;
        public delegate void ClearClipboardEventHandler();
        public event ClearClipboardEventHandler ClearClipboardEvent;

        public delegate void ShowClipboardEventHandler();
        public event ShowClipboardEventHandler ShowClipboardEvent;

        public Dictionary<string, ClipboardMessage> GetMessages()
        {
            return this.messages;
        }

        /// <summary>
        /// Handles a user action. REMOVE notifies the native side with the entry's Guid and drops
        /// the entry. CLEAR asks the native side to clear and then empties the dictionary. Every
        /// event, including others, is finally reported through SendClipboardReply.
        /// </summary>
        public void SetUIReply(CLIPBOARD_REPLY_EVENT reply_event, string para = "")
        {
            LogTools.LOGGER_DEBUG("SetUIReply reply_event:" + reply_event.ToString() + " para:" + para);
            switch (reply_event)
            {
                case CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_REMOVE:
                {
                    // The Guid is read before Remove, because Remove deletes the entry. A key that
                    // is absent sends no close request but is still passed to Remove.
                    if (this.messages.ContainsKey(para))
                    {
                        CommonTools.SendUICloseTips(this.messages[para].Guid);
                    }
                    this.Remove(para);
                    break;
                }
                case CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CLEAR:
                {
                    CommonTools.SendClipboardClear();
                    this.Clear();
                    break;
                }
            }
            CommonTools.SendClipboardReply(reply_event, para);
        }

        /// <summary>
        /// Empties the dictionary, then raises ClearClipboardEvent outside the lock.
        /// </summary>
        private void Clear()
        {
            lock(locker)
            {
                this.messages.Clear();
            }
            if(ClearClipboardEvent != null)
            {
                ClearClipboardEvent();
            }         
        }
        /// <summary>
        /// Returns true only when the key existed. RemoveClipboardEvent is raised in both cases, so
        /// the view gets the key even when nothing was removed.
        /// </summary>
        private bool Remove(string key)
        {
            bool result = false;
            lock(locker)
            {
                if (this.messages.ContainsKey(key))
                {
                    this.messages.Remove(key);
                    result = true;
                }
                else
                {
                    LogTools.LOGGER_DEBUG("key:" + key + " is not exist");
                }
            }
            if(RemoveClipboardEvent != null)
            {
                RemoveClipboardEvent(key);
            }            
            return result;
        }
        /// <summary>
        /// A duplicate Date keeps the existing entry and returns false. AddClipboardEvent is still
        /// raised with the new message in both cases.
        /// </summary>
        private bool Add(ClipboardMessage clipboard)
        {
            bool result = false;
            lock(locker)
            {
                if (!this.messages.ContainsKey(clipboard.Date))
                {
                    this.messages.Add(clipboard.Date, clipboard);
                    result = true;
                }
                else
                {
                    LogTools.LOGGER_DEBUG("clipboard.Date:" + clipboard.Date + " is already exist");
                }
            }
            if(AddClipboardEvent != null)
            {
                AddClipboardEvent(clipboard);
            }
            return result;
        }

        private void ClipboardVM_OnRecvShowClipboardEvent()
        {
            if (this.ShowClipboardEvent != null)
            {
                this.ShowClipboardEvent();
            }
        }

        private void ClipboardVM_OnRecvRemoveClipboardEvent(string key)
        {
            this.Remove(key);
        }

        private void ClipboardVM_OnRecvAddClipboardEvent(ClipboardMessage message)
        {
            this.Add(message);
        }

        /// <summary>
        /// Replaces all entries. First ClearClipboardEvent is raised, then one AddClipboardEvent
        /// per item in list order. For duplicate dates, the first item is kept.
        /// </summary>
        private void ClipboardVM_OnRecvRefreshClipboardEvent(List<ClipboardMessage> clipboard_items)
        {
            this.Clear();
            for (int i = 0; i < clipboard_items.Count; ++i)
            {
                this.Add(clipboard_items[i]);
            }
        }
    }
}
