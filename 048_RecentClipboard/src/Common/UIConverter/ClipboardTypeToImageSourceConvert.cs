/*
 * Supplies the clipboard-item icon for a WPF binding: Convert reads the application's current
 * language, builds a CultureInfo from it, and returns the mirror text icon when that culture reads
 * right to left, or the regular text icon otherwise. ConvertBack returns the text-only item type
 * whatever value it receives.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace RecentClipboard.Common.UIConverter
{
    [ValueConversion(typeof(ConstDefine.CLIPBOARD_ITEM_TYPE), typeof(BitmapImage))]
    class ClipboardTypeToImageSourceConvert : IValueConverter
    {
        private const string TXT_ONLY_FILE_PATH = @"pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_recent_clipboard_txt.png";
        private const string TXT_AND_IMAGE_FILE_PATH = @"pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_recent_clipboard_txt.png";
        private const string TXT_AND_IMAGE_FILE_PATH_MIRROR = @"pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_mirror_recent_clipboard_txt.png";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConstDefine.CLIPBOARD_ITEM_TYPE data_type = (ConstDefine.CLIPBOARD_ITEM_TYPE)value;
            string current_language = CommonTools.GetCurrentLanguage();
            // Underscores become hyphens, so a name such as ar_SA reaches CultureInfo as ar-SA,
            // the separator that culture names use.
            current_language = current_language.Replace('_', '-');
            CultureInfo ci = new CultureInfo(current_language, false);
            // Right-to-left cultures such as Arabic or Hebrew get the mirror variant of the icon.
            if (ci.TextInfo.IsRightToLeft)
            {
                return new BitmapImage(new Uri(TXT_AND_IMAGE_FILE_PATH_MIRROR));
            }
            else
            {
                return new BitmapImage(new Uri(TXT_AND_IMAGE_FILE_PATH));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConstDefine.CLIPBOARD_ITEM_TYPE.CLIPBOARD_ITEM_TYPE_TXT_ONLY;
        }
    }
}
