/*
 * Hosts a WebView2 browser in a WPF Grid with a loading spinner, an error image, a back arrow and
 * a refresh button stacked over it, and switches between them as navigations start and finish.
 * Browser events go to private handlers that first forward them to the public delegate fields,
 * then inject scripts read from packed resources and set overlay visibility. The ContentType
 * passed in picks the behaviour: Topic views get a tinted background, a script host object and
 * new-window forwarding, while Detail views get width-fitting CSS and full-screen handling that
 * resizes the main window. When the browser process fails, the control is either reloaded or
 * replaced by a copy with the same creation properties and source. The EventArgs and result
 * classes at the end are plain holders of public fields.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using NS_CardTools;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NS_CardNews
{
    class NewsWebView : System.Windows.Controls.Grid
    {
        //1.加载webview2相关信息

        public enum ContentType
        {
            Topic,
            Detail
        }

        private enum WebViewType
        {
            WebVeiw,
            WebVeiw2
        }

        #region control
        /// <summary>
        /// Typed as HwndHost but every method casts it to Webview2Ex; it is swapped for a new
        /// instance when the browser process fails.
        /// </summary>
        System.Windows.Interop.HwndHost m_webview = null;
        public EMUI_Loading m_loading = null;
        private Uri blankUri = new Uri("about:blank");

        /// <summary>
        /// Error image shown in place of the browser when a navigation fails.
        /// </summary>
        public Image m_image = null;

        public Image m_image_Back = null;

        /// <summary>
        /// Shown together with the back arrow only for a failed Topic navigation while the topic
        /// grid has a negative top margin.
        /// </summary>
        public TopicRefresh ui_refreshTopicBtn = null;


        #endregion

        public NewsWebView(Window window, ContentType contentType)
        {
            // ShowCursor raises the Win32 cursor display counter by one, so the cursor shows as
            // long as the counter stays at zero or above.
            ShowCursor(true);
            m_Window = window;
            this.contentType = contentType;
            Webview2Ex web = new Webview2Ex();
            Microsoft.Web.WebView2.Wpf.CoreWebView2CreationProperties coreWebView2CreationProperties = new Microsoft.Web.WebView2.Wpf.CoreWebView2CreationProperties();

            // Creation properties only take effect before the core is created, so they are set
            // before the control is added to the tree or given a Source.
            coreWebView2CreationProperties.UserDataFolder = GlobalTools.GetRootDir();

            web.CreationProperties = coreWebView2CreationProperties;

            // Handlers are attached before the control enters the visual tree so the
            // init-completed event cannot be missed.
            AttachControlEventHandlers(web);
            // At this point the control has not navigated, so this copies its initial value;
            // WebView2_NavigationCompleted later sets the field directly.
            CanGoBack = web.CanGoBack;
            m_webview = web;

            m_loading = new EMUI_Loading();
            EMUI_Loading.SetLoadingSize(m_loading, LoadingSize.XLarge);
            m_loading.Visibility = Visibility.Hidden;

            m_image = new Image();
            m_image.Width = 120;
            m_image.Height = 120;
            m_image.Source = ControlTools.GetLocalImage("pack://application:,,,/DllCardNews;component/Resources/images/no_inter.png");
            m_image.Visibility = Visibility.Hidden;


            m_image_Back = new Image();
            m_image_Back.VerticalAlignment = VerticalAlignment.Top;
            m_image_Back.HorizontalAlignment = HorizontalAlignment.Left;
            m_image_Back.Width = 24;
            m_image_Back.Height = 24;
            m_image_Back.Margin = new Thickness(24, 48, 0, 0);
            m_image_Back.Source = ControlTools.GetLocalImage("pack://application:,,,/DllCardNews;component/Resources/images/back.png");
            m_image_Back.MouseUp += M_image_Back_MouseUp;
            m_image_Back.Visibility = System.Windows.Visibility.Hidden;

            ui_refreshTopicBtn = new TopicRefresh();
            ui_refreshTopicBtn.Margin = new Thickness(0, 0, 33, 68);
            ui_refreshTopicBtn.VerticalAlignment = VerticalAlignment.Bottom;
            ui_refreshTopicBtn.HorizontalAlignment = HorizontalAlignment.Right;
            ui_refreshTopicBtn.Visibility = System.Windows.Visibility.Hidden;

            // Added first so the spinner, images and button, added after it, sit above it in the
            // Grid.
            this.Children.Add(m_webview);
            this.Children.Add(m_loading);
            this.Children.Add(m_image);
            this.Children.Add(m_image_Back);
            this.Children.Add(ui_refreshTopicBtn);
            SizeChanged += NewsWebView_SizeChanged;

      

            // Any failure to read the resources is swallowed, leaving the three script fields as
            // empty strings.
            try
            {
                Uri p = new Uri("pack://application:,,,/DllCardNews;component/Resources/AddScroll.js", UriKind.Absolute);
                System.Windows.Resources.StreamResourceInfo info = System.Windows.Application.GetResourceStream(p);
                System.IO.StreamReader stream = new System.IO.StreamReader(info.Stream);
                string cont = stream.ReadToEnd();
                string[] keyWord = { "//webview2 add scrollbar//" };
                // The script is cut at a marker line and the part after it kept; for text
                // "A//webview2 add scrollbar//B" the split gives ["A","B"] and stemp[1] is "B".
                // Because empty pieces are removed, a file that starts with the marker needs a
                // second marker for index 1 to exist.
                string[] stemp = cont.Split(keyWord, StringSplitOptions.RemoveEmptyEntries);
                // Returning here ends the constructor early, so both video scripts also stay
                // empty.
                if (stemp.Length < 2) return;
                m_addScrollJs = stemp[1];

                Uri VideoPackUri = new Uri("pack://application:,,,/DllCardNews;component/Resources/AdapteHwVideo.js", UriKind.Absolute);
                System.Windows.Resources.StreamResourceInfo videoInfo = System.Windows.Application.GetResourceStream(VideoPackUri);
                System.IO.StreamReader videoStream = new System.IO.StreamReader(videoInfo.Stream);
                m_adaptervideo = videoStream.ReadToEnd();

                Uri NewsVideoPackUri = new Uri("pack://application:,,,/DllCardNews;component/Resources/AdapteNewsVideo.js", UriKind.Absolute);
                System.Windows.Resources.StreamResourceInfo NewsVideoInfo = System.Windows.Application.GetResourceStream(NewsVideoPackUri);
                System.IO.StreamReader NewsVideoStream = new System.IO.StreamReader(NewsVideoInfo.Stream);
                m_adapterNewsvideo = NewsVideoStream.ReadToEnd();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Public delegate fields rather than events; callers assign or add handlers. The
        /// initialization and new-window callbacks are raised only for Topic views, because the
        /// code forwarding them is attached only there.
        /// </summary>
        public EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
        public EventHandler<CoreWebView2NavigationCompletedEventArgs> NewsViewNavigationCompleted;
        public EventHandler<CoreWebView2NavigationStartingEventArgs> NewsViewNavigationStart;
        public EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
        public EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;
        public ContentType contentType;

        /// <summary>
        /// Closing goes through the main window, so this control does not remove itself.
        /// </summary>
        private void M_image_Back_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CardData.G_Window().CloseTopic();
        }

        private async void InitializeAsync(Webview2Ex web)
        {
            // Passing null uses the control's CreationProperties, which include the user data
            // folder set in the constructor.
            await web.EnsureCoreWebView2Async(null);
        }

        private void Web_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            WebMessageReceived?.Invoke(sender, e);
        }

        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            NewWindowRequested?.Invoke(sender, e);
        }

        /// <summary>
        /// Margins follow the width on every resize; once a Detail view is at least as tall as the
        /// primary screen, the extra rule widens the content cap back to the full width.
        /// </summary>
        private void NewsWebView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MarginHtml();
            if (e.NewSize.Height >= SystemParameters.PrimaryScreenHeight && this.contentType == ContentType.Detail)
            {
                CancelVideoMargin();
            }
        }

        /// <summary>
        /// Waits for the script and returns its result as WebView2's JSON-encoded string; returns
        /// an empty string when the core has not been created yet.
        /// </summary>
        public async Task<string> InvokeJs(string JsText)
        {
            if (m_webview is Webview2Ex)
            {
                Webview2Ex web = m_webview as Webview2Ex;
                if (web != null)
                {
                    if (web.CoreWebView2 != null)
                    {
                        String Html = await web.CoreWebView2.ExecuteScriptAsync(JsText);
                        return Html;
                    }
                }
            }
            return "";

        }

        /// <summary>
        /// Starts the script without waiting and drops the result; does nothing before the core
        /// exists.
        /// </summary>
        public void ExecuteScriptAsync(String JS)
        {
            if (m_webview is Webview2Ex)
            {
                Webview2Ex m_browser = m_webview as Webview2Ex;
                if (m_browser != null)
                {
                    if (m_browser.CoreWebView2 != null)
                    {
                        var scriptResult = m_browser.CoreWebView2.ExecuteScriptAsync(JS);
                    }
                }
            }
        }

        /// <summary>
        /// Empty string until the core is created, so callers cannot tell no core apart from an
        /// empty source.
        /// </summary>
        public String GetSource()
        {
            if (m_webview is Webview2Ex)
            {
                Webview2Ex web = m_webview as Webview2Ex;
                if (web != null)
                {
                    if (web.CoreWebView2 != null)
                    {
                        return web.CoreWebView2.Source;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Only Detail views receive the margin script, and only after a window was supplied.
        /// </summary>
        public void MarginHtml()
        {
            if (m_Window == null)
            {
                return;
            }

            if (contentType == ContentType.Topic)
            {
                return;
            }
            var test = getMarginJs();
            InvokeMargin(test);
        }


        /// <summary>
        /// Adds to a page variable named style, which the script uses without declaring, so a page
        /// lacking it raises a script error and nothing changes.
        /// </summary>
        public void CancelVideoMargin()
        {
            int actualWidth = (int)this.ActualWidth;
            string str = "style.innerHTML += " + "'*{max-width:" + actualWidth + "px;}';";
            InvokeMargin(str);
        }

        /// <summary>
        /// Exceptions, including the null cast when the control is not a Webview2Ex, are swallowed,
        /// so a margin failure never reaches the caller.
        /// </summary>
        public void InvokeMargin(String strJs)
        {
            try
            {
                Webview2Ex webView = m_webview as Webview2Ex;
                webView.ExecuteScriptAsync(strJs);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds one script that caps element widths and sizes page blocks by the view width. In
        /// Normal state 61 is subtracted, in Maximized 101; when minimized neither branch runs, the
        /// full width is used and no live-container height is set.
        /// </summary>
        public string getMarginJs()
        {
            int actualWidth = (int)this.ActualWidth;
            String cssHeight = "";
            if (m_Window.WindowState == WindowState.Normal)
            {

                actualWidth = (int)this.ActualWidth - 61;
                String height = "63";

                // The live-container height percentage is one of two values, chosen by whether the
                // main window's web border has a bottom margin above 100.
                if (CardData.G_Window().ui_webborder.Margin.Bottom > 100)
                {
                    height = "86.6";
                }
                cssHeight = "var Element = document.getElementsByClassName(\"live-container\")[0];if(Element!=null){Element.style = \"width: 100%;height: " + height + "%\";}";

            }
            else if (m_Window.WindowState == WindowState.Maximized)
            {
                actualWidth = (int)this.ActualWidth - 101;
                String height = "69";

                if (CardData.G_Window().ui_webborder.Margin.Bottom > 100)
                {
                    height = "72.1";
                }
                cssHeight = "var Element = document.getElementsByClassName(\"live-container\")[0];if(Element!=null){Element.style = \"width: 100%;height: " + height + "%\";}";
            }
            string css = "style.innerHTML += " + "'*{max-width:" + actualWidth + "px;}';";


            // Heights scale linearly with width: at ActualWidth 900 in Normal state, width = 839,
            // percent = 839 / 778 ≈ 1.078, height1 ≈ 472.3 and the h1 top margin ≈ 467.3.
            double percent = (double)actualWidth / 778;
            int originWidth = 438;
            double height1 = percent * originWidth;
            double height2 = percent * originWidth;
            double height3 = percent * originWidth;

            // Doubled braces are literal braces in string.Format. The h1 style is applied only
            // when the video box element also exists.
            string str = string.Format(
                @"{0}{1}var Element = document.getElementsByClassName(""hwb-news"")[0];if(Element!=null){{Element.style = ""width:{2}px;min-width:{3}px;margin:0px;""}};var Element1 = document.getElementsByClassName(""hwb-news"")[1];if(Element1!=null){{Element1.style = ""width:{4}px;min-width:{5}px;margin:0px;""}};var Element2 = document.getElementsByClassName(""hwb-video hwb-is-pc"")[0];if(Element2!=null){{Element2.style = ""min-width:{6}px;margin:0px;""}};var Element3 = document.getElementsByClassName(""hwb-video__box"")[0];if(Element3!=null){{Element3.style = ""min-height:{7}px;height:{8}px;""}};var Element4 = document.getElementsByTagName(""h1"")[0];if(Element3!=null && Element4!=null){{Element4.style=""font-weight: bold;margin-left:-15px;margin-top:{9}px"";}}; ",
                css,
                cssHeight,
                actualWidth.ToString(),
                actualWidth.ToString(),
                actualWidth.ToString(),
                actualWidth.ToString(),
                actualWidth.ToString(),
                height1.ToString(),
                height2.ToString(),
                (height3 - 5).ToString()
                );
            return str;
        }



        /// <summary>
        /// Runs once the core exists: turns off browser UI features, then attaches handlers that
        /// need CoreWebView2 and could not be attached in the constructor.
        /// </summary>
        private void Web_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            CardData.sm_log.Info("Web_CoreWebView2InitializationCompleted");
            Webview2Ex web = m_webview as Webview2Ex;
            if (web != null && web.CoreWebView2 != null)
            {
                // Each block has its own try so a failure in one group of settings does not skip
                // the others.
                try
                {
                    web.CoreWebView2.Settings.IsStatusBarEnabled = false;
                    web.CoreWebView2.Settings.AreDevToolsEnabled = false;
                    web.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    web.CoreWebView2.Settings.IsZoomControlEnabled = false;
                    web.CoreWebView2.Settings.IsPinchZoomEnabled = false;
                    web.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
                }
                catch
                { 
                }

                try
                {
                    // Attached here for every view, including replacement controls, because
                    // AttachControlEventHandlers also hooks this method.
                    web.CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;
                }
                catch {
                }

                if (this.contentType == ContentType.Topic)
                {
                    try
                    {
                        CardData.sm_log.Info("Web_CoreWebView2InitializationCompleted_SetWebviewBackColor");
                        web.DefaultBackgroundColor = System.Drawing.Color.FromName("#F1F3F5");
                        // Exposes JsObject.Instance to page scripts under the name CardNews; only
                        // Topic views get it.
                        web.CoreWebView2.AddHostObjectToScript("CardNews", JsObject.Instance);
                        web.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
                        // Raised last, after the host object and new-window forwarding are in
                        // place, so subscribers see a ready core.
                        CoreWebView2InitializationCompleted?.Invoke(sender, e);
                    }
                    catch
                    {
                        CardData.sm_log.Info("WebView2 register javascript is Fail");
                    }
                }
                // Only Detail views react to page content going full screen.
                if (this.contentType == ContentType.Detail)
                {
                    try
                    {
                        web.CoreWebView2.ContainsFullScreenElementChanged += CoreWebView2_ContainsFullScreenElementChanged;
                    }
                    catch
                    {
                    }
                }
            }
            else if (web == null)
            {
                CardData.sm_log.Info("webView is null");
            }
            else if (web.CoreWebView2 == null)
            {
                CardData.sm_log.Info("webView.CoreWebView2 is null");
            }
        }

        /// <summary>
        /// Expands the main window and shifts the web border to fill the screen while page content
        /// is full screen, then undoes it on exit.
        /// </summary>
        private void CoreWebView2_ContainsFullScreenElementChanged(object sender, object e)
        {
            Webview2Ex web = m_webview as Webview2Ex;
            if (web != null)
            {
                if (web.CoreWebView2 != null)
                {
                    if (web.CoreWebView2.ContainsFullScreenElement)
                    {
                        if(m_Window.WindowState == WindowState.Maximized)
                        {
                            CardData.G_Window().FixMaximizedWindowSizeNotShowTaskBar();
                        }
                        else
                        {
                            // Saves the bounds before the window is resized to the primary screen,
                            // so the exit branch can restore them.
                            WinBounds = m_Window.RestoreBounds;
                            m_Window.Top = 0;
                            m_Window.Left = 0;
                            m_Window.Height = SystemParameters.PrimaryScreenHeight;
                            m_Window.Width = SystemParameters.PrimaryScreenWidth;
                        }
                        // Both margins are saved before the border margin is overwritten below,
                        // and the exit branch reads them back. For a window width of 1000 the new
                        // left margin is -300.
                        OriginalLeftMargin = CardData.G_Window().ui_webborder.Margin.Left;
                        MarginBottom = CardData.G_Window().ui_webborder.Margin.Bottom;
                        double margin = CardData.G_Window().Width * 0.3 * -1; ;
                        CardData.G_Window().ui_webborder.Margin = new Thickness(margin, -32, 0, 0);
                        // The topic border is hidden only when the epidemic border is visible or
                        // the topic grid is shifted up; the exit branch tests the same condition
                        // before showing it again.
                        if (CardData.G_Window().ui_epidemicBorder.Visibility == Visibility.Visible || CardData.G_Window().ui_topicGrid.Margin.Top < 0)
                        {
                            CardData.G_Window().ui_topicborder.Visibility = Visibility.Collapsed;
                        }

                        if (CardData.G_Window().ui_FeatureBorder.Visibility == Visibility.Visible)
                        {
                            CardData.G_Window().m_childwindow.setContentVisibility(Visibility.Collapsed);
                        }
                    }
                    else
                    {
                        if (m_Window.WindowState == WindowState.Maximized)
                        {
                            CardData.G_Window().CancelFixMaximizedWindowSizeNotShowTaskBar();
                            // Setting Maximized again after cancelling the fix reapplies the
                            // maximized layout.
                            m_Window.WindowState = WindowState.Maximized;
                        }
                        else
                        {
                            m_Window.Left = WinBounds.Left;
                            m_Window.Top = WinBounds.Top;
                            m_Window.Width = WinBounds.Width;
                            m_Window.Height = WinBounds.Height;
                        }
                        if (CardData.G_Window().ui_epidemicBorder.Visibility == Visibility.Visible || CardData.G_Window().ui_topicGrid.Margin.Top < 0)
                        {
                            CardData.G_Window().ui_topicborder.Visibility = Visibility.Visible;
                        }
                        if (CardData.G_Window().ui_FeatureBorder.Visibility == Visibility.Visible)
                        {
                            CardData.G_Window().m_childwindow.setContentVisibility(Visibility.Visible);
                        }
                        // Top and right margins are restored to 44 and 4 rather than to saved
                        // values; only left and bottom come from the fields.
                        CardData.G_Window().ui_webborder.Margin = new Thickness(OriginalLeftMargin, 44, 4, MarginBottom);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the browser and all overlays except the spinner; NavigationCompleted reverses
        /// this.
        /// </summary>
        public void startNavigation()
        {
            EMUI_Loading.SetIsRunning(m_loading, true);
            m_loading.Visibility = Visibility.Visible;

            m_image.Visibility = System.Windows.Visibility.Hidden;
            m_webview.Visibility = System.Windows.Visibility.Hidden;

            m_image_Back.Visibility = System.Windows.Visibility.Hidden;
            ui_refreshTopicBtn.Visibility = System.Windows.Visibility.Hidden;
        }


        /// <summary>
        /// On success only the browser is shown; on failure the error image replaces it. The
        /// spinner is stopped in both cases.
        /// </summary>
        public void NavigationCompleted(bool isSuccess)
        {
            EMUI_Loading.SetIsRunning(m_loading, false);
            m_loading.Visibility = Visibility.Hidden;
            if (!isSuccess)
            {
                m_webview.Visibility = System.Windows.Visibility.Hidden;
                m_image.Visibility = System.Windows.Visibility.Visible;

                if (this.contentType == ContentType.Topic && CardData.G_Window().ui_topicGrid.Margin.Top < 0)
                {
                    m_image_Back.Visibility = System.Windows.Visibility.Visible;
                    ui_refreshTopicBtn.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                m_webview.Visibility = System.Windows.Visibility.Visible;
            }
        }



        /// <summary>
        /// Subscribers are called first, before scripts run or overlays change.
        /// </summary>
        private void WebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (this.NewsViewNavigationCompleted != null)
            {
                this.NewsViewNavigationCompleted(sender, e);
            }

            // Stopped or cancelled navigations only log, so the loading overlay stays until a
            // later navigation completes.
            if (e.WebErrorStatus == CoreWebView2WebErrorStatus.ConnectionAborted)
            {
                CardData.sm_log.Info("the Navigation has been stoped");
            }
            else if (e.WebErrorStatus == CoreWebView2WebErrorStatus.OperationCanceled)
            {
                CardData.sm_log.Info("the Navigation has been canceled");
            }
            else
            {
                if (e.IsSuccess)
                {
                    CardData.sm_log.Info("WebView2_NavigationCompleted");
                    // Set on any successful navigation, regardless of the browser's own history.
                    CanGoBack = true;
                }


                //无论成功或失败，都应该隐藏等待界面加载动画
                Webview2Ex webView = m_webview as Webview2Ex;
                if (webView != null)
                {
                    if (webView.CoreWebView2 != null)
                    {
                        if (this.contentType == ContentType.Detail)
                        {
                            var scriptResult = webView.CoreWebView2.ExecuteScriptAsync(m_addScrollJs);
                        }
                        else if (this.contentType == ContentType.Topic)
                        {
                            // The replaced text is stored back into the field, so later Topic
                            // navigations reuse the recolored script, and Detail views sharing
                            // this instance are not affected since each view has its own field.
                            m_addScrollJs = m_addScrollJs.Replace("white", "#F1F3F5");
                            var scriptResult = webView.CoreWebView2.ExecuteScriptAsync(m_addScrollJs);
                        }
                        // Both video scripts run only for Detail views and may be empty if loading
                        // the resources failed.
                        if (this.contentType == ContentType.Detail)
                        {
                            webView.ExecuteScriptAsync(m_adaptervideo);
                            webView.ExecuteScriptAsync(m_adapterNewsvideo);
                        }
                    }
                }

                // Margins are reapplied after every non-cancelled completion, because a new page
                // starts without the injected CSS.
                MarginHtml();

                CardData.sm_log.Info("WebView2_NavigationCompleted Hidden Loading");
                NavigationCompleted(e.IsSuccess);
            }
        }

        /// <summary>
        /// Subscribers run first and may set e.Cancel; the spinner is shown only if the navigation
        /// is still going ahead.
        /// </summary>
        private void WebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            CardData.sm_log.Info(String.Format("WebView2_NavigationStarting[{0}]", e.Cancel));
            if (this.NewsViewNavigationStart != null)
            {
                this.NewsViewNavigationStart(sender, e);
            }
            Microsoft.Web.WebView2.Wpf.WebView2 webView = m_webview as Microsoft.Web.WebView2.Wpf.WebView2;
            if (e.Cancel == false)
            {
                startNavigation();
            }
        }

        /// <summary>
        /// webview2进程异常恢复
        /// 1.重建
        /// 2.刷新
        /// 3.处理白屏问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CoreWebView2_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            // Each failure kind gets its own recovery, and all of them are posted to the current
            // synchronization context so they run after this handler returns.
            CardData.sm_log.Info(String.Format("CoreWebView2_ProcessFailed:{0} ProcessFailedKind:{1} ", e.Reason, e.ProcessFailedKind));
            Webview2Ex webView = m_webview as Webview2Ex;
            if (webView == null)
            {
                return;
            }

            switch (e.ProcessFailedKind)
            {
                case CoreWebView2ProcessFailedKind.BrowserProcessExited:
                case CoreWebView2ProcessFailedKind.RenderProcessUnresponsive:
                    System.Threading.SynchronizationContext.Current.Post(_ =>
                    {
                        // Removes and disposes the old control, then builds a replacement from it;
                        // m_webview still points to the old control while GetReplacementControl
                        // reads its settings, so it is reassigned only afterwards.
                        if (this.Children.Contains(webView))
                        {
                            this.Children.Remove(webView);
                        }
                        this.Dispose();
                        webView = GetReplacementControl();
                        m_webview = webView;
                        this.Children.Add(webView);
                    }, null);
                    break;
                // A crashed renderer only needs a reload of the same control.
                case CoreWebView2ProcessFailedKind.RenderProcessExited:
                    System.Threading.SynchronizationContext.Current.Post(_ =>
                    {
                        webView.Reload();
                    }, null);
                    break;
                case CoreWebView2ProcessFailedKind.FrameRenderProcessExited:
                    // Reloads only when a failed frame's host equals the constant; the inner break
                    // leaves the loop so at most one reload is posted.
                    foreach (var frameInfo in e.FrameInfosForFailedProcess)
                    {
                        const string replacementHost = "appassets.example";
                        Uri sourceUri = new Uri(frameInfo.Source);
                        if (sourceUri.Host == replacementHost)
                        {
                            System.Threading.SynchronizationContext.Current.Post(_ =>
                            {
                                webView.Reload();
                            }, null);
                            break;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Copies creation properties and Source from the current control between BeginInit and
        /// EndInit, so the new control starts with both in place. If the current control is not a
        /// Webview2Ex, a bare control with no handlers is returned.
        /// </summary>
        Webview2Ex GetReplacementControl()
        {

            Webview2Ex newControl = new Webview2Ex();
            Webview2Ex webView = m_webview as Webview2Ex;
            if (webView == null)
            {
                return newControl;
            }
            newControl.BeginInit();
            newControl.CreationProperties = webView.CreationProperties;
            AttachControlEventHandlers(newControl);
            newControl.Source = webView.Source;
            newControl.EndInit();
            return newControl;
        }

        /// <summary>
        /// ProcessFailed is not attached here because it needs CoreWebView2; it is attached later
        /// from the init-completed handler.
        /// </summary>
        private void AttachControlEventHandlers(Webview2Ex web)
        {
            web.NavigationStarting += WebView2_NavigationStarting;
            web.CoreWebView2InitializationCompleted += Web_CoreWebView2InitializationCompleted;
            web.NavigationCompleted += WebView2_NavigationCompleted;
        }


        /// <summary>
        /// Adds a pcFlag=1 query parameter with "&amp;" when the string already contains "?" and
        /// with "?" otherwise; a string that is not an absolute URI makes the Uri constructor
        /// throw, and it is not caught here.
        /// </summary>
        public void SetTopicSource(String str)
        {

            if (str.Contains("?"))
            {
                str = str + "&pcFlag=1";
            }
            else
            {
                str = str + "?pcFlag=1";
            }
            Uri uri = new Uri(str);
            Webview2Ex web = m_webview as Webview2Ex;
            // Navigates directly once the core exists; otherwise setting Source creates the core
            // and navigates afterwards.
            if (web.CoreWebView2 != null)
            {
                web.CoreWebView2.Navigate(uri.AbsoluteUri);
            }
            else
            {
                web.Source = uri;
            }
        }

        /// <summary>
        /// async void, so errors reach only the catch below and callers cannot await completion.
        /// </summary>
        public async void SetHtml(String Html)
        {
            try
            {
                Webview2Ex web = m_webview as Webview2Ex;
                // Goes straight to the core only while the error image or spinner is showing; any
                // other state awaits core creation first.
                if ((m_image.Visibility == Visibility.Visible || m_loading.Visibility == Visibility.Visible) && web.CoreWebView2 != null)
                {
                    web.CoreWebView2.NavigateToString(Html);
                }
                else
                {
                    await web.EnsureCoreWebView2Async(null);
                    web.NavigateToString(Html);
                }
            }
            catch
            {
                CardData.sm_log.Error("SetHtml error");
            }
        }

        public void SetSource(String str)
        {
            try
            {
                Uri uri = new Uri(str);
                Webview2Ex web = m_webview as Webview2Ex;
                // Same visibility test as SetHtml; in other states the Source property is set
                // instead, and errors from a bad URI are logged.
                if ((m_image.Visibility == Visibility.Visible || m_loading.Visibility == Visibility.Visible) && web.CoreWebView2 != null)
                {
                    web.CoreWebView2.Navigate(str); ;
                }
                else
                {
                    web.Source = uri;
                }
            }
            catch (Exception)
            {
                CardData.sm_log.Error("SetSource error");
            }

        }

        /// <summary>
        /// Ignored before the core exists, and exceptions are swallowed.
        /// </summary>
        public void Stop()
        {
            Webview2Ex webView = m_webview as Webview2Ex;
            try
            {
                if (webView?.CoreWebView2 != null)
                {
                    webView.Stop();
                }
            }
            catch
            {
            }
        }


        public void Reload()
        {
            Webview2Ex webView = m_webview as Webview2Ex;
            try
            {
                if (webView?.CoreWebView2 != null)
                {
                    webView.Reload();
                }
            }
            catch
            {
            }
        }




        /// <summary>
        /// Unhooks every handler before disposing so the old control cannot call back into this
        /// view; it does not remove the control from Children, which the process-failure path does
        /// itself.
        /// </summary>
        public void Dispose()
        {
            Webview2Ex webTmp = m_webview as Webview2Ex;
            if (webTmp != null)
            {
                webTmp.NavigationStarting -= WebView2_NavigationStarting;
                webTmp.CoreWebView2InitializationCompleted -= Web_CoreWebView2InitializationCompleted;
                webTmp.NavigationCompleted -= WebView2_NavigationCompleted;
                try
                {
                    // Kept in its own try so a failure reaching CoreWebView2 still lets the
                    // control be disposed.
                    if (webTmp.CoreWebView2 != null)
                    {
                        webTmp.CoreWebView2.ProcessFailed -= CoreWebView2_ProcessFailed;
                    }
                }
                catch
                {
                }
                webTmp.Dispose();
                CanGoBack = false;
            }
        }

        /// <summary>
        /// Needed by MarginHtml and by full-screen handling; MarginHtml does nothing while it is
        /// null.
        /// </summary>
        Window m_Window = null;
        bool _processExitedAttached = false;
        /// <summary>
        /// Set false on dispose and true after a successful navigation.
        /// </summary>
        public bool CanGoBack = false;

        //光标隐藏、出现
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int ShowCursor(bool bshow);



        string m_addScrollJs = "";
        string m_adaptervideo = "";

        string m_adapterNewsvideo = "";

        /// <summary>
        /// Saved on entering full screen from a non-maximized window and read when leaving it; only
        /// meaningful after that entry.
        /// </summary>
        Rect WinBounds = new Rect();

        /// <summary>
        /// Saved web border margins, written on entering full screen and restored on exit.
        /// </summary>
        double OriginalLeftMargin = 0;
        double MarginBottom = 0;
    }


    public class NewslistArg : EventArgs
    {
        public NewsItemsData item = null;
        public int index = 0;
        /// <summary>
        /// Defaults to the four-letter text "null", not a null reference.
        /// </summary>
        public string flowId = "null";
        public NewslistArg()
        {

        }
    }

    public class BitmapDownLoadedResultArg : EventArgs
    {
        public bool result = false;

        public BitmapDownLoadedResultArg()
        {

        }
    }

    public class QureCardListResultArg : EventArgs
    {
        public QureCardListMode mode;
        public string FlowId;
        public qureNewsResult result;
        public string errocode;
        /// <summary>
        /// Defaults to zero.
        /// </summary>
        public int RemoveItemNum = 0;
        public QureCardListResultArg()
        {

        }
    }

    public class QureVideoCardListResultArg : EventArgs
    {
        public string FlowId;
        public qureNewsResult result;
        public QureVideoCardListResultArg()
        {

        }
    }

    public class QureCardListStartArg : EventArgs
    {
        public string FlowId;

        public QureCardListStartArg()
        {

        }
    }

    public class qureNewsDataResult
    {
        /// <summary>
        ///  该属性不为null则表示已获取数据
        /// </summary>
        public List<RecNewsCard> cards = null;
        /// <summary>
        /// Starts as unKnow and Append until the query sets them.
        /// </summary>
        public qureNewsResult result = qureNewsResult.unKnow;
        public QureCardListMode mode = QureCardListMode.Append;
        public string errocode = "";
        public qureNewsDataResult()
        {

        }
    }

}
