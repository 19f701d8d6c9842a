/*
 * Two-way WPF value converter between an integer device type code and the image URI for that type.
 * Convert looks the code up in PicPaths and returns an empty string for null, unknown or non-int
 * input. ConvertBack does the reverse: it scans the table for a matching string and casts the key
 * to HwMdcClientW.DeviceTypeW. It returns 255 as that enum whenever no defined member can be
 * produced.
 */
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace EltaVel.Common.FirstClassConfig
{
    [ValueConversion(typeof(string), typeof(HwMdcClientW.DeviceTypeW))]
    public class EnumToPicPathConvert : IValueConverter
    {
        /// <summary>
        /// Every entry except 2575 is a site-of-origin pack URI, resolved against the application's
        /// launch location. 2575 holds a plain relative path, so ConvertBack only matches it when
        /// given that exact relative string.
        /// </summary>
        private Dictionary<int, string> PicPaths = new Dictionary<int, string>
        {
            { 10, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_msg_display@2x.png" },
            { 11, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_aio_pc@2x.png" },
            { 12, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_matebook@2x.png" },
            { 14, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_phone@2x.png" },
            { 17, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_pad@2x.png" },
            { 109, @"pack://SiteOfOrigin:,,,/res/drawable/ic_msg_display@2x.png" },
            { 131, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_public_devices_car@2x.png" },
            { 133, @"pack://SiteOfOrigin:,,,/res/drawable/ic_msg_display@2x.png" },
            { 156, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_smartscreen_monitor@2x.png" },
            { 255, @"pack://SiteOfOrigin:,,,/res/drawable/hwmdc/ic_msg_display@2x.png" },
            { 2575, @"/res/drawable/hwmdc/ic_pad_on@2x.png" },
        };
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    // An empty string, rather than null, is returned when there is no code.
                    return string.Empty;
                }
                else
                {
                    Logger.Debug($"value ={PicPaths[(int)value]}", nameof(Convert));

                    return PicPaths[(int)value];
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    // Null input maps straight to the 255 fallback.
                    return (HwMdcClientW.DeviceTypeW)255;
                }
                else
                {
                    // This is a linear scan over the keys. Since 109 and 133 share a URI,
                    // whichever of them the enumeration meets first decides the result.
                    foreach (int iter in PicPaths.Keys)
                    {
                        if (PicPaths[iter] == (string)value)
                        {
                            // A matching key that DeviceTypeW does not define is not cast directly
                            // but replaced by 255.
                            if (Enum.IsDefined(typeof(HwMdcClientW.DeviceTypeW), iter))
                            {
                                return (HwMdcClientW.DeviceTypeW)Enum.ToObject(typeof(HwMdcClientW.DeviceTypeW), iter);
                            }
                            else
                            {
                                return (HwMdcClientW.DeviceTypeW)255;
                            }
                        }
                    }

                    return (HwMdcClientW.DeviceTypeW)255;
                }
            }
            catch
            {
                // A non-string value breaks the comparison cast and also yields 255.
                return (HwMdcClientW.DeviceTypeW)255;
            }
        }
    }
}
