/*
 * Makes each request from this WebClient time out after Timeout milliseconds, 20000 unless
 * changed.
 */
using System.Net;

namespace NS_CardTools
{
    public class WebClientEx : WebClient
    {
        public int Timeout { get; set; } = 20000;

        protected override WebRequest GetWebRequest(System.Uri address)
        {
            var ret = base.GetWebRequest(address);
            ret.Timeout = this.Timeout;
            return ret;
        }
    }
}
