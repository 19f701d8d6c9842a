/*
 * Shows a single card view over the HotTopicViewModel singleton. The private constructor binds the
 * view model as DataContext, subscribes to its status changes and then shows the current status.
 * Loading the card starts the view model, and a tab change or a refresh queries the data for the
 * selected tab, whose index is cast to HotTopicTabs.
 */
using DllCardHotTopic.ViewModel;
using NS_Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DllCardHotTopic.View
{
    /// <summary>
    /// Hot search card: the word list and the real-time list of HotTopicViewModel, one tab each.
    /// </summary>
    public partial class CardHotTopic : Card
    {
        private static CardHotTopic sm_instance = null;

        private HotTopicViewModel m_vm = HotTopicViewModel.GetInstance();

        public static CardHotTopic GetInstance()
        {
            // The card is created on the first call, and every later call returns the same
            // instance, so a CardType set by one caller is seen by all.
            if (sm_instance == null)
            {
                sm_instance = new CardHotTopic();
            }
            return sm_instance;
        }

        private CardHotTopic()
        {
            InitializeComponent();
            m_cardID = "Intelligent_topsearch_pc";
            DataContext = m_vm;
            m_vm.CurrentStatusChanged += onCurrentStatusChanged;
            // The subscription only reports later changes, so the status the view model already
            // holds is shown here.
            showStatus(m_vm.CurrentStatus);
        }

        private void onThisLoaded(object sender, RoutedEventArgs e)
        {
            m_vm.TryRunning();
        }

        private void onTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested inside the tabs, so only a change
            // whose source is ui_tabs itself starts a query.
            if (e.OriginalSource == ui_tabs)
            {
                m_vm.QureData((HotTopicTabs)ui_tabs.SelectedIndex);
            }
        }

        private void onCurrentStatusChanged(object sender, Status status)
        {
            // The status can change away from the UI thread, so the update is posted to the
            // dispatcher.
            Dispatcher.BeginInvoke(new Action(() => showStatus(status)));
        }

        private void showStatus(Status status)
        {
            // At most one of the loading indicator, the refresh button and the tabs is visible:
            // Loading shows the indicator, Innetworked the refresh button and Running the tabs,
            // and any other status hides all three.
            ui_loading.Visibility = status == Status.Loading ? Visibility.Visible : Visibility.Collapsed;
            EMUI_Loading.SetIsRunning(ui_loading, status == Status.Loading);
            ui_refresh.Visibility = status == Status.Innetworked ? Visibility.Visible : Visibility.Collapsed;
            ui_tabs.Visibility = status == Status.Running ? Visibility.Visible : Visibility.Collapsed;
        }

        public override bool RefreshData()
        {
            // Passes true as the extra argument, unlike a tab change, then clears IsRefreshing as
            // soon as the call returns and always reports true.
            m_vm.QureData((HotTopicTabs)ui_tabs.SelectedIndex, true);
            IsRefreshing = false;
            return true;
        }
    }
}
