using System.Net.Http;
using System.Threading.Tasks;

namespace FenlaNor.Infrastructure.Http
{
    public static class Http
    {
        /// <summary>
        /// Returns the response body; a failed request throws.
        /// </summary>
        public static async Task<string> Get(string url)
        {
            using (var client = new HttpClient())
            {
                return await client.GetStringAsync(url);
            }
        }
    }
}
