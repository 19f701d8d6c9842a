/*
 * Connects three tool proxies, created from the client manager by the account, Bluetooth and Wi-Fi
 * tool ids, to the application's event aggregator. Init does all the setup. It creates the
 * proxies, attaches their state callbacks, requests each tool's current state and then subscribes
 * to click events. Each state callback caches the latest value and republishes it as a
 * ToolStateEvent carrying a boolean. A click event whose toolId matches one of the three ids is
 * forwarded to the matching proxy. If any proxy cannot be created, Init stops early, so neither
 * state callbacks nor click routing are set up.
 */
using HwMdcClientW;
using BelvaRel.Util;

namespace VelveNia.Core
{
    public class SystemEnvironmentMgr: Singleton<SystemEnvironmentMgr>
    {
        /// <summary>
        /// These ids create each proxy and request its state. They also filter incoming
        /// ToolClickInfo.toolId values and tag each published ToolStateInfo.
        /// </summary>
        private const string accountToolId = "HW_ACCOUNT_TOOLER";
        private const string bluetoothToolId = "BT_SWITCH_TOOL";
        private const string wifiToolId = "WIFI_SWITCH_TOOL";

        private ZalneLioMgrWraper accountTool;
        private ZalneLioMgrWraper bluetoothTool;
        private ZalneLioMgrWraper wifiTool;

        /// <summary>
        /// These fields hold the last reported values, kept so each handler can log when a new
        /// report differs. They start at false and 0, so a first report with those values logs no
        /// change.
        /// </summary>
        private bool accountEnabled = false;
        private int blueToothExtState = 0;
        private int wifiExtState = 0;

        public void Init()
        {
            Logger.Warn("[SystemEnvironmentMgr] Init");
            accountTool = ClientMgr.GetInstance.CreateToolProxy(accountToolId);
            if (accountTool == null)
            {
                Logger.Warn("[SystemEnvironmentMgr] Init ZalneLioWraper accountTool null");
                return;
            }
            bluetoothTool = ClientMgr.GetInstance.CreateToolProxy(bluetoothToolId);
            if (bluetoothTool == null)
            {
                Logger.Warn("[SystemEnvironmentMgr] Init ZalneLioWraper accountTool null");
                return;
            }
            wifiTool = ClientMgr.GetInstance.CreateToolProxy(wifiToolId);
            if (wifiTool == null)
            {
                Logger.Warn("[SystemEnvironmentMgr] Init ZalneLioWraper accountTool null");
                return;
            }
            // Handlers are attached before the state requests below so that replies to those
            // requests reach them.
            accountTool.onToolStateEvent += OnAccountToolStateEvent;
            bluetoothTool.onToolStateEvent += OnBluetoothToolStateEvent;
            wifiTool.onToolStateEvent += OnWifiToolStateEvent;

            accountTool.GetToolStateAsync(accountToolId);
            bluetoothTool.GetToolStateAsync(bluetoothToolId);
            wifiTool.GetToolStateAsync(wifiToolId);

            // Click routing is set up last, so it exists only when all three proxies were created.
            InitSubcribeEvent();
        }

        private void InitSubcribeEvent()
        {
            // Each subscription has a filter, so its handler runs only for clicks whose toolId
            // equals that tool's id; other ids reach none of these handlers.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolClickEvent>().Subscribe(OpenAccountEvent, filter=> { return filter.toolId == accountToolId; });
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolClickEvent>().Subscribe(OpenBluetoothEvent, filter=> { return filter.toolId == bluetoothToolId; });
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolClickEvent>().Subscribe(OpenWifiEvent, filter=> { return filter.toolId == wifiToolId; });
        }

        public void OnAccountToolStateEvent(ToolStateW state)
        {
            Logger.Debug("Tool HwAccount OnToolStateEvent");
            if (accountEnabled != state.GetIsEnable()) 
            {
                Logger.Warn("Tool accountTool OnToolStateEvent IsEnable changed");
            }
            accountEnabled = state.GetIsEnable();

            // Publishes on every report, even when the value is unchanged, so subscribers also get
            // the reply to the initial GetToolStateAsync request.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolStateEvent>().Publish(new ToolStateInfo() { toolId = accountToolId, param = accountEnabled });
            Logger.Warn("Tool get HWAccount status:" + accountEnabled.ToString());
        }

        public void OnBluetoothToolStateEvent(ToolStateW state)
        {
            Logger.Debug("Tool bluetooth OnToolStateEvent");
            if (blueToothExtState != state.GetExtState())
            {
                Logger.Warn("Tool blueTool OnToolStateEvent blueState changed");
            }
            blueToothExtState = state.GetExtState();
            
            // Only an ext state of exactly 1 becomes true; any other value, such as 0 or 2, is
            // published as false.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolStateEvent>().Publish(new ToolStateInfo() { toolId = bluetoothToolId, param = blueToothExtState ==  1});
            Logger.Warn("Tool get bluetooth status: " + blueToothExtState);
        }

        public void OnWifiToolStateEvent(ToolStateW state)
        {
            Logger.Debug("Tool Wifi OnToolStateEvent");
            if (wifiExtState != state.GetExtState())
            {
                Logger.Warn("Tool Wifi OnToolStateEvent wifi changed:" + wifiExtState + "->" + state.GetExtState());
            }
            wifiExtState = state.GetExtState();

            // Uses the same mapping as Bluetooth: 1 becomes true, and anything else becomes false.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolStateEvent>().Publish(new ToolStateInfo() { toolId = wifiToolId, param = wifiExtState == 1});
            Logger.Warn("Tool get wifi extern status:" + wifiExtState);
        }

        private void OpenAccountEvent(ToolClickInfo info)
        {
            Logger.Debug("On OpenAccountEvent, toolId:" + info.toolId + ", param:" + info.param);
            if (accountTool == null)
            {
                Logger.Warn("accountTool is null");
                return;
            }
            // Forwards the click's toolId and param unchanged to the account proxy.
            accountTool.OnToolClick(info.toolId, info.param);
        }

        private void OpenBluetoothEvent(ToolClickInfo info)
        {
            Logger.Debug("On OpenBluetoothEvent, toolId:" + info.toolId + ", param:" + info.param);
            if (bluetoothTool == null)
            {
                Logger.Warn("bluetoothTool is null");
                return;
            }
            bluetoothTool.OnToolClick(info.toolId, info.param);
        }

        private void OpenWifiEvent(ToolClickInfo info)
        {
            Logger.Debug("On OpenWifiEvent, toolId:" + info.toolId + ", param:" + info.param);
            if (wifiTool == null)
            {
                Logger.Warn("wifiTool is null");
                return;
            }
            wifiTool.OnToolClick(info.toolId, info.param);
        }
    }
}
