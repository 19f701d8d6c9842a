/*
 * Provides text measurement and window blur for the controls. Both measuring methods build a
 * FormattedText from a TextBlock's font settings at the current thread culture and the TextBlock's
 * DPI; one caps the height and the other caps the width, and callers read Width or Height back.
 * EnableBlur passes an accent policy to the undocumented user32 SetWindowCompositionAttribute
 * through unmanaged memory. ToolTipsConverter uses the same measurement to show a tooltip only
 * when a TextBlock's text does not fit.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;

namespace UIControl.Common
{
    public class UITools
    {
        /* EnableBlur调用的底层函数 */
        internal enum AccentState
        {
            ACCENT_DISABLED = 1, //关闭
            ACCENT_ENABLE_GRADIENT = 0, //启用渐变，效果不明显
            ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,  //启用透明渐变, 效果不明显
            ACCENT_ENABLE_BLURBEHIND = 3, //启用窗体模糊，得到和观看窗体在同一个平面
            ACCENT_ENABLE_ACRYLICBLURBEHIND = 4, //WIN10 17654之后版本支持亚克力效果，不用指定ACCENT_FLAGS
            ACCENT_INVALID_STATE = 5  //无效的参数，默认为此参数不启用任何效果
        }

        internal enum WindowCompositionAttribute
        {
            /// <summary>
            /// 19 is the attribute identifier that tells SetWindowCompositionAttribute that Data
            /// points to an AccentPolicy.
            /// </summary>
            WCA_ACCENT_POLICY = 19
        }

        /// <summary>
        /// The field order and types make up the layout that is passed by ref to user32, so fields
        /// must not be reordered or added.
        /// </summary>
        internal struct WindowCompositionAttributeData
        {
            public WindowCompositionAttribute Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }
        /// <summary>
        /// Marshaled field by field into unmanaged memory with StructureToPtr, so this field order
        /// is the native layout.
        /// </summary>
        internal struct AccentPolicy
        {
            public AccentState AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        //获取字符串的宽度和高度
        public static System.Windows.Media.FormattedText GetNormalStringWidth(string content, System.Windows.Controls.TextBlock textblock, double limitHeight)
        {
            // Returns null instead of throwing for a missing TextBlock; GetNormalStringSize below
            // has no such check.
            if (textblock == null)
            {
                return null;
            }
            Typeface typeFace = null;
            try
            {
                typeFace = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            }
            catch (Exception)
            {
                // If the TextBlock's font cannot build a Typeface, a default FontFamily keeps the
                // measurement going with the same style, weight and stretch.
                typeFace = new Typeface(new FontFamily(), textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            }
            System.Windows.Media.FormattedText text_size = new System.Windows.Media.FormattedText(content,
                                                                                     System.Threading.Thread.CurrentThread.CurrentCulture,
                                                                                     System.Windows.FlowDirection.LeftToRight,
                                                                                     typeFace,
                                                                                     textblock.FontSize,
                                                                                     System.Windows.Media.Brushes.Black, System.Windows.Media.VisualTreeHelper.GetDpi(textblock).PixelsPerDip);

            // Only the height is capped and the width is left unbounded, so the text stays on one
            // line unless it has explicit line breaks.
            text_size.MaxTextHeight = limitHeight;
            return text_size;
        }

        //获取字符串的宽度和高度
        public static System.Windows.Media.FormattedText GetNormalStringSize(string content, System.Windows.Controls.TextBlock textblock, double limit_width)
        {
            Typeface typeFace = null;
            try
            {
                typeFace = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            }
            catch (Exception)
            {
                typeFace = new Typeface(new FontFamily(), textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            }
            System.Windows.Media.FormattedText text_size = new System.Windows.Media.FormattedText(content,
                                                                                     System.Threading.Thread.CurrentThread.CurrentCulture,
                                                                                     System.Windows.FlowDirection.LeftToRight,
                                                                                     typeFace,
                                                                                     textblock.FontSize,
                                                                                     System.Windows.Media.Brushes.Black, System.Windows.Media.VisualTreeHelper.GetDpi(textblock).PixelsPerDip);
            // Capping the width makes the text wrap, so Height becomes the wrapped height and
            // Width the widest line. A very large limit, such as CloseOptionButton's 9999, keeps
            // the text on one line.
            text_size.MaxTextWidth = limit_width;
            return text_size;
        }

        /// <summary>
        /// Call this after the window has its HWND; before that, WindowInteropHelper.Handle is zero
        /// and the call has no window to apply to.
        /// </summary>
        public static void EnableBlur(Window window, bool enable)
        {
            var version = Environment.OSVersion.Version;
            var win10 = new Version(10, 0, 17763);  //1809版本, RS5

            var windowHelper = new WindowInteropHelper(window);

            var accent = new AccentPolicy();
            if (enable)
            {
                AccentState state = AccentState.ACCENT_ENABLE_BLURBEHIND;
                // Builds after 17763 get acrylic; build 17763 itself and earlier builds get plain
                // blur-behind.
                if (version > win10)  //当前是Windows10系统并且版本在RS5之后
                {
                    state = AccentState.ACCENT_ENABLE_ACRYLICBLURBEHIND;
                }
                accent.AccentState = state;
            }
            accent.GradientColor = 0x01FFFFFF; //就是这里有01(第4个字节)，靠它来控制透明度

            //P/Invoke元数据析取
            var size = Marshal.SizeOf(accent);
            // The policy is copied to unmanaged memory because the native call receives only a
            // pointer and a byte size. The memory is freed only after the call returns, since
            // freeing it earlier would leave user32 reading released memory.
            var p1 = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(accent, p1, false);
            WindowCompositionAttributeData data = new WindowCompositionAttributeData { Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY, SizeOfData = size, Data = p1 };
            SetWindowCompositionAttribute(windowHelper.Handle, ref data); //调用DLL的指定函数
            Marshal.FreeHGlobal(p1);
        }
    }


    /// <summary>
    /// A one-way converter: it takes a TextBlock and returns whether its tooltip should be shown.
    /// </summary>
    [ValueConversion(typeof(TextBlock), typeof(Visibility))]
    public class ToolTipsConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            TextBlock textBlock = value as TextBlock;
            Typeface typeface = new Typeface(textBlock.FontFamily,
                                            textBlock.FontStyle,
                                            textBlock.FontWeight,
                                            textBlock.FontStretch);
            System.Windows.Media.FormattedText text_size = new System.Windows.Media.FormattedText(textBlock.Text,
                                                                                         System.Threading.Thread.CurrentThread.CurrentCulture,
                                                                                         textBlock.FlowDirection,
                                                                                         typeface,
                                                                                         textBlock.FontSize,
                                                                                         textBlock.Foreground,
                                                                                         VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
            // The text is measured at the TextBlock's rendered width with no trimming, so Height
            // is the height the full text would need when wrapped.
            text_size.MaxTextWidth = textBlock.ActualWidth;
            text_size.Trimming = TextTrimming.None;
            // Half a font size of slack is required before the tooltip shows. For example, with
            // FontSize 14 and ActualHeight 20 the threshold is 27, so text needing 38 shows the
            // tooltip and text needing 19 does not.
            if (text_size.Height > textBlock.ActualHeight + textBlock.FontSize / 2.0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back from Visibility has no meaning here, so two-way bindings are
            // rejected.
            throw new NotSupportedException();
        }
    }
}
