/*
 * Supplies the eye-protection button's caption, icon and tooltip state for data binding. It
 * mirrors the shared active flag: the icon swaps between the on and off images whenever that flag
 * is set. The flag is refreshed from the display library at construction and whenever a
 * "mainWindow_show" or "refresh_state" event is published.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using EyeProtect.Common;
using EyeProtect.LCDInterface;
using Prism.Mvvm;
using GarvoDor;
using Prism.Events;

namespace EyeProtect.ViewModels
{
    public class EyeProtectViewModel : BindableBase
    {
        private static string NormalImagePath = "/res/drawable/hwmdc/ic_Eye Comfort_off@2x.png";
        private static string ActiveImagePath = "/res/drawable/hwmdc/ic_Eye Comfort_on@2x.png";
        private static string dllName = "EyeProtect";
        private bool toolTipOpen = false;

        private Visibility toolTipVisible;
        private string buttonContent;

        public EyeProtectViewModel()
        {
            Init();
        }

        public bool ToolTipOpen
        {
            get { return toolTipOpen; }
            set
            {
                // ToolTipVisible follows the flag as Visible or Hidden, so the tooltip keeps its
                // layout space while closed.
                ToolTipVisible = value ? Visibility.Visible : Visibility.Hidden;
                SetProperty(ref toolTipOpen, value, nameof(ToolTipOpen));
            }
        }

        public Visibility ToolTipVisible
        {
            get { return toolTipVisible; }
            set { SetProperty(ref toolTipVisible, value, nameof(ToolTipVisible)); }
        }

        private void Init()
        {
            // Registering before the first UpdateStatus means that first assignment already fires
            // ActiveChange and sets the initial icon.
            ToolSingleton<ButtonSateChangeEvent>.GetInstance.RegisterActiveChangeEvent(ActiveChange);
            UpdateStatus();
            ToolTipOpen = false;
            ButtonContent = ToolLanguageHelper.GetNodeName(dllName, "IDS_MCU_EYE_PROTECT");
            InitSubscribe();
        }

        public void ActiveChange(bool isActive)
        {
            // IsActive raises this on whatever thread set it, so the image is built and assigned
            // through the application dispatcher.
            Application.Current.Dispatcher?.InvokeAsync(() => Icon = GetImage(isActive ? ActiveImagePath : NormalImagePath));
        }

        private void InitSubscribe()
        {
            ToolSingleton<ToolEventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolEvent>().Subscribe(UpdateStatus, filt => "mainWindow_show".Equals(filt.type) || "refresh_state".Equals(filt.type));
        }

        private void UpdateStatus()
        {
            ToolSingleton<ButtonSateChangeEvent>.GetInstance.IsActive = LCDInterface.CallLCDEyeProtection.IsOpened();
        }

        private void UpdateStatus(ToolEventPara para)
        {
            UpdateStatus();
        }

        public string ButtonContent
        {
            get { return this.buttonContent; }
            set { SetProperty(ref buttonContent, value, nameof(ButtonContent)); }
        }

        public BitmapImage Icon { get => icon; set => SetProperty(ref icon, value, nameof(Icon)); }

        private BitmapImage GetImage(string path) 
        {
            // Paths resolve against the application's site of origin, the folder it was started
            // from, not against resources embedded in an assembly.
            return new BitmapImage(new Uri("pack://SiteOfOrigin:,,," + path));
        }

        private BitmapImage icon;
    }
}
