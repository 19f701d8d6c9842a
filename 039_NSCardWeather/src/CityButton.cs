/*
 * A Button that carries a province and a city as string dependency properties, so both can be set
 * in XAML or bound. The city dialog reads both from a clicked button to build the address it
 * queries.
 */
namespace NS_CardWeather
{
    using System.Windows;
    using System.Windows.Controls;

    public class CityButton : Button
    {
        public static DependencyProperty ProvinceProperty = DependencyProperty.Register("Province", typeof(string), typeof(CityButton));
        public string Province 
        {
            get => (string)GetValue(ProvinceProperty);
            set => SetValue(ProvinceProperty , value);
        }

        public static DependencyProperty CityProperty = DependencyProperty.Register("City", typeof(string), typeof(CityButton));
        public string City 
        {
            get => (string)GetValue(CityProperty);
            set => SetValue(CityProperty , value);
        }
    }
}
