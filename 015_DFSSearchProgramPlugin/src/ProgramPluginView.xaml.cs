/*
 * Provides the program-search view of a plugin search window. It keeps in-memory lists of Win32
 * and UWP programs plus control-panel entries, scores them against typed keywords, and shows the
 * ranked hits with a preview and action buttons. Initialize builds the sub-views and starts a
 * background task. That task loads the cached program lists, refreshes them and starts a
 * five-minute refresh timer before raising PluginInitFinished, which unlocks searching.
 * KeywodsChanged clears the view and runs Query off the UI thread, then posts the results back
 * through the Dispatcher; results are dropped if a newer sequence id has arrived.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FenlaNor;
using FenlaNor.Infrastructure.Helper;
using FenlaNor.Infrastructure.Image;
using FenlaNor.Infrastructure.Storage;
using FenlaNor.ProgramType;
using DFSSearchPluginCommonModle;
using DFSSearchProgramPlugin.Programs;
using Microsoft.Win32;
using Color = System.Windows.Media.Color;
using Control = System.Windows.Controls.Control;
using FileAttributes = System.IO.FileAttributes;
using FontFamily = System.Windows.Media.FontFamily;
using Label = System.Windows.Controls.Label;
using ListView = System.Windows.Controls.ListView;
using Point = System.Windows.Point;

namespace DFSSearchProgramPlugin
{
    /// <summary>
    /// ProgramPluginView.xaml 的交互逻辑
    /// </summary>
    [Export("ProgramSearch", typeof(IPluginView))]
    public partial class ProgramPluginView : UserControl, IPluginView, INotifyPropertyChanged
    {
        /// <summary>
        /// Set on a left-button press over a list item and cleared on button up or on the next
        /// mouse move, so only the first move after a press can start a drag.
        /// </summary>
        public bool isDragAndDropPressed;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// used to notify
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Bindings in the XAML refresh from this event; the property setters below pass their
            // own names explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised from the Dispatcher callback once a search's results are shown, carrying that
        /// search's sequence id.
        /// </summary>
        public event PluginQueryFinishedEventHandler PluginQueryFinished;
        //文件启动上下文信息
        private ProgramInfo opencontext = new ProgramInfo();
        /// <summary>
        /// Where the left button went down, relative to the pressed item; ItemMouseMove measures
        /// drag distance from it.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// The preview instance placed in previewPresenter; it is a separate object from the
        /// PreviewView property, and both are unloaded on each new search.
        /// </summary>
        private IPreviewView PreviewContent;
        private bool isShowNoData;
        private bool isShowLoading;
        private bool hasResult;
        /// <summary>
        /// Sequence id of the most recent search; results carrying a different id are discarded
        /// when they reach the UI thread.
        /// </summary>
        private int latestSeqId;
        // Doc Lang resource
        private double tolMargin = 40.0;
        /// <summary>
        /// Localized string table that the tooltip handlers query by XPath.
        /// </summary>
        private System.Windows.Data.XmlDataProvider XmlProvider = Application.Current.FindResource("Lan") as System.Windows.Data.XmlDataProvider;

        /// <summary>
        /// Results bound to the list; filled on the UI thread and capped at 30 items per search.
        /// </summary>
        public ObservableCollection<ProgramInfo> SearchRet { get; set; } = new ObservableCollection<ProgramInfo>();

        /// <summary>
        /// Replaced by ControlPanelList.Create() at the end of background initialization and scored
        /// in every Query.
        /// </summary>
        private List<ControlPanelItem> controlPanelItems = new List<ControlPanelItem>();
        private System.Timers.Timer aTimer = new System.Timers.Timer();

        private string displayName { get; set; }
        /// <summary>
        /// Token source of the running Query; the next Query cancels it so an older search can stop
        /// scanning early.
        /// </summary>
        private CancellationTokenSource updateSource;
        internal static Settings settings { get; set; } = new Settings();
        /// <summary>
        /// Two slots of Win32 programs. flagWin32, converted to an index (false is 0, true is 1),
        /// picks the live slot that Query reads. Loads and refreshes write the other slot and then
        /// flip the flag.
        /// </summary>
        internal static Win32[][] wins = new Win32[][]
            {new Win32[] { }, new Win32[] { }}; //exe and msi
        /// <summary>
        /// Which wins slot is live; flipped after every load or refresh.
        /// </summary>
        private static bool flagWin32 = false;
        /// <summary>
        /// Same two-slot scheme as wins, for UWP applications, with flagUwp choosing the live slot.
        /// </summary>
        internal static DFSSearchProgramPlugin.Programs.UWP.Application[][] uwps = new DFSSearchProgramPlugin.Programs.UWP.Application[][] { new DFSSearchProgramPlugin.Programs.UWP.Application[] { }, new DFSSearchProgramPlugin.Programs.UWP.Application[] { } };//uwp
        private static bool flagUwp = false;
        /// <summary>
        /// Cache storage for the Win32 list, created in PreloadPrograms; UpdateIndex saves to it,
        /// so preloading must run before any refresh.
        /// </summary>
        private static BinaryStorage<Win32[]> win32Storage;
        private static BinaryStorage<DFSSearchProgramPlugin.Programs.UWP.Application[]> uwpStorage;

        /// <summary>
        /// Refresh period in milliseconds: 5 × 60 × 1000 = 300000, five minutes.
        /// </summary>
        private const int UPDATETIME = 5 * 60 * 1000;
        /// <summary>
        /// Set by SetFinishFlag once indexing and control-panel loading finish; KeywodsChanged
        /// ignores input until then.
        /// </summary>
        public bool initFinished = false;
        /// <summary>
        /// A single space, used both to split typed keywords and to join the pieces back together.
        /// </summary>
        private static string termSeparator = " ";

        public delegate void PluginInitFinishedEventHandler();

        /// <summary>
        /// Setting this true also clears the loading field directly, without a loading notification
        /// or stopping the storyboard. It notifies only when the value changes.
        /// </summary>
        public bool IsShowNoData
        {
            get { return isShowNoData; }
            set
            {
                if (isShowNoData != value)
                {
                    isShowNoData = value;
                    if (isShowNoData)
                    {
                        isShowLoading = false;
                    }
                    NotifyPropertyChanged("IsShowNoData");
                }
            }
        }

        public bool IsShowLoading
        {
            get { return isShowLoading; }
            set
            {
                if (isShowLoading != value)
                {
                    isShowLoading = value;
                    // Turning loading on hides the no-data state through its property. It also
                    // restarts the Loading storyboard from the beginning by stopping it first.
                    if (isShowLoading)
                    {
                        IsShowNoData = false;
                        (this.FindResource("Loading") as Storyboard).Stop();
                        (this.FindResource("Loading") as Storyboard).Begin();
                    }
                    else
                    {
                        (this.FindResource("Loading") as Storyboard).Stop();
                    }
                    NotifyPropertyChanged("IsShowLoading");
                }
            }
        }

        public bool HasResult
        {
            get { return hasResult; }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                hasResult = value;
                NotifyPropertyChanged("HasResult");
            }
        }

        /// <summary>
        /// Index of the list's current selection; -1 when nothing is selected, which the button
        /// handlers report as 0.
        /// </summary>
        public int SelectIndex { get; set; }

        public string PluginName { get; set; }
        public string PluginDisplayName { get; set; }
        public int OrderIndex { get; set; }
        public int HitCount { get; set; }
        public int Category { get; set; }
        public ITopView TopView { get; set; }
        public IPreviewView PreviewView { get; set; }
        /// <summary>
        /// Reads the localized display name from the Lan resource, which Initialize later copies
        /// into PluginDisplayName. It also makes this instance the binding source for its own XAML.
        /// </summary>
        public ProgramPluginView()
        {
            InitializeComponent();
            var lanProvider = Application.Current.FindResource("Lan") as System.Windows.Data.XmlDataProvider;
            displayName = lanProvider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_PROGRAM']").InnerText;

            DataContext = this;
        }


        /// <summary>
        /// Plug-in initialization
        /// </summary>
        public event PluginInitFinishedEventHandler PluginInitFinished;

        /// <summary>
        /// Fills the plugin identity, creates the top and preview views, and starts indexing on a
        /// background task. The task preloads and refreshes the program lists, starts the timer and
        /// loads control-panel items, all before the finish event lets searches through.
        /// </summary>
        public void Initialize(int topCount)
        {
            PluginName = "Program";
            PluginDisplayName = displayName;
            OrderIndex = 2;
            Category = 1;
            TopView = new ProgramTopView() { PluginName = PluginName, PluginDisplayName = PluginDisplayName, Category = Category };
            PreviewView = new ProgramPreviewView() { PluginName = PluginName, Category = Category };

            // How many results the top view receives; see the Take in GetResultDataAsync.
            TopCount = topCount;

            PreviewContent = new ProgramPreviewView() { PluginName = PluginName, Category = Category } as IPreviewView;
            previewPresenter.Content = PreviewContent;

            ImageLoader.Initialize();
            StringMatcher.Instance = new StringMatcher();
            // Subscribed before the task starts, so the flag is set when the task raises the
            // event.
            PluginInitFinished += SetFinishFlag;
            Task.Run(() =>
            {
                IndexPrograms();
                SetTimerParam();
                controlPanelItems = ControlPanelList.Create();
                PluginInitFinished?.Invoke();
            });
        }

        public int TopCount
        {
            get;
            set;
        }

        public void SetFinishFlag()
        {
            initFinished = true;
        }

        /// <summary>
        /// Timer callback; it runs on a thread-pool thread and performs a full refresh, blocking
        /// that thread until both lists are rebuilt.
        /// </summary>
        static void Mythod(object source, ElapsedEventArgs e)
        {
            UpdateIndex();
        }
        /// <summary>
        /// Attaches the refresh handler and enables the timer, which repeats every UPDATETIME ms
        /// because AutoReset defaults to true.
        /// </summary>
        public void SetTimerParam()
        {
            aTimer.Elapsed += Mythod;

            aTimer.Interval = UPDATETIME;
            aTimer.Enabled = true;
        }

        public static Win32[] IndexWin32Programs()
        {
            return Win32.All(settings);
        }

        public static DFSSearchProgramPlugin.Programs.UWP.Application[] IndexUWPPrograms()
        {
            // Only the major version is compared: a major version above 10 yields an empty list,
            // otherwise UWP.All is scanned.
            var windows10 = new Version(10, 0);
            if (Environment.OSVersion.Version.Major > windows10.Major)
            {
                return new DFSSearchProgramPlugin.Programs.UWP.Application[] { };
            }

            return DFSSearchProgramPlugin.Programs.UWP.All();
        }

        /// <summary>
        /// Loads both cached lists into the idle slots and makes them live, falling back to empty
        /// arrays when no cache loads. Returns false when either list is empty, which tells
        /// IndexPrograms to rescan at once.
        /// </summary>
        private static bool PreloadPrograms()
        {
            win32Storage = new BinaryStorage<Win32[]>("Win32");
            var win32 = win32Storage.TryLoad(new Win32[] { });
            // Example: with flagWin32 false the live slot is 0, so the cache goes into slot 1 and
            // the flip makes slot 1 live.
            wins[Convert.ToInt32(!flagWin32)] = win32;
            flagWin32 = !flagWin32;

            uwpStorage = new BinaryStorage<DFSSearchProgramPlugin.Programs.UWP.Application[]>("UWP");
            var uwp = uwpStorage.TryLoad(new DFSSearchProgramPlugin.Programs.UWP.Application[] { });
            uwps[Convert.ToInt32(!flagUwp)] = uwp;
            flagUwp = !flagUwp;
            Logger.Warn($"Number of preload win32 programs <{win32.Length}>");
            Logger.Warn($"Number of preload uwps <{uwp.Length}>");
            if (win32.Length == 0 || uwp.Length == 0)
            {
                Logger.Warn("PreloadPrograms no data");
                return false;
            }
            return true;
        }

        /// <summary>
        /// With a usable cache, searches can use it at once, and the full rescan is deferred by two
        /// seconds on a continuation. Without one, the rescan runs immediately and blocks the
        /// caller, which here is the Initialize task.
        /// </summary>
        public void IndexPrograms()
        {
            if (PreloadPrograms())
            {
                Task.Delay(2000).ContinueWith(_ => UpdateIndex());
            }
            else
            {
                UpdateIndex();
            }
        }

        /// <summary>
        /// Rescans Win32 then UWP programs, saving each result to its cache and swapping it into
        /// the idle slot. Each Task.Run is waited on, so the scans run one after the other and the
        /// caller blocks until both finish.
        /// </summary>
        private static void UpdateIndex()
        {
            Task.Run(() =>
            {
                var win32Programs = IndexWin32Programs();
                win32Storage.Save(win32Programs);
                wins[Convert.ToInt32(!flagWin32)] = win32Programs;
                flagWin32 = !flagWin32;
            }).Wait();

            Task.Run(() =>
            {
                var uwpPrograms = IndexUWPPrograms();
                uwpStorage.Save(uwpPrograms);
                uwps[Convert.ToInt32(!flagUwp)] = uwpPrograms;
                flagUwp = !flagUwp;
            }).Wait();

        }


        /// <summary>
        /// Scores each enabled Win32 and UWP program and each control-panel item against the query.
        /// Only scores above zero are kept, and the list is returned ranked. Runs on a worker
        /// thread; starting a new Query cancels the previous one's token.
        /// </summary>
        public List<ProgramInfo> Query(string query, int seqId)
        {
            List<ProgramInfo> sortList = new List<ProgramInfo>();

            //search
            Logger.Debug("Program search, keyword:" + query);
            // Only a previous query's source is cancelled and released here; the new source then
            // replaces it in updateSource.
            if (updateSource != null && !updateSource.IsCancellationRequested)
            {
                updateSource.Cancel();
                updateSource.Dispose();
            }
            var source = new CancellationTokenSource();
            updateSource = source;
            var token = source.Token;
            var resultRaw = new ConcurrentBag<ProgramInfo>();
            if (token.IsCancellationRequested)
            {
                return sortList;
            }
            // Win32 programs from the live slot are scored in parallel; once this query's token is
            // cancelled, Break stops further iterations from starting.
            Parallel.ForEach(wins[Convert.ToInt32(flagWin32)], (program, state) =>
            {
                if (token.IsCancellationRequested)
                {
                    state.Break();
                }
                if (program.Enabled)
                {
                    var r = program.Result(query);
                    if (r != null && r.Score > 0)
                    {
                        resultRaw.Add(r);
                    }
                }
            });

            // UWP programs from the live slot, scored the same way.
            Parallel.ForEach(uwps[Convert.ToInt32(flagUwp)], (program, state) =>
            {
                if (program.Enabled)
                {
                    var r = program.Result(query);
                    if (r != null && r.Score > 0)
                        resultRaw.Add(r);
                }
            });

            // Control-panel items are matched one by one with the fuzzy matcher over their
            // LocalizedString forms. The score is stored on the shared item itself. A hit becomes
            // a ProgramInfo whose icon path serves as FilePath and ExePath and whose executable
            // path becomes RunPath.
            foreach (var item in controlPanelItems)
            {
                MatchResult matchResult = StringMatcher.FuzzySearch(query, item.LocalizedString.Name, item.LocalizedString.NickName, item.LocalizedString.Pyin, item.LocalizedString.PyinFirst,item.LocalizedString.HasCN);

                item.Score = matchResult.Score;
                if (item.Score > 0)
                {
                    ProgramInfo result = new ProgramInfo
                    {
                        FilePath = item.IconPath,
                        FileName = item.LocalizedString.Name,
                        ExePath = item.IconPath,
                        RunPath = item.ExecutablePath,
                        Score = item.Score,
                        ProgramType = ProgramTypeEnum.ControlPanel
                    };
                    resultRaw.Add(result);
                }
            }
            // A query cancelled during scanning returns an empty list rather than partial results.
            if (token.IsCancellationRequested)
            {
                return sortList;
            }
            // Sorts by score, breaks ties by FilePath descending, then drops duplicates with
            // Comparint. Distinct keeps the first item of each group it meets, which after the
            // sort is the highest-scoring one. Example: two entries with the same name and ExePath
            // scoring 70 and 50 leave only the 70.
            sortList = resultRaw.AsParallel().OrderByDescending(r => r.Score).ThenByDescending(r=> r.FilePath.ToString()).ToList().Distinct(new Comparint()).ToList();

            Logger.Debug($"ProgramInfo plugin in sortList count:{sortList.Count()}");

            return sortList;
        }

        /// <summary>
        /// Treats two results as the same program when both FileName and ExePath match; a null on
        /// either side never matches.
        /// </summary>
        public class Comparint : IEqualityComparer<ProgramInfo>
        {

            public bool Equals(ProgramInfo x, ProgramInfo y)
            {
                if (x == null || y == null)
                    return false;
                return string.Equals(x.FileName, y.FileName) && string.Equals(x.ExePath, y.ExePath);

            }

            /// <summary>
            /// Hashes on ExePath alone, which stays consistent with Equals because equal items
            /// share ExePath.
            /// </summary>
            public int GetHashCode(ProgramInfo obj)
            {
                return obj.ExePath.GetHashCode();
            }
        }

        /// <summary>
        /// Handles each change of the typed text. Empty text only hides the action grid and leaves
        /// the old results. Otherwise the previous results, top view and previews are cleared, the
        /// list scrolls to the top and the search starts on a worker task.
        /// </summary>
        public void KeywodsChanged(string keywords, int seqId)
        {
            if (String.IsNullOrEmpty(keywords))
            {
                programGrid.Visibility = Visibility.Collapsed;
                return;
            }
            Logger.Debug("Program KeywodsChanged, keyword:" + keywords);
            programGrid.Visibility = Visibility.Collapsed;

            if (!initFinished)
            {
                Logger.Error("Program init not finished, return");
                return;
            }
            // Recorded before the search starts, so the results of any slower earlier search are
            // discarded when they arrive.
            latestSeqId = seqId;
            IsShowLoading = true;
            SearchRet.Clear();
            TopView.HitCount = 0;
            (TopView as ProgramTopView).ClearItems();
            previewPresenter.Visibility = Visibility.Collapsed;
            PreviewContent.UnLoadPreview();
            PreviewView.UnLoadPreview();
            ScrollInit();

            Task.Factory.StartNew(() =>
            {
                GetResultDataAsync(keywords, seqId);
            });
        }

        /// <summary>
        /// Normalizes spacing and runs Query on the calling worker thread, then posts the UI update
        /// to the Dispatcher.
        /// </summary>
        private void GetResultDataAsync(string keywords, int seqId)
        {
            // Collapses runs of spaces and trims the ends: "  foo   bar " becomes "foo bar".
            string filterKeywords = string.Join(termSeparator, keywords.Split(new string[] { termSeparator }, System.StringSplitOptions.RemoveEmptyEntries));
            var list = Query(filterKeywords, seqId);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A newer search has begun since this one started, so its results are dropped.
                if (seqId != latestSeqId)
                {
                    return;
                }
                foreach (var info in list)
                {
                    // Icons are wrapped in Lazy so each one is built only when first read, which
                    // keeps this loop cheap. A UWP icon failure is logged and replaced by the
                    // error image.
                    if (info.ProgramType == ProgramTypeEnum.UWP)
                    {
                        info.ImageIcon = new Lazy<ImageSource>(() =>
                        {
                            try
                            {
                                return info.Icon();
                            }
                            catch (Exception e)
                            {
                                Logger.Error("UWP ProgramInfo info in sortList error message:" + e.Message);
                                return ImageLoader.GetErrorImage();
                            }
                        });
                    }
                    else
                    {
                        info.ImageIcon = new Lazy<ImageSource>(() =>{
                            return info.SetImage(info.FilePath);
                        });
                    }
                    // Halves the score before display: 80 becomes 80 / 10 × 5 = 40.
                    info.Score = info.Score / 10f * 5;
                    info.Type = PluginType.SoftWareAndSetting;
                    SearchRet.Add(info);
                    // At most 30 results are shown.
                    if (SearchRet.Count >= 30)
                    {
                        break;
                    }
                }
                // With loading off, exactly one of the no-data and has-result states holds.
                IsShowLoading = false;
                IsShowNoData = SearchRet.Count == 0;
                HasResult = SearchRet.Count != 0;
                previewPresenter.Visibility = HasResult ? Visibility.Visible : Visibility.Collapsed;
                TopView.HitCount = SearchRet.Count;
                (TopView as ProgramTopView).Items = SearchRet.Take(TopCount);
                PluginQueryFinished?.Invoke(this, seqId);
                if (SearchRet.Count > 0)
                {
                    HWDataReporter.ReportTypeDisplayExposureTimes("apps");
                }
            }));
        }
        /// <summary>
        /// Scrolls the list back to the top. The ListView's first visual child is expected to be a
        /// Decorator wrapping its ScrollViewer. Before the template is applied there are no
        /// children, and nothing happens.
        /// </summary>
        public void ScrollInit()
        {

            if (VisualTreeHelper.GetChildrenCount(ProgramListView) > 0)
            {
                Decorator border = VisualTreeHelper.GetChild(ProgramListView, 0) as Decorator;
                if (border != null)
                {
                    (border.Child as ScrollViewer).ScrollToVerticalOffset(0);
                }
            }
        }
        public void UnInitialize()
        {

        }

        /// <summary>
        /// Stores the selection in opencontext and SelectIndex for the action buttons and shows
        /// them. The preview is loaded even when the selection is null.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ProgramListView.SelectedItem != null)
            {
                //选中item事件
                programGrid.Visibility = Visibility.Visible;
                opencontext = ProgramListView.SelectedItem as ProgramInfo;
                SelectIndex = ProgramListView.SelectedIndex;
            }


            //文件预览
            var selectItem = (sender as ListView).SelectedItem as BaseFileInfo;
            PreviewContent.LoadPreview(selectItem);
        }

        /// <summary>
        /// Opens the double-clicked item taken from its DataContext, not from the list selection.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RelayCommand.OpenFile((sender as ListViewItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "click", "apps", "");


        }

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.OpenFile((sender as MenuItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open", "apps", "");
        }

        /// <summary>
        /// Starts rundll32 with shell32's OpenAs_RunDLL and the file path appended to the
        /// arguments, which brings up the system's open-with chooser.
        /// </summary>
        private void OpenMode_Click(object sender, RoutedEventArgs e)
        {
            var dataBack = (sender as MenuItem)?.DataContext as ProgramInfo;
            Process process = new Process();
            process.StartInfo.FileName = "rundll32.exe";
            process.StartInfo.Arguments = @"shell32.dll, OpenAs_RunDLL " + dataBack.FilePath;
            process.Start();
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.OpenDirectory((sender as MenuItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open_location", "apps", "");
        }

        /// <summary>
        /// Uninstall is called with no item argument.
        /// </summary>
        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.Uninstall();
            HWDataReporter.ReportTypeShowAllActionTimes("local", "uninstall", "apps", "");
        }

        private void OpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.OpenFileAsAdmin((sender as MenuItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open_as_admin", "apps", "");

        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Cuts the text at the first comma, then drops everything up to and including the first
        /// colon. Example: "a:b,c" becomes "a:b" and then "b". With no colon, IndexOf gives -1 and
        /// Substring(0) keeps the whole part. The colon position is taken from the untruncated
        /// path.
        /// </summary>
        public static string SystemToolSetPath(string path)
        {
            int FoundCharIndex = path.IndexOf(',');
            string SubStr = path;
            if (FoundCharIndex >= 0)
                SubStr = path.Remove(FoundCharIndex);
            SubStr = SubStr.Substring(path.IndexOf(':') + 1);
            return SubStr;
        }

        /// <summary>
        /// Enter opens the focused item; auto-repeated key-down events are ignored, so holding
        /// Enter opens it once.
        /// </summary>
        private void ItemKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && !e.IsRepeat)
            {
                RelayCommand.OpenFile((sender as ListViewItem)?.DataContext as ProgramInfo);
                HWDataReporter.ReportTypeShowAllActionTimes("local", "keyboard_enter", "apps", "");
            }
        }

        /// <summary>
        /// Starts a drag when the left button is down, the press began on a list item and the
        /// pointer has moved any distance from startPoint. The press flag is cleared after every
        /// move, so later moves in the same press start no further drag. Any exception is logged
        /// and swallowed.
        /// </summary>
        private void ItemMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender != null && sender is ListViewItem)
                {
                    var mousePos = e.GetPosition(sender as ListViewItem);
                    var diff = Helper.GetDistance(startPoint, mousePos);

                    if (e.LeftButton == MouseButtonState.Pressed && isDragAndDropPressed && diff > 0)
                    {
                        RelayCommand.Drag(sender, e);
                    }
                }
                isDragAndDropPressed = false;
            }
            catch (Exception)
            {
                Logger.Error("dragAndDrop exception");
            }
        }


        /// <summary>
        /// Releasing the button ends any pending drag and shows the action grid.
        /// </summary>
        private void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragAndDropPressed = false;
            programGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Records the press position and marks a possible drag. It also makes the pressed item the
        /// target of the action buttons before the selection changes.
        /// </summary>
        private void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is ListViewItem)
            {
                startPoint = e.GetPosition(sender as ListViewItem);
            }
            isDragAndDropPressed = true;
            opencontext = (sender as ListViewItem)?.DataContext as ProgramInfo;
        }

        /// <summary>
        /// The action buttons act on opencontext, the last selected or pressed item; a SelectIndex
        /// of -1 is reported as 0.
        /// </summary>
        private void Btn_Open_Click(object sender, RoutedEventArgs e)
        {
            int index = SelectIndex == -1 ? 0 : SelectIndex;
            RelayCommand.OpenFile(opencontext);
            HWDataReporter.ReportTypeShowAllActionTimes("open", "click", "apps", index.ToString());
        }

        private void Btn_OpenMode_Click(object sender, RoutedEventArgs e)
        {
            int index = SelectIndex == -1 ? 0 : SelectIndex;
            Process process = new Process();
            process.StartInfo.FileName = "rundll32.exe";
            process.StartInfo.Arguments = @"shell32.dll, OpenAs_RunDLL " + opencontext.FilePath;
            process.Start();
            HWDataReporter.ReportTypeShowAllActionTimes("open_type", "click", "apps", index.ToString());
        }

        /// <summary>
        /// Control-panel results have no file folder, so OpenDirectory is called without a path for
        /// them.
        /// </summary>
        private void Btn_OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            int index = SelectIndex == -1 ? 0 : SelectIndex;
            if (opencontext.ProgramType == ProgramTypeEnum.ControlPanel)
            {
                RelayCommand.OpenDirectory();
            }
            else
            {
                RelayCommand.OpenDirectory(opencontext.FilePath);
            }
            HWDataReporter.ReportTypeShowAllActionTimes("open_path", "click", "apps", index.ToString());
        }

        private void Btn_OpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            int index = SelectIndex == -1 ? 0 : SelectIndex;
            RelayCommand.OpenFileAsAdmin(opencontext);
            HWDataReporter.ReportTypeShowAllActionTimes("admin_run", "click", "apps", index.ToString());
        }

        private void Btn_Uninstall_Click(object sender, RoutedEventArgs e)
        {
            int index = SelectIndex == -1 ? 0 : SelectIndex;
            RelayCommand.Uninstall();
            HWDataReporter.ReportTypeShowAllActionTimes("uninstall", "click", "apps", index.ToString());
        }

        /// <summary>
        /// Sizes the tooltip to its localized text plus tolMargin and shifts it left by half the
        /// extra width, which centres it on the button. Example: text 60 wide and a button 30 wide
        /// give width 100 and offset -(100 - 30) / 2 = -35.
        /// </summary>
        private void Btn_Open_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                var formattedText = new FormattedText(
                                    this.XmlProvider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_OPEN']").InnerText,
                                    CultureInfo.InvariantCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(this.OpenFileTip.FontFamily, this.OpenFileTip.FontStyle, this.OpenFileTip.FontWeight, this.OpenFileTip.FontStretch),
                                    this.OpenFileTip.FontSize,
                                    Brushes.Black
                                );
                double leftMargin = - (formattedText.Width + tolMargin - btn_Open.Width) / 2;
                // Set tool tip size
                this.OpenFileTip.Width = formattedText.Width + tolMargin;
                // Set tool tip offset
                this.OpenFileTip.HorizontalOffset = leftMargin;
            }
            catch (Exception ex)
            {
                FenlaNor.Infrastructure.Helper.Logger.Error("Btn_Open_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Same centring as Btn_Open_ToolTipOpening, using the open-path string and button.
        /// </summary>
        private void Btn_OpenUrl_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                var formattedText = new FormattedText(
                                    this.XmlProvider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_OPEN_PATH']").InnerText,
                                    CultureInfo.InvariantCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(this.OpenUrlToolTip.FontFamily, this.OpenUrlToolTip.FontStyle, this.OpenUrlToolTip.FontWeight, this.OpenUrlToolTip.FontStretch),
                                    this.OpenUrlToolTip.FontSize,
                                    Brushes.Black
                                );
                double leftMargin = -(formattedText.Width + tolMargin - btn_OpenUrl.Width) / 2;
                // Set tool tip size
                this.OpenUrlToolTip.Width = formattedText.Width + tolMargin;
                // Set tool tip offset
                this.OpenUrlToolTip.HorizontalOffset = leftMargin;
            }
            catch (Exception ex)
            {
                FenlaNor.Infrastructure.Helper.Logger.Error("Btn_OpenUrl_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Same centring as Btn_Open_ToolTipOpening, using the run-as-admin string and button.
        /// </summary>
        private void Btn_OpenAsAdmin_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                var formattedText = new FormattedText(
                                    this.XmlProvider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_OPEN_AS_ADMIN']").InnerText,
                                    CultureInfo.InvariantCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(this.OpenAsAdminTip.FontFamily, this.OpenAsAdminTip.FontStyle, this.OpenAsAdminTip.FontWeight, this.OpenAsAdminTip.FontStretch),
                                    this.OpenAsAdminTip.FontSize,
                                    Brushes.Black
                                );
                double leftMargin = -(formattedText.Width + tolMargin - btn_OpenAsAdmin.Width) / 2;
                // Set tool tip size
                this.OpenAsAdminTip.Width = formattedText.Width + tolMargin;
                // Set tool tip offset
                this.OpenAsAdminTip.HorizontalOffset = leftMargin;
            }
            catch (Exception ex)
            {
                FenlaNor.Infrastructure.Helper.Logger.Error("Btn_OpenAsAdmin_ToolTipOpening error:" + ex.Message);
            }
        }

        /// <summary>
        /// Same centring as Btn_Open_ToolTipOpening, using the uninstall string and button.
        /// </summary>
        private void Btn_Uninstall_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                var formattedText = new FormattedText(
                                    this.XmlProvider.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_UNINSTALL']").InnerText,
                                    CultureInfo.InvariantCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(this.UninstallTip.FontFamily, this.UninstallTip.FontStyle, this.UninstallTip.FontWeight, this.UninstallTip.FontStretch),
                                    this.UninstallTip.FontSize,
                                    Brushes.Black
                                );
                double leftMargin = -(formattedText.Width + tolMargin - btn_Uninstall.Width) / 2;
                // Set tool tip size
                this.UninstallTip.Width = formattedText.Width + tolMargin;
                // Set tool tip offset
                this.UninstallTip.HorizontalOffset = leftMargin;
            }
            catch (Exception ex)
            {
                FenlaNor.Infrastructure.Helper.Logger.Error("Btn_Uninstall_ToolTipOpening error:" + ex.Message);
            }
        }
        /// <summary>
        /// During a drag started from this view, Copy or Move keeps the system cursors and any
        /// other effect shows the no-entry cursor. Marking the event handled keeps that cursor
        /// choice in force.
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
            else
            {
                Mouse.SetCursor(Cursors.No);
            }
            e.Handled = true;

        }

        private void Grid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {

        }
    }
}
