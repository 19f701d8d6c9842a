using System;
using System.Windows;
using System.Threading.Tasks;
using PenKit.Controls;
using PenKit.EventArgs;
using PenKit.Utils;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Events;
using Prism.Services.Dialogs;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Event = PenKit.Event;
using System.Runtime.InteropServices;

namespace PenKit.ViewModels
{
    /// <summary>
    /// This view model backs the full-screen Annotate window. It saves the ink as a picture or PDF,
    /// and it closes the window when a MessageForceCloseWindow event is received.
    /// </summary>
    public class AnnotateViewModel : BindableBase
    {
        private readonly IContainerExtension container;
        private readonly IDialogService dialog;
        private readonly IEventAggregator aggregator;

        private bool isCanExecuteCloseCommand;
        private Event.MessageForceCloseWindow forceCloseEvent;
        private SubscriptionToken subscriptionToken;

        /// <summary>
        /// The AnnotateViewModel
        /// </summary>
        /// <param name="container">param container</param>
        /// <param name="dialog">param dialog</param>
        /// <param name="aggregator">param aggregator</param>
        public AnnotateViewModel(IContainerExtension container, IDialogService dialog, IEventAggregator aggregator)
        {
            this.dialog = dialog;
            this.container = container;
            this.aggregator = aggregator;

            this.forceCloseEvent = this.aggregator.GetEvent<Event.MessageForceCloseWindow>();
            this.subscriptionToken = this.forceCloseEvent.Subscribe(this.ForceCloseWindow, ThreadOption.UIThread);
        }

