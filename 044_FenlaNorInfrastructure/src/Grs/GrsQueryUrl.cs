using System.Configuration;

namespace FenlaNor.Infrastructure.Grs
{
    /// <summary>
    /// Addresses of the search services, read from the host's appSettings.
    /// </summary>
    public static class GrsQueryUrl
    {
        public static string GetGrsSearch2Url()
        {
            return ConfigurationManager.AppSettings["GrsSearch2Url"];
        }

        public static string GetGrsHWSearchUrl()
        {
            return ConfigurationManager.AppSettings["GrsHWSearchUrl"];
        }

        public static string GetGrsSugUrl()
        {
            return ConfigurationManager.AppSettings["GrsSugUrl"];
        }
    }
}
