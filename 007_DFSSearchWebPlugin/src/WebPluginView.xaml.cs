/*
 * A WPF user control, exported through MEF as a search plugin view, runs a web query for the typed
 * keywords and shows the hits in a list with a preview pane and a top-results view. KeywodsChanged
 * cancels the previous token source, resets the UI and starts a background task. That task calls
 * main.QueryAsync and drops results whose seqId is stale, and UpdateSearchResult turns the rest
 * into WebFileInfo items on the UI thread. Initialize must run first because it creates main,
 * TopView, PreviewView and PreviewContent. The mouse handlers share startPoint and
 * isDragAndDropPressed to drag the preview URL, while the keyboard and menu handlers open or copy
 * links.
 */
using FenlaNor.Infrastructure.Helper;
using DFSSearchPluginCommonModle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using system = System;

namespace DFSSearchWebPlugin
{
    [System.ComponentModel.Composition.Export("PetalSearch", typeof(IPluginView))]
    public partial class WebPluginView : UserControl, IPluginView, INotifyPropertyChanged
    {
        /// <summary>
        /// Set on left button down, and cleared on button up and after each handled mouse move, so
        /// one press can start at most one drag.
        /// </summary>
        public bool isDragAndDropPressed = false;
        /// <summary>
        /// Press position relative to the pressed ListViewItem, compared with the current position
        /// in ItemMouseMove.
        /// </summary>
        private Point startPoint = new Point();
        /// <summary>
        /// Null until Initialize runs; the query task calls it.
        /// </summary>
        private Main main;

        /// <summary>
        /// Static and shared by all instances; each constructor overwrites it with the "Lan"
        /// resource, and Initialize reads the localized display name from it.
        /// </summary>
        private static XmlDataProvider provider;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PluginQueryFinishedEventHandler PluginQueryFinished;

        /// <summary>
        /// Preview hosted inside this control, a separate instance from PreviewView, which is
        /// handed to TopView.
        /// </summary>
        private IPreviewView PreviewContent = null;

        /// <summary>
        /// Cleared and refilled in place by KeywodsChanged and UpdateSearchResult, so bindings keep
        /// the same collection instance.
        /// </summary>
        ObservableCollection<WebFileInfo> searchRet = new ObservableCollection<WebFileInfo>();
        public ObservableCollection<WebFileInfo> SearchRet
        {
            get { return searchRet; }
            set { searchRet = value; }
        }

        /// <summary>
        /// Only this flag starts Collapsed; the other two start at the Visibility default, which is
        /// Visible.
        /// </summary>
        private Visibility isShowNoData = Visibility.Collapsed;
        private Visibility isShowSearchRetView;
        private Visibility isShowLoading;

        private string keywords;
        /// <summary>
        /// Replaced on each keyword change; its token only keeps a query task from starting if it
        /// is cancelled before the task is scheduled.
        /// </summary>
        private CancellationTokenSource cancellationSource = new CancellationTokenSource();

        public WebPluginView()
        {
            this.InitializeComponent();
            // XAML bindings resolve against this control's own properties.
            this.DataContext = this;
            provider = Application.Current.FindResource("Lan") as XmlDataProvider;
        }

        public string PluginName { get; set; }
        public string PluginDisplayName { get; set; }
        public int OrderIndex { get; set; }
        public int HitCount { get; set; }
        public int Category { get; set; }
        public ITopView TopView { get; set; }
        public IPreviewView PreviewView { get; set; }
        public Visibility IsShowNoData
        {
            get { return isShowNoData; }
            set
            {
                if (isShowNoData != value)
                {
                    isShowNoData = value;
                    // Writes the loading field directly, skipping the IsShowLoading setter, so no
                    // loading notification is raised and the storyboard is not stopped.
                    if (isShowNoData == Visibility.Visible)
                    {
                        isShowLoading = Visibility.Collapsed;
                    }
                    NotifyPropertyChanged("IsShowNoData");
                }
            }
        }

        public Visibility IsShowSearchRetView
        {
            get { return isShowSearchRetView; }
            set
            {
                if (isShowSearchRetView != value)
                {
                    isShowSearchRetView = value;
                    NotifyPropertyChanged("IsShowSearchRetView");
                }
            }
        }

