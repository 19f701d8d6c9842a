/*
 * Shows a preview pane for a selected program search result. LoadPreview takes the item, maps its
 * executable name through two lookup tables, fetches that program's recent files and loads an icon
 * for each, then builds a new ProgramPreviewControlViewModel that replaces the DataContext. The
 * view model's commands open the program, a recent file or its folder, or run it elevated, and
 * pick the target by program type: portable programs use RunPath, UWP apps use ProgramID or the
 * UWP folder helper, and other types use ProgramPath. The location label is a format string read
 * from the "Lan" XML resource in the constructor. UnLoadPreview, like setting SelectedItem to
 * null, switches the pane to its no-preview panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FenlaNor;
using FenlaNor.Infrastructure.Helper;
using FenlaNor.Infrastructure.Image;
using DFSSearchPluginCommonModle;
using ProgramType = FenlaNor.ProgramType;

namespace DFSSearchProgramPlugin
{
    /// <summary>
    /// ProgramPreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgramPreviewView : UserControl, IPreviewView, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged. CallerMemberName fills in the calling member's name when no name
        /// is passed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private ProgramInfo selectedItem;
        /// <summary>
        /// Source of the recent-file lists; GetRecentFile queries it once for each executable name.
        /// </summary>
        private Recent recent = new Recent();

        /// <summary>
        /// This table is used only when the item's file name equals its executable name. A matching
        /// key is replaced by its value before the recent-file query.
        /// </summary>
        private static Dictionary<string, string> programFileTypeDic = new Dictionary<string, string>
        {
            { "excel.exe", ""},
            { "powerpnt.exe", ""},
            { "winword.exe", ""},
        };

        /// <summary>
        /// This table is tried when the first one does not apply. It replaces a key with the paired
        /// executable name, so "pptico.exe" becomes "powerpnt.exe" and recent files are queried
        /// under that name.
        /// </summary>
        private static Dictionary<string, string> programFileType = new Dictionary<string, string>
        {
            { "xlicons.exe", "excel.exe"},
            { "pptico.exe", "powerpnt.exe"},
            { "wordicon.exe", "winword.exe"},
        };
        public ProgramPreviewView()
        {
            InitializeComponent();
            // Looks up the XmlDataProvider registered as "Lan". The as-cast yields null if the
            // resource has another type, and the next line then throws.
            var countryDicionary = Application.Current.FindResource("Lan") as System.Windows.Data.XmlDataProvider;
            // The text read here is the format string for TbFilePath, and the resolved program
            // path is its first argument.
            location = countryDicionary.Document.SelectSingleNode("resources/string[@name='IDS_DFSSEARCH_LOCATION']").InnerText;
            // Gives the bindings a target before the first LoadPreview replaces this view model.
            DataContext = new ProgramPreviewControlViewModel();
        }

        public string PluginName { get; set; }
        public bool IsPreviewVisible { get; set; }
        public ProgramInfo SelectedItem
        {
            get
            {
                return selectedItem;
            }

            // A null value shows NoPreviewPanel and any ProgramInfo collapses it. The change
            // notification is raised even when the value is the same.
            set
            {
                selectedItem = value;
                if (selectedItem == null)
                {
                    NoPreviewPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    NoPreviewPanel.Visibility = Visibility.Collapsed;
                }
                NotifyPropertyChanged("SelectedItem");
            }
        }

        public int Category { get; set; }

        private string location { get; set; }

        public void Hide()
        {
            Visibility = Visibility.Hidden;
            IsPreviewVisible = false;
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            IsPreviewVisible = true;
        }

        public void LoadPreview(BaseFileInfo item)
        {
            if (item == null)
            {
                this.UnLoadPreview();
                return;
            }
            ContentPanel.Visibility = Visibility.Visible;

            SelectedItem = item as ProgramInfo;
            var fileType = FileTypeEnum.OTHER_TYPE;
            List<FileOpen> recentFilePath = new List<FileOpen>();
            ProgramInfo programInfo = SelectedItem;

            string path = null;
            // Both names are lower-cased, which matches the lower-case keys of the two lookup
            // tables.
            string filePath = System.IO.Path.GetFileName(programInfo.FilePath).ToLower();
            string exePath = System.IO.Path.GetFileName(programInfo.ExePath).ToLower();
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.UWP)
            {
                // UWP apps are looked up by their ProgramID instead of an executable file name.
                exePath = programInfo.ProgramID.ToLower();
            }
            // For example, exePath "xlicons.exe" is not a key of the first table, so the second
            // table maps it to "excel.exe".
            if (programFileTypeDic.Keys.Contains(exePath) && filePath == exePath)
            {
                exePath = programFileTypeDic[exePath];
            }          
            else if (programFileType.Keys.Contains(exePath))
            {
                exePath = programFileType[exePath];
            }
            // Blocks until the recent-file lookup finishes. Each returned path becomes a FileOpen
            // row.
            var recentFile = GetRecentFile(exePath);
            foreach (var f in recentFile)
            {
                ImageSource imageSource;
                // A path whose icon fails to load still gets a row, shown with the loader's error
                // image.
                try
                {
                    imageSource = FenlaNor.Infrastructure.Image.ImageLoader.Load(f);
                }
                catch
                {
                    imageSource = FenlaNor.Infrastructure.Image.ImageLoader.GetErrorImage();
                }
                var element = new FileOpen
                {
                    FileName = System.IO.Path.GetFileName(f),
                    Icon = imageSource,
                    FullFileName = f,
                };
                if (!recentFilePath.Contains(element))
                {
                    recentFilePath.Add(element);
                }
            }

            Logger.Debug($"Recent file: {exePath}, counts: {recentFilePath.Count}");

            // The label's path depends on the type. UWP shows FilePath unchanged, NORMAL shows the
            // parent folder of FilePath, and any other type resolves FilePath through
            // SystemToolSetPath and then expands environment variables such as %SystemRoot%.
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.UWP)
            {
                path = programInfo.FilePath;
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.NORMAL)
            {
                path = System.IO.Directory.GetParent(programInfo.FilePath).FullName;
            }
            else
            {
                path = System.Environment.ExpandEnvironmentVariables(ProgramPluginView.SystemToolSetPath(programInfo.FilePath));
            }
            TbFilePath.Text = string.Format(location, path);

            // A new view model replaces the old one on every load, so the bindings pick up all
            // values at once. fileType is still OTHER_TYPE at this point.
            this.DataContext = new ProgramPreviewControlViewModel()
            {
                ProgramType = programInfo.ProgramType,
                ProgramIcon = programInfo.ImageIcon,
                ProgramName = programInfo.FileName,
                ProgramPath = programInfo.FilePath,
                ProgramID = programInfo.ProgramID,
                FileType = fileType,
                LatestUseList = recentFilePath,
                IsShowLatestUse = recentFilePath.Count > 0 ? Visibility.Visible : Visibility.Collapsed,
            };

            // Only portable programs get a RunPath. For that type, OpenCommand and RunasCommand
            // read RunPath instead of ProgramPath.
            if ((this.DataContext as ProgramPreviewControlViewModel).ProgramType == ProgramType.ProgramTypeEnum.PORTABLE)
            {
                (this.DataContext as ProgramPreviewControlViewModel).RunPath = programInfo.RunPath;
            }

            HWDataReporter.ReportTypeShowAllActionTimes("local", "click", "apps", "");
        }
        

        /// <summary>
        /// Hides the content while keeping the control itself visible. Clearing the selection then
        /// makes NoPreviewPanel appear.
        /// </summary>
        public void UnLoadPreview()
        {
            ContentPanel.Visibility = Visibility.Hidden;

            Show();
            SelectedItem = null;
        }

        /// <summary>
        /// Runs the Recent query on a thread-pool thread and waits for it, so the caller gets the
        /// finished list. An exception thrown in the query comes out of Wait as an
        /// AggregateException.
        /// </summary>
        public List<string> GetRecentFile(string programName)
        {
            List<string> recentFile = new List<string>();
            Task.Run(() =>
            {
                recentFile = recent.GetRecentTypeFile(programName);
            }).Wait();
            return recentFile;
        }

    }

    /// <summary>
    /// Holds the bound data for one preview. Its commands capture this instance and read
    /// ProgramType, RunPath, ProgramID and ProgramPath when they run, so values set after
    /// construction are the ones used.
    /// </summary>
    public class ProgramPreviewControlViewModel
    {
        public ProgramType.ProgramTypeEnum ProgramType { get; set; }
        public Lazy<ImageSource> ProgramIcon { get; set; }
        public string ProgramName { get; set; }
        public string ProgramPath { get; set; }

        public string ProgramID { get; set; }
        public List<FileOpen> LatestUseList { get; set; } = new List<FileOpen>();

        public FileTypeEnum FileType { get; set; }

        /// <summary>
        /// Collapsed by default. LoadPreview sets it to Visible when at least one recent file was
        /// found.
        /// </summary>
        public Visibility IsShowLatestUse { get; set; } = Visibility.Collapsed;

        public ProcessStartInfo RunPath { get; set; }

        public RelayCommand OpenCommand { get; set; }
        public RelayCommand OpenFileCommand { get; set; }
        public RelayCommand OpenDirectoryCommand { get; set; }
        public RelayCommand RunasCommand { get; set; }

        public ProgramPreviewControlViewModel()
        {
            OpenCommand = new RelayCommand(obj =>
            {
                if (this.ProgramType == FenlaNor.ProgramType.ProgramTypeEnum.PORTABLE)
                {
                    RelayCommand.OpenFile(this.RunPath);
                }
                else if (this.ProgramType == FenlaNor.ProgramType.ProgramTypeEnum.UWP)
                {
                    RelayCommand.Launch(this.ProgramID);
                }
                else
                {
                    RelayCommand.OpenFile(this.ProgramPath);
                }
                HWDataReporter.ReportTypeShowAllActionTimes("local", "open", "apps", "");
            });

            // The command parameter must be a FileOpen; the cast throws for any other object.
            OpenFileCommand = new RelayCommand(obj =>
            {
                RelayCommand.OpenFile(((FileOpen)obj).FullFileName);
                HWDataReporter.ReportTypeShowAllActionTimes("local", "open", "apps", "");
            });

            // Portable programs open the folder resolved by SystemToolSetPath, and UWP apps go
            // through the UWP-specific helper. Every other type passes ProgramPath directly.
            OpenDirectoryCommand = new RelayCommand(obj =>
            {
                if (this.ProgramType == FenlaNor.ProgramType.ProgramTypeEnum.PORTABLE)
                {
                    RelayCommand.OpenDirectory(ProgramPluginView.SystemToolSetPath(this.ProgramPath));
                }
                else if (this.ProgramType == FenlaNor.ProgramType.ProgramTypeEnum.UWP)
                {
                    RelayCommand.OpenDirectoryUWP(this.ProgramPath);
                }
                else
                {
                    RelayCommand.OpenDirectory(this.ProgramPath);
                }
                HWDataReporter.ReportTypeShowAllActionTimes("local", "open_location", "apps", "");
            });

            // There is no UWP branch here, so UWP items pass ProgramPath the same way normal
            // programs do.
            RunasCommand = new RelayCommand(obj =>
            {
                if (this.ProgramType == FenlaNor.ProgramType.ProgramTypeEnum.PORTABLE)
                {
                    RelayCommand.OpenFileAsAdmin(this.RunPath);
                }
                else
                {
                    RelayCommand.OpenFileAsAdmin(this.ProgramPath);
                }
                HWDataReporter.ReportTypeShowAllActionTimes("local", "open_as_admin", "apps", "");
            });
        }
    }

    /// <summary>
    /// One recent-file row: the display name, the icon, and the full path that OpenFileCommand
    /// opens.
    /// </summary>
    public class FileOpen
    {
        public string FileName { get; set; }
        public ImageSource Icon { get; set; }
        public string FullFileName { get; set; }
    }
}
