/*
 * WPF value converter that dims a card to 0.6 opacity when its bound status text equals one of two
 * localized labels, unconnected or offline. It leaves the card at full opacity for any other text,
 * for null and on any error.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using BelvaRel.Util;

namespace EltaVel.Common.FirstClassConfig
{
    class CardConnectStatusToOpacityConvert : IValueConverter
    {
        private static string dllName = "EltaVel";
        /// <summary>
        /// Both labels are looked up once, when the converter is constructed, and the stored
        /// strings are compared on every call.
        /// </summary>
        private string unConnect = BelvaRel.LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_ACCESSORY_UN_CONNECT");
        private string offline = BelvaRel.LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_ACCESSORY_OFFLINE");
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return 1;
                }
                if ((string)value == unConnect || (string)value == offline)
                {
                    return 0.6;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a non-string value breaking the cast above, is logged by
                // its HResult and falls back to full opacity.
                Logger.Debug("error convert exception : " + ex.HResult, nameof(Convert));
                return 1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
