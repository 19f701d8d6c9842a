/*
 * Wires the main window up once it loads. The device-service client wrapper, set in the public
 * field beforehand, is handed to the client manager, the super-device list, the tool set and the
 * device-card set, and then Prism runs with this window as its shell. Local status flows one way:
 * tool delegates, aggregator events and page delegates end in SetLocalStatus, which stores the
 * value in localSupportSetVM. Visibility changes go both to DevFindManager and out as a
 * FeatureCardVisibleEvent, and aggregator events can show, hide or shut down the window.
 */
using BelvaRel.Util;
using HwMdcClientW;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using System;
using System.Windows;
using VelveNia.Core;
using VelveNia.Utils;
using VelveNia.ViewModels;
using ZalneLio.Common;
using ZalneLio.ViewModels;
using DevFindManager = EltaVel.ViewModels.DevFindManager;

namespace VelveNia
{
    /// <summary>
    /// The main window: starts the device-service managers, the super-device list, the tool bars and
    /// the accessory cards, keeps the local status, and hosts the regions the modules fill.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Must be set before the window loads: MainWindowLoaded hands it to the client manager,
        /// the super-device set, the tool set and the device-card set, and OpenPCmanagerMyphone
        /// calls through it.
        /// </summary>
        public HwMdcClientWraper hwMdcClientWraper;

        public ChangeVM messageSender;

        private ToolSetVM toolSetVM;

        private DevCardSetVM devCardSetVM;

        private readonly EltaVel.Common.LocalSupportSetVM localSupportSetVM = new EltaVel.Common.LocalSupportSetVM();

        public MainWindow()
        {
            InitializeComponent();
            // Each show or hide reports the pair ("mainWindow", IsVisible) to DevFindManager, then
            // the next handler, added after it, publishes the same visibility to the aggregator.
            IsVisibleChanged += (sender, e) => DevFindManager.GetInstance().RefreshRef(new System.Collections.Generic.KeyValuePair<string, bool>("mainWindow", IsVisible));
            IsVisibleChanged += (sender, e) => PublishVisible();
        }

