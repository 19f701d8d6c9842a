/*
 * Tells which device raised a mouse or stylus event. WPF sets StylusDevice on mouse events that
 * were promoted from pen or touch input, so a null StylusDevice marks real mouse input. Touch and
 * stylus are told apart by the tablet device type. A null event argument makes every check return
 * false.
 */
using System.Windows.Input;

namespace PenKit.Utils
{
    public static class InputEventArgsEx
    {
        public static bool IsMouseDevice(this MouseEventArgs e)
        {
            if (e == null)
            {
                return false;
            }

            return e.StylusDevice == null;
        }

        public static bool IsTouchDevice(this MouseEventArgs e)
        {
            if (e == null)
            {
                return false;
            }

            // StylusDevice and its TabletDevice are both checked for null before the type is read.
            return e.StylusDevice != null && e.StylusDevice.TabletDevice != null &&
                e.StylusDevice.TabletDevice.Type == TabletDeviceType.Touch;
        }

        public static bool IsStylusDevice(this MouseEventArgs e)
        {
            if (e == null)
            {
                return false;
            }

            return e.StylusDevice != null && e.StylusDevice.TabletDevice != null &&
                e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus;
        }

        public static bool IsTouchDevice(this StylusEventArgs e)
        {
            if (e == null)
            {
                return false;
            }

            return e.StylusDevice != null && e.StylusDevice.TabletDevice != null &&
                e.StylusDevice.TabletDevice.Type == TabletDeviceType.Touch;
        }

        public static bool IsStylusDevice(this StylusEventArgs e)
        {
            if (e == null)
            {
                return false;
            }

            return e.StylusDevice != null && e.StylusDevice.TabletDevice != null &&
                e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus;
        }
    }
}
