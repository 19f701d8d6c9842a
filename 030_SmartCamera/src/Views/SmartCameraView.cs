/*
 * Shows the smart camera card and keeps it in step with the camera state stored in the registry.
 * The constructor builds a table that maps each CameraMode to a refresh method, loads the UI
 * language, renders the current state and starts two registry watchers. A change under either
 * watched key reruns Init. Init queues work on the UI dispatcher that reads the current mode and
 * runs the matching refresh method. That method sets the status text and tooltip style, the card's
 * opacity and enabled state, and the background and icon, and tells the view model to enable or
 * disable the camera card. The settings button opens SmartCameraPage aligned to the bottom of the
 * parent window.
 */
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using SmartCamera.ViewModels;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using VelveNia.Core;
using SmartCamera.Common;
using BelvaRel;

namespace SmartCamera.Views
{
    public partial class SmartCameraView
    {
        /// <summary>
        /// Applied to the icon, title, text and More element in the closed and driver-error views;
        /// RefreshNormalCardStyle restores the normal values.
        /// </summary>
        private const double CAMERA_CLOSE_OPACITY = 0.4;
        private const double NORMAL_TITLE_TEXT_OPACITY = 0.9;
        private const double NORMAL_TEXT_OPACTIY = 0.6;

        private RegistryWatcher watcher;
        private RegistryWatcher driverWatcher;
        /// <summary>
        /// Maps each camera state to the method that redraws the card for it; any state missing
        /// from the table is drawn as a driver error.
        /// </summary>
        private Dictionary<CameraMode, Action> refreshUIByModeDic;
        /// <summary>
        /// Created in the constructor before Init is called, because every refresh method uses it
        /// to enable or disable the camera card.
        /// </summary>
        private SmartCameraViewModel smartModule = null;

        public SmartCameraView()
        {
            InitializeComponent();
            // The mode table and the view model are built before Init, so both exist by the time
            // Init's queued work runs.
            InitRefreshActionDic();
            SetAlignment();
            smartModule = new SmartCameraViewModel();
            InitLanguage();
            Init();
            InitRegistryWatcher();
            Logger.Warn("[SmartCamera]SmartCameraView Init End", ".ctor");
        }

        private void InitRegistryWatcher()
        {
            // Both watchers call the same handler, so a change to either the smart-camera key or
            // the Windows camera key redraws the whole card from the registry.
            watcher = new RegistryWatcher("HKEY_CURRENT_USER", Regist.SMART_CAMERA_REG_PATH);
            watcher.RegChanged += ReInitByEvent;
            watcher.Start();
            driverWatcher = new RegistryWatcher("HKEY_CURRENT_USER", Regist.WINDOWS_CAMERA_REG_PATH);
            driverWatcher.RegChanged += ReInitByEvent;
            driverWatcher.Start();
            BelvaRel.Util.Logger.Debug("[SmartCamera]SetRegistryWatcher", "InitRegistryWatcher");
            // The watchers are disposed once the dispatcher starts shutting down, so they stop
            // raising change events while the application closes.
            this.Dispatcher.ShutdownStarted += OnUnLoaded;
        }

        private void ReInitByEvent(object sender, EventArgs e)
        {
            Init();
        }

        private void OnUnLoaded(object sender, EventArgs e)
        {
            BelvaRel.Util.Logger.Debug("[SmartCamera]OnloadRegistryWatcher", "OnUnLoaded");
            watcher.Dispose();
            driverWatcher.Dispose();
        }

        private void InitRefreshActionDic()
        {
            refreshUIByModeDic = new Dictionary<CameraMode, Action>();
            refreshUIByModeDic.Add(CameraMode.OFF, RefreshUIByOffMode);
            refreshUIByModeDic.Add(CameraMode.MORE_THAN_ONE, RefreshUIByMoreMode);
            refreshUIByModeDic.Add(CameraMode.CORRECT_SIGHT, RefreshUIByCorrectSight);
            refreshUIByModeDic.Add(CameraMode.FOCUS_PERSON, RefreshUIByFocusMode);
            refreshUIByModeDic.Add(CameraMode.BEAUTY_PERSON, RefreshUIByBeautyPerson);
            refreshUIByModeDic.Add(CameraMode.CUSTOM_BACKGROUND, RefreshUIByCustomBackMode);
            refreshUIByModeDic.Add(CameraMode.FILTER_DRIVER_ERROR, RefreshUIByDriverError);
            refreshUIByModeDic.Add(CameraMode.CAMERA_CLOSE, RefreshUIByCloseMode);
        }

