// Stand-in for Prism (Prism.Services.Dialogs), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs
{
    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    /// <summary>
    /// Shows the view registered by RegisterDialog under the name in a modal window. Its view model
    /// (the view's DataContext, or the one found by ViewModelLocator) must be IDialogAware: it gets
    /// the parameters, closes the window through RequestClose, and its result reaches the callback
    /// (ButtonResult.None when the window is closed otherwise).
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerExtension container;

        public DialogService(IContainerExtension container)
        {
            this.container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = container.Resolve(typeof(object), name) as FrameworkElement;
            if (view == null)
            {
                throw new InvalidOperationException($"Dialog '{name}' is not a registered view.");
            }
            if (view.DataContext == null)
            {
                Type viewModelType = ViewModelLocator.ViewModelTypeFor(view.GetType());
                if (viewModelType != null)
                {
                    view.DataContext = container.Resolve(viewModelType);
                }
            }
            if (!(view.DataContext is IDialogAware dialogAware))
            {
                throw new InvalidOperationException($"The view model of dialog '{name}' does not implement IDialogAware.");
            }

            var window = new Window
            {
                Content = view,
                DataContext = dialogAware,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));
            Window owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (owner != null && owner != window)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            IDialogResult result = null;
            Action<IDialogResult> requestClose = r =>
            {
                result = r;
                window.Close();
            };
            window.Closing += (s, e) =>
            {
                if (!dialogAware.CanCloseDialog())
                {
                    e.Cancel = true;
                    result = null;
                }
            };
            window.Closed += (s, e) =>
            {
                dialogAware.RequestClose -= requestClose;
                dialogAware.OnDialogClosed();
                window.Content = null;
                callback?.Invoke(result ?? new DialogResult());
            };
            dialogAware.RequestClose += requestClose;
            dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
            window.ShowDialog();
        }
    }
}
