/*
 * WPF value converter that turns an integer device type code into the relative path of its image
 * file. It has the same keys as DeviceTypeToEnablePicPathConvert, while most paths name the file
 * without the _on suffix. Null, unknown codes and non-int values all return the key 11 image.
 * ConvertBack always returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

using BelvaRel.Util;

namespace EltaVel.Common.FirstClassConfig
{
    class DeviceTypeToPicPathConvert : IValueConverter
    {
        /// <summary>
        /// Keys are device type codes. Codes 109 and 133 share one path, and 2575 points at an _on
        /// file like its counterpart in the other table.
        /// </summary>
        private Dictionary<int, string> PicPaths = new Dictionary<int, string>
        {
            { 10, "/res/drawable/hwmdc/ic_msg_display@2x.png" },
            { 11, "/res/drawable/hwmdc/ic_aio_pc@2x.png" },
            { 12, "/res/drawable/hwmdc/ic_matebook@2x.png" },
            { 14, "/res/drawable/hwmdc/ic_phone@2x.png" },
            { 17, "/res/drawable/hwmdc/ic_pad@2x.png" },
            { 109, "/res/drawable/ic_msg_display@2x.png" },
            { 131, "/res/drawable/hwmdc/ic_public_devices_car@2x.png" },
            { 133, "/res/drawable/ic_msg_display@2x.png" },
            { 156, "/res/drawable/hwmdc/ic_smartscreen_monitor@2x.png" },
            { 255, "/res/drawable/hwmdc/ic_msg_display@2x.png" },
            { 2575, "/res/drawable/hwmdc/ic_pad_on@2x.png" },
            { 2591, "/res/drawable/hwmdc/earphone/ic_device_earphone_mermaid_filled.png" },
            { 2592, "/res/drawable/hwmdc/earphone/ic_device_16650_filled.png" },
            { 2593, "/res/drawable/hwmdc/earphone/ic_device_16896_filled.png" },
            { 2594, "/res/drawable/hwmdc/earphone/ic_device_earphone_bluetooth_filled.png" },
            { 2595, "/res/drawable/hwmdc/earphone/ic_device_earphone_h2_filled.png" },
            { 2596, "/res/drawable/hwmdc/earphone/ic_device_earphone_hero_filled.png" },
            { 2597, "/res/drawable/hwmdc/earphone/ic_device_earphone_nile_filled.png" },
            { 2598, "/res/drawable/hwmdc/earphone/ic_device_earphone_otter_filled.png" },
            { 2599, "/res/drawable/hwmdc/earphone/ic_device_earphone_shark_filled.png" },
            { 2600, "/res/drawable/hwmdc/earphone/ic_device_earphone_walrus_filled.png" },
            { 2601, "/res/drawable/hwmdc/earphone/ic_device_glass_filled.png" },
            { 2602, "/res/drawable/hwmdc/earphone/ic_device_earphone_dove_filled.png" },
            { 2603, "/res/drawable/hwmdc/earphone/ic_device_earphone_moose_filled.png" },
        };
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    Logger.Debug($"value = null", nameof(Convert));

                    // With no value to look up, the key 11 image serves as the default.
                    return PicPaths[11];
                }
                else
                {
                    // The lookup in the log text runs before the return, so a bad key or type
                    // throws here, ahead of the logging.
                    Logger.Debug($"value ={PicPaths[(int)value]}", nameof(Convert));

                    return PicPaths[(int)value];
                }
            }
            catch (Exception)
            {
                Logger.Debug($"exception", nameof(Convert));

                // An unknown code or a failed cast both end here with the key 11 default.
                return PicPaths[11];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
