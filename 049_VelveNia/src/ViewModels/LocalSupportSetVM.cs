/*
 * Holds a LocalStatus for data binding and raises PropertyChanged whenever the LocalStatus
 * property is assigned.
 */
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;
using System.Windows.Controls;

namespace VelveNia.ViewModels
{
    public class LocalSupportSetVM : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Assigning this public field directly skips the LocalStatus setter, so bound UI gets no
        /// notification.
        /// </summary>
        public LocalStatus localStatus;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            //通知UI
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public LocalStatus LocalStatus
        {
            get { return localStatus; }
            set
            {
                localStatus = value;
                this.OnPropertyChanged("LocalStatus");
            }
        }
    }
}
