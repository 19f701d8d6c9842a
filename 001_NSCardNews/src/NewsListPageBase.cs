/*
 * Base page for news lists: routes the NewsItem click and X-button commands to overridable
 * handlers and subscribes to the NewsItemslist singleton's query, removal, selection and scroll
 * events. Most of these events are relayed to the public delegate fields, which hosts assign; a
 * null field means no listener and the event is dropped. Subclasses supply GetItemIndex and
 * ShowFeedbackPopup and extend the query and removal handlers. The singleton subscriptions made in
 * the constructor are released only in Dispose.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NS_CardNews;

namespace NS_CardNews
{
    public class NewsListPageBase : Page
    {
        /// <summary>
        /// Plain delegate fields invoked directly rather than events, so a host assignment replaces
        /// any earlier listener.
        /// </summary>
        public System.EventHandler<ItemClickEventArgs> itemClicked = null;
        public System.EventHandler itemRemoved = null;
        public System.EventHandler<string> showTostHandle = null;
        public System.EventHandler<NewslistArg> ItemSelected = null;

        /// <summary>
        /// Result of the most recent query completion, stored after the toast decision.
        /// </summary>
        protected qureNewsResult lastQureResult;

        /// <summary>
        /// isBusy is guarded by IsBusylocker and cleared by Timer_Tick half a second after each
        /// query completion.
        /// </summary>
        protected object IsBusylocker = new object();
        protected bool isBusy = false;

        public string datareport_currentpagId = "";
        public string datareport_moduleId = "";
        /// <summary>
        /// Default flow id; derived constructors overwrite it before the flow is used.
        /// </summary>
        protected string m_flowId = "1653";

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the tick runs alongside the page's other
        /// handlers.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        public NewsListPageBase()
        {
            CommandBindings.Add(new CommandBinding(NewsItem.NewsItemClickCommand, CommandBinding_NewsItemClick));
            CommandBindings.Add(new CommandBinding(NewsItem.XButtonClickCommand, CommandBinding_XButtonClick));
            NewsItemslist.GetInstance().QureCardListComplated += OnQureCardListComplated;
            NewsItemslist.GetInstance().RemoveItemHandler += OnItemRemoved;
            NewsItemslist.GetInstance().SelectedItemHandler += OnSelectedItem;
            NewsItemslist.GetInstance().MoveScrollBar += OnMoveScrollBar;

            // The 0.5 s interval is the delay between a query completing and isBusy being cleared.
            timer.Interval = TimeSpan.FromSeconds(0.5);
            timer.Tick += Timer_Tick;
        }

        public virtual int GetItemIndex(NewsItemsData data)
        {
            return -1;
        }
        protected virtual void ShowFeedbackPopup(NewsItem item, UIElement placmentTarget)
        {

        }

        /// <summary>
        /// Stops on its first tick, so each Start gives exactly one delayed reset.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            lock (IsBusylocker)
            {
                isBusy = false;
            }
        }

        private void OnSelectedItem(object sender, NewslistArg e)
        {
            if (ItemSelected != null)
            {
                ItemSelected(sender, e);
            }
        }

        protected virtual void OnMoveScrollBar(object sender, int e)
        {

        }

        /// <summary>
        /// unKnow and NoResponse show the network-not-connected toast; Success and AllRepeat, as
        /// well as any result not listed, show nothing. The result is then recorded and the
        /// busy-reset timer restarted.
        /// </summary>
        protected virtual void OnQureCardListComplated(object sender, QureCardListResultArg e)
        {
            switch (e.result)
            {
                case (qureNewsResult.unKnow):
                case (qureNewsResult.NoResponse):
                    string tip = NS_CardTools.GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                    ShowTost(tip);
                    break;
                case (qureNewsResult.Success):
                    break;
                case (qureNewsResult.AllRepeat):
                    break;
            }
            lastQureResult = e.result;

            timer.Start();
        }

        /// <summary>
        /// Only removals for this page's flow are relayed, with null event args.
        /// </summary>
        protected virtual void OnItemRemoved(object sender, NewslistArg e)
        {
            if (e.flowId == m_flowId)
            {
                if (itemRemoved != null)
                {
                    itemRemoved(this, null);
                }
            }
        }

        /// <summary>
        /// Removes the four singleton handlers added in the constructor.
        /// </summary>
        public virtual void Dispose()
        {
            NewsItemslist.GetInstance().RemoveItemHandler -= OnItemRemoved;
            NewsItemslist.GetInstance().QureCardListComplated -= OnQureCardListComplated;
            NewsItemslist.GetInstance().MoveScrollBar -= OnMoveScrollBar;
            NewsItemslist.GetInstance().SelectedItemHandler -= OnSelectedItem;
        }


        public string GetFlowId()
        {
            return m_flowId;
        }



        /// <summary>
        /// Requires both a NewsItem parameter and an EMUI_Button as the original source, since the
        /// button becomes the popup's placement target; otherwise nothing happens.
        /// </summary>
        protected virtual void CommandBinding_XButtonClick(object sender, ExecutedRoutedEventArgs e)
        {
            NS_Controls.EMUI_Button senderBtn = e.OriginalSource as NS_Controls.EMUI_Button;
            NewsItem item = e.Parameter as NewsItem;
            if (item == null||senderBtn==null)
                return;
            ShowFeedbackPopup(item, senderBtn);

            CardData.sm_log.Info("itemXButtonClick show");
        }
        /// <summary>
        /// Reports the click using the subclass's index (-1 in this class), makes the item the
        /// singleton's current selection for this flow, then raises itemClicked.
        /// </summary>
        protected virtual void CommandBinding_NewsItemClick(object sender, ExecutedRoutedEventArgs e)
        {
            NewsItem item = e.Parameter as NewsItem;
            if (item == null)
            {
                return;
            }
            item.DataReportItemClick(datareport_currentpagId, datareport_moduleId, GetFlowId(), GetItemIndex(item.cardBindingData));
            NewsItemslist.GetInstance().SetCurSelected(m_flowId, item.cardBindingData);// add set curSeletect
            if (itemClicked != null)
            {
                itemClicked(sender, new ItemClickEventArgs
                {
                    itemData = item.cardBindingData
                });
            }
           
        }

        /// <summary>
        /// Drops the toast when no handler is assigned.
        /// </summary>
        public void ShowTost(string str)
        {
            if (showTostHandle != null)
            {
                showTostHandle(this, str);
            }
        }

        protected void OnPopupShowTost(object sender, string strTost)
        {
            ShowTost(strTost);
        }
    }
}
