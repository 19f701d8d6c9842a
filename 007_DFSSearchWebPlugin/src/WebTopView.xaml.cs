/*
 * WPF view that lists web search results and turns user gestures on them into browser and
 * clipboard actions. The control is its own DataContext, so the XAML binds to Items and HitCount,
 * and it raises SelectionChanged and HeaderClick for the host. Double-clicks, the context menu and
 * Enter open an item through WebUtils.NewTabInBrowser. Ctrl+C and dragging copy the URL held by
 * the WebPreviewView assigned to PreviewView. The mouse handlers share drag state in
 * isDragAndDropPressed and startPoint, so a press must come before a move for a drag to start.
 */
using FenlaNor.Controls;
using FenlaNor.Infrastructure;
using FenlaNor.Infrastructure.Helper;
using DFSSearchPluginCommonModle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DFSSearchWebPlugin
{
    /// <summary>
    /// Interaction logic for WebTopView.xaml
    /// </summary>
    public partial class WebTopView : UserControl, ITopView, INotifyPropertyChanged
    {
        /// <summary>
        /// True from a left-button press on an item until the release or the end of a move that
        /// completes; ItemMouseMove starts a drag only while it is set.
        /// </summary>
        public bool isDragAndDropPressed = false;
        /// <summary>
        /// Press position relative to the pressed ListViewItem, measured against the move position
        /// to detect motion.
        /// </summary>
        private Point startPoint = new Point();
        private int hitCount;
        private IEnumerable<BaseFileInfo> items;
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public WebTopView()
        {
            InitializeComponent();
            // Binding to itself lets the XAML reach Items and HitCount; both setters raise
            // PropertyChanged so the bindings refresh.
            this.DataContext = this;
            // Until the host supplies results, the bound list sees an empty collection rather than
            // null.
            this.Items = new ObservableCollection<BaseFileInfo>();
        }

        public IPreviewView PreviewView { get; set; }

        public string PluginName { get; set; }

        public string PluginDisplayName { get; set; }

        public int OrderIndex { get; set; }

        public int HitCount
        {
            get => hitCount;

            set
            {
                // Visibility is updated and PropertyChanged raised only on a real change. A count
                // above zero shows the view, and zero or less collapses it, so a plugin with no
                // hits takes no space.
                if (hitCount != value)
                {
                    hitCount = value;

                    Visibility = (hitCount > 0) ? Visibility.Visible : Visibility.Collapsed;

                    NotifyPropertyChanged("HitCount");
                }
            }
        }

        public IEnumerable<BaseFileInfo> Items
        {
            get => items;

            set
            {
                // There is no equality check, so every assignment raises PropertyChanged, even one
                // that passes the same collection again.
                items = value;

                NotifyPropertyChanged("Items");
            }
        }

        public int Category { get; set; }

        public int SelectIndex { get; set; }

        public event SelectedItemChangedEventHandler SelectionChanged;

        public event HeaderClickEventHandler HeaderClick;

        public event ItemDoubleClickEventHandler ItemDoubleClick;

        public void ClearSelectedItem()
        {
            this.listview.SelectedItem = null;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items that aren't BaseFileInfo reach handlers as null, and so does a selection
            // cleared by ClearSelectedItem.
            SelectionChanged?.Invoke(this.PluginName, this.listview.SelectedItem as BaseFileInfo);
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            HeaderClick?.Invoke(PluginName);
        }

        private void Grid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
        }

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            WebFileInfo web = (sender as MenuItem)?.DataContext as WebFileInfo;
            WebUtils.NewTabInBrowser(web, "open");
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            WebFileInfo web = (sender as ListViewItem)?.DataContext as WebFileInfo;
            WebUtils.NewTabInBrowser(web, "click");
        }

        public void ItemKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is marked handled even with nothing selected. It opens the selection only if
            // that is a WebFileInfo, and reports the action as keyboard_enter.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (listview.SelectedItem is WebFileInfo selectedWeb)
                {
                    WebUtils.NewTabInBrowser(selectedWeb, "keyboard_enter");
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.C))
            {
                // Ctrl+C copies the URL held by the preview view, not the selected item's link.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    WebPreviewView previewView = this.PreviewView as WebPreviewView;
                    string dragUrl = previewView.navigateUrl;
                    if (!string.IsNullOrEmpty(dragUrl))
                    {
                        DataObject dataObject = new DataObject(DataFormats.StringFormat, dragUrl);
                        try
                        {
                            // The click report is sent only after the clipboard write succeeds; a
                            // clipboard failure is logged and nothing is reported.
                            Clipboard.SetDataObject(dataObject);
                            WebUtils.ReportShowAllWebClickTimes(previewView.SnCode, previewView.SnPos, previewView.EngineName, "suggest", "ctrl_c");
                        }
                        catch (Exception e2)
                        {
                            Logger.Error("setFileDropList failed");
                        }
                    }
                }
            }
        }

        private bool IsValideUrl(string url)
        {
            if (url != null && url.StartsWith(Constant.HttpStr, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public IEnumerable<BaseFileInfo> GetItems()
        {
            return this.Items;
        }

        public void SetItems(IEnumerable<BaseFileInfo> items)
        {
            this.Items = items;
        }

        public void ClearItems()
        {
            // A fresh collection is assigned instead of clearing the old one, so the Items setter
            // notifies the binding.
            this.Items = new ObservableCollection<BaseFileInfo>();
        }

        public void ItemTopDoubleClick(BaseFileInfo item)
        {
            // Null and non-web items are ignored; only a WebFileInfo is opened in the browser.
            if (item == null)
            {
                return;
            }
            WebFileInfo web = item as WebFileInfo;
            if (web == null)
            {
                return;
            }
            WebUtils.NewTabInBrowser(web, "click");
        }

        public void ItemMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender != null && sender is ListViewItem)
                {
                    Point point = e.GetPosition((sender as ListViewItem));
                    double distance = Helper.GetDistance(startPoint, point);
                    // A drag needs the left button held, a press recorded by
                    // ItemMouseLeftButtonDown, and a nonzero distance from the press point as
                    // computed by Helper.GetDistance.
                    if (e.LeftButton == MouseButtonState.Pressed && isDragAndDropPressed && distance > 0)
                    {
                        ListViewItem listItem = sender as ListViewItem;
                        WebPreviewView previewView = this.PreviewView as WebPreviewView;
                        string dragUrl = previewView.navigateUrl;
                        if (string.IsNullOrEmpty(dragUrl))
                        {
                            return;
                        }
                        DataObject dataObject = new DataObject(DataFormats.StringFormat, dragUrl);
                        // DoDragDrop blocks until the drop ends, so the drag report is sent
                        // afterwards whether or not a target accepted the URL.
                        DragDrop.DoDragDrop(listItem, dataObject, DragDropEffects.Copy);
                        WebUtils.ReportShowAllWebClickTimes(previewView.SnCode, previewView.SnPos, previewView.EngineName, "suggest", "drag");
                    }
                }
                // This runs after each move that neither returns early nor throws, so a further
                // drag needs a new left-button press.
                isDragAndDropPressed = false;
            }
            catch (Exception e2)
            {
                Logger.Error("dragAndDrop exception");
            }
        }

        public void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragAndDropPressed = false;
        }

        public void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is ListViewItem)
            {
                startPoint = e.GetPosition((sender as ListViewItem));
            }
            // The flag is set even when the sender isn't a ListViewItem; in that case startPoint
            // keeps its previous value.
            isDragAndDropPressed = true;
        }

        public void UpdateItems(IEnumerable<BaseFileInfo> updateItems)
        {
        }

        private void CopyLink_Click(object sender, RoutedEventArgs e)
        {
            string copyUrl = string.Empty;
            // The menu item's DataContext is the row's item; ItemTopCopyLink does the lookup and
            // the clipboard write.
            BaseFileInfo webFileInfo = (sender as MenuItem)?.DataContext as BaseFileInfo;

            ItemTopCopyLink(webFileInfo);
        }
        public void ItemTopCopyLink(BaseFileInfo item)
        {
            string copyUrl = string.Empty;
            // An item that isn't a WebFileInfo leaves this null, so the task faults on first
            // access and the continuation logs the failure.
            WebFileInfo webFileInfo = item as WebFileInfo;
            try
            {
                // The network lookup runs off the UI thread. Both lambdas capture copyUrl, and the
                // continuation reads it only after this task ends.
                Task.Run(async () =>
                {
                    // A valid ForwardLink is copied as it is. Otherwise the FileName goes to
                    // PostWebUrl with the caller tag PCclient, and copyUrl stays empty if that
                    // returns null.
                    if (IsValideUrl(webFileInfo.ForwardLink))
                    {
                        copyUrl = webFileInfo.ForwardLink;
                        return;
                    }
                    DispetchResult result = await WebUtils.PostWebUrl(webFileInfo.FileName, "PCclient", CancellationToken.None);
                    if (result != null)
                    {
                        copyUrl = result.Url;
                    }
                }).ContinueWith(t =>
                {
                    // The clipboard must be used from the STA UI thread, so the write is
                    // marshalled to the dispatcher. A failed lookup is logged, and nothing is
                    // written if neither source gave a URL.
                    if (t.IsFaulted)
                    {
                        Logger.Error(string.Format("Copy file path failed, HResult:{0}", t.Exception?.GetBaseException().HResult));
                        return;
                    }
                    if (string.IsNullOrEmpty(copyUrl))
                    {
                        return;
                    }
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            System.Windows.Clipboard.Clear();
                            System.Windows.Clipboard.SetData(DataFormats.UnicodeText, copyUrl);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(string.Format("Copy file path failed, HResult:{0}", ex.HResult));
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                });
            }
            catch (Exception e)
            {
                // This catches only errors raised while scheduling the work; failures inside the
                // task come through t.IsFaulted.
                Logger.Error(string.Format("Copy file path failed, HResult:{0}", e.HResult));
            }
        }
    }
}
