/*
 * Holds one authorization result, a sync type and its status, for data binding. Each setter raises
 * PropertyChanged even when the value has not changed. IPCHelper fills it either from a native
 * result or field by field.
 */
using System.ComponentModel;

using UIControl.Common;

namespace DllCardDoc.Model
{
    internal class PhoneAuthorizeResult : INotifyPropertyChanged
    {
        private ConstDefine.PHONE_AUTHORIZE_TYPE syncType;
        private ConstDefine.PHONE_AUTHORIZE_STATUS syncStatus;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ConstDefine.PHONE_AUTHORIZE_TYPE SyncType
        {
            get
            {
                return syncType;
            }
            set
            {
                syncType = value;
                OnPropertyChanged("SyncType");
            }
        }

        public ConstDefine.PHONE_AUTHORIZE_STATUS SyncStatus
        {
            get
            {
                return syncStatus;
            }
            set
            {
                syncStatus = value;
                OnPropertyChanged("SyncStatus");
            }
        }

        /// <summary>
        /// Sets the type and then the status through the properties, so listeners get two
        /// notifications in that order.
        /// </summary>
        public void CopyFromSyncAuthorizeResult_IPC(ConstDefine.PhoneAuthorizeResult_IPC message)
        {
            this.SyncType = message.SyncType;
            this.SyncStatus = message.SyncStatus;
        }
    }
}
