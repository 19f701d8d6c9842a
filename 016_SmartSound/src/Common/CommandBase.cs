/*
 * Implements ICommand by handing both execution and the allowed check to delegates that can be
 * swapped at any time. CanExecuteChanged subscribes to WPF's CommandManager.RequerySuggested, so
 * bound controls ask CanExecute again whenever WPF suggests a requery.
 */
using System;
using System.Windows.Input;

namespace SmartSound.Common
{
    /// <summary>
    /// Customize ICommand 
    /// </summary>
    public class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public Action<object> DoExecute { get; set; }

        public Func<object, bool> DoCanExecute { get; set; }

        public CommandBase(Action<object> action)
        {
            this.DoExecute = action;
            // The single-argument form leaves the command always enabled.
            this.DoCanExecute = o =>
            {
                return true;
            };
        }

        public CommandBase(Action<object> action, Func<object, bool> func)
        {
            this.DoExecute = action;
            this.DoCanExecute = func;
        }
        public bool CanExecute(object parameter)
        {
            // A null DoCanExecute disables the command instead of throwing.
            return DoCanExecute != null ? DoCanExecute(parameter) : false;
        }

        public void Execute(object parameter)
        {
            if (this.CanExecute(parameter))
            {
                DoExecute?.Invoke(parameter);
            }
        }
    }
}
