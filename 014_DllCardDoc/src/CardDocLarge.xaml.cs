/*
 * Shows a card with the most recent documents. The full list is kept newest first in bindingItems,
 * and its first SHOW_NUMBER items are copied into showBindingItems, which lstContent displays.
 * DocVM events can arrive on other threads, so each one is posted to the dispatcher before it
 * touches the collections. The application property "is_phone_doc_sync" marks a phone sync in
 * progress; while it is true, updates that are not forced leave the preview and the buttons alone.
 * The More button opens RecentDocs and starts a one-shot timer, and a background thread re-applies
 * the RTL or LTR layout whenever the user's international settings change in the registry.
 */
using DllCardDoc.Common;
using DllCardDoc.Model;
using DllCardDoc.ViewModel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UIControl.Common;
using DllCardDoc.IPC;
using System.Windows.Threading;
using System.Text;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using CommonTools = DllCardDoc.Common.CommonTools;

namespace DllCardDoc
{
    /// <summary>
    /// The base wheel handler is skipped when the viewer is already at the bottom and the wheel
    /// turns down, or at the top and it turns up. For example, with viewport 100, offset 400 and
    /// extent 500, 100 + 400 &gt;= 500, so a delta of -120 returns early. A delta of 0 at either
    /// end also returns early.
    /// </summary>
    public class ExtendedScrollViewer : UIControl.Controls.ScrollViewerExtend.ScrollViewerEx
    {
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (ViewportHeight + VerticalOffset >= ExtentHeight && e.Delta <= 0)
            {
                return;
            }
            if (VerticalOffset == 0 && e.Delta >= 0)
            {
                return;
            }
            base.OnMouseWheel(e);
        }
    }

    /// <summary>
    /// CardDocLarge.xaml 的交互逻辑
    /// </summary>
    public partial class CardDocLarge : NS_Controls.Card, NS_Controls.ICardData
    {
        /// <summary>
        /// Starts from IsShowPhoneConnectUI and is then updated by phone status events. When true,
        /// the More timer trims the list to local files and requests a sync.
        /// </summary>
        private bool IsConPhone = false;
        /// <summary>
        /// Kept in descending DocTimestamp order by AddDocItems. GetItemsSource replaces this with
        /// a new collection instance, so any reference to the old instance stops seeing later
        /// changes.
        /// </summary>
        public ObservableCollection<DocMessage> bindingItems = new ObservableCollection<DocMessage>();
        /// <summary>
        /// The same instance stays bound to lstContent for the life of the card. It is only cleared
        /// and refilled, never replaced.
        /// </summary>
        public ObservableCollection<DocMessage> showBindingItems = new ObservableCollection<DocMessage>();
        /// <summary>
        /// Equals the length of "&lt;Hyperlink", so the privacy link attribute is inserted right
        /// after the tag name.
        /// </summary>
        private const int TEXT_NUM = 10;
        public static int SHOW_NUMBER = 3;
        public static int SHOW_LINE_COUNT = 2;
        /// <summary>
        /// Set to true when the More timer starts a phone-side reload. It goes back to false when a
        /// sync result arrives.
        /// </summary>
        public static bool isMoreLoad = false;
        /// <summary>
        /// Static, and created again by every constructor call. The tick handler stops it first, so
        /// each Start gives exactly one tick.
        /// </summary>
        public static DispatcherTimer moreDispatcherTimer = null;
        /// <summary>
        /// Fills both placeholders in the brief text and the one placeholder in the intro text.
        /// </summary>
        private const int DOC_RECORD_DAY = 7;
        /// <summary>
        /// A size in bytes. Decoded as UTF-16, the buffer holds at most 512 characters.
        /// </summary>
        private const int URL_LEN = 1024;
        private const string URL_PREFIX = " NavigateUri=\"";
        private static CardDocLarge cardDocLarge;
        /// <summary>
        /// The predefined HKEY_CURRENT_USER root handle value, the value-change notify filter and
        /// the Win32 invalid-handle error code, used by the registry watch loop.
        /// </summary>
        private const UInt32 HKEY_CURRENT_USER = 0x80000001;
        private const int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        private const int ERROR_INVALID_HANDLE = 6;
        private Window mainWindow = null;
        /// <summary>
        /// Created on the first Loaded only, so later reloads do not start another registry
        /// watcher.
        /// </summary>
        private Thread viewmodelInit = null;
        /// <summary>
        /// Lazy and unsynchronized. It builds a WPF control, so it has to be called on the UI
        /// thread. The public constructor still lets other instances exist.
        /// </summary>
        public static CardDocLarge GetInstance()
        {
            if (cardDocLarge == null)
            {
                cardDocLarge = new CardDocLarge();
            }
            return cardDocLarge;
        }
        /// <summary>
        /// InitializeComponent has to run before lstContent is used. SetClearBtnStatus(true) on the
        /// still-empty list shows the no-records grid and hides the More button and the list.
        /// </summary>
        public CardDocLarge()
        {
            LogTools.LOGGER_DEBUG("Init DllCardDoc dll start.");
            InitializeComponent();
            m_cardID = "CardDocLarge";

            lstContent.ItemsSource = showBindingItems;

            SetClearBtnStatus(true);

            SystemEvents.TimeChanged += SystemEvents_TimeChanged;

            moreDispatcherTimer = new DispatcherTimer();
            moreDispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            moreDispatcherTimer.Tick += GetItemsSource;
            // Must be set before the DocVM subscriptions, because phone status events overwrite
            // it.
            IsConPhone = UIControl.Common.CommonTools.IsShowPhoneConnectUI();

            DocVM.GetInstance().AddDocEvent += DocVMAddDocEvent;
            DocVM.GetInstance().RefreshDocEvent += DocVMRefreshDocEvent;
            DocVM.GetInstance().MoveDocEvent += DocVMMoveDocEvent;
            DocVM.GetInstance().RemoveDocEvent += DocVMRemoveDocEvent;
            DocVM.GetInstance().ClearDocEvent += DocVMClearDocEvent;
            DocVM.GetInstance().OnRecvDocSyncResultEvent += DocVMOnRecvDocSyncResultEvent;
            DocVM.GetInstance().OnRecvDocSyncCompleteEvent += DocVMOnRecvDocSyncCompleteEvent;
            DocVM.GetInstance().OnRecvPhoneStatusEvent += DocVMOnRecvPhoneStatusEvent;
        }

        /// <summary>
        /// Runs once, 300 ms after BtnMoreClick. When a phone is connected, it keeps only
        /// local-progress items, forces a preview rebuild and sends a sync request. The request is
        /// sent only if the sync flag is not already true, and the flag is then set so repeated
        /// clicks send nothing. The flag is cleared again by sync completion or a new phone
        /// connection.
        /// </summary>
        private void GetItemsSource(object sender, EventArgs e)
        {
            moreDispatcherTimer.Stop();
            if (IsConPhone)
            {
                isMoreLoad = true;
                RecentDocs.SetRefreshVisible(Visibility.Visible);
                bindingItems = new ObservableCollection<DocMessage>(bindingItems.Where(a=>a.Progress==CommonTools.LOCAL_FILE_PROGRESS));
                RecentDocs.SetItemsSource();
                ShowThreeDoc(true);

                SetClearBtnStatus(true);
                // A missing property casts to null, which counts the same as false.
                if (Application.Current.Properties["is_phone_doc_sync"] as bool? != true)
                {
                    LogTools.LOGGER_DEBUG("BtnMoreClick enter and sync doc.");
                    Application.Current.Properties["is_phone_doc_sync"] = true;
                    DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_DOC_SYNC, "");
                }
            }
            else
            {
                RecentDocs.SetRefreshVisible(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Clears the cached time zone data so that later local-time conversions use the new system
        /// setting, then asks the view model to refresh the list.
        /// </summary>
        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            TimeZoneInfo.ClearCachedData();
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_REFRESH, "");
        }

        #region dll call
        public override void WindowClosed()
        {
            RecentDocs.GetInstance().Hide();
            base.WindowClosed();
        }
        /// <summary>
        /// Every item except the last gets ShowLongLine; for four items this gives true, true,
        /// true, false. The preview is rebuilt only when no phone sync is running, or when the
        /// caller forces it with isChange.
        /// </summary>
        public void ShowThreeDoc(bool isChange)
        {
            int i;
            for (i = 0; i < bindingItems.Count; i++)
            {
                if (i == bindingItems.Count - 1)
                {
                    bindingItems[i].ShowLongLine = false;
                }
                else
                {
                    bindingItems[i].ShowLongLine = true;
                }
            }
            LogTools.LOGGER_DEBUG("is_phone_doc_sync = " + Application.Current.Properties["is_phone_doc_sync"]);
            if (Application.Current.Properties["is_phone_doc_sync"] as bool? != true || isChange)
            {
                GetShowBindingItems();
            }
        }

        /// <summary>
        /// Posted to the dispatcher, so it runs after the current handler finishes. With the
        /// defaults and five items: i=0 and i=1 get ShowLine true and are added, i=2 gets false and
        /// is added, and i=3 gets false and then breaks. With two items, only the first gets a
        /// line, so no line appears below the last visible row.
        /// </summary>
        private void GetShowBindingItems()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                showBindingItems.Clear();
                for (int i = 0; i < bindingItems.Count; i++)
                {
                    if (i < SHOW_LINE_COUNT && i < bindingItems.Count - 1)
                    {
                        bindingItems[i].ShowLine = true;
                    }
                    else
                    {
                        bindingItems[i].ShowLine = false;
                    }
                    if (i >= SHOW_NUMBER)
                    {
                        break;
                    }
                    showBindingItems.Add(bindingItems[i]);
                }
                lstContent.UpdateLayout();
            }));
        }
        /// <summary>
        /// Pairs with the Closing subscription in DllCardDocLoaded, so a reloaded card does not
        /// attach the handler twice.
        /// </summary>
        private void DllCardDocUnLoaded(object sender, RoutedEventArgs e)
        {
            if (mainWindow != null)
            {
                mainWindow.Closing -= OnMainWindowClosing;
                LogTools.LOGGER_DEBUG("DllCardDoc Sub CancelEventHandler:OnMainWindowClosing.");
            }
        }
        /// <summary>
        /// Runs on every load. It marks the card active, hooks the host window's Closing event, and
        /// starts the registry watcher once. It then applies the layout direction, starts the IPC
        /// monitor, and tells the view model the UI is shown, which leads to the DocVM events that
        /// fill the list.
        /// </summary>
        private void DllCardDocLoaded(object sender, RoutedEventArgs e)
        {
            LogTools.LOGGER_DEBUG("DllCardDoc dll Loaded.");
            IPCDoc.SetDocCardStatus(true);

            mainWindow = UIControl.Common.CommonTools.FindVisualParent<System.Windows.Window>(this, true) as Window;
            if (mainWindow != null)
            {
                mainWindow.Closing += OnMainWindowClosing;
                LogTools.LOGGER_DEBUG("DllCardDoc Add CancelEventHandler:OnMainWindowClosing.");
            }

            if (viewmodelInit == null)
            {
                viewmodelInit = new Thread(ViewModelIntThreadFunc);
                viewmodelInit.IsBackground = true;
                viewmodelInit.Start();
            }

            RefreshUiDirection();
            // Starts the IPC monitor before the refresh request and the UI-show reply, so replies
            // to them can be received.
            DllCardDoc.Model.IPCHelper.GetInstance().StartMonitor();
            CommonTools.SendRefreshMessageRequire(ConstDefine.MODULEID);
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_UI_SHOW, "");
        }

        private void ViewModelIntThreadFunc()
        {
            MonitorRegistryLanguageChange();
        }

        /// <summary>
        /// Runs forever on the background thread, so the process is not kept alive by it. Each pass
        /// opens HKCU\Control Panel\International and, in keeping with Win32 semantics (no event
        /// handle, not asynchronous, subtree not watched), blocks until a value in that key
        /// changes. It then posts a UI refresh, closes the key and opens it again for the next
        /// change.
        /// </summary>
        private void MonitorRegistryLanguageChange()
        {
            while (true)
            {
                UInt32 currentUserKey = HKEY_CURRENT_USER;
                IntPtr baseKey = IntPtr.Zero;
                CommonTools.RegOpenKey(currentUserKey, @"Control Panel\International", ref baseKey);
                int result = CommonTools.RegNotifyChangeKeyValue(baseKey, false, REG_NOTIFY_CHANGE_LAST_SET, IntPtr.Zero, false);
                if (result != 0)
                {
                    if (result == ERROR_INVALID_HANDLE)
                    {
                        LogTools.LOGGER_ERROR("Error in RegNotifyChangeKeyValue: The handle is invalid.");
                    }
                    LogTools.LOGGER_ERROR("Error in RegNotifyChangeKeyValue errorCode is :" + result);
                }
                else
                {
                    Watcher_EventArrived(null, null);
                }
                CommonTools.RegCloseKey(baseKey);
            }
        }

        /// <summary>
        /// Called with null arguments from the watcher thread. The work is posted to the dispatcher
        /// because it changes UI elements. LocaleName is read only for the log; the layout
        /// direction itself comes from GetCurrentLanguage.
        /// </summary>
        void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\International"))
                {
                    if (key != null)
                    {
                        object localName = key.GetValue("LocaleName");
                        String newRegistryLanguage = Convert.ToString(localName);
                        LogTools.LOGGER_DEBUG("Watcher EventArrived Language Changed to :" + newRegistryLanguage);
                        RefreshUiDirection();
                        RecentDocs.GetInstance().RefreshUiDirection();
                    }
                }
            }));
        }
        public void RefreshUiDirection()
        {
            // An underscore name such as "ar_SA" becomes "ar-SA", the hyphen form that CultureInfo
            // expects. Passing false ignores user overrides of the culture.
            string currentLanguageName = CommonTools.GetCurrentLanguage().Replace('_','-');
            CultureInfo culture = new CultureInfo(currentLanguageName, false);
            // Right-to-left cultures get a mirrored layout, mirrored arrow and header images, and
            // mirrored file icons. Every other culture gets the normal set.
            if (culture.TextInfo.IsRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
                arrowMoreImage.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/ic_arrow_more_ar.png"));
                DocImage.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/ic_mirror_recent_documents_18@2x.png"));
                CommonTools.InitFileIconMirror();
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
                arrowMoreImage.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/ic_arrow_more.png"));
                DocImage.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/ic_recent_documents_16.png"));
                CommonTools.InitFileIcon();
            }
        }

        /// <summary>
        /// Tells the view model to disconnect, then empties the visible preview. bindingItems is
        /// left as it is.
        /// </summary>
        private void OnMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LogTools.LOGGER_DEBUG("Enter OnMainWindowClosing!");
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_DISCONNECT, "");
            if (lstContent != null && showBindingItems != null)
            {
                showBindingItems.Clear();
                lstContent.ItemsSource = showBindingItems;
            }
        }
        /// <summary>
        /// This handler and the other DocVM handlers below post their work to the dispatcher,
        /// because the events may be raised on another thread.
        /// </summary>
        private void DocVMRemoveDocEvent(int index)
        {
            Action<int> action = (doc_index) =>
            {
                RemoveDocItem(doc_index);
            };
            Dispatcher.BeginInvoke(action, index);
        }

        private void DocVMClearDocEvent()
        {
            Action action = () =>
            {
                ClearDocItems();
            };
            Dispatcher.BeginInvoke(action);
        }

        private void DocVMOnRecvDocSyncResultEvent(DocSyncResult result)
        {
            Action<DocSyncResult> action = (message) =>
            {
                // Reads the captured result rather than the lambda parameter; both are the same
                // object.
                RecentDocs.GetInstance()?.SetDocSyncResult(result.Status);
                LogTools.LOGGER_DEBUG("DocSyncResult: " + result.Status);
                RecentDocs.SetDocSelectNum();
                isMoreLoad = false;
            };
            Dispatcher.BeginInvoke(action, result);
        }

        /// <summary>
        /// Clears the sync flag first, so the forced preview and button updates that follow run
        /// with the flag off.
        /// </summary>
        private void DocVMOnRecvDocSyncCompleteEvent()
        {
            Action action = () =>
            {
                LogTools.LOGGER_DEBUG("DocVMOnRecvDocSyncCompleteEvent");
                Application.Current.Properties["is_phone_doc_sync"] = false;
                ShowThreeDoc(true);
                SetClearBtnStatus(true);
            };
            Dispatcher.BeginInvoke(action);
        }

        private void DocVMOnRecvPhoneStatusEvent(PhoneStatusMessage phone_status)
        {
            Action<PhoneStatusMessage> action = (message) =>
            {
                LogTools.LOGGER_WARN("DocVMOnRecvPhoneStatusEvent :" + message.Status);
                // A new connection clears the sync flag, so the next More click requests a fresh
                // sync.
                if (message.Status == ConstDefine.PHONE_STATUS.Connected)
                {
                    IsConPhone = true;
                    Application.Current.Properties["is_phone_doc_sync"] = false;
                    RecentDocs.SetRefreshVisible(Visibility.Visible);
                }
                else
                {
                    IsConPhone = false;
                    RecentDocs.SetRefreshVisible(Visibility.Collapsed);
                    RecentDocs.SetDocSelectNum();
                }
            };
            Dispatcher.BeginInvoke(action, phone_status);
        }

        /// <summary>
        /// Only a non-title item with the given Index can be removed. The update is forced only
        /// when the removed item is a local file; while a phone sync runs, other removals leave the
        /// preview alone. It returns true whether or not anything was removed.
        /// </summary>
        public bool RemoveDocItem(int index)
        {
            LogTools.LOGGER_DEBUG("Remove Doc and doc index is: " + index);
            bool status = false;
            var deleDoc = bindingItems.FirstOrDefault(s => s.Index == index && !s.IsTitle);
            if (deleDoc != null)
            {
                if (deleDoc.Progress == CommonTools.LOCAL_FILE_PROGRESS)
                {
                    status = true;
                }
                bindingItems.Remove(deleDoc);
                ShowThreeDoc(status);
            }

            RecentDocs.SetDocSelectNum();
            SetClearBtnStatus(status);
            return true;
        }
        private void DocVMMoveDocEvent(DocMessage doc)
        {
            Action<DocMessage> action = (temp) =>
            {
                MoveDocItem(temp);
            };
            Dispatcher.BeginInvoke(action, doc);
        }

        /// <summary>
        /// Finds the item by identity, removes it and adds it back through AddDocItems, which
        /// places it again by timestamp. Because AddDocItems already calls ShowThreeDoc, the forced
        /// call that follows rebuilds the preview a second time.
        /// </summary>
        public bool MoveDocItem(DocMessage doc)
        {
            var deleDoc = bindingItems.FirstOrDefault(s => s == doc);
            if (deleDoc != null)
            {
                bindingItems.Remove(deleDoc);
                AddDocItems(doc);
                ShowThreeDoc(true);
            }
            SetClearBtnStatus(true);
            return true;
        }

        /// <summary>
        /// Replaces the whole list. Items are added one by one, so their final order comes from the
        /// timestamp rule in AddDocItems, not from the order of the incoming list.
        /// </summary>
        private void DocVMRefreshDocEvent(List<DocMessage> docItems)
        {
            Action<List<DocMessage>> action = (messages) =>
            {
                ClearDocItems();
                foreach (var doc in messages)
                {
                    AddDocItems(doc);
                    CommonTools.ReportDocumented(ConstDefine.RECORDINGMODE.Refresh, doc?.FilePath);
                }
            };
            Dispatcher.BeginInvoke(action, docItems);
        }
        /// <summary>
        /// showBindingItems is not cleared here. Instead, SetClearBtnStatus hides lstContent
        /// because the count is now 0.
        /// </summary>
        public void ClearDocItems()
        {
            bindingItems.Clear();
            SetClearBtnStatus(true);
        }

        private void DocVMAddDocEvent(DocMessage doc)
        {
            Action<DocMessage> action = (message) =>
            {
                AddDocItems(message);
                CommonTools.ReportDocumented(ConstDefine.RECORDINGMODE.Add, message?.FilePath);
            };
            Dispatcher.BeginInvoke(action, doc);
        }

        /// <summary>
        /// An item with the same path and timestamp is ignored. If any existing item has
        /// NeedToSelect, the new one gets it too. The item goes in before the first older item:
        /// with timestamps [30,20,10], 25 lands at index 1, giving [30,25,20,10], and 5 finds
        /// nothing older and is appended. A second item stamped 20 is placed after the existing 20.
        /// </summary>
        public void AddDocItems(DocMessage doc)
        {
            var readyDoc = bindingItems.FirstOrDefault(u => u.FilePath == doc.FilePath && u.DocTimestamp == doc.DocTimestamp);
            if (readyDoc != null)
            {
                return;
            }

            for (int i = 0; i < bindingItems.Count; i++)
            {
                if (bindingItems[i].NeedToSelect == true)
                {
                    doc.NeedToSelect = true;
                }
            }
            LogTools.LOGGER_DEBUG("the current doc selection status is: " + doc.NeedToSelect.ToString() + " progress is:" + doc.Progress);

            var deleDoc = bindingItems.FirstOrDefault(u => u.DocTimestamp < doc.DocTimestamp);
            if (deleDoc != null)
            {
                int index = bindingItems.IndexOf(deleDoc);
                bindingItems.Insert(index, doc);
            }
            else
            {
                bindingItems.Add(doc);
            }

            // Only local-file items force a refresh while a phone sync is running.
            bool status = false;
            if (doc?.Progress == CommonTools.LOCAL_FILE_PROGRESS)
            {
                status = true;
            }
            ShowThreeDoc(status);
            SetClearBtnStatus(status);
            RecentDocs.SetDocSelectNum();
        }

        /// <summary>
        /// Skipped during a phone sync unless forced. More appears only when there are more items
        /// than SHOW_NUMBER, for example 4 items against the default of 3.
        /// </summary>
        public void SetClearBtnStatus(bool isChange)
        {
            if (Application.Current.Properties["is_phone_doc_sync"] as bool? != true || isChange)
            {
                gridNoDocRecords.Visibility = bindingItems.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                more.Visibility = bindingItems.Count > SHOW_NUMBER ? Visibility.Visible : Visibility.Collapsed;
                lstContent.Visibility = bindingItems.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// If Show throws InvalidOperationException, the method logs the error and returns before
        /// the timer starts, so no trim and no sync happen. Otherwise the timer's deferred step
        /// runs 300 ms after the window is shown and activated. A usage report is then sent with
        /// option "0".
        /// </summary>
        private void BtnMoreClick(object sender, RoutedEventArgs e)
        {
            LogTools.LOGGER_DEBUG("BtnMoreClick enter and show RecentDocs window.");
            var win = RecentDocs.GetInstance();
            try
            {
                win?.Show();
            }
            catch (InvalidOperationException ex)
            {
                LogTools.LOGGER_ERROR("BtnMoreClick to show RecentDocs window fail." + ex.HResult);
                return;
            }
            Application.Current.Properties["RecentDocWin"] = true;
            if (IsConPhone)
            {
                RecentDocs.RefreshStatus(true);
            }
            moreDispatcherTimer.Start();
            win?.Activate();

            string reportData = "{\"option\":\"0\"}";
            IPCDoc.DataReport(ConstDefine.CARDDOC, reportData);
        }
        #endregion

        private void MenuItemClick(object sender, RoutedEventArgs e)
        {
            // Removes the card from the panel, and the next call marks the card as inactive.
            NS_Controls.CardPanel.DeleteCard(this);

            // 设置删除卡片的状态值
            IPCDoc.SetDocCardStatus(false);

        }


        #region ICardData Members

        /// <summary>
        /// A language starting with "zh" gets the Chinese preview image; every other language gets
        /// the English one.
        /// </summary>
        public override BitmapImage GetCardpPreview()
        {
            if (CommonTools.GetCurrentLanguage().StartsWith("zh"))
            {
                return new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/im_recent_document_1280.png"));
            }
            else
            {
                return new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/im_recent_document_1280_english.png"));
            }
        }

        /// <summary>
        /// Returns an empty ID and a default 0.0 version.
        /// </summary>
        public String getCardID()
        {
            return "";
        }

        public Version getCardVersion()
        {
            return new Version();
        }

        public string getCardName()
        {
            return CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_RECENT_DOC").ToString();
        }

        public string getCardBrief()
        {
            string brief = "";
            string szTemp = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCBRIF").ToString();
            brief = string.Format(szTemp, DOC_RECORD_DAY.ToString(), DOC_RECORD_DAY.ToString());
            return brief;
        }
        public string getCardIntroBody()
        {
            string brief = "";
            string szTemp = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_INTROBODY").ToString();
            brief = string.Format(szTemp, DOC_RECORD_DAY.ToString());
            return brief;
        }

        public String getCardDeveloper()
        {
            string szTemp = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CARDDLL_DEVELOPER").ToString();
            return szTemp;
        }

        public BitmapImage getIcon()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/ic_recent_documents_112.png"));
        }

        /// <summary>
        /// Always returns the Chinese-language preview, unlike GetCardpPreview.
        /// </summary>
        public BitmapImage[] getCardPreview()
        {
            BitmapImage[] image = new BitmapImage[1];
            image[0] = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/im_recent_document_1280.png"));
            return image;
        }

        /// <summary>
        /// The native call fills the buffer with UTF-16 text. The whole buffer is decoded and then
        /// cut at the first NUL. The ampersand is escaped so the template still parses as XML.
        /// Inserting at index + TEXT_NUM turns "&lt;Hyperlink&gt;" into "&lt;Hyperlink
        /// NavigateUri=\"...\"&gt;".
        /// </summary>
        public string getCardPrivateDeclaim()
        {
            string szTemp = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CARDDLL_PRIVATE").ToString();
            byte[] pBuf = new byte[URL_LEN];
            CommonTools.GetPrivacyStatementLink(pBuf, URL_LEN);
            string privacyStatement = System.Text.Encoding.Unicode.GetString(pBuf);
            string privacyString = URL_PREFIX + privacyStatement.Substring(0, privacyStatement.IndexOf('\0')) + "\"";
            privacyString = privacyString.Replace("&", "&amp;");//Compatible with XML reading
            int index = szTemp.IndexOf("<Hyperlink");
            return szTemp.Insert(index + TEXT_NUM, privacyString);
        }
        #endregion
        #region ICardWindow Members

        /// <summary>
        /// The panel removal path marks the card inactive, the same as the context-menu delete.
        /// </summary>
        public override void RemovedFromPanel(int index)
        {
            DllCardDoc.IPC.IPCDoc.SetDocCardStatus(false);
        }
        #endregion

        /// <summary>
        /// Compares the screen X of the menu's origin with the card's origin. In RTL, a menu that
        /// opened to the right of the card is moved left by its own width. In LTR, a menu that
        /// opened to the left of the card is moved right by its width.
        /// </summary>
        private void contextMenuOpened(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            Point relatedControlPointMenu = ui_contextMenu.PointToScreen(new Point(0, 0));

            Point relatedControlPoint = PointToScreen(new Point(0, 0));

            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                if (relatedControlPointMenu.X > relatedControlPoint.X)
                {
                    ui_contextMenu.HorizontalOffset = -1 * ui_contextMenu.ActualWidth;
                }
            }
            else
            {
                if (relatedControlPointMenu.X < relatedControlPoint.X)
                {
                    ui_contextMenu.HorizontalOffset = ui_contextMenu.ActualWidth;
                }
            }

        }
    }
}