        /// <summary>
        /// Id of the latest keyword change; query tasks compare their own id against it to detect
        /// stale results.
        /// </summary>
        public int seqId { get; private set; }
        public Visibility IsShowLoading
        {
            get { return isShowLoading; }
            set
            {
                if (isShowLoading != value)
                {
                    isShowLoading = value;
                    if (isShowLoading == Visibility.Collapsed)
                    {
                        ((Storyboard)this.FindResource("Loading")).Stop();
                    }
                    else
                    {
                        // Loading and the no-data notice are kept mutually exclusive. The
                        // storyboard is stopped before Begin so it restarts from its first frame.
                        IsShowNoData = Visibility.Collapsed;
                        ((Storyboard)this.FindResource("Loading")).Stop();
                        ((Storyboard)this.FindResource("Loading")).Begin();
                    }
                    NotifyPropertyChanged("IsShowLoading");
                }
            }
        }

        public int TopCount { get; set; }

        public void Initialize(int topCount)
        {
            PluginName = "Web";

            var nameString = "IDS_DFSSEARCH_WEB";
            // Looks up the localized name by its resource key; if provider is null, the display
            // name becomes null.
            var name = provider?.Document.SelectSingleNode($"resources/string[@name='{nameString}']").InnerText;
            PluginDisplayName = name;
            OrderIndex = 8;
            Category = 1;
            main = new Main();
            FenlaNor.Plugin.PluginMetadata pluginMetadata = new FenlaNor.Plugin.PluginMetadata();
            pluginMetadata.ExecuteFileName = FenlaNor.Infrastructure.Constant.ExecutablePath;
            pluginMetadata.IcoPath = "Resources\\Images\\web_search.png";
            pluginMetadata.PluginDirectory = FenlaNor.Infrastructure.Constant.PreinstalledDirectory;
            FenlaNor.Plugin.PluginInitContext pluginInitContext = new FenlaNor.Plugin.PluginInitContext() { CurrentPluginMetadata = pluginMetadata };
            // Passes metadata pointing at the host executable and the preinstalled plugin
            // directory.
            main.Init(pluginInitContext);
            PreviewView = new WebPreviewView { PluginName = PluginName, Category = Category };

            TopCount = topCount;
            TopView = new WebTopView()
            { PluginName = PluginName, PluginDisplayName = PluginDisplayName, Category = Category, PreviewView = PreviewView };
            // A second WebPreviewView, distinct from the one given to TopView, so each view keeps
            // its own preview state.
            PreviewContent = new WebPreviewView() { PluginName = PluginName, Category = Category };
            previewPresenter.Content = PreviewContent;
        }

