/*
 * Shows a list of daily forecast rows for an extra-large weather card. The constructor binds the
 * list box to an observable collection once, so Add and Clear update the display without
 * rebinding. Each DailysWeather row holds a sky condition, a weekday label and temperature text,
 * and derives its weather ID and picture path from the sky value.
 */
namespace NS_CardWeather
{
    using System;
    using System.Windows.Controls;
    using System.Collections.ObjectModel;

    public partial class CardWeatherEXLarge : Border
    {
        private ObservableCollection<DailysWeather> m_dailysWeathers = new ObservableCollection<DailysWeather>();

        public CardWeatherEXLarge()
        {
            this.InitializeComponent();
            this.dailysListBox.ItemsSource = m_dailysWeathers;
        }

        public void Add(DailysWeather dailysWeather)
        {
            m_dailysWeathers.Add(dailysWeather);
        }

        public void Clear()
        {
            m_dailysWeathers.Clear();
        }
    }

    public class DailysWeather
    {
        public DailysWeather() { sky = WeatherData.SkyCondition.Unkown; }
        public WeatherData.SkyCondition sky {get;set;}
        public String week { get; set; }
        public String temperature { get; set; }

        public String weather
        {
            get
            {
                return sky != WeatherData.SkyCondition.Unkown ? WeatherData.getSkyConditionID(sky) : null;
            }
        }

        public String pictureSource
        {
            get
            {
                // An Unkown sky uses the null overload of getWeatherImage instead of casting the
                // enum to Int64.
                return sky != WeatherData.SkyCondition.Unkown ? WeatherData.getWeatherImage((Int64)sky, false) : WeatherData.getWeatherImage(null);
            }
        }
    }
}
