/*
 * Defines the styled-text segment type read by UICommonTools.SetHTMLLanguage, some small record
 * types, and WPF value converters used by the message views. Two converters take a skin reference
 * string: one parses coordinates into an icon margin, the other loads a bitmap from a path. Two
 * converters take a TextBlock and return a Visibility that depends on whether its measured text is
 * wider than the space the block allows. No converter supports converting back; ConvertBack
 * returns an empty string or null.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MessageTips.Views;
using UIControl.Common;


namespace MessageTips.Common.UIConverter
{
    enum FONT_STYLE
    {
        FONT_STYLE_SIZE,
        FONT_STYLE_COLOR,
        FONT_STYLE_BOLD,
        FONT_STYLE_ITALIC,
        FONT_STYLE_UNDERLINE,
        FONT_STYLE_HYPELINK
    }

    class TAG_ITEM
    {
        public int pos;
        public bool is_start;
        public string content = "";
        public bool is_matched;
    }

    class ANALYSE_ITEM
    {
        public int begin;
        public int end;
        public FONT_STYLE style;
        public int para;
        public string content = "";
    }
    class PARAGRAPH_ITEM
    {
        public int begin;
        public int end;
        public string content = "";
    }

    /// <summary>
    /// One styled run of text. SetHTMLLanguage reads font (0 means the default 14), color (RGB in
    /// the low 24 bits), the bold, italic, underline and hypelink flags, hypelink_index (copied
    /// into the Hyperlink's Tag) and content.
    /// </summary>
    public class HTML_FONT_STYLE
    {
        public int font;
        public int font_begin;
        public int font_end;
        public int color;
        public int color_begin;
        public int color_end;
        public bool bold;
        public bool italic;
        public bool underline;
        public bool hypelink;
        public int hypelink_index;
        public string content = "";

    }
    /// <summary>
    /// Computes a margin that places an icon within an 18x18 box, from a string carrying
    /// source='l,t,r,b' and dest='l,t,r,b'. Left and top are the dest left and top; right and
    /// bottom are 18 minus the dest right and bottom. For example, dest='2,3,16,15' gives
    /// Thickness(2,3,2,3). Without both tags the margin is zero.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Thickness))]
    class FilepathToIconMarginConvert : IValueConverter
    {
        const int ICON_WIDTH = 18;
        const int ICON_HEIGHT = 18;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string iconpath = (string)value ?? "";

            int left_margin = 0;
            int top_margin = 0;
            int right_margin = 0;
            int bottom_margin = 0;

            string tempath = iconpath;

            int source_index = iconpath.IndexOf("source='");
            int dest_index = iconpath.IndexOf("dest='");

            // Any malformed part, such as fewer than four numbers, a non-integer or a missing
            // closing apostrophe, throws into the catch, which resets the margin to zero. The
            // source rectangle must also parse for any margin to be set.
            try
            {
                if (source_index != -1 && dest_index != -1)
                {
                    // 8 and 6 are the lengths of "source='" and "dest='", so each substring starts
                    // right after the opening apostrophe.
                    int t_len = iconpath.Substring(source_index + 8).IndexOf('\'');
                    string source_string = iconpath.Substring(source_index + 8, t_len);

                    string[] source_area = source_string.Split(',');
                    float source_left = int.Parse(source_area[0].Trim()) / 1.5f;
                    float source_top = int.Parse(source_area[1].Trim()) / 1.5f;
                    float source_right = int.Parse(source_area[2].Trim()) / 1.5f;
                    float source_bottom = int.Parse(source_area[3].Trim()) / 1.5f;

                    t_len = iconpath.Substring(dest_index + 6).IndexOf('\'');
                    string dest_string = iconpath.Substring(dest_index + 6, t_len);
                    string[] dest_area = dest_string.Split(',');
                    float dest_left = int.Parse(dest_area[0].Trim());
                    float dest_top = int.Parse(dest_area[1].Trim());
                    float dest_right = int.Parse(dest_area[2].Trim());
                    float dest_bottom = int.Parse(dest_area[3].Trim());

                    left_margin = (int)Math.Round(dest_left);
                    right_margin = (int)Math.Round(ICON_WIDTH - dest_right);

                    top_margin = (int)Math.Round(dest_top);
                    bottom_margin = (int)Math.Round(ICON_HEIGHT - dest_bottom);
                }
            }
            catch (Exception)
            {
                left_margin = 0;
                right_margin = 0;
                top_margin = 0;
                bottom_margin = 0;
            }
            return new Thickness(left_margin, top_margin, right_margin, bottom_margin);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }


    [ValueConversion(typeof(string), typeof(BitmapImage))]
    class FilePathToImageConverter : IValueConverter
    {
        /// <summary>
        /// Reads the whole file into memory and decodes it at EndInit (OnLoad), so the stream can
        /// be disposed at once and the file is not held open. Freeze makes the image immutable and
        /// usable from other threads. A null path, a missing file or a load failure returns the
        /// BitmapImage without image data rather than null.
        /// </summary>
        public static BitmapImage GetImage(string imagePath)
        {
            BitmapImage bi = new BitmapImage();
            // init object  
            if (File.Exists(imagePath))
            {
                try
                {
                    bi.BeginInit();
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                    {
                        bi.StreamSource = stream;
                        bi.EndInit();
                        // Free resource after initial the picture  
                        bi.Freeze();
                    }
                }
                catch (Exception ec)
                {
                    LogTools.LOGGER_WARN("GetImage Exception is [" + ec.Message + "]");

                }
            }
            return bi;
        }

        //convert data format  
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string path = (null == value) ? null : value.ToString();
            return GetImage(path);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }

    [ValueConversion(typeof(string), typeof(BitmapImage))]
    class FilepathToImageSourceConvert : IValueConverter
    {
        /// <summary>
        /// Resolves the bound string to a file under the skin folder via
        /// UICommonTools.FilepathToImageFullPath. Returns null, not an empty image, when the value
        /// is null or the file is missing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            string icon_fullpath = UICommonTools.FilepathToImageFullPath((string)value);

            if (File.Exists(icon_fullpath))
            {
                return new BitmapImage(new Uri(icon_fullpath, UriKind.Absolute));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
    /// <summary>
    /// Returns Visible when a TextBlock's text is too wide for it, and Collapsed otherwise,
    /// including for a null block or empty text.
    /// </summary>
    [ValueConversion(typeof(TextBlock), typeof(Visibility))]
    class TextblockToVisibleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return System.Windows.Visibility.Collapsed;
            }
            TextBlock block = (TextBlock)value;
            if (null == block || string.IsNullOrEmpty(block.Text))
            {
                return System.Windows.Visibility.Collapsed;
            }
            // DllMessageView.messageLanguage is in underscore form, so it is turned into a
            // lowercase culture name to compare with "th-th".
            string culturename = DllMessageView.messageLanguage.Replace('_', '-');
            culturename = culturename.ToLower();
            LogTools.LOGGER_DEBUG("cultureName : " + culturename);
            string tip = block.Text;
            string[] tips = tip.Split('%');

            // A 9999 width limit lets the text measure effectively on one line, so Width is its
            // natural single-line width.
            FormattedText formattedText = UICommonTools.GetNormalStringSize(block.Text, block, 9999);

            // Handles Thai text that is wider than the block and contains exactly one '%'. Each
            // part is counted as starting a new line and needing floor(width / block.Width) + 1
            // lines, and the result is Visible once the running total exceeds how many lines of
            // that height fit. For example, Width 200, Height 40 and line height 20 allow 2 lines;
            // parts 350 and 50 wide give totals of 2, then 3, so Visible. If the text fits, the
            // general check below still runs.
            if (formattedText.Width > block.Width && culturename.CompareTo("th-th") == 0 && tips.Length == 2)
            {
                string bbb = culture.Name;
                int strLine = 0;
                foreach (string st in tips)
                {
                    FormattedText thaiTextData = UICommonTools.GetNormalStringSize(st, block, 9999);

                    strLine = strLine + (int)(thaiTextData.Width / block.Width) + 1;

                    if (strLine > block.Height / thaiTextData.Height)
                    {
                        return System.Windows.Visibility.Visible;
                    }
                }
            }
            double tHeadViewWidth = formattedText.Width;
            // Without a MaxWidth there is no limit to exceed, so the result is Collapsed.
            if (block.MaxWidth == Double.PositiveInfinity)
            {
                return System.Windows.Visibility.Collapsed;
            }
            double tTitleMaxWidth = block.MaxWidth;

            return tHeadViewWidth > tTitleMaxWidth ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    /// <summary>
    /// Returns Visible when the text, measured on one line in the block's own font, culture and
    /// DPI, is wider than the block's rendered ActualWidth. A null value or anything that is not a
    /// TextBlock gives Collapsed.
    /// </summary>
    class TooltipVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return System.Windows.Visibility.Collapsed;
            }

            if (!(value is TextBlock))
            {
                return System.Windows.Visibility.Collapsed;
            }

            TextBlock item = (TextBlock)value;
            Typeface typeface = null;
            try
            {
                typeface = new Typeface(item.FontFamily, item.FontStyle, item.FontWeight, item.FontStretch);
            }
            catch (Exception ex)
            {
                typeface = new Typeface(new FontFamily(), item.FontStyle, item.FontWeight, item.FontStretch);
                global::UIControl.Common.LogTools.LOGGER_ERROR("GetNormalStringWidth exception=[" + ex.Message + "]");
            }
            FormattedText tText = new FormattedText(item.Text,
                                                System.Globalization.CultureInfo.CurrentCulture,
                                                FlowDirection.LeftToRight,
                                                 typeface,
                                                item.FontSize,
                                                item.Foreground, VisualTreeHelper.GetDpi(item).PixelsPerDip);

            // ActualWidth is 0 before the block has been laid out, so any non-empty text counts as
            // wider until then.
            if (tText.Width > item.ActualWidth)
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
