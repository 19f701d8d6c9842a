/*
 * Shows a captured snippet in a small pinned window and lets the user edit it, drag it into
 * another application, save it or discard it. The fields croppedBitmap and saveRequired are shared
 * by all handlers: editing replaces the bitmap and sets the flag, while discarding, a completed
 * drag-out or a save attempt clears it. OnClosing writes the bitmap to disk only while the flag is
 * still set. When the window loads, it renders the image, moves to the bottom-right corner and
 * hooks its window procedure so that moves are clamped to the primary screen.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using PenKit.Controls;
using PenKit.Utils;

namespace PenKit.Snippet
{
    /// <summary>
    /// Topping window shown after snippet was taken
    /// </summary>
    public partial class Topping: Window
    {
        /// <summary>
        /// Current image to show and save; it is replaced after a successful edit, so later saves
        /// and edits use the edited version.
        /// </summary>
        private CroppedBitmap croppedBitmap;
        /// <summary>
        /// When true, OnClosing saves croppedBitmap; it starts from the constructor argument.
        /// </summary>
        private bool saveRequired;
        /// <summary>
        /// Gap in device-independent units kept between the window and the screen edges when it is
        /// placed in OnLoaded.
        /// </summary>
        private const double MarginToScreenBorder = 20;
        /// <summary>
        /// Lower bound that GetTaskbarHeight returns.
        /// </summary>
        private const double TaskbarHeight = 40;
        private const double toolbarTopAndBottomMargin = 20;
        /// <summary>
        /// Win32 WM_MOVING message id; its lParam points to a RECT holding the window's proposed
        /// position in screen pixels.
        /// </summary>
        private const int WmMoving = 0x0216;
        /// <summary>
        /// Keeps the HwndSource that WindowProc is attached to.
        /// </summary>
        private HwndSource source;        

        public Topping(CroppedBitmap croppedBitmap, bool saveRequired)
        {
            this.InitializeComponent();
            this.croppedBitmap = croppedBitmap;
            this.saveRequired = saveRequired;
            // Fixes the display area first, because RenderScreenshot reads these sizes as the box
            // the image must fit in.
            screenshotArea.Height = Consts.TopWindowHeight;
            screenshotArea.Width = Consts.TopWindowWidth;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Any close path that still has saveRequired set writes the image here.
            if (saveRequired)
            {
                this.SaveScreenshot();
            }
            PenUtils.Logger.LoggerInfo("Closing pin window");
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.RenderScreenshot(this.croppedBitmap);
            // HACK: Move window to bottom right corner and lift window top by taskbar height.
            Left = SystemParameters.PrimaryScreenWidth - ActualWidth - MarginToScreenBorder;
            // Example: on a 1920x1080 screen with a 400x300 window and a 40-unit taskbar, Left =
            // 1920-400-20 = 1500 and Top = 1080-300-40-20 = 720.
            Top = SystemParameters.PrimaryScreenHeight - ActualHeight - PenUtils.GlobalParameters.TaskbarHeight - MarginToScreenBorder;
            // The HwndSource exists only once the window has a Win32 handle, which is why the hook
            // is added in Loaded rather than in the constructor.
            source = (HwndSource)PresentationSource.FromVisual(this);
            if (source != null)
            {
                IntPtr handle = source.Handle;
                PenUtils.Logger.LoggerInfo("Add WindowProc callback");
                source.AddHook(new HwndSourceHook(WindowProc));
            }
            e.Handled = true;
        }

        private void OnSaveBtnClick(object sender, RoutedEventArgs e)
        {
            PenUtils.Logger.LoggerInfo("Save button clicked");
            // This handler does not save by itself; it closes the Editor and Snippet windows found
            // in the application.
            this.CloseMainWindow();        
        }

        private void OnPenBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The pinned window is hidden while the editor runs; the finally block shows it
                // again whether the edit returns, cancels or throws.
                this.Hide();
                CroppedBitmap editedpCroppedBitmap = Editor.Edit(this.croppedBitmap);
                // A null result means no edit, so the old bitmap and saveRequired are kept.
                if (editedpCroppedBitmap == null)
                {
                    return;
                }
                // Marking the edit as unsaved makes OnClosing write the edited image.
                this.saveRequired = true;
                this.croppedBitmap = editedpCroppedBitmap;
                this.RenderScreenshot(editedpCroppedBitmap);
            }
            catch(Exception ex)
            {
                PenUtils.Logger.LoggerError(string.Format("Error occurred while editing screenshot, see below for more details:\n{0}", ex));
            }
            finally
            {
                this.Show();
            }
        }

        private void CloseMainWindow()
        {
            // Each window is looked up in the application; the null-conditional Close skips
            // windows that are not open.
            var editorWindow = PenUtils.FrameworkElementHelper.GetWindow<Editor>(Application.Current);
            editorWindow?.Close();
            var snippetWindow = PenUtils.FrameworkElementHelper.GetWindow<Snippet>(Application.Current);
            snippetWindow?.Close();
        }

        private void OnCloseBtnClick(object sender, RoutedEventArgs e)
        {
            var result = CustomMessageBox.Show(PenUtils.LanguageManager.GetString("Whether_save_excerpt"));
            // Only a true result discards; false or null leaves everything open.
            if (result == true)
            {
                PenUtils.Logger.LoggerInfo("Discard screenshot and close window");
                // Cleared before closing so that OnClosing does not save the discarded image.
                this.saveRequired = false;
                this.CloseMainWindow();
                NavigationBar.CloseApplication();
            } 
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }
                PenUtils.Logger.LoggerInfo("Move window");
                // The toolbar is hidden during the move; DragMove blocks until the button is
                // released, so the finally block restores the toolbar after the move ends or
                // fails.
                this.toolBar.Visibility = Visibility.Collapsed;
                this.DragMove();
                e.Handled = true;
            }
            catch(Exception ex)
            {
                PenUtils.Logger.LoggerError("Error occurred while dragging move window, " + string.Format("see below for more details:\n{0}", ex));
            }
            finally
            {
                this.toolBar.Visibility = Visibility.Visible;
            }            
        }

        private void OnDragStart(object sender, EventArgs.DragStartRountedEventArgs e)
        {
            // Capturing the stylus and mouse keeps input on this window for the drag-out, and the
            // half opacity shows the image is being dragged.
            this.CaptureStylus();
            this.CaptureMouse();
            double opacity = 0.5;
            this.toolBar.Visibility = Visibility.Collapsed;
            this.screenshotArea.Opacity = opacity;
            this.screenshotImageBorder.Opacity = opacity;
            e.Handled = true;
            PenUtils.Logger.LoggerInfo("Start to drag screenshot");
        }

        private void OnDragEnd(object sender, EventArgs.DragEndRoutedEventArgs e)
        {
            e.Handled = true;
            PenUtils.Logger.LoggerInfo("Drag screenshot finished(ActualEffects:" + 
                string.Format(" {0}, target process:{1})", e.ActualEffects, e.TargetProcessName));
            // None means no drop target accepted the image, so the visuals are restored, a toast
            // is shown and the window stays open.
            if (e.ActualEffects == DragDropEffects.None)
            {
                double opacity = 1;
                this.screenshotImageBorder.Opacity = opacity;
                this.screenshotArea.Opacity = opacity;
                this.toolBar.Visibility = Visibility.Visible;
                CustomToastWindow.ShowToastWindow(PenUtils.LanguageManager.GetString("Toast_not_supported_drag"), false);
                return;
            }
            // Telemetry is sent only if the sender's telemetry point carries a
            // TelemetryDragDropAttribute; otherwise the null-conditional skips it.
            EnumHelper.GetAttribute<TelemetryDragDropAttribute>(Telemetry.GetPoint(sender as DependencyObject))?.PutTelemetryData(e.TargetProcessName);
            // The image went to another process, so nothing is saved when the application closes.
            this.saveRequired = false;
            NavigationBar.CloseApplication();
        }

        private void RenderScreenshot(CroppedBitmap croppedBitmap)
        {
            if (croppedBitmap == null)
            {
                PenUtils.Logger.LoggerError("Invalid croppedBitmap parameter, nothing to render.");
                return;
            }
            // A 10-unit inset, 5 on each side, keeps the image off the area's edges; Math.Min
            // below means small images are never enlarged.
            double maxScreenshotWidth = this.screenshotArea.Width - 10;
            double maxScreenshotHeight = this.screenshotArea.Height - 10;
            double screenshotWidth = Math.Min(maxScreenshotWidth, croppedBitmap.Width);
            double screenshotHeight = Math.Min(maxScreenshotHeight, croppedBitmap.Height);
            // Example: a 300x200 area gives a 290x190 box; an 800x400 bitmap has ratio 2, and
            // 290/190 is about 1.53, which is below 2, so the else branch sets height =
            // 290*400/800 = 145.
            double croppedRatio = croppedBitmap.Width / croppedBitmap.Height;
            // If the box is relatively wider than the image, height is the limit and width is
            // recomputed; otherwise width is the limit.
            if (screenshotWidth / screenshotHeight >= croppedRatio)
            {
                screenshotWidth = screenshotHeight * croppedBitmap.Width / croppedBitmap.Height;
            }
            else
            {
                screenshotHeight = screenshotWidth * croppedBitmap.Height / croppedBitmap.Width;
            }
            this.screenshotImage.Width = screenshotWidth;
            this.screenshotImage.Height = screenshotHeight;
            // Equal margins centre the image; in the example above they are (300-290)/2 = 5 and
            // (200-145)/2 = 27.5.
            double margin = (this.screenshotArea.Width - (screenshotWidth)) / 2;
            double heightMargin = (this.screenshotArea.Height - screenshotHeight) / 2;
            this.screenshotImageBorder.Margin = new Thickness(margin, heightMargin, margin, heightMargin);
            this.screenshotImage.Source = croppedBitmap;
        }

        private void SaveScreenshot()
        {
            if (this.croppedBitmap == null)
            {
                PenUtils.Logger.LoggerError("Current CroppedBitmap is null, nothing to save.");
                return;
            }
            PenUtils.Logger.LoggerInfo("Save screenshot");
            // The flag is cleared before the attempt, so a failed save is not retried on close; a
            // failed save just skips the toast.
            this.saveRequired = false;
            if (!PenUtils.FileOperation.Save(this.croppedBitmap, FileOperationTypeEx.GetFileName(FileOperateType.Snippet)))
            {
                return;
            }
            CustomToastWindow.ShowToastWindow(PenUtils.LanguageManager.GetString("Saved_gallery"));
        }

        /// <summary>
        /// The height of the task bar
        /// </summary>
        /// <returns>Height of the task bar</returns>
        private static double GetTaskbarHeight()
        {
            // The taskbar is estimated as the screen height minus the full-screen client height
            // minus the caption height, and the result is never below 40.
            var taskbarHeight = SystemParameters.PrimaryScreenHeight - SystemParameters.FullPrimaryScreenHeight -
                                SystemParameters.CaptionHeight;
            return Math.Max(TaskbarHeight,taskbarHeight);
        }

        /// <summary>
        /// Used to specify the size of the window that is moving and force the window to fit in screen's working area
        /// Can be effective when the screen is high dpi.
        /// </summary>
        /// <param name="hwnd">Handle to the window</param>
        /// <param name="msg">Message that is sent</param>
        /// <param name="wParam">Message parameter</param>
        /// <param name="lParam">Message parameter, to a RECT structure that contains the screen coordinates</param>
        /// <param name="handled">Whether the message is handled</param>
        /// <returns>Result of the procedure</returns>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // Every message other than WM_MOVING passes through unhandled.
                if (msg != WmMoving)
                {
                    handled = false;
                    return IntPtr.Zero;
                }
                // The bounds are in physical pixels, the same units as the WM_MOVING RECT, so
                // clamping stays correct on high-DPI screens.
                PenUtils.RECT actualDesktopWindowArea = new PenUtils.RECT
                {
                    Left = 0,
                    Top = 0,
                    Right = (int)PenUtils.GlobalParameters.PrimaryScreenWidthInPixels,
                    Bottom = (int)PenUtils.GlobalParameters.PrimaryScreenClientAreaHeightInPixels
                };
                // Marshal.PtrToStructure: Allocates a managed object of the specified type, 
                // and copies data from a
                // platform heap block to the new object.
                PenUtils.RECT adjustedWindowContainer =  
                    (PenUtils.RECT)Marshal.PtrToStructure(lParam, typeof(PenUtils.RECT));

                // Shifting both edges keeps the width; for example, Left -30 and Right 370 become
                // Left 0 and Right 400.
                if (adjustedWindowContainer.Left < actualDesktopWindowArea.Left)
                {
                    adjustedWindowContainer.Right = adjustedWindowContainer.Right
                        + actualDesktopWindowArea.Left 
                        - adjustedWindowContainer.Left;
                    adjustedWindowContainer.Left = actualDesktopWindowArea.Left;
                }
                if (adjustedWindowContainer.Top < actualDesktopWindowArea.Top)
                {
                    adjustedWindowContainer.Bottom = adjustedWindowContainer.Bottom 
                        + actualDesktopWindowArea.Top 
                        - adjustedWindowContainer.Top;
                    adjustedWindowContainer.Top = actualDesktopWindowArea.Top;
                }
                // The right bound is treated as exclusive; with a bound of 1920, Left 1700 and
                // Right 2000 become Left 1619 and Right 1919, keeping the width of 300. Because
                // these checks come after the left and top checks, a window larger than the screen
                // ends up aligned to the right and bottom.
                if (adjustedWindowContainer.Right >= actualDesktopWindowArea.Right)
                {
                    adjustedWindowContainer.Left = actualDesktopWindowArea.Right 
                        - adjustedWindowContainer.Right 
                        + adjustedWindowContainer.Left 
                        - 1;
                    adjustedWindowContainer.Right = actualDesktopWindowArea.Right - 1;
                }
                if (adjustedWindowContainer.Bottom >= actualDesktopWindowArea.Bottom)
                {
                    adjustedWindowContainer.Top = actualDesktopWindowArea.Bottom 
                        - adjustedWindowContainer.Bottom 
                        + adjustedWindowContainer.Top 
                        - 1;
                    adjustedWindowContainer.Bottom = actualDesktopWindowArea.Bottom - 1;
                }
                // Marshal.StructureToPtr: Marshals data from a managed object to an unmanaged block of memory.
                Marshal.StructureToPtr(adjustedWindowContainer, lParam, true);
                handled = true;
                // handled=true stops WPF from processing the message further, and returning 1
                // reports that the rectangle was changed.
                return new IntPtr(1);
            }
            catch(Exception ex)
            {
                // On error the message falls back to default handling, so the move goes ahead
                // unclamped.
                PenUtils.Logger.LoggerError("Error occurred while handling window message, " + string.Format("see below for more details:\n{0}", ex));
                handled = false;
                return IntPtr.Zero;
            }
        }
    }
}
