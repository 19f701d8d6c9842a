/*
 * Multi-value WPF converter that produces the localized status tip for a device card from three
 * bound values: connection state, a prepare flag and a feature state. The checks run in a fixed
 * order. A true prepare flag wins first, then an enable-failed feature state, and only after that
 * does the connection state pick a string from TipsWords. A wrong value count, an unset value or a
 * failed cast yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using BelvaRel;
using BelvaRel.Util;

namespace EltaVel.Common.FirstClassConfig
{
    public class EnumToStringConvert : IMultiValueConverter
    {
        private static string dllName = "EltaVel";

        /// <summary>
        /// Order matters here, because the code addresses these strings by position. Inserting an
        /// entry shifts every mapping that uses a later index.
        /// </summary>
        private readonly string[] TipsWords = new string[]
        {
            LanguageHelper.GetNodeName(dllName, "IDS_MCU_FEATURE_STATE_DISABLE"),
            LanguageHelper.GetNodeName(dllName, "IDS_MCU_FEATURE_STATE_DISABLEING"),
            LanguageHelper.GetNodeName(dllName, "IDS_MCU_FEATURE_STATE_DISABLE_FAILED"),
            LanguageHelper.GetNodeName(dllName, "IDS_MCU_FEATURE_STATE_ENABLE"),
            LanguageHelper.GetNodeName(dllName, "IDS_MCU_FEATURE_STATE_ENABLEING"),
            LanguageHelper.GetNodeName(dllName, "IDS_MCU_FEATURE_STATE_ENABLE_FAILED"),
            LanguageHelper.GetNodeName(dllName,"IDS_MCU_MDC_PREPAREING"),
        };

        /// <summary>
        /// Holds the same localized text as TipsWords[6].
        /// </summary>
        private readonly string PrepareWords = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_PREPAREING");

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Exactly three values are required, in the order connection state, prepare flag,
                // feature state.
                if (value == null || value.Length != 3)
                {
                    Logger.Debug("EnumToStringConvert is fail and return", nameof(Convert));
                    return string.Empty;
                }

                Logger.Debug($"[EnumToStringConvert] DevConnStateW connStatus:{value[0]}, prepare:{value[1]}, featureStatus:{value[2]}", nameof(Convert));

                // WPF passes UnsetValue when a binding cannot supply a value. Casting it would
                // throw, so it is rejected first.
                if (value[0] == DependencyProperty.UnsetValue ||
                    value[1] == DependencyProperty.UnsetValue ||
                    value[2] == DependencyProperty.UnsetValue)
                {
                    Logger.Warn($"[EnumToStringConvert] Value is UnsetValue", nameof(Convert));
                    return string.Empty;
                }

                // A true prepare flag overrides both the feature state and the connection state.
                if ((bool)value[1])
                {
                    return this.PrepareWords;
                }

                // An enable failure takes priority over any connection state and shows
                // TipsWords[5].
                if ((FeatureStateFailEnum)value[2] == FeatureStateFailEnum.FEATURE_ENABLE_FAILED)
                {
                    return TipsWords[5];
                }

                string tipsStr = string.Empty;
                // Example: a CONNECTED device with prepare false and no enable failure gets
                // TipsWords[6], the same text as PrepareWords. A CONNECTING device gets
                // TipsWords[1].
                switch ((HwMdcClientW.DeviceStateW)value[0])
                {
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED:
                    {
                        tipsStr = TipsWords[6];
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECT_FAILED:
                    {
                        tipsStr = TipsWords[3];
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_DISCONNECTED:
                    {
                        tipsStr = TipsWords[4];
                        break;
                    }
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTING:
                    {
                        tipsStr = TipsWords[1];
                        break;
                    }
                    // These three states leave tipsStr empty, so no tip is shown.
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_UNKNOWN:
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED_SDK:
                    case HwMdcClientW.DeviceStateW.MDC_DEV_STATE_CONNECTED_SDK_CHANNEL_ABNORMAL:
                        break;
                    // Any other state value, including numbers the enum does not define, gets
                    // TipsWords[0].
                    default:
                    {
                        tipsStr = TipsWords[0];
                        break;
                    }
                }

                Logger.Debug($"[EnumToStringConvert] tipsStr:" + tipsStr, nameof(Convert));
                return tipsStr;

            }
            catch (Exception e)
            {
                // Errors such as a value of the wrong type for its cast are logged in full and
                // turn into an empty tip.
                Logger.Error($"Convert is empty:{e}", nameof(Convert));
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
