/*
 * The global alias lets every file in the project name MessageVM without its namespace. The
 * singleton's private constructor subscribes to four IPCHelper events, so the first GetInstance
 * call has to come before IPCHelper.StartMonitor, the order CommonVM.StartIPCMonitor keeps.
 * Pop-ups and close notices are forwarded unchanged. A sync clears the list and then re-adds every
 * pop-up, and a new-function notice is routed by IsRead. Replies go the other way: SetUIReply goes
 * through CommonTools and SetNewFuncReply calls the native export directly.
 */
global using MessageVM = MessageTips.Models.MessageVM;
using MessageTips.Common;

namespace MessageTips.Models
{
    /// <summary>
    /// Turns what IPCHelper receives into the tip list's add, remove and clear events, and sends the user's replies back.
    /// </summary>
    public class MessageVM
    {
        /// <summary>
        /// Takes the base type TipsBase, so the PopupMessage values from IPCHelper are passed on as
        /// tips.
        /// </summary>
        public delegate void AddMessageEventHandler(TipsBase message);
        public delegate void RemoveMessageEventHandler(string guid);
        public delegate void ClearMessageEventHandler();
        public delegate void OnRecvNewFuncEventHandler(MessageNewFunc new_func);
        public delegate void RemoveNewFuncEventHandler();

        public event AddMessageEventHandler AddMessageEvent;
        public event RemoveMessageEventHandler RemoveMessageEvent;
        public event ClearMessageEventHandler ClearMessageEvent;
        public event OnRecvNewFuncEventHandler OnRecvNewFuncEvent;
        public event RemoveNewFuncEventHandler RemoveNewFuncEvent;

        private static MessageVM instance;

        public static MessageVM GetInstance()
        {
            if (instance == null)
            {
                instance = new MessageVM();
            }
            return instance;
        }

        private MessageVM()
        {
            // These lambdas capture this instance, so IPCHelper's event lists keep the MessageVM
            // reachable.
            IPCHelper.GetInstance().OnRecvPopupMessageEvent += (message) => AddMessageEvent?.Invoke(message);
            IPCHelper.GetInstance().OnRecvTipsCloseEvent += (guid) => RemoveMessageEvent?.Invoke(guid);
            IPCHelper.GetInstance().OnRecvUISyncEvent += OnRecvUISync;
            IPCHelper.GetInstance().OnRecvNewFuncEvent += OnRecvNewFunc;
        }

        /// <summary>
        /// A full list replaces what is shown: clear first, then add each pop-up.
        /// </summary>
        private void OnRecvUISync(PopupMessage[] messages)
        {
            // Clearing comes first, so a sync with an empty array leaves the list empty.
            ClearMessageEvent?.Invoke();
            foreach (PopupMessage message in messages)
            {
                AddMessageEvent?.Invoke(message);
            }
        }

        /// <summary>
        /// A notice already read is taken down; an unread one is shown.
        /// </summary>
        private void OnRecvNewFunc(MessageNewFunc new_func)
        {
            // A notice with IsRead true raises only RemoveNewFuncEvent, and the notice itself is
            // not passed along.
            if (new_func.IsRead)
            {
                RemoveNewFuncEvent?.Invoke();
            }
            else
            {
                OnRecvNewFuncEvent?.Invoke(new_func);
            }
        }

        public void SetUIReply(string guid, ConstDefine.REPLY_EVENT reply_event, string para)
        {
            // The guid, reply and parameter are logged before the reply is sent, which gives a
            // trace for every user action.
            LogTools.LOGGER_DEBUG($"MessageVM=>SetUIReply guid=[{guid}],reply_event=[{reply_event}],para=[{para}]");
            CommonTools.SendMessageReply(guid, reply_event, para);
        }

        public void SetNewFuncReply(ConstDefine.NEW_FUNC_REPLY_EVENT reply_event, string key)
        {
            // Goes straight to the native export, with no logging.
            IPCHelper.SendNewFuncReply(reply_event, key);
        }
    }
}
