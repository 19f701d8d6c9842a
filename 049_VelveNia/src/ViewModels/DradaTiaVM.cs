/*
 * Tracks a share on/off switch and keeps IsDradaTiaOpen in step with it. Init reads the current
 * stored switch value, then creates the tool proxy and subscribes to its state events. OnToolClick
 * reads both stored values, flips the switch, writes the new value and reports it. It then sends
 * an open or close parameter to the tool. Every assignment to IsDradaTiaOpen raises
 * PropertyChanged, so bound UI re-reads it.
 */
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;
using System.ComponentModel;

namespace VelveNia.ViewModels
{
    /// <summary>
    /// View model for the share toggle. IsDradaTiaOpen follows the stored switch values and any
    /// state events from the tool.
    /// </summary>
    class DradaTiaVM : LocalToolVMBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed to CreateToolProxy and sent again with each click, so the tool can match the
        /// click to this feature.
        /// </summary>
        private const string toolId = "HW_SHARE_TOOL";
        public static readonly string CURRENT_DRADATIA_SWITCH_KEY = "CurrentDradatiaSwitchValue";
        public static readonly string DRADATIA_KEY = "DradatiaSwitchValue";
        private bool isDradaTiaOpen;

        public override string ToolId
        {
            get
            {
                return toolId;
            }
        }

        public override bool Init()
        {
            // Without a client no proxy can be created, so Init reports failure and leaves tool
            // unset.
            if (client == null)
            {
                Logger.Error("DradaTia Tool is null.");
                return false;
            }
            int currentUserDradatiaRegValue = 0;
            CommonTools.GetCurrentDradatiaRegValue(ref currentUserDradatiaRegValue);

            // Only a stored value of exactly 1 shows as open; 0 or any other value shows as
            // closed.
            IsDradaTiaOpen = (currentUserDradatiaRegValue == 1) ? true : false;

            // The proxy is subscribed after the stored value is applied, so later tool state
            // events override it.
            tool = client.CreateToolProxy(toolId);
            tool.onToolStateEvent += OnToolStateEvent;
            return true;
        }

        public override void OnToolClick()
        {
            DataReporter.StartFunc("Galvorio Share");
            string paramsValue = "";
            int currentUserDradatiaRegValue = 0;
            int userDradatiaRegValue = 0;
            CommonTools.GetCurrentDradatiaRegValue(ref currentUserDradatiaRegValue);
            CommonTools.GetUserDradatiaRegValue(ref userDradatiaRegValue);
            Logger.Debug("click DradaTia userSw_currentSw: " + userDradatiaRegValue + "_" + currentUserDradatiaRegValue);
            // The switch counts as open only when both stored values are nonzero. For example,
            // user 1 and current 0 counts as closed, so this click opens it and writes 1 through
            // both setters.
            if ((currentUserDradatiaRegValue == 0) || (userDradatiaRegValue == 0))
            {
                IsDradaTiaOpen = true;
                paramsValue = "OPEN_DRADATIA";
                CommonTools.SetDradatiaSwitchValue(1);
                CommonTools.SetDradatiaRegValue(1);
                DataReporter.DradaTiaSwitch("true");
            }
            else
            {
                IsDradaTiaOpen = false;
                paramsValue = "CLOSE_DRADATIA";
                CommonTools.SetDradatiaSwitchValue(0);
                CommonTools.SetDradatiaRegValue(0);
                DataReporter.DradaTiaSwitch("false");
            }
            // Stored values and IsDradaTiaOpen change even when no proxy exists; only the message
            // to the tool is skipped.
            if (tool != null)
            {
                tool.OnToolClick(toolId, paramsValue);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override void OnToolStateEvent(ToolStateW state)
        {
            Logger.Warn("On click DradaTia switch" + state.GetIsSelected());
            // The tool's selection state replaces the local flag without writing it back to the
            // stored values.
            IsDradaTiaOpen = state.GetIsSelected();
        }

        public bool IsDradaTiaOpen
        {
            get
            {
                return isDradaTiaOpen;
            }
            set
            {
                // Notification is raised on every set, even when the value does not change.
                isDradaTiaOpen = value;
                OnPropertyChanged("IsDradaTiaOpen");
            }
        }
    }
}
