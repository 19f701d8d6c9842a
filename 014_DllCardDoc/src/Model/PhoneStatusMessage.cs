/*
 * Wraps a phone status for binding. The setter raises PropertyChanged on every assignment, and
 * both copy methods go through it.
 */
using System.ComponentModel;

namespace DllCardDoc.Model
{
    internal class PhoneStatusMessage : INotifyPropertyChanged
    {
        private ConstDefine.PHONE_STATUS status;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ConstDefine.PHONE_STATUS Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Reads the other object's private field directly, which is allowed within the same class,
        /// but writes through Status so that a notification fires.
        /// </summary>
        public void CopyFromPhoneStatus(PhoneStatusMessage message)
        {
            this.Status = message.status;
        }

        public void CopyFromPhoneStatusMessage_IPC(ConstDefine.PhoneStatusMessage_IPC message)
        {
            this.Status = message.Status;
        }
    }
}
