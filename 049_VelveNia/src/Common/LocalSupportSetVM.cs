/*
 * Holds a LocalStatus value and raises PropertyChanged with the name "LocalStatus" whenever that
 * property is set, so bound views refresh.
 */
using BelvaRel.Device;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelveNia.Common
{
    public class LocalSupportSetVM : INotifyPropertyChanged
    {
        public LocalStatus localStatus;

        protected virtual internal void OnPropertyChanged(string propertyName) => this.PropertyChanged?.Invoke((object)this, new PropertyChangedEventArgs(propertyName));

        public event PropertyChangedEventHandler PropertyChanged;

        public LocalStatus LocalStatus
        {
            get => this.localStatus;
            set
            {
                this.localStatus = value;
                // This fires on every assignment, even when the new value equals the old one.
                this.OnPropertyChanged("LocalStatus");
            }
        }
    }
}
