/*
 * Extends WebClient so that every request it creates uses one configurable timeout, set by default
 * to 300 seconds. GetWebRequest applies that timeout to each request. DownloadFileTaskAsync also
 * races the download against a delay of the same length.
 */
using System;
using NS_CardTools;
using System.Net;
using System.Threading.Tasks;

namespace NS_Controls
{
    /// <summary>
    /// 自定义的WebClient，用来设置Timeout。
    /// </summary>
    public class CustomizeWebClient : WebClient
    {
        /// <summary>
        /// 请求超时的时间，默认超时时间设置为300秒
        /// </summary>
        public TimeSpan Timeout { get; set; }
        public string Id { get; set; }

        public CustomizeWebClient() : this(TimeSpan.FromSeconds(300))
        {
            // This runs after the chained constructor has set the timeout and Id, and it routes
            // requests through the system default proxy with the current user's credentials.
            var defaultWebProxy = WebRequest.DefaultWebProxy;
            defaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
            Proxy = defaultWebProxy;
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        /// <param name="timeout">请求的超时时间</param>
        public CustomizeWebClient(TimeSpan timeout)
        {
            this.Timeout = timeout;
            this.Id = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 重载GetWebRequest方法设置请求的超时时间
        /// </summary>
        /// <param name="address">请求的地址</param>
        /// <returns>返回包含超时时间的WebRequest</returns>
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            // The timeout is given in milliseconds, so 300 seconds becomes 300000. The cast below
            // requires an HTTP or HTTPS address.
            request.Timeout = (int)this.Timeout.TotalMilliseconds;
            ((HttpWebRequest)request).ReadWriteTimeout = (int)this.Timeout.TotalMilliseconds;
            ((HttpWebRequest)request).ServicePoint.ConnectionLimit = 10;
            return request;
        }

        /// <summary>
        /// With "new", this version runs only when the call is made through a CustomizeWebClient
        /// reference.
        /// </summary>
        public new async Task DownloadFileTaskAsync(Uri address, string file)
        {
            await TaskWithTimeout(base.DownloadFileTaskAsync(address, file));
        }

        /// <summary>
        /// 设置task的WhenAny时间限制
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private async Task TaskWithTimeout(Task task)
        {
            // If the download finishes first, it is awaited so its exceptions reach the caller. If
            // the delay wins, the download is cancelled and this returns without throwing.
            if (task == await Task.WhenAny(task, Task.Delay(this.Timeout)))
                await task;
            else
            {
                this.CancelAsync();
            }
            return;

        }
        /// <summary>
        /// 清除Clear
        /// </summary>
        public void Clear()
        {
            this.CancelAsync();
            // The client cannot be used again after this call.
            this.Dispose();
        }
    }
}
