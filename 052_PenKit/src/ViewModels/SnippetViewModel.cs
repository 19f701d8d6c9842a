/*
 * View model for the snippet window, which turns a selected screen region into a saved picture, a
 * pinned window, or nothing. The save, cancel, pin and closing commands each receive the
 * ScreenshotPanel or the window from the view. Saving writes a picture, publishes a SaveMsg and
 * shows the Thumbnail window modally. A MessageForceCloseWindow event sets
 * isCanExecuteCloseCommand, and the closing command reads that flag to decide whether to save
 * before showing Annotate again. The force-close handler, the closing command and the pin command
 * all unsubscribe from that event.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using PenKit.Controls;
using PenKit.Event;
using PenKit.Utils;
using PenKit.Views;
using PenUtils;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PenKit.ViewModels
{
    public class SnippetViewModel : BindableBase
    {
        readonly IContainerExtension container;
        readonly IDialogService dialog;
        readonly IEventAggregator aggregator;

        /// <summary>
        /// Set only by ForceCloseWindow; when true, ExecuteClosingWindowCommand saves the
        /// screenshot instead of returning early.
        /// </summary>
        bool isCanExecuteCloseCommand;
        MessageForceCloseWindow forceCloseEvent;


        public SnippetViewModel(IContainerExtension container, IDialogService dialog, IEventAggregator aggregator)
        {
            this.dialog = dialog;
            this.container = container;
            this.aggregator = aggregator;
            forceCloseEvent = aggregator.GetEvent<MessageForceCloseWindow>();
            // keepSubscriberReferenceAlive is false, so Prism holds this view model through a weak
            // reference and the subscription does not keep it alive.
            forceCloseEvent.Subscribe(ForceCloseWindow, ThreadOption.PublisherThread, false);
        }
        private void ForceCloseWindow(ForceCloseWin type)
        {
            // Unsubscribing first means later publishes no longer reach this handler.
            forceCloseEvent?.Unsubscribe(ForceCloseWindow);
            // Set before the window is closed, so that ExecuteClosingWindowCommand takes its save
            // path if it runs during the close.
            isCanExecuteCloseCommand = true;
            var currWindow = FrameworkElementHelper.GetWindow<Snippet>(Application.Current);
            if (currWindow != null)
            {
                // Windows owned by the snippet are closed first; the snippet is then hidden so it
                // disappears before its own close work runs.
                ApplicationEx.CloseAllChildWindows(Application.Current, currWindow);
                currWindow.Hide();
                currWindow.Close();
            }
        }

        DelegateCommand<Snippet> snippetCancelCommand;
        public DelegateCommand<Snippet> SnippetCancelCommand
        {
            get
            {
                return snippetCancelCommand ?? (snippetCancelCommand = new DelegateCommand<Snippet>(ExecuteSnippetCancelCommand));
            }
        }

        void ExecuteSnippetCancelCommand(Snippet snippet)
        {
            // If the cancel button's Tag reads false, in any letter case, the snippet closes at
            // once. Any other tag, or a missing button or snippet, brings up a confirmation dialog
            // first.
            if ("false".Equals(snippet?.cancelButton?.Tag?.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                snippet?.Close();
                ApplicationEx.SoftShutdown(Application.Current);
            }
            else
            {
                DialogParameters param = new DialogParameters();
                param.Add("Message", LanguageManager.GetString("Whether_save_excerpt"));
                // Only an OK result closes the snippet and attempts a soft shutdown; any other
                // answer leaves the snippet open.
                dialog.ShowDialog("DiagConfirm", param, callback =>
                {
                    if (callback.Result == ButtonResult.OK)
                    {
                        snippet?.Close();
                        ApplicationEx.SoftShutdown(Application.Current);
                    }
                });
            }
        }

        DelegateCommand<object> snippetSaveCommand;
        public DelegateCommand<object> SnippetSaveCommand
        {
            get
            {
                return snippetSaveCommand ?? (snippetSaveCommand = new DelegateCommand<object>(ExecuteSnippetSaveCommand));
            }
        }


        void ExecuteSnippetSaveCommand(object element)
        {
            ScreenshotPanel wbmp = element as ScreenshotPanel;
            CroppedBitmap croppedBitmap = wbmp.Screenshot;
            // The path is built before the null check, so the picture folder is created even when
            // there is no screenshot.
            string path = FileOperateType.Snippet.GetPictureFileName();
            if (croppedBitmap != null)
            {

                if (!FileOperation.SaveAsPicture(croppedBitmap, path))
                {
                    Logger.LoggerError("Save picture failed.");
                    return;
                }
                var win = FrameworkElementHelper.GetWindow<Snippet>(Application.Current);
                // The thumbnail is shown from the Closed handler, so it appears only after the
                // snippet window has gone. Thumbnail is resolved before the publish, so any
                // subscriber created with it can receive the SaveMsg. Butt marks an ordinary,
                // non-forced save.
                win.Closed += (sender, e) =>
                {
                    var thumbnail = container.Resolve<Thumbnail>();

                    SaveMsg saveMsg = new SaveMsg(croppedBitmap.ToBitmap(), path, ForceCloseWin.Butt);
                    aggregator.GetEvent<MessageShowSaveWindow>().Publish(saveMsg);
                    thumbnail.ShowDialog();
                    ApplicationEx.SoftShutdown(Application.Current);
                };
                win?.Close();
            }
        }

        DelegateCommand<object> closingWindowCommand;
        public DelegateCommand<object> ClosingWindowCommand
        {
            get
            {
                return closingWindowCommand ?? (closingWindowCommand = new DelegateCommand<object>(ExecuteClosingWindowCommand));
            }
        }

        void ExecuteClosingWindowCommand(object element)
        {
            // Unsubscribes on every close, forced or not, so a later force-close event cannot
            // reach this snippet.
            forceCloseEvent?.Unsubscribe(ForceCloseWindow);

            // A close that did not come through ForceCloseWindow saves nothing.
            if (!isCanExecuteCloseCommand)
            {
                Logger.LoggerInfo("Close the window and exit without forcing the save.");
                return;
            }
            ScreenshotPanel wbmp = element as ScreenshotPanel;

            var source = wbmp.Screenshot;
            if (source != null)
            {
                // An open Editor window is closed before the picture is saved.
                var window = FrameworkElementHelper.GetWindow<Editor>(Application.Current);
                if (window != null)
                    window.Close();

                string path = FileOperateType.Snippet.GetPictureFileName();
                if (!FileOperation.SaveAsPicture(source, path))
                {
                    Logger.LoggerError("Save picture failed.");
                    return;
                }
                // The SaveMsg is disposed once the modal thumbnail returns. SnippetClose makes the
                // thumbnail disable itself and use its shorter close time.
                using (SaveMsg saveMsg = new SaveMsg(source.ToBitmap(), path, ForceCloseWin.SnippetClose))
                {
                    var thumbnail = container.Resolve<Thumbnail>();

                    aggregator.GetEvent<MessageShowSaveWindow>().Publish(saveMsg);
                    thumbnail.ShowDialog();
                }
            }

            // Reached only after a forced close: Annotate is shown again and App.functionSwitching
            // is cleared.
            container.Resolve<Annotate>().Show();
            App.functionSwitching = false;
        }

        DelegateCommand<object> snippetTopCommand;
        public DelegateCommand<object> SnippetTopCommand
        {
            get
            {
                return snippetTopCommand ?? (snippetTopCommand = new DelegateCommand<object>(ExecuteSnippetTopCommand));
            }
        }

        void ExecuteSnippetTopCommand(object element)
        {
            // Force-close handling ends here for the snippet; the Topping view model subscribes to
            // the same event.
            forceCloseEvent.Unsubscribe(ForceCloseWindow);
            ScreenshotPanel screenshotPanel = element as ScreenshotPanel;
            if (screenshotPanel.Screenshot == null)
            {
                Logger.LoggerError("Screenshot is null.");
                return;
            }

            var win = container.Resolve<Topping>();
            // The screenshot is published before the snippet closes, so a ToppingViewModel
            // subscribed to MessageShowToppingWindow stores it as SaveBitmap.
            aggregator.GetEvent<MessageShowToppingWindow>().Publish(screenshotPanel.Screenshot);
            FrameworkElementHelper.GetWindow<Snippet>(Application.Current)?.Close();
            win.Tag = true;
            win.Show();
        }
    }
}
