/*
 * Plain data class with four settable string properties and no logic or validation, so each may
 * hold null.
 */
namespace NS_CardWeather
{
    public class WeatherReqAbilities
    {
        public string abilityId { get; set; }
        public string intentCategoryId { get; set; }
        public string selectMode { get; set; }
        public string slots { get; set; }
    }
}
