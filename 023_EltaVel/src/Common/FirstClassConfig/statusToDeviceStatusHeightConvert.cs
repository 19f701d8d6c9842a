/*
 * Multi-value WPF converter that chooses the height of a device status line from a connection
 * state and a prepare flag. A true prepare flag gives 16. Otherwise the state gives 16 or 0, and 0
 * leaves no room for the line. A wrong value count, unset values and failed casts all give 0.
 */
using BelvaRel.Util;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EltaVel.Common.FirstClassConfig
{
    class statusToDeviceStatusHeightConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Exactly two values are required, state first and prepare flag second.
                if (value == null || value.Length != 2)
                {
                    return 0.0;
                }

                Logger.Debug($"[statusToDeviceStatusHeightConvert]value is:{value[0]}, prepare:{value[1]}", nameof(Convert));

                // Either value being UnsetValue would break its cast, so both are checked before
                // use.
                if (value[0] == DependencyProperty.UnsetValue ||
                    value[1] == DependencyProperty.UnsetValue)
                {
                    Logger.Warn($"[statusToDeviceStatusHeightConvert]Value is UnsetValue", nameof(Convert));
                    return 0.0;
                }

                // The prepare flag takes priority over the state switch.
                if ((bool)value[1])
                {
                    return 16.0;
                }

                double statusHeight = 0.0;
                // UNKNOWN, CONNECTED, DISCONNECTED and CONNECTING give 16, while CONNECTED_SDK,
                // CONNECTED_SDK_CHANNEL_ABNORMAL and CONNECT_FAILED give 0. For example, a
                // CONNECTING device with prepare false returns 16.
                switch ((HwMdcClientW.DeviceStateW)value[0])
                {
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_UNKNOWN:
                    {
                        statusHeight = 16.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED:
                    {
                        statusHeight = 16.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED_SDK:
                    {
                        statusHeight = 0.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED_SDK_CHANNEL_ABNORMAL:
                    {
                        statusHeight = 0.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECT_FAILED:
                    {
                        statusHeight = 0.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_DISCONNECTED:
                    {
                        statusHeight = 16.0;
                        break;
                     }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTING:
                    {
                        statusHeight = 16.0;
                        break;
                    }
                    // A state value the enum does not define keeps the initial 0.
                    default:
                        break;
                }
                Logger.Debug($"[statusToDeviceStatusHeightConvert] statusHeight:{statusHeight}", nameof(Convert));
                return statusHeight;
            }
            catch (Exception e)
            {
                // Any cast failure is logged in full and collapses the line to 0.
                Logger.Error($"[statusToDeviceStatusHeightConvert] Convert is empty:{e}", nameof(Convert));
                return 0.0;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
