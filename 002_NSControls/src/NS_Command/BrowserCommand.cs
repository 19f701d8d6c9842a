/*
 * A WPF command that passes a non-empty string parameter to GlobalTools.browse; a null, empty or
 * non-string parameter disables the command and makes Execute do nothing.
 */
using System;
using System.Windows.Input;
using NS_CardTools;

namespace NS_Command
{
    /// <summary>
    /// Opens the URL given as the command parameter in the default browser.
    /// </summary>
    public class BrowserCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            // Hooking RequerySuggested lets WPF re-run CanExecute whenever the command manager
            // asks for a requery.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(parameter as string);
        }

        public void Execute(object parameter)
        {
            string url = parameter as string;
            // This is checked again because Execute can be called directly, without CanExecute
            // being asked first.
            if (!string.IsNullOrEmpty(url))
            {
                GlobalTools.browse(url);
            }
        }
    }
}
