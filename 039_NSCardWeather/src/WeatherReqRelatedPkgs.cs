/*
 * Holds two settable string properties, pkgName and pkgVersion, with no validation.
 */
namespace NS_CardWeather
{
    public class WeatherReqRelatedPkgs
    {
        public string pkgName { get; set; }
        public string pkgVersion { get; set; }
    }
}
