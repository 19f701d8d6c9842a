/*
 * Holds a document sync outcome as bindable state. Each setter raises PropertyChanged with the
 * property's name, so a bound view updates whenever an IPC message is copied in.
 */
using System.ComponentModel;

namespace DllCardDoc.Model
{
    /// <summary>
    /// Outcome of a document sync with the phone. Para carries the native side's parameter for
    /// that status.
    /// </summary>
    public class DocSyncResult : INotifyPropertyChanged
    {
        private ConstDefine.DOC_SYNC_STATUS status;
        private string para = "";

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke makes raising safe with no listeners. The names passed must
        /// match the property names exactly for bindings to react.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ConstDefine.DOC_SYNC_STATUS Status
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

        public string Para
        {
            get
            {
                return para;
            }
            set
            {
                para = value;
                OnPropertyChanged("Para");
            }
        }

        /// <summary>
        /// Copies through the setters, so every message raises two notifications, Status first and
        /// then Para, even when a value is unchanged.
        /// </summary>
        public void CopyFromDocSyncResult_IPC(ConstDefine.DocSyncResult_IPC message)
        {
            this.Status = message.Status;
            this.Para = message.Para;
        }
    }
}
