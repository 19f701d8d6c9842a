/*
 * A base class for view models that raises PropertyChanged through DoNotify, so bound WPF controls
 * refresh.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WeLook.Common
{
    public class NotifyBase : INotifyPropertyChanged
    {
        //实现接口的方法，会触发该事件  
        public event PropertyChangedEventHandler PropertyChanged;

        //属性改变：通知UI变化  
        public void DoNotify([CallerMemberName] String propertyName = "")
        {
            // If called without an argument, CallerMemberName supplies the name of the calling
            // property setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
