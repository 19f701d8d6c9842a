/*
 * A dialog view model that only holds a bindable Title. It accepts every close and ignores the
 * parameters it is opened with.
 */
namespace PenKit.ViewModels
{
    using System;
    using Prism.Mvvm;
    using Prism.Services.Dialogs;

    public class EditorViewModel : BindableBase, IDialogAware
    {
        private string title;

        public string Title
        {
            get { return title; }
            set { this.SetProperty(ref title, value); }
        }

        /// <summary>
        /// Adding and removing handlers do nothing, so this view model can never ask to close
        /// itself.
        /// </summary>
        event Action<IDialogResult> IDialogAware.RequestClose
        {
            add { }
            remove { }
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
        }
    }
}
