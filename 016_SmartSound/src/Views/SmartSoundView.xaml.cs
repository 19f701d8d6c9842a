/*
 * Drives a WPF card that shows the state of the microphone sound feature and, while it is active,
 * an animated level image. The constructor builds the view model, loads language resources, starts
 * registry watchers and renders the initial state; on IsSupportVersion3 platforms it also starts
 * IPC and ties a level-animation loop to the main window's visibility. Registry events, IPC data
 * and a threading timer can all arrive off the UI thread, so visual changes go through the
 * Dispatcher. State is read back from Regist and CommonUtils on each event rather than cached, and
 * teardown hangs on Dispatcher.ShutdownStarted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Input;
using BelvaRel.Util;
using VelveNia.Core;
using System.Diagnostics;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using SmartSound.Common;
using SmartSound.ViewModels;
using System.Reflection;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace SmartSound.Views
{
    /// <summary>
    /// SmartSoundView.xaml 的交互逻辑
    /// </summary>
    public partial class SmartSoundView : UserControl
    {
        /// <summary>
        /// Values match the microphone mode read from the registry; SetSmartSoundIntroStr maps each
        /// one to the Style resource of the same name, and NOT is passed explicitly only for
        /// machines reporting NOT_SUPPORT.
        /// </summary>
        public enum MicroMode { OFF = 0, ON_SLIENT = 1, ON_VOICE = 2, ON_CLEAR = 3, NOT = 4 };
        /// <summary>
        /// Fallback used by SetLanguage when the registry language is not reported as supported.
        /// </summary>
        private string defaultLanguage = "en_US";
        /// <summary>
        /// Smallest level-image suffix; Paint falls back to it when the computed index contains no
        /// digit from 1 to 6.
        /// </summary>
        private const int imageMinIndex = 1;
        /// <summary>
        /// Scale from a filtered level reading to an image index in Paint, e.g. a level of 50 gives
        /// ceil(3.0) = 3.
        /// </summary>
        private const double imagePrecent = 0.06;
        /// <summary>
        /// Fires DoPaint on a thread-pool thread; created in VisualizationInit and disposed in
        /// VisualizationUnInit.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Lets DoPaint draw exactly one more frame after activity stops, so the idle state gets
        /// painted once before ticks are skipped.
        /// </summary>
        private bool updateOnce = false;
        /// <summary>
        /// Watcher used on older platforms; its changes go to ToSendMessage.
        /// </summary>
        private RegistryWatcher microphoneStatus;
        /// <summary>
        /// Version-3 counterpart watching the same key; its changes go to ReSetIsAlgorithmReg.
        /// </summary>
        private RegistryWatcher audioMonitor;
        /// <summary>
        /// Only created when the power-save mode reports support.
        /// </summary>
        private RegistryWatcher powerSaveModeWatcher;
        private SmartSoundViewModel smartsoundViewModel;

        /// <summary>
        /// The view model is initialised before Init because SetRegistryWatcher may already call
        /// SendMessage, which calls EnableSoundAbility on it.
        /// </summary>
        public SmartSoundView()
        {
            Logger.Debug("[SmartSound]Start", ".ctor");
            InitializeComponent();

            smartsoundViewModel = new SmartSoundViewModel();
            smartsoundViewModel.Init();

            Init();
            // Only version-3 platforms start the IPC bridge and the visibility handler that drives
            // the level animation; older ones merely refresh the card when the main window shows.
            if (CommonUtils.IsSupportVersion3())
            {
                IPCHelper.GetInstance().StartRegisterBridaFenCallback();
                IPCHelper.GetInstance().IsStarted = true;
                // Releases the IPC callbacks and shared memory when the dispatcher shuts down.
                this.Dispatcher.ShutdownStarted += UnInit;
                BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance
                              .eventAggregator.GetEvent<FeatureCardVisibleEvent>().Subscribe(OnRecvWindowVisibleNotiifyVersion3);
            }
            else
            {
                BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance
                              .eventAggregator.GetEvent<FeatureCardVisibleEvent>().Subscribe(OnRecvWindowVisibleNotiify);
            }
        }

        /// <summary>
        /// Each show re-renders and restarts the animation and each hide stops it, so the IPC
        /// handler and timer exist only while the main window is visible; events for any other
        /// featureId are ignored.
        /// </summary>
        private void OnRecvWindowVisibleNotiifyVersion3(FeatureCardVisibleEventStruct featureCardVisibleEventStruct)
        {
            if (featureCardVisibleEventStruct.featureId == "MainWindow"/*主窗口*/)
            {
                if ((bool)featureCardVisibleEventStruct.isVisible)
                {
                    InitUI();
                    // Lets SharedMemory call back into OnAudioRegChanged on algorithm-support
                    // changes; cleared on hide so no callback reaches the hidden card.
                    SharedMemory.Instance.OnAlgorithmSupportEvent = OnAudioRegChanged;
                    Logger.Warn("[SmartSound]VisualizationInit", "OnRecvWindowVisibleNotiifyVersion3");
                    VisualizationInit();
                    return;
                }
                SharedMemory.Instance.OnAlgorithmSupportEvent = null;
                Logger.Warn("[SmartSound]VisualizationUnInit", "OnRecvWindowVisibleNotiifyVersion3");
                VisualizationUnInit();
            }
        }

        /// <summary>
        /// Older platforms have no animation, so only a show re-renders the card and hides are
        /// ignored.
        /// </summary>
        private void OnRecvWindowVisibleNotiify(FeatureCardVisibleEventStruct featureCardVisibleEventStruct)
        {
            if ((featureCardVisibleEventStruct.featureId == "MainWindow"/*主窗口*/) && (bool)featureCardVisibleEventStruct.isVisible)
            {
                InitUI();
            }
        }

        /// <summary>
        /// Attached to IPC only between VisualizationInit and VisualizationUnInit; the message
        /// string is handed on unchanged to SharedMemory, whose static level fields DoPaint polls.
        /// </summary>
        private void OnBridaFenDataReceived(string message)
        {
            SharedMemory.Instance.OnSoundBarDataReceived(message);
        }

        private void VisualizationInit()
        {
            // Added on every show and removed on every hide, so show and hide events must stay
            // paired to avoid duplicate handlers.
            IPCHelper.GetInstance().OnRecvBridaFenData += OnBridaFenDataReceived;
            // When the PriteRa process is running, level data arrives over IPC and the card is
            // refreshed from the registry; otherwise shared memory is opened as the data source.
            if (Process.GetProcessesByName("PriteRa").Length != 0)
            {
                Logger.Warn("Use IPCMessage", "VisualizationInit");
                // On the IPC path the registry state is applied once right away, so the card is
                // current before any level data comes in.
                OnAudioRegChanged();
            }
            else
            {
                Logger.Warn("Use SharedMemory", "VisualizationInit");
                SharedMemory.Instance.VisualizationInit();
            }
            // Due time 0 runs the first paint at once, then every SharedMemory.period
            // milliseconds.
            timer = new Timer(DoPaint, this, 0, SharedMemory.period);
        }

        /// <summary>
        /// Hooked to Dispatcher.ShutdownStarted only on version-3 platforms, matching the IPC setup
        /// in the constructor.
        /// </summary>
        private void UnInit(object sender, EventArgs e)
        {
            IPCHelper.GetInstance().UnRegisterAllMessageCallback();
            IPCHelper.GetInstance().IsStarted = false;
            SharedMemory.Instance.UnInit();
        }

        /// <summary>
        /// Undoes VisualizationInit: IPC handler, shared memory, then timer. The timer field keeps
        /// the disposed instance, and the next VisualizationInit replaces it.
        /// </summary>
        private void VisualizationUnInit()
        {
            IPCHelper.GetInstance().OnRecvBridaFenData -= OnBridaFenDataReceived;
            SharedMemory.Instance.VisualizationUnInit();
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Error("[SmartSoundPage]OnLoaded!", "OnLoaded");
            // The view model is bound only while the control is loaded; unloading calls Uninit and
            // clears the binding.
            this.DataContext = smartsoundViewModel;
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Error("[SmartSoundPage]OnUnLoaded!", "OnUnLoaded");
            smartsoundViewModel.Uninit();
            this.DataContext = null;
        }
        /// <summary>
        /// 修改ContextMenu弹出方式为垂直弹出
        /// </summary>
        private void SetAlignment()
        {
            // When the system reports right-aligned menu drop, the private static cache behind
            // SystemParameters.MenuDropAlignment is overwritten through reflection so the property
            // reads false; this affects every menu in the process, not only this control.
            bool b = SystemParameters.MenuDropAlignment;
            if (b)
            {
                Type _type = typeof(SystemParameters);
                FieldInfo _field = _type.GetField("_menuDropAlignment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                _field.SetValue(null, false);
            }
        }

        // 初始化
        void Init()
        {
            // Language comes first so text resources exist before titles are styled;
            // SetRegistryWatcher may already render the on state through SendMessage, and InitUI
            // then re-renders from current registry values.
            SetAlignment();
            InitLanguage();
            SetRegistryWatcher();
            InitUI();
            Logger.Debug("[SmartSound]main Init", "Init");
        }

        // 界面初始化
        void InitUI()
        {
            // Control updates run synchronously on the UI thread, so InitUI can be called from the
            // event handlers regardless of their thread.
            this.Dispatcher.Invoke(() =>
            {
                // Starts from the off background; only the capturing branches below switch it on.
                Border.Background = (System.Windows.Media.Brush)this.Resources["Open_off"];

                // Unsupported machines get the not-supported image and title and a dimmed,
                // disabled menu button.
                if (PriteRaTrans.GetInstance().GetSupportStatus() == (int)PriteRaTrans.SupportMachineType.NOT_SUPPORT)
                {
                    Image.Source = (BitmapImage)this.Resources["NotImage"];
                    SetSmartSoundIntroStr((int)MicroMode.NOT);
                    menuButton.IsEnabled = false;
                    menuButton.Opacity = 0.4;
                    // Leaves only the lambda; SetPowerSaveMode after the Invoke still runs.
                    return;
                }

                int privacyStatus = 0;
                Regist.GetCurrentBridaFenPrivacyStatus(ref privacyStatus);
                // Without consent the privacy value itself is passed as the mode, so the title
                // style becomes whichever MicroMode has that integer, or stays unchanged if none
                // does.
                if (privacyStatus == (int)CommonUtils.PrivacySettings.NOT_AGREE)
                {
                    Image.Source = (BitmapImage)this.Resources["OffImage"];
                    SetSmartSoundIntroStr(privacyStatus);
                    return;
                }

                if (CommonUtils.IsSupportVersion3())
                {
                    menuButton.IsEnabled = true;
                    menuButton.Opacity = 1;
                    // Version 3 treats the feature as on only when capturing with the algorithm in
                    // use; capturing without the algorithm keeps the off image and disables the
                    // menu button.
                    if (CommonUtils.GetIsCapture() && CommonUtils.IsAlgorithmUsing())
                    {
                        Border.Background = (System.Windows.Media.Brush)this.Resources["Open_on"];
                        Image.Source = (BitmapImage)this.Resources["OnImage1"];
                    }
                    else
                    {
                        Image.Source = (BitmapImage)this.Resources["OffImage"];
                        if (CommonUtils.GetIsCapture() && !CommonUtils.IsAlgorithmUsing())
                        {
                            menuButton.IsEnabled = false;
                            menuButton.Opacity = 0.4;
                        }
                    }
                }
                else
                {
                    // Older platforms treat capture alone as on, and never disable the button
                    // here.
                    if (CommonUtils.GetIsCapture())
                    {
                        Border.Background = (System.Windows.Media.Brush)this.Resources["Open_on"];
                        Image.Source = (BitmapImage)this.Resources["OnImage"];
                    }
                    else
                    {
                        Image.Source = (BitmapImage)this.Resources["OffImage"];
                    }
                }

                // The title follows the registry microphone mode; SetPowerSaveMode below may then
                // replace it with ON_CLEAR.
                int microphoneStatus = 0;
                Regist.GetCurrentBridaFenMicrophoneMode(ref microphoneStatus);
                SetSmartSoundIntroStr(microphoneStatus);
            });

            SetPowerSaveMode();
        }

        //设置注册表监视器
        private void SetRegistryWatcher()
        {
            // Unsupported machines get no watchers and no ShutdownStarted hook for
            // UnInitRegistryWatcher.
            if (PriteRaTrans.GetInstance().GetSupportStatus() == (int)PriteRaTrans.SupportMachineType.NOT_SUPPORT)
            {
                Logger.Warn("[SmartSound]Not Support", "SetRegistryWatcher");
                return;
            }

            Logger.Debug("[SmartSound]SetRegistryWatcher", "SetRegistryWatcher");
            if (CommonUtils.IsSupportVersion3())
            {
                // A feature already active at startup is rendered now instead of waiting for the
                // first registry change.
                if (CommonUtils.GetIsCapture() && CommonUtils.IsAlgorithmUsing())
                {
                    Logger.Debug("[SmartSound]Algorithm is using, to Init", "SetRegistryWatcher");
                    SendMessage();
                }

                Logger.Debug("[SmartSound]SetRegistryWatcher", "SetRegistryWatcher");
                // Watches the same key as the older path, but its handler also re-derives the
                // capture flag before refreshing.
                audioMonitor = new RegistryWatcher("HKEY_LOCAL_MACHINE", "SOFTWARE\\HWAudio\\SmartMode");
                audioMonitor.RegChanged += ReSetIsAlgorithmReg;
                audioMonitor.Start();
            }
            else
            {
                if (CommonUtils.GetIsCapture())
                {
                    Logger.Debug("[SmartSound]MicrophoneStatus is true, to Init", "SetRegistryWatcher");
                    SendMessage();
                }

                microphoneStatus = new RegistryWatcher("HKEY_LOCAL_MACHINE", "SOFTWARE\\HWAudio\\SmartMode");
                microphoneStatus.RegChanged += ToSendMessage;
                microphoneStatus.Start();
            }

            // Defaults to NOT_SUPPORT, so if the read leaves the value untouched no power-save
            // watcher is created.
            int powerSaveModeSupportStatus = (int)CommonUtils.SupportStatus.NOT_SUPPORT;
            Regist.GetPowerSaveModeSupportStatus(ref powerSaveModeSupportStatus);
            if (powerSaveModeSupportStatus != (int)CommonUtils.SupportStatus.NOT_SUPPORT)
            {
                SetPowerSaveMode();
                powerSaveModeWatcher = new RegistryWatcher("HKEY_LOCAL_MACHINE", "SOFTWARE\\PCManager\\MBAPowerManager");
                powerSaveModeWatcher.RegChanged += new EventHandler(OnPowerRegChanged);
                powerSaveModeWatcher.Start();
            }

            // Every watcher created above is released when the dispatcher shuts down.
            this.Dispatcher.ShutdownStarted += UnInitRegistryWatcher;
        }

        /// <summary>
        /// Each watcher is unhooked, disposed and nulled on its own, since only those
        /// SetRegistryWatcher actually created are non-null.
        /// </summary>
        private void UnInitRegistryWatcher(object sender, EventArgs e)
        {
            if (microphoneStatus != null)
            {
                microphoneStatus.RegChanged -= ToSendMessage;
                Logger.Debug("[SmartSound]UnloadRegistryWatcher", "UnInitRegistryWatcher");
                microphoneStatus.Dispose();
                microphoneStatus = null;
            }

            if (audioMonitor != null)
            {
                audioMonitor.RegChanged -= ReSetIsAlgorithmReg;
                Logger.Debug("[SmartSound]UnloadRegistryWatcher", "UnInitRegistryWatcher");
                audioMonitor.Dispose();
                audioMonitor = null;
            }

            if (powerSaveModeWatcher != null)
            {
                // A new delegate over the same instance method compares equal, so this removes the
                // handler added in SetRegistryWatcher.
                powerSaveModeWatcher.RegChanged -= new EventHandler(OnPowerRegChanged);
                Logger.Warn("Microphone audioMonitor Release", "UnInitRegistryWatcher");
                powerSaveModeWatcher.Dispose();
                powerSaveModeWatcher = null;
            }
        }

        // 初始化语言资源
        private void InitLanguage()
        {
            // Hyphens become underscores, e.g. en-US becomes en_US, matching the file name
            // SetLanguage builds.
            string language = Regist.GetCurrentLanguage().Replace('-', '_');
            Logger.Warn("[SmartSound]language: [" + language + "]", "InitLanguage");
            if (!SetLanguage(language))
            {
                Logger.Error("[SmartSound]SetLanguage Failed!", "InitLanguage");
                return;
            }

            // Right-to-left layout is applied only after a language file loaded, and only for
            // values starting with ar.
            if (Regist.GetCurrentLanguage().StartsWith("ar"))
            {
                USERCONTROL.FlowDirection = FlowDirection.RightToLeft;
            }
        }

        // 设置Language语言资源
        private bool SetLanguage(string language)
        {
            // Unsupported languages fall back to en_US, giving ../Language/en_US.xml.
            if (!Regist.IsSupportLanguage(language))
            {
                language = defaultLanguage;
            }

            XmlDataProvider provider = this.TryFindResource("Language") as XmlDataProvider;

            if (provider == null)
            {
                Logger.Error("[SmartSound]SmartSound not found language", "SetLanguage");
                return false;
            }

            try
            {
                // Any exception while setting or refreshing the source is logged and reported as
                // false, so InitLanguage skips the layout step.
                provider.Source = new Uri("../Language/" + language + ".xml", UriKind.Relative);
                provider.Refresh();
                return true;
            }
            catch
            {
                Logger.Error("[SmartSound]set multi language failed!", "SetLanguage");
                return false;
            }
        }

        /// <summary>
        /// Title and tooltip always get the same style; values outside 0 to 4 leave both unchanged.
        /// Invoke makes it callable from any thread, including from inside another Invoke already
        /// on the UI thread.
        /// </summary>
        public void SetSmartSoundIntroStr(int val)
        {
            this.Dispatcher.Invoke(() =>
            {
                switch (val)
                {
                    case (int)MicroMode.OFF:
                        TitleTextBlock.Style = (Style)this.Resources["OFF"];
                        TitleTextBlockToolTip.Style = (Style)this.Resources["OFF"];
                        break;
                    case (int)MicroMode.ON_SLIENT:
                        TitleTextBlock.Style = (Style)this.Resources["ON_SLIENT"];
                        TitleTextBlockToolTip.Style = (Style)this.Resources["ON_SLIENT"];
                        break;
                    case (int)MicroMode.ON_VOICE:
                        TitleTextBlock.Style = (Style)this.Resources["ON_VOICE"];
                        TitleTextBlockToolTip.Style = (Style)this.Resources["ON_VOICE"];
                        break;
                    case (int)MicroMode.ON_CLEAR:
                        TitleTextBlock.Style = (Style)this.Resources["ON_CLEAR"];
                        TitleTextBlockToolTip.Style = (Style)this.Resources["ON_CLEAR"];
                        break;
                    case (int)MicroMode.NOT:
                        TitleTextBlock.Style = (Style)this.Resources["NOT"];
                        TitleTextBlockToolTip.Style = (Style)this.Resources["NOT"];
                        break;
                    default:
                        break;
                }
            });
        }

        // 点击SmartSound按钮
        void SettingButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool isPrivate = false;
            int privacyStatus = (int)CommonUtils.PrivacySettings.NOT_AGREE;
            Regist.GetCurrentBridaFenPrivacyStatus(ref privacyStatus);
            if(privacyStatus == (int)CommonUtils.PrivacySettings.NOT_AGREE)
            {
                // isPrivate records that consent was missing at click time. Consent runs in the
                // external PriteRa.exe with arguments run privacy, and a background thread waits
                // for it so the UI thread is not blocked.
                isPrivate = true;
                //打开授权弹窗
                System.Threading.Thread thread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        Logger.Debug("[SmartSound]Open privacy", "SettingButtonDown");
                        Process process = new Process();
                        process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory.ToString() + "PriteRa.exe";
                        Logger.Debug("[SmartSound]" + process.StartInfo.FileName.ToString(), "SettingButtonDown");
                        process.StartInfo.Arguments = "run privacy";
                        process.Start();
                        //等待程序授权完成
                        process.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("[SmartSound]Open privacy failed " + ex.ToString(), "SettingButtonDown");
                    }
                    // Re-read after the process exits or fails to start; only if consent is now
                    // given is the page opened, marshalled to the UI thread by OpenMircophonePage.
                    Regist.GetCurrentBridaFenPrivacyStatus(ref privacyStatus);
                    if(privacyStatus != (int)CommonUtils.PrivacySettings.NOT_AGREE)
                    {
                        OpenMircophonePage(isPrivate);
                    }
                }));
                thread.Start();
            }

            // Runs in both cases: without consent the page opens at once with isPrivate true, and
            // the worker thread may open another one after consent.
            OpenMircophonePage(isPrivate);
        }

        private void OpenMircophonePage(bool isPrivate)
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    var microphonepage = new MicroPhonePage(isPrivate);
                    // 设置窗口初始位置
                    microphonepage.WindowStartupLocation = WindowStartupLocation.Manual;
                    
                    // Window.GetWindow returns null when the control is not hosted in a window;
                    // the resulting exception is caught and logged below.
                    var parentWindow = Window.GetWindow(this);
                    var top = parentWindow.Top;
                    var height = parentWindow.ActualHeight;
                    var left = parentWindow.Left;

                    microphonepage.Left = left;
                    // The page is first placed at the bottom of the primary screen so it shows out
                    // of view; only after Show is its ActualHeight known for the final position.
                    microphonepage.Top = SystemParameters.PrimaryScreenHeight;

                    microphonepage.Show();

                    // Aligns the page's bottom with the parent's bottom, e.g. parent Top 100 and
                    // height 600 with a 300-high page gives Top 400.
                    microphonepage.Top = top + height - microphonepage.ActualHeight;
                    Logger.Debug($"[SmartSound]parentWindow.ActualHeight = {parentWindow.ActualHeight}, microphonepage.ActualHeight = {microphonepage.ActualHeight}", "OpenMircophonePage");
                    Logger.Debug($"[SmartSound]parentWindow Left = {parentWindow.Left}, Top = {parentWindow.Top}", "OpenMircophonePage");
                    Logger.Debug($"[SmartSound]Open MicroPhonePage Left = {microphonepage.Left}, Top = {microphonepage.Top}", "OpenMircophonePage");
                }
                catch (Exception ex)
                {
                    Logger.Error("[SmartSound]Open MicroPhonePage failed" + ex.ToString(), "OpenMircophonePage");
                }
            });
        }

        // 声波图刷新
        private void DoPaint(object state)
        {
            // Runs on a thread-pool thread. When both levels equal NORMAL_CAPTURE_RAW_DATA and
            // there is no capture, ticks are skipped except one: an active tick sets updateOnce,
            // the first idle tick clears it and paints, and later idle ticks return.
            if(SharedMemory.RawSoundBarData == (int)SharedMemory.RawFlags.NORMAL_CAPTURE_RAW_DATA && SharedMemory.FilteredSoundBarData == (int)SharedMemory.RawFlags.NORMAL_CAPTURE_RAW_DATA && !CommonUtils.GetIsCapture())
            {
                if(!updateOnce)
                {
                    return;
                }

                updateOnce = false;
            }
            else
            {
                updateOnce = true;
            }

            Paint();
        }

        private void Paint()
        {
            // BeginInvoke queues the update so the timer thread never waits on the UI thread; the
            // image changes only while capturing with the algorithm in use.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (CommonUtils.GetIsCapture() && CommonUtils.IsAlgorithmUsing())
                {
                    // A filtered level of 50 gives ceil(3.0) = 3 and OnImage3, 100 gives 6, and 0
                    // gives index 0, which has no digit from 1 to 6 and falls back to OnImage1.
                    int imageIndex = (int)Math.Ceiling(SharedMemory.FilteredSoundBarData * imagePrecent);
                    string imageName = imageIndex.ToString();
                    if (Regex.Matches(imageIndex.ToString(), "[1-6]").Count == 0)
                    {
                        imageName = imageMinIndex.ToString();
                    }
                    Image.Source = (BitmapImage)this.Resources["OnImage" + imageName];
                }
            }));
        }

        /// <summary>
        /// Handles version-3 registry changes; the previous capture flag is kept so a switch to
        /// capturing can be detected.
        /// </summary>
        private void ReSetIsAlgorithmReg(object sender, EventArgs e)
        {
            bool temp = CommonUtils.IsCapture;
            CommonUtils.IsCapture = CommonUtils.GetIsCapture();
            // Only on a change from not capturing to capturing with shared memory set up: the
            // algorithm registry flag is reset to NOT_EXIST and SharedMemory's sign is set
            // atomically so other threads see it.
            if(SharedMemory.isInitialized && !temp && CommonUtils.IsCapture)
            {
                Regist.SetCurrentBridaFenIsAlgorithm((int)CommonUtils.IsAlgorithmReg.NOT_EXIST);
                Logger.Warn("reset isAlgorithm = 0", "ReSetIsAlgorithmReg");
                Interlocked.Exchange(ref SharedMemory.Instance.sign, true);
            }

            OnAudioRegChanged();
        }

        /// <summary>
        /// 调用能力注册表更新，对图标进行相应变换
        /// </summary>
        private void OnAudioRegChanged()
        {
            //保持可点击状态
            this.Dispatcher.Invoke(() =>
            {
                menuButton.IsEnabled = true;
                menuButton.Opacity = 1;
            });

            // Called by the version-3 watcher, SharedMemory's algorithm-support callback and
            // VisualizationInit; the button enabled above is disabled again below only when
            // capturing without the algorithm.
            if (CommonUtils.GetIsCapture() && CommonUtils.IsAlgorithmUsing())
            {
                SendMessage();
            }
            else
            {
                // Off path: the view model drops the sound ability, then the card shows the off
                // image and the registry mode title.
                smartsoundViewModel.DisableSoundAbility();
                this.Dispatcher.Invoke(() =>
                {
                    Border.Background = (System.Windows.Media.Brush)this.Resources["Open_off"];
                    Image.Source = (BitmapImage)this.Resources["OffImage"];

                    if (CommonUtils.GetIsCapture() && !CommonUtils.IsAlgorithmUsing())
                    {
                        menuButton.IsEnabled = false;
                        menuButton.Opacity = 0.4;
                    }

                    int microphoneStatus = 0;
                    Regist.GetCurrentBridaFenMicrophoneMode(ref microphoneStatus);
                    SetSmartSoundIntroStr(microphoneStatus);
                });
            }

            // Runs last so an active power-save mode can override the title set above.
            SetPowerSaveMode();
        }

        /// <summary>
        /// 当MicrophoneStatus的注册表更新，对图标进行相应变换
        /// </summary>
        private void ToSendMessage(object sender, EventArgs e)
        {
            // Older-platform counterpart of OnAudioRegChanged: capture alone decides on or off,
            // and the menu button is left as it is.
            if (CommonUtils.GetIsCapture())
            {
                SendMessage();
            }
            else
            {
                smartsoundViewModel.DisableSoundAbility();
                this.Dispatcher.Invoke(() =>
                {
                    Border.Background = (System.Windows.Media.Brush)this.Resources["Open_off"];
                    Image.Source = (BitmapImage)this.Resources["OffImage"];
                    int microphoneStatus = 0;
                    Regist.GetCurrentBridaFenMicrophoneMode(ref microphoneStatus);
                    SetSmartSoundIntroStr(microphoneStatus);
                });
            }
            SetPowerSaveMode();
        }

        /// <summary>
        /// Enables the ability on the UI thread even without consent; the on background and image
        /// are applied only once privacy is agreed, and version 3 swaps OnImage for OnImage1, the
        /// lowest frame Paint uses.
        /// </summary>
        private void SendMessage()
        {
            this.Dispatcher.Invoke(() =>
            {
                smartsoundViewModel.EnableSoundAbility();
                int microphoneStatus = 0;
                Regist.GetCurrentBridaFenMicrophoneMode(ref microphoneStatus);
                int privacyStatus = 0;
                Regist.GetCurrentBridaFenPrivacyStatus(ref privacyStatus);
                if (privacyStatus != (int)CommonUtils.PrivacySettings.NOT_AGREE)
                {
                    Border.Background = (System.Windows.Media.Brush)this.Resources["Open_on"];
                    Image.Source = (BitmapImage)this.Resources["OnImage"];
                    if (CommonUtils.IsSupportVersion3())
                    {
                        Image.Source = (BitmapImage)this.Resources["OnImage1"];
                    }
                }
                SetSmartSoundIntroStr(microphoneStatus);
            });
        }

        private void OnPowerRegChanged(object sender, EventArgs e)
        {
            SetPowerSaveMode();
        }

        /// <summary>
        /// Either returns early and leaves the title as it is (power save unsupported or no
        /// consent) or sets it: ON_CLEAR while power save is on, otherwise the registry microphone
        /// mode.
        /// </summary>
        private void SetPowerSaveMode()
        {
            int powerSaveModeSupportStatus = (int)CommonUtils.SupportStatus.NOT_SUPPORT;
            Regist.GetPowerSaveModeSupportStatus(ref powerSaveModeSupportStatus);
            if (powerSaveModeSupportStatus == (int)CommonUtils.SupportStatus.NOT_SUPPORT)
            {
                Logger.Warn("Don't support PowerSaveMode", "SetPowerSaveMode");
                return;
            }

            int privacyStatus = (int)CommonUtils.PrivacySettings.NOT_AGREE;
            Regist.GetCurrentBridaFenPrivacyStatus(ref privacyStatus);
            if (privacyStatus == (int)CommonUtils.PrivacySettings.NOT_AGREE)
            {
                Logger.Warn("Not Agree Privacy", "SetPowerSaveMode");
                return;
            }

            bool captureStatus = true;
            if (CommonUtils.IsSupportVersion3())
            {
                // On version 3, capturing without the algorithm turns the override off; e.g.
                // capture true and algorithm false gives false, so the mode title shows even with
                // power save on.
                captureStatus = !CommonUtils.GetIsCapture() || CommonUtils.IsAlgorithmUsing();
            }

            if (powerSaveModeSupportStatus != (int)CommonUtils.SupportStatus.NOT_SUPPORT && captureStatus)
            {
                int powerSaveModeStatus = (int)CommonUtils.PowerSaveModeStatus.OFF;
                Regist.GetPowerSaveModeStatus(ref powerSaveModeStatus);
                if (powerSaveModeStatus == (int)CommonUtils.PowerSaveModeStatus.ON)
                {
                    SetSmartSoundIntroStr((int)MicroMode.ON_CLEAR);
                    return;
                }
            }

            Logger.Warn("Exit Power Save Mode", "SetPowerSaveMode");
            int microphoneStatus = 0;
            Regist.GetCurrentBridaFenMicrophoneMode(ref microphoneStatus);
            SetSmartSoundIntroStr(microphoneStatus);
        }
    }
}
