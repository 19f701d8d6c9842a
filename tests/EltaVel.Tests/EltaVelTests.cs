/*
 * Drives the device-exchange layer through the shared Prism event aggregator. Device notices
 * passed to SuperDevDataExchange.DealInfo are checked for the SuperDevMsgChangeEvent and
 * DevControlResultEvent they republish. DevFindManager tests check that discovery opens only while
 * a window asks for it and closes when either search timer runs out. DataReporter tests read back
 * the report lines written to the file named by STANDIN_TRACE. The exchange tests share singletons
 * and one bus, so each filters on its own device id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using EltaVel;
using EltaVel.Common;
using EltaVel.ViewModels;
using HwMdcClientW;
using Prism.Events;
using VelveNia.Core;
using Xunit;

namespace EltaVel.Tests
{
    public class SuperDevDataExchangeTests
    {
        private static IEventAggregator Bus => EventAggregatorRepository.GetInstance.eventAggregator;

        /// <summary>
        /// Subscribes on the publisher thread with keepSubscriberReferenceAlive set to true. The
        /// list therefore fills synchronously during the publish and isn't lost to garbage
        /// collection. The filter keeps out notices from other tests.
        /// </summary>
        private static List<T> Collect<TEvent, T>(Predicate<T> filter) where TEvent : PubSubEvent<T>, new()
        {
            var received = new List<T>();
            Bus.GetEvent<TEvent>().Subscribe(received.Add, ThreadOption.PublisherThread, true, filter);
            return received;
        }

        /// <summary>
        /// A known version capability makes the device trusted whatever its own trust state is, and
        /// the undefined capability 99 leaves it untrusted even when the device reports itself
        /// trusted.
        /// </summary>
        [Theory]
        [InlineData("find-1", DevTrustStateW.DEVICE_TRUSTED, VersionCapabilityInfoW.VERSION_SUPPORT_BY_ALL, true)]
        [InlineData("find-2", DevTrustStateW.DEVICE_NOT_TRUSTED, VersionCapabilityInfoW.VERSION_SUPPORT_BY_NONE, true)]
        [InlineData("find-3", DevTrustStateW.DEVICE_TRUSTED, (VersionCapabilityInfoW)99, false)]
        public void FoundDeviceReachesTheUiWithItsTrust(string devId, DevTrustStateW trust, VersionCapabilityInfoW version, bool isTrust)
        {
            var info = new DeviceInfoW();
            info.SetDevId(devId);
            info.SetDevName("Device " + devId);
            var device = new MdcDeviceW();
            device.SetDevBaseInfo(info);
            device.SetTrustState(trust);
            device.SetVersionCapability(version);
            var received = Collect<SuperDevMsgChangeEvent, SuperDevMsgInfo>(m => m.superDevEventsType == SuperDevEventsType.DEV_FIND && m.mdcDevice.GetDevBaseInfo().GetDevId() == devId);

            SuperDevDataExchange.GetInstance.DealInfo(new DevBaseEvent { type = DevEventType.DEV_FIND, device = device });

            // Exactly one notice must arrive, and it must carry the expected flag.
            Assert.Equal(new[] { isTrust }, received.ConvertAll(m => m.isTrust));
        }

        [Fact]
        public void DeviceTheServiceFindsWithItsVersionIsTrusted()
        {
            // The service reads its device entries from this variable; this entry ends with the
            // version capability that the trust decision uses.
            Environment.SetEnvironmentVariable("MDC_SERVICE_DEVICES", "tv-9,Living Room,156,,VERSION_SUPPORT_BY_ALL");
            ClientMgr.GetInstance.Init(HwMdcClientWraper.Create(IntPtr.Zero));
            DevMgr.GetInstance.Init();
            var found = new BlockingCollection<DevBaseEvent>();
            // Catches the raw DEV_FIND notice before the exchange handles it, so the test can pass
            // it to DealInfo itself.
            Bus.GetEvent<DevNotifyEvent>().Subscribe(found.Add, ThreadOption.PublisherThread, true, e => e.type == DevEventType.DEV_FIND && e.device.GetDevBaseInfo().GetDevId() == "tv-9");
            var received = Collect<SuperDevMsgChangeEvent, SuperDevMsgInfo>(m => m.superDevEventsType == SuperDevEventsType.DEV_FIND && m.mdcDevice.GetDevBaseInfo().GetDevId() == "tv-9");

            SuperDevDataExchange.GetInstance.StartFindDev("FIND_NEW_DEVICE");
            // The notice can arrive asynchronously, so the test waits up to five seconds for it.
            Assert.True(found.TryTake(out DevBaseEvent find, TimeSpan.FromSeconds(5)));
            // What the exchange's worker thread (Start, WPF-bound) does with each queued notice.
            SuperDevDataExchange.GetInstance.DealInfo(find);

            Assert.Equal(new[] { true }, received.ConvertAll(m => m.isTrust));
        }

        /// <summary>
        /// Both features send exactly one feature-change notice. Only WIRELESS_DISPLAY also
        /// republishes a DevControlResultEvent, and the ext info text "2007" arrives there as
        /// retCode 2007.
        /// </summary>
        [Theory]
        [InlineData("feature-1", DevFeatureW.WIRELESS_DISPLAY, 1)]
        [InlineData("feature-2", DevFeatureW.HARMONY_DELIVER, 0)]
        public void FeatureResultCodeIsRepublishedExceptForTriggerFeatures(string devId, DevFeatureW feature, int results)
        {
            var states = Collect<SuperDevMsgChangeEvent, SuperDevMsgInfo>(m => m.superDevEventsType == SuperDevEventsType.DEV_FEATURE_CAHNGE && m.devId == devId);
            var codes = Collect<DevControlResultEvent, DevControlResult>(r => r.devId == devId);

            SuperDevDataExchange.GetInstance.DealInfo(new DevBaseEvent
            {
                type = DevEventType.DEVICE_FEATURE_STATE_TYPE,
                devId = devId,
                devFeatureStateInfo = new DevFeatureStateInfoW(feature, FeatureStateW.ENABLED, "2007")
            });

            Assert.Single(states);
            Assert.Equal(results, codes.Count);
            Assert.All(codes, r => Assert.Equal(2007, r.retCode));
        }
    }

    public class DevFindManagerTests
    {
        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, true, true)]
        [InlineData(false, false, false)]
        public void DiscoveryOpensOnlyWhileAWindowWantsIt(bool mainWindow, bool planets, bool open)
        {
            // Because this is the shared instance, the test first opens discovery with the main
            // window wanted, then withdraws it to reach a known closed state.
            var manager = DevFindManager.GetInstance();
            manager.RefreshRef(new KeyValuePair<string, bool>("mainWindow", true));
            manager.OpenDevFind();
            manager.RefreshRef(new KeyValuePair<string, bool>("mainWindow", false));
            Assert.False(manager.DevFindIsOpen);

            // Either the main window or ControlPlanetsOpen alone is enough to open discovery; with
            // neither, it stays closed.
            manager.RefreshRef(new KeyValuePair<string, bool>("mainWindow", mainWindow));
            manager.ControlPlanetsOpen = planets;
            manager.OpenDevFind();

            Assert.Equal(open, manager.DevFindIsOpen);
            // Both requests are withdrawn so the shared instance is left closed for later tests.
            manager.RefreshRef(new KeyValuePair<string, bool>("mainWindow", false));
            manager.ControlPlanetsOpen = false;
        }

        [Theory]
        [InlineData("mainFindDevTimer")]
        [InlineData("deputyFindDevTimer")]
        public void SearchStopsWhenItsTimerRunsOut(string timerField)
        {
            // A manager made on this thread, so its timers tick on the dispatcher this test runs.
            var manager = new DevFindManager();
            // Both timers are created before opening and resetting, so the reflected field below
            // exists whichever timer the row names.
            manager.InitMainTimer();
            manager.InitDeputyTimer();
            manager.RefreshRef(new KeyValuePair<string, bool>("mainWindow", true));
            manager.OpenDevFind();
            manager.ClickResetTimer();
            Assert.True(manager.DevFindIsOpen);

            // The 10- and 1-minute intervals, shortened.
            var timer = (DispatcherTimer)typeof(DevFindManager).GetField(timerField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            // Changing Interval on a running DispatcherTimer restarts it with the new length, so
            // the search should end after about 50 ms.
            timer.Interval = TimeSpan.FromMilliseconds(50);
            var frame = new DispatcherFrame();
            // The frame keeps pumping while the reported ability is true and stops at the first
            // false, which is when the search closes.
            manager.DevFindAbilityChanged += state => frame.Continue = state;
            // A 10-second limit ends the pump if the search never closes, so the assertion fails
            // instead of the test hanging.
            var deadline = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            deadline.Tick += (sender, e) => frame.Continue = false;
            deadline.Start();
            // Runs this thread's dispatcher until one of the two handlers clears Continue.
            Dispatcher.PushFrame(frame);
            deadline.Stop();

            Assert.False(manager.DevFindIsOpen);
            manager.RefreshRef(new KeyValuePair<string, bool>("mainWindow", false));
        }
    }

    public class DataReporterTests
    {
        [Fact]
        public void ReportsGoOutUnderTheirEventIds()
        {
            // Each report is written as one line to the file named by STANDIN_TRACE. The variable
            // is cleared in finally so that later reports don't go there.
            string trace = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("STANDIN_TRACE", trace);
            try
            {
                DataReporter.StartFunc("Planets");
                DataReporter.ConnectDevice("cast", "drag", "planet");
                DataReporter.ClickFaq();
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
            }

            // Lines appear in call order, each an event id followed by key=value pairs; ClickFaq's
            // report carries Type=Planet.
            Assert.Equal(new[]
            {
                "hievent 648000005 function=Planets",
                "hievent 648000008 DeFeatureType=cast OperationMethod=drag TriggerPosition=planet",
                "hievent 992616005 Type=Planet",
            }, File.ReadAllLines(trace));
        }
    }
}
