/*
 * Hosts a WebView2 browser control inside a panel, shows a loading overlay while a page loads and
 * a no-network overlay when the load fails, and passes the browser's navigation, new-window and
 * web-message events on to outside subscribers. The constructor creates the control with a user
 * data folder and wires its navigation and initialization handlers. Once the core is initialized,
 * browser settings are switched off and core-level handlers are attached. The _isBusy flag goes up
 * when a navigation starts and down when it completes, and SetSource uses it to choose how to
 * navigate. When a browser process fails, the control is reloaded, or torn down and rebuilt
 * through Dispose and GetReplacementControl.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace NS_Controls
{
    /// <summary>
    /// WebShowViewBase.xaml 的交互逻辑
    /// </summary>
    public partial class WebShowViewBase : SimplePanel
    {
        public EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
        /// <summary>
        /// The event raised when a navigation is completed.
        /// </summary>
        public EventHandler<CoreWebView2NavigationCompletedEventArgs> NewsViewNavigationCompleted;
        /// <summary>
        /// The event raised when a new navigation starts.
        /// </summary>
        public EventHandler<CoreWebView2NavigationStartingEventArgs> NewsViewNavigationStart;
        /// <summary>
        /// Fires when a new window has been requested.
        /// </summary>
        public EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
        /// <summary>
        /// The event raised when WebMessage is recieved.
        /// </summary>
        public EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        /// <summary>
        /// The hosted browser control. The ProcessFailed handler can replace it with a new
        /// instance, so read this field each time rather than keeping an older reference to it.
        /// </summary>
        public Webview2Ex m_Webview2;
        /// <summary>
        /// True from NavigationStarting until the next NavigationCompleted; exposed read-only
        /// through IsBusy.
        /// </summary>
        protected bool _isBusy;

        /// <summary>
        /// Win32 ShowCursor changes the cursor display counter, and the cursor is shown while that
        /// counter is zero or above.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int ShowCursor(bool bshow);
        public WebShowViewBase()
        {
            InitializeComponent();
            // Each call raises the display counter by one, so building several panels raises it
            // several times.
            ShowCursor(true);
            this.m_Webview2 = new Webview2Ex();
            // Creation properties only take effect if they are set before the core is initialized,
            // so they are assigned here, before the control is added to the tree.
            this.m_Webview2.CreationProperties = new CoreWebView2CreationProperties()
            {
                UserDataFolder = NS_CardTools.GlobalTools.GetRootDir()
            };
            // Only control-level events are wired here; core-level events need CoreWebView2, which
            // exists only after initialization completes.
            AttachControlEventHandlers(this.m_Webview2);
            this.Children.Add(this.m_Webview2);
        }
        /// <summary>
        /// Shared by the constructor and GetReplacementControl so that a rebuilt control gets the
        /// same three handlers. Dispose removes exactly these handlers again.
        /// </summary>
        void AttachControlEventHandlers(Webview2Ex web)
        {
            web.NavigationStarting += WebView2_NavigationStarting;
            web.CoreWebView2InitializationCompleted += Web_CoreWebView2InitializationCompleted;
            web.NavigationCompleted += WebView2_NavigationCompleted;
        }

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
        }
        /// <summary>
        /// Ends the busy state, notifies subscribers, and updates the overlays unless the
        /// navigation was stopped or cancelled.
        /// </summary>
        private void WebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            _isBusy = false;

            // Subscribers are notified before the error check, so they also see stopped and
            // cancelled navigations.
            if (NewsViewNavigationCompleted != null)
            {
                NewsViewNavigationCompleted(sender, e);
            }
            // For aborted or cancelled navigations the method returns early, and the overlays are
            // left as startNavigation set them: loading visible, browser hidden.
            if (e.WebErrorStatus == CoreWebView2WebErrorStatus.ConnectionAborted)
            {
                NS_CardTools.Log.sm_log.Info("the Navigation has been stoped");
                return;
            }
            else
            if (e.WebErrorStatus == CoreWebView2WebErrorStatus.OperationCanceled)
            {
                NS_CardTools.Log.sm_log.Info("the Navigation has been canceled");
                return;
            }
            NavigationCompleted(e.IsSuccess);
              

        }

        /// <summary>
        /// A subscriber to NewsViewNavigationStart may set e.Cancel. The overlay switch below runs
        /// only if the navigation was not cancelled.
        /// </summary>
        private void WebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            _isBusy = true;
            NS_CardTools.Log.sm_log.Info(string.Format("WebView2_NavigationStarting[{0}]",e.Cancel));
            if (NewsViewNavigationStart != null)
            {
                NewsViewNavigationStart(sender, e);
            }
            if (!e.Cancel)
            {
                startNavigation();
            }
        }
        /// <summary>
        /// Virtual hook run after a navigation finishes with any status other than aborted or
        /// cancelled. It hides the loading overlay and then shows either the browser or the
        /// no-network overlay, based on isSuccess.
        /// </summary>
        public virtual void NavigationCompleted(bool isSuccess)
        {
            NS_CardTools.Log.sm_log.Info(string.Format("NavigationCompleted[{0}]", isSuccess));
            EMUI_Loading.SetIsRunning(this.ui_loading, false);
            this.ui_loading.Visibility = Visibility.Hidden;
            if (!isSuccess)
            {
                this.m_Webview2.Visibility = Visibility.Hidden;
                // ui_noNetwork is hidden again only by the next startNavigation.
                this.ui_noNetwork.Visibility = Visibility.Visible;
            }
            else
            {
                this.m_Webview2.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Virtual hook run when a navigation begins. It shows the spinner and hides both the
        /// browser and the no-network overlay until NavigationCompleted decides which one to show.
        /// </summary>
        protected virtual void startNavigation()
        {
            EMUI_Loading.SetIsRunning(this.ui_loading, true);
            this.ui_loading.Visibility = Visibility.Visible;
            this.ui_noNetwork.Visibility = Visibility.Hidden;
            m_Webview2.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Runs once the core browser exists. It switches off the status bar, dev tools, context
        /// menus, zoom and swipe navigation, and attaches the core-level handlers.
        /// </summary>
        private void Web_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            NS_CardTools.Log.sm_log.Info("Web_CoreWebView2InitializationCompleted");
            if (this.m_Webview2 != null && this.m_Webview2.CoreWebView2 != null)
            {
               
                // A failure while applying settings is caught separately, so the handler
                // attachment below still runs.
                try
                {
                    this.m_Webview2.CoreWebView2.Settings.IsStatusBarEnabled = false;
                    this.m_Webview2.CoreWebView2.Settings.AreDevToolsEnabled = false;
                    this.m_Webview2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    this.m_Webview2.CoreWebView2.Settings.IsZoomControlEnabled = false;
                    this.m_Webview2.CoreWebView2.Settings.IsPinchZoomEnabled = false;
                    this.m_Webview2.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
                   
                }
                catch
                {

                }
               
                try
                {
                    this.m_Webview2.CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;
                    this.m_Webview2.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
                    this.m_Webview2.CoreWebView2.WebMessageReceived += Web_WebMessageReceived;
                }
                catch
                {

                }
            }
            else
            {
                // The null checks are split only so the log shows which reference was missing.
                if (m_Webview2 == null)
                {
                    NS_CardTools.Log.sm_log.Info("webView is null");
                    return;
                }
                if (m_Webview2.CoreWebView2 == null)
                {
                    NS_CardTools.Log.sm_log.Info("webView.CoreWebView2 is null");
                }
               
            }
        }

        /// <summary>
        /// Picks a recovery step by failure kind. Each step is posted to the current
        /// synchronization context, so it runs after this handler returns. Kinds without a case are
        /// only logged.
        /// </summary>
        private void CoreWebView2_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            NS_CardTools.Log.sm_log.Info(string.Format("CoreWebView2_ProcessFailed:{0} ProcessFailedKind:{1} ", e.Reason, e.ProcessFailedKind));
            if (m_Webview2 == null)
            {
                return;
            }
            switch (e.ProcessFailedKind)
            {
                // When the browser process has exited or a renderer is unresponsive, the whole
                // control is rebuilt: it is removed from the panel, Dispose detaches and disposes
                // it, and a replacement with the same properties, handlers and Source is added.
                case CoreWebView2ProcessFailedKind.BrowserProcessExited:
                case CoreWebView2ProcessFailedKind.RenderProcessUnresponsive:
                    {
                        System.Threading.SynchronizationContext.Current.Post((_) =>
                        {
                            // Remove the WebView from the visual tree.
                            if (this.Children.Contains(this.m_Webview2))
                            {
                                this.Children.Remove(this.m_Webview2);
                            }

                            // The WebView must be recreated:
                            // 1. Remove the old WebView from parent.
                            // 2. Dispose of the failed WebView.
                            Dispose();

                            // 3. Create a new WebView and set all the properties you need again.
                            // 4. Add the new WebView to the parent.
                            this.m_Webview2 = this.GetReplacementControl();
                            this.Children.Add(this.m_Webview2);
                           
                        }, null);

                        break;
                    }

                // When only the renderer has exited, the existing control is kept and the page is
                // reloaded.
                case CoreWebView2ProcessFailedKind.RenderProcessExited:
                    {
                        System.Threading.SynchronizationContext.Current.Post((_) =>
                        {
                            m_Webview2.Reload();
                        }, null);
                        break;
                    }

                // Only reload the WebView if a failed frame was loaded from the app's host
                case CoreWebView2ProcessFailedKind.FrameRenderProcessExited:
                    {
                        // The inner break stops at the first failed frame whose host matches, so
                        // at most one reload is posted; the outer break leaves the switch.
                        for (int i = 0; i < e.FrameInfosForFailedProcess.Count; i++)
                        {
                            var match = new Uri(e.FrameInfosForFailedProcess[i].Source);
                            if (match.Host == "appassets.example")
                            {
                                System.Threading.SynchronizationContext.Current.Post((_) =>
                                {
                                    m_Webview2.Reload();
                                }, null);
                                break;
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Builds a new control. Inside BeginInit and EndInit it copies the current control's
        /// creation properties and Source and wires the shared handlers. If m_Webview2 is null, it
        /// returns a bare control with no handlers.
        /// </summary>
        private Webview2Ex GetReplacementControl()
        {
            var replacement = new Webview2Ex();

            if (m_Webview2 != null)
            {
                replacement.BeginInit();
                replacement.CreationProperties = m_Webview2.CreationProperties;
                AttachControlEventHandlers(replacement);
                replacement.Source = m_Webview2.Source;
                replacement.EndInit();
            }
           
            return replacement;
        }
        /// <summary>
        /// new Uri throws on a malformed string; the catch then logs it and no navigation happens.
        /// While a navigation is running and the core exists, Navigate is called directly;
        /// otherwise the URI is assigned to Source.
        /// </summary>
        public virtual void SetSource(string str)
        {
            try
            {
                Uri uri = new Uri(str);
                if (IsBusy&& m_Webview2?.CoreWebView2!=null)
                {
                    m_Webview2?.CoreWebView2.Navigate(str);
                }
                else
                {
                    this.m_Webview2.Source = uri;
                }
              
            }
            catch (Exception e)
            {
                NS_CardTools.Log.sm_log.Error(("SetSource error"));
            }
         
        }
        
        /// <summary>
        /// Stop and Reload do nothing until the core exists, and they swallow any exception the
        /// control throws.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (m_Webview2?.CoreWebView2 != null)
                {
                    m_Webview2.Stop();
                }
               
            }
            catch
            {

            }
        }
        public void Reload()
        {
            try
            {
                if (m_Webview2?.CoreWebView2 != null)
                {
                    m_Webview2.Reload();
                }
               
            }
            catch
            {

            }
        }


        private async void InitializeAsync(Webview2Ex web)
        {
            await web.EnsureCoreWebView2Async(null);
        }

        private void Web_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            if (WebMessageReceived != null)
            {
                WebMessageReceived(sender, e);
            }
        }

        
        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            if (NewWindowRequested != null)
            {
                NewWindowRequested(sender, e);
            }
        }

        /// <summary>
        /// Detaches every handler this panel added before disposing the control, so the disposed
        /// control no longer calls back into this panel. The field itself is not cleared, and the
        /// ProcessFailed handler overwrites it with the replacement.
        /// </summary>
        public void Dispose()
        {
            if (this.m_Webview2 != null)
            {
                this.m_Webview2.NavigationStarting -= WebView2_NavigationStarting;
                this.m_Webview2.CoreWebView2InitializationCompleted -= Web_CoreWebView2InitializationCompleted;
                this.m_Webview2.NavigationCompleted -= WebView2_NavigationCompleted;


                try
                {
                    // The core handlers are attached only after initialization, so they are
                    // removed only if the core exists.
                    if (this.m_Webview2.CoreWebView2 != null)
                    {
                        this.m_Webview2.CoreWebView2.ProcessFailed -= CoreWebView2_ProcessFailed;
                        this.m_Webview2.CoreWebView2.NewWindowRequested -= CoreWebView2_NewWindowRequested;
                        this.m_Webview2.CoreWebView2.WebMessageReceived -= Web_WebMessageReceived;
                    }
                }
                catch
                {

                }
                this.m_Webview2.Dispose();
            }
        }
    }
}
