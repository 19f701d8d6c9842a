/*
 * Handles a selected screenshot region: choosing or changing the region and editing it set a
 * shared saveRequired flag, and closing the window saves the image whenever that flag is still
 * set. The buttons send the screenshot to the editor, pin it in a Topping window, save by closing,
 * or discard and exit. Dragging hides the window, then either exits after a successful drop or
 * shows it again. isClosing stops the editor flow from re-showing a window that is already
 * closing.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using PenKit.Controls;
using PenKit.EventArgs;
using PenKit.Utils;
using PenUtils;
using static PenUtils.FileOperation;
using static PenUtils.NativeMethods;

namespace PenKit.Snippet
{
    /// <summary>
    /// Snippet.xaml 的交互逻辑
    /// </summary>
    public partial class Snippet : Window
    {
        /// <summary>
        /// 是否需要保存截图
        /// </summary>
        private bool saveRequired = false;

        /// <summary>
        /// 标记是否正在关闭窗体
        /// </summary>
        private bool isClosing = false;

        /// <summary>
        /// Construct of Snippet.xaml
        /// </summary>
        public Snippet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing the Snippet Window
        /// </summary>
        protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
        {
            base.OnClosing(e);
            Logger.LoggerInfo("Closing Snippet window");
            // Set before the child windows are closed, so if an Editor.Edit call in OnPenBtnClick
            // returns because its editor was closed here, that handler does not show this window
            // again.
            isClosing = true;
            CloseChildWindows();
            // Every close path saves here unless a handler cleared the flag first, as the discard,
            // drag-success and pin paths do; the save button relies on this to save.
            if (saveRequired)
            {
                SaveScreenshot();
            }
        }

        /// <summary>
        /// Close the opened sub-windows
        /// </summary>
        private void CloseChildWindows()
        {
            // Looks up any open editor and pinned window; the null-conditional calls make this a
            // no-op when none is open.
            Editor editWindow = FrameworkElementHelper.GetWindow<Editor>(Application.Current);
            editWindow?.Close();
            Topping toppingWindow = FrameworkElementHelper.GetWindow<Topping>(Application.Current);
            toppingWindow?.Close();
        }

        /// <summary>
        /// Drag截取的screenshot来分享
        /// </summary>
        private void OnDragStart(object sender, DragStartRountedEventArgs e)
        {
            Hide();
            Logger.LoggerInfo("Start to drag screenshot");
        }
        private void OnDragEnd(object sender, DragEndRoutedEventArgs e)
        {
            e.Handled = true;
            Logger.LoggerInfo($"Drag screenshot finished(ActualEffects: {e ?. ActualEffects}," + 
                $" target process: {e ?. TargetProcessName}");
            // show window if drag failed 
            if (e?.ActualEffects == System.Windows.DragDropEffects.None)
            {
                // None means no drop target accepted the image, so the hidden window comes back
                // with a toast instead of exiting.
                Show();
                CustomToastWindow.ShowToastWindow(LanguageManager.GetString("Toast_not_supported_drag"), false);
            }
            else
            {
                // for telemetry: record the drag target process name
                EnumHelper.GetAttribute<TelemetryDragDropAttribute>(Telemetry.GetPoint(sender as DependencyObject))
                    ?.PutTelemetryData(e?.TargetProcessName);
                // The image has gone to another process, so the flag is cleared and a later
                // OnClosing does not also save it.
                saveRequired = false;
                NavigationBar.CloseApplication();
            }
        }
        
        /// <summary>
        /// Handle screenShotPanel's pen end event
        /// </summary>
        private void OnScreenShotPanelPenEnd(object sender, PenEndRoutedEventArgs e)
        {
            // An empty selection leaves the buttons disabled and the event unhandled.
            if (e.Rect.IsEmpty)
            {
                Logger.LoggerInfo("Choose an empty rect.");
                return;
            }
            Logger.LoggerInfo("Choose rect of screenshot.");
            penButton.IsEnabled = true;
            saveButton.IsEnabled = true;
            topButton.IsEnabled = true;
            saveRequired = true;
            e.Handled = true;
        }

        /// <summary>
        /// Handle screenShotPanel's RectChanged event
        /// </summary>
        private void OnScreenShotPanelRectChanged(object sender, RectChangedRoutedEventArgs e)
        {
            Logger.LoggerInfo("Screenshot rect changed.");
            saveRequired = true;
            e.Handled = true;
        }

        /// <summary>
        /// Handle cancel button click event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void OnCloseBtnClick(object sender, RoutedEventArgs e)
        {
            if (saveRequired)
            {
                var result = CustomMessageBox.Show(LanguageManager.GetString("Whether_save_excerpt"));
                // Declining keeps the window and the flag; otherwise the flag is cleared, so
                // OnClosing discards instead of saving.
                if (result == false)
                {
                    Logger.LoggerInfo("Cancel closing");
                    return;
                }

                saveRequired = false;
                Logger.LoggerInfo("Discard screenshot");
            }
            Logger.LoggerInfo("Close button clicked");
            Close();
            NavigationBar.CloseApplication();
        }

        /// <summary>
        /// Handle edit button click event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void OnPenBtnClick(object sender, RoutedEventArgs e)
        {
            Hide();
            // The window stays hidden while editing; a null result keeps the previous screenshot.
            CroppedBitmap editedBitmap = Editor.Edit(screenShotPanel.Screenshot);
            if (editedBitmap != null && !isClosing)
            {
                saveRequired = true;
                screenShotPanel.Screenshot = editedBitmap;
                screenShotPanel.ShowOpacityLayer();
                // The edited bitmap replaces the panel image, and the region can no longer be
                // resized.
                screenShotPanel.Resizeable = false;
            }

            if (!isClosing)
            {
                Show();
            }
        }

        /// <summary>
        /// Handle top button click event 
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void OnToppingBtnClick(object sender, RoutedEventArgs e)
        {
            // The pending-save state passes to the pinned window and is cleared here, so closing
            // this window afterwards does not save the image a second time.
            Topping toppingWindow = new Topping(screenShotPanel.Screenshot, saveRequired);
            saveRequired = false;
            Hide();
            AutoRotation.SetApplicationRotationPref(OrientationPreference.ENABLE_AUTOROTATION_UNRESTRICTED);
            toppingWindow.Owner = this;
            toppingWindow.Show();
            Logger.LoggerInfo("Pin screenshot");
        }

        /// <summary>
        /// Handle save button click event 
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event argument</param>
        private void OnSaveBtnClick(object sender, RoutedEventArgs e)
        {
            Hide();
            // Saving happens inside OnClosing, through SaveScreenshot, when saveRequired is set.
            Close();
            Logger.LoggerInfo("Save button clicked");
        }

        private void SaveScreenshot()
        {
            BitmapSource bitmapSource = screenShotPanel.Screenshot;
            // With no screenshot, or when Save fails, the flag stays set and no toast is shown.
            if (bitmapSource == null)
            {
                return;
            }

            if (!Save(bitmapSource, FileOperationTypeEx.GetFileName(FileOperateType.Snippet)))
            {
                return;
            }
            saveRequired = false;
            CustomToastWindow.ShowToastWindow(LanguageManager.GetString("Saved_gallery"), true);
        }
    }
}