        private void PublishVisible()
        {
            // Published under the featureId "MainWindow"; a Prism event keeps no last value, so
            // only subscribers registered at this moment receive it.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<FeatureCardVisibleEvent>().Publish(new FeatureCardVisibleEventStruct
            {
                featureId = "MainWindow",
                isVisible = IsVisible
            });
        }

        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Warn("[MainWindow] start", "MainWindowLoaded");
            ClientMgr.GetInstance.Init(hwMdcClientWraper);
            DevMgr.GetInstance.Init();
            DevCardMgr.GetInstance.Init();
            SystemEnvironmentMgr.GetInstance.Init();

            SuperDevSetVM devSet = SuperDevSetVM.GetInstance();
            // Fresh collections are assigned before Start, and SuperDevList is bound to the list
            // box only after being replaced, so the box shows the same collection that
            // ComputeLocalStatus counts.
            devSet.DevList = new SuperDevVMCollection();
            devSet.SuperDevList = new SuperDevVMCollection();
            devSet.SetParent(this);
            DevFindManager.GetInstance().InitMainTimer();
            DevFindManager.GetInstance().InitDeputyTimer();
            devSet.Start(hwMdcClientWraper);
            superDevMainPage.lbDevlist.ItemsSource = devSet.SuperDevList;
            InitSuperDevPages(devSet);

            // Gets this window's Hide method as a callback.
            toolSetVM = new ToolSetVM(hwMdcClientWraper, Hide);
            // The three status delegates are assigned before Init runs, so any call they make from
            // Init onward recomputes the local status.
            toolSetVM.HWAccountVMTool.delegateUpdateLocalStatus = UpdateLocalStatus;
            toolSetVM.BlueToothVMTool.delegateUpdateLocalStatus = UpdateLocalStatus;
            toolSetVM.WifiVMTool.delegateUpdateLocalStatus = UpdateLocalStatus;
            toolSetVM.Init();
            quickButtonPage.DataContext = toolSetVM;

            devCardSetVM = new DevCardSetVM(hwMdcClientWraper, Dispatcher);
            devCardSetVM.Init();
            cardSetView.DataContext = devCardSetVM;

            // Subscribing only after toolSetVM exists matters: the ToolStateEvent and refresh
            // handlers end in ComputeLocalStatus, which reads toolSetVM's tools.
            SubscribeEvents();

            ShellBootstrapper bootstrapper = new ShellBootstrapper(this);
            // Run builds the container and module catalog, uses this window as the shell and loads
            // the modules; the Resolve call below needs that container.
            bootstrapper.Run();
            // The cards subscribe when their regions load, after this handler; the first show was published before that.
            Dispatcher.InvokeAsync(PublishVisible, System.Windows.Threading.DispatcherPriority.Loaded);
            toolSetView.DataContext = bootstrapper.Container.Resolve<ToolSetViewModel>();
            // A Loaded event that has already fired won't reach a handler attached now, so
            // ViewLoadedEvent is published right away; otherwise publishing waits for Loaded.
            if (toolSetView.IsLoaded)
            {
                PublishToolViewLoaded(toolSetView, null);
            }
            else
            {
                toolSetView.Loaded += PublishToolViewLoaded;
            }

            // Queued on the dispatcher, so the status is computed after this handler returns.
            RefreshLocalStatus();
        }

        private void PublishToolViewLoaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself so ViewLoadedEvent goes out once per attach; removing a handler that
            // was never added, as on the direct call, does nothing.
            toolSetView.Loaded -= PublishToolViewLoaded;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ViewLoadedEvent>().Publish(true);
        }

        private void InitSuperDevPages(SuperDevSetVM devSet)
        {
            superDevLoginSearchPage.SetSuperDevSetVM(devSet);
            // A getter closure, so the page reads the field's value at call time rather than a
            // copy taken here.
            superDevLoginSearchPage.delegateGetLocalStatus = () => localSupportSetVM.LocalStatus;
            superDevLoginSearchPage.delegateSetLocalStatus = SetLocalStatus;
            superDevLoginSearchPage.delegateRefreshLocalStatus = RefreshLocalStatus;
            superDevLoginSearchPage.delegateDragUpHWAccountUI = DragUpHWAccountUI;
            superDevLoginSearchPage.delegateOpenWifiAndBlt = OpenWifiAndBlt;
            superDevLoginSearchPage.startPlanetsConnect = StartPlanets;
            superDevLoginSearchPage.openPCmanagerMyphone = OpenPCmanagerMyphone;
            superDevMainPage.startPlanetsConnect = StartPlanets;
            superDevMainPage.openPCmanagerMyphone = OpenPCmanagerMyphone;
        }

        private void SubscribeEvents()
        {
            IEventAggregator eventAggregator = Singleton<EventAggregatorRepository>.GetInstance.eventAggregator;
            // Every subscription runs on the UI thread and keeps a strong reference, so the lambda
            // handlers stay alive without being stored anywhere else.
            eventAggregator.GetEvent<MainWindowRefreshLocalStatusEvent>().Subscribe(state => RefreshLocalStatus(), ThreadOption.UIThread, true);
            eventAggregator.GetEvent<MainWindowDragUpHWAccountUIEvent>().Subscribe(state => DragUpHWAccountUI(), ThreadOption.UIThread, true);
            eventAggregator.GetEvent<MainWindowOpenWifiAndBltEvent>().Subscribe(state => OpenWifiAndBlt(), ThreadOption.UIThread, true);
            eventAggregator.GetEvent<SuperDevSetLocalStatusEvent>().Subscribe(SetLocalStatus, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<ToolStateEvent>().Subscribe(state => UpdateLocalStatus(), ThreadOption.UIThread, true);
            eventAggregator.GetEvent<OpenUIEvent>().Subscribe(para => ShowMainWindow(), ThreadOption.UIThread, true);
            eventAggregator.GetEvent<UIShowEvent>().Subscribe(OnUIShow, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<UIExitEvent>().Subscribe(OnUIExit, ThreadOption.UIThread, true);
        }

        public void SwitchSuperDevMainPage()
        {
            superDevLoginSearchPage.Visibility = Visibility.Collapsed;
            superDevMainPage.Visibility = Visibility.Visible;
        }

        public void SwitchSuperDevSearchPage()
        {
            superDevMainPage.SwitchPageHideTipsButton();
            superDevMainPage.Visibility = Visibility.Collapsed;
            superDevLoginSearchPage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Back on the search page, its search animation follows whether a search still runs.
        /// </summary>
        public void RevertAnimation()
        {
            superDevLoginSearchPage.FoundDevRefresh(DevFindManager.GetInstance().DevFindIsOpen);
        }

        /// <summary>
        /// Recomputes the status from account, Wi-Fi, Bluetooth, the device list and discovery.
        /// </summary>
        public void UpdateLocalStatus()
        {
            // InvokeAsync lets any thread call this, and the status is computed when the
            // dispatcher runs the action; RefreshLocalStatus does the same.
            Dispatcher.InvokeAsync(() => SetLocalStatus(ComputeLocalStatus()));
        }

        public void RefreshLocalStatus()
        {
            Dispatcher.InvokeAsync(() => SetLocalStatus(ComputeLocalStatus()));
        }

        private LocalStatus ComputeLocalStatus()
        {
            // Only an extended state of exactly 1 counts as on: with Wi-Fi at 1 and Bluetooth at
            // 2, the rule receives true and false for them.
            return LocalStatusRule.Compute(toolSetVM.HWAccountVMTool.IsEnabled, toolSetVM.WifiVMTool.WifiExtState == 1,
                toolSetVM.BlueToothVMTool.BlueToothExtState == 1, SuperDevSetVM.GetInstance().SuperDevList.Count > 0,
                DevFindManager.GetInstance().DevFindIsOpen);
        }

        private void SetLocalStatus(LocalStatus localStatus)
        {
            Logger.Debug("local status: " + localStatus, "SetLocalStatus");
            localSupportSetVM.LocalStatus = localStatus;
        }

        private void DragUpHWAccountUI()
        {
            toolSetVM.HWAccountVMTool.OnToolClick();
        }

        private void OpenWifiAndBlt()
        {
            // Only a radio whose state isn't 1 gets a click; one already at 1 receives none.
            if (toolSetVM.WifiVMTool.WifiExtState != 1)
            {
                toolSetVM.WifiVMTool.OnToolClick();
            }
            if (toolSetVM.BlueToothVMTool.BlueToothExtState != 1)
            {
                toolSetVM.BlueToothVMTool.OnToolClick();
            }
        }

        private void StartPlanets()
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<StartPlanetsFormEvent>().Publish(false);
        }

        private void OpenPCmanagerMyphone()
        {
            hwMdcClientWraper.LaunchHwPcMgrPage("para /phone /connect");
        }

        private void ShowMainWindow()
        {
            Show();
            Activate();
        }

        private void OnUIShow(UIShowParam param)
        {
            if (param.uiVisible)
            {
                ShowMainWindow();
            }
            else
            {
                Hide();
            }
        }

        private void OnUIExit(bool exit)
        {
            // Aggregator events are disposed before the application shuts down, whatever the bool
            // payload.
            App.DisposeEvent();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Prism start-up for this window: the modules go into the catalog and the window's regions
        /// get the region manager.
        /// </summary>
        private class ShellBootstrapper : PrismBootstrapper
        {
            private readonly MainWindow shell;

            public ShellBootstrapper(MainWindow window)
            {
                shell = window;
            }

            /// <summary>
            /// Returning the existing window makes Prism attach its regions to it instead of
            /// creating a new shell.
            /// </summary>
            protected override DependencyObject CreateShell()
            {
                return shell;
            }

            protected override void RegisterTypes(IContainerRegistry containerRegistry)
            {
            }

            /// <summary>
            /// The modules go into the catalog in this order, then ExternalTool adds its own
            /// entries to the same catalog.
            /// </summary>
            protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
            {
                moduleCatalog.AddModule<EltaVel.SuperDeviceModule>();
                moduleCatalog.AddModule<FeatureCards.FeatureCardsModule>();
                moduleCatalog.AddModule<SmartSound.SmartSoundModule>();
                moduleCatalog.AddModule<SmartCamera.SmartCameraModule>();
                moduleCatalog.AddModule<EyeProtect.EyeProtectModule>();
                Singleton<ExternalTool>.GetInstance.ConfigureModuleCatalog(moduleCatalog);
            }
        }
    }
}