        private void SetAlignment()
        {
            // When the system reports right-aligned menu drops, reflection sets the private static
            // field behind SystemParameters.MenuDropAlignment to false, so WPF treats menu drop
            // alignment as left-aligned in this process.
            bool value = SystemParameters.MenuDropAlignment;
            if (value)
            {
                Type t = typeof(SystemParameters);
                System.Reflection.FieldInfo field = t.GetField("_menuDropAlignment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                field.SetValue(null, false);
            }
        }

        private void Init()
        {
            try
            {
                // Lookup and redraw are queued on the dispatcher, so UI elements are touched only
                // through it, whichever thread calls Init; the catch covers only the queuing, not
                // the queued work.
                this.Dispatcher.InvokeAsync(new Action(() =>
                {
                    var mode = Regist.GetCurrentCameraStatus();
                    BelvaRel.Util.Logger.Debug("[SmartCamera]CameraMode: mode = " + mode.ToString(), "Init");

                    Action matchAction = null;
                    // For example, a mode read as CameraMode.FOCUS_PERSON runs
                    // RefreshUIByFocusMode, and any value not in the table falls through to the
                    // driver-error view.
                    if(refreshUIByModeDic.TryGetValue(mode, out matchAction))
                    {
                        matchAction();
                    }
                    else
                    {
                        RefreshUIByDriverError();
                    }
                })
                );
            }
            catch (Exception ex)
            {
                Logger.Debug("[SmartCamera]Init fail, " + ex.Message, "Init");
            }
        }

        private void RefreshUIByOffMode()
        {
            // Off mode keeps the card fully visible and clickable but shows the off icon and
            // background.
            Text.Style = (Style)this.FindResource("OFF");
            TextToolTip.Style = (Style)this.FindResource("OFF");
            RefreshNormalCardStyle();
            Border.Background = (Brush)this.FindResource("Open_off");
            string onImgPath = Regist.FormatResPath("res/drawable/SmartCamera/ic_camera_off@4x.png");
            Image.Source = new BitmapImage(new Uri(onImgPath));

            // Whether the camera card is enabled depends only on whether the local camera is in
            // use, not on the mode.
            if (Regist.IsLocalCameraUsed())
            {
                smartModule.EnableCameraCard();
            }
            else
            {
                smartModule.DisableCameraCard();
            }
        }

        private void RefreshUIByMoreMode()
        {
            Text.Style = (Style)this.FindResource("OPEN");
            TextToolTip.Style = (Style)this.FindResource("OPEN");
            RefreshUIByOpenStyle();
        }

        private void RefreshUIByCustomBackMode()
        {
            Text.Style = (Style)this.FindResource("ON_CUSTOM_BACKGROUND");
            TextToolTip.Style = (Style)this.FindResource("ON_CUSTOM_BACKGROUND");
            RefreshUIByOpenStyle();
        }

        private void RefreshUIByFocusMode()
        {
            Text.Style = (Style)this.FindResource("ON_FOCUS_PERSON");
            TextToolTip.Style = (Style)this.FindResource("ON_FOCUS_PERSON");
            RefreshUIByOpenStyle();
        }

        private void RefreshUIByBeautyPerson()
        {
            Text.Style = (Style)this.FindResource("ON_BEAUTY_PERSON");
            TextToolTip.Style = (Style)this.FindResource("ON_BEAUTY_PERSON");
            RefreshUIByOpenStyle();
        }

        private void RefreshUIByCorrectSight()
        {
            Text.Style = (Style)this.FindResource("ON_CORRECT_SIGHT");
            TextToolTip.Style = (Style)this.FindResource("ON_CORRECT_SIGHT");
            RefreshUIByOpenStyle();
        }

        /// <summary>
        /// All "on" modes share this step: it restores normal card styling, then shows the on icon
        /// and background with an enabled card if the local camera is in use, or the off icon and
        /// background with a disabled card otherwise.
        /// </summary>
        private void RefreshUIByOpenStyle()
        {
            RefreshNormalCardStyle();
            string onImgPath = Regist.FormatResPath("res/drawable/SmartCamera/ic_camera_on@4x.png");
            if (Regist.IsLocalCameraUsed())
            {
                Border.Background = (Brush)this.FindResource("Open_on");
                Image.Source = new BitmapImage(new Uri(onImgPath));
                smartModule.EnableCameraCard();
            }
            else
            {
                Border.Background = (Brush)this.FindResource("Open_off");
                onImgPath = Regist.FormatResPath("res/drawable/SmartCamera/ic_camera_off@4x.png");
                Image.Source = new BitmapImage(new Uri(onImgPath));
                smartModule.DisableCameraCard();
            }
        }

        private void RefreshNormalCardStyle()
        {
            // Resets every property that the close and driver-error views change, so a registry
            // change that leaves a dimmed state restores the full-opacity, clickable card.
            menuButton.Style = (Style)this.FindResource("CardButton");
            menuButton.IsEnabled = true;
            Image.Opacity = 1.0;
            TitleText.Opacity = NORMAL_TITLE_TEXT_OPACITY;
            Text.Opacity = NORMAL_TEXT_OPACTIY;
            More.Opacity = 1.0;
        }

        private void RefreshUIByCloseMode()
        {
            Text.Style = (Style)this.FindResource("ON_CAMERA_CLOSE");
            TextToolTip.Style = (Style)this.FindResource("ON_CAMERA_CLOSE");
            // The settings button is disabled and the card is dimmed to CAMERA_CLOSE_OPACITY,
            // while the camera card's enabled state still follows whether the local camera is in
            // use.
            menuButton.Style = (Style)this.FindResource("CardButtonCameraClose");
            menuButton.IsEnabled = false;
            Image.Opacity = CAMERA_CLOSE_OPACITY;
            TitleText.Opacity = CAMERA_CLOSE_OPACITY;
            Text.Opacity = CAMERA_CLOSE_OPACITY;
            More.Opacity = CAMERA_CLOSE_OPACITY;

            Border.Background = (Brush)this.FindResource("Open_off");
            string onImgPath = Regist.FormatResPath("res/drawable/SmartCamera/ic_camera_not@4x.png");
            Image.Source = new BitmapImage(new Uri(onImgPath));

            if (Regist.IsLocalCameraUsed())
            {
                smartModule.EnableCameraCard();
            }
            else
            {
                smartModule.DisableCameraCard();
            }
        }

        private void RefreshUIByDriverError()
        {
            Text.Style = (Style)this.FindResource("ON_CAMERA_NOT_SUPPORT");
            TextToolTip.Style = (Style)this.FindResource("ON_CAMERA_NOT_SUPPORT");
            // Same dimmed look as the closed state, but with the not-supported text, and the
            // camera card is always disabled, whatever the local camera state.
            menuButton.Style = (Style)this.FindResource("CardButtonCameraClose");
            menuButton.IsEnabled = false;
            Image.Opacity = CAMERA_CLOSE_OPACITY;
            TitleText.Opacity = CAMERA_CLOSE_OPACITY;
            Text.Opacity = CAMERA_CLOSE_OPACITY;
            More.Opacity = CAMERA_CLOSE_OPACITY;

            Border.Background = (Brush)this.FindResource("Open_off");
            string onImgPath = Regist.FormatResPath("res/drawable/SmartCamera/ic_camera_not@4x.png");
            Image.Source = new BitmapImage(new Uri(onImgPath));

            smartModule.DisableCameraCard();
        }

        void SettingButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                SmartCameraPage SmartCameraPage = new SmartCameraPage();
                // Manual placement lets the Left and Top set below take effect: the page's left
                // edge lines up with the parent's left edge and its bottom edge with the parent's
                // bottom.
                SmartCameraPage.WindowStartupLocation = WindowStartupLocation.Manual;
                var parentWindow = Window.GetWindow(this);
                var parentLocationY = parentWindow.Top;
                var parentHeight = parentWindow.ActualHeight;
                SmartCameraPage.Left = parentWindow.Left;
                // For example, a parent with Top 100 and ActualHeight 800 and a page with Height
                // 300 give Top 600, so the page ends at 900, level with the parent's bottom.
                SmartCameraPage.Top = parentLocationY + parentHeight - SmartCameraPage.Height;
                SmartCameraPage.Show();
                // The second-page event is reported only after Show returns; any exception in
                // these steps is logged and skips the report.
                DataReporter.OpenSecondPage();
                Logger.Debug("[SmartSound]parentWindow.ActualHeight = " + parentWindow.ActualHeight + ", microphonepage.ActualHeight = " + SmartCameraPage.ActualHeight, nameof(SettingButtonDown));
                Logger.Debug("[SmartCamera]Open SmartCameraPage", nameof(SettingButtonDown));
            }
            catch
            {
               Logger.Debug("[SmartCamera]Open SmartCameraPage failed", nameof(SettingButtonDown));
            }
        }

