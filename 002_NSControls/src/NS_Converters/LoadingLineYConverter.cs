using System;
using System.Windows;
using System.Windows.Data;


namespace NS_Converters
{
    /// <summary>
    /// 自定义数据转换器。
    /// 绑定数据，计算出流动线高度。
    /// </summary>
    class LoadingLineYConverter : IValueConverter
    {
        /// <summary>
        /// 数据源数据转目标数据。
        /// </summary>
        /// <param name="value">输入。数据源传进来的数据。</param>
        /// <param name="targetType">输入。目标数据类型。</param>
        /// <param name="parameter">输入。目标数据类型。 实际使用时绑定Binding 的Converter 属性时,Converter 对应此处的Convert；绑定Binding 的ConverterParameter 属性时，该参数对应此处的parameter。</param>
        /// <param name="culture">输入。多语言时区分不同语言。</param>
        /// <returns>流动线高度数值。</returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a boxed double, including null or a boxed int, reads as 0.
            double doubleValue = (value as double?).GetValueOrDefault();
            if (doubleValue != 0)
            {
                // Example: 100 gives 25, and 90 gives Ceiling(22.5) = 23. Rounding up keeps any
                // nonzero positive input at 1 or more.
                return Math.Ceiling(doubleValue / 4);
            }
            else
            {
                // Zero input, or a value that is not a double, returns 0.
                return 0.0;
            }
        }

        /// <summary>
        /// 目标数据转源数据。本处未使用。
        /// </summary>
        /// <param name="value">输入。数据源传进来的数据。</param>
        /// <param name="targetTypes">输入。目标数据类型。</param>
        /// <param name="parameter">输入。目标数据类型。 实际使用时绑定Binding 的Converter 属性时,Converter 对应此处的Convert；绑定Binding 的ConverterParameter 属性时，该参数对应此处的parameter。</param>
        /// <param name="culture">输入。多语言时区分不同语言。</param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { DependencyProperty.UnsetValue, DependencyProperty.UnsetValue };
        }
    }
}
