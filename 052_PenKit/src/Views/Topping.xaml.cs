using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using PenKit.Controls;
using PenKit.EventArgs;
using Prism.Ioc;
using Event = PenKit.Event;

namespace PenKit.Views
{
    /// <summary>
    /// The topping image window.
    /// </summary>
    public partial class Topping : Window
    {
        private readonly Prism.Ioc.IContainerExtension container;
        private readonly Prism.Events.IEventAggregator aggregator;

        private System.Windows.Media.Imaging.CroppedBitmap croppedBitmap;

        /// <summary>
        /// Indicates whether to save.
        /// </summary>
        private bool saveRequired;

        private System.Windows.Interop.HwndSource source;

        /// <summary>
        /// The offset between the window and the border of the screen.
        /// </summary>
        private const double MarginToScreenBorder = 20;

        // The height of the taskbar.
        private const double TaskbarHeight = 40;

        // Set a margin between the card and the toolbar above and below to prevent the toolbar from overlapping with the cropped image when the topping image window is enlarged to the horizontal center of the screen.
        private const double toolbarTopAndBottomMargin = 20;

        /// <summary>
        /// The Topping
        /// </summary>
        /// <param name="container">param container</param>
        /// <param name="aggregator">param aggregator</param>
        public Topping(Prism.Ioc.IContainerExtension container, Prism.Events.IEventAggregator aggregator)
        {
            InitializeComponent();
            // The constructor used by the container leaves the bitmap unset; OnLoaded then logs
            // and returns early, because the save button carries no Tag.
            this.screenshotArea.Height = PenKit.Utils.Consts.TopWindowHeight;
            this.screenshotArea.Width = PenKit.Utils.Consts.TopWindowWidth;

            this.container = container;
            this.aggregator = aggregator;
        }

        /// <summary>
        /// The Topping
        /// </summary>
        /// <param name="croppedBitmap">croppedBitmap</param>
        /// <param name="saveRequired">SaveRequired</param>
        public Topping(CroppedBitmap croppedBitmap, bool saveRequired)
        {
            InitializeComponent();

            // OnLoaded reads the bitmap back from this Tag, not from the field, so the Tag must be
            // set before the window loads.
            this.saveButton.Tag = croppedBitmap;
            this.croppedBitmap = croppedBitmap;
            this.saveRequired = saveRequired;

            // Set window default size.
            this.screenshotArea.Height = PenKit.Utils.Consts.TopWindowHeight;
            this.screenshotArea.Width = PenKit.Utils.Consts.TopWindowWidth;
        }

        /// <summary>
        /// OnClosed
        /// </summary>
        /// <param name="e">param e</param>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);

            (this.DataContext as PenKit.ViewModels.ToppingViewModel)?.Unsubscribe();
        }

        /// <summary>
        /// The OnLoaded method
        /// </summary>
        /// <param name="sender">param sender</param>
        /// <param name="e">param e</param>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.saveButton.Tag == null)
            {
                PenUtils.Logger.LoggerError("Input CroppedBitmap param is null.");
                return;
            }

            // The Tag is set only to a CroppedBitmap or to null, so this cast does not fail in
            // practice.
            this.croppedBitmap = this.saveButton.Tag as System.Windows.Media.Imaging.CroppedBitmap;
            // We need to display crop image followed with Save and Cancel buttons.
            this.saveRequired = true;

            // Render screenshot on the top window.
            RenderScreenshot(this.croppedBitmap);

            // Set the topping screenshot window at the bottom right corner of the screen after it is loaded.
            this.Left = System.Windows.SystemParameters.PrimaryScreenWidth - this.ActualWidth - MarginToScreenBorder;
            // This places the window in the bottom-right corner of the primary screen, above the
            // taskbar. ActualWidth and ActualHeight are only meaningful after layout, which is why
            // this runs in Loaded.
            this.Top = System.Windows.SystemParameters.PrimaryScreenHeight - this.ActualHeight - PenUtils.GlobalParameters.TaskbarHeight - MarginToScreenBorder;
            // The HwndSource exists only once the window has a handle. The hook lets WM_MOVING
            // keep the window on screen while it is dragged.
            this.source = (System.Windows.Interop.HwndSource)System.Windows.PresentationSource.FromVisual(this);
            if (this.source != null)
            {
                IntPtr handle = this.source.Handle;
                PenUtils.Logger.LoggerInfo("Add WindowProc callback");
                this.source.AddHook(this.WindowProc);
            }

