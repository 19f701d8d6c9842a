/*
 * A change-notifying model of the phone connection status, filled by IPCHelper from the native
 * struct and read by CommonVM to update its stored state. Both copy methods go through the Status
 * setter, so each copy raises one PropertyChanged for Status, even when the value is unchanged.
 */
using QuickAccess.Common;
using static QuickAccess.Common.ConstDefine;

namespace QuickAccess.Model
{
    internal class PhoneStatusMessage : System.ComponentModel.INotifyPropertyChanged
    {
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private PHONE_STATUS status;
        public PHONE_STATUS Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                this.OnPropertyChanged("Status");
            }
        }

        public void CopyFromPhoneStatus(PhoneStatusMessage message)
        {
            Status = message.Status;
        }

        public void CopyFromPhoneStatusMessage_IPC(QuickAccess.Common.ConstDefine.PhoneStatusMessage_IPC message)
        {
            Status = message.Status;
        }
    }
}
