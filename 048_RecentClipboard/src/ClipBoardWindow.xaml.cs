/*
 * Shows one reusable WPF window that lists the recent clipboard entries held by the ClipboardVM
 * view model, newest first. On load, a background thread subscribes to the view model's add,
 * remove and clear events, and the current messages are queued to be filled in. Every handler
 * hands its work to the window's Dispatcher, so the stack panel and the ui_items dictionary are
 * only changed on the UI thread. ui_items maps each message's Date key to its row and drives the
 * empty or filled header. The header switches between a copy mode (gridCopy) and a select mode
 * (gridClear), and the selection count is shown through the SelectCount dependency property.
 */
using RecentClipboard.Common;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Input;
using RecentClipboard.Model;
using System.Windows.Media.Effects;
using RecentClipboard.View.Controls;
using System.Windows.Media.Animation;
using System.Threading;
using System.Windows.Threading;
using UIControl.Common;
using CommonTools = RecentClipboard.Common.CommonTools;
using LogTools = RecentClipboard.Common.LogTools;

namespace RecentClipboard
{
    /// <summary>
    /// ClipBoardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClipBoardWindow : Window
    {
        /// <summary>
        /// Opacity of gridCopy while the list is empty, which dims it; the next constant restores
        /// full opacity once rows exist.
        /// </summary>
        private const double GRIDCOPY_OPACITY = 0.4;
        private const double GRIDCOPY_OPACITY_NOMAL = 1;

        /// <summary>
        /// The single shared window; Window_Closed sets it back to null so the next GetInstance
        /// builds a fresh window.
        /// </summary>
        private static ClipBoardWindow instance = null;

        /// <summary>
        /// Creates the window on first use without any locking; because WPF objects belong to the
        /// thread that creates them, this should be called on the UI thread.
        /// </summary>
        public static ClipBoardWindow GetInstance()
        {
            if (null == instance)
            {
                instance = new ClipBoardWindow();
            }

            return instance;
        }

        /// <summary>
        /// Keyed by ClipboardMessage.Date, the yyyyMMddHHmmssfff string parsed in AddClipboardItem.
        /// It must always hold the same rows as stackpanelContent, because the empty-state checks
        /// count this dictionary, not the panel.
        /// </summary>
        private Dictionary<string, TipsClipboardWindow> ui_items = new Dictionary<string, TipsClipboardWindow>();

        private ClipBoardWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resets to copy mode and clears every selection before hiding. The window is hidden
        /// rather than closed, so the instance stays valid and reopens in a clean state.
        /// </summary>
        private void CloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LogTools.LOGGER_DEBUG("Close the RecentClipboard Window.");
            InitWindow();
            this.Hide();
        }

        /// <summary>
        /// Takes the message snapshot on the calling thread but queues the row creation on the
        /// Dispatcher, so the rows appear after the load handler returns. Setting SelectCount to 0
        /// differs from the property's default of -1, so it fires the change callback and fills in
        /// the textBack label.
        /// </summary>
        private void Init()
        {
            Dictionary<string, ClipboardMessage> messages = ViewModel.ClipboardVM.GetInstance().GetMessages();
            Action action = delegate ()
            {
                foreach (KeyValuePair<string, ClipboardMessage> kvp in messages)
                {
                    AddClipboardItem(kvp.Value);
                }
            };

            // Rows that an add event has already created in the meantime are skipped by the Date
            // check in AddClipboardItem, so the snapshot and the events cannot produce duplicates.
            this.Dispatcher.BeginInvoke(action, null);

            //设置当前长度
            this.SelectCount = 0;


        }
        /// <summary>
        /// Subscribing on a separate thread means events may arrive before or after the snapshot in
        /// Init is read; the duplicate-key check makes either order harmless.
        /// </summary>
        private void Window_loaded(object sender, RoutedEventArgs e)
        {
            Thread thread = new Thread(new ThreadStart(ViewModelIntThreadFunc));
            thread.IsBackground = true;
            thread.Start();
            Init();
            RefreshUiDirection();
        }

