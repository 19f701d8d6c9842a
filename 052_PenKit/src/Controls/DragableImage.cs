/*
 * A long press on the image starts a copy drag. The press captures the mouse and records the time,
 * and the first move at least 500 ms later with the button still down builds the drag data. That
 * move then raises DragStart, runs the blocking drag, and raises DragEnd with the result and the
 * name of the process under the pointer.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PenKit.EventArgs;
using PenKit.Utils;
using PenUtils;

namespace PenKit.Controls
{
    /// <summary>
    /// An image that a long press drags out to another application, as a bitmap and as a picture
    /// file in the temp folder. DragStart is raised before the drag, DragEnd after the drop.
    /// </summary>
    public class DragableImage : Image
    {
        private const int LongPressMilliseconds = 500;
        /// <summary>
        /// Environment.TickCount at the press; OnMouseMove compares against it.
        /// </summary>
        private int pressTick;
        private bool isPressed;

        public static readonly RoutedEvent DragStartEvent =
            EventManager.RegisterRoutedEvent("DragStart", RoutingStrategy.Bubble, typeof(DragStartRoutedEventHandler), typeof(DragableImage));

        public event DragStartRoutedEventHandler DragStart
        {
            add { AddHandler(DragStartEvent, value); }
            remove { RemoveHandler(DragStartEvent, value); }
        }

        public static readonly RoutedEvent DragEndEvent =
            EventManager.RegisterRoutedEvent("DragEnd", RoutingStrategy.Bubble, typeof(DragEndRoutedEventHandler), typeof(DragableImage));

        public event DragEndRoutedEventHandler DragEnd
        {
            add { AddHandler(DragEndEvent, value); }
            remove { RemoveHandler(DragEndEvent, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            pressTick = Environment.TickCount;
            isPressed = true;
            // Capture keeps move and button-up events arriving even when the pointer leaves the
            // image.
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            isPressed = false;
            ReleaseMouseCapture();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!isPressed || e.LeftButton != MouseButtonState.Pressed || !(Source is BitmapSource bitmap) ||
                Environment.TickCount - pressTick < LongPressMilliseconds)
            {
                return;
            }
            // Cleared before the drag so that one press starts at most one drag.
            isPressed = false;
            ReleaseMouseCapture();

            var data = new DataObject(DataFormats.Bitmap, bitmap);
            string file = FileOperateType.Temporary.GetPictureFileName();
            // The bitmap is always offered; the file list is added only when saving succeeds.
            if (FileOperation.SaveAsPicture(bitmap, file))
            {
                data.SetFileDropList(new StringCollection { file });
            }
            RaiseEvent(new DragStartRountedEventArgs(DragStartEvent, this, data, DragDropEffects.Copy));
            // Blocks until the drop or cancel, so the pointer position read afterwards is where
            // the drop ended.
            DragDropEffects effects = DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
            RaiseEvent(new DragEndRoutedEventArgs(DragEndEvent, this, effects, GetTargetProcessName()));
        }

        /// <summary>
        /// The process owning the window under the pointer.
        /// </summary>
        private static string GetTargetProcessName()
        {
            try
            {
                NativeMethods.GetCursorPos(out Win32Point point);
                NativeMethods.GetWindowThreadProcessId(NativeMethods.WindowFromPoint(point), out int processId);
                using (var process = Process.GetProcessById(processId))
                {
                    return process.ProcessName;
                }
            }
            catch (Exception ex)
            {
                // Any failure yields an empty name instead of stopping DragEnd from being raised.
                Logger.LoggerError(ex.GetType().Name + " thrown while getting drop target, exception message:\n" + ex.Message);
                return string.Empty;
            }
        }
    }
}