        ///languages
        private bool SetLanguage(string language)
        {
            // Unsupported language codes fall back to en_US before the file path is built.
            if(!Regist.IsSupportLanguage(language))
            {
                language = "en_US";
            }
            var languageRes = this.TryFindResource("Language") as XmlDataProvider;
            if (languageRes == null)
            {
                Logger.Error("[SmartCamera]language not found", nameof(SetLanguage));
                return false;
            }

            try
            {
                // The language file is chosen by name relative to the view, so en_US loads
                // ../Language/en_US.xml; Refresh makes the bindings pick up the new data.
                languageRes.Source = new Uri("../Language/" + language + ".xml", System.UriKind.Relative);
                languageRes.Refresh();
                return true;
            }
            catch
            {
                Logger.Error("[SmartCamera]set multi language failed!", nameof(SetLanguage));
                return false;
            }
        }

        private void InitLanguage()
        {
            String language = Regist.GetCurrentLanguage();
            Logger.Warn("[SmartCamera]language: [" + language + "]", "InitLanguage");
            // If loading fails the method returns early, so the right-to-left layout below is not
            // applied either.
            if (!SetLanguage(language))
            {
                Logger.Error("[SmartCamera]SetLanguage Failed!", "InitLanguage");
                return;
            }
            // Any language code starting with "ar" switches the whole control to right-to-left
            // layout.
            if (Regist.GetCurrentLanguage().StartsWith("ar"))
            {
                this.USERCONTROL.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }
    }
}
