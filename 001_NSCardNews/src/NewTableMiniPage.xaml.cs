/*
 * Shows the first few items of one news flow's shared collection in a compact card list, with a
 * feedback popup, a "no internet" placeholder and an error tip. The constructor points a
 * CollectionViewSource at the NewsItemslist singleton's collection for m_flowId and filters it by
 * position, so the list mirrors the leading showNewsItemCount entries. Loaded subscribes to that
 * collection's CollectionChanged so each change re-runs the filter and the placeholder check, and
 * Unloaded removes the subscription. Query results and removals arrive through base-class
 * overrides that switch between the list, the placeholder and the error tip.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using NS_Common;
using NS_Config;
using NS_Controls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace NS_CardNews
{
    /// <summary>
    /// NewTableMiniPage.xaml 的交互逻辑
    /// </summary>
    public partial class NewTableMiniPage : NewsListPageBase
    {
        /// <summary>
        /// Filtered view over the shared collection; ui_list binds to this, not to the raw
        /// collection.
        /// </summary>
        public ICollectionView Top3CollectionView => CollectionViewSource.View;
        /// <summary>
        /// Number of leading items the filter accepts: with 3, the item at index 2 is shown and the
        /// one at index 3 is not.
        /// </summary>
        protected readonly int showNewsItemCount = 3;
        public CollectionViewSource CollectionViewSource { get; } = new CollectionViewSource();


        /// <summary>
        /// m_flowId is stored before the view is built because both the source and the filter look
        /// up the flow's data by it.
        /// </summary>
        public NewTableMiniPage(string flowId)
        {
            m_flowId = flowId;

            InitializeComponent();
            EMUI_ListView.SetItemHeight(ui_list, double.NaN);

            // Any wheel scroll closes the feedback popup through the handler below.
            this.PreviewMouseWheel += NewTableMiniPage_PreviewMouseWheel;
            this.Loaded += NewTableMiniPage_Loaded;
            this.Unloaded += NewTableMiniPage_Unloaded;
            // Toast requests from the popup are relayed through OnPopupShowTost to the base
            // showTostHandle; Dispose removes this subscription.
            ui_ppp.showTostHandler += OnPopupShowTost;
            ui_ppp.setInCard();

            // The source is the live collection, so additions and removals reach the view without
            // copying.
            CollectionViewSource.Source = NewsItemslist.GetInstance().getNewsTabData(m_flowId).newsItemsDatas;

            // Accepts by position rather than content: the item's index is looked up in the
            // current collection on every evaluation. With five items, indexes 0, 1 and 2 pass; an
            // item not found gives -1 and is rejected.
            CollectionViewSource.Filter += (s, e) =>
            {
                var index = NewsItemslist.GetInstance().getNewsTabData(m_flowId).newsItemsDatas.IndexOf(e.Item as NewsItemsData);
                e.Accepted = index >= 0 && index < showNewsItemCount;
            };

            ui_list.ItemsSource = Top3CollectionView;
        }

        /// <summary>
        /// Sets the placeholder from the current count and subscribes to changes; removing before
        /// adding keeps a single subscription when Loaded fires again after an unload.
        /// </summary>
        private void NewTableMiniPage_Loaded(object sender, RoutedEventArgs e)
        {
            var newsDatas = NewsItemslist.GetInstance().getNewsTabData(m_flowId).newsItemsDatas;
            // With no collection there is nothing to watch, so no subscription is made.
            if (newsDatas == null)
            {
                return;
            }
            ShowNoInternet(newsDatas?.Count == 0);
            newsDatas.CollectionChanged -= NewsItemsDatas_CollectionChanged;
            newsDatas.CollectionChanged += NewsItemsDatas_CollectionChanged;
        }

        /// <summary>
        /// The position filter does not re-evaluate by itself, so Refresh is needed: without it an
        /// item pushed from index 2 to 3 by an insert would stay visible. An empty collection also
        /// shows the placeholder here.
        /// </summary>
        private void NewsItemsDatas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var newsDatas = sender as ObservableCollection<NewsItemsData>;
            if (newsDatas == null)
            {
                return;
            }
            ShowNoInternet(newsDatas?.Count == 0);
            CollectionViewSource.View.Refresh();
        }

        /// <summary>
        /// Undoes the subscriptions so the shared collection stops calling into an unloaded page.
        /// </summary>
        private void NewTableMiniPage_Unloaded(object sender, RoutedEventArgs e)
        {
            var newsDatas = NewsItemslist.GetInstance().getNewsTabData(m_flowId).newsItemsDatas;
            newsDatas.CollectionChanged -= NewsItemsDatas_CollectionChanged;
            this.PreviewMouseWheel -= NewTableMiniPage_PreviewMouseWheel;
        }

        private void NewTableMiniPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ui_ppp.IsOpen = false;
        }

        /// <summary>
        /// Index within the filtered list, so a shown item gives 0 to 2 and any other item gives
        /// -1; used for click and feedback reports.
        /// </summary>
        public override int GetItemIndex(NewsItemsData data)
        {
            return ui_list.Items.IndexOf(data);
        }

        /// <summary>
        /// First visible item, or null when the list is missing or empty; used as a fallback for
        /// "ShowMore".
        /// </summary>
        public NewsItemsData GetCurrentFirst()
        {
            if (ui_list == null || ui_list.Items.Count == 0)
            {
                return null;
            }

            return ui_list.Items[0] as NewsItemsData;
        }

        /// <summary>
        /// Opens the popup anchored at the clicked button, carrying the item's visible index and
        /// the page, module and flow ids for reporting.
        /// </summary>
        protected override void ShowFeedbackPopup(NewsItem item, UIElement placmentTarget)
        {
            ui_ppp.Show(item, placmentTarget, new NewsItemDataReportInfo
            {
                index = GetItemIndex(item.cardBindingData),
                flowId = GetFlowId(),
                pageId = datareport_currentpagId,
                moduleId = datareport_moduleId
            });
        }

        /// <summary>
        /// A NewsItem parameter goes to the base handler, which reports, selects and raises
        /// itemClicked; any other parameter is treated as a string command.
        /// </summary>
        protected override void CommandBinding_NewsItemClick(object sender, ExecutedRoutedEventArgs e)
        {

            NewsItem item = e.Parameter as NewsItem;
            if (item is NewsItem)
            {

                base.CommandBinding_NewsItemClick(sender, e);
                return;
            }

            // "ShowMore" opens the singleton's current selection for this flow. If none exists, it
            // falls back to the first visible item, then the first item in the collection; First()
            // throws on an empty collection, which becomes null and ends the command without
            // raising itemClicked. A fallback item is stored as the current selection first.
            if (e.Parameter.Equals("ShowMore"))
            {
                var item_data = NewsItemslist.GetInstance().GetCurSelect(m_flowId);
                if (item_data == null)
                {
                    item_data = GetCurrentFirst();
                    if (item_data == null)
                    {
                        try
                        {
                            item_data = NewsItemslist.GetInstance().getNewsTabData(m_flowId).newsItemsDatas.First();
                        }
                        catch
                        {
                            item_data = null;
                        }
                    }
                    if (item_data == null)
                    {
                        return;
                    }
                    NewsItemslist.GetInstance().SetCurSelected(m_flowId, item_data);
                }

                if (itemClicked != null)
                {
                    itemClicked(sender, new ItemClickEventArgs
                    {
                        itemData = item_data
                    });
                }

            }
            else if (e.Parameter.Equals("ClickToRefresh"))
            {
                // Asks the singleton to re-query in Refresh mode; the outcome returns through
                // OnQureCardListComplated.
                NewsItemslist.GetInstance().QureCardList(m_flowId, QureCardListMode.Refresh, false);
            }

        }

        /// <summary>
        /// The base releases the singleton subscriptions; the page then detaches its list from the
        /// shared view and drops the popup toast relay.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ui_list.ItemsSource = null;
            ui_ppp.showTostHandler -= OnPopupShowTost;
        }

        /// <summary>
        /// Always restores the normal area first, which hides the error tip. It returns early when
        /// the placeholder already matches the request, judged by the image's visibility. Hidden
        /// rather than Collapsed keeps the list and button's layout space.
        /// </summary>
        public void ShowNoInternet(bool isShow)
        {
            if (!ui_normal.IsVisible)
            {
                ShowErro(false);
            }
            if (isShow == IsNoInternet())
            {
                return;
            }
            if (isShow)
            {
                ui_noInterImage.Visibility = Visibility.Visible;
                ui_moreBtn.Visibility = Visibility.Hidden;
                ui_list.Visibility = Visibility.Hidden;
            }
            else
            {
                ui_noInterImage.Visibility = Visibility.Hidden;
                ui_moreBtn.Visibility = Visibility.Visible;
                ui_list.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Swaps between the normal content area and the error tip.
        /// </summary>
        public void ShowErro(bool isShow)
        {
            if (isShow)
            {
                ui_normal.Visibility = Visibility.Hidden;
                ui_erroTip.Visibility = Visibility.Visible;
            }
            else
            {
                ui_normal.Visibility = Visibility.Visible;
                ui_erroTip.Visibility = Visibility.Hidden;
            }
        }
        public bool IsNoInternet()
        {
            return ui_noInterImage.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// After the base toast and timer restart: Success clears the placeholder, NoResponse shows
        /// it only when nothing is cached for the flow, and NoNews with one specific error code
        /// shows the unsupported-country tip.
        /// </summary>
        protected override void OnQureCardListComplated(object sender, QureCardListResultArg e)
        {
            base.OnQureCardListComplated(sender, e);
            if (e.result == qureNewsResult.Success)
            {
                ShowNoInternet(false);
            }
            if (e.result == qureNewsResult.NoResponse && NewsItemslist.GetInstance().getNewsTabData(GetFlowId()).newsItemsDatas.Count == 0)
            {
                ShowNoInternet(true);
            }
            if (e.result == qureNewsResult.NoNews)
            {
                if (e.errocode == "0200700003")
                {
                    // A resource reference keeps the tip bound to the key, so it follows later
                    // changes to that resource.
                    ui_erroTip.SetResourceReference(TextBlock.TextProperty, "IDS_News_UnsupportedCountry");
                    ShowErro(true);
                }
            }
        }

        /// <summary>
        /// After the base relays the removal, an emptied collection for this page's flow switches
        /// to the placeholder.
        /// </summary>
        protected override void OnItemRemoved(object sender, NewslistArg e)
        {
            base.OnItemRemoved(sender, e);
            if (NewsItemslist.GetInstance().getNewsTabData(GetFlowId()).newsItemsDatas.Count == 0)
            {
                ShowNoInternet(true);
            }
        }
    }
}
