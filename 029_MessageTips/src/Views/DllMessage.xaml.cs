/*
 * Shows a stacked list of notification tips that can be folded and expanded with animations, and
 * keeps a new-message badge and the header in step with that list. Messages from MessageVM become
 * ADD, UPDATE or REMOVE entries in a concurrent queue. One background loop takes them off one at a
 * time, runs each on the Dispatcher and waits for its IsCompleted flag before taking the next.
 * Queue work and fold clicks wait for each other through the isFoldCompleted and isTipsCompleted
 * flags, and panel height is tracked in currentCanvasHeight and TipsPanel.currentFoldHeight. A
 * background thread also blocks on registry change notifications for the international settings
 * and refreshes the language and text direction when they change.
 */
using DataStruct.BaseData;
using MessageTips.Common;
using MessageTips.Models;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MessageTips.Views
{
    public partial class DllMessage : UserControl
    {
        /// <summary>
        /// Set true when a new-function message arrives and false when it is removed; while true,
        /// the UIShowAction and UIHideAction signals play or pause its media element.
        /// </summary>
        public static bool isShowNewFuncTip = false;
        /// <summary>
        /// Tips now in stackpanelMessage, keyed by Guid. AddTip adds to it, the removal animation
        /// callback takes from it, and its Count drives the header visibility.
        /// </summary>
        private Dictionary<string, ITipsBase> ui_items = new Dictionary<string, ITipsBase>();
        /// <summary>
        /// Written by RefreshTips and MessageVMRemoveMessageEvent and read only by QueueTask, so
        /// entries are applied in the order they were queued.
        /// </summary>
        private ConcurrentQueue<Message> tipsQueue = new ConcurrentQueue<Message>();
        /// <summary>
        /// Set by AddTipSetFold and cleared in DoClickMSetTipsFoldStatus; it decides whether
        /// showing the window expands the list or folds it.
        /// </summary>
        private bool newMessage;
        /// <summary>
        /// Badge count: each created tip raises it by one and each finished removal lowers it,
        /// never below zero; a window show or a manual fold sets it back to 0.
        /// </summary>
        private int tipsNewMesNum = 0;
        /// <summary>
        /// Duration in seconds of the fold, expand and remove animations.
        /// </summary>
        const double TIPS_FOLD_TIME = 0.4;
        const string EXPENDE_IMG = "pack://application:,,,/MessageTips;component/Resource/Images/ic_gray_unfold@1.5x.png";
        const string FOLD_IMG = "pack://application:,,,/MessageTips;component/Resource/Images/ic_gray_collapse@1.5x.png";
        const string FOLD_IDS = "IDS_MESSAGE_TIPS_MES_FOLD";
        const string EXPENDE_IDS = "IDS_MESSAGE_TIPS_MES_UNFOLD";

        // Registry API definitions.
        const uint HKEY_CURRENT_USER = 0x80000001;
        /// <summary>
        /// Win32 filter flag for RegNotifyChangeKeyValue that reports changes to values of the
        /// watched key.
        /// </summary>
        const int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        /// <summary>
        /// Win32 error code for an invalid handle, logged with its own message in
        /// MonitorRegistryLanguageChange.
        /// </summary>
        const int ERROR_INVALID_HANDLE = 6;
        /// <summary>
        /// Expanded height of the tip stack. TipsRenderCompleted adds each tip's height change,
        /// RemoveTips subtracts the removed tip's ActualHeight, and it is reset to 0 when no tips
        /// remain.
        /// </summary>
        double currentCanvasHeight = 0;
        /// <summary>
        /// Number of tips added and not yet removed: AddTip raises it and RemoveTips lowers it
        /// before the removal animation ends.
        /// </summary>
        int currentCount = 0;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Set true on the "UIShow" signal and false on "UIHideAction".
        /// </summary>
        private bool wndActive = false;
        /// <summary>
        /// Badge values above this are shown as TIPS_MAX, so 100 new tips display "99+" while 99
        /// displays "99".
        /// </summary>
        private const int TIPS_MAX_NUM = 99;
        private const string TIPS_MAX = "99+";

        /// <summary>
        /// Guid of the tip whose removal animation is running; a second REMOVE for that Guid
        /// finishes at once rather than animating again.
        /// </summary>
        private string currentMoveGuid = string.Empty;
        /// <summary>
        /// False while a fold or expand animation runs. QueueTask waits on it before handling a
        /// dequeued tip, and fold clicks are ignored while it is false.
        /// </summary>
        private bool isFoldCompleted = true;
        /// <summary>
        /// False while QueueTask is handling a tip; FoldTips waits for it before it toggles the
        /// fold.
        /// </summary>
        private bool isTipsCompleted = true;
        const int MAX_BOTTOM_BUTTON_HEIGHT = 36;
        /// <summary>
        /// Culture name with hyphens (for example "en-US") built by GetLanguage and used by
        /// RefreshUiDirection to build a CultureInfo.
        /// </summary>
        public static string messageLanguage = "zh-CN";
        private Task ConcurrentQueueTask;
        /// <summary>
        /// Steps run in a set order: components exist before the Prism subscription and the queue
        /// loop can touch them. The worker thread then attaches the view-model and IPC handlers and
        /// stays in the registry monitor loop.
        /// </summary>
        public DllMessage(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            InitializeComponent();
            GetLanguage();
            // Handlers run on the publisher's thread and the subscription holds the handler
            // weakly. The filter passes only payloads containing "UI", so the "NewMessage" this
            // control publishes does not come back to MessageReceived.
            eventAggregator.GetEvent<MessageSentEvent>().Subscribe(MessageReceived, ThreadOption.PublisherThread, false, (filter) => { return filter.Contains("UI"); });
            // QueueTask never returns, so this task lives as long as the process.
            ConcurrentQueueTask = new Task(QueueTask);
            ConcurrentQueueTask.Start();
            LogTools.LOGGER_DEBUG("MessageModule dll start.");

            // This thread never ends because MonitorRegistryLanguageChange loops forever; as a
            // background thread it does not keep the process alive on exit.
            Thread init_vm = new Thread(ViewModelIntThreadFunc);
            init_vm.IsBackground = true;
            init_vm.Start();
        }
        /// <summary>
        /// add Message queue process
        /// </summary>
        private void QueueTask()
        {
            // Polls every 50 ms while the queue is empty. When it is not, it takes one tip, waits
            // for any fold animation, dispatches the handler for the tip's MsgType and spins until
            // that handler sets IsCompleted, so no two tips are ever applied at the same time.
            while (true)
            {
                if (!tipsQueue.IsEmpty)
                {
                    Message tip;
                    // On a failed dequeue the loop goes round again rather than waiting.
                    if (!tipsQueue.TryDequeue(out tip))
                    {
                        continue;
                    }
                    // Keeps a tip from being added or removed while the panel's fold height is
                    // animating.
                    while (!isFoldCompleted)
                    {
                        Thread.Sleep(10);
                    }
                    // Tells FoldTips that a tip is being applied, so a fold click waits until it
                    // finishes.
                    isTipsCompleted = false;
                    LogTools.LOGGER_DEBUG(string.Format("DllMessage=>QueueTask=>tipsQueue.Count=[{0}],tip.MsgType=[{1}]", tipsQueue.Count, tip.MsgType));
                    switch (tip.MsgType)
                    {
                        case ConstDefine.TipsType.ADD:
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                AddTip(tip);
                            }));
                            break;
                        case ConstDefine.TipsType.REMOVE:
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                RemoveTips(tip);
                            }));
                            break;
                        case ConstDefine.TipsType.UPDATE:
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                UpdateTips(tip);
                            }));
                            break;
                        default:
                            break;
                    }
                    // For REMOVE and UPDATE the flag is set in animation or update callbacks, so
                    // the next tip waits for those to finish, not just for the dispatch.
                    while (!tip.IsCompleted)
                    {
                        Thread.Sleep(10);
                    }
                    isTipsCompleted = true;
                }
                else
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// "UIShow" refreshes relative timestamps and schedules the fold-or-expand decision; the
        /// Action signals only play or pause the new-function media when that panel is showing.
        /// </summary>
        private void MessageReceived(string message)
        {
            if (message == "UIShow")
            {
                RefreshTimestampDescription();
                ClickMSetTipsFoldStatus();
                wndActive = true;
                LogTools.LOGGER_DEBUG("MessageCenterUI window Show.");
            }
            else if (message == "UIShowAction")
            {
                if (isShowNewFuncTip)
                {
                    UINewFunc.mediaElement.Play();
                }
            }
            else if (message == "UIHideAction")
            {
                if (isShowNewFuncTip)
                {
                    UINewFunc.mediaElement.Pause();
                }
                wndActive = false;
            }
        }

        /// <summary>
        /// An unsupported culture falls back to "en_US". Replacing underscores with hyphens gives
        /// names CultureInfo accepts, e.g. "en_US" becomes "en-US".
        /// </summary>
        public void GetLanguage()
        {
            string language = UICommonTools.GetLanguage();
            string culture = UICommonTools.FormatLanguage(language);
            if (!UICommonTools.IsSupportLanguage(culture))
            {
                culture = "en_US";
            }
            messageLanguage = culture.Replace('_', '-');
        }

        /// <summary>
        /// View-model and IPC handlers are attached before the IPC monitor starts and before the
        /// refresh request is sent, so replies to that request find the handlers in place. The last
        /// call blocks this thread for good.
        /// </summary>
        private void ViewModelIntThreadFunc()
        {
            MessageVM.GetInstance().AddMessageEvent += new MessageVM.AddMessageEventHandler(MessageVMAddMessageEvent);
            MessageVM.GetInstance().RemoveMessageEvent += new MessageVM.RemoveMessageEventHandler(MessageVMRemoveMessageEvent);
            MessageVM.GetInstance().ClearMessageEvent += new MessageVM.ClearMessageEventHandler(MessageVMClearMessageEvent);
            MessageVM.GetInstance().OnRecvNewFuncEvent += new MessageVM.OnRecvNewFuncEventHandler(MessageVMOnRecvNewFuncEvent);
            MessageVM.GetInstance().RemoveNewFuncEvent += new MessageVM.RemoveNewFuncEventHandler(MessageVMRemoveNewFuncEvent);
            IPCHelper.GetInstance().OnRecvUpdateMsgUiNumEvent += new IPCHelper.UpdateMsgUiNumCallback(MainWindowOnRecvUpdateMsgUiNumEvent);
            IPCHelper.GetInstance().OnRecvUpdateButtonInfoEvent += new IPCHelper.OnRecvUpdateButtonInfoEventHandler(MainWindowOnRecvUpdateButtonInfoEvent);
            CommonVM.GetInstance().StartIPCMonitor();
            MessageTips.Common.CommonTools.SendRefreshMessageRequire(ConstDefine.MODULEID);
            MonitorRegistryLanguageChange();
        }

        /// <summary>
        /// Called on each window show so every tip's relative time text is recomputed.
        /// </summary>
        public void RefreshTimestampDescription()
        {
            foreach (KeyValuePair<string, ITipsBase> valuePair in ui_items)
            {
                valuePair.Value.UpdateTimestampDescription();
            }
        }

        public void RefreshNewFunc(MessageNewFunc message)
        {
            UINewFunc.Show(message);
        }

        public void RemoveNewFunc()
        {
            UINewFunc.Hide();
        }

        /// <summary>
        /// Empties the list, the counters and both tracked heights, then snaps the panel to
        /// GetCanvasCurrentHeight, which is 0 here since both heights were just zeroed.
        /// </summary>
        public void ClearBaseTips()
        {
            stackpanelMessage.Children.Clear();
            ui_items.Clear();
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>ui_items.Count=[{0}],stackpanelMessage.Children.Count=[{1}],ClearBaseTips is start ...... ", ui_items.Count, stackpanelMessage.Children.Count));
            currentCount = 0;
            currentCanvasHeight = 0;
            TipsPanel.currentFoldHeight = 0;
            ResetCalCanvasHeight(0, GetCanvasCurrentHeight());
        }

        // 刷新消息
        public void RefreshTips(Message message, bool wnd_active)
        {
            // Phone-type messages are not shown in this panel and end here without being queued.
            LogTools.LOGGER_DEBUG(string.Format("message is null=[{0}]", message == null));
            if (message.Type == ConstDefine.TIPS_TYPE.TIPS_TYPE_PHONE)
            {
                return;
            }
            // When GuidDes names a tip on screen, a REMOVE for it is queued ahead of this message
            // and its closure is reported, so the new tip replaces it; AddTip later puts the new
            // tip at the old one's position if it is still there.
            if (!string.IsNullOrEmpty(message.GuidDes) && ui_items.ContainsKey(message.GuidDes))
            {
                tipsQueue.Enqueue(new Message() { Guid = message.GuidDes, MsgType = ConstDefine.TipsType.REMOVE });
                LogTools.LOGGER_DEBUG("DllMessage=>RefreshTips=>RePlace=>Guid=[" + message.GuidDes + "]");
                CommonTools.SendUICloseTips(message.GuidDes);
            }
            if (message.ShowMode == ConstDefine.SHOW_MODE.SHOW_MODE_CREATE)
            {
                // The badge and new-message flag change when the message is queued, before the tip
                // is actually shown.
                AddTipSetFold();
                message.MsgType = ConstDefine.TipsType.ADD;
                LogTools.LOGGER_DEBUG("DllMessage=>RefreshTips=>SHOW_MODE_CREATE=>Guid=[" + message.Guid + "]");
            }
            else if (message.ShowMode == ConstDefine.SHOW_MODE.SHOW_MODE_UPDATE)
            {
                message.MsgType = ConstDefine.TipsType.UPDATE;
                LogTools.LOGGER_DEBUG("DllMessage=>RefreshTips=>SHOW_MODE_UPDATE=>Guid=[" + message.Guid + "]");
            }
            else if (message.ShowMode == ConstDefine.SHOW_MODE.SHOW_MODE_CREATE_AND_UPDATE)
            {
                // Checks only tips already shown; if an ADD for the same Guid is still queued, a
                // second ADD is built, and AddTip drops it because the Guid is by then present.
                if (!ui_items.ContainsKey(message.Guid))
                {
                    AddTipSetFold();
                    message.MsgType = ConstDefine.TipsType.ADD;
                    LogTools.LOGGER_DEBUG("DllMessage=>ReFreshTips=>CREATE_AND_UPDATE=>Add=>Guid=[" + message.Guid + "]");
                }
                else
                {
                    message.MsgType = ConstDefine.TipsType.UPDATE;
                    LogTools.LOGGER_DEBUG("DllMessage=>ReFreshTips=>CREATE_AND_UPDATE=>Update=>Guid=[" + message.Guid + "]");
                }
            }
            // A ShowMode matching none of the cases above keeps whatever MsgType the message
            // already had.
            tipsQueue.Enqueue(message);
            SetMesTitleStatus();
        }

        /// <summary>
        /// Marks that a new message arrived, sets the fold label for the current state (folded
        /// shows the unfold text and icon), bumps and shows the badge, and publishes "NewMessage"
        /// to other subscribers.
        /// </summary>
        private void AddTipSetFold()
        {
            newMessage = true;
            if (TipsPanel.isFold)
            {
                SetTextFold(EXPENDE_IDS, EXPENDE_IMG);
            }
            else
            {
                SetTextFold(FOLD_IDS, FOLD_IMG);
            }
            tipsNewMesNum++;
            SetTipTextNum();
            gridTipsNum.Visibility = tipsNewMesNum > 0 ? Visibility.Visible : Visibility.Collapsed;
            LogTools.LOGGER_DEBUG("tipsNewMesNum:" + tipsNewMesNum);
            eventAggregator.GetEvent<MessageSentEvent>().Publish("NewMessage");
            LogTools.LOGGER_DEBUG("NewMessage Add.");
        }

        private void SetTipTextNum()
        {
            // Example: 5 gives "5", 120 gives "99+".
            textTipsNum.Text = tipsNewMesNum > TIPS_MAX_NUM ? TIPS_MAX : tipsNewMesNum.ToString();
        }

        // 删除消息通知
        private void RemoveTips(Message tips)
        {
            LogTools.LOGGER_DEBUG(string.Format(@"DllMessage=>RemoveTips=>Tips.IsCompleted=[{0}],Guid=[{1}],
                currentMoveGuid=[{2}]，ui_items.ContainsKey(tips.Guid)=[{3}]", tips.IsCompleted, tips.Guid, currentMoveGuid, ui_items.ContainsKey(tips.Guid)));
            // Unknown Guids and tips already being removed are finished at once so QueueTask can
            // go on.
            if (!ui_items.ContainsKey(tips.Guid))
            {
                tips.IsCompleted = true;
                return;
            }
            if (tips.Guid == currentMoveGuid)
            {
                tips.IsCompleted = true;
                return;
            }
            ITipsBase itb = ui_items[tips.Guid];
            FrameworkElement fe = itb as FrameworkElement;
            currentMoveGuid = tips.Guid;
            // Subtracted before the animation so the ResetCalCanvasHeight call at the end targets
            // the height after removal, e.g. tips of 80 and 60 with the 60 removed take the target
            // from 140 to 80.
            currentCanvasHeight -= fe.ActualHeight;
            LogTools.LOGGER_DEBUG("DllMessage=>RemoveTips=>tipsPanel.RemoveTipCanvas is start......");
            // Gets currentCount before the decrement below. The callback runs when the removal
            // animation ends: it drops the tip from ui_items, updates the header, hides the badge
            // and sets IsCompleted, which releases QueueTask.
            tipsPanel.RemoveTipCanvas(fe, TIPS_FOLD_TIME, currentCount, () =>
            {
                LogTools.LOGGER_DEBUG("DllMessage=>RemoveTips=>tipsPanel.RemoveTipCanvas begin callback......");
                if (ui_items.ContainsKey(tips.Guid))
                {
                    ui_items.Remove(tips.Guid);
                }
                SetMesTitleStatus();
                gridTipsNum.Visibility = Visibility.Collapsed;
                if (tipsNewMesNum > 0)
                {
                    tipsNewMesNum--;
                }
                LogTools.LOGGER_DEBUG("DllMessage=>RemoveTips=>tipsPanel.RemoveTipCanvas begin Reset Tip.IsCompleted......");
                // Cleared only if no other removal has taken over the marker in the meantime.
                if (currentMoveGuid == tips.Guid)
                {
                    currentMoveGuid = string.Empty;
                }
                tips.IsCompleted = true;
            });
            currentCount--;
            // Option "0" is reported on removal; the fold code reports "1" when expanding and "2"
            // when folding.
            string data = "{\"option\":\"0\"}";
            MessageTips.Common.CommonTools.DataReport(ConstDefine.NOTITION, data);
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>RemoveTips=>currentCount=[{0}]", currentCount));
            // With no tips left, both heights are forced to 0 so leftover rounding or out-of-step
            // values do not keep an empty panel open.
            if (currentCount < 1)
            {
                currentCanvasHeight = 0;
                TipsPanel.currentFoldHeight = 0;
            }
            ResetCalCanvasHeight(TIPS_FOLD_TIME, GetCanvasCurrentHeight());
        }

        /// <summary>
        /// Finds the tip on the calling thread and changes the button on the Dispatcher. The named
        /// button must sit inside the tip, and its content must be a StackPanel whose first child
        /// is the TextBlock that is dimmed to 0.4 opacity while disabled.
        /// </summary>
        public void UpdateButtonStatus(string guid, string buttonName, bool enabled)
        {
            LogTools.LOGGER_DEBUG("UpdateButtonStatus enter");
            LogTools.LOGGER_DEBUG("guid: " + guid + "buttonName: " + buttonName + "enabled: " + enabled.ToString());
            KeyValuePair<string, ITipsBase> keyValue = ui_items.FirstOrDefault((tip) => { return tip.Key == guid; });
            // FirstOrDefault on a dictionary returns a default pair with a null Key when no tip
            // matches.
            if (keyValue.Key == null)
            {
                LogTools.LOGGER_ERROR("can't find tip, guid=" + guid);
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                FrameworkElement fe = keyValue.Value as FrameworkElement;
                if (fe == null)
                {
                    LogTools.LOGGER_ERROR("can't convert keyValue.Value as FrameworkElement, guid=" + guid);
                    return;
                }
                Button button = fe.FindName(buttonName) as Button;
                if (button == null)
                {
                    LogTools.LOGGER_ERROR(buttonName + " is not a button, guid=" + guid);
                    return;
                }
                button.IsEnabled = enabled;
                StackPanel sp = button.Content as StackPanel;
                TextBlock tbp = sp.Children[0] as TextBlock;
                if (!enabled)
                {
                    tbp.Opacity = 0.4;
                }
                else
                {
                    tbp.Opacity = 1.0;
                }
            }));
        }

        // 添加消息通知
        private void AddTip(Message message)
        {
            // get index
            int index = SortItem(stackpanelMessage, message);
            // If the tip being replaced is still a child, its index overrides the sorted one;
            // IndexOf gives -1 when it is not, which is clamped to 0 below.
            if (!string.IsNullOrEmpty(message.GuidDes) && ui_items.ContainsKey(message.GuidDes))
            {
                ITipsBase itb = ui_items[message.GuidDes];
                index = stackpanelMessage.Children.IndexOf(itb as UIElement);
            }

            // Keeps the index within 0 through Children.Count, the range Insert accepts.
            if (index > stackpanelMessage.Children.Count)
            {
                index = stackpanelMessage.Children.Count;
            }

            if (index < 0)
            {
                index = 0;
            }

            message.Index = index;
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>AddTip=>ui_items.Count=[{0}],AddTip is start......", ui_items.Count));
            // A Guid already shown is ignored; IsCompleted is still set so QueueTask does not wait
            // forever.
            if (ui_items.ContainsKey(message.Guid))
            {
                message.IsCompleted = true;
                return;
            }
            // Types GetTip does not map return null and are dropped here.
            ITipsBase itm = GetTip(message);
            if (itm == null)
            {
                message.IsCompleted = true;
                return;
            }
            currentCount++;
            LogTools.LOGGER_DEBUG("DllMessage=>AddTip=>message.Guid=[" + message.Guid + "],AddTip is start......");
            // The tip sets itself up against its parent before it becomes a child of
            // stackpanelMessage; its RenderCompleted callback later fits the heights and plays the
            // entry animation.
            itm.InsertIntoParent(stackpanelMessage, message, true, index);
            stackpanelMessage.Children.Insert(index, itm as FrameworkElement);
            ui_items.Add(message.Guid, itm);
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>AddTip=>ui_items.Count=[{0}]AddTip is end......", ui_items.Count));
            // 初始化动画
            itm.RenderCompleted = new Action<ITipsBase, Message, double, double>(TipsRenderCompleted);
            SetMesTitleStatus();
            // Finished as soon as the tip is inserted; the entry animation in TipsRenderCompleted
            // is not waited for.
            message.IsCompleted = true;
        }

        /// <summary>
        /// The three list-style popup types share TipsPopup; progress, picture and chat types get
        /// their own views, and any other type yields null.
        /// </summary>
        private ITipsBase GetTip(TipsBase message)
        {
            ITipsBase tip = null;
            switch (message.Type)
            {
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_COMMON:
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_DROPLIST:
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_LIST:
                    tip = new TipsPopup();
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_PROCESS:
                    tip = new TipsPopupProgress();
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_PICTURE:
                    tip = new TipsPopupPicture();
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_CHAT:
                    tip = new TipsPopupChat();
                    break;
                default:
                    break;

            }
            LogTools.LOGGER_DEBUG("DllMessage=>GetTip=>message.Guid=[" + message.Guid + "]");
            return tip;
        }

        /// <summary>
        /// The tip is clipped to its new rendered height, and currentCanvasHeight grows by the
        /// change, e.g. a new tip from 0 to 72 adds 72 and an update from 72 to 90 adds 18. Fold or
        /// expand is then reapplied at once, and the entry animation plays only for auto-rendering
        /// tips.
        /// </summary>
        private void TipsRenderCompleted(ITipsBase tip, Message message, double height, double oriHeight)
        {
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>TipsRenderCompleted=>height=[{0}],oriHeight=[{1}],TipsRenderCompleted is start...... ", height, oriHeight));
            tipsPanel.SetTipsClipAnimation(tip, 0, 0, 0, this.Width, height);
            currentCanvasHeight += (height - oriHeight);
            if (TipsPanel.isFold)
            {
                tipsPanel.FoldTipsCanvas(0);
            }
            else
            {
                tipsPanel.RecoveryTipsCanvas(0);
            }
            if (tip.IsAutoRender)
            {
                //添加动画属性
                if (TipsPanel.isFold)
                {
                    LogTools.LOGGER_DEBUG("DllMessage=>TipsRenderCompleted=>tipsPanel.AddFoldTipCanvas is start ......");
                    tipsPanel.AddFoldTipCanvas(tip as FrameworkElement, TIPS_FOLD_TIME, () =>
                     {
                         LogTools.LOGGER_DEBUG("DllMessage=>AddTip=>InsertIntoParent=>tipsPanel.AddFoldTipCanvas is callback ......");
                     });
                }
                else
                {
                    LogTools.LOGGER_DEBUG("DllMessage=>TipsRenderCompleted=>tipsPanel.AddTipCanvas is start ......");
                    tipsPanel.AddTipCanvas(tip as FrameworkElement, message.Index, TIPS_FOLD_TIME, () =>
                    {
                        LogTools.LOGGER_DEBUG("DllMessage=>AddTip=>InsertIntoParent=>tipsPanel.AddTipCanvas is callback ......");
                    });
                }
            }
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>TipsRenderCompleted=>CanvasHeight=[{0}]", GetCanvasCurrentHeight()));
            // Duration 0 snaps the panel to the new height without easing.
            ResetCalCanvasHeight(0, GetCanvasCurrentHeight());
        }

        // 更新消息
        private void UpdateTips(Message message)
        {
            // Updates for Guids not on screen finish at once.
            if (!ui_items.ContainsKey(message.Guid))
            {
                message.IsCompleted = true;
                return;
            }
            LogTools.LOGGER_DEBUG("DllMessage=>UpdateTips=>UpdateContext is start......");
            // IsCompleted is set only in the callback after the fold layout is reapplied, so
            // QueueTask waits for the tip to finish updating.
            ui_items[message.Guid].UpdateContext(message, true, () =>
            {
                LogTools.LOGGER_DEBUG(string.Format("DllMessage=>UpdateTips=>TipsPanel.isFold=[{0}]......", TipsPanel.isFold));
                if (TipsPanel.isFold)
                {
                    tipsPanel.FoldTipsCanvas(0);
                }
                else
                {
                    tipsPanel.RecoveryTipsCanvas(0);
                }
                LogTools.LOGGER_DEBUG("DllMessage=>UpdateTips=>UpdateContext is callback......");
                message.IsCompleted = true;
            });
        }

        // 排序消息
        private int SortItem(Panel parent, TipsBase message)
        {
            int index = 0;
            for (int i = 0; i < parent.Children.Count; i++)
            {
                ConstDefine.TIPS_LEVEL item_level = (parent.Children[i] as ITipsBase).GetTipsLevel();
                long item_time_stamp = (parent.Children[i] as ITipsBase).GetTipsTimestamp();
                if ((int)item_level > (int)message.Level)
                {
                    // 比现有的消息优先级低往后放
                    index++;
                }
                else if (item_level == message.Level && item_time_stamp > message.Timestamp)
                {
                    index++;
                }
            }
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>SortItem=>index=[{0}]", index));
            return index;
        }

        public void ClickMSetTipsFoldStatus()
        {
            // Runs on a pool task so the 50 ms wait in DoClickMSetTipsFoldStatus does not block
            // the UI thread.
            new Task(new Action(DoClickMSetTipsFoldStatus)).Start();
        }

        private void DoClickMSetTipsFoldStatus()
        {
            // 过2 pakcet时间检查，为了保证二进制过来的消息通知已经处理完了
            Thread.Sleep(50);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LogTools.LOGGER_DEBUG(string.Format(@"DllMessage=>ClickMSetTipsFoldStatus=>
            newMessage=[{0}],tipsNewMesNum=[{1}],stackpanelMessage.Children.Count=[{2}]", newMessage, tipsNewMesNum, stackpanelMessage.Children.Count));

                // With no new messages and at least two tips the list is folded; with new messages
                // it is expanded. The two cases cannot both apply because newMessage is read
                // before it is cleared.
                if (!newMessage && stackpanelMessage.Children.Count > 1)
                {
                    LogTools.LOGGER_DEBUG(string.Format("DllMessage=>ClickMSetTipsFoldStatus=>FoldTipsCanvas=>newMessage=[{0}]", newMessage));
                    tipsPanel.FoldTipsCanvas(0);
                    ResetCalCanvasHeight(0, GetCanvasCurrentHeight());
                    SetTextFold(EXPENDE_IDS, EXPENDE_IMG);
                    string data = "{\"option\":\"2\"}";
                    MessageTips.Common.CommonTools.DataReport(ConstDefine.NOTITION, data);
                }
                if (newMessage)
                {
                    LogTools.LOGGER_DEBUG(string.Format("DllMessage=>ClickMSetTipsFoldStatus=>RecoveryTipsCanvas=>newMessage=[{0}]", newMessage));
                    tipsPanel.RecoveryTipsCanvas(0);
                    ResetCalCanvasHeight(0, GetCanvasCurrentHeight());
                    SetTextFold(FOLD_IDS, FOLD_IMG);
                    string data = "{\"option\":\"1\"}";
                    MessageTips.Common.CommonTools.DataReport(ConstDefine.NOTITION, data);
                }
                SetMesTitleStatus();
                newMessage = false;
                SetTipTextNum();
                // Visibility is set from the count before it is zeroed, so a badge for new
                // messages stays visible after the reset, e.g. 3 keeps "3" shown.
                gridTipsNum.Visibility = tipsNewMesNum > 0 ? Visibility.Visible : Visibility.Collapsed;
                tipsNewMesNum = 0;
            }));
        }
        /// <summary>
        /// The fold toggle appears only with two or more tips, the notice header with at least one.
        /// </summary>
        private void SetMesTitleStatus()
        {
            gridFold.Visibility = ui_items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            textNotice.Visibility = ui_items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            stackpanelNotice.Visibility = ui_items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            SetTextBlockMaxWidth();
        }
        private void GridFoldMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover shade: black at alpha 13 of 255; pressing uses alpha 26.
            borFold.Background = new SolidColorBrush(Color.FromArgb(13, 0x00, 0x00, 0x00));
        }
        private void GridFoldMouseLeave(object sender, MouseEventArgs e)
        {
            borFold.Background = null;
        }
        private void GridFoldMouseDown(object sender, MouseButtonEventArgs e)
        {
            borFold.Background = new SolidColorBrush(Color.FromArgb(26, 0x00, 0x00, 0x00));
        }
        private void GridFoldMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks during a running fold animation are ignored; isFoldCompleted comes back true
            // only in ResetCalCanvasHeight's completion callback.
            if (!isFoldCompleted)
            {
                return;
            }
            isFoldCompleted = false;
            // Runs on a pool task because FoldTips may spin until QueueTask finishes the current
            // tip.
            new Task(new Action(FoldTips)).Start();
        }
        private void FoldTips()
        {
            while (!isTipsCompleted)
            {
                Thread.Sleep(10);
            }
            // TipsPanel.isFold picks the direction; GetCanvasCurrentHeight is read after the panel
            // has been folded or expanded, so it reflects the new state.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                borFold.Background = new SolidColorBrush(Color.FromArgb(13, 0x00, 0x00, 0x00));
                LogTools.LOGGER_DEBUG("isFold:" + TipsPanel.isFold);
                if (TipsPanel.isFold)
                {
                    tipsPanel.RecoveryTipsCanvas(TIPS_FOLD_TIME);
                    ResetCalCanvasHeight(TIPS_FOLD_TIME, GetCanvasCurrentHeight(), () =>
                    {
                        isFoldCompleted = true;
                    });
                    SetTextFold(FOLD_IDS, FOLD_IMG);
                    string data = "{\"option\":\"1\"}";
                    MessageTips.Common.CommonTools.DataReport(ConstDefine.NOTITION, data);
                }
                else
                {
                    tipsPanel.FoldTipsCanvas(TIPS_FOLD_TIME);
                    ResetCalCanvasHeight(TIPS_FOLD_TIME, GetCanvasCurrentHeight(), () =>
                    {
                        isFoldCompleted = true;
                    });
                    SetTextFold(EXPENDE_IDS, EXPENDE_IMG);
                    string data = "{\"option\":\"2\"}";
                    MessageTips.Common.CommonTools.DataReport(ConstDefine.NOTITION, data);
                }
                gridTipsNum.Visibility = Visibility.Collapsed;
                tipsNewMesNum = 0;
                SetTextBlockMaxWidth();
            }));
        }
        private void SetTextFold(string resource, string uri)
        {
            // The label text comes from a resource key and the icon from a pack URI.
            textFold.Text = Application.Current.FindResource(resource).ToString();
            imgTextFold.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri));
        }
        #region MessageVM 代理函数
        private void MessageVMAddMessageEvent(TipsBase message)
        {
            LogTools.LOGGER_DEBUG("DllMessage=>MessageVMAddMessageEvent=>message.Guid=[" + message.Guid + "],message.GuidDes=[" + message.GuidDes + "]");
            // Converts the model to a Message (cast as PopupMessage) and hands it to RefreshTips
            // on the Dispatcher, since RefreshTips changes UI elements.
            Message msg = new Message().GetMessage(message as PopupMessage);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                RefreshTips(msg, true);
            }));
        }

        private void MessageVMRemoveMessageEvent(string guid)
        {
            // Queued straight from the raising thread; the concurrent queue allows this without
            // the Dispatcher.
            tipsQueue.Enqueue(new Message() { Guid = guid, MsgType = ConstDefine.TipsType.REMOVE });
            LogTools.LOGGER_DEBUG("DllMessage=>MessageVMRemoveMessageEvent=>Guid=[" + guid + "]");
        }

        private void MessageVMClearMessageEvent()
        {
            Action action = () =>
            {
                LogTools.LOGGER_DEBUG("Clear Message Event Start.");
                // Runs on the Dispatcher because clearing touches the panel's children.
                ClearBaseTips();
            };
            this.Dispatcher.BeginInvoke(action);
        }

        private void MessageVMOnRecvNewFuncEvent(MessageNewFunc new_func)
        {
            Action<MessageNewFunc> action = (message) =>
            {
                LogTools.LOGGER_DEBUG("On Recv New Func.");
                isShowNewFuncTip = true;
                RefreshNewFunc(message);
            };
            this.Dispatcher.BeginInvoke(action, new_func);
        }

        private void MessageVMRemoveNewFuncEvent()
        {
            Action action = () =>
            {
                isShowNewFuncTip = false;
                RemoveNewFunc();
            };
            this.Dispatcher.BeginInvoke(action);
        }

        private void MainWindowOnRecvUpdateMsgUiNumEvent(ulong message)
        {
        }

        private void MainWindowOnRecvUpdateButtonInfoEvent(ConstDefine.UpdateButtonInfo buttonInfo)
        {
            // Any non-zero Enabled value means enabled.
            UpdateButtonStatus(buttonInfo.Guid, buttonInfo.ButtonName, buttonInfo.Enabled != 0);
        }
        #endregion

        #region 监听注册表语言设置变化
        private void MonitorRegistryLanguageChange()
        {
            // Each pass opens HKCU\Control Panel\International, blocks until a value there
            // changes, refreshes the language on success, then closes the handle and starts again.
            while (true)
            {
                uint hKey = HKEY_CURRENT_USER;
                IntPtr result = IntPtr.Zero;
                MessageTips.Common.CommonTools.RegOpenKey(hKey, "Control Panel\\International", ref result);
                // Arguments: no subtree watch, value-change filter, no event handle, and false for
                // asynchronous, so the call blocks this thread until a change occurs.
                int errorCode = MessageTips.Common.CommonTools.RegNotifyChangeKeyValue(result, false, REG_NOTIFY_CHANGE_LAST_SET, 0, false);
                if (errorCode != 0)
                {
                    if (errorCode == ERROR_INVALID_HANDLE)
                    {
                        LogTools.LOGGER_ERROR("Error in RegNotifyChangeKeyValue: The handle is invalid.");
                    }
                    LogTools.LOGGER_ERROR("Error in RegNotifyChangeKeyValue errorCode is :" + errorCode);
                }
                else
                {
                    Watcher_EventArrived(null, null);
                }
                MessageTips.Common.CommonTools.RegCloseKey(result);
            }
        }
        /// <summary>
        /// Called with null arguments from the registry loop; it rereads the language on the
        /// Dispatcher only if the key can be opened.
        /// </summary>
        private void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International"))
                {
                    if (regKey != null)
                    {
                        GetLanguage();
                        RefreshUiDirection();
                    }
                }
            }));
        }

        private void RefreshUiDirection()
        {
            // User overrides are ignored, so the direction comes from the culture alone; a
            // right-to-left culture such as Arabic flips the whole control.
            CultureInfo cultureInfo = new CultureInfo(messageLanguage, false);
            bool isRightToLeft = cultureInfo.TextInfo.IsRightToLeft;
            if (isRightToLeft)
            {
                FlowDirection = FlowDirection.RightToLeft;
                return;
            }
            FlowDirection = FlowDirection.LeftToRight;
        }
        #endregion

        /// <summary>
        /// 自动设置消息通知栈板的高度
        /// </summary>
        private void ResetCalCanvasHeight(double time, double height, Action action = null)
        {
            // A NaN target height leaves both animations untouched.
            if (double.IsNaN(height))
            {
                return;
            }
            //消息通知栈板剪切动画
            RectAnimation rectAnimation = new RectAnimation
            {
                EasingFunction = new PowerEase
                {
                    EasingMode = EasingMode.EaseOut,
                    Power = 3
                },
                Duration = TimeSpan.FromSeconds(time),
                From = new Rect(0, -12, Width, tipsPanel.ActualHeight),
                To = new Rect(0, -12, Width, height)
            };
            // Clip and height animate together from the panel's current ActualHeight to the target
            // with a cubic ease-out; the clip starts at y = -12, keeping 12 units above the panel
            // visible. A time of 0 applies the target at once.
            ClipRect?.BeginAnimation(RectangleGeometry.RectProperty, rectAnimation);

            // 消息通知栈板高度动画
            DoubleAnimation animation = new DoubleAnimation
            {
                EasingFunction = new PowerEase
                {
                    EasingMode = EasingMode.EaseOut,
                    Power = 3
                },
                Duration = TimeSpan.FromSeconds(time),
                From = tipsPanel.ActualHeight,
                To = height
            };
            // Only the height animation reports completion, which is how FoldTips learns when to
            // set isFoldCompleted true.
            if (action != null)
            {
                animation.Completed += (sender, e) => { 
                    LogTools.LOGGER_DEBUG("ResetCalCanvasHeight call back......"); 
                    action(); 
                };
            }
            tipsPanel?.BeginAnimation(HeightProperty, animation);
        }

        //获取消息通知栈板高度
        private double GetCanvasCurrentHeight()
        {
            // Folded uses TipsPanel.currentFoldHeight, expanded uses currentCanvasHeight, and
            // negatives are clamped, so -5 becomes 0.
            double currentHeight = Math.Max(TipsPanel.isFold ? TipsPanel.currentFoldHeight : currentCanvasHeight, 0);
            LogTools.LOGGER_DEBUG(string.Format("DllMessage=>GetCanvasCurrentHeight=>TipsPanel.isFold=[{0}],height=[{1}],TipsPanel.currentFoldHeight=[{2}],currentCanvasHeight=[{3}]",
                TipsPanel.isFold, currentHeight, TipsPanel.currentFoldHeight, currentCanvasHeight));
            return currentHeight;
        }

        private void SetTextBlockMaxWidth()
        {
            // Width left for the header after the outer margins; the fold toggle's left margin and
            // icon width are taken off when it is visible.
            double maxWidth = Width - textNotice.Margin.Left - gridFold.Margin.Right;
            if (gridFold.Visibility == Visibility.Visible)
            {
                maxWidth -= gridFold.Margin.Left;
                maxWidth -= imgTextFold.Width;
                FormattedText itemTitle = UICommonTools.GetNormalStringWidth(textNotice.Text, textNotice, MAX_BOTTOM_BUTTON_HEIGHT);
                FormattedText toolTitle = UICommonTools.GetNormalStringWidth(textFold.Text, textFold, MAX_BOTTOM_BUTTON_HEIGHT);
                // When both texts fit, each gets its measured width. Otherwise the space is split
                // near halves, moving half the icon width toward the notice: maxWidth 200, icon
                // 16, texts 150 and 120 give limits of 108 and 92.
                if (itemTitle.Width + toolTitle.Width > maxWidth)
                {
                    textNotice.MaxWidth = Math.Min(itemTitle.Width, maxWidth / 2 + imgTextFold.Width / 2);
                    textFold.MaxWidth = Math.Min(toolTitle.Width, maxWidth / 2 - imgTextFold.Width / 2);
                }
                else
                {
                    textNotice.MaxWidth = itemTitle.Width;
                    textFold.MaxWidth = toolTitle.Width;
                }
            }
            else
            {
                textNotice.MaxWidth = maxWidth;
            }
        }
    }
}
