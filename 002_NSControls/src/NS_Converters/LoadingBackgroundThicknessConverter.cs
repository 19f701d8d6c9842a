using System;
using System.Windows;
using System.Windows.Data;


namespace NS_Converters
{
    /// <summary>
    /// 自定义数据转换器。
    /// 根据绑定的数据，计算出T型器Thickness属性值。
    /// </summary>
    class LoadingBackgroundThicknessConverter : IValueConverter
    {
        /// <summary>
        /// 数据源数据转目标数据。
        /// </summary>
        /// <param name="value">输入。数据源传进来的数据。</param>
        /// <param name="targetType">输入。目标数据类型。</param>
        /// <param name="parameter">输入。目标数据类型。 实际使用时绑定Binding 的Converter 属性时,Converter 对应此处的Convert；绑定Binding 的ConverterParameter 属性时，该参数对应此处的parameter。</param>
        /// <param name="culture">输入。多语言时区分不同语言。</param>
        /// <returns>粗细数值。</returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a boxed double, including null or a boxed int, reads as 0.
            double doubleValue = (value as double?).GetValueOrDefault();
            // Zero input, or a value that is not a double, returns 0.
            if (doubleValue != 0)
            {
                // 节段灯带粗细与高度有关
                return Math.Ceiling(doubleValue / 15);
            }
            else
            {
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
            // UnsetValue tells the binding engine not to write back to the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
