/*
 * Extends the WPF Button with attached properties that a template can read for style, corner
 * radius, hover and pressed brushes and a progress value. Size presets come from EMUI_ButtonSizes,
 * whose three shared EMUI_ButtonSize objects carry height, font size and corner radius. Setting
 * ButtonSize on an EMUI_Button runs OnButtonSizeChanged, which copies those numbers into Height,
 * FontSize and the attached CornerRadius, so a preset overrides a CornerRadius set earlier.
 * EMUI_ButtonSizeTypeConverter is attached to the size type, and every conversion through it
 * yields the small preset.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NS_Controls
{
    /// <summary>
    /// 尺寸转换类
    /// </summary>
    public class EMUI_ButtonSizeTypeConverter : TypeConverter
    {
        #region override method
        /// <summary>
        /// 转换为
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="culture">当前文化</param>
        /// <param name="value">对象值</param>
        /// <param name="destinationType">目标类型</param>
        /// <returns>转换后的对象</returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // The input value and destination type are not read; the result is always the shared
            // defaultSizeS instance, not a string.
            return EMUI_ButtonSizes.defaultSizeS;
        }

        /// <summary>
        /// 转换来
        /// </summary>
        /// <param name="context">上下文</param>
        /// <param name="culture">当前文化</param>
        /// <param name="value">对象值</param>
        /// <returns>转换后对象</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Whatever value is passed, the result is defaultSizeS (height 28, font 12, radius
            // 14).
            return EMUI_ButtonSizes.defaultSizeS;
        }
        #endregion
    }



    /// <summary>
    /// 按钮尺寸
    /// </summary>
    [TypeConverter(typeof(EMUI_ButtonSizeTypeConverter))]
    public class EMUI_ButtonSize
    {
        /// <summary>
        /// Leaves both numbers at zero and a default CornerRadius until the setters are used.
        /// </summary>
        public EMUI_ButtonSize()
        {
        }

        public EMUI_ButtonSize(double dHeight, double dTextSize, CornerRadius cornerRadius)
        {
            this.dHeight = dHeight;
            this.dTextSize = dTextSize;
            this.cornerRadius = cornerRadius;
        }
        /// <summary>
        /// Assigned to the button's Height when this size is applied.
        /// </summary>
        public double dHeight { get; set; }
        /// <summary>
        /// Assigned to FontSize when this size is applied.
        /// </summary>
        public double dTextSize { get; set; }
        public CornerRadius cornerRadius { get; set; }
    }

    public sealed class EMUI_ButtonSizes
    {
        /// <summary>
        /// The presets are single shared objects with public setters, so changing a value on one
        /// changes it wherever that preset is referenced; a button already sized is not updated by
        /// such a change because no property-changed callback fires.
        /// </summary>
        public static EMUI_ButtonSize defaultSizeS { get; }
        public static EMUI_ButtonSize defaultSizeM { get; }
        public static EMUI_ButtonSize defaultSizeL { get; }

        // 显式静态构造函数可告知 C# 编译器
        // 延迟初始化该实例，直到第一次
        // 引用成员，使它保持线程安全
        static EMUI_ButtonSizes()
        {
            // S and L use a radius of half the height (28/14, 40/20); M uses 16 for a height of
            // 36.
            defaultSizeS = new EMUI_ButtonSize(28, 12, new CornerRadius(14));
            defaultSizeM = new EMUI_ButtonSize(36, 14, new CornerRadius(16));
            defaultSizeL = new EMUI_ButtonSize(40, 16, new CornerRadius(20));

        }
    }

    /// <summary>
    /// 通用样式按钮
    /// </summary>
    public class EMUI_Button : Button
    {
        #region 自定义属性
        /// <summary>
        /// 按钮样式
        /// </summary>
        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.RegisterAttached("ButtonStyle",
                typeof(EMUI_ButtonStyle),
                typeof(EMUI_Button),
                new PropertyMetadata(EMUI_ButtonStyle.NormalButton));

        /// <summary>
        /// Without a local value this returns NormalButton, the default in the registration
        /// metadata.
        /// </summary>
        public static EMUI_ButtonStyle GetButtonStyle(DependencyObject obj)
        {
            return (EMUI_ButtonStyle)obj.GetValue(ButtonStyleProperty);
        }

        public static void SetButtonStyle(DependencyObject obj, EMUI_ButtonStyle value)
        {
            obj.SetValue(ButtonStyleProperty, value);
        }

        /// <summary>
        /// 按钮圆角
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius",
                typeof(CornerRadius),
                typeof(EMUI_Button));

        /// <summary>
        /// No default is registered, so an unset radius reads as a CornerRadius of 0 on all
        /// corners.
        /// </summary>
        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// 按钮尺寸
        /// </summary>
        public static readonly DependencyProperty ButtonSizeProperty =
            DependencyProperty.RegisterAttached("ButtonSize",
                typeof(EMUI_ButtonSize),
                typeof(EMUI_Button),
                new PropertyMetadata(OnButtonSizeChanged));

        /// <summary>
        /// Returns null until a size is set, because the registration supplies a changed callback
        /// but no default.
        /// </summary>
        public static EMUI_ButtonSize GetButtonSize(DependencyObject obj)
        {
            return (EMUI_ButtonSize)obj.GetValue(ButtonSizeProperty);
        }

        public static void SetButtonSize(DependencyObject obj, EMUI_ButtonSize value)
        {
            obj.SetValue(ButtonSizeProperty, value);
        }

        /// <summary>
        /// This does nothing unless d is an EMUI_Button and the new size is non-null. On any other
        /// owner, or when cleared, btn or size is null.
        /// </summary>
        private static void OnButtonSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EMUI_Button btn = d as EMUI_Button;
            // Reading back through GetButtonSize gives the same object as e.NewValue here.
            EMUI_ButtonSize size = GetButtonSize(d);
            if (btn == null || size == null)
                return;
            // Worked example: defaultSizeM sets Height 36, FontSize 14 and a CornerRadius of 16 on
            // every corner; Width is left untouched.
            btn.Height = size.dHeight;
            btn.FontSize = size.dTextSize;
            // The radius goes into the attached CornerRadius on the same button, replacing any
            // local value set earlier.
            SetCornerRadius(d, size.cornerRadius);
        }

        /// <summary>
        /// 悬停背景刷
        /// </summary>
        public static readonly DependencyProperty HoverBrushProperty =
            DependencyProperty.RegisterAttached("HoverBrush",
                typeof(Brush),
                typeof(EMUI_Button));

        /// <summary>
        /// HoverBrush and PressdBrush have no registered default and read as null when unset.
        /// </summary>
        public static Brush GetHoverBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(HoverBrushProperty);
        }

        public static void SetHoverBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(HoverBrushProperty, value);
        }

        /// <summary>
        /// 按压前景刷
        /// </summary>
        public static readonly DependencyProperty ForegroundPressdBrushProperty =
            DependencyProperty.RegisterAttached("ForegroundPressdBrush",
                typeof(Brush),
                typeof(EMUI_Button),new PropertyMetadata(Brushes.White));

        /// <summary>
        /// This and ForegroundHoverBrush default to Brushes.White when no value is set.
        /// </summary>
        public static Brush GetForegroundPressdBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ForegroundPressdBrushProperty);
        }

        public static void SetForegroundPressdBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ForegroundPressdBrushProperty, value);
        }


        /// <summary>
        /// 按压背景刷
        /// </summary>
        public static readonly DependencyProperty PressdBrushProperty =
            DependencyProperty.RegisterAttached("PressdBrush",
                typeof(Brush),
                typeof(EMUI_Button));

        public static Brush GetPressdBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(PressdBrushProperty);
        }

        public static void SetPressdBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(PressdBrushProperty, value);
        }

        /// <summary>
        /// 悬停前景刷
        /// </summary>
        public static readonly DependencyProperty ForegroundHoverBrushProperty =
            DependencyProperty.RegisterAttached("ForegroundHoverBrush",
                typeof(Brush),
                typeof(EMUI_Button), new PropertyMetadata(Brushes.White));

        public static Brush GetForegroundHoverBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ForegroundHoverBrushProperty);
        }

        public static void SetForegroundHoverBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ForegroundHoverBrushProperty, value);
        }

        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.RegisterAttached("Progress",
                typeof(double),
                typeof(EMUI_Button), new PropertyMetadata(1.0));

        /// <summary>
        /// Defaults to 1.0; no range is enforced, so callers decide whether values outside 0 to 1
        /// make sense.
        /// </summary>
        public static double GetProgress(DependencyObject obj)
        {
            return (double)obj.GetValue(ProgressProperty);
        }

        public static void SetProgress(DependencyObject obj, double value)
        {
            obj.SetValue(ProgressProperty, value);
        }

        #endregion
    }
}
