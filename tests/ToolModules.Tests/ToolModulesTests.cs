/*
 * Tests tool-bar and cast-view behaviour by watching the Prism event bus from
 * EventAggregatorRepository and by reading trace lines written to a file. Collect subscribes a
 * BlockingCollection to one event with a filter, so a test can publish or click and then wait up
 * to five seconds for a matching payload. Trace points the STANDIN_TRACE variable at a temporary
 * file, runs an action, and returns the lines written there. The tests drive ToolDataExchange,
 * CastViewDataExchange, ToolMgr, ClientMgr and ExternalTool, mostly through their GetInstance
 * properties. Shared state and bus subscriptions therefore persist from one test to the next, and
 * each filter keys on a tool or device id to keep payloads apart.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BelvaRel.Util;
using HwMdcClientW;
using Prism.Events;
using Prism.Modularity;
using VelveNia.Core;
using WeltaVio.Common;
using Xunit;
using ZalneLio;
using ZalneLio.Common;

namespace ToolModules.Tests
{
    public class ToolModulesTests
    {
        /// <summary>
        /// Upper bound for every TryTake and SpinUntil below, so a missing event fails the test
        /// instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        private static IEventAggregator Bus => EventAggregatorRepository.GetInstance.eventAggregator;

        /// <summary>
        /// Subscribing on the publisher thread makes Add run inside Publish itself. Passing true
        /// keeps a strong reference to the handler, which would otherwise be held weakly by Prism
        /// and could be collected along with the collection.
        /// </summary>
        private static BlockingCollection<T> Collect<TEvent, T>(Predicate<T> filter) where TEvent : PubSubEvent<T>, new()
        {
            var received = new BlockingCollection<T>();
            Bus.GetEvent<TEvent>().Subscribe(received.Add, ThreadOption.PublisherThread, true, filter);
            return received;
        }

        private static string[] Trace(Action action)
        {
            // GetTempFileName creates an empty file, so an action that writes nothing yields an
            // empty array rather than a missing-file error.
            string path = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("STANDIN_TRACE", path);
            try
            {
                action();
                return File.ReadAllLines(path);
            }
            finally
            {
                // The variable is cleared before the file is deleted, so nothing later tries to
                // write to a path that no longer exists.
                Environment.SetEnvironmentVariable("STANDIN_TRACE", null);
                File.Delete(path);
            }
        }

        /// <summary>
        /// Three tools produce exactly one report line each. TRANSITATION_TOOL_ID produces none,
        /// but every case must still raise a ToolClickEvent.
        /// </summary>
        [Theory]
        [InlineData("SMARTAUDIO_TOOL_ID", "hievent 648000005 function=GALVORIO FreeVoice")]
        [InlineData("DFS_SEARCH_TOOL_ID", "hievent 648000005 function=AI Search")]
        [InlineData("HOT_SPOT_TOOL", "hievent 648000005 function=Instant Hotspot")]
        [InlineData("TRANSITATION_TOOL_ID", null)]
        public void ToolClickIsReportedAndHandedToToolMgr(string toolId, string report)
        {
            ToolDataExchange exchange = new ToolDataExchange();
            var clicks = Collect<ToolClickEvent, ToolClickInfo>(c => c.toolId == toolId);

            string[] lines = Trace(() => exchange.ToolClick(toolId, -1));

            // A null report means no trace lines at all, so it is compared with an empty array.
            Assert.Equal(report == null ? new string[0] : new[] { report }, lines);
            Assert.True(clicks.TryTake(out ToolClickInfo click, Wait));
            // The integer index -1 passed to ToolClick arrives in the event as the string "-1".
            Assert.Equal("-1", click.param);
        }

        [Fact]
        public void ScreenshotClickWithNoSavedModeReportsTheRectangleMode()
        {
            string[] lines = Trace(() => new ToolDataExchange().ToolClick("SNIPASTE_TOOL_ID", -1));

            // With no saved snip mode, two lines are written in this order: the click report and
            // then the rectangle-mode report.
            Assert.Equal(new[] { "hievent 648000005 function=Screenshot", "hievent 619006002 Snipper type=SNIPPER_TYPE_RECT" }, lines);
        }

        /// <summary>
        /// A state change becomes CHANGE_TOOL_ACTIVE with false. Tips and flow-used notices carry
        /// the tool's ext info ("tips") as the value. A click becomes SHOW_MENU with no value.
        /// </summary>
        [Theory]
        [InlineData(MdcToolNotifyTypeW.TOOL_STATE_CHANGE, ActionType.CHANGE_TOOL_ACTIVE, false)]
        [InlineData(MdcToolNotifyTypeW.TOOL_SHOW_TIPS, ActionType.SHOW_TIPS, "tips")]
        [InlineData(MdcToolNotifyTypeW.TOOL_FLOW_USED, ActionType.SHOW_FLOW_USED, "tips")]
        [InlineData(MdcToolNotifyTypeW.TOOL_ON_CLICK, ActionType.SHOW_MENU, null)]
        public void ToolNoticeReachesItsToolAsAction(MdcToolNotifyTypeW notifyType, ActionType action, object value)
        {
            // The enum name makes the id unique per case, for example "TOOL_TOOL_SHOW_TIPS", so
            // one case's subscription cannot take another case's action.
            string toolId = "TOOL_" + notifyType;
            ToolDataExchange exchange = Singleton<ToolDataExchange>.GetInstance;
            // Init must run before the notice is published so the exchange is subscribed to
            // ToolNotifyInfoEvent in time to turn it into an action.
            exchange.Init();
            var actions = Collect<ToolActionEvent, ToolActionInfo>(a => a.ToolId == toolId);
            MdcToolInfoW info = new MdcToolInfoW();
            info.SetToolId(toolId);
            info.SetExtInfo("tips");

            Bus.GetEvent<ToolNotifyInfoEvent>().Publish(new ToolNotifyInfo() { toolNotifyType = notifyType, mdcToolInfo = info });

            Assert.True(actions.TryTake(out ToolActionInfo received, Wait));
            Assert.Equal(action, received.Type);
            // Both arguments are objects, so a boxed false or "tips" is compared by Equals, and
            // null must match null.
            Assert.Equal(value, received.Value);
        }

        [Fact]
        public void ServiceToolComesUpAndItsClickComesBackAsState()
        {
            const string toolId = "NOTE_TOOL_ID";
            // Fields are id, name, index, normal icon and active icon, which is the tuple checked
            // against the AddToolEvent below.
            Environment.SetEnvironmentVariable("MDC_SERVICE_TOOLS", toolId + ",Notes,3,note.png,note_on.png");
            ClientMgr.GetInstance.Init(HwMdcClientWraper.Create(IntPtr.Zero));
            ToolDataExchange exchange = Singleton<ToolDataExchange>.GetInstance;
            exchange.Init();
            var tools = Collect<AddToolEvent, ToolBaseInfo>(t => t.ToolId == toolId);
            var opened = Collect<ToolActionEvent, ToolActionInfo>(a => a.ToolId == toolId && a.Type == ActionType.CHANGE_TOOL_ACTIVE && Equals(a.Value, true));

            ToolMgr toolMgr = ToolMgr.GetInstance;
            // The wrapper may not be set yet when Init returns, and GetToolInfoAsync needs it, so
            // the test waits for it first.
            Assert.True(SpinWait.SpinUntil(() => toolMgr.zalneLioWraper != null, Wait));
            toolMgr.GetToolInfoAsync();
            Assert.True(tools.TryTake(out ToolBaseInfo tool, Wait));
            Assert.Equal(("Notes", 3, "note.png", "note_on.png"), (tool.ToolName, tool.ToolIndex, tool.NormalPath, tool.ActivePath));

            // The click goes to the service for this tool and comes back as CHANGE_TOOL_ACTIVE
            // with the value true.
            exchange.ToolClick(toolId, -1);
            Assert.True(opened.TryTake(out ToolActionInfo _, Wait));
        }

        /// <summary>
        /// A device is found and then connected, disconnected and lost. After each notice the
        /// exchange's two lists are checked directly, with no wait.
        /// </summary>
        [Fact]
        public void CastDeviceListsFollowDeviceNotices()
        {
            CastViewDataExchange exchange = Singleton<CastViewDataExchange>.GetInstance;
            exchange.Init();
            DeviceInfoW baseInfo = new DeviceInfoW();
            baseInfo.SetDevId("pad-cast");
            baseInfo.SetDevType(DeviceTypeW.SMART_PAD);
            MdcDeviceW device = new MdcDeviceW();
            device.SetDevBaseInfo(baseInfo);
            device.SetDevState(DeviceStateW.DEVICE_AVAILABLE);
            // An empty, non-null feature list is set so the device can be built without any
            // features.
            device.SetSupportFeatures(new System.Collections.Generic.List<DevFeatureW>());
            DevNotifyEvent notify = Bus.GetEvent<DevNotifyEvent>();

            notify.Publish(new DevBaseEvent() { type = DevEventType.DEV_FIND, device = device });
            notify.Publish(new DevBaseEvent() { type = DevEventType.DEV_STATE_CHANGE, devId = "pad-cast", devState = DeviceStateW.DEVICE_CONNECTED });
            // Checked straight after Publish, so the exchange's handlers must already have run by
            // the time Publish returns.
            Assert.Contains("pad-cast", exchange.curConnDevList);
            Assert.Equal(DeviceStateW.DEVICE_CONNECTED, exchange.toolDevList.Single(d => d.DevId == "pad-cast").ConnectStatus);

            // Disconnecting removes the id from curConnDevList only. The entry in toolDevList
            // stays until DEV_LOST.
            notify.Publish(new DevBaseEvent() { type = DevEventType.DEV_STATE_CHANGE, devId = "pad-cast", devState = DeviceStateW.STATE_DEV_DISCONNECTED });
            Assert.DoesNotContain("pad-cast", exchange.curConnDevList);

            notify.Publish(new DevBaseEvent() { type = DevEventType.DEV_LOST, devId = "pad-cast" });
            Assert.DoesNotContain(exchange.toolDevList, d => d.DevId == "pad-cast");
        }

        /// <summary>
        /// ModuleManager.LoadModule itself stops under Mono at WeltaVioModule.OnInitialized, which
        /// registers the WPF CastView; this checks the way there: the tool bar's load action runs on
        /// ViewLoadedEvent and each module name it loads is a catalog entry of 043's module.
        /// </summary>
        [Fact]
        public void ToolBarViewLoadedLoadsTheCastModule()
        {
            var catalog = new ModuleCatalog();
            var loaded = new BlockingCollection<string>();
            ExternalTool tool = Singleton<ExternalTool>.GetInstance;
            tool.ConfigureModuleCatalog(catalog);
            // The real load action is replaced by one that only records each module's ModuleType,
            // so nothing is actually loaded.
            tool.SetLoadModuleAction(() => tool.Modules.ForEach(item => loaded.Add(item.ModuleType)));

            Bus.GetEvent<ViewLoadedEvent>().Publish(true);

            Assert.True(loaded.TryTake(out string moduleName, Wait));
            // Single requires the recorded name to match exactly one catalog entry's ModuleName.
            ModuleInfo cast = catalog.Modules.Single(m => m.ModuleName == moduleName);
            // ModuleType is stored as a string, and it must resolve through Type.GetType to the
            // module class itself.
            Assert.Equal(typeof(WeltaVio.WeltaVioModule), Type.GetType(cast.ModuleType));
            Assert.Equal("CAST_VIEW_REGION", tool.Modules.Single().RegionName);
        }
    }
}
