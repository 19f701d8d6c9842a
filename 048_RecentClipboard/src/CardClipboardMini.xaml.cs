using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace RecentClipboard
{
    /// <summary>
    /// CardClipboardMini
    /// </summary>
    public partial class CardClipboardMini : NS_Controls.Card, NS_Controls.ICardData
    {
        private const int TEXT_NUM = 10;
        private const int CLIPBOARD_MAX_RECORDS = 50;
        private const int URL_LEN = 1024;
        private const string URL_PREFIX = " NavigateUri=\"";
        private const uint HKEY_CURRENT_USER = 0x80000001U;
        private const int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        private const int ERROR_INVALID_HANDLE = 6;

        private System.Threading.Thread viewmodel_init;
        
        private System.Collections.Generic.Dictionary<String, RecentClipboard.View.Controls.TipsClipboard> ui_items = new System.Collections.Generic.Dictionary<String, RecentClipboard.View.Controls.TipsClipboard>();
        
        private static CardClipboardMini cardClipboardMini;
        
        public static CardClipboardMini GetInstance()
        {
            if(cardClipboardMini == null)
            {
                cardClipboardMini = new CardClipboardMini();
            }
            return cardClipboardMini;
        }
        
        ///  Constructor 
        public CardClipboardMini()
        {
            UIControl.Common.LogTools.LOGGER_DEBUG("Start Card ClipboardMini");
            InitializeComponent();
            m_cardID = "CardClipboardMini";
        }

        /// <summary>
        ///  onCardClipboardLoaded
        /// </summary>
        private void onCardClipboardLoaded(object sender, RoutedEventArgs e)
        {
            UIControl.Common.LogTools.LOGGER_DEBUG("Start Card Loaded!");

            // Refresh the UI Direction first.
            RefreshUiDirection();

            //  Start ViewModelInit thread.
            if (viewmodel_init == null)
            {
                viewmodel_init = new System.Threading.Thread(ViewModelIntThreadFunc);
                viewmodel_init.IsBackground = true;
                viewmodel_init.Start();
            }

            // start monitor ipc.
            Model.IPCHelper.GetInstance().StartMonitor();

            // Send  clipboard Card Status  to  Host Config
            Common.CommonTools.SendRefreshMessageRequire(ConstDefine.MODULEID);

            UIControl.Common.LogTools.LOGGER_DEBUG("End Card Loaded!");

        }

        /// <summary>
        ///  Card window closed
        /// </summary>
        public override void WindowClosed()
        {
            // Hide ClipSmallWindow
            ClipSmallWindow.GetInstance().Hide();
            // Hide ClipBoardWindow
            ClipBoardWindow.GetInstance().Hide();
            base.WindowClosed();
        }

        /// <summary>
        ///   ViewModel Init Thread Func.
        /// </summary>
        private void ViewModelIntThreadFunc()
        {
            // Add New Clipboard Event
            RecentClipboard.ViewModel.ClipboardVM.GetInstance().AddClipboardEvent += new RecentClipboard.ViewModel.ClipboardVM.AddClipboardEventHandler(ClipboardVM_AddClipboardEvent);

            // Remove Clipboard Event
            RecentClipboard.ViewModel.ClipboardVM.GetInstance().RemoveClipboardEvent += new RecentClipboard.ViewModel.ClipboardVM.RemoveClipboardEventHandler(ClipboardVM_RemoveClipboardEvent);

            // Clear All Clipboard Event
            RecentClipboard.ViewModel.ClipboardVM.GetInstance().ClearClipboardEvent += new RecentClipboard.ViewModel.ClipboardVM.ClearClipboardEventHandler(ClipboardVM_ClearClipboardEvent);

            // Show CLipBoard Window
            RecentClipboard.ViewModel.ClipboardVM.GetInstance().ShowClipboardEvent += new RecentClipboard.ViewModel.ClipboardVM.ShowClipboardEventHandler(ClipboardVM_ShowClipboardEvent);

            // Monitor Language Change.
            MonitorRegistryLanguageChange();

        }

        /// <summary>
        ///  Monitor Language Change.
        ///  Register keys can be notified when the registry value changes.
        /// </summary>
        private void MonitorRegistryLanguageChange()
        {
            while (true)
            {
                #region native call method to monitor registry change event
                uint nHkey = HKEY_CURRENT_USER;
                IntPtr hKey = IntPtr.Zero;
                Common.CommonTools.RegOpenKey(nHkey, "Control Panel\\International", ref hKey);
                int iResult = Common.CommonTools.RegNotifyChangeKeyValue(hKey, false, REG_NOTIFY_CHANGE_LAST_SET, 0, false);
                if (iResult != 0) {
                    if (iResult == ERROR_INVALID_HANDLE)
                    {
                        UIControl.Common.LogTools.LOGGER_ERROR("Error in RegNotifyChangeKeyValue: The handle is invalid.");
                    }
                    UIControl.Common.LogTools.LOGGER_ERROR("Error in RegNotifyChangeKeyValue errorCode is :" + iResult);
                }
                else
                {
                    Watcher_EventArrived(null, null);
                }
                Common.CommonTools.RegCloseKey(hKey);
                #endregion
                
            }
        }

        /// <summary>
        ///   Monitory Registry LanguageChanged Event.
        /// </summary>
        private void Watcher_EventArrived(object sender, System.Management.EventArrivedEventArgs e)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Get the new value of the locale name.
                using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Control Panel\\International"))
                {
                    if (registryKey != null)
                    {
                        string localName = System.Convert.ToString(registryKey.GetValue("LocaleName"));
                        UIControl.Common.LogTools.LOGGER_DEBUG("Watcher EventArrived Language Changed to :" + localName);
                        RefreshUiDirection();
                        ClipSmallWindow.GetInstance().RefreshUiDirection();
                        ClipBoardWindow.GetInstance().RefreshUiDirection();
                    }
                }
            }));

        }

        /// <summary>
        ///  refresh UI direction. left to right or right to left.
        /// </summary>
        public void RefreshUiDirection()
        {
            string currentLanguageString = Common.CommonTools.GetCurrentLanguage().Replace('_', '-');
            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(currentLanguageString, false);
            // Other language downloads Arabic, Korean, Russian and so on.
            if (cultureInfo.TextInfo.IsRightToLeft)
            // right to left
            {
                base.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                // Update  arrowmore icon image
                arrowMoreImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_arrow_more_ar.png"));
                // Update  clipboard title icon image
                clipboardImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_mirror_recent_clipboard_18@2x.png"));
            }
            else
            // left to right
            {
                base.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                // Update  arrowmore icon image
                arrowMoreImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_arrow_more.png"));
                // Update  clipboard title icon image
                clipboardImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_recent_clipboard_16.png"));
            }
        }

        /// <summary>
        ///   Show Full  ClipBoardWindow.
        /// </summary>
        private void ClipboardVM_ShowClipboardEvent()
        {
            Action action = new Action(() =>
            {
                ClipBoardWindow.GetInstance().Show();
                ClipBoardWindow.GetInstance().Activate();
            });
            base.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        ///   Clear All Clipboard Items
        /// </summary>
        private void ClipboardVM_ClearClipboardEvent()
        {
            Action action = new Action(() =>
            {
                ClearClipboardItems();
            });
            base.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        ///  Remove Clipboard Item
        /// </summary>
        /// <param name="key">Clipboard Item id</param>
        private void ClipboardVM_RemoveClipboardEvent(string key)
        {
            Action<string> action = new Action<string>((remove_key) => 
            {
                RemoveClipboardItem(remove_key, true);
            });
            base.Dispatcher.BeginInvoke(action, key);
        }

        /// <summary>
        ///   Add New Clipboard
        /// </summary>
        /// <param name="clipboard">Clipboard Item</param>
        private void ClipboardVM_AddClipboardEvent(Model.ClipboardMessage clipboard)
        {
            Action<Model.ClipboardMessage> action = new Action<Model.ClipboardMessage>((message) => 
            {
                AddClipboardItem(message);
            });
            base.Dispatcher.BeginInvoke(action, clipboard);
        }

        /// <summary>
        ///  Clear All Clipboard Items
        /// </summary>
        private void ClearClipboardItems()
        {
            // Clear all ui.
            stackpanelContent.Children.Clear();

            // Clear ui items.
            ui_items.Clear();

            // Set Clear UI Status.
            SetClearBtnStatus();
        }

        /// <summary>
        ///  Add Full Clipboard Item.
        /// </summary>
        /// <param name="item">Clipboard Item</param>
        /// <returns></returns>
        private bool AddClipboardItem(Model.ClipboardMessage item)
        {
            // Invalid parameters
            if(ui_items.ContainsKey(item.Date))
            {
                return false;
            }

            // The original timestamp to current system timstamp.
            IFormatProvider format = new System.Globalization.CultureInfo("en-US");
            RecentClipboard.View.Controls.TipsClipboard tips = new View.Controls.TipsClipboard();
            DateTime date_time = DateTime.ParseExact(item.Date, "yyyyMMddHHmmssfff", format);

            // Find the position of the item, newest first.
            int index = SortItemByTime(stackpanelContent, Common.DateTimeTools.GetTimestampWithMil(date_time));
            tips.InsertIntoParent(stackpanelContent, item, false, index);

            // Add item to ui_list
            ui_items.Add(item.Date, tips);

            // Set clear button status.
            SetClearBtnStatus();

            return true;
        }

        /// <summary>
        ///  Remove Full Clipboard Item
        /// </summary>
        /// <param name="key">Clipboard Item key</param>
        private bool RemoveClipboardItem(string key, bool animation = true)
        {
            if(!ui_items.ContainsKey(key))
            {
                return false;
            }

            // Remove UI.
            ui_items[key].RemoveTips(animation);
            ui_items.Remove(key);

            // Set clear button status.
            SetClearBtnStatus();
            return true;
        }

        /// <summary>
        ///  Set Clear button Valible or Not Valible.
        /// </summary>
        private void SetClearBtnStatus()
        {
            stackpanelContent.Visibility = ui_items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            statckPanelClear.Visibility = ui_items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            btnMore.Visibility = ui_items.Count > 3 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Sort Item With Timestamp
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private int SortItemByTime(Panel parent, long timestamp)
        {
            int index = 0;
            for (int i = 0; i < parent.Children.Count; i++)
            {
                View.Controls.TipsClipboard item = (View.Controls.TipsClipboard)parent.Children[i];
                if (timestamp >= item.GetClipboardTimestamp()) break;
                index++;
            }
            return index;
        }

        /// <summary>
        /// Clicking the more icon shows the full clipboard window.
        /// </summary>
        private void btnMore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Show the full clipboard window.
            ClipBoardWindow.GetInstance().Show();
            ClipBoardWindow.GetInstance().Activate();

            // Report report log: option 6 is click small-panel's view all .
            String reportMessage = "{\"option\":\"6\"}";
            RecentClipboard.Common.CommonTools.DataReport(ConstDefine.CLIPBOARD, reportMessage);
        }

        /// <summary>
        ///  When I click the menuitem, the card is removed from the panel and the clipboard card is turned off.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Delete This Card From Control Panel.
            NS_Controls.CardPanel.DeleteCard(this);

            // Set Clipboard Card's Status False.
            Common.CommonTools.SetClipboardCardStatus(false);

            // Set UIReply to close Controlpanel
            ViewModel.ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CLEAR, "");
        }

        /// <summary>
        ///  Override card preview.
        /// </summary>
        /// <returns></returns>
        public override BitmapImage GetCardpPreview()
        {
            bool isChinese = RecentClipboard.Common.CommonTools.GetCurrentLanguage().StartsWith("zh");
            if (isChinese)
            {
                return new BitmapImage(new Uri("pack://application:,,,/DllCardClipboard;component/Resources/Images/im_recent_clipboard_1280.png"));
            }
            else
            {
                return new BitmapImage(new Uri("pack://application:,,,/DllCardClipboard;component/Resources/Images/im_recent_clipboard_1280_english.png"));
            }
        }


        #region ICardData Interface Update

        public string getCardID()
        {
            // No use here.
            return "";
        }

        public Version getCardVersion()
        {
            // No use here.
            return new Version();
        }

        public string getCardName()
        {
            return RecentClipboard.Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_RECENT_CLIPBOARD").ToString();
        }

        public string getCardBrief()
        {
            return RecentClipboard.Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CLIPBRIF").ToString();
        }

        public string getCardIntroBody()
        {
            string returnString = "";
            string intro_body = RecentClipboard.Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CLIPDLL_INTROBODY").ToString();
            returnString = string.Format(intro_body, CLIPBOARD_MAX_RECORDS.ToString());
            return returnString;
        }

        public string getCardDeveloper()
        {
            string developer = RecentClipboard.Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CARDDLL_DEVELOPER").ToString();
            return developer;
        }

        public BitmapImage getIcon()
        {
            return new BitmapImage(new Uri(@"pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_recent_clipboard_112.png"));
        }

        public BitmapImage[] getCardPreview()
        {
            BitmapImage[] preview = new BitmapImage[1];
            preview[0] = new BitmapImage(new Uri(@"pack://application:,,,/DllCardClipboard;component/Resources/Images/im_recent_clipboard_1280.png"));
            return preview;
        }

        public string getCardPrivateDeclaim()
        {
            string context = RecentClipboard.Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CARDDLL_PRIVATE").ToString();

            // Get Clipboard Card Privacy link.
            byte[] url_link_bytes = new byte[URL_LEN];
            RecentClipboard.Common.CommonTools.GetPrivacyStatementLink(url_link_bytes, URL_LEN);
            string url_link = System.Text.Encoding.Unicode.GetString(url_link_bytes);
            string url = URL_PREFIX + url_link.Substring(0, url_link.IndexOf('\0')) + "\"";
            url = url.Replace("&", "&amp;");

            int index_url = context.IndexOf("<Hyperlink");
            return context.Insert(index_url + TEXT_NUM, url);
        }

        public override void RemovedFromPanel(int index)
        {
            // Set Clipboard Card's Status False.
            Common.CommonTools.SetClipboardCardStatus(false);

            // Set UIReply to close Controlpanel
            ViewModel.ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CLEAR, "");
        }

        #endregion

        private void contextMenuOpened(object sender, RoutedEventArgs e)
        {
            Point contextMenuLocation = contextMenu.PointToScreen(new Point(0, 0));
            Point guideLocation = PointToScreen(new Point(0, 0));

            if (FlowDirection == FlowDirection.LeftToRight)
            {
                if (contextMenuLocation.X < guideLocation.X)
                    contextMenu.HorizontalOffset = contextMenu.ActualWidth;
            }
            else
            {
                if (contextMenuLocation.X > guideLocation.X)
                    contextMenu.HorizontalOffset = -1 * contextMenu.ActualWidth;
            }
        }
    }
}