            e.Handled = true;
        }

        /// <summary>
        /// The OnBtnClick method.
        /// </summary>
        /// <param name="sender">param sender</param>
        /// <param name="e">param e</param>
        private void OnPenBtnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A null result means the edit produced no new image, so the current image and
                // save state stay as they are.
                System.Windows.Media.Imaging.CroppedBitmap editedBitmap = Editor.Edit(this.croppedBitmap);
                if (editedBitmap == null)
                {
                    return;
                }

                this.saveRequired = true;
                this.croppedBitmap = editedBitmap;

                // The Tag is kept in step with the field so that both the save button and OnLoaded
                // see the edited image.
                this.saveButton.Tag = editedBitmap;

                RenderScreenshot(editedBitmap);
            }
            catch (System.Exception exception)
            {
                PenUtils.Logger.LoggerError(exception.GetType().Name + " thrown while editing screenshot, see below for more details:\n"
                    + exception.Message);
            }
        }

        private void CloseMainWindow()
        {
            PenUtils.FrameworkElementHelper.GetWindow<Editor>(System.Windows.Application.Current)?.Close();
            PenUtils.FrameworkElementHelper.GetWindow<Views.Snippet>(System.Windows.Application.Current)?.Close();
        }

        /// <summary>
        /// The OnMouseLeftButtonDown method.
        /// </summary>
        /// <param name="sender">param sender</param>
        /// <param name="e">param e</param>
        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not down, so the method returns early in
                // that case.
                if (System.Windows.Input.Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }

                // The toolbar is hidden while the window is dragged. DragMove blocks until the
                // mouse is released, so the finally block shows the toolbar again only after the
                // move ends.
                this.toolBar.Visibility = Visibility.Collapsed;
                DragMove();
                e.Handled = true;
            }
            catch (System.Exception ex)
            {
                PenUtils.Logger.LoggerError(ex.GetType().Name + " thrown while dragging move window, exception message:\n"
                    + ex.Message);
            }
            finally
            {
                this.toolBar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The OnDragStart method.
        /// </summary>
        /// <param name="sender">param sender</param>
        /// <param name="e">param e</param>
        private void OnDragStart(object sender, DragStartRountedEventArgs e)
        {
            // Capturing the stylus and mouse keeps input events going to this window while the
            // drag is in progress.
            this.CaptureStylus();
            this.CaptureMouse();

            double opacity = 0.5;
            this.toolBar.Visibility = Visibility.Collapsed;
            this.screenshotArea.Opacity = opacity;
            this.screenshotImageBorder.Opacity = opacity;

            e.Handled = true;
        }

        /// <summary>
        /// The OnDragEnd method.
        /// </summary>
        /// <param name="sender">param sender</param>
        /// <param name="e">param e</param>
        private void OnDragEnd(object sender, DragEndRoutedEventArgs e)
        {
            e.Handled = true;

            // A drop that no target accepted reports None. In that case the image stays in this
            // window and a toast is shown instead.
            if (e.ActualEffects != System.Windows.DragDropEffects.None)
            {
                // For telemetry.
                PenKit.Utils.TelemetryDragDropAttribute attribute =
                    PenKit.Utils.EnumHelper.GetAttribute<PenKit.Utils.TelemetryDragDropAttribute>(PenKit.Utils.Telemetry.GetPoint(sender as DependencyObject));
                attribute?.PutTelemetryData(e.TargetProcessName);

                // Save in drag target application with no system default application dialog box.
                this.saveRequired = false;
                Close();
                PenKit.Utils.ApplicationEx.SoftShutdown(System.Windows.Application.Current);
            }
            else
            {
                // Restore status
                double opacity = 1.0;
                this.screenshotImageBorder.Opacity = opacity;
                this.screenshotArea.Opacity = opacity;
                this.toolBar.Visibility = System.Windows.Visibility.Visible;

                Prism.Ioc.IContainerProvider containerProvider = container ?? Prism.Ioc.ContainerLocator.Container;
                PenKit.Views.PromptWindow promptWindow = containerProvider.Resolve<Views.PromptWindow>();
                Prism.Events.IEventAggregator eventAggregator = aggregator ?? containerProvider.Resolve<Prism.Events.IEventAggregator>();
                // The toast text is published before Show, so the prompt window's view model
                // already holds the message when the window appears.
                eventAggregator.GetEvent<Event.MessageShowPromptWindow>().Publish(PenUtils.LanguageManager.GetString("Toast_not_supported_drag"));
                promptWindow.Show();
            }
        }

        /// <summary>
        /// The RenderScreenshot method.
        /// </summary>
        /// <param name="croppedBitmap">param croppedBitmap</param>
        private void RenderScreenshot(System.Windows.Media.Imaging.CroppedBitmap croppedBitmap)
        {
            if (croppedBitmap == null)
            {
                PenUtils.Logger.LoggerError("Invalid croppedBitmap parameter, nothing to render.");
                return;
            }

            // Resize image to fit the window.
            const double gap = 5.0;
            // A 5-unit gap is kept on each side. For example, a 300 x 200 area leaves 290 x 190
            // for the image.
            double windowWidth = this.screenshotArea.Width - gap * 2.0;
            // Adjust the height position to add a gap.
            double windowHeight = this.screenshotArea.Height - gap * 2.0;

            // Calculate the width and height of the picture that fits in the window. Mantain the aspect ratio and fullfill the window as much as possible.
            double newWidth = System.Math.Min(windowWidth, croppedBitmap.Width);
            double newHeight = System.Math.Min(windowHeight, croppedBitmap.Height);

            // Only the side that sets the limit is kept; the other side is scaled to preserve the
            // aspect ratio. For example, a 580 x 190 bitmap in a 290 x 190 space gives a first fit
            // of 290 x 190 (ratio 1.53, which is below 3.05). The else branch then gives a height
            // of 290 x 190 / 580 = 95.
            if (newWidth / newHeight >= (croppedBitmap.Width / croppedBitmap.Height))
            {
                newWidth = (newHeight * croppedBitmap.Width) / croppedBitmap.Height;
            }
            else
            {
                newHeight = (newWidth * croppedBitmap.Height) / croppedBitmap.Width;
            }

            this.screenshotImage.Width = newWidth;
            this.screenshotImage.Height = newHeight;

            // Calculate the margin size of the picture in the window. Center the zoomed picture.
            double marginLeftRight = (this.screenshotArea.Width - newWidth) / 2.0;
            // The leftover space is split evenly so the image sits in the centre. For example,
            // (200 - 95) / 2 = 52.5 at the top and at the bottom.
            double marginTopBottom = (this.screenshotArea.Height - newHeight) / 2.0;

            this.screenshotImageBorder.Margin = new System.Windows.Thickness(marginLeftRight, marginTopBottom, marginLeftRight, marginTopBottom);
            this.screenshotImage.Source = croppedBitmap;

            // The aggregator is null when this window was built with the bitmap constructor, so
            // the publish is skipped in that case.
            aggregator?.GetEvent<Event.MessageShowToppingWindow>().Publish(croppedBitmap);
        }

        private static double GetTaskbarHeight()
        {
            // When the system is multi-screen and the drag spans each screen, use a specified height of 40 pixels to identify the taskbar on the screen.
            const double height = 40;
            // The taskbar height is taken as the screen height minus the work-area height and the
            // caption height. The result is never less than 40.
            double taskbarHeight = System.Windows.SystemParameters.PrimaryScreenHeight - System.Windows.SystemParameters.FullPrimaryScreenHeight
                - System.Windows.SystemParameters.CaptionHeight;

            return Math.Max(height, taskbarHeight);
        }

        /// <summary>
        /// The WindowProc method.
        /// </summary>
        /// <param name="hwnd">param hwnd</param>
        /// <param name="msg">param msg</param>
        /// <param name="wParam">param wParam</param>
        /// <param name="lParam">param lParam</param>
        /// <param name="handled">param handled</param>
        /// <returns>Return IntPtr</returns>
        private System.IntPtr WindowProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            try
            {
                // WM_MOVING passes a pointer to the proposed window rectangle, in screen pixels,
                // in lParam. Changing that rectangle in place changes where the window goes.
                const int WM_MOVING = 0x216;

                if (msg != WM_MOVING)
                {
                    handled = false;
                    return IntPtr.Zero;
                }

                PenUtils.RECT rcAllScreen = new PenUtils.RECT
                {
                    Left = 0,
                    Top = 0,
                    Right = (int)PenUtils.GlobalParameters.PrimaryScreenWidthInPixels,
                    Bottom = (int)PenUtils.GlobalParameters.PrimaryScreenClientAreaHeightInPixels
                };

                // The window is kept inside the primary screen's client area. A rectangle that
                // crosses an edge is shifted back without being resized.
                PenUtils.RECT rcResult =
                    (PenUtils.RECT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(PenUtils.RECT));

                // Limit the size so that it does not exceed the screen.
                if (rcResult.Left < rcAllScreen.Left)
                {
                    rcResult.Right = rcResult.Right + (rcAllScreen.Left - rcResult.Left);
                    rcResult.Left = rcAllScreen.Left;
                }

                if (rcResult.Top < rcAllScreen.Top)
                {
                    rcResult.Bottom = rcResult.Bottom + (rcAllScreen.Top - rcResult.Top);
                    rcResult.Top = rcAllScreen.Top;
                }

                if (rcResult.Right >= rcAllScreen.Right)
                {
                    // This shifts the window left by the amount it overran, keeping its width. For
                    // example, with a screen Right of 1920 and a rectangle of 1800 to 2000, the
                    // result is 1719 to 1919.
                    rcResult.Left = rcAllScreen.Right - rcResult.Right + rcResult.Left - 1;
                    rcResult.Right = rcAllScreen.Right - 1;
                }

                if (rcResult.Bottom >= rcAllScreen.Bottom)
                {
                    rcResult.Top = rcAllScreen.Bottom - rcResult.Bottom + rcResult.Top - 1;
                    rcResult.Bottom = rcAllScreen.Bottom - 1;
                }

                // The adjusted rectangle is written back into the buffer the system supplied.
                // Returning TRUE marks the message as handled.
                System.Runtime.InteropServices.Marshal.StructureToPtr(rcResult, lParam, true);
                handled = true;
                return new IntPtr(1);
            }
            catch (System.Exception exception)
            {
                PenUtils.Logger.LoggerError(exception.GetType().Name + " thrown while handling window message, exception message:\n" + exception.Message);
                handled = false;
                return IntPtr.Zero;
            }

        }
    }
}
