/*
 * WPF value converter that colours a feature status red when the bound value equals either failure
 * member of FeatureStateFailEnum. Every other case is blue, including null and a failed cast.
 */
using BelvaRel.Util;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace EltaVel.Common.FirstClassConfig
{
    class FeatureStateToColorConver : IValueConverter
    {
        /// <summary>
        /// Both brushes are parsed from hex strings once per converter instance and reused on each
        /// call.
        /// </summary>
        private Brush brushBlue = (Brush)new BrushConverter().ConvertFromString("#0a59f7");
        private Brush brushRed = (Brush)new BrushConverter().ConvertFromString("#e84026");
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return brushBlue;
                }

                Logger.Debug($"[FeatureStateToColorConver] DevConnStateW value1:{(HwMdcClientW.FeatureStateW)value}", nameof(Convert));

                if ((FeatureStateFailEnum)value == FeatureStateFailEnum.FEATURE_DISABLE_FAILED ||
                    (FeatureStateFailEnum)value == FeatureStateFailEnum.FEATURE_ENABLE_FAILED)
                {
                    return brushRed;
                }
                else
                {
                    return brushBlue;
                }

            }
            catch (Exception)
            {
                return brushBlue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack ignores its input and always returns MDC_DEV_STATE_UNKNOWN.
            return HwMdcClientW.DeviceStateW.MDC_DEV_STATE_UNKNOWN;
        }
    }
}