        public void KeywodsChanged(string keywords, int seqId)
        {
            if (cancellationSource != null)
            {
                // An already cancelled source is neither cancelled nor disposed again; in every
                // case it is replaced below.
                if (cancellationSource.IsCancellationRequested == false)
                {
                    cancellationSource.Cancel();
                    cancellationSource.Dispose();
                }
            }

            CancellationTokenSource cancellation = new CancellationTokenSource();
            cancellationSource = cancellation;

            // For empty keywords the view is cleared and no query runs, so neither the no-data
            // notice nor PluginQueryFinished follows.
            IsShowLoading = string.IsNullOrEmpty(keywords) ? Visibility.Collapsed : Visibility.Visible;
            IsShowSearchRetView = Visibility.Collapsed;
            SearchRet.Clear();
            TopView.HitCount = 0;
            ((WebTopView)TopView).ClearItems();

            previewPresenter.Visibility = Visibility.Collapsed;
            PreviewContent.UnLoadPreview();
            PreviewView.UnLoadPreview();

            this.keywords = keywords;
            this.seqId = seqId;
            if (string.IsNullOrEmpty(keywords) == false)
            {
                #region 查询
                // Once the task is running, the token is no longer checked; stale work is
                // discarded through seqId instead. If the query throws, the faulted continuation
                // publishes an empty list, which shows no data and still raises
                // PluginQueryFinished.
                Task.Factory.StartNew(() =>
                {
                    this.GetResultDataAsync(seqId);
                }, cancellationSource.Token).ContinueWith((task) =>
                {
                    Logger.Warn("Get web result failed.");
                    this.UpdateSearchResult(new List<FenlaNor.Plugin.Result>());
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            #endregion
        }

        /// <summary>
        /// Example: KeywodsChanged("a",1) followed by ("ab",2) while query 1 is still running sets
        /// this.seqId to 2, so the second check sees 2 != 1 and drops query 1's list. The keywords
        /// are read from the field, not passed in.
        /// </summary>
        private void GetResultDataAsync(int seqId)
        {
            if (this.seqId != seqId)
            {
                FenlaNor.Infrastructure.Helper.Logger.Warn("web SeqId of this result is expired, return");
                return;
            }
            List<FenlaNor.Plugin.Result> list = main.QueryAsync(keywords);
            if (this.seqId != seqId)
            {
                FenlaNor.Infrastructure.Helper.Logger.Warn("web SeqId of this result is expired, return");
                return;
            }
            UpdateSearchResult(list);
        }
        private void UpdateSearchResult(List<FenlaNor.Plugin.Result> list)
        {
            // Called from a pool thread, so the bound collection and the visibility flags are
            // updated through the dispatcher.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                SearchRet.Clear();
                // A null list is treated as zero hits.
                if (list == null)
                {
                    list = new List<FenlaNor.Plugin.Result>();
                }
                HitCount = list.Count;
                for (int index = 0; index < list.Count; index++)
                {
                    WebFileInfo fileInfoItem = new WebFileInfo();
                    fileInfoItem.FileName = list[index].Title;
                    fileInfoItem.ForwardLink = list[index].ForwardLink;
                    fileInfoItem.FilePath = string.Empty;
                    // new Uri(string) needs an absolute URI; an exception thrown here is not
                    // caught inside this callback.
                    fileInfoItem.ImageIcon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(list[index].IcoPath));
                    fileInfoItem.IcoPath = list[index].IcoPath;
                    fileInfoItem.Type = PluginType.Web;
                    fileInfoItem.SnCode = list[index].SnCode;
                    // The result's SubPos value fills SnPos.
                    fileInfoItem.SnPos = list[index].SubPos;
                    fileInfoItem.Identity = list[index].Identity;
                    fileInfoItem.Engine = list[index].ForwardType;
                    // Every web hit gets the same fixed score.
                    fileInfoItem.Score = 0.2F;
                    SearchRet.Add(fileInfoItem);
                }
                IsShowLoading = Visibility.Collapsed;
                // All three flags follow the count. With zero hits, no-data is Visible and both
                // the list and the preview are Collapsed.
                IsShowNoData = SearchRet.Count == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                IsShowSearchRetView = SearchRet.Count == 0 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                previewPresenter.Visibility = SearchRet.Count == 0 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                TopView.HitCount = HitCount;
                // The top view receives at most TopCount items, while HitCount carries the full
                // count. With 10 hits and a TopCount of 3, it shows 3 items and reports 10.
                TopView.SetItems(SearchRet.Take(TopCount));
                // 统计数量 异步搜索后
                PluginQueryFinished?.Invoke(this, seqId);
            }));
        }

