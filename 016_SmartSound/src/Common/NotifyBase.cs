/*
 * Base for bindable classes: DoNotify raises PropertyChanged, and CallerMemberName fills in the
 * calling member's name when none is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SmartSound.Common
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
