using DalleDex.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Threading;
using TransferStation.Models;

namespace DalleDex
{
    /// <summary>
    /// The station window: the dropped and received items, the transfers, the devices to send to. It opens
    /// the history store and the native IPC when created and closes them with itself.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static MainWindow instance;

        public static double LOAD_TIME = 200;
        private const int TOAST_TIME = 3;
        private const int TUCK_TIME = 1;

        public static Thickness WINDOWGRIDCONTENTMARGIN = new Thickness(0, 0, 0, 48);
        public static Thickness WINDOWGRIDCONTENTCHECKEDMARGIN = new Thickness(0);
        public static Thickness FLOATEGRIDCONTENTMARGIN = new Thickness(0);

        public double NORMALHEIGHT = 280;
        public bool isDrag;
        public bool isDragMoreDouble;
        public bool isCanHide;
        public double currentDpi = 1;
        public System.Drawing.Rectangle mainWindowFloatAtScreen;
        public Screen mainWindowAtScreen;
        public DispatcherTimer TuckTimerMainWindowLocation;
        private DispatcherTimer toastTimer;

        public static MainWindow GetInstance()
        {
            if (instance == null)
            {
                instance = new MainWindow();
            }
            return instance;
        }

        private MainWindow()
        {
            InitializeComponent();
            DataContext = MainControl.Instance();
            mainWindowAtScreen = MouseAtScreen();
            mainWindowFloatAtScreen = mainWindowAtScreen.Bounds;
            TuckTimerMainWindowLocation = new DispatcherTimer { Interval = TimeSpan.FromSeconds(TUCK_TIME) };
            TuckTimerMainWindowLocation.Tick += TuckTimerTick;
            toastTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(TOAST_TIME) };
            toastTimer.Tick += (s, e) =>
            {
                toastTimer.Stop();
                toastText.Visibility = Visibility.Collapsed;
            };

