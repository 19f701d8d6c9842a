/*
 * A Border-based control that only loads its XAML-defined content.
 */
namespace NS_CardWeather
{
    using System.Windows.Controls;

    public partial class WeatherHourItem : Border
    {
        public WeatherHourItem()
        {
            this.InitializeComponent();
        }
    }
}
