/*
 * A change-notifying model of one authorization result: the sync type and its status. IPCHelper
 * fills it from the native struct through CopyFromSyncAuthorizeResult_IPC, and CommonVM reads both
 * values to update its state and the tip.
 */
using QuickAccess.Common;
using static QuickAccess.Common.ConstDefine;

namespace QuickAccess.Model
{
    internal class PhoneAuthorizeResult : System.ComponentModel.INotifyPropertyChanged
    {
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private PHONE_AUTHORIZE_TYPE syncType;
        public PHONE_AUTHORIZE_TYPE SyncType
        {
            get
            {
                return syncType;
            }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                syncType = value;
                this.OnPropertyChanged("SyncType");
            }
        }

        private PHONE_AUTHORIZE_STATUS syncStatus;
        public PHONE_AUTHORIZE_STATUS SyncStatus
        {
            get
            {
                return syncStatus;
            }
            set
            {
                syncStatus = value;
                this.OnPropertyChanged("SyncStatus");
            }
        }

        /// <summary>
        /// Assigns type before status, so listeners get two notifications in that order.
        /// </summary>
        public void CopyFromSyncAuthorizeResult_IPC(QuickAccess.Common.ConstDefine.PhoneAuthorizeResult_IPC message)
        {
            SyncType = message.SyncType;
            SyncStatus = message.SyncStatus;
        }
    }
}
