using DFSSearchPluginCommonModle;
using FenlaNor.Infrastructure.Helper;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DFSSearchWebPlugin
{
    /// <summary>
    /// Shows the page of the selected web result. navigateUrl, SnCode, SnPos and EngineName
    /// describe that page for copy, drag and usage reports.
    /// </summary>
    public class WebPreviewView : UserControl, IPreviewView
    {
        private const string BlankPage = "about:blank";
        private readonly WebBrowser browser = new WebBrowser();
        private WebFileInfo loadingItem;

        public string navigateUrl;

        public WebPreviewView()
        {
            Content = browser;
        }

        public string PluginName { get; set; }

        public int Category { get; set; }

        public bool IsPreviewVisible { get; set; }

        public string SnCode { get; set; }

        public int SnPos { get; set; }

        public string EngineName { get; set; }

        /// <summary>
        /// A valid forward link is shown as it is; otherwise the dispatch service resolves the
        /// title to a page. An item selected meanwhile wins over a late answer.
        /// </summary>
        public async void LoadPreview(BaseFileInfo item)
        {
            WebFileInfo web = item as WebFileInfo;
            if (web == null)
            {
                UnLoadPreview();
                return;
            }
            loadingItem = web;
            string url = web.ForwardLink;
            if (!WebUtils.IsValideUrl(url))
            {
                try
                {
                    url = (await WebUtils.PostWebUrl(web.FileName, "PCclient", CancellationToken.None))?.Url;
                }
                catch (Exception)
                {
                    Logger.Error("Preview, post web url is request failure.");
                    url = null;
                }
            }
            if (loadingItem != web)
            {
                return;
            }
            navigateUrl = url;
            SnCode = web.SnCode;
            SnPos = web.SnPos;
            EngineName = WebUtils.GetOfficialEngine(web.Engine);
            browser.Navigate(WebUtils.IsValideUrl(url) ? url : BlankPage);
        }

        public void UnLoadPreview()
        {
            loadingItem = null;
            navigateUrl = null;
            SnCode = null;
            SnPos = 0;
            EngineName = null;
            browser.Navigate(BlankPage);
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            IsPreviewVisible = true;
        }

        public void Hide()
        {
            Visibility = Visibility.Hidden;
            IsPreviewVisible = false;
        }
    }
}
