/*
 * Wraps an execute delegate and a can-execute predicate as a WPF ICommand. CanExecuteChanged is
 * forwarded to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own schedule.
 */
using System;
using System.Windows.Input;

namespace MessageTips.Common
{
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
            // With no predicate supplied, the command is always enabled.
            this.DoCanExecute = o => true;
        }

        public CommandBase(Action<object> action, Func<object, bool> func)
        {
            this.DoExecute = action;
            this.DoCanExecute = func;
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate disables the command instead of throwing.
            return DoCanExecute != null ? DoCanExecute(parameter) : false;
        }

        public void Execute(object parameter)
        {
            // Execute checks CanExecute again, so a direct call from code also obeys the
            // predicate.
            if (this.CanExecute(parameter))
            {
                DoExecute?.Invoke(parameter);
            }
        }
    }
}
