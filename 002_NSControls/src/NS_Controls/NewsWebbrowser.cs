/*
 * A WinForms WebBrowser that converts vertical scroll positions between page pixels and an outside
 * coordinate scaled by Scal. SetScrollView divides an incoming offset by Scal before scrolling the
 * page, and Window_Scroll multiplies the page's ScrollTop by Scal before raising HtmlScroll, so
 * the two are inverses up to integer truncation. OnDocumentCompleted wires the scroll handler and
 * hides horizontal overflow on each loaded document.
 */
using System;
using System.Windows.Forms;
using NS_CardTools;

namespace NS_Controls
{
    /// <summary>
    /// 用于支持消息的展示windbrowser
    /// </summary>
    class NewsWebbrowser : WebBrowser
    {
        /// <summary>
        /// 页面缩放比例 可以动态设定
        /// </summary>
        public double Scal { get; set; } = 1.0f;
        /// <summary>
        /// 设置当前滚动值
        /// </summary>
        /// <param name="doffset">webbrowser中 需要跳转到的DPI比例进度</param>
        public void SetScrollView(double doffset)
        {
            HtmlDocument document = this.Document;
            if (document != null)
            {
                // Example: Scal 1.5 and doffset 301 give 200.67, truncated to 200.
                int top = (int)(doffset / Scal);
                document.Window.ScrollTo(0, top);
            }
        }

        public event EventHandler<HtmlScrollArgs> HtmlScroll;
        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                HtmlDocument document = this.Document;
                if (document != null)
                {
                    // Removing before adding keeps one subscription if the same window completes
                    // more than once.
                    document.Window.Scroll -= Window_Scroll;
                    document.Window.Scroll += Window_Scroll;
                    document.Body.Style += ";overflow-x:hidden;";
                    document.Body.Style += ";-ms-overflow-style:none;";
                }
            }
            catch
            {
                Log.sm_log.Error("NewsWebbrowser Failed");
            }

            // Runs outside the try, so DocumentCompleted still fires when the setup above throws.
            base.OnDocumentCompleted(e);
        }

        private void Window_Scroll(object sender, HtmlElementEventArgs e)
        {
            HtmlDocument document = this.Document;
            if (this.HtmlScroll != null && document != null)
            {
                HtmlScrollArgs instance = new HtmlScrollArgs();
                instance.VerticalOffset = document.Body.ScrollTop * Scal;
                this.HtmlScroll(this, instance);
            }
        }
    }
}
