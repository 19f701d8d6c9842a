/*
 * Shows a yes/no confirmation as a Prism dialog. OnDialogOpened takes the text from the "Message"
 * dialog parameter. The bound CloseDialogCommand turns its string argument into a ButtonResult and
 * raises RequestClose with it, so the caller's ShowDialog callback gets OK, Cancel or None.
 */
namespace PenKit.ViewModels
{
    using System;
    using Prism.Commands;
    using Prism.Mvvm;
    using Prism.Services.Dialogs;

    public class DiagConfirmViewModel : BindableBase, IDialogAware
    {
        private string title;

        public string Title
        {
            get { return title; }
            set { this.SetProperty(ref title, value); }
        }

        private string messgae;

        public string Message
        {
            get { return messgae; }
            set { this.SetProperty(ref messgae, value); }
        }

        public event Action<IDialogResult> RequestClose;

        private DelegateCommand<string> closeDialogCommand;

        public DelegateCommand<string> CloseDialogCommand =>
            closeDialogCommand ?? (closeDialogCommand = new DelegateCommand<string>(ExecuteCloseDialogCommand));

        private void ExecuteCloseDialogCommand(string parameter)
        {
            // A null argument leaves the dialog open, because RequestClose is not raised.
            if (parameter == null)
            {
                PenUtils.Logger.LoggerError("Input Param is NULL!");
                return;
            }

            ButtonResult result = ButtonResult.None;

            // ToLower makes the match ignore case, so "True" gives OK. Any other non-null string,
            // such as "yes", keeps None but still closes the dialog.
            if (parameter?.ToLower() == "true")
            {
                result = ButtonResult.OK;
            }
            else if (parameter?.ToLower() == "false")
            {
                result = ButtonResult.Cancel;
            }

            RequestClose?.Invoke(new DialogResult(result));
        }

        /// <summary>
        /// Closing is never blocked.
        /// </summary>
        bool IDialogAware.CanCloseDialog()
        {
            return true;
        }

        void IDialogAware.OnDialogClosed()
        {
        }

        void IDialogAware.OnDialogOpened(IDialogParameters parameters)
        {
            this.Message = parameters.GetValue<string>("Message");
        }
    }
}