        /// <summary>
        /// The ForceCloseWindow
        /// </summary>
        /// <param name="type">param type</param>
        private void ForceCloseWindow(Event.ForceCloseWin type)
        {
            // The view model unsubscribes before closing, so that a second force-close event
            // cannot run the close sequence twice.
            this.forceCloseEvent.Unsubscribe(this.ForceCloseWindow);
            this.forceCloseEvent = null;

            // Force to close the window
            this.isCanExecuteCloseCommand = true;
            Views.Annotate annotateWindow = PenUtils.FrameworkElementHelper.GetWindow<Views.Annotate>(Application.Current);
            if (annotateWindow != null)
            {
                // The close is posted to the dispatcher so it runs after the current event publish
                // has finished.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    ApplicationEx.CloseAllChildWindows(Application.Current, annotateWindow);
                    annotateWindow.Hide();
                    annotateWindow.Close();
                }));
            }
        }

        private DelegateCommand<Views.Annotate> annotateCancelCommand;

        public DelegateCommand<Views.Annotate> AnnotateCancelCommand =>
            annotateCancelCommand ?? (annotateCancelCommand = new DelegateCommand<Views.Annotate>(ExecuteAnnotateCancelCommand));

        private void ExecuteAnnotateCancelCommand(Views.Annotate annotate)
        {
            Action<Event.MessageForceCloseWindow, Window> closeAction = (Event.MessageForceCloseWindow msg, Window window) =>
            {
                // Logout events to prevent the process from not closing.
                msg?.Unsubscribe(this.ForceCloseWindow);
                window?.Close();
                ApplicationEx.SoftShutdown(Application.Current);
            };

            // An empty canvas has nothing to save, so the window closes without asking.
            if ((annotate?.annotateFullScreenCanvas?.Strokes?.Count ?? 0) == 0)
            {
                // Force to close the window
                closeAction.Invoke(this.forceCloseEvent, annotate);
                return;
            }

            DialogParameters dps = new DialogParameters();
            dps.Add("Message", PenUtils.LanguageManager.GetString("Whether_save_annotate"));
            this.dialog.ShowDialog("DiagConfirm", dps, callback =>
            {
                // Only OK closes the window. Cancel or None leaves the annotation open.
                if (callback.Result == ButtonResult.OK)
                {
                    // Force to close the window
                    closeAction.Invoke(this.forceCloseEvent, annotate);
                }
            });
        }

        private DelegateCommand<PenInkCanvas> saveAsPictureCommand;

        public DelegateCommand<PenInkCanvas> SaveAsPictureCommand => saveAsPictureCommand ?? (saveAsPictureCommand = new DelegateCommand<PenInkCanvas>(ExecuteSaveAsPictureCommand));

        private void ExecuteSaveAsPictureCommand(PenInkCanvas inkCanvas)
        {
            if (inkCanvas == null)
            {
                PenUtils.Logger.LoggerError("Invalid argument inkCanvas");
                return;
            }

            // If there is no object on the canvas, it returns directly; this scene will block the save shortcut key.
            if (inkCanvas.Strokes == null || inkCanvas.Strokes.Count == 0)
            {
                PenUtils.Logger.LoggerError("This scenario should not trigger the save command.");
                Application.Current.MainWindow.Close();
                return;
            }

            BitmapSource bmpSource = this.GenerateBitmap(inkCanvas);
            string file = PenKit.Utils.FileOperationTypeEx.GetPictureFileName(PenKit.Utils.FileOperateType.Annotate);
            if (!PenUtils.FileOperation.SaveAsPicture(bmpSource, file))
            {
                PenUtils.Logger.LoggerError("Save picture failed.");
                return;
            }

            this.ShowThumbnail(PenUtils.ScreenshotHelper.ToBitmap(bmpSource), file);
        }

        private DelegateCommand<PenInkCanvas> saveAsPdfCommand;

        public DelegateCommand<PenInkCanvas> SaveAsPdfCommand => saveAsPdfCommand ?? (saveAsPdfCommand = new DelegateCommand<PenInkCanvas>(ExecuteSaveAsPdfCommand));

        private void ExecuteSaveAsPdfCommand(PenInkCanvas inkCanvas)
        {
            if (inkCanvas == null)
            {
                PenUtils.Logger.LoggerError("Invalid argument inkCanvas");
                return;
            }

            BitmapSource bmpSource = this.GenerateBitmap(inkCanvas);

            // Save the image in PDF format in the temporary file directory so that it can be overwritten when saved repeatedly.
            string tempImageFile = PenKit.Utils.FileOperationTypeEx.GetPictureFileName(PenKit.Utils.FileOperateType.Temporary);
            // GenerateBitmap returns null for an element with no size. The null check here also
            // keeps the PixelWidth read below from failing.
            if (bmpSource == null || !PenUtils.FileOperation.SaveAsPicture(bmpSource, tempImageFile))
            {
                PenUtils.Logger.LoggerError("Save picture failed.");
                return;
            }

            // Convert images to PDF format files
            string file = PenKit.Utils.FileOperationTypeEx.GetPdfFileName(PenKit.Utils.FileOperateType.Annotate);
            if (!PenKit.Utils.PdfUtils.SaveAsPdf(
                tempImageFile,
                new System.Windows.Size
                {
                    Width = bmpSource.PixelWidth,
                    Height = bmpSource.PixelHeight
                },
            file, true))
            {
                PenUtils.Logger.LoggerError("Save pdf failed.");
                return;
            }

            this.ShowThumbnail(PenUtils.ScreenshotHelper.ToBitmap(bmpSource), file);
        }

        private DelegateCommand<PenInkCanvas> closingWindowCommand;

        public DelegateCommand<PenInkCanvas> ClosingWindowCommand =>
            closingWindowCommand ?? (closingWindowCommand = new DelegateCommand<PenInkCanvas>(ExecuteClosingWindowCommand));

        private void ExecuteClosingWindowCommand(PenInkCanvas annotateFullScreenCanvas)
        {
            // Delete event monitoring to release memory resources.
            this.forceCloseEvent?.Unsubscribe(this.ForceCloseWindow);

            // Force to close the window without a pop-up prompt.
            if (!this.isCanExecuteCloseCommand)
            {
                PenUtils.Logger.LoggerInfo("Close the window and exit without forcing the save.");
                return;
            }

            if (annotateFullScreenCanvas == null)
            {
                PenUtils.Logger.LoggerError("Input Param is null.");
                return;
            }

            if (annotateFullScreenCanvas.Strokes != null && annotateFullScreenCanvas.Strokes.Count > 0)
            {
                BitmapSource bmpSource = this.GenerateBitmap(annotateFullScreenCanvas);
                string file = PenKit.Utils.FileOperationTypeEx.GetPictureFileName(PenKit.Utils.FileOperateType.Annotate);
                if (!PenUtils.FileOperation.SaveAsPicture(bmpSource, file))
                {
                    PenUtils.Logger.LoggerError("Save picture failed.");
                    return;
                }

                Views.Thumbnail thumbnail = container.Resolve<Views.Thumbnail>();
                Event.SaveMsg msg = new Event.SaveMsg(PenUtils.ScreenshotHelper.ToBitmap(bmpSource), file, Event.ForceCloseWin.AnnotateClose);
                aggregator.GetEvent<Event.MessageShowSaveWindow>().Publish(msg);

                thumbnail?.ShowDialog();
            }

            container.Resolve<Views.Snippet>().Show();
            // The Snippet window has been shown by this point, so the mode switch started from the
            // navigation bar is complete.
            App.functionSwitching = false;
        }

        private Size GetScreenSize()
        {
            try
            {
                Task<Size> task = Task.Factory.StartNew(() =>
                {
                    // The thread is switched to per-monitor awareness so that GetSystemMetrics(0)
                    // and (1) return physical pixels. The old context is restored before
                    // returning.
                    PenUtils.DpiAwarenessContext oldContext = PenUtils.NativeMethods.SetThreadDpiAwarenessContext(PenUtils.DpiAwarenessContext.PerMonitorAware);
                    int width = PenUtils.NativeMethods.GetSystemMetrics(0);
                    int height = PenUtils.NativeMethods.GetSystemMetrics(1);
                    PenUtils.Logger.LoggerWarn($"screen size: ({width}, {height})");
                    PenUtils.NativeMethods.SetThreadDpiAwarenessContext(oldContext);
                    return new Size((double)width, (double)height);
                });

                // The work runs on another thread, so the DPI context of the UI thread is never
                // changed. If the task fails, WPF's logical screen size is used instead.
                task.Wait();
                if (task.IsCompleted && task.Exception == null)
                {
                    return task.Result;
                }

                return new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
            }
            catch (Exception exception)
            {
                PenUtils.Logger.LoggerError(exception.GetType().Name + " thrown while getting system dpi, " + ":\n" + exception.Message);
                return new Size(SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
            }
        }

        private BitmapSource GenerateBitmap(FrameworkElement element)
        {
            // Determine the DPI scale of the desktop. Since PerMonitor mode of application is set, it is necessary to use DPI-independent actualHeight and actualWidth to calculate the size 
            // of the final generated annotation map. The drawing canvas does not have DPI scaling, and the generated image is normal resolution. Without getting the DPI value, the generated 
            // annotated image size does not match and a black border appears.
            if (element == null || element.ActualHeight <= 0 || element.ActualWidth <= 0)
            {
                PenUtils.Logger.LoggerError("Invalid argument element");
                return null;
            }

            // In the case of multi-monitor DPIs, PerMonitorAwareV2 is set in manifest, which will result in multi-monitor DPIs scaling disabled during canvas saving as images.
            // In this scene, do not use TransformToDevice to scale the picture display, which will result in the display position does not match with the original transparent canvas.
            Size desktopSize = GetScreenSize();
            double dx = desktopSize.Width / element.ActualWidth;
            double dy = desktopSize.Height / element.ActualHeight;
            // The bitmap has the desktop's pixel size, and its DPI is scaled so that the element
            // fills it. For example, a screen of 2880 pixels with an ActualWidth of 1920 gives dx
            // = 1.5 and 144 DPI.
            RenderTargetBitmap bmpSource = new RenderTargetBitmap((int)desktopSize.Width, (int)desktopSize.Height, dx * 96, dy * 96, PixelFormats.Default);
            bmpSource.Render(element);
            return bmpSource;
        }

        private void ShowThumbnail(System.Drawing.Bitmap bitmap, string file)
        {
            if (bitmap == null)
            {
                PenUtils.Logger.LoggerError("Invalid argument bitmap");
                return;
            }

            if (!File.Exists(file))
            {
                PenUtils.Logger.LoggerError("Invalid argument file");
                return;
            }

            // Use Closed instead of Closing to perform saving operations to prevent the thumbnail window from failing to resolve after closing.
            Views.Annotate annotate = PenUtils.FrameworkElementHelper.GetWindow<Views.Annotate>(Application.Current);
            // The handler is attached before the null check. A null Annotate window would throw on
            // this line before the check is reached.
            annotate.Closed += (object sender, System.EventArgs e) =>
            {
                // The picture must be loaded into the message, otherwise the picture cannot be completely loaded when the window is sent to Prism. As it is a bitmap, the memory resource must 
                // be released by using the using statement.
                using (Event.SaveMsg msg = new Event.SaveMsg(bitmap, file, Event.ForceCloseWin.Butt))
                {
                    // You cannot obtain thumbnail windows by using GetWindow untill the Prism controller receives a message to register the thumbnail window. Prism is not responding right now 
                    // because the Annotate window is about to close.
                    Views.Thumbnail thumbnail = container.Resolve<Views.Thumbnail>();
                    aggregator.GetEvent<Event.MessageShowSaveWindow>().Publish(msg);
                    // ShowDialog blocks until the thumbnail window closes. Only then does the
                    // using block dispose the bitmap, after which the application shuts down.
                    thumbnail.ShowDialog();
                }

                PenKit.Utils.ApplicationEx.SoftShutdown(Application.Current);
            };

            // Move this function after the event registration so as to prevent the controller from blocking when generating thumbnails.
            if (annotate == null)
            {
                return;
            }

            annotate.Close();
        }
    }
}
