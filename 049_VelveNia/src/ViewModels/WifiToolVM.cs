/*
 * Wi-Fi switch tool: it creates a proxy for the tool, asks for its state once, and stores each
 * reported state, raising a property change and calling the owner's delegate.
 */
using HwMdcClientW;

namespace VelveNia.ViewModels
{
    /// <summary>
    /// Keeps the last external Wi-Fi state reported by the tool and notifies bindings and the
    /// owner delegate on every state event, as BluetoothToolVM does for Bluetooth.
    /// </summary>
    class WifiToolVM : LocalToolVMBase, System.ComponentModel.INotifyPropertyChanged
    {
        private const string toolId = "WIFI_SWITCH_TOOL";
        public DelegateUpdateLocalStatus delegateUpdateLocalStatus;

        private int wifiExtState = 0;

        public override bool Init()
        {
            // Without a client no proxy can be made, so Init fails and no state events will
            // arrive.
            if (client == null)
            {
                Logger.Error("Tool WIFI_SWITCH_TOOL is null.", "Init");
                return false;
            }

            // The state stays 0 until the asynchronous answer reaches OnToolStateEvent.
            wifiExtState = 0;
            tool = client.CreateToolProxy(toolId);
            tool.onToolStateEvent += this.OnToolStateEvent;
            tool.GetToolStateAsync(toolId);
            return true;
        }

        public override string ToolId { get { return toolId; } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public override void OnToolStateEvent(ToolStateW state)
        {
            // The setter raises the change before the delegate runs, so the owner reads the new
            // value; the change is raised even when the value is the same.
            WifiExtState = state.GetExtState();
            delegateUpdateLocalStatus?.Invoke();
            Logger.Warn("Get wifi status: " + WifiExtState, "OnToolStateEvent");
        }

        public int WifiExtState
        {
            get { return wifiExtState; }
            set
            {
                wifiExtState = value;
                OnPropertyChanged("WifiExtState");
            }
        }
    }
}
