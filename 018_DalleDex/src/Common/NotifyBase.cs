/*
 * Gives models a PropertyChanged event and DoNotify, which raises it with the given name or, when
 * none is passed, the calling member's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DalleDex.Common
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
