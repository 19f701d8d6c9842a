/*
 * Mirrors whether the HW_ACCOUNT_TOOLER tool reports itself enabled into a bindable boolean. Init
 * creates a proxy through client, subscribes OnToolStateEvent to its state events and requests the
 * current state asynchronously. Each event copies the reported enable flag into IsEnabled, which
 * raises PropertyChanged, and then calls delegateUpdateLocalStatus if one is set.
 */
using HwMdcClientW;
using VelveNia.ViewModels;

using VelveNia.Utils;

namespace VelveNia.ViewModels
{
    class HWAccountToolVM : LocalToolVMBase, System.ComponentModel.INotifyPropertyChanged
    {
        private const string toolId = "HW_ACCOUNT_TOOLER";
        public DelegateUpdateLocalStatus delegateUpdateLocalStatus;

        private bool isEnabled;

        public override bool Init()
        {
            if (client == null)
            {
                // With no client, nothing is subscribed and IsEnabled keeps its previous value.
                Logger.Error("Tool is null.", "Init");
                return false;
            }

            // Set to false before the request, so the account tool shows as disabled until the
            // first state event.
            isEnabled = false;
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
            // Old and new values are compared before assignment; only the log depends on it, and
            // the property is always reassigned.
            if (IsEnabled != state.GetIsEnable())
            {
                Logger.Warn("accountTool OnToolStateEvent IsEnable changed", "OnToolStateEvent");
            }
            IsEnabled = state.GetIsEnable();
            if (delegateUpdateLocalStatus != null)
            {
                Logger.Warn("accountTool OnToolStateEvent delegateUpdateLocalStatus", "OnToolStateEvent");
                delegateUpdateLocalStatus();
            }
            Logger.Warn("Get HWAccount status" + IsEnabled.ToString(), "OnToolStateEvent");
        }
        /// <summary>
        /// Each set raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
