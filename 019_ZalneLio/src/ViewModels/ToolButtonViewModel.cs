/*
 * Drives one toolbar button: it shows an icon, a caption, a tooltip and an optional pull-down
 * menu, and can play looping frame animations. The constructor reads the tool's settings from the
 * container under a shared name, then InitTool copies them into bindable properties. Setting
 * ToolId subscribes the button to aggregator events filtered by that id, so later changes come in
 * as events. Two DispatcherTimers step through preloaded frame lists, and only one of them runs at
 * a time. ChangeIcon leaves the icon alone while either timer runs, so stopping animations has to
 * come before any icon refresh.
 */
using ZalneLio.Common;
using ZalneLio.Views;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ZalneLio.ViewModels
{
    internal class ToolButtonViewModel : BindableBase
    {
        /// <summary>
        /// Resolves the ToolBaseInfo registered under TOOL_INFO_REGISTER_NAME, which
        /// ToolSetViewModel registers just before resolving a ToolButton. InitTool sets ToolId, and
        /// setting ToolId subscribes to events, so the subscriptions exist before the timer
        /// handlers are attached.
        /// </summary>
        public ToolButtonViewModel(IContainerExtension container, IRegionManager regionManager)
        {
            Logger.Warn($"ToolButtonViewModel init", ".ctor");

            ToolTipVisible = Visibility.Hidden;

            this._container = container;
            this._regionManager = regionManager;

            ToolBaseInfo tool = container.Resolve<ToolBaseInfo>(TOOL_INFO_REGISTER_NAME);
            InitTool(tool);

            selectMenu = container.Resolve<SelectMenu>();

            openingTimer.Tick += RefreshOpeningImg;
            closingTimer.Tick += RefreshClosingImg;
        }

        #region ctrl

        /// <summary>
        /// Loads every png/jpg/jpeg frame in the animation folder and passes each decoded frame to
        /// addAction in name order. If the folder is missing it logs and adds nothing, which leaves
        /// the caller's list empty and the timer interval at its default.
        /// </summary>
        private void SetAnimation(AnimationInfo animation, Action<BitmapImage> addAction)
        {
            Logger.Debug($"animation path :" + animation.DirPath, nameof(SetAnimation));
            string path = animation.DirPath;
            // The existence check uses the absolute folder under the app base directory, but the
            // frame paths below stay relative to DirPath, because GetImage prefixes them with the
            // site-of-origin pack URI.
            string fullPath = AppDomain.CurrentDomain.BaseDirectory + path;
            if (!Directory.Exists(fullPath))
            {
                Logger.Error("animation directory is not exist, path : " + path, nameof(SetAnimation));
                return;
            }
            DirectoryInfo folder = new DirectoryInfo(fullPath);

            List<string> fileNameList = new List<string>(folder.GetFiles().ToList().Select((file) => file.Name)).FindAll(
                    (fileName) => fileName.EndsWith(".png") || fileName.EndsWith(".jpg") || fileName.EndsWith("jpeg"));
            // An ordinal sort on names sets the frame order, so "f01.png" comes before "f02.png",
            // while "f10.png" sorts before "f2.png".
            fileNameList.Sort((a, b) => string.Compare(a, b, StringComparison.Ordinal));

            fileNameList.ForEach(fileName =>
            {
                string curPath = Path.Combine(path, fileName);
                addAction?.Invoke(GetImage(curPath));
            });
        }

        /// <summary>
        /// Runs on each opening-timer tick and shows the next frame. After the last frame, one tick
        /// resets the index to 0 without changing the icon, so the animation loops until the timer
        /// is stopped.
        /// </summary>
        private void RefreshOpeningImg(object sender, EventArgs e)
        {
            // With no frames loaded, the timer stops itself on its first tick instead of ticking
            // forever.
            if (openingAnimationSource.Count == 0)
            {
                Logger.Error("opening animation pic is null, toolId : " + ToolId, nameof(RefreshOpeningImg));
                openingTimer.Stop();
                return;
            }
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                if (openingIndex < openingAnimationSource.Count)
                {
                    Logger.Debug($"opening animation count : {openingAnimationSource.Count}, index : {openingIndex}",
                        nameof(RefreshOpeningImg));
                    Icon = openingAnimationSource[openingIndex];
                    openingIndex++;
                }
                else
                {
                    openingIndex = 0;
                }
            });
        }

        /// <summary>
        /// Works like RefreshOpeningImg, but over the closing frames, and it stops the timer
        /// without logging when that list is empty.
        /// </summary>
        private void RefreshClosingImg(object sender, EventArgs e)
        {
            if (closingAnimationSource.Count == 0)
            {
                closingTimer.Stop();
                return;
            }

            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                if (closingIndex < closingAnimationSource.Count)
                {
                    Logger.Debug($"closing animation count : {closingAnimationSource.Count}, index : {closingIndex}",
                        nameof(RefreshClosingImg));
                    Icon = closingAnimationSource[closingIndex];
                    closingIndex++;
                }
                else
                {
                    closingIndex = 0;
                }
            });
        }

        /// <summary>
        /// Copies the tool settings into bindable properties and preloads both animations. Setting
        /// NormalPath and ActivePath each call ChangeIcon, so the static icon is shown before any
        /// animation runs.
        /// </summary>
        private void InitTool(ToolBaseInfo toolInfo)
        {
            ToolId = toolInfo.ToolId;
            ButtonContent = toolInfo.ToolName;
            ToolIndex = toolInfo.ToolIndex;
            NormalPath = toolInfo.NormalPath;
            ActivePath = toolInfo.ActivePath;
            ToolTips = toolInfo.ToolTips;
            ExtInfo = "";
            bool hasPullDownMenu = toolInfo.HasPulldownMenu;
            // Only one of the pull-down button and the text button is visible at a time; the
            // HAS_PULL_DOWN_BUTTON event later switches them the same way.
            PullDownButtonVisible = hasPullDownMenu ? Visibility.Visible : Visibility.Collapsed;
            TextButtonVisible = hasPullDownMenu ? Visibility.Collapsed : Visibility.Visible;
            // An animation loads only when its info has a non-empty ToolId; otherwise the list
            // stays empty and starting that animation stops at once.
            if (toolInfo.OpeningAnimation != null && !string.IsNullOrEmpty(toolInfo.OpeningAnimation.ToolId))
            {
                SetAnimation(toolInfo.OpeningAnimation, bit => openingAnimationSource.Add(bit));
                int openingCount = openingAnimationSource.Count;
                if (openingCount > 0)
                {
                    // Spreads one pass across one second, so 20 frames give a 50 ms interval.
                    int openingTime = 1000 / openingCount;
                    openingTimer.Interval = new TimeSpan(0, 0, 0, 0, openingTime);
                }
            }
            if (toolInfo.ClosingAnimation != null && !string.IsNullOrEmpty(toolInfo.ClosingAnimation.ToolId))
            {
                SetAnimation(toolInfo.ClosingAnimation, bit => closingAnimationSource.Add(bit));
                int closingCount = closingAnimationSource.Count;
                if (closingCount > 0)
                {
                    // Fits the closing pass into 350 ms, so 7 frames give 50 ms per frame.
                    int closingTime = 350 / closingCount;
                    closingTimer.Interval = new TimeSpan(0, 0, 0, 0, closingTime);
                }
            }
        }

        /// <summary>
        /// Subscribes one handler per ActionType on the shared ToolActionEvent. Each filter reads
        /// ToolId when the event arrives, so only events for this button get through. Handlers that
        /// change bound state marshal onto the UI dispatcher.
        /// </summary>
        private void InitSubscribes()
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                p => ShowMenu(), flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.SHOW_MENU);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
               ShowTips, flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.SHOW_TIPS);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
              AddItem, flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.ADD_ITEM);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
              ClearItems, flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.CLEAR_ITEMS);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                p =>
                {
                    // The value is applied only when the payload is a bool; any other payload is
                    // ignored.
                    if (p.Value is bool active)
                    {
                        IsActive = active;
                    }
                }, p => ToolId.Equals(p.ToolId) && p.Type == ActionType.CHANGE_TOOL_ACTIVE);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                info =>
                {
                    if (info.Value is bool hasMenu)
                    {
                        Application.Current.Dispatcher?.InvokeAsync(() =>
                        {
                            PullDownButtonVisible = hasMenu ? Visibility.Visible : Visibility.Collapsed;
                            TextButtonVisible = hasMenu ? Visibility.Collapsed : Visibility.Visible;
                        });
                    }
                }, p => ToolId.Equals(p.ToolId) && p.Type == ActionType.HAS_PULL_DOWN_BUTTON);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                p => StartOpeningAnimation(), flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.OPENING_ANIMATION);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                p =>
                {
                    if (p.Value is string name)
                    {
                        Application.Current.Dispatcher?.InvokeAsync(() => ButtonContent = name);
                    }
                }, flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.CHANGE_TOOL_NAME);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                p => StartClosingAnimation(), flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.CLOSING_ANIMATION);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                p =>
                {
                    if (p.Value is string flowUsed)
                    {
                        Application.Current.Dispatcher?.InvokeAsync(() => ExtInfo = flowUsed);
                    }
                }, flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.SHOW_FLOW_USED);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                p =>
                {
                    if (p.Value is ToolBaseInfo baseInfo)
                    {
                        Application.Current.Dispatcher?.InvokeAsync(() =>
                        {
                            ButtonContent = baseInfo.ToolName;
                            NormalPath = baseInfo.NormalPath;
                            ActivePath = baseInfo.ActivePath;
                        });
                    }
                }, flt => ToolId.Equals(flt.ToolId) && flt.Type == ActionType.REFRESH_BASE_INFO);
        }

        /// <summary>
        /// Opens the tooltip on the UI thread. If the payload is a non-empty string it replaces the
        /// text first; otherwise the existing text opens again.
        /// </summary>
        private void ShowTips(ToolActionInfo info)
        {
            Logger.Debug($"tool button show tips", nameof(ShowTips));
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                if (info.Value != null && info.Value is string tips && !string.IsNullOrEmpty(tips))
                {
                    Logger.Debug($"tips : " + tips, nameof(ShowTips));
                    ToolTips = tips;
                }
                ToolTipOpen = true;
            });
        }
        /// <summary>
        /// Stops both timers without resetting the frame indexes, so a restarted animation
        /// continues from where it stopped.
        /// </summary>
        public void StopAnimation()
        {
            Logger.Debug($"stop all animation", nameof(StopAnimation));
            StopOpeningAnimation();
            StopClosingAnimation();
        }

        private void StopOpeningAnimation()
        {
            Logger.Debug($"is opening animation running : {openingTimer.IsEnabled}", nameof(StopOpeningAnimation));
            if (openingTimer.IsEnabled)
            {
                Logger.Debug($"stop opening animation", nameof(StopOpeningAnimation));
                openingTimer.Stop();
            }
        }

        private void StopClosingAnimation()
        {
            Logger.Debug($"is closing animation running : {closingTimer.IsEnabled}", nameof(StopClosingAnimation));
            if (closingTimer.IsEnabled)
            {
                Logger.Debug($"stop closing animation", nameof(StopClosingAnimation));
                closingTimer.Stop();
            }
        }


        /// <summary>
        /// Stops the closing animation first, so only one timer ever drives Icon. Calling this
        /// while the opening animation already runs changes nothing.
        /// </summary>
        public void StartOpeningAnimation()
        {
            Logger.Debug($"start opening animation", nameof(StartOpeningAnimation));
            StopClosingAnimation();
            Logger.Debug($"is opening animation running : {openingTimer.IsEnabled}", nameof(StartOpeningAnimation));
            if (!openingTimer.IsEnabled)
            {
                openingTimer.Start();
            }
        }

        /// <summary>
        /// Mirrors StartOpeningAnimation, with the roles of the two timers swapped.
        /// </summary>
        public void StartClosingAnimation()
        {
            Logger.Debug($"start closing animation", nameof(StartClosingAnimation));
            StopOpeningAnimation();
            Logger.Debug($"is closing animation running : {closingTimer.IsEnabled}", nameof(StartClosingAnimation));
            if (!closingTimer.IsEnabled)
            {
                closingTimer.Start();
            }
        }

        /// <summary>
        /// Makes sure the menu view is in the region, then marks it empty, so the next SHOW_MENU
        /// acts as a direct click.
        /// </summary>
        private void ClearItems(ToolActionInfo info)
        {
            Logger.Debug($"resc clear items", nameof(ClearItems));
            SetMenuRegion();
            MenuItemNum = 0;
        }

        /// <summary>
        /// Counts menu items; a count above zero makes ShowMenu open the drop-down instead of
        /// clicking.
        /// </summary>
        private void AddItem(ToolActionInfo info)
        {
            Logger.Debug($"resc add item", nameof(AddItem));
            SetMenuRegion();
            MenuItemNum++;
        }

        /// <summary>
        /// Adds the shared SelectMenu view to this tool's region once. The synchronous Invoke puts
        /// the view in place before the flag is set and before the item count changes.
        /// </summary>
        private void SetMenuRegion()
        {
            Logger.Warn($"HasSetMenuRegion : {HasSetMenuRegion}", nameof(SetMenuRegion));
            if (HasSetMenuRegion)
            {
                return;
            }
            Application.Current.Dispatcher?.Invoke(() => _regionManager.Regions[MenuRegionName].Add(selectMenu));
            HasSetMenuRegion = true;
        }

        /// <summary>
        /// With no items, it reports a click with index -1. Otherwise it opens the drop-down and
        /// publishes a reset-item-width action for this tool.
        /// </summary>
        private void ShowMenu()
        {
            Logger.Debug($"recv show menu", nameof(ShowMenu));
            if (MenuItemNum == 0)
            {
                Singleton<ToolDataExchange>.GetInstance.ToolClick(ToolId, -1);
            }
            else
            {
                Application.Current.Dispatcher?.InvokeAsync(() => MenuOpen = true);
                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Publish(ToolActionInfo.ResetItemWidthAction(ToolId));
            }
        }
        #endregion

        #region props
        /// <summary>
        /// Setting the id also derives the menu region name, for example "TOOL_MENU_REGION_" plus
        /// "abc" gives "TOOL_MENU_REGION_abc", and registers the event subscriptions.
        /// </summary>
        public string ToolId
        {
            get => toolId;
            set
            {
                toolId = value;
                Logger.Warn("set toolId : " + toolId, nameof(ToolId));
                MenuRegionName = MENU_REGION_PRE + toolId;
                InitSubscribes();
            }
        }
        /// <summary>
        /// The setter stores the path and refreshes the icon, but raises no change notification for
        /// the path itself.
        /// </summary>
        public string NormalPath
        {
            get => normalPath;
            set
            {
                normalPath = value;
                ChangeIcon();
            }
        }
        public string ActivePath
        {
            get => activePath;
            set
            {
                activePath = value;
                ChangeIcon();
            }
        }
        /// <summary>
        /// A deactivated button clears ExtInfo. Animations stop before ChangeIcon runs, because
        /// ChangeIcon does nothing while a timer is enabled.
        /// </summary>
        public bool IsActive
        {
            get => isActive;
            set
            {
                isActive = value;
                if (!isActive)
                {
                    ExtInfo = "";
                }
                StopAnimation();
                ChangeIcon();
            }
        }
        public int ToolIndex { get; set; }
        public string MenuRegionName
        {
            get => menuRegionName;
            set => SetProperty(ref menuRegionName, value);
        }
        public Visibility PullDownButtonVisible
        {
            get => pullDownButtonVisible;
            set => SetProperty(ref pullDownButtonVisible, value);
        }
        public Visibility TextButtonVisible
        {
            get => textButtonVisible;
            set => SetProperty(ref textButtonVisible, value);
        }
        /// <summary>
        /// Keeps ToolTipVisible in step with the open flag: Visible when open, Hidden otherwise.
        /// </summary>
        public bool ToolTipOpen
        {
            get => toolTipOpen;
            set
            {
                SetProperty(ref toolTipOpen, value);
                ToolTipVisible = value ? Visibility.Visible : Visibility.Hidden;
            }
        }
        public Visibility ToolTipVisible
        {
            get => toolTipVisible;
            set => SetProperty(ref toolTipVisible, value);
        }
        public string ToolTips
        {
            get => toolTips;
            set => SetProperty(ref toolTips, value);
        }
        public bool MenuOpen
        {
            get => menuOpen;
            set => SetProperty(ref menuOpen, value);
        }
        public Brush BackColor
        {
            get => backColor;
            set => SetProperty(ref backColor, value);
        }
        public BitmapImage Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }
        public string ButtonContent
        {
            get => buttonContent;
            set => SetProperty(ref buttonContent, value);
        }
        public string ExtInfo
        {
            get => extInfo;
            set => SetProperty(ref extInfo, value);
        }
        #endregion

        #region private
        /// <summary>
        /// Picks the active or normal image from IsActive and sets it asynchronously on the UI
        /// thread. It skips the update while an animation runs so it does not fight the frame
        /// timers.
        /// </summary>
        private void ChangeIcon()
        {
            if (openingTimer.IsEnabled || closingTimer.IsEnabled)
            {
                Logger.Warn($"animation is running", nameof(ChangeIcon));
                return;
            }
            string path = IsActive ? ActivePath : NormalPath;
            Logger.Warn($"icon path : " + path, nameof(ChangeIcon));
            Application.Current.Dispatcher?.InvokeAsync(() => Icon = GetImage(path));
        }

        private BitmapImage GetImage(string path)
        {
            Uri uri = new Uri($"{ImgPath}{path}");
            return new BitmapImage(uri);
        }
        #endregion

        private SelectMenu selectMenu { get; set; } = null;
        /// <summary>
        /// The number of ADD_ITEM events since the last CLEAR_ITEMS; it decides how ShowMenu
        /// behaves.
        /// </summary>
        private int MenuItemNum { get; set; } = 0;
        private bool HasSetMenuRegion { get; set; } = false;
        /// <summary>
        /// These default intervals stay in effect only when no frames load; InitTool replaces them
        /// from the frame count.
        /// </summary>
        private readonly DispatcherTimer openingTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 1), IsEnabled = false };
        private readonly DispatcherTimer closingTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 350), IsEnabled = false };
        private readonly List<BitmapImage> openingAnimationSource = new List<BitmapImage>();
        private readonly List<BitmapImage> closingAnimationSource = new List<BitmapImage>();
        /// <summary>
        /// The position of the next frame to show; the tick handlers wrap it back to 0 after the
        /// last frame.
        /// </summary>
        private int openingIndex = 0;
        private int closingIndex = 0;

        private readonly IContainerExtension _container;
        private readonly IRegionManager _regionManager;
        private string toolId;
        private string normalPath;
        private string activePath;
        private bool isActive = false;
        private const string ImgPath = "pack://SiteOfOrigin:,,,";
        /// <summary>
        /// Must match the name ToolSetViewModel uses to register each ToolBaseInfo.
        /// </summary>
        private static readonly string TOOL_INFO_REGISTER_NAME = "TOOL_INFO";
        private static readonly string MENU_REGION_PRE = "TOOL_MENU_REGION_";
        private string menuRegionName;
        private Visibility pullDownButtonVisible;
        private Visibility textButtonVisible;
        private Visibility toolTipVisible;
        private bool toolTipOpen = false;
        private string toolTips;
        private bool menuOpen = false;
        private Brush backColor;
        private BitmapImage icon;
        private string buttonContent;
        private string extInfo;
    }
}