        public void RefreshUiDirection()
        {
            // Underscores are turned into hyphens because CultureInfo names use hyphens;
            // CultureInfo throws if the resulting name is not a known culture.
            string language = CommonTools.GetCurrentLanguage().Replace('_', '-');
            CultureInfo culture = new CultureInfo(language, false);
            if (culture.TextInfo.IsRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Only attaches the three handlers. Those handlers then run on whatever thread raises the
        /// event, which is why each one goes through the Dispatcher.
        /// </summary>
        private void ViewModelIntThreadFunc()
        {
            ViewModel.ClipboardVM.GetInstance().AddClipboardEvent += new ViewModel.ClipboardVM.AddClipboardEventHandler(ClipboardVM_AddClipboardEvent);
            ViewModel.ClipboardVM.GetInstance().RemoveClipboardEvent += new ViewModel.ClipboardVM.RemoveClipboardEventHandler(ClipboardVM_RemoveClipboardEvent);
            ViewModel.ClipboardVM.GetInstance().ClearClipboardEvent += new ViewModel.ClipboardVM.ClearClipboardEventHandler(ClipboardVM_ClearClipboardEvent);
        }



        /// <summary>
        /// The clear is queued on the UI thread, since the panel and ui_items may only be touched
        /// there.
        /// </summary>
        private void ClipboardVM_ClearClipboardEvent()
        {
            Action action = delegate ()
            {
                ClearClipboardItems();
            };

            this.Dispatcher.BeginInvoke(action, null);

           
        }


        /// <summary>
        /// The key is passed as a Dispatcher argument, and the row is removed with its animation.
        /// </summary>
        private void ClipboardVM_RemoveClipboardEvent(string key)
        {

            Action<string> action = delegate (string remove_key)
            {
                RemoveClipboardItem(remove_key, true);
            };

            this.Dispatcher.BeginInvoke(action, key);


            
        }

        /// <summary>
        /// The message is passed through BeginInvoke, so the row is built on the UI thread even
        /// when the event comes from another one.
        /// </summary>
        private void ClipboardVM_AddClipboardEvent(ClipboardMessage clipboard)
        {

            Action<ClipboardMessage> action = delegate (ClipboardMessage message)
            {
                AddClipboardItem(message);
            };

            this.Dispatcher.BeginInvoke(action, clipboard);

        }

        /// <summary>
        /// The panel and the dictionary are cleared together to keep them in step; after that, the
        /// header and separator state are recalculated for an empty list.
        /// </summary>
        private void ClearClipboardItems()
        {
            this.stackpanelContent.Children.Clear();
            this.ui_items.Clear();

            SetClearBtnStatus();
            SetLineVisble();
        }

        /// <summary>
        /// Returns false without changes if a row with the same Date already exists. ParseExact
        /// throws if Date does not match the 17-digit yyyyMMddHHmmssfff pattern.
        /// </summary>
        private bool AddClipboardItem(ClipboardMessage item)
        {
            if (this.ui_items.ContainsKey(item.Date))
            {
                return false;
            }
            CultureInfo provider = new CultureInfo("en-US");
            TipsClipboardWindow win = new TipsClipboardWindow();
            DateTime dtOut = DateTime.ParseExact(item.Date, "yyyyMMddHHmmssfff", provider);

            // The insert position is computed before the row is added, against rows already sorted
            // newest first.
            int index = this.SortItemByTime(this.stackpanelContent, DateTimeTools.GetTimestampWithMil(dtOut));
            win.InsertIntoParent(this.stackpanelContent, item, false, index);
            this.ui_items.Add(item.Date, win);

            // A row added while select mode is active (gridClear visible) gets the select picture,
            // so it matches its neighbours.
            if (this.gridClear.Visibility == Visibility.Visible)
            {
                win.UpdatePictureStatus(true);
            }

            this.SetClearBtnStatus();
            SetLineVisble();
            return true;
        }

        /// <summary>
        /// Shows the separator line under every row except the last. It assumes every panel child
        /// is a TipsClipboardWindow.
        /// </summary>
        private void SetLineVisble()
        {
            for(int i = 0; i < this.stackpanelContent.Children.Count; i++)
            {
                TipsClipboardWindow win = this.stackpanelContent.Children[i] as TipsClipboardWindow;
                if(i == this.stackpanelContent.Children.Count - 1)
                {
                    win.line.Visibility = Visibility.Hidden;
                }
                else
                {
                    win.line.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Returns false for an unknown key. Otherwise the row handles its own removal through
        /// RemoveTips, the dictionary entry is dropped, and the header and separators are
        /// refreshed.
        /// </summary>
        private bool RemoveClipboardItem(string key, bool animation = true)
        {
            if (!this.ui_items.ContainsKey(key))
            {
                return false;
            }
            this.ui_items[key].RemoveTips(animation);
            this.ui_items.Remove(key);

            this.SetClearBtnStatus();

            SetLineVisble();

            return true;
        }

        /// <summary>
        /// Plays the CopyInfoShow storyboard taken from the window resources.
        /// </summary>
        public void ShowToast()
        {
            Storyboard board = (Storyboard)this.Resources["CopyInfoShow"];
            board.Begin();
        }

        /// <summary>
        /// With no rows: the list area collapses, the "nothing" panel shows, gridCopy is dimmed
        /// with no hand cursor, and select mode is hidden. With rows, only gridCopy's opacity and
        /// cursor are restored, and its visibility is left as it is.
        /// </summary>
        private void SetClearBtnStatus()
        {
            this.gridShow.Visibility = this.ui_items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            this.gridNothing.Visibility = this.ui_items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

            if (this.ui_items.Count == 0)
            {
                this.gridCopy.Visibility = Visibility.Visible;
                this.gridCopy.Opacity = GRIDCOPY_OPACITY;
                this.gridCopy.Cursor = null;
                this.gridClear.Visibility = Visibility.Hidden;
            }
            else
            {
                this.gridCopy.Opacity = GRIDCOPY_OPACITY_NOMAL;
                this.gridCopy.Cursor = Cursors.Hand;
            }
        }



        /// <summary>
        /// 获取插入的位置
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        private int SortItemByTime(Panel parent, long timestamp)
        {
            // Returns the index of the first row whose timestamp is not newer than the new one, so
            // the panel stays in descending time order. Example with rows 300, 200, 100 and a new
            // 250: index 0 fails (250 < 300), so index becomes 1; at index 1, 250 >= 200, so it
            // breaks and returns 1. An empty panel gives 0, and an equal timestamp goes before the
            // existing row.
            int index = 0;
            for (int i = 0; i < parent.Children.Count; i++)
            {
                TipsClipboardWindow win = (TipsClipboardWindow)parent.Children[i];
                if (timestamp >= win.GetClipboardTimestamp())
                {
                    break;
                }
                index++;
            }

            return index;

        }

        /// <summary>
        /// Switches every row's picture between copy (false) and select (true).
        /// </summary>
        private void ShowCopyOrSelectStatus(bool status)
        {
            for (int i = 0; i < this.stackpanelContent.Children.Count; i++)
            {
                TipsClipboardWindow win = (TipsClipboardWindow)this.stackpanelContent.Children[i];
                win.UpdatePictureStatus(status);
            }

        }

        /// <summary>
        /// Asks each row to close its own selected items; this method does not touch SelectCount.
        /// </summary>
        private void ClearSelectItem()
        {

            for(int i = 0; i < this.stackpanelContent.Children.Count; i++)
            {
                TipsClipboardWindow win = (TipsClipboardWindow)this.stackpanelContent.Children[i];
                win.CloseSelectItems();
            }
        }

        /// <summary>
        /// Restores copy mode and clears all selections; used before the window is hidden.
        /// </summary>
        private void InitWindow()
        {
            this.gridCopy.Visibility = Visibility.Visible;
            this.gridClear.Visibility = Visibility.Hidden;

            SelectAllStatus(false);
            this.ShowCopyOrSelectStatus(false);

        }


        /// <summary>
        /// Sets every row's selection and then makes SelectCount either the full row count or 0,
        /// which refreshes the textBack label through the property callback.
        /// </summary>
        private void SelectAllStatus(bool status = true)
        {
           
            for (int i = 0;i<this.stackpanelContent.Children.Count;i++)
            {
                TipsClipboardWindow win = (TipsClipboardWindow)this.stackpanelContent.Children[i];
                win.UpdateSelectStatus(status);
            }

            this.SelectCount = status ? this.stackpanelContent.Children.Count : 0;
        }

        /// <summary>
        /// The button is chosen by the sender's Name. Each action reports an option code with
        /// DataReport: 0 back, 1 select on an empty list, 2 clear, 3 select all.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string strObjName = string.Empty;
            if (sender is Image)
            {
                Image senderObj = sender as Image;
                if (senderObj != null)
                    strObjName = senderObj.Name;
            }

            switch (strObjName)
            {
                case "btnBack":
                    {
                        this.gridCopy.Visibility = Visibility.Visible;
                        this.gridClear.Visibility = Visibility.Hidden;
                        this.ShowCopyOrSelectStatus(false);
                        SelectAllStatus(false);
                        string param1 = "{\"option\":\"0\"}";
                        CommonTools.DataReport(
                            ConstDefine.CLIPBOARD,
                            param1);
                        return;
                    }
                case "btnSelect":
                    {
                        // On an empty list, select mode is not entered; only the cursor is removed
                        // and the attempt is reported.
                        if (this.ui_items.Count == 0)
                        {
                            this.gridCopy.Cursor = null;
                            string param2 = "{\"option\":\"1\"}";
                            CommonTools.DataReport(
                                    ConstDefine.CLIPBOARD,
                                    param2);
                            return;
                        }

                        this.gridCopy.Visibility = Visibility.Hidden;
                        this.gridClear.Visibility = Visibility.Visible;
                        this.ShowCopyOrSelectStatus(true);
                    }
                    break;
                case "btnClear":
                    {
                        this.ClearSelectItem();
                        string param3 = "{\"option\":\"2\"}";
                        CommonTools.DataReport(
                            ConstDefine.CLIPBOARD,
                            param3);
                        return;
                    }
                    

                case "btnAll":
                    {
                        // The label text itself holds the toggle state. If it currently reads the
                        // "not select all" resource, every row is deselected; otherwise every row
                        // is selected and the label is flipped.
                        if(this.textAll.Text == CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_NOTSELECTALL").ToString())
                        {
                            SelectAllStatus(false);

                            this.textAll.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_SELECTALL").ToString();
                        }
                        else
                        {
                            SelectAllStatus(true);
                            string param4 = "{\"option\":\"3\"}";
                            CommonTools.DataReport(
                                    ConstDefine.CLIPBOARD,
                                    param4);
                            this.textAll.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_NOTSELECTALL").ToString();
                        }
                        return;
                    }
                  
            }
        }


        /// <summary>
        /// The text labels here do the same jobs as the image buttons in Image_MouseLeftButtonDown,
        /// matched by the TextBlock's Name.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string strObjName = string.Empty;
            if (sender is TextBlock)
            {
                TextBlock senderObj = sender as TextBlock;
                if (senderObj != null)
                    strObjName = senderObj.Name;
            }

            switch (strObjName)
            {
                case "textBack":
                    {
                        this.gridCopy.Visibility = Visibility.Visible;
                        this.gridClear.Visibility = Visibility.Hidden;
                        this.ShowCopyOrSelectStatus(false);
                        SelectAllStatus(false);
                        string param1 = "{\"option\":\"0\"}";
                        CommonTools.DataReport(
                            ConstDefine.CLIPBOARD,
                            param1);
                        return;
                    }
                    
                case "textSelect":
                    {
                        // Does nothing on an empty list; there is no report and no mode change.
                        if (this.ui_items.Count == 0)
                        {
                            
                            return;
                        }
                        this.gridCopy.Visibility = Visibility.Hidden;
                        this.gridClear.Visibility = Visibility.Visible;
                        this.ShowCopyOrSelectStatus(true);
                        // Entering select mode resets the select-all label, so the first click on
                        // textAll selects everything.
                        this.textAll.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_SELECTALL").ToString();
                        string param2 = "{\"option\":\"1\"}";
                        CommonTools.DataReport(
                            ConstDefine.CLIPBOARD,
                            param2);
                        return;
                    }
                    
                case "textClear":
                    {
                        this.ClearSelectItem();
                        string param3 = "{\"option\":\"2\"}";
                        CommonTools.DataReport(
                            ConstDefine.CLIPBOARD,
                            param3);
                        return;
                    }
                    
                case "textAll":
                    {
                        if (this.textAll.Text == CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_NOTSELECTALL").ToString())
                        {
                            SelectAllStatus(false);

                            this.textAll.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_SELECTALL").ToString();
                        }
                        else
                        {
                            SelectAllStatus(true);
                            string param4 = "{\"option\":\"3\"}";
                            CommonTools.DataReport(
                                    ConstDefine.CLIPBOARD,
                                    param4);
                            this.textAll.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_NOTSELECTALL").ToString();
                        }
                        return;
                    }
                  
            }
        }

        /// <summary>
        /// Formats rawString with the single number through the native helper into a 1024-byte
        /// buffer. The result is decoded as UTF-16, cut at the first NUL character and uppercased.
        /// If the helper reports failure, an empty string is returned and the error is logged.
        /// </summary>
        private string GetTranslatedCountdownText(string rawString, int seconds)
        {
            int[] values = { seconds };
            byte[] targetString = new byte[1024];
            string translateString = String.Empty;
            bool bRet = CommonTools.GetMultiVarStrForDotnet(rawString, values, values.Length,
                CommonTools.GetCurrentLanguage(), targetString, 1024);
            if (!bRet)
            {
                LogTools.LOGGER_ERROR("GetTranslatedCountdownText GetMultiVarStrForDotnet  returns false");
                return translateString;
            }
            translateString = Encoding.Unicode.GetString(targetString);
            translateString = translateString.Substring(0, translateString.IndexOf('\0'));
            return translateString.ToUpper();
        }


        /// <summary>
        /// Registered under the name "SelectCount" with a default of -1. The change callback only
        /// fires when the value changes, so the first assignment of 0 in Init updates the label.
        /// </summary>
        public static readonly DependencyProperty dependencyProperty =
        DependencyProperty.Register("SelectCount", typeof(int), typeof(ClipBoardWindow), new PropertyMetadata(-1, new PropertyChangedCallback(SelectCountChangedCallback)));

        /// <summary>
        /// Routes the static property callback to the instance that owns the changed value.
        /// </summary>
        private static void SelectCountChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ClipBoardWindow).SelectCountChanged((int)e.NewValue);
        }

        public int SelectCount
        {
            get { return (int)this.GetValue(dependencyProperty); }
            set { this.SetValue(dependencyProperty, value); }
        }

        /// <summary>
        /// Rewrites textBack with the localized "selected" text filled in with the count.
        /// </summary>
        private void SelectCountChanged(int count)
        {
            string selectDate = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_SELECTED").ToString();

            this.textBack.Text = this.GetTranslatedCountdownText(selectDate, count);
            this.textBack.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Lets the window be dragged from any point while the left button is held down.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Moves gradient stops to fade the list edges. The top fade shows only when the list is
        /// scrolled away from the top, and the bottom fade is removed once the list reaches its
        /// end.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.scrollViewer.ContentVerticalOffset == 0)
            {
                this.topBlack.Offset = 0;
            }
            else
            {
                this.topBlack.Offset = 0.05;
            }


            if (this.scrollViewer.VerticalOffset == this.scrollViewer.ScrollableHeight)
            {
                this.bottomOpacity.Offset = 1;

            }
            else
            {
                this.bottomOpacity.Offset = 0.95;
            }
        }

        /// <summary>
        /// Clearing the singleton means a closed window is never handed out again.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            instance = null;
        }
    }
}
