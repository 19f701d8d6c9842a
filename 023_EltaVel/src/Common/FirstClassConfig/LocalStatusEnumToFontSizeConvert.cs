/*
 * Turns a LocalStatus value into localized tip text and picks a font size that lets that text fit.
 * GetSuperDevPageTipsText builds a status sentence and a learn-more text for each status. All
 * three converters here call it, each with a different SuperDevTipsType, to get the status part,
 * the learn-more part or both. The multi-value converter measures the combined text with the bound
 * TextBlock's font settings and steps the size down from 12 until the text fits. The two
 * single-value converters return one part of the text unchanged.
 */
using BelvaRel;
using BelvaRel.Util;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace EltaVel.Common.FirstClassConfig
{
    class LocalStatusEnumToFontSizeConvert: IMultiValueConverter
    {
        private static string dllName = "EltaVel";
        /// <summary>
        /// Expects value[0] to be the TextBlock whose font is measured and value[1] to be a
        /// LocalStatus. Every early exit returns the default size 12.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.Length != 2)
            {
                return 12.0;
            }

            try
            {
                if (value[0] == null)
                {
                    return 12.0;
                }

                LocalStatus localStatusTest = (LocalStatus)value[1];
                string wifiBleStatusText = string.Empty;
                wifiBleStatusText = GetSuperDevPageTipsText(localStatusTest, SuperDevTipsType.ALL);
                double maxHeight = 32;//显示两行文本，最大高度32

                Logger.Debug("Set wifiBleStatus Text Convert : " + wifiBleStatusText, nameof(Convert));

                // A status with no text, such as PREPARE, keeps the default size without
                // measuring.
                if (wifiBleStatusText == string.Empty)
                {
                    return 12.0;
                }

                // If value[0] is not a TextBlock, this is null and the next line throws, which the
                // catch turns into size 12.
                TextBlock wifiBleStatus = value[0] as TextBlock;
                // Tries 12, 11, 10 and 9 in turn and returns the first size whose wrapped height
                // fits. For example, text needing three lines at 12 but only two at 11 yields 11.
                for (int i = 12; i >= 9; i--)
                {
                    Typeface typeFace = new Typeface(wifiBleStatus.FontFamily, wifiBleStatus.FontStyle, wifiBleStatus.FontWeight, wifiBleStatus.FontStretch);
                    // MaxTextWidth of 288 makes FormattedText wrap, so Height grows with each
                    // extra line and can be compared against maxHeight.
                    FormattedText ft = new FormattedText(wifiBleStatusText, Thread.CurrentThread.CurrentCulture, wifiBleStatus.FlowDirection, typeFace, i, wifiBleStatus.Foreground, PrimaryScreen.DpiX)
                    {
                        MaxTextWidth = 288,
                    };

                    if (ft.Height <= maxHeight)
                    {
                        return (double)i;
                    }
                }

                // When even size 9 overflows, 9 is still returned as the smallest size.
                return 9.0;
            }
            catch (Exception e)
            {
                Logger.Debug($"wifiBleStatus fontSize = 12 catch{e.HResult}{value}", nameof(Convert));
                return 12.0;
            }
        }

        /// <summary>
        /// Every status except SEARCHING and PREPARE pairs its sentence with the same learn-more
        /// text. An unlisted status leaves both parts empty, so every tipsType returns an empty
        /// string for it.
        /// </summary>
        public static String GetSuperDevPageTipsText(LocalStatus stateType, SuperDevTipsType tipsType)
        {
            string StatusText = string.Empty;
            string LearnMoreContent = string.Empty;
            switch (stateType)
            {
                case LocalStatus.BT_OFF:
                    StatusText = LanguageHelper.GetNodeName(dllName, "IDS_MCU_SUPER_DEV_NO_ACCOUNT");
                    LearnMoreContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_LEARN_MORE");
                    break;
                case LocalStatus.BT_ON:
                    StatusText = LanguageHelper.GetNodeName(dllName, "IDS_MCU_SUPER_DEV_NO_BLE");
                    LearnMoreContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_LEARN_MORE");
                    break;
                case LocalStatus.NO_DEVICE:
                    StatusText = LanguageHelper.GetNodeName(dllName, "IDS_MCU_SUPER_DEV_NO_DEVICE");
                    // The no-device string carries a {0} placeholder, which is removed here rather
                    // than filled in.
                    StatusText = StatusText.Replace(@"{0}", "");
                    LearnMoreContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_LEARN_MORE");
                    break;
                case LocalStatus.WIFI_OFF:
                    StatusText = LanguageHelper.GetNodeName(dllName, "IDS_MCU_SUPER_DEV_NO_WIFI");
                    LearnMoreContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_LEARN_MORE");
                    break;
                case LocalStatus.WIFIBT_OFF:
                    StatusText = LanguageHelper.GetNodeName(dllName, "IDS_MCU_SUPER_DEV_NO_WIFI_BLE");
                    LearnMoreContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_LEARN_MORE");
                    break;
                case LocalStatus.SEARCHING:
                    StatusText = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_SUPER_DEV_SEARCH_DEVICE");
                    LearnMoreContent = "";
                    break;
                case LocalStatus.PREPARE:
                    StatusText = "";
                    LearnMoreContent = "";
                    break;
                default:
                    break;
            }
            switch (tipsType)
            {
                case SuperDevTipsType.LOCAL_STATUS:
                    return StatusText;
                case SuperDevTipsType.LEARN_MORE:
                    return LearnMoreContent;
                case SuperDevTipsType.ALL:
                    // The two parts are joined with no separator, so any spacing must come from
                    // the localized strings themselves.
                    return StatusText + LearnMoreContent;
                default:
                    return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class LocalStatusEnumToLearnStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, and this method has no catch, so a null or
            // non-LocalStatus value throws out of Convert.
            LocalStatus localStatusTest = (LocalStatus)value;
            string LearnMoreTipText = string.Empty;
            LearnMoreTipText = LocalStatusEnumToFontSizeConvert.GetSuperDevPageTipsText(localStatusTest, SuperDevTipsType.LEARN_MORE);
            Logger.Debug("LocalStatusEnumToLearnStringConvert : " + LearnMoreTipText, nameof(Convert));
            return LearnMoreTipText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class LocalStatusEnumToStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same direct unboxing as the learn-more converter, so it has the same requirement
            // that the value is a LocalStatus.
            LocalStatus localStatusTest = (LocalStatus)value;
            string LocalStatusTipText = string.Empty;
            LocalStatusTipText = LocalStatusEnumToFontSizeConvert.GetSuperDevPageTipsText(localStatusTest, SuperDevTipsType.LOCAL_STATUS);
            Logger.Debug("LocalStatusEnumToStringConvert : " + LocalStatusTipText, nameof(Convert));
            return LocalStatusTipText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
