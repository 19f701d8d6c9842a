/*
 * Holds one hourly forecast cell for binding: hour text, picture path and temperature. Each setter
 * stores the value and raises PropertyChanged under the public property name.
 */
using Prism.Mvvm;

namespace NS_CardWeather
{
    public class SlotData : BindableBase
    {
        /// <summary>
        /// hour:
        /// </summary>
        private string hour;
        public string m_hour
        {
            get { return hour; }
            set 
            { 
                hour = value;
                // The raised name must match the property, m_hour, not the field, or bound views
                // will not refresh. It fires even when the value is unchanged.
                RaisePropertyChanged("m_hour");
            }
        }

        /// <summary>
        /// picPath:
        /// </summary>
        private string picPath;
        public string m_picPath
        {
            get { return picPath; }
            set
            {
                picPath = value;
                RaisePropertyChanged("m_picPath");
            }
        }

        /// <summary>
        /// temp:
        /// </summary>
        private string temp;
        public string m_temp
        {
            get { return temp; }
            set
            {
                temp = value;
                RaisePropertyChanged("m_temp");
            }
        }
    }
}
