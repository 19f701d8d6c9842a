/*
 * Popup window that toggles four camera effects and opens a separate settings program. Each click
 * handler first calls CheckAlgoValid, reads the current state from Regist, then calls an Update
 * method that restyles the label on the dispatcher, writes the new state back and reports it.
 * Correct sight and beauty person exclude each other, as do focus person and custom background:
 * turning one on switches the other off after a 100 ms pause. The window closes itself on its
 * second deactivation and publishes card-visibility events when it is shown and when it is hidden.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Events;
using SmartCamera.Common;

namespace SmartCamera.Views;

public partial class SmartCameraPage : Window
{
    private const int BACKGROUND_REPLACE_CUSTOM = 5;
    private const int CHANGE_WAIT_TIME = 100;
    /// <summary>
    /// Starts true so the first Deactivated event after opening is ignored; WindowDeactivated
    /// clears it then, and every later deactivation closes the window.
    /// </summary>
    private bool closeByParent = true;

    public SmartCameraPage()
    {
        InitializeComponent();
        base.Deactivated += WindowDeactivated;
        base.Closing += WindowOnClosing;
        Init();
    }

    public void Init()
    {
        try
        {
            // All setup runs through Dispatcher.Invoke so it executes on the window's UI thread;
            // an exception at any step is caught below and only logged, and the steps after it do
            // not run.
            Dispatcher.Invoke(delegate
            {
                InitLanguage();
                InitWindows();
                // Each mode label takes its style from the stored on/off state, so the window
                // reflects settings saved before it opened.
                CorrectSightMode.Style = GetModelStyle(Regist.IsCorrectSightUsed());
                FocusPersonMode.Style = GetModelStyle(Regist.IsFocusPersonUsed());
                CustomBacgroundMode.Style = GetModelStyle(Regist.IsCustomBackgroudUsed());
                BeautyPersonMode.Style = GetModelStyle(Regist.IsBeautyPersonUsed());
                OperateSecondWindow(operateType: true);
                Logger.Debug("[SmartCameraPage]Init", "Init");
            });
        }
        catch (Exception ex)
        {
            Logger.Debug("[SmartCameraPage]Init failed, " + ex.Message, "Init");
        }
    }

    public void OperateSecondWindow(bool operateType)
    {
        Logger.Debug(string.Format("SmartCameraPage OperateSecondWindow, operateType:{0}", operateType), "OperateSecondWindow");
        // Both events are published for show and hide alike; only isVisible in the second one
        // differs.
        Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(new LaunchCmd
        {
            type = ClientCmdType.FEATURE_LAUNCH_SHOW_CARD
        });
        Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<FeatureCardVisibleEvent>().Publish(new FeatureCardVisibleEventStruct
        {
            featureId = "SmartCamera",
            isVisible = operateType
        });
    }

    /// <summary>
    /// Maps an on/off state to the Label_True or Label_False resource; FindResource throws if the
    /// resource is missing, and the callers' catch blocks log that.
    /// </summary>
    private Style GetModelStyle(bool isUsed)
    {
        if (!isUsed)
        {
            return (Style)FindResource("Label_False");
        }
        return (Style)FindResource("Label_True");
    }

    private void WindowDeactivated(object sender, EventArgs e)
    {
        if (closeByParent)
        {
            closeByParent = false;
            return;
        }
        // Close runs before the hide event is published; the Closing handler has already removed
        // this handler by then, so a deactivation raised while closing does not call Close again.
        Close();
        OperateSecondWindow(operateType: false);
        Logger.Debug("[SmartCameraPage]Close", "WindowDeactivated");
    }

    private void WindowOnClosing(object sender, CancelEventArgs e)
    {
        base.Deactivated -= WindowDeactivated;
    }

    private void ClickCorrectSight(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // When the algorithm is not valid, the settings program is launched instead and
            // nothing is toggled.
            if (CheckAlgoValid())
            {
                bool isCorrectSightUsed = Regist.IsCorrectSightUsed();
                UpdateCorrectSight(!isCorrectSightUsed);
                bool isBeautyPersonUsed = Regist.IsBeautyPersonUsed();
                // Example: correct sight off and beauty person on; the click turns correct sight
                // on, then 100 ms later turns beauty person off. Turning correct sight off never
                // touches beauty person.
                if (!isCorrectSightUsed && isBeautyPersonUsed)
                {
                    Thread.Sleep(100);
                    UpdateBeautyPerson(!isBeautyPersonUsed);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Debug("[SmartCameraPage]Set CorrectSight error" + ex.Message, "ClickCorrectSight");
        }
    }

    private void UpdateCorrectSight(bool status)
    {
        // Only the style is set on the UI thread; the stored setting and the report follow
        // afterwards on the calling thread.
        Dispatcher.Invoke(delegate
        {
            CorrectSightMode.Style = GetModelStyle(status);
        });
        Regist.SetCorrectSightUsed(status);
        DataReporter.CorrectSight(status);
        Logger.Debug("[SmartCameraPage]Set CorrectSight " + status, "UpdateCorrectSight");
    }

    private void ClickBeautyPerson(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (CheckAlgoValid())
            {
                bool isBeautyPersonUsed = Regist.IsBeautyPersonUsed();
                UpdateBeautyPerson(!isBeautyPersonUsed);
                bool isCorrectSightUsed = Regist.IsCorrectSightUsed();
                // Mirrors the correct sight rule: enabling beauty person also turns correct sight
                // off if it is on.
                if (!isBeautyPersonUsed && isCorrectSightUsed)
                {
                    Thread.Sleep(100);
                    UpdateCorrectSight(!isCorrectSightUsed);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Debug("[SmartCameraPage]Set BeautyPerson error" + ex.Message, "ClickBeautyPerson");
        }
    }

    private void UpdateBeautyPerson(bool status)
    {
        Dispatcher.Invoke(delegate
        {
            BeautyPersonMode.Style = GetModelStyle(status);
        });
        Regist.SetBeautyPersonUsed(status);
        DataReporter.BeautyPerson(status);
        Logger.Debug("[SmartCameraPage]Set BeautyPerson " + status, "UpdateBeautyPerson");
    }

    private void ClickFocusPerson(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (CheckAlgoValid())
            {
                bool isFocusPersonUsed = Regist.IsFocusPersonUsed();
                // The background mode is read before UpdateFocusPerson runs, so the check below
                // sees the state from before this click.
                int customBackgroundMode = Regist.GetCustomBackgroundMode();
                UpdateFocusPerson(!isFocusPersonUsed);
                // Background mode 0 means off. Example: focus off, background mode 3; focus turns
                // on, then UpdateCustomBackground(3) saves 3 as the previous mode and sets the
                // background to 0.
                if (!isFocusPersonUsed && customBackgroundMode != 0)
                {
                    Thread.Sleep(100);
                    UpdateCustomBackground(customBackgroundMode);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Debug("[SmartCameraPage]Set FocusPerson error" + ex.Message, "ClickFocusPerson");
        }
    }

    private void UpdateFocusPerson(bool status)
    {
        Dispatcher.Invoke(delegate
        {
            FocusPersonMode.Style = GetModelStyle(status);
        });
        Regist.SetFocusPersonUsed(status);
        DataReporter.FocusPerson(status);
        Logger.Debug("[SmartCameraPage]Set FocusPerson " + status, "UpdateFocusPerson");
    }

    private void ClickCustomBackground(object sender, MouseButtonEventArgs e)
    {
        try
        {
            if (CheckAlgoValid())
            {
                int customBackgroundMode = Regist.GetCustomBackgroundMode();
                bool isFocusPersonUsed = Regist.IsFocusPersonUsed();
                UpdateCustomBackground(customBackgroundMode);
                // Only when this click turned the background on (it was 0) and focus person is on
                // is focus person switched off.
                if (customBackgroundMode == 0 && isFocusPersonUsed)
                {
                    Thread.Sleep(100);
                    UpdateFocusPerson(!isFocusPersonUsed);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Debug("[SmartCameraPage]Set CustomBackgroun error" + ex.Message, "ClickCustomBackground");
        }
    }

    /// <summary>
    /// premode is the mode before the click: any value above 0 turns the background off and 0 turns
    /// it back on, so the label shows used exactly when premode is 0.
    /// </summary>
    private void UpdateCustomBackground(int premode)
    {
        Dispatcher.Invoke(delegate
        {
            CustomBacgroundMode.Style = GetModelStyle(premode == 0);
        });
        if (premode > 0)
        {
            // The current mode is saved as the previous mode so the next enable can restore it.
            Regist.SetPreCustomBackground(premode);
            Regist.SetCustomBackground(0);
            DataReporter.CustomBackground(0);
            Logger.Debug("[SmartCameraPage]Set CustomBackgroun mode " + 0, "UpdateCustomBackground");
            return;
        }
        int preCustomBackgroundMode = Regist.GetPreCustomBackgroundMode();
        string customBackgrondImagePath = Regist.GetCustomBackgrondImagePath();
        // Restores the previous mode, falling back to mode 1 when no previous mode was saved or
        // when mode 5 is saved but its image file does not exist. Example: a saved 5 with the
        // image deleted gives 1; a saved 3 gives 3.
        if (preCustomBackgroundMode == 0 || (preCustomBackgroundMode == 5 && !File.Exists(customBackgrondImagePath)))
        {
            preCustomBackgroundMode = 1;
        }
        Regist.SetCustomBackground(preCustomBackgroundMode);
        DataReporter.CustomBackground(preCustomBackgroundMode);
        Logger.Debug("[SmartCameraPage]Set CustomBackgroun mode " + preCustomBackgroundMode, "UpdateCustomBackground");
    }

    private void ClickMoreSetting(object sender, MouseButtonEventArgs e)
    {
        try
        {
            StartSmartCameraUI();
            DataReporter.OpenCameraUI();
            Logger.Debug("[SmartCameraPage]Start SmartCameraUI", "ClickMoreSetting");
        }
        catch
        {
            Logger.Error("[SmartCameraPage]Start SmartCameraUI failed", "ClickMoreSetting");
        }
    }

    /// <summary>
    /// Launches SmartCameraUI.exe from the running executable's directory with the argument run;
    /// Process.Start throws if the file cannot be started, and callers catch that.
    /// </summary>
    private static void StartSmartCameraUI()
    {
        string fileName = Process.GetCurrentProcess().MainModule.FileName;
        FileInfo fileInfo = new FileInfo(fileName);
        Process process = new Process();
        process.StartInfo.FileName = fileInfo.DirectoryName + "\\SmartCameraUI.exe";
        process.StartInfo.Arguments = "run";
        process.Start();
    }

    /// <summary>
    /// Returns false after starting the settings program, so every toggle handler skips its change
    /// until Regist reports the algorithm as valid.
    /// </summary>
    private static bool CheckAlgoValid()
    {
        if (!Regist.IsAlgoValid())
        {
            StartSmartCameraUI();
            return false;
        }
        return true;
    }

    private bool SetLanguage(string language)
    {
        // An unsupported language falls back to en_US.
        if (!Regist.IsSupportLanguage(language))
        {
            language = "en_US";
        }
        XmlDataProvider xmlDataProvider = TryFindResource("Language") as XmlDataProvider;
        if (xmlDataProvider == null)
        {
            Logger.Error("[SmartCameraPage]language not found", "SetLanguage");
            return false;
        }
        try
        {
            // Points the provider at ../Language/<language>.xml as a relative URI and refreshes it
            // so the bound texts reload.
            xmlDataProvider.Source = new Uri("../Language/" + language + ".xml", UriKind.Relative);
            xmlDataProvider.Refresh();
            return true;
        }
        catch
        {
            Logger.Error("[SmartCameraPage]set multi language failed!", "SetLanguage");
            return false;
        }
    }

    private void InitLanguage()
    {
        string currentLanguage = Regist.GetCurrentLanguage();
        Logger.Warn("[SmartCameraPage]language: [" + currentLanguage + "]", "InitLanguage");
        if (!SetLanguage(currentLanguage))
        {
            Logger.Error("[SmartCameraPage]SetLanguage Failed!", "InitLanguage");
        }
        else if (Regist.GetCurrentLanguage().StartsWith("ar"))
        {
            WINDOW.FlowDirection = FlowDirection.RightToLeft;
            More.FlowDirection = FlowDirection.RightToLeft;
        }
    }

    private void InitWindows()
    {
        // Rounded corners and acrylic are applied only on Windows 11; on other systems the layout
        // from the XAML stays unchanged.
        if (!WindowAccentCompositor.IsWindows11())
        {
            return;
        }
        nint hWnd = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
        DWMWINDOWATTRIBUTE dwAttribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
        DWM_WINDOW_CORNER_PREFERENCE attributeValue = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
        // The code treats a return of 0 as success; any other value leaves the window as it is,
        // apart from this log line.
        long num = WindowAccentCompositor.SetWindowAttribute(hWnd, dwAttribute, ref attributeValue);
        Logger.Debug(string.Format("[SmartCameraPage]InitMainWindows ret:[{0}];Environment.OSVersion.Version=[{1}]", num, Environment.OSVersion.Version), "InitWindows");
        if (num == 0L)
        {
            // On success the background picture is hidden, and the border drops its margin and
            // gets a 16-pixel radius and a background with alpha 1 out of 255 before the acrylic
            // composition is applied to the window handle.
            backPic.Visibility = Visibility.Collapsed;
            Thickness margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            borderRadius.Margin = margin;
            borderRadius.CornerRadius = new CornerRadius(16.0);
            borderRadius.Background = new SolidColorBrush(Color.FromArgb(1, 250, 250, 250));
            WindowAccentCompositor windowAccentCompositor = new WindowAccentCompositor();
            windowAccentCompositor.Composite(hWnd);
            BorderMode.Background = (SolidColorBrush)base.Resources["acrylicbackground"];
            BorderMore.Background = (SolidColorBrush)base.Resources["acrylicbackground"];
            // The window is sized to the border, since the border no longer has a margin around
            // it.
            base.Width = borderRadius.Width;
            base.Height = borderRadius.Height;
        }
    }
}
