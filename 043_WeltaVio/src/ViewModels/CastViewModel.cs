/*
 * Drives the multi-screen collaboration entry button and its drop-down menu. Device state, device
 * lost and feature state events from the aggregator are queued onto the UI dispatcher, where they
 * call RefreshToolState. That method reads the shared tool device list under its lock, sets
 * DevType and DevName, and asks the matching CastViewBase whether the feature is supported and
 * active. Cast views are created lazily per device type and cached, and each change of DevType
 * swaps MenuItems to that view's items. A button click either opens the tooltip, is ignored while
 * a previous trigger is pending, publishes a launch command when no usable device is connected, or
 * publishes a FeatureStateSelected event with the feature that matches the device type.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WeltaVio.Common;
using WeltaVio.Views;
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using Application = System.Windows.Application;
using CommonTools = BelvaRel.Util.CommonTools;

namespace WeltaVio.ViewModels
{
    public class CastViewModel : BindableBase
    {
        /// <summary>
        /// Entry icon images for the inactive and active state, chosen in ChangeActive.
        /// </summary>
        private static readonly string NormalPath = @"/res/drawable/hwmdc/ic_synergy_off@2x.png";
        private static readonly string ActivePath = @"/res/drawable/hwmdc/ic_synergy_on@2x.png";

        private const int SmartTvType = 156;
        private const int ExcludedDeviceType = 2591;

        /// <summary>
        /// 容器
        /// </summary>
        private IContainerExtension _container;

        /// <summary>
        /// Bound menu content; it is cleared and refilled with the current cast view's items every
        /// time DevType actually changes.
        /// </summary>
        public ObservableCollection<UserControl> MenuItems { get; set; } =
            new ObservableCollection<UserControl>();

        /// <summary>
        /// 设备名称 
        /// </summary>
        private string devName;

        /// <summary>
        /// The setter raises no property change itself; it only stores the name and pushes it into
        /// the cached cast view of the current DevType.
        /// </summary>
        public string DevName
        {
            get => devName;
            set
            {
                devName = value;
                SetItemDevName();
            }
        }

        /// <summary>
        /// 菜单是否打开
        /// </summary>
        private bool menuOpen;
        public bool MenuOpen
        {
            get => menuOpen;
            set => SetProperty(ref menuOpen, value);
        }

        /// <summary>
        /// 投屏视图区
        /// </summary>
        private DeviceTypeW devType;

        /// <summary>
        /// Holds one cast view per device type, created on first access through GetCastView and
        /// reused afterwards, so each type keeps its own menu items.
        /// </summary>
        private readonly ConcurrentDictionary<DeviceTypeW, CastViewBase> CastMap =
            new ConcurrentDictionary<DeviceTypeW, CastViewBase>();
        /// <summary>
        /// 切换的设备类型
        /// </summary>
        public DeviceTypeW DevType
        {
            get => devType;
            set
            {
                Logger.Debug($"change devType，old : {DevType}, new : {value}",nameof(DevType));
                // Setting the same type again leaves MenuItems untouched; this matters because
                // RefreshToolState assigns DevType on every refresh.
                if (DevType == value)
                {
                    Logger.Warn("new type is equal old type", nameof(DevType));
                    return;
                }
                // The field is written before GetCastView runs, so the lookup and the menu rebuild
                // use the new type.
                devType = value;

                var castView = GetCastView;
                Logger.Debug("set menu item", nameof(DevType));
                MenuItems.Clear();
                if (castView != null)
                {
                    MenuItems.AddRange(castView.MenuItems);
                }
                Logger.Debug($"menu item num : {MenuItems.Count}",nameof(DevType));

                // The view for the new type receives the current DevName, since the name may have
                // been set while another type was current.
                SetItemDevName();
            }
        }

        /// <summary>
        /// 设置menuItem 设备名称
        /// </summary>
        private void SetItemDevName()
        {
            var castView = GetCastView;
            castView?.SetDevName(DevName);
        }

        /// <summary>
        /// Each access looks up the view for the current DevType and creates it through the factory
        /// on a miss. Whatever the factory returns is stored, null included, and returned on later
        /// accesses, which is why callers test the result for null.
        /// </summary>
        private CastViewBase GetCastView
        {
            get
            {
                if (!CastMap.ContainsKey(DevType))
                {
                    CastMap.TryAdd(DevType, CastViewFactory.CreateCastView(DevType, _container));
                }
                return CastMap[DevType];
            }
        }

        /// <summary>
        /// Set when TriggerFeature publishes a selection and cleared by RefreshToolState when no
        /// device qualifies or a device reports an inactive, available or closed status; while it
        /// is set, button clicks are ignored.
        /// </summary>
        private bool castToolClicked = false;

        /// <summary>
        /// Starts true in the constructor and is then overwritten with each cast view's answer in
        /// RefreshToolState; when false, a click opens the tooltip instead of triggering the
        /// feature.
        /// </summary>
        private bool IsSuportFeature { get; set; } = false;

        public CastViewModel(IContainerExtension container)
        {
            _container = container;
            // Menu-item clicks and the entry button both arrive through OnClick; a show-menu
            // request arrives through OnMenuShow.
            Singleton<ButtonStateChangeEvent>.GetInstance.RegistButtonClickEvent(OnClick);
            Singleton<ButtonStateChangeEvent>.GetInstance.RegistShowMenuEvent(OnMenuShow);

            // 使用binding 绑定Visibility时会有拉伸效果
            ToolTipOpen = false;
            MenuOpen = false;

            // Assigned before the first refresh, so the button is clickable until a cast view
            // reports otherwise.
            IsSuportFeature = true;  // 暂时认为可投屏
            ButtonContent = LanguageHelper.GetNodeName("WeltaVio", "IDS_MCU_MULTI_SCREEN");
            ToolTips = LanguageHelper.GetNodeName("WeltaVio", "IDS_MCU_MDC_TIPS_CAST");
            IcDownVisable = Visibility.Hidden;

            // 初始化调用刷新工具状态
            RefreshToolState();

            // The first refresh runs synchronously on the constructing thread, before any
            // subscription can queue further refreshes.
            InitSubscribe();
        }

        /// <summary>
        /// 初始化订阅事件
        /// </summary>
        private void InitSubscribe()
        {
            // With Prism's default subscribe option, these handlers run on the publishing thread,
            // which is why each of them queues RefreshToolState through the dispatcher instead of
            // calling it directly.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolDevStateChangedvent>()
                .Subscribe(RecvToolDevStateEvent);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolDevLostEvent>()
                .Subscribe(RecvToolDevLostEvent);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolDevFeatureStateEvent>()
                .Subscribe(RecvDevFeatureStateChangedEvent);
        }

        /// <summary>
        /// 收到功能状态消息
        /// </summary>
        /// <param name="info"></param>
        private void RecvDevFeatureStateChangedEvent(DevBaseEvent info)
        {
            if (info.devId == null)
            {
                Logger.Error("[CastViewModel] ReceiveDevFeatureStateChangedEvent devId is null",
                    nameof(RecvDevFeatureStateChangedEvent));
                return;
            }

            if (info.devFeatureStateInfo == null)
            {
                Logger.Error("[CastViewModel] ReceiveDevFeatureStateChangedEvent devFeatureStateInfoW is null",
                    nameof(RecvDevFeatureStateChangedEvent));
                return;
            }

            Logger.Debug($"[CastViewModel]devid:{info.devId}, " +
                         $"DevFeatureW:{info.devFeatureStateInfo.GetDevFeature()}, " +
                         $"featureState:{info.devFeatureStateInfo.GetFeatureState()}, " +
                         $"extInfo:{info.devFeatureStateInfo.GetExtInfo()}",
                nameof(RecvDevFeatureStateChangedEvent));

            bool findItem = false;
            // toolDevList is shared through CastViewDataExchange, so it is only read while holding
            // its Locker.
            lock (Singleton<CastViewDataExchange>.GetInstance.Locker)
            {
                findItem = Singleton<CastViewDataExchange>.GetInstance
                    .toolDevList.Any(t => t.DevId == info.devId);
            }

            // Name updates are accepted only for devices already present in toolDevList; this
            // check does not return, so the feature check below still runs.
            if (info.devFeatureStateInfo.GetDevFeature() == DevFeatureW.DEV_FEATURE_UPDATE_DEV_NAME)
            {
                Logger.Debug("[CastViewModel] ReceiveDevFeatureStateChangedEvent DEV_FEATURE_UPDATE_DEV_NAME",
                    nameof(RecvDevFeatureStateChangedEvent));
                if (findItem)
                {
                    var devName = info.devFeatureStateInfo.GetExtInfo();
                    // When the text contains "name=", its first five characters (the length of
                    // that prefix) are dropped, so "name=MyCar" becomes "MyCar"; text without the
                    // prefix is used unchanged.
                    if (devName.Contains("name="))
                    {
                        devName = devName.Remove(0, 5);
                    }

                    DevName = devName;
                    Logger.Debug("[CastViewModel] DevName has refresh", nameof(RecvDevFeatureStateChangedEvent));
                }
            }

            // Only these four collaboration features lead to a refresh, and only for a known
            // device; any other feature stops after the name handling above.
            if (info.devFeatureStateInfo.GetDevFeature() == DevFeatureW.DEV_FEATURE_WORD_COLLABORATION_ANDROID ||
                info.devFeatureStateInfo.GetDevFeature() == DevFeatureW.DEV_FEATURE_WORD_COLLABORATION_ANDROID_PAD ||
                info.devFeatureStateInfo.GetDevFeature() == DevFeatureW.DEV_FEATURE_WORD_COLLABORATION_ANDROID_CAR ||
                info.devFeatureStateInfo.GetDevFeature() == DevFeatureW.DEV_COLLABORATION_COMMON_EVIDENCE_STATE)
            {
                if (!findItem)
                {
                    Logger.Warn("[CastViewModel]ToolDevList Find curDev is null", nameof(RecvDevFeatureStateChangedEvent));
                    return;
                }

                Logger.Warn("[CastViewModel] RecvDevFeatureStateChanged RefreshState",
                    nameof(RecvDevFeatureStateChangedEvent));
                // 刷新本体状态，入口悬浮按钮状态刷新
                Application.Current.Dispatcher.InvokeAsync(() => { RefreshToolState(); });
            }
        }

        /// <summary>
        /// 工具设备断开后收到的消息
        /// </summary>
        private void RecvToolDevLostEvent(DevBaseEvent info)
        {
            // A lost event without a usable id, including one that is empty or only whitespace,
            // causes no refresh.
            if (string.IsNullOrWhiteSpace(info.devId))
            {
                Logger.Warn("[CastViewModel]devId is null", nameof(RecvToolDevLostEvent));
                return;
            }

            Logger.Warn("[CastViewModel] RecvToolDevLost RefreshState",nameof(RecvToolDevLostEvent));
            Application.Current.Dispatcher.InvokeAsync(() => { RefreshToolState(); });
        }

        /// <summary>
        /// 工具设备状态发生改变后收到的消息
        /// </summary>
        private void RecvToolDevFindEvent(DevBaseEvent info)
        {
            if (info.device == null)
            {
                Logger.Error("mdcDeviceW is null", nameof(RecvToolDevFindEvent));
                return;
            }

            // A device that is merely available counts as not connected, in line with
            // RefreshToolState, so no refresh is queued for it.
            if (info.devState == DeviceStateW.DEVICE_AVAILABLE)
            {
                return;
            }

            Application.Current.Dispatcher.InvokeAsync(() => { RefreshToolState(); });
        }

        /// <summary>
        /// 工具设备状态发生改变后收到的消息
        /// </summary>
        private void RecvToolDevStateEvent(DevBaseEvent info)
        {
            // The event is dropped only when the device is null and devId equals the empty string
            // at the same time; any other combination, a null devId included, triggers a refresh.
            if (info.device == null && info.devId == string.Empty)
            {
                Logger.Error("[CastViewModel]mdcDeviceW is null", nameof(RecvToolDevStateEvent));
                return;
            }

            Logger.Warn("[CastViewModel] RecvToolDevState RefreshState", nameof(RecvToolDevStateEvent));
            Application.Current.Dispatcher.InvokeAsync(() => { RefreshToolState(); });
        }

        /// <summary>
        /// Stores the active flag on the shared ButtonStateChangeEvent and picks the matching icon.
        /// The drop-down arrow is collapsed when the feature is inactive, when no cast view exists,
        /// or when a pad reports the padWatch type; otherwise it follows the cast view's
        /// MenuButtonShow.
        /// </summary>
        private void ChangeActive(bool isActive = false)
        {
            Singleton<ButtonStateChangeEvent>.GetInstance.IsActive = isActive;
            Icon = CastViweUtil.GetImage(isActive ? ActivePath : NormalPath);
            if (!isActive || GetCastView == null)
            {
                IcDownVisable = Visibility.Collapsed;
                return;
            }

            if (DevType == DeviceTypeW.SMART_PAD)
            {
                var value = BelvaRel.Util.CommonTools.GetPadType();
                if (value == BelvaRel.Util.CommonTools.PadType.padWatch)
                {
                    IcDownVisable = Visibility.Collapsed;
                    return;
                }
            }

            IcDownVisable = GetCastView.MenuButtonShow ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 检查工具状态和本体状态，并更新界面对应按钮状态
        /// 此函数会在如下场景调用到：
        /// 1、系统事件触发（Tool设备状态变化、Tool设备断开）
        /// 2、toolDev事件触发（Tool设备状态变化、Tool设备断开、本体UI初始化）
        /// </summary>
        private void RefreshToolState()
        {
            // Only devices whose status is not DEVICE_AVAILABLE and whose type is not
            // ExcludedDeviceType are considered; the list is copied to an array under the lock, so
            // the loop below runs without holding it.
            WeltaVio.Common.ToolDevVM[] curDevs;
            lock (Singleton<CastViewDataExchange>.GetInstance.Locker)
            {
                curDevs = Singleton<CastViewDataExchange>.GetInstance.toolDevList
                    .Where(
                        t => t.ConnectStatus != DeviceStateW.DEVICE_AVAILABLE
                             && (int)t.DeviceTypeW != ExcludedDeviceType).ToArray();
            }

            // Either list being empty resets the button: DevType becomes OTHER_DEVICE, which swaps
            // the menu items, and the icon goes inactive. For example, a connected phone in
            // toolDevList with an empty curConnDevList still leads to this reset.
            if (curDevs.Count() == 0 || Singleton<CastViewDataExchange>.GetInstance.curConnDevList.Count == 0)
            {
                if (Singleton<CastViewDataExchange>.GetInstance.curConnDevList.Count == 0)
                {
                    Logger.Warn("[CastViewModel] RefreshState No dev.", nameof(RefreshToolState));
                }
                if (curDevs.Count() == 0)
                {
                    Logger.Warn("[CastViewModel]curDev is not connect", nameof(RefreshToolState));
                }
                DevType = DeviceTypeW.OTHER_DEVICE;
                ChangeActive(false);
                castToolClicked = false;
                return;
            }
            Logger.Debug("[CastViewModel]curDevs count is " + curDevs.Count(), nameof(RefreshToolState));

            // Each device overwrites DevType, DevName, the supported flag and the active state in
            // turn. With a phone followed by a car in the list, the button ends up showing the
            // car's result.
            foreach (var dev in curDevs)
            {
                DevType = dev.DeviceTypeW;
                DevName = dev.DeviceName;
                if (GetCastView == null)
                {
                    Logger.Warn("current type not surppot castview", nameof(RefreshToolState));
                    continue;
                }
                bool surppotFeature = false;
                bool castIsActive = false;
                // Both flags start false and are passed by ref, so anything the cast view leaves
                // unset counts as unsupported and inactive.
                GetCastView.RefreshState(dev, ref surppotFeature, ref castIsActive);

                IsSuportFeature = surppotFeature;
                ChangeActive(castIsActive);

                // A device that is no longer in an active connection clears the pending-click
                // flag, so the next button click can trigger the feature again.
                if (new[] {
                    DeviceStateW.DEVICE_INACTIVE,
                    DeviceStateW.DEVICE_AVAILABLE,
                    DeviceStateW.DEVICE_CLOSED
                }.Contains(dev.ConnectStatus))
                {
                    castToolClicked = false;
                }
            }
        }

        /// <summary>
        /// icon down 显示
        /// </summary>
        private Visibility icDownVisable;

        public Visibility IcDownVisable
        {
            get => icDownVisable;
            set => SetProperty(ref icDownVisable, value);
        }

        /// <summary>
        /// 入口按钮当前Icon图标
        /// </summary>
        private BitmapImage icon;
        public BitmapImage Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }

        /// <summary>
        /// 悬浮按钮提示文字
        /// </summary>
        private string toolTips;

        public string ToolTips
        {
            get => toolTips;
            set => SetProperty(ref toolTips, value);
        }

        /// <summary>
        /// 入口按钮当前值
        /// </summary>
        private string buttonContent;

        public string ButtonContent
        {
            get => buttonContent;
            set => SetProperty(ref buttonContent, value);
        }

        private bool toolTipOpen = false;
        public bool ToolTipOpen
        {
            get => toolTipOpen;
            set
            {
                SetProperty(ref toolTipOpen, value);
                // Hidden rather than Collapsed keeps the tooltip's layout space reserved while it
                // is invisible.
                ToolTipVisible = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private Visibility toolTipVisible;
        public Visibility ToolTipVisible
        {
            get => toolTipVisible;
            set
            {
                SetProperty(ref toolTipVisible, value);
            }
        }

        #region command

        /// <summary>
        /// 打开菜单
        /// </summary>
        private void OnMenuShow()
        {
            // The cast view loads its menu state first, so MenuOpen is raised only after the items
            // reflect the current registry values.
            if (GetCastView == null)
            {
                Logger.Error("no castview instance, can not show menu",nameof(OnMenuShow));
                return;
            }

            GetCastView.OnMenuShow();
            Logger.Debug("set MenuOpen to true",nameof(OnMenuShow));
            MenuOpen = true;
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        private void OnClick(string para)
        {
            Logger.Warn($"[CastView] tool click, param : {para}",nameof(OnClick));
            // "button" is the entry button itself; every other value is a menu item id. The mode
            // ids go to ModelItemClick, the audio ids go to AudioItemClick, and ids such as
            // "ModelExchange" fall through unhandled.
            if (para == "button")
            {
                ButtonClick();
            }
            else
            {
                if (GetCastView == null)
                {
                    Logger.Error("no castView instance",nameof(OnClick));
                    return;
                }

                switch (para)
                {
                    case "Mirror":
                    case "Expand":
                    case "Share":
                        GetCastView.ModelItemClick(para);
                        break;
                    case "pc":
                    case "oppositeDevice":
                        GetCastView.AudioItemClick(para);
                        break;
                    default:
                        break;
                }
            }
        }

        private void ButtonClick()
        {
            Logger.Debug("Cast OnToolClick",nameof(ButtonClick));
            // The usage report is sent before any check, so it also counts clicks that only open
            // the tooltip or are ignored as repeats.
            DataReporter.StartFunc("Multi-Screen Collaboration");
            if (!IsSuportFeature)
            {
                ToolTipOpen = true;
                return;
            }

            if (castToolClicked)
            {
                Logger.Warn("Cast tool is clicked, do not trigger again, and return", nameof(ButtonClick));
                return;
            }

            TriggerFeature();
        }

        /// <summary>
        /// 触发Tool设备功能
        /// </summary>
        private void TriggerFeature()
        {
            // With no connected device, the launch command is published instead of a feature
            // selection.
            if (Singleton<CastViewDataExchange>.GetInstance.curConnDevList.Count == 0)
            {
                Logger.Warn("No connected dev.",nameof(TriggerFeature));
                PushLaunchEvent();
                return;
            }

            GetSettingFromReg();

            WeltaVio.Common.ToolDevVM curDev;
            WeltaVio.Common.ToolDevVM[] curDevs;
            lock (Singleton<CastViewDataExchange>.GetInstance.Locker)
            {
                // Unlike RefreshToolState, this filter keeps ExcludedDeviceType entries; they are
                // only dropped by the type match below.
                curDevs = Singleton<CastViewDataExchange>.GetInstance.
                    toolDevList.Where(t => t.ConnectStatus != DeviceStateW.DEVICE_AVAILABLE).ToArray();
            }

            if (curDevs.Count() == 0)
            {
                Logger.Debug("curDevs is no connected dev.",nameof(TriggerFeature));
                PushLaunchEvent();
                return;
            }

            // The first device in list order whose type is phone, pad, car or SmartTvType wins;
            // for a list holding a car and then a phone, the car is chosen and its car feature is
            // published.
            curDev = curDevs
                .FirstOrDefault(t => new[]
                {
                    DeviceTypeW.SMART_PHONE,
                    DeviceTypeW.SMART_PAD,
                    DeviceTypeW.SMART_CAR
                }.Contains(t.DeviceTypeW) || (int)t.DeviceTypeW == SmartTvType);

            Logger.Debug("curDevs Count: " + curDevs.Count(),nameof(TriggerFeature));
            if (curDev == null)
            {
                Logger.Debug("curDev is null",nameof(TriggerFeature));
                PushLaunchEvent();
                return;
            }
            // Set before publishing, so any further clicks are ignored until RefreshToolState
            // clears the flag.
            castToolClicked = true;
            Logger.Debug($"curDev DevId: {curDev.DevId} DeviceTypeW: {curDev.DeviceTypeW} ConnectStatus: {curDev.ConnectStatus}",nameof(TriggerFeature));
            if (curDev.DeviceTypeW == DeviceTypeW.SMART_PHONE)
            {
                Logger.Debug("curDev DeviceTypeW is SMART_PHONE", nameof(TriggerFeature));
                PushToolStateDeliverEvent(curDev, DevFeatureW.DEV_FEATURE_WORD_COLLABORATION_ANDROID);
            }
            else if (curDev.DeviceTypeW == DeviceTypeW.SMART_PAD)
            {
                Logger.Debug("curDev DeviceTypeW is SMART_PAD", nameof(TriggerFeature));
                PushToolStateDeliverEvent(curDev, DevFeatureW.DEV_FEATURE_WORD_COLLABORATION_ANDROID_PAD);
            }
            else if ((int)curDev.DeviceTypeW == SmartTvType)
            {
                Logger.Debug("curDev DeviceTypeW is SMART_TV", nameof(TriggerFeature));
                PushToolStateDeliverEvent(curDev, DevFeatureW.DEV_COLLABORATION_COMMON_EVIDENCE_STATE);
            }
            else if (curDev.DeviceTypeW == DeviceTypeW.SMART_CAR)
            {
                Logger.Debug("curDev DeviceTypeW is SMART_CAR", nameof(TriggerFeature));
                PushToolStateDeliverEvent(curDev, DevFeatureW.DEV_FEATURE_WORD_COLLABORATION_ANDROID_CAR);
            }
        }

        /// <summary>
        /// 获取注册表中的设置
        /// </summary>
        private void GetSettingFromReg()
        {
            string mode = "Mirror";
            CommonTools.ReadReg("VelveNia", "padMode", "mode", out mode);
            switch (mode)
            {
                case "Mirror":
                    break;
                case "Expand":
                    break;
                case "Share":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 发射 Launch 事件
        /// </summary>
        private void PushLaunchEvent()
        {
            // The launch command carries a fixed parameter string and is used in every case where
            // no device qualifies.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>()
                .Publish(new LaunchCmd() { type = ClientCmdType.LaunchProc, param = "para /feature MyDevicePageTipsCast" });
        }

        /// <summary>
        /// 设备选择消息推送
        /// </summary>
        /// <param name="curDev">被选中的Tool设备</param>
        private void PushToolStateDeliverEvent(ToolDevVM curDev, DevFeatureW devFeature)
        {
            // Marks the chosen feature as selected by a click and supported, copying the device id
            // and connection status from the chosen device.
            DevBaseEvent ev = new DevBaseEvent();
            ev.type = DevEventType.FeatureStateSelected;
            ev.devId = curDev.DevId;
            ev.devState = curDev.ConnectStatus;
            ev.devFeatureId = devFeature;
            ev.isSupportFeature = true;
            ev.enableTriggerType = EnableTriggerType.CLICK;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Publish(ev);
            Logger.Debug($"[CastViewModel]DevId: {ev.devId} " +
                              $"ConnectStatus: {ev.devState} " +
                              $"FeatureId: {devFeature} " +
                              $"IsSupportFeature: {ev.isSupportFeature}",nameof(PushToolStateDeliverEvent));
        }

        #endregion
    }
}
