/*
 * Main settings window of the recorder: it lets the user pick a recording mode (screen only,
 * screen with camera, or camera only), audio sources, a camera device and a camera background,
 * then starts a local recording or, in phone start-up, waits for an address and starts a phone
 * screen stream. Device lists come from CommonTools.RecorderGetDevices, and the chosen devices are
 * written into the shared CommonTools.aMic, aSpeaker and aCamera fields, which GetDeviceStatus
 * checks again just before a start. The application property "recordstatus" records whether the
 * main window, the control bar or the thumbnail is active, and WndProc, HandleDisPlayChange and
 * ScreenRecordShutdown branch on it. InitParameters calls InitWindow on load, and together they
 * fill the device lists, timers, the static dpi and the screen size before the mode and size
 * helpers use them. Stop requests from timers, system events and worker threads are posted to the
 * dispatcher before they act.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using WeLook.Devices;
using WeLook.Common;
using WeLook.Views.SimpleControls;
using WeLook.Views;
using System.Threading;
using System.IO;
using System.Windows.Threading;
using System.ServiceProcess;
using System.Diagnostics;
using System.Windows.Interop;
using System.Globalization;

namespace WeLook.Views
{
    /// <summary>
    /// WeLook_UIMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WeLookUIMainWindow : Window
    {
#region 私有变量
        /// <summary>
        /// Values passed as the camera show status to SetCameraBkValue and SetCameraSetBackground;
        /// only the transparent background option uses BACK_GROUND_TRANSPARENT, and every other
        /// choice uses BACK_GROUND_OPAQUE.
        /// </summary>
        private const int BACK_GROUND_TRANSPARENT = 0;
        private const int BACK_GROUND_OPAQUE = 1;
        /// <summary>
        /// Shared border brushes: onBrush marks the selected mode or background tile and leaveBrush
        /// resets the others, so SettingScreenRecordingModel and SettingCameraBGModel leave at most
        /// one tile highlighted in each group.
        /// </summary>
        private static Brush onBrush = new SolidColorBrush(
            (Color)ColorConverter.ConvertFromString("#0A59F7"));
        private static Brush leaveBrush = new SolidColorBrush(
            (Color)ColorConverter.ConvertFromString("#1A000000"));

        /// <summary>
        /// Mirrors of the checkbox states used by the click handlers; selectMic and
        /// selectSystemVoice flip after each click, and selectCamera flips in CameraStatusChange.
        /// </summary>
        private bool selectMic = false;
        private bool selectSystemVoice = false;
        private bool selectCamera = false;
        /// <summary>
        /// Set when an enumeration returned at least one camera; it gates the camera modes and the
        /// camera flag that StartRecording passes to ScreenRecordControlBar.Init.
        /// </summary>
        private bool isSupportCamera = false;
        /// <summary>
        /// Mode currently shown; it starts as SCREEN and changes through
        /// SettingScreenRecordingModel or the restore in InitWindow.
        /// </summary>
        private ConstDefine.RecorderType currentModel = ConstDefine.RecorderType.SCREEN;
        private ConstDefine.Device nullDevice;
        /// <summary>
        /// These lists are fetched again when a drop-down opens and before each start, so a combo
        /// box index maps onto its list only until the next refresh.
        /// </summary>
        private List<ConstDefine.Device> micComboBoxArray;
        private List<ConstDefine.Device> speakerDevices;
        private List<ConstDefine.Device> cameraComboBoxArray;
        private string customPicturePath = "";
        /// <summary>
        /// Preset background images are resolved against the process's current directory when the
        /// type is first used, so a different working directory changes where beach.jpg, sky.jpg
        /// and office.jpg are looked up.
        /// </summary>
        private static string picturePath = System.IO.Directory.GetCurrentDirectory() + "\\res\\drawable\\welook\\";
        private string cameraBkImage = "";
        private int cameraShowStatus = BACK_GROUND_OPAQUE;
        private ConstDefine.BG_PICTURE_MODEL currentBGModel = ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL;
        private CameraVideo cameraWindow = null;
        /// <summary>
        /// Display scale factor (DPI divided by 96) and primary screen size in pixels; they are
        /// static, updated by InitWindow, WndProc and HandleDisPlayChange, and read by
        /// SetViewBoxSize and SetAdaptiveSize to turn pixels into device-independent units.
        /// </summary>
        public static double dpi = 0;
        /// <summary>
        /// Flags for the enabled sources; handed to ScreenRecordControlBar.Init, and
        /// StartPhoneRecording reads the speaker flag from it.
        /// </summary>
        private ConstDefine.DeviceSelect deviceSelect = new ConstDefine.DeviceSelect();
        public static long screenWidth = 0;
        public static long screenHeight = 0;
        /// <summary>
        /// Guards ScreenRecordShutdown so its body acts only for the first request, however many
        /// callers there are.
        /// </summary>
        private bool isStopping = false;
        private const double DISABLED_COMBOBOX_OPAICTY = 0.4;
        /// <summary>
        /// Height of the camera settings area in device-independent units, removed from the view
        /// box when only the screen is recorded.
        /// </summary>
        private const int cameraModelHeight = 160;
        /// <summary>
        /// Separate locks for the mic and camera drop-down refreshes, so each list and its combo
        /// box are rebuilt as one step.
        /// </summary>
        private object lockMic = new object();
        private object lockCamera = new object();
        /// <summary>
        /// Receives the persisted settings in InitWindow; SaveSetting writes a new record instead
        /// of this object.
        /// </summary>
        private ConstDefine.RecordSetting setting = new ConstDefine.RecordSetting();
        /// <summary>
        /// Design size of the window; SetAdaptiveSize shrinks it by singleReduction steps while
        /// keeping the same height-to-width ratio.
        /// </summary>
        private const int WND_HEIGHT = 696;
        private const int WND_WIDTH = 832;
        private const int singleReduction = 50;
        private string cameraSelectId = "";
        /// <summary>
        /// Shift that moves the high 16 bits of the WM_DISPLAYCHANGE lParam down to read the screen
        /// height.
        /// </summary>
        private const int VALUE_RIGHT_SHIFT = 16;
        private const int WELOOK_STOP_IMMEDIATELY = 2;
        /// <summary>
        /// Number of phoneIPRecvTick ticks so far, compared with RECV_IP_WAIT_TIME; phoneStop makes
        /// the phone stop callback act only once.
        /// </summary>
        private int waitIpTime = 0;
        private bool phoneStop = false;
        /// <summary>
        /// Windows message and session codes checked in WndProc: display mode change, DPI change,
        /// and session change with its lock and console-disconnect codes.
        /// </summary>
        private const int WM_DISPLAYCHANGE = 0x007E;
        private const int WM_DPIOCHANGED = 0x02E0;
        private const int WM_WTSSESSION_CHANGE = 0x02B1;
        private const int WTS_SESSION_LOCK = 7;
        private const int WTS_CONSOLE_DISCONNECT = 2;


        /// <summary>
        /// Bound as DataContext of the mic and camera combo boxes; their ComboBoxData collections
        /// hold only names, in the same order as micComboBoxArray and cameraComboBoxArray.
        /// </summary>
        private WeLook.Common.ViewModel micData = new Common.ViewModel();
        private WeLook.Common.ViewModel cameraData = new Common.ViewModel();
        /// <summary>
        /// Static lock that serializes mode switches from the tile handlers.
        /// </summary>
        private static object modelChangeLocker = new object();
        /// <summary>
        /// Current window size in device-independent units and its shrink ratio against the design
        /// size; a ratio of 1 means no shrink.
        /// </summary>
        private double wndHeight = WND_HEIGHT;
        private double wndWidth = WND_WIDTH;
        private double wndRatio = 1;
        /// <summary>
        /// Windows reports 96 DPI at 100% scaling, so dividing a DPI value by this gives the scale
        /// factor; ONR_HALF is the divisor used to center the window.
        /// </summary>
        private int SCALE_RATIO = 96;
        private int ONR_HALF = 2;
        /// <summary>
        /// Lock and pause used by Debounce to space out layout refreshes queued by display and DPI
        /// changes.
        /// </summary>
        private static object refreshUI = new object();
        private int REFRESH_UI_TIME = 1000;//ms
        /// <summary>
        /// phoneIPRecvTick limits how long a phone start waits for an address;
        /// weLookButtonClickTick enables the start button again CAMERA_LOAD_TIME seconds after a
        /// camera mode is chosen.
        /// </summary>
        private DispatcherTimer phoneIPRecvTick = new DispatcherTimer();
        private DispatcherTimer weLookButtonClickTick = new DispatcherTimer();
        /// <summary>
        /// With one-second ticks, RECV_IP_WAIT_TIME gives the phone about eight seconds to deliver
        /// an address; isRecvIp set to false makes the next tick shut down.
        /// </summary>
        private int RECV_IP_WAIT_TIME = 8;
        private bool isRecvIp = true;
        private int CAMERA_LOAD_TIME = 5;
        #endregion

        /// <summary>
        /// Plain wrappers; the click handlers flip them after they have updated the shared audio
        /// devices.
        /// </summary>
        public bool SelectMic
        {
            get => selectMic;
            set
            {
                selectMic = value;
            }
        }
        public bool SelectSystemVoice
        {
            get => selectSystemVoice;
            set
            {
                selectSystemVoice = value;
            }
        }


        public WeLookUIMainWindow()
        {
            Common.LogTools.LOGGER_WARN("WeLookUIMainWindow Init Wnd start");
            InitializeComponent();
            Common.LogTools.LOGGER_WARN("WeLookUIMainWindow Init Wnd end");
            // The label is upper-cased with the culture of the configured UI language, and the
            // false argument ignores user overrides, so casing follows the UI language rather than
            // the machine's settings.
            weLookStart.Text = LanguageTools.GetResourceValue("IDS_WELOOK_START")
                .ToString().ToUpper(new CultureInfo(LanguageTools.GetLanguage(), false));
        }

        /// <summary>
        /// Fits the window to the working area first, then centers it on the primary screen in
        /// device-independent units: for a 1920 pixel wide screen at dpi 1.25 and wndWidth 832,
        /// Left = (1536 − 832) / 2 = 352.
        /// </summary>
        public void SetViewBoxSize()
        {
            SetAdaptiveSize();
            Left = (screenWidth / dpi - wndWidth) / ONR_HALF;
            Top = (screenHeight / dpi - wndHeight) / ONR_HALF;
            LogTools.LOGGER_DEBUG("Left:" + Left + " top:" + Top + " screenWidth:" + screenWidth);
            LogTools.LOGGER_DEBUG("dpi:" + dpi + " viewBoxW:" + wndWidth);
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Fills the device lists and restores the settings, then marks the main window as the
            // active state, which WndProc and HandleDisPlayChange read to pick their reaction.
            InitParameters();
            Application.Current.Properties["recordstatus"] = ConstDefine.RecordStatus.MAIN_WINDOW_UI;
        }

        private void InitParameters()
        {
            Common.LogTools.LOGGER_WARN("InitParameters start");
            Title = LanguageTools.GetResourceValue("IDS_WELOOK_QUICKRECORD").ToString();
            // Mic and speaker lists are fetched in every start-up mode because GetRegistrySetting,
            // GetDeviceStatus and the audio toggles pick devices from them even when the combo
            // boxes are not filled.
            micComboBoxArray = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.MICS);
            speakerDevices = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.SPEAKERS);
            // Shared speaker and mic start cleared, so nothing is captured until a toggle or the
            // saved settings assign a device.
            WeLook.Common.CommonTools.aSpeaker = nullDevice;
            WeLook.Common.CommonTools.aMic = nullDevice;
            // Only -local start-up fills the mic and camera pickers; other modes go straight on to
            // InitWindow.
            if (((string)Application.Current.Properties["start_up_mode"]) ==
                "-local")
            {
                micComboBox.DataContext = this.micData;
                this.micData.ComboBoxData.Clear();
                // A null list means enumeration gave nothing back; the combo box then holds one
                // message entry instead of device names, and its index maps to no device.
                if (micComboBoxArray != null)
                {
                    foreach (ConstDefine.Device device in micComboBoxArray)
                    {
                        micData.ComboBoxData.Add(new Common.ComboBoxData() { ComboBoxName = device.name });
                    }
                    WeLook.Common.CommonTools.aMic = nullDevice;
                }
                else
                {
                    micData.ComboBoxData.Clear();
                    micData.ComboBoxData.Add(new Common.ComboBoxData()
                    {
                        ComboBoxName = LanguageTools.GetResourceValue("IDS_WELOOK_NOMICROMSG").ToString()
                    });
                }
                // Index 0 is selected even when only the message entry exists;
                // MicComboBoxSelectionChanged ignores it while micComboBoxArray is null.
                micComboBox.SelectedIndex = 0;
                // Both audio boxes start unchecked here; InitWindow may check them from the saved
                // settings afterwards.
                VoiceSelect.IsChecked = false;
                MicSelect.IsChecked = false;

                cameraComboBox.DataContext = this.cameraData;
                cameraData.ComboBoxData.Clear();
                cameraComboBoxArray = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.CAMERAS);
                if (cameraComboBoxArray != null)
                {
                    foreach (ConstDefine.Device device in cameraComboBoxArray)
                    {
                        cameraData.ComboBoxData.Add(new Common.ComboBoxData() { ComboBoxName = device.name });
                    }

                    // An empty but non-null list leaves isSupportCamera at its previous value,
                    // which is false on first load.
                    if (cameraComboBoxArray.Count() > 0)
                    {
                        isSupportCamera = true;
                    }
                }
                else
                {
                    cameraData.ComboBoxData.Clear();
                    cameraData.ComboBoxData.Add(new Common.ComboBoxData()
                    {
                        ComboBoxName = LanguageTools.GetResourceValue("IDS_WELOOK_NOCAMERAMSG").ToString()
                    });
                    isSupportCamera = false;
                }
                WeLook.Common.CommonTools.aCamera = nullDevice;
                CameraSelect.IsChecked = false;
            }
            // InitWindow runs in every start-up mode, so timers, dpi and screen size are set up
            // even when the pickers are not.
            InitWindow();
            Common.LogTools.LOGGER_WARN("InitParameters end");
        }

        private void DragMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is called only while the left button is down, because WPF throws if it is
            // called without it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void WeLookClosedMouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            // Closing hides the camera preview first and then ends the application directly,
            // without the state checks in ScreenRecordShutdown.
            if (cameraWindow != null)
                cameraWindow.HideCameraVideo(true);
            Application.Current.Shutdown();
        }

        private void ScreenCameraModelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both camera tiles go through CameraModelChange, which holds modelChangeLocker and
            // performs the camera availability check.
            CameraModelChange(ConstDefine.RecorderType.SCREEN_AND_CAMERAS);
        }

        private void ScreenModelBorderMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Returning early when already in SCREEN avoids hiding the preview and clearing the
            // camera on repeated clicks.
            if (currentModel == ConstDefine.RecorderType.SCREEN)
                return;
            lock (modelChangeLocker)
            {
                LogTools.LOGGER_DEBUG("ScreenModelBorder");
                // This height is replaced inside SettingScreenRecordingModel, which subtracts
                // cameraModelHeight divided by wndRatio instead.
                rootViewBox.Height = wndHeight - cameraModelHeight;
                SettingScreenRecordingModel(ConstDefine.RecorderType.SCREEN);
                // After the call above currentModel is SCREEN, so the preview is hidden and the
                // shared camera cleared, and GetDeviceStatus and StartRecording then ignore the
                // camera.
                if (currentModel == ConstDefine.RecorderType.SCREEN && cameraWindow != null)
                {
                    cameraWindow.HideCameraVideo(true);
                    WeLook.Common.CommonTools.aCamera = nullDevice;
                }
            }
        }

        private bool CameraModelStatusChange()
        {
            // Cameras are enumerated again before support is judged, so one plugged in after load
            // counts; with none it shows a modal tip and returns false without changing the mode.
            RefreshCameraDevice();
            if (!isSupportCamera)
            {
                LogTools.LOGGER_DEBUG("Camera is not support");
                TipsView.GetInstance().SetTipText(LanguageTools.GetResourceValue("IDS_WELOOK_CAMERAUNAVAILABLE").ToString(), false);
                TipsView.GetInstance().ShowDialog();
                return false;
            }
            return true;
        }

        private void CameraModelChange(ConstDefine.RecorderType recordType)
        {
            // Whenever the preview window is missing or hidden, the start button is disabled and
            // its timer restarted, so a start is possible only after the timer fires or the camera
            // start callback runs SetCameraEnable. Switching between the two camera modes skips
            // the support check, because one of them was already accepted.
            lock (modelChangeLocker)
            {
                // The full height is applied first because both camera modes show the camera
                // settings area.
                rootViewBox.Height = wndHeight;

                if (recordType == ConstDefine.RecorderType.SCREEN_AND_CAMERAS)
                {
                    if (cameraWindow == null || cameraWindow.Visibility != Visibility.Visible)
                    {
                        // Stopping before Start restarts the countdown, so repeated clicks move
                        // the moment of re-enabling to CAMERA_LOAD_TIME seconds after the last
                        // click.
                        if (weLookButtonClickTick.IsEnabled)
                        {
                            weLookButtonClickTick.Stop();
                        }
                        weLookButton.IsEnabled = false;
                        weLookButton.Background = new SolidColorBrush(
                            (Color)ColorConverter.ConvertFromString("#9DBDFC"));
                        weLookButtonClickTick.Start();
                    }

                    // Clicking the current mode only refreshes the button lock and leaves the mode
                    // unchanged.
                    if (currentModel == recordType)
                        return;
                    LogTools.LOGGER_DEBUG("ScreenCameraModel");

                    {
                        // Leaving SCREEN requires a camera; the camera box is then checked and
                        // locked because both camera modes need it.
                        if (currentModel != ConstDefine.RecorderType.CAMERAS)
                        {
                            if (false == CameraModelStatusChange())//camera is not support
                            {
                                return;
                            }
                            CameraSelect.IsEnabled = false;
                            CameraSelect.IsChecked = true;
                        }
                        // The transparent background tile is offered only in screen-and-camera
                        // mode.
                        picOpticModelGrid.Visibility = Visibility.Visible;
                        SettingScreenRecordingModel(ConstDefine.RecorderType.SCREEN_AND_CAMERAS);
                    }
                }
                else if (recordType == ConstDefine.RecorderType.CAMERAS)
                {
                    if (cameraWindow == null || cameraWindow.Visibility != Visibility.Visible)
                    {
                        if (weLookButtonClickTick.IsEnabled)
                        {
                            weLookButtonClickTick.Stop();
                        }

                        weLookButton.IsEnabled = false;
                        weLookButton.Background = new SolidColorBrush(
                            (Color)ColorConverter.ConvertFromString("#9DBDFC"));
                        weLookButtonClickTick.Start();
                    }
                    if (currentModel == recordType)
                        return;
                    // Camera-only mode hides the transparent tile, so a transparent background is
                    // reset to none and sent to an open preview at once.
                    if (currentBGModel == ConstDefine.BG_PICTURE_MODEL.BG_PIC_OPTIC_MODEL)
                    {
                        SettingCameraBGModel(ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL);
                        cameraBkImage = "";
                        cameraShowStatus = BACK_GROUND_OPAQUE;
                        if (cameraWindow != null)
                        {
                            cameraWindow.SetCameraBkValue(cameraBkImage, cameraShowStatus, true);
                        }
                    }
                    LogTools.LOGGER_DEBUG("CameraModel");
                    {
                        if (currentModel != ConstDefine.RecorderType.SCREEN_AND_CAMERAS)
                        {
                            if (false == CameraModelStatusChange())//camera is not support
                            {
                                return;
                            }
                            CameraSelect.IsEnabled = false;
                            CameraSelect.IsChecked = true;
                        }
                        // Hiding this grid removes the transparent option from the background
                        // tiles in camera-only mode.
                        picOpticModelGrid.Visibility = Visibility.Collapsed;
                        SettingScreenRecordingModel(ConstDefine.RecorderType.CAMERAS);
                    }
                }
            }

        }

        private void CameraModelBorderMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CameraModelChange(ConstDefine.RecorderType.CAMERAS);
        }

        /// <summary>
        /// Applies a mode to the UI and to CommonTools.recorderType: all three mode borders are
        /// reset, the chosen one is highlighted, camera settings appear only for camera modes, and
        /// the view box is sized. In SCREEN the camera area is removed in scaled units: at wndRatio
        /// 1 the height is 696 − 160 = 536, and at wndRatio about 1.3165 (wndHeight 528.7) it is
        /// 528.7 − 121.5 = 407.2.
        /// </summary>
        private void SettingScreenRecordingModel(ConstDefine.RecorderType model)
        {
            WeLook.Common.CommonTools.recorderType = model;
            ScreenCameraModelBorder.BorderBrush = leaveBrush;
            ScreenModelBorder.BorderBrush = leaveBrush;
            CameraModelBorder.BorderBrush = leaveBrush;

            switch (model)
            {
                case ConstDefine.RecorderType.SCREEN_AND_CAMERAS:
                    ScreenCameraModelBorder.BorderBrush = onBrush;
                    welookCameraSetting.Visibility = Visibility.Visible;
                    WeLook.Common.CommonTools.recorderType = ConstDefine.RecorderType.SCREEN_AND_CAMERAS;
                    rootViewBox.Height = wndHeight;
                    break;
                case ConstDefine.RecorderType.SCREEN:
                    ScreenModelBorder.BorderBrush = onBrush;
                    welookCameraSetting.Visibility = Visibility.Collapsed;
                    WeLook.Common.CommonTools.recorderType = ConstDefine.RecorderType.SCREEN;
                    rootViewBox.Height = wndHeight - cameraModelHeight / wndRatio;
                    break;
                case ConstDefine.RecorderType.CAMERAS:
                    CameraModelBorder.BorderBrush = onBrush;
                    welookCameraSetting.Visibility = Visibility.Visible;
                    WeLook.Common.CommonTools.recorderType = ConstDefine.RecorderType.CAMERAS;
                    rootViewBox.Height = wndHeight;
                    break;
            }
            // currentModel is updated last, so code that compares against it before this call
            // still sees the previous mode.
            currentModel = model;
        }

        /// <summary>
        /// Highlights one background tile and stores the choice in currentBGModel; a value with no
        /// case leaves every tile plain but is still stored.
        /// </summary>
        private void SettingCameraBGModel(ConstDefine.BG_PICTURE_MODEL model)
        {
            noneModel.BorderBrush = leaveBrush;
            beachModel.BorderBrush = leaveBrush;
            skyModel.BorderBrush = leaveBrush;
            officeModel.BorderBrush = leaveBrush;
            picOpticModel.BorderBrush = leaveBrush;
            customModel.BorderBrush = leaveBrush;
            switch (model)
            {
                case ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL:
                    noneModel.BorderBrush = onBrush;
                    break;
                case ConstDefine.BG_PICTURE_MODEL.BG_BEACH_MODEL:
                    beachModel.BorderBrush = onBrush;
                    break;
                case ConstDefine.BG_PICTURE_MODEL.BG_SKY_MODEL:
                    skyModel.BorderBrush = onBrush;
                    break;
                case ConstDefine.BG_PICTURE_MODEL.BG_OFFICE_MODEL:
                    officeModel.BorderBrush = onBrush;
                    break;
                case ConstDefine.BG_PICTURE_MODEL.BG_PIC_OPTIC_MODEL:
                    picOpticModel.BorderBrush = onBrush;
                    break;
                case ConstDefine.BG_PICTURE_MODEL.BG_CUSTOM_MODEL:
                    customModel.BorderBrush = onBrush;
                    break;
                default:
                    break;
            }
            currentBGModel = model;
        }

        private void BkChangelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LogTools.LOGGER_DEBUG("Background change");
            // The Name of the clicked Border selects the preset, so the names given in XAML must
            // match the strings in CameraBkChange.
            var con = sender as Border;
            if (con == null)
                return;
            CameraBkChange(con.Name);

        }

        private void CameraBkChange(string name)
        {
            // Each call starts from an empty, opaque background, so a name with no case,
            // customModel among them, ends as the none preset. For example "skyModel" gives
            // picturePath + "sky.jpg" with BACK_GROUND_OPAQUE.
            ConstDefine.BG_PICTURE_MODEL backModel = ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL;
            cameraBkImage = "";
            cameraShowStatus = BACK_GROUND_OPAQUE;
            switch (name)
            {
                case "noneModel":
                    backModel = ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL;
                    break;
                case "beachModel":
                    cameraBkImage = picturePath + "beach.jpg";
                    backModel = ConstDefine.BG_PICTURE_MODEL.BG_BEACH_MODEL;
                    break;
                case "skyModel":
                    cameraBkImage = picturePath + "sky.jpg";
                    backModel = ConstDefine.BG_PICTURE_MODEL.BG_SKY_MODEL;
                    break;
                case "officeModel":
                    cameraBkImage = picturePath + "office.jpg";
                    backModel = ConstDefine.BG_PICTURE_MODEL.BG_OFFICE_MODEL;
                    break;
                case "picOpticModel":
                    cameraBkImage = "";
                    backModel = ConstDefine.BG_PICTURE_MODEL.BG_PIC_OPTIC_MODEL;
                    // The transparent option sends no image and the transparent status value.
                    cameraShowStatus = BACK_GROUND_TRANSPARENT;
                    Common.LogTools.LOGGER_WARN("Background BACK_GROUND_TRANSPARENT.");
                    break;
            }
            SettingCameraBGModel(backModel);
            // Without a preview window the choice is only kept in cameraBkImage and
            // cameraShowStatus; CameraComboBoxSelectionChanged applies them when it opens the
            // camera.
            if (cameraWindow != null)
            {
                cameraWindow.SetCameraBkValue(cameraBkImage, cameraShowStatus, true);
            }
        }

        private void CustomModel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {//open File
            // Lets the user pick an image file starting at the folder from GetObtainDiskPartitons;
            // the custom tile is highlighted only after the file passes ImageDecetion, so a
            // rejected file keeps the previous background.
            Common.LogTools.LOGGER_ERROR("Custom Background.");
            string initialPath = BasicTools.GetObtainDiskPartitons();
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Title = LanguageTools.GetResourceValue("IDS_WELOOK_QUICKRECORD").ToString(),
                Filter = "Image|*.png;*.bmp;*.jpg;*.jpeg;*.bmp",
                DefaultExt = "png",
                FileName = string.Empty,
                InitialDirectory = initialPath,
                Multiselect = false,
                RestoreDirectory = true
            };
            if (openFileDialog.ShowDialog() == true)
            {
                customPicturePath = openFileDialog.FileName;
                if (!ImageDecetion(customPicturePath))
                {
                    LogTools.LOGGER_ERROR("Image error");
                    return;
                }
                cameraBkImage = customPicturePath;
                cameraShowStatus = BACK_GROUND_OPAQUE;
                // With no preview open, the path goes straight to
                // CommonTools.SetCameraSetBackground so it is in place before a preview starts.
                if (cameraWindow != null)
                {
                    cameraWindow.SetCameraBkValue(cameraBkImage, cameraShowStatus, true);
                }
                else
                {
                    CommonTools.SetCameraSetBackground(customPicturePath, cameraShowStatus);
                }
                SettingCameraBGModel(ConstDefine.BG_PICTURE_MODEL.BG_CUSTOM_MODEL);
            }
        }

        private bool ImageDecetion(string path)
        {
            // The format is checked first and the size second, stopping at the first failure; each
            // failure shows a modal tip and returns false. The size message gets the literal 5
            // inserted into its resource text.
            string errorText = "";
            if (!CommonTools.IsRealImage(path))
            {
                WeLook.Common.LogTools.LOGGER_ERROR("Image incorrect format.");
                errorText = LanguageTools.GetResourceValue("IDS_WELOOK_IMAGEFORMAT").ToString();
            }
            else if (!CommonTools.ImageSize(path))
            {
                WeLook.Common.LogTools.LOGGER_ERROR("The background image is too large.");
                errorText = String.Format(LanguageTools.GetResourceValue("IDS_WELOOK_BACKGROUNDMAXSIZE").ToString(), "5");
            }
            else
            {
                return true;
            }
            TipsView.GetInstance().SetTipText(errorText, false);
            TipsView.GetInstance().ShowDialog();
            return false;
        }

        private void MicMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            LogTools.LOGGER_DEBUG("MicMouseLeftButtonUp:" + SelectSystemVoice.ToString());

            // Turning the mic off clears the shared mic and dims and disables the combo box;
            // turning it on takes the device at the current combo index, if the list exists and an
            // item is selected.
            if (SelectMic == true)
            {
                WeLook.Common.CommonTools.aMic = nullDevice;
                deviceSelect.micSelect = false;
                micComboBox.Opacity = DISABLED_COMBOBOX_OPAICTY;
                micComboBox.IsEnabled = false;
            }
            else
            {
                if (micComboBoxArray != null
                    && micComboBox.SelectedIndex >= 0)
                    WeLook.Common.CommonTools.aMic = micComboBoxArray[micComboBox.SelectedIndex];
                deviceSelect.micSelect = true;
                micComboBox.Opacity = 1;
                micComboBox.IsEnabled = true;
            }

            // The flag flips after the shared state has been changed, so the branch above acts on
            // the state from before the click.
            SelectMic = !SelectMic;
        }
        private void SystemVoiceMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            LogTools.LOGGER_DEBUG("SystemVoiceMouseLeftButtonUp:" + SelectSystemVoice.ToString());

            // System sound has no picker, so turning it on uses the first speaker of the last
            // enumeration.
            if (SelectSystemVoice == true)
            {

                WeLook.Common.CommonTools.aSpeaker = nullDevice;
                deviceSelect.speakerSelect = false;
            }
            else
            {
                if (speakerDevices != null && speakerDevices.Count > 0)
                    WeLook.Common.CommonTools.aSpeaker = speakerDevices[0];
                deviceSelect.speakerSelect = true;
            }
            SelectSystemVoice = !SelectSystemVoice;
        }

        private void CameraStatusChange(object sender, RoutedEventArgs e)
        {
            // Unchecking hides the preview but keeps the camera window object, so a later camera
            // change reuses it; checking applies the current background highlight again.
            if (selectCamera)
            {
                if (cameraWindow != null)
                {
                    cameraWindow.HideCameraVideo(true);
                }
                deviceSelect.cameraSelect = false;
            }
            else
            {
                SettingCameraBGModel(this.currentBGModel);
                deviceSelect.cameraSelect = true;
            }
            selectCamera = !selectCamera;
        }


        public void InitWnd()
        {
            // Start-up that waits for a phone address: portrait screens are refused, saved audio
            // choices are applied, devices are checked with a closing tip on failure, the IPC side
            // is told it is ready, and the one-second address wait begins.
            if (!ScreenOrientation(true))
            {
                return;
            }
            // Show and Hide at zero opacity create the window handle, which raises
            // OnSourceInitialized and installs the WndProc hook, without the user seeing the
            // window.
            this.Opacity = 0;
            Show();
            Hide();
            //快捷录屏方式
            GetRegistrySetting();

            if (!GetDeviceStatus(true))
            {
                LogTools.LOGGER_ERROR("GetDeviceStatus Start fail");
                return;
            }
            // Reset before the wait so that only a StartPhoneRecording call with a missing address
            // can cut it short.
            isRecvIp = true;
            if (!BasicTools.NotifyIPCReady())
            {
                LogTools.LOGGER_ERROR("Notify IPC Ready fail");
                // Shutdown is posted to the dispatcher rather than run inline.
                Action action = new Action(() =>
                {
                    Application.Current.Shutdown();
                    return;
                });
                Dispatcher.BeginInvoke(action);
                return;
            }
            // Each tick adds one to waitIpTime; the timer starts only after the IPC notification
            // succeeded.
            phoneIPRecvTick.Interval = TimeSpan.FromSeconds(1);
            phoneIPRecvTick.Tick += PhoneIPRecvTick;
            phoneIPRecvTick.Start();
        }

        private void WeLookButtonClickTick(object sender, EventArgs e)
        {
            // Enables the start button again after CAMERA_LOAD_TIME seconds and stops the timer,
            // so it fires once per Start; SetCameraEnable does the same when the camera reports
            // that it has started.
            weLookButton.IsEnabled = true;
            weLookButton.Background = new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString("#0A59F7"));
            weLookButtonClickTick.Stop();
        }

        /// <summary>
        /// Shuts down when isRecvIp is false, or when no address has come within RECV_IP_WAIT_TIME
        /// ticks. StartPhoneRecording stops the timer once a usable address arrives.
        /// </summary>
        private void PhoneIPRecvTick(object sender, EventArgs e)
        {
            // The check runs through BeginInvoke; once it shuts down, the timer field is set to
            // null, which is why StartPhoneRecording stops it with a null-conditional call.
            Action action = new Action(() =>
            {
                waitIpTime++;
                if (waitIpTime >= RECV_IP_WAIT_TIME || !isRecvIp)
                {
                    phoneIPRecvTick.Stop();
                    phoneIPRecvTick = null;
                    Application.Current.Shutdown();
                }
                return;
            });
            Dispatcher.BeginInvoke(action);
        }

        public void StartPhoneRecording(ConstDefine.LiveServerParam liveServerParam)
        {
            // A missing address, either null or the literal text "null", makes the app reply 0 to
            // the phone and sets isRecvIp to false so the next tick shuts down. Otherwise the wait
            // timer stops and a background thread starts the phone screen stream.
            if ((liveServerParam.iPv4Addr == "null") || (liveServerParam.iPv4Addr == null))
            {
                LogTools.LOGGER_ERROR("Ip is null.");
                isRecvIp = false;
                WeLook.Common.BasicTools.SendToPhone(0);
                return;
            }
            phoneIPRecvTick?.Stop();

            Thread recordThread = new Thread(() =>
            {
                // The stop delegate is stored in the static BasicTools.weLookStop before the call,
                // so the delegate handed to the recorder stays reachable while the stream runs.
                WeLook.Common.BasicTools.weLookStop = new WeLook.Common.BasicTools.WeLookStop(OnRecvWeLookStop);

                // The port is passed by reference, and the value left in it after a successful
                // start is what SendToPhone reports; on failure 0 is sent and the stop flow runs.
                bool success = RecorderTrans.StartPhoneScreenRecording(liveServerParam.iPv4Addr, ref liveServerParam.port, deviceSelect.speakerSelect, WeLook.Common.BasicTools.weLookStop);
                if (!success)
                {
                    WeLook.Common.BasicTools.SendToPhone(0);
                    LogTools.LOGGER_ERROR("RecorderStart failed");
                    ScreenRecordShutdown();
                    return;
                }
                else
                {
                    WeLook.Common.BasicTools.SendToPhone(liveServerParam.port);
                }
                // Set from the worker thread; ScreenRecordShutdown and HandleDisPlayChange read
                // this state to decide how to stop.
                Application.Current.Properties["recordstatus"] =
                    ConstDefine.RecordStatus.SCREENRECORD_CONTROLBAR;
            });
            recordThread.Start();
        }

        private void OnRecvWeLookStop()
        {
            // Runs when the recorder reports that the phone session ended; phoneStop makes
            // repeated reports shut down only once.
            Action action = new Action(() =>
            {
                if (phoneStop)
                {
                    return;
                }
                phoneStop = true;
                LogTools.LOGGER_WARN("phone screen record shut down");
                Application.Current.Shutdown();
                return;
            });
            Dispatcher.BeginInvoke(action);
        }

        public void ScreenRecordShutdown()
        {
            // Worker threads can call this because the body is posted to the dispatcher, and
            // isStopping lets only the first request act. In -phone mode the phone stream is
            // stopped without calling Shutdown here; during a control-bar recording the bar stops
            // the recording; otherwise the preview is hidden and the application exits.
            Action action = new Action(() =>
            {
                LogTools.LOGGER_WARN("screen record shut down");
                if (isStopping)
                {
                    return;
                }

                isStopping = true;
                //app start up mode
                if (((string)Application.Current.Properties["start_up_mode"]) ==
                    "-phone")
                {
                    LogTools.LOGGER_WARN("phone screen record shut stop");
                    WeLook.Common.RecorderTrans.StopPhoneScreenRecording();
                    return;
                }

                //record model
                if ((ConstDefine.RecordStatus)Application.Current.Properties["recordstatus"] ==
                      ConstDefine.RecordStatus.SCREENRECORD_CONTROLBAR)
                {
                    ScreenRecordControlBar.GetInstance().ScreenRecordStop(true, false);
                    return;
                }

                //exit mode
                if (cameraWindow != null)
                {
                    cameraWindow.HideCameraVideo(true);
                }

                Application.Current.Shutdown();
                return;
            });
            Dispatcher.BeginInvoke(action);
        }

        public bool StartRecording()
        {
            // Local start: outside -phone mode a GetHardDiskSpace value below 50 blocks the start,
            // then devices are checked, this window is hidden and the control bar prepared, and
            // the recorder starts on a worker thread. True is returned once the thread is
            // launched; a recorder failure shows up later as a hidden control bar and a tip with
            // the close flag set.
            if (((string)Application.Current.Properties["start_up_mode"]) !=
                "-phone")
            {
                if (CommonTools.GetHardDiskSpace() < 50)
                {
                    LogTools.LOGGER_ERROR("insufficient disk space" + CommonTools.GetHardDiskSpace().ToString());
                    TipsView.GetInstance().SetTipText(LanguageTools.GetResourceValue("IDS_WELOOK_INSUFFICIENTMEMORYBEFORERECORD").ToString(), false);
                    TipsView.GetInstance().ShowDialog();
                    return false;
                }
            }

            if (!GetDeviceStatus())
            {
                LogTools.LOGGER_ERROR("GetDeviceStatus Start fail");
                return false;
            }
            Hide();
            // The control bar gets the camera flag only when a camera was found and the mode uses
            // it, and the ref argument lets it create or replace cameraWindow.
            if (isSupportCamera && currentModel != ConstDefine.RecorderType.SCREEN)
            {
                ScreenRecordControlBar.GetInstance().Init(ref cameraWindow, true, deviceSelect);
            }
            else
            {
                ScreenRecordControlBar.GetInstance().Init(ref cameraWindow, false, deviceSelect);
            }

            Thread thread = new Thread(() =>
            {
                // RecorderStart returns 0 on success; any other value counts as failure.
                int iRet = CommonTools.RecorderStart();
                if (iRet != 0)
                {
                    try
                    {
                        LogTools.LOGGER_ERROR("RecorderStart failed");
                        Action action = new Action(() =>
                        {
                            ScreenRecordControlBar.GetInstance().Hide();
                            TipsView.GetInstance().SetTipText(LanguageTools.GetResourceValue("IDS_WELOOK_INITRECORDERERROR").ToString(), true);
                            TipsView.GetInstance().ShowDialog();
                            return;
                        });
                        Dispatcher.BeginInvoke(action);
                    }
                    catch (Exception)
                    {
                        LogTools.LOGGER_ERROR("show IDS_WELOOK_INITRECORDERERROR failed");
                    }
                    return;
                }
                else
                {
                    Application.Current.Properties["recordstatus"] =
                        ConstDefine.RecordStatus.SCREENRECORD_CONTROLBAR;
                }
            });
            thread.Start();
            return true;
        }

        /// <summary>
        /// 点击录屏启动录屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartRecording(object sender, MouseButtonEventArgs e)
        {
            // Recording starts first and usage is reported afterwards, so the report is still sent
            // when the orientation check blocks the start.
            StartLocalRecording();
            ConstDefine.WeLookStartModeMsg reportInfo;
            reportInfo = new ConstDefine.WeLookStartModeMsg();
            reportInfo.recordType = currentModel;
            // The report reads the checkbox states, not the shared devices; when the mirror check
            // finds something, both sources count as off.
            bool sysSound = VoiceSelect.IsChecked.Value;
            bool amic = MicSelect.IsChecked.Value;
            //when exist hw-mirror,disable system and mic
            if (BasicTools.CheckHwMirrorExists())
            {
                LogTools.LOGGER_DEBUG("HwMirror is exist");
                sysSound = false;
                amic = false;
            }
            // audioMode from the two flags: both give MIC_AND_SYS_SOUND, mic only gives MIC_SOUND,
            // system only gives SYS_SOUND, and neither keeps the NO_SOUND default.
            reportInfo.audioMode = ConstDefine.AudioMode.NO_SOUND;
            if (sysSound && amic)
            {
                reportInfo.audioMode = ConstDefine.AudioMode.MIC_AND_SYS_SOUND;
            }
            else if (!sysSound && amic)
            {
                reportInfo.audioMode = ConstDefine.AudioMode.MIC_SOUND;
            }
            else if (sysSound && !amic)
            {
                reportInfo.audioMode = ConstDefine.AudioMode.SYS_SOUND;
            }
            // Camera type is decided by lower-casing the shared camera's name and looking it up in
            // ConstDefine.systemCameraName; a camera without a name counts as the system camera.
            if (CommonTools.aCamera.name != null)
            {
                if (true == ConstDefine.systemCameraName.Contains(CommonTools.aCamera.name.ToLower()))
                {
                    reportInfo.cameraSelect = ConstDefine.CameraSelect.SYSTEM_CAMERA;
                }
                else
                {
                    reportInfo.cameraSelect = ConstDefine.CameraSelect.EXTERN_CAMERA;
                }
            }
            else
            {
                reportInfo.cameraSelect = ConstDefine.CameraSelect.SYSTEM_CAMERA;
            }

            // Background is reported in three groups: none, custom, and every preset including the
            // transparent option.
            if (currentBGModel == ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL)
            {
                reportInfo.bkMode = ConstDefine.BkMode.NO_BK;
            }
            else if (currentBGModel == ConstDefine.BG_PICTURE_MODEL.BG_CUSTOM_MODEL)
            {
                reportInfo.bkMode = ConstDefine.BkMode.CUSTOM_BK;
            }
            else
            {
                reportInfo.bkMode = ConstDefine.BkMode.PRESET_BK;
            }
            //Start Mode
            if (Application.Current.Properties.Contains("entry_mode"))
            {
                reportInfo.entryMode = (bool)Application.Current.Properties["entry_mode"] ?
                    ConstDefine.AppEntryMode.OEM_ENTRANCE : ConstDefine.AppEntryMode.SMARTQUICKRECORD_ENTRANCE_AND_SETTING;
            }
            RecorderTrans.ReportDataOnRecoderMode(reportInfo);
        }

        private void SaveSetting()
        {
            // Persists background and mode as integers together with the two audio checkboxes; the
            // custom image path is not part of this record, and InitWindow turns a saved custom
            // background into none.
            BasicTools.SetWeLookRegistrySetting(
                new ConstDefine.RecordSetting()
                {
                    bkModel = (int)currentBGModel,
                    recordModel = (int)currentModel,
                    selectMic = MicSelect.IsChecked.Value,
                    selectSpeaker = VoiceSelect.IsChecked.Value
                }
            );
        }

        public void StartLocalRecording()
        {
            // Settings are saved before the orientation check, so the choices persist even when a
            // portrait screen blocks the start.
            SaveSetting();
            if (!ScreenOrientation(false))
            {
                return;
            }
            StartRecording();
        }

        private bool ScreenOrientation(bool isShutDown)
        {
            //检查是否为竖屏，当前仅支持横屏
            int width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            // Portrait means the primary screen is narrower than it is tall, for example 1080 ×
            // 1920. In -phone mode 1 is sent to the phone before the modal tip, and isShutDown
            // goes to the tip unchanged.
            if (width < height)
            {
                LogTools.LOGGER_WARN("Screen Orientation");
                if (((string)Application.Current.Properties["start_up_mode"]) ==
                                "-phone")
                {
                    BasicTools.SendToPhone(1);
                }
                TipsView.GetInstance().SetTipText(LanguageTools.GetResourceValue("IDS_WELOOKPC_KEEP_LANDSCAPE").ToString(), isShutDown);
                TipsView.GetInstance().ShowDialog();
                return false;
            }
            return true;
        }

        public void StartShortCutRecording()
        {
            // Shortcut start: the same hidden show as InitWnd, the saved audio choices, then an
            // immediate StartRecording; if that refuses, ScreenRecordShutdown ends the session.
            if (!ScreenOrientation(true))
            {
                return;
            }
            this.Opacity = 0;
            this.Show();
            WeLook.Common.LogTools.LOGGER_WARN("Init Wnd end");
            this.Hide();
            //快捷录屏方式
            GetRegistrySetting();
            if (false == StartRecording())
            {
                ScreenRecordShutdown();
            }
        }

        private void GetRegistrySetting()
        {
            // Applies the saved audio choices to both checkboxes, to deviceSelect and to the
            // shared devices, using the first speaker and the first mic. When the mirror check
            // finds something, nothing is applied and the boxes keep their current state.
            bool amicValue = false;
            bool sysSoundValue = false;
            LogTools.LOGGER_DEBUG("Support SmartQuickRecord Entrance and Setting.");
            //获取注册表数据SmartQuickRecord
            BasicTools.GetRegistrySetting(ref amicValue, ref sysSoundValue);
            WeLook.Common.LogTools.LOGGER_WARN("amic:" + amicValue + " sysSound:" + sysSoundValue);
            //when exist hw-mirror,disable system and mic
            if (BasicTools.CheckHwMirrorExists())
            {
                LogTools.LOGGER_DEBUG("HwMirror is exist");
                return;
            }
            VoiceSelect.IsChecked = sysSoundValue;
            deviceSelect.speakerSelect = sysSoundValue;
            if (sysSoundValue && speakerDevices != null && speakerDevices.Count > 0)
            {
                WeLook.Common.CommonTools.aSpeaker = speakerDevices[0];
            }

            MicSelect.IsChecked = amicValue;
            deviceSelect.micSelect = amicValue;
            if (amicValue && micComboBoxArray != null)
            {
                WeLook.Common.CommonTools.aMic = micComboBoxArray[0];
                LogTools.LOGGER_DEBUG("amic:" + WeLook.Common.CommonTools.aMic.name);
            }
        }

        private bool DeviceIsContains(List<ConstDefine.Device> devicesList, ref ConstDefine.Device device)
        {
            // Checks equality first, then the id. A match by id replaces the caller's device with
            // the list entry, so a shared device picks up the data of the current enumeration.
            if (devicesList.Contains(device))
            {
                return true;
            }
            foreach (ConstDefine.Device dev in devicesList)
            {
                if (dev.id == device.id)
                {
                    device = dev;//by id
                    return true;
                }
            }
            return false;
        }

        private bool GetDeviceStatus(bool isShutDown = false)
        {
            // Checks the chosen sources again just before a start, in the order speaker, mic,
            // camera, stopping at the first failure and keeping its message; each check enumerates
            // its devices afresh. On failure the shared speaker is reset to the first speaker,
            // -phone mode sends 1 to the phone, and a modal tip shows with isShutDown as its close
            // flag.
            string errorMsg = "";
            bool getDeviceAvailable = true;

            if (VoiceSelect.IsChecked.Value)
            {
                speakerDevices = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.SPEAKERS);
                if (!(speakerDevices != null && DeviceIsContains(speakerDevices, ref WeLook.Common.CommonTools.aSpeaker)))
                {
                    LogTools.LOGGER_ERROR("speakerDevices exception");
                    errorMsg = LanguageTools.GetResourceValue("IDS_WELOOK_AUDIODEVICEEXCEPTIONBEFORESTART").ToString();
                    getDeviceAvailable = false;
                }
            }
            else
            {
                WeLook.Common.CommonTools.aSpeaker = nullDevice;
            }

            if (getDeviceAvailable)
            {
                if (MicSelect.IsChecked.Value)
                {
                    micComboBoxArray = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.MICS);
                    // A mic must be found in the fresh list and must also have a non-empty name.
                    if (!(micComboBoxArray != null && DeviceIsContains(micComboBoxArray, ref WeLook.Common.CommonTools.aMic)
                    && WeLook.Common.CommonTools.aMic.name.Length > 0))
                    {
                        LogTools.LOGGER_ERROR("mic exception");
                        errorMsg = LanguageTools.GetResourceValue("IDS_WELOOK_NOMICROMSG").ToString();
                        getDeviceAvailable = false;
                    }
                }
                else
                {
                    WeLook.Common.CommonTools.aMic = nullDevice;
                }
            }

            if (getDeviceAvailable && !CameraCheck(ref errorMsg))
            {
                getDeviceAvailable = false;
            }

            if (!getDeviceAvailable)
            {
                if (speakerDevices != null && speakerDevices.Count > 0)
                {
                    WeLook.Common.CommonTools.aSpeaker = speakerDevices[0];
                }
                if (((string)Application.Current.Properties["start_up_mode"]) ==
                                "-phone")
                {
                    BasicTools.SendToPhone(1);
                }
                TipsView.GetInstance().SetTipText(errorMsg, isShutDown);
                TipsView.GetInstance().ShowDialog();
            }
            return getDeviceAvailable;
        }

        private bool CameraCheck(ref string errorMsg)
        {
            // A camera is needed only when the mode is not SCREEN and the camera box is checked;
            // it must then be in a fresh enumeration and pass DeviceDetection.CheckCamera. In
            // every other case the shared camera is cleared and the check passes.
            if (currentModel != ConstDefine.RecorderType.SCREEN)
            {
                if (CameraSelect.IsChecked.Value)
                {
                    cameraComboBoxArray = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.CAMERAS);
                    if (!(cameraComboBoxArray != null
                            && DeviceIsContains(cameraComboBoxArray, ref WeLook.Common.CommonTools.aCamera)))
                    {
                        LogTools.LOGGER_ERROR("camera is not exist");
                        errorMsg = LanguageTools.GetResourceValue("IDS_WELOOK_NOCAMERAMSG").ToString();
                        return false;
                    }
                    else if (!DeviceDetection.CheckCamera())
                    {
                        errorMsg = LanguageTools.GetResourceValue("IDS_WELOOK_CAMERAUNAVAILABLE").ToString();
                        LogTools.LOGGER_ERROR("camera exception");
                        return false;
                    }
                }
                else
                {
                    WeLook.Common.CommonTools.aCamera = nullDevice;
                }
            }
            else//only record Screen
            {
                WeLook.Common.CommonTools.aCamera = nullDevice;
            }
            return true;
        }

        private void MicComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo index maps straight onto micComboBoxArray; a negative index, meaning no
            // selection, is ignored.
            int selectedIndex = micComboBox.SelectedIndex;
            if (selectedIndex < 0 || micComboBoxArray == null)
            {
                LogTools.LOGGER_DEBUG("micComboBoxArray is null.");
                return;
            }
            if (micComboBoxArray != null)
            {
                WeLook.Common.CommonTools.aMic = micComboBoxArray[selectedIndex];
                LogTools.LOGGER_DEBUG("micComboBoxArray selectIndex: " + selectedIndex);
            }
        }
        private void SetCameraEnable()
        {
            LogTools.LOGGER_DEBUG("SetCameraEnable");
            // Called back by CameraVideo when the camera has started; posted to the dispatcher so
            // any thread can call it, and it releases the locks set by
            // CameraComboBoxSelectionChanged and CameraModelChange.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                cameraComboBox.IsEnabled = true;
                weLookButton.IsEnabled = true;
                weLookButton.Background = new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString("#0A59F7"));
            }));
        }

        private void CameraComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = cameraComboBox.SelectedIndex;
            if (selectedIndex < 0 || cameraComboBoxArray == null)
            {
                LogTools.LOGGER_DEBUG("cameraComboBoxArray is null.");
                return;
            }
            // A different camera is opened only when the selected id differs from the shared
            // camera and cameras are supported; deviceSelect.cameraSelect stays false during the
            // switch.
            if ((WeLook.Common.CommonTools.aCamera.id != cameraComboBoxArray[selectedIndex].id) && isSupportCamera)
            {
                LogTools.LOGGER_DEBUG("change camera");
                WeLook.Common.CommonTools.aCamera = cameraComboBoxArray[selectedIndex];
                // Remembered so RefreshCameraDevice can select this camera again after a new
                // enumeration.
                cameraSelectId = WeLook.Common.CommonTools.aCamera.id;
                if (cameraWindow != null)
                {
                    cameraWindow.HideCameraVideo(true);
                }
                deviceSelect.cameraSelect = false;
                // The camera window is created on first use and kept afterwards; its start
                // callback is registered only at creation.
                if (cameraWindow == null)
                {
                    cameraWindow = new CameraVideo();
                    cameraWindow.CameraStartCallback(SetCameraEnable);
                }
                // The combo box stays disabled until SetCameraEnable runs after the camera has
                // started.
                cameraComboBox.IsEnabled = false;

                // The stored background is applied before the preview is shown, so the camera
                // starts with it.
                CommonTools.SetCameraSetBackground(cameraBkImage, cameraShowStatus);
                cameraWindow.ShowCameraVideo(true, true);
                deviceSelect.cameraSelect = true;
            }
        }

        public void InitWindow()
        {
            // Called from InitParameters: sets up the start-button timer, reads dpi and the
            // primary screen size, subscribes to power events, and in -local mode restores the
            // saved background and mode and sizes the window.
            weLookButtonClickTick.Interval = TimeSpan.FromSeconds(CAMERA_LOAD_TIME);
            weLookButtonClickTick.Tick += new EventHandler(WeLookButtonClickTick);

            dpi = VisualTreeHelper.GetDpi(this).DpiScaleX;
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            if (((string)Application.Current.Properties["start_up_mode"]) ==
                            "-local")
            {
                BasicTools.GetWeLookRegistrySetting(ref setting);
                ConstDefine.BG_PICTURE_MODEL bkModel = (ConstDefine.BG_PICTURE_MODEL)setting.bkModel;
                // A saved custom background, whose path is not part of the record, or a value
                // below BG_NONE_MODEL or above 5 falls back to none; for example a stored 7
                // becomes BG_NONE_MODEL.
                if (bkModel == ConstDefine.BG_PICTURE_MODEL.BG_CUSTOM_MODEL
                    || setting.bkModel > 5
                    || setting.bkModel < (int)ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL)
                {
                    bkModel = ConstDefine.BG_PICTURE_MODEL.BG_NONE_MODEL;
                }
                MicSelect.IsChecked = setting.selectMic;
                VoiceSelect.IsChecked = setting.selectSpeaker;
                ConstDefine.RecorderType recordModel = (ConstDefine.RecorderType)setting.recordModel;
                // A saved camera mode is restored only if a camera was found in InitParameters and
                // the value is in 0..2; the background goes first, its tile name looked up in
                // ConstDefine.cameraBkMap, then the mode, which also locks the start button until
                // the camera loads.
                if ((recordModel != ConstDefine.RecorderType.SCREEN) && (isSupportCamera)
                    && setting.recordModel < 3
                    && setting.recordModel >= 0)
                {
                    CameraBkChange(ConstDefine.cameraBkMap[bkModel]);
                    CameraModelChange(recordModel);
                    currentModel = recordModel;
                }
                else
                {
                    // Screen-only needs no camera warm-up, so the start button is enabled at once.
                    weLookButton.IsEnabled = true;
                    currentModel = ConstDefine.RecorderType.SCREEN;
                }
                // Applied again so the highlight, the camera area and the view box height match
                // currentModel.
                SettingScreenRecordingModel(currentModel);

                SetViewBoxSize();
            }
            LogTools.LOGGER_DEBUG("WeLook Show width:" + screenWidth +
               "  Height:" + screenHeight);
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Both suspend and resume end the session through ScreenRecordShutdown; other power
            // mode changes are ignored.
            if (e.Mode == PowerModes.Resume || e.Mode == PowerModes.Suspend)
            {
                LogTools.LOGGER_DEBUG("Power mode changed :" + e.Mode);
                ScreenRecordShutdown();
            }
        }
        public void SetRightToLeft()
        {
            this.FlowDirection = FlowDirection.RightToLeft;
        }

        private void MouseEnterSetToolTips(object sender, MouseEventArgs e)
        {
            // Builds the tooltip for a background tile on mouse enter, keyed by the element's
            // Name; names with no case get no tooltip.
            var elemet = sender as FrameworkElement;
            if (elemet == null)
                return;
            String name = elemet.Name;
            switch (name)
            {
                case "noneModel":
                    SetToolTips(noneModel, LanguageTools.GetResourceValue("IDS_WELOOK_NONE").ToString());
                    break;
                case "beachModel":
                    SetToolTips(beachModel, LanguageTools.GetResourceValue("IDS_WELOOK_BEACH").ToString());

                    break;
                case "skyModel":
                    SetToolTips(skyModel, LanguageTools.GetResourceValue("IDS_WELOOK_SKY").ToString());

                    break;
                case "officeModel":
                    SetToolTips(officeModel, LanguageTools.GetResourceValue("IDS_WELOOK_OFFICE").ToString());

                    break;
                case "picOpticModel":
                    SetToolTips(picOpticModel, LanguageTools.GetResourceValue("IDS_WELOOK_TRANSPARENT").ToString());

                    break;
                case "customModel":
                    SetToolTips(customModel, LanguageTools.GetResourceValue("IDS_WELOOK_CUSTOMIZATION").ToString());

                    break;

                default:
                    break;
            }
        }

        private void MouseUpOpenFile(object sender, MouseButtonEventArgs e)
        {
            string savePath = "";
            CommonTools.GetScreenshotSavePath(ref savePath);
            // The save location from GetScreenshotSavePath is handed to Process.Start, and the
            // folder access is reported afterwards.
            Process.Start(savePath);
            RecorderTrans.ReportDataOnFilePathChecking(ConstDefine.ACCESSFILES.WELOOK_SETTING);
        }

        /// <summary>
        ///  获得屏类
        /// </summary>  
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The hook can be added only once the window handle exists; InitWnd and
            // StartShortCutRecording force this with a hidden Show.
            HwndSource source = HwndSource.FromVisual(this) as HwndSource;
            source?.AddHook(WndProc);
        }


        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // While the thumbnail popup is active, any display or DPI change closes it and nothing
            // else happens. Returning IntPtr.Zero without setting handled leaves every message to
            // WPF's normal processing.
            if (msg == WM_DISPLAYCHANGE || msg == WM_DPIOCHANGED)
            {
                LogTools.LOGGER_DEBUG("WndProc DPI change");
                if ((ConstDefine.RecordStatus)Application.Current.Properties["recordstatus"] ==
                    ConstDefine.RecordStatus.RECORD_THUMBNAIL)
                {
                    LogTools.LOGGER_WARN("DPI change,RecorderVideoPopupWindow stop");
                    RecorderVideoPopupWindow.GetInstance().StopWnd();
                    return IntPtr.Zero;
                }
                if (msg == WM_DISPLAYCHANGE)
                {
                    HandleDisPlayChange((long)lParam);
                }
                else if (msg == WM_DPIOCHANGED)
                {
                    // The low 16 bits of wParam hold the new X DPI; for example 144 gives 144 / 96
                    // = 1.5. The local dpi hides the static field, so the static one is named
                    // through the class, and only a changed value queues a resize on the thread
                    // pool.
                    int dpiValue = wParam.ToInt32() & 0xFFFF;
                    double dpi = (double)dpiValue / SCALE_RATIO;
                    if (dpi != WeLookUIMainWindow.dpi)
                    {
                        WeLookUIMainWindow.dpi = dpi;
                        LogTools.LOGGER_WARN("DPI change, DPI:" + dpi);
                        ThreadPool.QueueUserWorkItem(Debounce);

                    }
                }
            }
            else if (msg == WM_WTSSESSION_CHANGE)//Lock or Switch Users
            {
                // Locking the workstation or disconnecting the console stops the session.
                if (wParam.ToInt32() == WTS_SESSION_LOCK || wParam.ToInt32() == WTS_CONSOLE_DISCONNECT)
                {
                    ScreenRecordShutdown();
                }
            }
            return IntPtr.Zero;
        }

        private void SetAdaptiveSize()
        {
            // Fits the window into the working area of the screen showing the main window. If 832
            // × 696 times dpi does not fit, the width shrinks by 50 at a time and the height
            // follows at the same ratio until both fit. Example: a 1280 × 680 area at dpi 1.25
            // allows 1024 × 544; widths 782, 732 and 682 give heights 654.2, 612.3 and 570.5, and
            // 632 gives 528.7, which fits, with wndRatio about 1.3165.
            Common.LogTools.LOGGER_WARN("SetAdaptiveSize");
            System.Windows.Interop.WindowInteropHelper interopHelper = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow);
            if (interopHelper == null)
            {
                Common.LogTools.LOGGER_ERROR("interopHelper is null");
                return;
            }
            System.Windows.Forms.Screen activeScreen
                 = System.Windows.Forms.Screen.FromHandle(interopHelper.Handle);

            if (activeScreen == null)
            {
                Common.LogTools.LOGGER_ERROR("activeScreen is null");
                return;
            }
            int heightPixel = activeScreen.WorkingArea.Height;
            int widthPixel = activeScreen.WorkingArea.Width;
            // dpi is still 0 when this runs before InitWindow; the desktop's horizontal DPI is
            // then read through GDI+ and turned into a scale factor.
            if (dpi == 0)
            {
                var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                dpi = (double)(g.DpiX / SCALE_RATIO);
            }
            Common.LogTools.LOGGER_WARN("dpi:" + dpi + " width:" + widthPixel +
                            " Height:" + heightPixel);


            // Starting from the design size on each call lets the window grow back when the screen
            // gets larger.
            wndHeight = WND_HEIGHT;
            wndWidth = WND_WIDTH;
            if (heightPixel < WND_HEIGHT * dpi || widthPixel < WND_WIDTH * dpi)
            {
                while ((wndHeight > heightPixel / dpi) ||
                        (wndWidth > widthPixel / dpi))
                {
                    wndWidth = wndWidth - singleReduction;
                    wndRatio = (double)WND_WIDTH / (double)wndWidth;
                    wndHeight = WND_HEIGHT / wndRatio;
                }
            }
            else
            {
                wndRatio = 1;
            }
            LogTools.LOGGER_DEBUG("Width:" + wndWidth +
                            " Height: " + wndHeight + "ratio:" + wndRatio);
            this.Width = wndWidth;
            this.Height = wndHeight;
            LogTools.LOGGER_WARN("wndHeight:" + wndHeight + " wndWidth:" + wndWidth);
            rootViewBox.Width = wndWidth;
            // Screen-only mode drops the camera area in scaled units, as
            // SettingScreenRecordingModel does.
            if (currentModel != ConstDefine.RecorderType.SCREEN)
            {
                rootViewBox.Height = wndHeight;
            }
            else
            {
                rootViewBox.Height = wndHeight - cameraModelHeight / wndRatio;
            }
            rootViewBox.Stretch = System.Windows.Media.Stretch.Uniform;
        }

        public void Debounce(object state)
        {
            // Queued on the thread pool by WndProc and HandleDisPlayChange. It posts one resize to
            // the UI thread and then keeps refreshUI locked for REFRESH_UI_TIME, so other queued
            // calls wait and their resizes are posted at least a second apart.
            lock (refreshUI)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetAdaptiveSize();
                }));
                Thread.Sleep(REFRESH_UI_TIME);
            }
        }

        private void HandleDisPlayChange(long lParam)
        {
            LogTools.LOGGER_DEBUG("WndProc disply change");
            // Low word is the width and high word the height; for example 0x04380780 gives 1920 ×
            // 1080. A size equal to the stored one is ignored.
            long screenWidthTemp = 0xFFFFL & lParam;
            long screenHeightTemp = (lParam & 0xFFFF0000L)
                >> VALUE_RIGHT_SHIFT;
            LogTools.LOGGER_DEBUG("disply width:" + screenWidthTemp + " height:" + screenHeightTemp + " DPI:" + WeLookUIMainWindow.dpi);
            if (screenWidth == screenWidthTemp && screenHeight == screenHeightTemp)
            {
                return;
            }
            LogTools.LOGGER_DEBUG("WndProc disply change");
            screenWidth = screenWidthTemp;
            screenHeight = screenHeightTemp;

            // In the main window the layout is refitted; during a control-bar recording, -phone
            // mode shuts down, and a local recording is stopped and an exception popup shown.
            if ((ConstDefine.RecordStatus)Application.Current.Properties["recordstatus"] ==
                    ConstDefine.RecordStatus.MAIN_WINDOW_UI)
            {
                LogTools.LOGGER_DEBUG("WndProc disply change main window is show");

                //动态调整界面
                ThreadPool.QueueUserWorkItem(Debounce);
            }
            else if ((ConstDefine.RecordStatus)Application.Current.Properties["recordstatus"] ==
                    ConstDefine.RecordStatus.SCREENRECORD_CONTROLBAR)
            {
                //录屏Phone模式
                if (((string)Application.Current.Properties["start_up_mode"]) ==
                                "-phone")
                {
                    ScreenRecordShutdown();
                    return;
                }
                LogTools.LOGGER_DEBUG("WndProc disply change SCREENRECORD_CONTROLBAR");
                ScreenRecordControlBar.GetInstance().ScreenRecordStop(false, false);

                //分辨率变化，录屏退出弹窗
                if (!ExceptionScenario.GetInstance().IsActive)
                {
                    ExceptionScenario.GetInstance().SetExceptionScenarioText(LanguageTools.GetResourceValue("IDS_WELOOK_RESOLUTIONEXCEPTION").ToString(),
                        LanguageTools.GetResourceValue("IDS_WELOOK_PLAYVIDEO").ToString());
                    ExceptionScenario.GetInstance().Show();
                }
            }
        }

        private void SetToolTips(FrameworkElement elemet, string toolTipText)
        {
            // Attaches a new styled ToolTip whose placement comes from a ToolTipModel; null text
            // is logged and ignored.
            if (toolTipText == null)
            {
                WeLook.Common.LogTools.LOGGER_ERROR("tool TipText is null");
                return;
            }
            //可以让ToolTip出现在控件的右下角，需要设置程序集常量MenuDropAlignment 此处使用强制修改
            Boolean value = System.Windows.SystemParameters.MenuDropAlignment;
            // When the system reports right-aligned menu drops, the private static field behind
            // MenuDropAlignment is set to false through reflection, which changes popup alignment
            // for the whole process.
            if (value)
            {
                Type t = typeof(System.Windows.SystemParameters);
                System.Reflection.FieldInfo field = t.GetField("_menuDropAlignment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                field.SetValue(null, false);
            }

            // Default placement: rectangle moved 8 units left with Top placement; ToolsButton
            // elements get Bottom placement with the rectangle moved down by their height.
            Rect toolTip = new Rect(-8, 0, 0, 0);
            System.Windows.Controls.Primitives.PlacementMode toolTipPlacement =
                System.Windows.Controls.Primitives.PlacementMode.Top;
            if (elemet is ToolsButton)
            {
                toolTip = new Rect(-8, elemet.ActualHeight, 0, 0);
                toolTipPlacement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }
            FrameworkElement fe = elemet;

            ToolTip tp = new ToolTip();
            tp.Style = this.FindResource("DefaultToolTipStyle") as Style;

            ToolTipModel toolTipModel = new ToolTipModel()
            {
                ToolTipText = toolTipText,
                TipPlacementRectangle = toolTip,
                TipPlacement = toolTipPlacement
            };

            tp.DataContext = toolTipModel;
            fe.ToolTip = tp;
        }

        private void MouseEnterSetToolTip(object sender, MouseEventArgs e)
        {
            // Tooltips for the folder and close buttons; other names get none.
            var elemet = sender as ToolsButton;
            if (elemet == null)
                return;
            String name = elemet.Name;
            switch (name)
            {
                case "welookFolder":
                    SetToolTips(welookFolder, LanguageTools.GetResourceValue("IDS_WELOOK_OPENFILE").ToString());
                    break;
                case "weLookClose":
                    SetToolTips(weLookClose, LanguageTools.GetResourceValue("IDS_WELOOK_CLOSE").ToString());
                    break;

                default:
                    break;
            }
        }

        private void MicComboBox_DropDownOpened(object sender, EventArgs e)
        {
            LogTools.LOGGER_DEBUG("MicComboBox_IsMouseCapturedChanged");
            // Fills the mic list again each time the drop-down opens and selects the entry whose
            // id matches the shared mic; with no match, or with a null list showing only the
            // message entry, index 0 is selected. Setting SelectedIndex can raise
            // MicComboBoxSelectionChanged, which then sets the shared mic from the fresh list.
            lock (lockMic)
            {
                int i = 0;
                int index = 0;
                string tempId = CommonTools.aMic.id;
                LogTools.LOGGER_DEBUG("InitParameters");
                micComboBoxArray = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.MICS);
                if (micComboBoxArray != null)
                {
                    micData.ComboBoxData.Clear();
                    foreach (ConstDefine.Device device in micComboBoxArray)
                    {
                        micData.ComboBoxData.Add(new Common.ComboBoxData() { ComboBoxName = device.name });
                        if (device.id == tempId)
                        {
                            index = i;
                        }
                        ++i;
                    }
                }
                else
                {
                    micData.ComboBoxData.Clear();
                    micData.ComboBoxData.Add(new Common.ComboBoxData()
                    {
                        ComboBoxName = LanguageTools.GetResourceValue("IDS_WELOOK_NOMICROMSG").ToString()
                    });
                }
                LogTools.LOGGER_DEBUG("SelectedIndex:" + index);
                micComboBox.SelectedIndex = index;
            }
        }

        private void CameraComboBox_DropDownOpened(object sender, EventArgs e)
        {
            LogTools.LOGGER_DEBUG("CameraComboBox_DropDownOpened");
            RefreshCameraDevice();
        }

        private void RefreshCameraDevice()
        {
            LogTools.LOGGER_DEBUG("RefreshCameraDevice");
            // Used when the drop-down opens and before a camera mode is accepted. The selection is
            // restored by cameraSelectId, the id last picked in the combo box, with index 0 when
            // it is not found; an empty or null list clears isSupportCamera and the shared camera.
            // Setting SelectedIndex can raise CameraComboBoxSelectionChanged, which opens the
            // camera at that index when its id differs from the shared one.
            lock (lockCamera)
            {
                int i = 0;
                int index = 0;
                string tempId = cameraSelectId;
                LogTools.LOGGER_DEBUG("InitParameters");

                cameraComboBoxArray = CommonTools.RecorderGetDevices(ConstDefine.DevicesType.CAMERAS);
                if (cameraComboBoxArray != null)
                {
                    cameraData.ComboBoxData.Clear();
                    foreach (ConstDefine.Device device in cameraComboBoxArray)
                    {
                        cameraData.ComboBoxData.Add(new Common.ComboBoxData() { ComboBoxName = device.name });
                        if (device.id == tempId)
                        {
                            index = i;
                        }
                        ++i;
                    }

                    if (cameraComboBoxArray.Count() > 0)
                    {
                        isSupportCamera = true;
                    }
                    else
                    {
                        isSupportCamera = false;
                        WeLook.Common.CommonTools.aCamera = nullDevice;
                    }
                }
                else
                {
                    LogTools.LOGGER_ERROR("cameraComboBoxArray is null");
                    cameraData.ComboBoxData.Clear();
                    cameraData.ComboBoxData.Add(new Common.ComboBoxData()
                    {
                        ComboBoxName = LanguageTools.GetResourceValue("IDS_WELOOK_NOCAMERAMSG").ToString()
                    });
                    isSupportCamera = false;
                    WeLook.Common.CommonTools.aCamera = nullDevice;
                }
                cameraComboBox.SelectedIndex = index;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window runs the normal stop flow; isStopping keeps it from acting again
            // if a stop was already requested.
            ScreenRecordShutdown();
        }
    }
}