        public void UnInitialize()
        {
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem may be null when the selection is cleared; it is passed on as is.
            this.PreviewContent.LoadPreview((sender as ListView).SelectedItem as BaseFileInfo);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void BtnNextPage_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Grid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
        }

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            WebFileInfo context = (sender as MenuItem)?.DataContext as WebFileInfo;
            // The string tells WebUtils which action opened the link: "open" here, "click" and
            // "keyboard_enter" in the other handlers.
            WebUtils.NewTabInBrowser(context, "open");
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            WebFileInfo context = (sender as System.Windows.Controls.ListViewItem)?.DataContext as WebFileInfo;
            WebUtils.NewTabInBrowser(context, "click");
        }

        public void ListViewItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the selected item, and Right moves focus into the preview. Ctrl+C copies
            // the preview's current URL rather than reading the selected item.
            if (e.Key == System.Windows.Input.Key.Enter == true)
            {
                e.Handled = true;

                WebFileInfo fileInfoItem = this.SearchRetView.SelectedItem as WebFileInfo;
                if (fileInfoItem != null)
                {
                    WebUtils.NewTabInBrowser(fileInfoItem, "keyboard_enter");
                }
            }
            else if (e.Key == System.Windows.Input.Key.Right == true)
            {
                // The presenter is made focusable here so that Focus can move into it.
                this.previewPresenter.Focusable = true;
                previewPresenter.Focus();
            }
            else if (e.KeyStates == System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.C) == true)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    WebPreviewView webPreviewView = this.PreviewContent as WebPreviewView;
                    var navigateUrl = webPreviewView.navigateUrl;
                    // Nothing is copied or reported when the preview has no URL.
                    if(string.IsNullOrEmpty(navigateUrl) != true)
                    {
                        DataObject data = new DataObject(DataFormats.StringFormat, navigateUrl);
                        try
                        {
                            System.Windows.Clipboard.SetDataObject(data);
                            WebUtils.ReportShowAllWebClickTimes(webPreviewView.SnCode, webPreviewView.SnPos, webPreviewView.EngineName, "suggest", "ctrl_c");
                        }
                        catch (system.Exception)
                        {
                            Logger.Error("setFileDropList failed");
                        }
                    }
                }
            }
        }
        public void ItemMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // A drag starts only while the left button is held after a press on an item and
                // the pointer has moved from startPoint by any distance.
                if (sender != null && sender is System.Windows.Controls.ListViewItem)
                {
                    Point curPoint = e.GetPosition(sender as System.Windows.Controls.ListViewItem);
                    double distance = Helper.GetDistance(startPoint, curPoint);
                    if (e.LeftButton == MouseButtonState.Pressed && isDragAndDropPressed && distance > 0)
                    {
                        ListViewItem item = sender as ListViewItem;
                        WebPreviewView webPreviewView = this.PreviewContent as WebPreviewView;
                        var navigateUrl = webPreviewView.navigateUrl;
                        // Returning here skips the flag reset below, so a later move in the same
                        // press can still try to drag.
                        if (string.IsNullOrEmpty(navigateUrl))
                        {
                            return;
                        }
                        DataObject dataObject = new DataObject(DataFormats.StringFormat, navigateUrl);
                        // DoDragDrop blocks until the drop completes, so the drag report follows a
                        // finished drag.
                        DragDrop.DoDragDrop(item, dataObject, DragDropEffects.Copy);
                        WebUtils.ReportShowAllWebClickTimes(webPreviewView.SnCode, webPreviewView.SnPos, webPreviewView.EngineName, "suggest", "drag");
                    }
                }
                // Cleared after every move, so further moves need a fresh press.
                isDragAndDropPressed = false;
            }
            catch (system.Exception)
            {
                Logger.Error("dragAndDrop exception");
            }
        }
        public void ItemMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isDragAndDropPressed = false;
        }

        public void ItemMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender != null && sender is System.Windows.Controls.ListViewItem)
            {
                startPoint = e.GetPosition(sender as System.Windows.Controls.ListViewItem);
            }
            isDragAndDropPressed = true;
        }

        private void CopyLink_Click(object sender, RoutedEventArgs e)
        {
            // Captured by both lambdas: written on a pool thread, then read by the continuation
            // after the task ends.
            string copyUrl = string.Empty;
            WebFileInfo context = (sender as MenuItem)?.DataContext as WebFileInfo;
            try
            {
                Task.Run(async () => {
                    // A valid forward link is used as is; otherwise a URL is requested for the
                    // item's title. A null context faults the task, and the continuation then
                    // finds copyUrl empty.
                    if (WebUtils.IsValideUrl(context.ForwardLink))
                    {
                        copyUrl = context.ForwardLink;
                    }
                    else
                    {
                        try
                        {
                            DispetchResult web = await WebUtils.PostWebUrl(context.FileName, "PCclient", CancellationToken.None);
                            if(web != null)
                            {
                                copyUrl = web.Url;
                            }
                        }
                        catch (Exception)
                        {
                            copyUrl = "";
                            Logger.Error($"CopyLink_Click, Post web url is request failure.");
                        }
                        
                    }
                }).ContinueWith(t =>
                {
                    // The clipboard needs the STA UI thread, so the write is marshalled back to
                    // it. Nothing is written if no URL was found.
                    if (string.IsNullOrEmpty(copyUrl))
                    {
                        return;
                    }
                    System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            Clipboard.Clear();
                            Clipboard.SetDataObject(copyUrl);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Copy file path failed, HResult:{ex.HResult}");
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                });
            }
            catch (Exception ex)
            {
                Logger.Error($"Copy file path failed, HResult:{ex.HResult}");
            }
        }

        /// <summary>
        /// Shows the default drag cursors for Copy or Move effects and the No cursor otherwise, and
        /// marks the event handled so the base cursor logic does not override it.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
            if (e.Effects.HasFlag(DragDropEffects.Copy))
            {
                e.UseDefaultCursors = true;
            }
            else if (e.Effects.HasFlag(DragDropEffects.Move))
            {
                e.UseDefaultCursors = true;
            }
            else Mouse.SetCursor(Cursors.No);
            e.Handled = true;
        }
    }
}
