/*
 * A one-way binding converter shows a ComboBoxData item as its ComboBoxName text.
 */
using System;
using System.Windows.Data;

namespace WeLook.Common
{
    public class DataListConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ComboBoxData d = value as ComboBoxData;
            // Gives null for null or for any object that is not a ComboBoxData.
            return d?.ComboBoxName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no reverse mapping, so a two-way binding writes null back.
            return null;
        }
    }
}
