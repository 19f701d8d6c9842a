using System;
using System.Windows;
using System.Windows.Data;


namespace NS_Converters
{
    /// <summary>
    /// 自定义数据转换器。
    /// 根据绑定的数据，计算出圆球Margin属性值。
    /// </summary>
    class LoadingClassicMarginConverter : IValueConverter
    {
        /// <summary>
        /// 数据源数据转目标数据。
        /// </summary>
        /// <param name="value">输入。数据源传进来的数据。</param>
        /// <param name="targetType">输入。目标数据类型。</param>
        /// <param name="parameter">输入。目标数据类型。 实际使用时绑定Binding 的Converter 属性时,Converter 对应此处的Convert；绑定Binding 的ConverterParameter 属性时，该参数对应此处的parameter。</param>
        /// <param name="culture">输入。多语言时区分不同语言。</param>
        /// <returns>Thickness结构，它定义环绕元素的图形边框或空白的粗细。</returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than a boxed double, including null or a boxed int, reads as 0.
            double doubleValue = (value as double?).GetValueOrDefault();
            if (doubleValue != 0)
            {
                // 考虑到圆球有高度，设置圆球margin
                return new Thickness(
                    left: doubleValue / 2,
                    top: doubleValue / 2,
                    0,
                    0);
            }
            else
            {
                return new Thickness(0);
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
