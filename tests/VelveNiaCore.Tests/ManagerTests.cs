/*
 * Integration tests of the VelveNia core managers over an MDC client whose devices, tools and
 * cards come from the MDC_SERVICE_* environment variables. The ManagersStarted fixture starts the
 * client and managers once for the class. Each test then publishes a command or notice on the
 * Prism bus, or calls a manager directly, and waits through Collect and Next for what the managers
 * publish back. Many tests first publish DevFindSwitchEvent "FIND_NEW_DEVICE" so the configured
 * devices are discovered before they are addressed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using HwMdcClientW;
using Prism.Events;
using VelveNia;
using VelveNia.Core;
using Xunit;

namespace VelveNiaCore.Tests
{
    /// <summary>
    /// Starts the managers once, in the order the shell is meant to, over the 035 service stand-in.
    /// </summary>
    public class ManagersStarted
    {
        /// <summary>
        /// The variable must be set before ClientMgr.Init, and the client must exist before the
        /// managers start.
        /// </summary>
        public ManagersStarted()
        {
            // Entries are separated by ';', with fields id, name, type and feature. "pad-1" named
            // "My Pad" is what FoundDeviceIsPublishedAsFind expects.
            Environment.SetEnvironmentVariable("MDC_SERVICE_DEVICES", "phone-1,My Phone,DEV_TYPE_PHONE,DEV_FEATURE_CAST;pad-1,My Pad,DEV_TYPE_PAD,DEV_FEATURE_PAD_CAST");
            ClientMgr.GetInstance.Init(HwMdcClientWraper.Create(IntPtr.Zero));
            DevMgr.GetInstance.Init();
            DevCardMgr.GetInstance.Init();
            SystemEnvironmentMgr.GetInstance.Init();
        }
    }

    public class ManagerTests : IClassFixture<ManagersStarted>
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        private static IEventAggregator Bus => EventAggregatorRepository.GetInstance.eventAggregator;

        private static BlockingCollection<T> Collect<TEvent, T>(Predicate<T> filter) where TEvent : PubSubEvent<T>, new()
        {
            var received = new BlockingCollection<T>();
            Bus.GetEvent<TEvent>().Subscribe(received.Add, ThreadOption.PublisherThread, true, filter);
            return received;
        }

        /// <summary>
        /// Fails with a message after Wait instead of blocking forever when nothing arrives.
        /// </summary>
        private static T Next<T>(BlockingCollection<T> received)
        {
            T item;
            Assert.True(received.TryTake(out item, Wait), "nothing published on the bus");
            return item;
        }

        /// <summary>
        /// Connecting a found device returns 0 with CLOUD_STORAGE/ENABLED and an empty devId. An
        /// unknown id returns the not-exist error and echoes the id. ENABLE_FEATURE and CastMode
        /// echo the requested cast feature and state.
        /// </summary>
        [Theory]
        [InlineData(DevControlCmdW.CONNECT, "phone-1", 0, DevFeatureW.CLOUD_STORAGE, FeatureStateW.ENABLED, "")]
        [InlineData(DevControlCmdW.CONNECT, "never-found", (int)MdcError.MDC_COMMON_ERR_OBJ_NOT_EXIST, DevFeatureW.CLOUD_STORAGE, FeatureStateW.ENABLED, "never-found")]
        [InlineData(DevControlCmdW.ENABLE_FEATURE, "phone-1", 0, DevFeatureW.DEV_FEATURE_CAST, FeatureStateW.FEATURE_STATE_WORKING, "")]
        [InlineData(DevControlCmdW.CastMode, "phone-1", 0, DevFeatureW.DEV_FEATURE_CAST, FeatureStateW.FEATURE_STATE_WORKING, "")]
        public void ControlCommandComesBackAsResult(DevControlCmdW cmd, string devId, int retCode, DevFeatureW feature, FeatureStateW state, string resultDevId)
        {
            // Discovery runs first so "phone-1" is known. The unknown-device case relies on
            // "never-found" never being listed.
            Bus.GetEvent<DevFindSwitchEvent>().Publish("FIND_NEW_DEVICE");
            // Subscribing before the command is published keeps the result from being missed, and
            // filtering on the command keeps other cases' results out.
            var results = Collect<DevControlResultEvent, DevControlResult>(r => r.controlCmd == cmd);

            Bus.GetEvent<DevControlEvent>().Publish(new DevControlCmd(cmd, devId, new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_CAST, FeatureStateW.FEATURE_STATE_WORKING, "")));

            DevControlResult result = Next(results);
            Assert.Equal(retCode, result.retCode);
            Assert.Equal(feature, result.devFeatureW);
            Assert.Equal(state, result.featureStateW);
            Assert.Equal(resultDevId, result.devId);
        }

        [Fact]
        public void FoundDeviceIsPublishedAsFind()
        {
            var found = Collect<DevNotifyEvent, DevBaseEvent>(e => e.type == DevEventType.DEV_FIND && e.device.GetDevBaseInfo().GetDevId() == "pad-1");

            Bus.GetEvent<DevFindSwitchEvent>().Publish("FIND_NEW_DEVICE");

            Assert.Equal("My Pad", Next(found).device.GetDevBaseInfo().GetDevName());
        }

        /// <summary>
        /// The connect produces two state changes for "pad-1": CONNECTING, then CONNECTED. Their
        /// publish times must be at least 99 ms apart.
        /// </summary>
        [Fact]
        public void StateChangesArePublishedAtLeast100msApart()
        {
            Bus.GetEvent<DevFindSwitchEvent>().Publish("FIND_NEW_DEVICE");
            var clock = Stopwatch.StartNew();
            var states = Collect<DevNotifyEvent, DevBaseEvent>(e => e.type == DevEventType.DEV_STATE_CHANGE && e.devId == "pad-1");
            var times = new BlockingCollection<TimeSpan>();
            // A second subscription with the same filter records the elapsed time at each publish,
            // one entry per state change.
            Bus.GetEvent<DevNotifyEvent>().Subscribe(e => times.Add(clock.Elapsed), ThreadOption.PublisherThread, true, e => e.type == DevEventType.DEV_STATE_CHANGE && e.devId == "pad-1");

            Bus.GetEvent<DevControlEvent>().Publish(new DevControlCmd(DevControlCmdW.CONNECT, "pad-1"));

            Assert.Equal(DeviceStateW.DEVICE_CONNECTING, Next(states).devState);
            Assert.Equal(DeviceStateW.DEVICE_CONNECTED, Next(states).devState);
            TimeSpan first = Next(times);
            Assert.True(Next(times) - first >= TimeSpan.FromMilliseconds(99));
        }

        [Fact]
        public void StateChangesGoOnAfterASubscriberThrows()
        {
            // This subscriber throws for every notice about "throws". The test checks that the
            // manager still publishes later state changes.
            SubscriptionToken failing = Bus.GetEvent<DevNotifyEvent>().Subscribe(e => throw new InvalidOperationException(), ThreadOption.PublisherThread, true, e => e.devId == "throws");
            var states = Collect<DevNotifyEvent, DevBaseEvent>(e => e.type == DevEventType.DEV_STATE_CHANGE && e.devId == "after");
            _ = DevMgr.GetInstance.SendStateMsgToVelveNia("throws", DeviceStateW.DEVICE_CONNECTED);
            // Removed before the second send, so the delivery for "after" is checked with only
            // healthy subscribers present.
            Bus.GetEvent<DevNotifyEvent>().Unsubscribe(failing);

            _ = DevMgr.GetInstance.SendStateMsgToVelveNia("after", DeviceStateW.DEVICE_CONNECTED);

            Assert.Equal(DeviceStateW.DEVICE_CONNECTED, Next(states).devState);
        }

        [Fact]
        public void ToolNoticeFromServiceReachesBus()
        {
            Environment.SetEnvironmentVariable("MDC_SERVICE_TOOLS", "SCREEN_RECORD_TOOL,Record,1,rec.png,rec_on.png");
            // Set before GetToolInfoAsync so the service reports this tool, which must arrive
            // first as TOOL_INIT.
            var notices = Collect<ToolNotifyInfoEvent, ToolNotifyInfo>(n => n.mdcToolInfo.GetToolId() == "SCREEN_RECORD_TOOL");

            ToolMgr toolMgr = ToolMgr.GetInstance;
            Assert.True(SpinWait.SpinUntil(() => toolMgr.zalneLioWraper != null, Wait));
            toolMgr.GetToolInfoAsync();

            Assert.Equal(MdcToolNotifyTypeW.TOOL_INIT, Next(notices).toolNotifyType);
        }

        [Theory]
        [InlineData("BT_SWITCH_TOOL")]
        [InlineData("WIFI_SWITCH_TOOL")]
        public void SwitchToolClickComesBackOn(string toolId)
        {
            ZalneLioMgrWraper tool = ClientMgr.GetInstance.CreateToolProxy(toolId);
            var answers = new BlockingCollection<ToolStateW>();
            tool.onToolStateEvent += answers.Add;
            tool.GetToolStateAsync(toolId);
            // Answered in order, so the start-up states from SystemEnvironmentMgr are out by now.
            Next(answers);
            // Subscribed only after the queue is drained, so only the state caused by the click
            // below is seen.
            var states = Collect<ToolStateEvent, ToolStateInfo>(s => s.toolId == toolId);

            tool.OnToolClick(toolId, "-1");

            // A click on a switch tool comes back as a state with param true.
            Assert.True(Next(states).param);
        }

        [Fact]
        public void CardChangesSeenByACardOperationArePublished()
        {
            Environment.SetEnvironmentVariable("MDC_SERVICE_CARDS", "SN-7,kb,Keyboard,2,kb.png;SN-8,pen,Pen,0,pen.png");
            // INIT_LOAD with an empty list runs before the subscription, so anything it publishes
            // is not collected.
            Bus.GetEvent<DevCardEvent>().Publish(new DevCardBaseEvent { devCardEventType = DevCardEventType.DEV_CARD_INIT_LOAD, mdcAccessoriesCardDataInfoWList = new List<MdcAccessoriesCardDataInfoW>() });
            var notices = Collect<DevCardEvent, DevCardBaseEvent>(e => e.devCardEventType == DevCardEventType.DEV_CARD_REMOVE || e.devCardEventType == DevCardEventType.DEV_CARD_STATUS
                || (e.devCardEventType == DevCardEventType.DEV_CARD_ADD && e.mdcAccessoriesCardDataInfoW.GetSerialNumber() == "SN-9"));
            // Changed only after the init load, so the card operation triggered by the click reads
            // the new list.
            Environment.SetEnvironmentVariable("MDC_SERVICE_CARDS", "SN-7,kb,Keyboard,1,kb.png;SN-9,mouse,Mouse,0,mouse.png");

            Bus.GetEvent<DevCardEvent>().Publish(new DevCardBaseEvent { devCardEventType = DevCardEventType.DEV_CARD_CLICK, modelId = "kb", cardId = "SN-7" });

            // Notices are expected in this order: SN-8's removal, SN-9's addition, then SN-7's
            // status.
            Assert.Equal("SN-8", Next(notices).cardId);
            Assert.Equal(DevCardEventType.DEV_CARD_ADD, Next(notices).devCardEventType);
            MdcCardStatusW status = Next(notices).mdcCardStatusW;
            Assert.Equal(("SN-7", MdcAccessoryStatusW.STATUS_ONLINE_CONNECTED), (status.GetCardHardId(), status.GetCardStatus()));
        }

        /// <summary>
        /// Only the exact upper-case ids of the switch and account tools go out as ToolStateEvent.
        /// Any other id, including "bt_switch_tool" in lower case, goes out as a
        /// ToolNotifyInfoEvent.
        /// </summary>
        [Theory]
        [InlineData("BT_SWITCH_TOOL", true)]
        [InlineData("HW_ACCOUNT_TOOLER", true)]
        [InlineData("WIFI_SWITCH_TOOL", true)]
        [InlineData("bt_switch_tool", false)]
        [InlineData("SCREEN_RECORD_TOOL", false)]
        public void ToolIdsRouteToStateOrNotice(string toolId, bool isState)
        {
            // The filters accept only publishes made on this test's thread, so events raised on
            // other threads by the running managers are not counted.
            int thread = Thread.CurrentThread.ManagedThreadId;
            var states = Collect<ToolStateEvent, ToolStateInfo>(s => Thread.CurrentThread.ManagedThreadId == thread);
            var notices = Collect<ToolNotifyInfoEvent, ToolNotifyInfo>(n => Thread.CurrentThread.ManagedThreadId == thread);
            var info = new MdcToolInfoW();
            info.SetToolId(toolId);

            ToolMgr.GetInstance.OnToolInfoEvent(MdcToolNotifyTypeW.TOOL_STATE_CHANGE, info);

            // Counted straight after the call, which works only because OnToolInfoEvent publishes
            // on the calling thread and these handlers run inside Publish.
            Assert.Equal(isState ? 1 : 0, states.Count);
            Assert.Equal(isState ? 0 : 1, notices.Count);
        }
    }
}
