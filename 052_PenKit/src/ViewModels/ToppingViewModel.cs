/*
 * View model for the pinned screenshot window. It receives the bitmap through
 * MessageShowToppingWindow and keeps it in SaveBitmap. From there it either saves the bitmap on
 * the save command, discards it after confirmation on cancel, or, when MessageForceCloseWindow
 * arrives, closes the related windows, saves it and shows Annotate again. Every save goes through
 * GetPictureFileName and FileOperation.SaveAsPicture, followed by a SaveMsg publish and a modal
 * Thumbnail. Unsubscribe drops both subscriptions and is called on each path that closes the
 * window.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using PenKit.Event;
using PenKit.Utils;
using PenKit.Views;
using PenUtils;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PenKit.ViewModels
{
    class ToppingViewModel : BindableBase
    {
        readonly IContainerExtension container;
        readonly IDialogService dialog;
        readonly IEventAggregator aggregator;
        private MessageForceCloseWindow forceCloseEvent;
        SubscriptionToken messageShowToppingToken;

        public ToppingViewModel(IContainerExtension container, IDialogService dialog, IEventAggregator aggregator)
        {
            this.dialog = dialog;
            this.container = container;
            this.aggregator = aggregator;
            forceCloseEvent = aggregator.GetEvent<MessageForceCloseWindow>();
            // Here keepSubscriberReferenceAlive is true, so the subscription keeps this view model
            // alive until Unsubscribe runs.
            forceCloseEvent.Subscribe(ForceCloseWindow, ThreadOption.PublisherThread, true);
            // The token is kept so that this subscription can be disposed in Unsubscribe.
            messageShowToppingToken = aggregator.GetEvent<MessageShowToppingWindow>().Subscribe(ShowToppingWindow);
        }

        private void ShowToppingWindow(CroppedBitmap param)
        {
            SaveBitmap = param;
        }

        internal void Unsubscribe()
        {
            forceCloseEvent?.Unsubscribe(ForceCloseWindow);
            messageShowToppingToken?.Dispose();
            // Clearing the token means a second call does not dispose it again.
            messageShowToppingToken = null;
        }

        private void ForceCloseWindow(ForceCloseWin type)
        {
            // Subscriptions are dropped first, so this handler runs only once even if the event is
            // published again.
            Unsubscribe();

            // Without a bitmap there is nothing to save, and the application is shut down directly
            // instead of through SoftShutdown.
            if (SaveBitmap == null)
            {
                Logger.LoggerError("SaveBitmap is null.");
                Application.Current.Shutdown();
                return;
            }
            var winPickup = FrameworkElementHelper.GetWindow<Editor>(Application.Current);
            if (winPickup != null)
            {
                winPickup.Close();
            }

            // The Topping window is hidden and closed, and then the windows it owned are closed.
            var win = FrameworkElementHelper.GetWindow<Topping>(Application.Current);
            if (win != null)
            {
                win.Hide();
                win.Close();
                ApplicationEx.CloseAllChildWindows(Application.Current, win);
            }
            // Saving happens after the windows close; if the save fails, it is logged and the
            // thumbnail and Annotate are not shown.
            string path = FileOperateType.Snippet.GetPictureFileName();
            if (!FileOperation.SaveAsPicture(SaveBitmap, path))
            {
                Logger.LoggerError("Save picture failed.");
                return;
            }

            var thumbnail = container.Resolve<Thumbnail>();

            // SnippetClose marks this as a forced close, so the thumbnail disables itself and
            // closes sooner.
            SaveMsg saveMsg = new SaveMsg(SaveBitmap.ToBitmap(), path, ForceCloseWin.SnippetClose);
            aggregator.GetEvent<MessageShowSaveWindow>().Publish(saveMsg);
            thumbnail.ShowDialog();
            // After the modal thumbnail returns, Annotate is shown again and App.functionSwitching
            // is cleared.
            container.Resolve<Annotate>().Show();
            App.functionSwitching = false;

        }

        private CroppedBitmap saveBitmap;
        public CroppedBitmap SaveBitmap
        {
            get { return saveBitmap; }
            set { SetProperty(ref saveBitmap, value); }
        }

        DelegateCommand<Views.Topping> topCancelCommand;
        public DelegateCommand<Views.Topping> TopCancelCommand
        {
            get
            {
                return topCancelCommand ?? (topCancelCommand = new DelegateCommand<Views.Topping>(ExecuteTopCancelCommand));
            }
        }

        void ExecuteTopCancelCommand(Views.Topping topping)
        {
            DialogParameters param = new DialogParameters();
            param.Add("Message", LanguageManager.GetString("Whether_save_excerpt"));
            // Only OK discards the picture, closes the window and attempts a soft shutdown; any
            // other answer keeps everything, including the subscriptions.
            dialog.ShowDialog("DiagConfirm", param, callback =>
            {
                if (callback.Result == ButtonResult.OK)
                {
                    Unsubscribe();
                    topping?.Close();
                    ApplicationEx.SoftShutdown(Application.Current);
                }
            });
        }

        DelegateCommand<CroppedBitmap> topSaveCommand;
        public DelegateCommand<CroppedBitmap> TopSaveCommand
        {
            get
            {
                // The can-execute check always returns true; a null bitmap is handled inside the
                // command instead.
                return topSaveCommand ?? (topSaveCommand = new DelegateCommand<CroppedBitmap>(ExecuteTopSaveCommand, (s) => true));
            }
        }


        void ExecuteTopSaveCommand(CroppedBitmap croppedBitmap)
        {
            if (croppedBitmap == null)
            {
                Logger.LoggerError("Input param is null.");
                return;
            }

            // The file is saved before any window closes, and a failed save leaves the window and
            // subscriptions unchanged.
            string path = FileOperateType.Snippet.GetPictureFileName();
            if (!FileOperation.SaveAsPicture(croppedBitmap, path))
            {
                Logger.LoggerError("Save picture failed.");
                return;
            }

            Unsubscribe();
            var win = FrameworkElementHelper.GetWindow<Topping>(Application.Current);
            // The thumbnail appears from the Closed handler, after the Topping window has gone.
            // The SaveMsg is disposed when the modal thumbnail returns, and Butt marks an ordinary
            // save.
            win.Closed += (sender, e) =>
            {
                using (SaveMsg saveMsg = new SaveMsg(croppedBitmap.ToBitmap(), path, ForceCloseWin.Butt))
                {
                    var thumbnail = container.Resolve<Thumbnail>();
                    aggregator.GetEvent<MessageShowSaveWindow>().Publish(saveMsg);
                    thumbnail.ShowDialog();
                    ApplicationEx.SoftShutdown(Application.Current);
                }
            };
            win.Close();
        }
    }
}
