/*
 * Multi-value WPF converter that chooses the height of a device-name area from connection state,
 * prepare flag and feature state, in the same binding order as EnumToStringConvert. A true prepare
 * flag or an enable-failed feature state gives 16. Otherwise the connection state picks 16 or 32.
 * A wrong value count, unset values and failed casts all give 32.
 */
using BelvaRel.Util;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EltaVel.Common.FirstClassConfig
{
    class statusToDeviceNameHeightConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Exactly three values are required, in the order state, prepare flag, feature
                // state.
                if (value == null || value.Length != 3)
                {
                    Logger.Warn($"statusToDeviceNameHeightConvert is fail and return 32", nameof(Convert));
                    return 32.0;
                }

                Logger.Debug($"[statusToDeviceNameHeightConvert]value is:{value[0]}, prepare:{value[1]}, featrueStatus:{value[2]}", nameof(Convert));

                // UnsetValue from an unresolved binding would break the casts below, so it returns
                // the default first.
                if (value[0] == DependencyProperty.UnsetValue ||
                    value[1] == DependencyProperty.UnsetValue ||
                    value[2] == DependencyProperty.UnsetValue)
                {
                    Logger.Warn($"[statusToDeviceNameHeightConvert]Value is UnsetValue", nameof(Convert));
                    return 32.0;
                }

                // This check and the enable-failed check come before the switch, so they override
                // whatever height the state would pick.
                if ((bool)value[1])
                {
                    return 16.0;
                }

                if ((FeatureStateFailEnum)value[2] == FeatureStateFailEnum.FEATURE_ENABLE_FAILED)
                {
                    return 16.0;
                }

                double nameHeight = 32.0;
                // CONNECTED, DISCONNECTED, CONNECTING and CONNECTED_SDK_CHANNEL_ABNORMAL give 16,
                // while UNKNOWN, CONNECTED_SDK and CONNECT_FAILED give 32. For example, a
                // CONNECTING device with prepare false and no enable failure returns 16.
                switch ((HwMdcClientW.DeviceStateW)value[0])
                {
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_UNKNOWN:
                    {
                        nameHeight = 32.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED:
                    {
                        nameHeight = 16.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED_SDK:
                    {
                        nameHeight = 32.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED_SDK_CHANNEL_ABNORMAL:
                    {
                        nameHeight = 16.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECT_FAILED:
                    {
                        nameHeight = 32.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_DISCONNECTED:
                    {
                        nameHeight = 16.0;
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTING:
                    {
                        nameHeight = 16.0;
                        break;
                    }
                    // A state value the enum does not define keeps the initial 32.
                    default:
                        break;
                }
                Logger.Debug($"[statusToDeviceNameHeightConvert] nameHeight:{nameHeight}", nameof(Convert));
                return nameHeight;
            }
            catch (Exception e)
            {
                // The HResult and the value array are logged, and the default 32 is returned.
                Logger.Warn($"[statusToDeviceNameHeightConvert] dev name height = 32 catch: {e.HResult},value:{value}", nameof(Convert));
                return 32.0;
            }
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
