/*
 * Shows incoming pop-up tips as a sorted, foldable list in DllMessageView. Add, remove and clear
 * notifications from the MessageVM singleton can arrive on any thread and are moved to the view's
 * dispatcher. Adds and removals pass through Model.TipsQueue, so ProcessQueue applies them in
 * order and keeps Model.TipsItems (Guid to view) in step with tipsCanvas. It then reapplies
 * folding and the title counters. "UIShow" and "UIHideAction" strings from the event aggregator
 * drive automatic folding and Model.WndActive, and CancelSubscription detaches what the
 * constructor attaches.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using DataStruct.BaseData;
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.Models;
using MessageTips.Views;
using Prism.Events;
using Message = MessageTips.Messages.Message;

namespace MessageTips.ViewModels
{
    /// <summary>
    /// Drives DllMessageView: takes the pop-ups MessageVM receives, keeps them in Model.TipsQueue and
    /// Model.TipsItems, shows one TipsLayoutView per tip in tipsCanvas and folds the list to its first tip.
    /// </summary>
    public class DllMessageViewModel
    {
        /// <summary>
        /// While folded, the button gets the EXPENDE text and image; while unfolded, it gets the
        /// FOLD pair, as chosen in ExecuteBtnFoldCommand.
        /// </summary>
        const string EXPENDE_IMG = "pack://application:,,,/MessageTips;component/Resource/Images/ic_gray_unfold@1.5x.png";
        const string FOLD_IMG = "pack://application:,,,/MessageTips;component/Resource/Images/ic_gray_collapse@1.5x.png";
        const string FOLD_IDS = "IDS_MESSAGE_TIPS_MES_FOLD";
        const string EXPENDE_IDS = "IDS_MESSAGE_TIPS_MES_UNFOLD";

        private readonly DllMessageView view;
        private readonly IEventAggregator eventAggregator;
        private readonly SubscriptionToken token;
        private bool isFold;

        public DllMessageModel Model { get; set; }

        public DllMessageViewModel(DllMessageView view, IEventAggregator eventAggregator)
        {
            this.view = view;
            this.eventAggregator = eventAggregator;
            Model = new DllMessageModel();
            Model.BtnFoldCommand = new CommandBase((p) => ExecuteBtnFoldCommand());
            Model.GridFoldVisible = Visibility.Collapsed;

            // The filter lets through only payloads containing "UI", so the "NewMessage" publish
            // in RefreshTips is not delivered back here. PublisherThread runs MessageReceived on
            // whatever thread published, hence its dispatcher call.
            token = eventAggregator.GetEvent<MessageSentEvent>().Subscribe(MessageReceived, ThreadOption.PublisherThread, false, (filter) => { return filter.Contains("UI"); });
            MessageVM.GetInstance().AddMessageEvent += MessageVMAddMessageEvent;
            MessageVM.GetInstance().RemoveMessageEvent += MessageVMRemoveMessageEvent;
            MessageVM.GetInstance().ClearMessageEvent += MessageVMClearMessageEvent;
            CommonVM.GetInstance().StartIPCMonitor();
            CommonTools.SendRefreshMessageRequire(ConstDefine.MODULEID);
            SetMesTitleStatus();
        }

        /// <summary>
        /// Detaches every handler the constructor attached; otherwise the MessageVM singleton's
        /// events keep referencing this instance and keep calling into its view.
        /// </summary>
        public void CancelSubscription()
        {
            eventAggregator.GetEvent<MessageSentEvent>().Unsubscribe(token);
            MessageVM.GetInstance().AddMessageEvent -= MessageVMAddMessageEvent;
            MessageVM.GetInstance().RemoveMessageEvent -= MessageVMRemoveMessageEvent;
            MessageVM.GetInstance().ClearMessageEvent -= MessageVMClearMessageEvent;
        }

        private void MessageReceived(string message)
        {
            if (message == "UIShow")
            {
                view.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (TipsLayoutView tip in Model.TipsItems.Values)
                    {
                        tip.UpdateTimestampDescription();
                    }
                    // With no new tip since the last show, a list of two or more tips is folded to
                    // its first tip; if a tip arrived while folded, the list is unfolded. Example:
                    // three tips, NewMessage false and unfolded, so only the first stays visible.
                    // Resetting NewMessage lets the next show fold again.
                    if (!Model.NewMessage && Model.TipsItems.Count > 1 && !isFold)
                    {
                        ExecuteBtnFoldCommand();
                    }
                    else if (Model.NewMessage && isFold)
                    {
                        ExecuteBtnFoldCommand();
                    }
                    Model.NewMessage = false;
                    Model.WndActive = true;
                }));
            }
            else if (message == "UIHideAction")
            {
                Model.WndActive = false;
            }
        }

        /// <summary>
        /// Folded, only the first tip stays visible; unfolded, all are.
        /// </summary>
        public void ExecuteBtnFoldCommand()
        {
            isFold = !isFold;
            SetFoldVisibility();
            SetTextFold(isFold ? EXPENDE_IDS : FOLD_IDS, isFold ? EXPENDE_IMG : FOLD_IMG);
            // Reports option 2 when the list is now folded and 1 when it is unfolded; RemoveTip
            // reports 0.
            CommonTools.DataReport(ConstDefine.NOTITION, isFold ? "{\"option\":\"2\"}" : "{\"option\":\"1\"}");
        }

        private void SetFoldVisibility()
        {
            // Item 0 always stays visible, and when folded every later item collapses: three
            // folded items give Visible, Collapsed, Collapsed.
            for (int i = 0; i < view.tipsCanvas.Items.Count; i++)
            {
                (view.tipsCanvas.Items[i] as UIElement).Visibility = (isFold && i > 0) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void SetTextFold(string resource, string uri)
        {
            Model.TextFold = UICommonTools.GetResourceValue(resource).ToString();
            Model.ImgTextFoldSource = new BitmapImage(new Uri(uri));
            view.textFold.Text = Model.TextFold;
            view.imgTextFold.Source = Model.ImgTextFoldSource;
        }

        private void SetMesTitleStatus()
        {
            Model.CurrentCount = Model.TipsItems.Count;
            // The fold grid appears only with two or more tips and the notice text with one or
            // more, so a single tip shows the notice without the grid.
            Model.GridFoldVisible = Model.CurrentCount > 1 ? Visibility.Visible : Visibility.Collapsed;
            Model.TextNoticeVisible = Model.CurrentCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            view.gridFold.Visibility = Model.GridFoldVisible;
            view.textNotice.Visibility = Model.TextNoticeVisible;
        }

        private void MessageVMAddMessageEvent(TipsBase message)
        {
            Message msg = new Message();
            msg.GetMessage(message as PopupMessage);
            view.Dispatcher.BeginInvoke(new Action(() => RefreshTips(msg)));
        }

        private void MessageVMRemoveMessageEvent(string guid)
        {
            view.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Removals use the same queue as adds, so they take effect in arrival order with
                // them.
                Model.TipsQueue.Enqueue(new Message() { Guid = guid, MsgType = ConstDefine.TipsType.REMOVE });
                ProcessQueue();
            }));
        }

        private void MessageVMClearMessageEvent()
        {
            view.Dispatcher.BeginInvoke(new Action(() =>
            {
                view.tipsCanvas.Items.Clear();
                Model.TipsItems.Clear();
                SetMesTitleStatus();
            }));
        }

        /// <summary>
        /// A tip that replaces another (GuidDes) removes the old one first; phone tips are not shown here.
        /// </summary>
        private void RefreshTips(Message message)
        {
            if (message.Type == ConstDefine.TIPS_TYPE.TIPS_TYPE_PHONE)
            {
                return;
            }
            // The old tip's REMOVE is queued ahead of the new message, so one ProcessQueue pass
            // removes it before the replacement is added.
            if (!string.IsNullOrEmpty(message.GuidDes) && Model.TipsItems.ContainsKey(message.GuidDes))
            {
                Model.TipsQueue.Enqueue(new Message() { Guid = message.GuidDes, MsgType = ConstDefine.TipsType.REMOVE });
                CommonTools.SendUICloseTips(message.GuidDes);
            }
            // A tip becomes an UPDATE for SHOW_MODE_UPDATE, or for SHOW_MODE_CREATE_AND_UPDATE
            // when its Guid is already shown. Anything else is added and sets NewMessage, so the
            // next "UIShow" unfolds. ProcessQueue drops an UPDATE whose Guid is not in TipsItems.
            if (message.ShowMode == ConstDefine.SHOW_MODE.SHOW_MODE_UPDATE
                || (message.ShowMode == ConstDefine.SHOW_MODE.SHOW_MODE_CREATE_AND_UPDATE && Model.TipsItems.ContainsKey(message.Guid)))
            {
                message.MsgType = ConstDefine.TipsType.UPDATE;
            }
            else
            {
                message.MsgType = ConstDefine.TipsType.ADD;
                Model.NewMessage = true;
                eventAggregator.GetEvent<MessageSentEvent>().Publish("NewMessage");
            }
            Model.TipsQueue.Enqueue(message);
            ProcessQueue();
        }

        private void ProcessQueue()
        {
            // Drains every queued entry, then reapplies folding once, so a newly inserted tip is
            // shown or collapsed to match isFold.
            while (Model.TipsQueue.TryDequeue(out Models.Message queued))
            {
                Message tip = (Message)queued;
                switch (tip.MsgType)
                {
                    case ConstDefine.TipsType.ADD:
                        AddTip(tip);
                        break;
                    case ConstDefine.TipsType.REMOVE:
                        RemoveTip(tip);
                        break;
                    case ConstDefine.TipsType.UPDATE:
                        if (Model.TipsItems.ContainsKey(tip.Guid))
                        {
                            Model.TipsItems[tip.Guid].UpdateContext(tip, () => { });
                        }
                        break;
                }
                tip.IsCompleted = true;
            }
            SetFoldVisibility();
            SetMesTitleStatus();
        }

        /// <summary>
        /// Higher levels go first, then newer tips before older ones.
        /// </summary>
        private void AddTip(Message message)
        {
            if (Model.TipsItems.ContainsKey(message.Guid))
            {
                return;
            }
            // The view reports through result whether it could be built; on false the tip is
            // neither shown nor stored.
            TipsLayoutView tip = new TipsLayoutView(message, out bool result);
            if (!result)
            {
                return;
            }
            // The insert index counts the shown tips that rank ahead: a higher level, or the same
            // level with a larger timestamp. Example: shown tips at level 3; level 2 ts 100; level
            // 2 ts 20; level 1. A new level 2 tip with ts 50 counts 2 and goes before the ts 20
            // tip. This holds only while tipsCanvas stays in that order.
            int index = view.tipsCanvas.Items.Cast<TipsLayoutView>().Count(item =>
                (int)item.GetTipsLevel() > (int)message.Level
                || (item.GetTipsLevel() == message.Level && item.GetTipsTimestamp(item.Message) > message.Timestamp));
            message.Index = index;
            view.tipsCanvas.Items.Insert(index, tip);
            Model.TipsItems.Add(message.Guid, tip);
        }

        private void RemoveTip(Message message)
        {
            if (!Model.TipsItems.ContainsKey(message.Guid))
            {
                return;
            }
            // An unknown Guid changes nothing and sends no report; otherwise the view, the
            // dictionary entry, MovedGuid and the option 0 report change together.
            view.tipsCanvas.Items.Remove(Model.TipsItems[message.Guid]);
            Model.TipsItems.Remove(message.Guid);
            Model.MovedGuid = message.Guid;
            CommonTools.DataReport(ConstDefine.NOTITION, "{\"option\":\"0\"}");
        }
    }
}