            ContentSaveHelper.GetInstance().Init();
            IPCHelper.GetInstance().OnRecvWndShowEvent += OnRecvWndShow;
            IPCHelper.GetInstance().OnRecvWndShowFileEvent += OnRecvWndShowFile;
            IPCHelper.GetInstance().StartMonitor();
            DataReporter.GetInstance().Init();
            DataReporter.GetInstance().ReportStartup();
            MouseHookTools.StartMouseHook();
        }

        /// <summary>
        /// isIpcShow: the window was opened on the message centre's request, which is told once it shows.
        /// </summary>
        public void ShowIpcWindow(bool isIpcShow)
        {
            Show();
            Activate();
            isCanHide = true;
            if (MainControl.Instance().IsFloatingState)
            {
                TuckTimerMainWindowLocation.Start();
            }
            if (isIpcShow)
            {
                IPCHelper.GetInstance().ShowEnd();
            }
        }

        /// <summary>
        /// The message centre asks for the window; it is answered with WndShowFinsh once shown.
        /// </summary>
        private void OnRecvWndShow(int flag)
        {
            Dispatcher.BeginInvoke(new Action(() => ShowIpcWindow(true)));
        }

        /// <summary>
        /// A file shared to the station from outside is added as a quick share.
        /// </summary>
        private void OnRecvWndShowFile(string fileName)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowIpcWindow(true);
                DragEventControl.GetInstance().SetQuickAccessData(new List<CommonFileInfo>
                {
                    new CommonFileInfo
                    {
                        FileType = FileTypeEnum.DOC,
                        FileName = Path.GetFileName(fileName),
                        FilePath = fileName,
                        FileSize = CommonTools.GetFileSize(fileName, false)
                    }
                });
            }));
        }

        /// <summary>
        /// Shows the tip for a few seconds; an empty tip shows nothing. May be called from any thread.
        /// </summary>
        public void ShowToastTip(string tip)
        {
            if (string.IsNullOrEmpty(tip))
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                toastText.Text = tip;
                toastText.Visibility = Visibility.Visible;
                toastTimer.Stop();
                toastTimer.Start();
            }));
        }

        public void SetCirculationEnabled()
        {
            CirculationPopup.IsEnabled = !MainControl.Instance().IsTransfering;
        }

        public void SetScrollToTopOrDown(bool isTop)
        {
            if (isTop)
            {
                scrollViewer.ScrollToHome();
            }
            else
            {
                scrollViewer.ScrollToEnd();
            }
        }

        public void ScrollViewerToTop()
        {
            scrollViewer.ScrollToHome();
        }

        public Screen MouseAtScreen()
        {
            return Screen.FromPoint(Control.MousePosition);
        }

        /// <summary>
        /// After a resolution or DPI change the window is moved back inside the screen the mouse is on.
        /// </summary>
        public void ResetLocationAndSize(double dpi)
        {
            currentDpi = dpi;
            mainWindowAtScreen = MouseAtScreen();
            mainWindowFloatAtScreen = mainWindowAtScreen.Bounds;
            double screenLeft = mainWindowFloatAtScreen.X / currentDpi;
            double screenRight = (mainWindowFloatAtScreen.X + mainWindowFloatAtScreen.Width) / currentDpi;
            Left = Math.Max(screenLeft, Math.Min(Left, screenRight - Width));
            MinWindow.GetInstance().SetLocation();
        }

        /// <summary>
        /// In the floating state the window tucks into the small tab once the mouse has left it and no drag
        /// or device choice is under way; the tab shows it again.
        /// </summary>
        private void TuckTimerTick(object sender, EventArgs e)
        {
            if (!MainControl.Instance().IsFloatingState || !isCanHide || IsMouseOver || isDrag
                || GlobalStateManager.GetInstance().IsFileDraggingOut || CirculationPopup.IsOpen)
            {
                return;
            }
            TuckTimerMainWindowLocation.Stop();
            isCanHide = false;
            Hide();
            MinWindow.GetInstance().SetLocation();
            MinWindow.GetInstance().Show();
        }

        private void MainArea_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            DragEventControl.GetInstance().DragEnter(e);
        }

        private void MainArea_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            DragEventControl.GetInstance().DragOver(e);
        }

        private void MainArea_Drop(object sender, System.Windows.DragEventArgs e)
        {
            ShowToastTip(DragEventControl.GetInstance().Drop(OperationType.DRAGIN));
            ScrollViewerToTop();
        }

        private void History_Click(object sender, RoutedEventArgs e)
        {
            if (MainControl.Instance().IsOpenHistory)
            {
                MainControl.Instance().CloseHistoryInfo();
            }
            else
            {
                MainControl.Instance().GetHistoryInfo();
                DataReporter.GetInstance().buttonClickNumModel.History++;
            }
        }

        private void DeleteSelected_Click(object sender, RoutedEventArgs e)
        {
            MainControl.Instance().DeleteSelectedItem();
            DataReporter.GetInstance().buttonClickNumModel.DeleteSelected++;
        }

        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            MainControl.Instance().DeleteAllItem();
            DataReporter.GetInstance().buttonClickNumModel.DeleteAll++;
        }

        /// <summary>
        /// A device picked in the send popup gets what the tile's send button chose (circulationList). The
        /// SEND tile is added before the message goes out, because the progress the file service reports
        /// back updates the first SEND tile; sending stays off until that tile is closed.
        /// </summary>
        private void Device_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DeviceModel device = (DeviceModel)((FrameworkElement)sender).DataContext;
            List<CommonFileInfo> files = MainControl.Instance().circulationList;
            List<string> paths = files.Select(info => info.FilePath).ToList();
            CirculationPopup.IsOpen = false;
            MainControl.Instance().IsTransfering = true;
            SetCirculationEnabled();
            MainControl.Instance().TransferItem.Add(new Items.TransferView(Items.TransferState.SEND, device.DeviceName,
                CommonTools.GetFilesSize(paths), files.Count));
            MainControl.Instance().TransferVisibility = Visibility.Visible;
            SetScrollToTopOrDown(true);
            IPCHelper.GetInstance().SendFilesToDevice(paths, files[0].FileType, device.DeviceId);
        }

        public void Window_Closed(object sender, EventArgs e)
        {
            MouseHookTools.StopMouseHook();
            DataReporter.GetInstance().ReportAll();
            IPCHelper.GetInstance().StopMonitor();
            ContentSaveHelper.GetInstance().UnInit();
            MainControl.Instance().Uninit();
            IPCHelper.GetInstance().WindowClose();
            System.Windows.Application.Current.Shutdown();
        }
    }
}
