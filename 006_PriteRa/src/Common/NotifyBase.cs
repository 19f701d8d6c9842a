/*
 * Base for bindable classes: DoNotify raises PropertyChanged with the caller's member name and
 * does nothing without subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PriteRa.Common
{
    public class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void DoNotify([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
