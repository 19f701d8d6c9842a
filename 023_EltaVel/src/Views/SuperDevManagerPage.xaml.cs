/*
 * Hosts one of two pre-built child pages in pageContent and switches between them when events
 * arrive from the shared Prism event aggregator. The constructor starts the device data exchange
 * and initializes the planets view model before it builds any page. It then shows the search page
 * first and subscribes SwitchPage and ShowPlanetsView on the UI thread. Because
 * keepSubscriberReferenceAlive is true, the aggregator holds strong references, so this page stays
 * subscribed for as long as the aggregator lives. SwitchPage changes content only when the
 * requested page is not already shown.
 */
using EltaVel.Common;
using EltaVel.ViewModels;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Events;
using System.Windows.Controls;

namespace EltaVel.Views
{
    /// <summary>
    /// Page shown in "SuperDeviceRegion": starts the device pump and the planets set, shows the search
    /// page or the device list page, and opens the planets window.
    /// </summary>
    public partial class SuperDevManagerPage : UserControl
    {
        /// <summary>
        /// Both pages are built once and kept, so switching back and forth reuses the same
        /// instances along with their state.
        /// </summary>
        private readonly SuperDevLoginSearchPage searchPage;
        private readonly FirstClassDevListPage devListPage;
        private readonly PlanetsView planetsView;

        public SuperDevManagerPage()
        {
            InitializeComponent();
            Logger.Warn("SuperDevManagerPage ctor", "SuperDevManagerPage");

            SuperDevDataExchange.GetInstance.Start();
            PlanetsSetVM.GetInstance().Init();

            searchPage = new SuperDevLoginSearchPage();
            devListPage = new FirstClassDevListPage();
            devListPage.DataContext = new FirstClassDevListPageViewModel();
            pageContent.Content = searchPage;

            planetsView = new PlanetsView();
            // Runs once here, before any StartPlanetsFormEvent can reach ShowPlanetsView and show
            // the window.
            planetsView.ReceiveEventDeclare();

            var eventAggregator = Singleton<EventAggregatorRepository>.GetInstance.eventAggregator;
            eventAggregator.GetEvent<UpdateFirstClassEvent>().Subscribe(SwitchPage, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<StartPlanetsFormEvent>().Subscribe(ShowPlanetsView, ThreadOption.UIThread, true);
        }

        private void SwitchPage(UpdateFirstClassActions action)
        {
            Logger.Debug("SuperDevManagerPage SwitchPage action:" + action, "SwitchPage");
            // The reference check skips a reassignment when the page is already shown. Any other
            // action value leaves the content unchanged.
            if (action == UpdateFirstClassActions.SWITCH_DEVLIST_SHOW_PAGE && pageContent.Content != devListPage)
            {
                pageContent.Content = devListPage;
            }
            else if (action == UpdateFirstClassActions.REMOVE_SWITCVH_SEARCH_PAGE && pageContent.Content != searchPage)
            {
                // The list page hides its tips button before it is swapped out for the search
                // page.
                devListPage.SwitchPageHideTipsButton();
                pageContent.Content = searchPage;
            }
        }

        /// <summary>
        /// The bool payload is ignored. Every event shows and activates the same window instance.
        /// </summary>
        private void ShowPlanetsView(bool state)
        {
            Logger.Debug("SuperDevManagerPage ShowPlanetsView", "ShowPlanetsView");
            // These flags are set before Show, while IsPlanetViewShowed is set only after Show
            // returns.
            planetsView.checkPlanetsActived = true;
            DevFindManager.GetInstance().ControlPlanetsOpen = true;
            planetsView.Show();
            planetsView.IsPlanetViewShowed = true;
            planetsView.Activate();
        }
    }
}
