using System;
using System.Windows;
using PenKit.Controls;
using PenKit.Event;
using PenKit.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace PenKit.ViewModels
{
    public class NavigationBarViewModel : BindableBase
    {
        private readonly IContainerExtension container;
        private readonly IEventAggregator aggregator;
        private DelegateCommand<NavigationBar> openAnnotateCommand;

        /// <summary>
        /// The NavigationBarViewModel
        /// </summary>
        /// <param name="container">param container</param>
        /// <param name="aggregator">param aggregator</param>
        public NavigationBarViewModel(IContainerExtension container, IEventAggregator aggregator)
        {
            this.container = container;
            this.aggregator = aggregator;
        }

        public DelegateCommand<NavigationBar> OpenAnnotateCommand =>
            openAnnotateCommand ?? (openAnnotateCommand = new DelegateCommand<NavigationBar>(this.ExecuteSnippetOrAnnotateCommand<Annotate>));

        private DelegateCommand<NavigationBar> openSnippetCommand;

        public DelegateCommand<NavigationBar> OpenSnippetCommand =>
            openSnippetCommand ?? (openSnippetCommand = new DelegateCommand<NavigationBar>(this.ExecuteSnippetOrAnnotateCommand<Snippet>));

        /// <summary>
        /// The ExecuteSnippetOrAnnotateCommand
        /// </summary>
        /// <typeparam name="T">param TView</typeparam>
        /// <param name="navigationBar">param NavigationBar</param>
        private void ExecuteSnippetOrAnnotateCommand<T>(NavigationBar navigationBar) where T : Window
        {
            // The window is shown only after the navigation bar's exit animation finishes. If the
            // navigation bar is null, nothing is shown.
            navigationBar?.ExitAnimation(new System.Action(ShowSnippetOrAnnotateWindow<T>));
        }

        /// <summary>
        /// The ShowOtherWindow
        /// </summary>
        /// <typeparam name="T">param T</typeparam>
        private void ShowSnippetOrAnnotateWindow<T>() where T : Window
        {
            // If there are Annotate, Snippet, Topping windows, notify the Prism to close this window to prevent the decouple switching operation between Annotate and Snippet windows.
            if (PenUtils.FrameworkElementHelper.GetWindow<Views.Annotate>(Application.Current) != null
                || PenUtils.FrameworkElementHelper.GetWindow<Views.Snippet>(Application.Current) != null
                || PenUtils.FrameworkElementHelper.GetWindow<Views.Topping>(Application.Current) != null)
            {
                // Set window switching flag to prevent the timing from writing error log by the IDialogService after dialogService.ShowDialog.
                App.functionSwitching = true;
                // The Butt value asks the listening windows to close. Those windows then show the
                // next view themselves; for example, Annotate shows Snippet when it closes.
                aggregator.GetEvent<MessageForceCloseWindow>().Publish(ForceCloseWin.Butt);
                return;
            }

            // Show current view.
            container.Resolve<T>().Show();
        }
    }
}
