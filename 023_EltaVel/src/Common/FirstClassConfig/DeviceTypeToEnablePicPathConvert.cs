/*
 * WPF value converter that turns an integer device type code into the relative path of an image
 * file, mostly the variants whose names carry an _on suffix. Codes are looked up in a fixed table.
 * Null, an unknown code or a value that is not a boxed int all fall back to the image stored under
 * key 11. Its keys match DeviceTypeToPicPathConvert one for one. ConvertBack always returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

using BelvaRel.Util;

namespace EltaVel.Common.FirstClassConfig
{
    class DeviceTypeToEnablePicPathConvert : IValueConverter
    {
        /// <summary>
        /// Keys are device type codes and values are relative paths, not pack URIs. Several codes,
        /// such as 109 and 133, share one path.
        /// </summary>
        private Dictionary<int, string> PicEnablePaths = new Dictionary<int, string>
        {
            { 10, "/res/drawable/hwmdc/ic_msg_display@2x.png" },
            { 11, "/res/drawable/hwmdc/ic_aio_pc_on@2x.png" },
            { 12, "/res/drawable/hwmdc/ic_matebook_on@2x.png" },
            { 14, "/res/drawable/hwmdc/ic_phone_on@2x.png" },
            { 17, "/res/drawable/hwmdc/ic_pad_on@2x.png" },
            { 109, "/res/drawable/ic_msg_display@2x.png" },
            { 131, "/res/drawable/hwmdc/ic_public_devices_car_white@2x.png" },
            { 133, "/res/drawable/ic_msg_display@2x.png" },
            { 156, "/res/drawable/hwmdc/ic_smartscreen__monitor_on@2x.png" },
            { 255, "/res/drawable/hwmdc/ic_msg_display@2x.png" },
            { 2575, "/res/drawable/hwmdc/ic_pad_on@2x.png" },
            { 2591, "/res/drawable/hwmdc/earphone/ic_device_earphone_mermaid_filled_on.png" },
            { 2592, "/res/drawable/hwmdc/earphone/ic_device_16650_filled_on.png" },
            { 2593, "/res/drawable/hwmdc/earphone/ic_device_16896_filled_on.png" },
            { 2594, "/res/drawable/hwmdc/earphone/ic_device_earphone_bluetooth_filled_on.png" },
            { 2595, "/res/drawable/hwmdc/earphone/ic_device_earphone_h2_filled_on.png" },
            { 2596, "/res/drawable/hwmdc/earphone/ic_device_earphone_hero_filled_on.png" },
            { 2597, "/res/drawable/hwmdc/earphone/ic_device_earphone_nile_filled_on.png" },
            { 2598, "/res/drawable/hwmdc/earphone/ic_device_earphone_otter_filled_on.png" },
            { 2599, "/res/drawable/hwmdc/earphone/ic_device_earphone_shark_filled_on.png" },
            { 2600, "/res/drawable/hwmdc/earphone/ic_device_earphone_walrus_filled_on.png" },
            { 2601, "/res/drawable/hwmdc/earphone/ic_device_glass_filled_on.png" },
            { 2602, "/res/drawable/hwmdc/earphone/ic_device_earphone_dove_filled_on.png" },
            { 2603, "/res/drawable/hwmdc/earphone/ic_device_earphone_moose_filled_on.png" },
        };
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    Logger.Debug($"value = null", nameof(Convert));

                    // Null skips the lookup and uses the key 11 image, so the binding still gets a
                    // source.
                    return PicEnablePaths[11];
                }
                else
                {
                    // The lookup runs inside the log message first. An unknown code therefore
                    // throws KeyNotFoundException before anything is logged, and a non-int value
                    // throws InvalidCastException; both go to the catch block.
                    Logger.Debug($"value ={PicEnablePaths[(int)value]}", nameof(Convert));

                    return PicEnablePaths[(int)value];
                }
            }
            catch (Exception)
            {
                Logger.Debug($"exception", nameof(Convert));

                // Every failure lands here and returns the same key 11 image as the null case, so
                // the converter never hands WPF an exception.
                return PicEnablePaths[11];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
