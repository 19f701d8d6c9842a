/*
 * Mirrors the reported state of the BT_SWITCH_TOOL tool into a bindable integer property. Init
 * creates a proxy through client, subscribes OnToolStateEvent to its state events and asks for the
 * current state asynchronously. The first value therefore arrives through the same handler as
 * later changes. Each event stores the extended state, raises PropertyChanged and then calls
 * delegateUpdateLocalStatus if one is set.
 */
using HwMdcClientW;
using VelveNia.ViewModels;
using VelveNia.Utils;

namespace VelveNia.ViewModels
{
    class BluetoothToolVM : LocalToolVMBase,System.ComponentModel.INotifyPropertyChanged
    {
        private const string toolId = "BT_SWITCH_TOOL";
        public DelegateUpdateLocalStatus delegateUpdateLocalStatus;

        private int blueToothExtState = 0;

        public override bool Init()
        {
            // Without a client, Init returns false before creating a proxy, so no state events are
            // ever received.
            if (client == null)
            {
                Logger.Error("Tool BT_SWITCH_TOOL is null.", "Init");
                return false;
            }

            // Reset before the asynchronous request, so the property reads 0 until the first state
            // event arrives.
            blueToothExtState = 0;
            tool = client.CreateToolProxy(toolId);
            tool.onToolStateEvent += this.OnToolStateEvent;
            tool.GetToolStateAsync(toolId);
            return true;
        }


        public override string ToolId { get { return toolId; } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }

        public override void OnToolStateEvent(ToolStateW state)
        {
            // The comparison reads the old field before it is overwritten, so the warning logs
            // only on a change; the property is assigned and notified either way.
            if (blueToothExtState != state.GetExtState())
            {
                Logger.Warn("blueTool OnToolStateEvent blueState changed", "OnToolStateEvent");
            }
            BlueToothExtState = state.GetExtState();
            // Called after the property update, so a listener sees the new value.
            if (delegateUpdateLocalStatus != null)
            {
                Logger.Warn("blueTool OnToolStateEvent delegateUpdateLocalStatus", "OnToolStateEvent");
                delegateUpdateLocalStatus();
            }
            Logger.Warn("Get bluetooth status: " + BlueToothExtState, "OnToolStateEvent");
        }
        public int BlueToothExtState
        {
            get { return blueToothExtState; }
            set
            {
                blueToothExtState = value;
                OnPropertyChanged("BlueToothExtState");
            }
        }
    }
}
