/*
 * WPF value converter that picks a hotspot area height from a bound value. Null, or anything whose
 * ToString is empty, gives 34; any other value gives 18.
 */
using BelvaRel.Util;
using System;
using System.Globalization;
using System.Windows.Data;

namespace EltaVel.Common.FirstClassConfig
{
    class usedValueToHotSpotHeightConvert : IValueConverter
    {
        public const double hotSpotPanelHeight = 34.0;
        public const double hotSpotTextHeight = 18.0;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return hotSpotPanelHeight;
                }

                // The test runs on ToString, so a value that is not a string counts as present
                // unless it prints as empty.
                if (value.ToString().Length == 0)
                {
                    return hotSpotPanelHeight;
                }

                return hotSpotTextHeight;
            }
            catch (Exception)
            {
                return hotSpotPanelHeight;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
