/*
 * Drives the cast toolbar button's enabled, active and drop-down flags from the device lists held
 * by the CastViewDataExchange singleton. Init runs RefreshState once and then subscribes three
 * handlers on the shared Prism event aggregator. Each handler filters its event and re-runs
 * RefreshState, which sends each connected phone, pad or TV to a per-type method that sets
 * DevName, DevType, IsEnabled, DisableTag and MultiScCanDropDown. A click shows a tips popup when
 * IsEnabled is false; otherwise it calls TriggerFeature, which publishes a LaunchEvent when
 * nothing suitable is connected and a DevNotifyEvent for the first connected phone, pad or TV when
 * something is.
 */
using System.Linq;
using System.Windows;
using HwMdcClientW;
using ZalneLio.Common;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using Prism.Events;
using WeltaVio.Common;

namespace ZalneLio.ViewModels
{
    /// <summary>
    /// 投屏按钮viewmodel
    /// </summary>
    public class CastViewModel : ToolViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bindable properties below. After any RefreshState run that
        /// changes them, devType holds "none", "phone", "pad" or "tv".
        /// </summary>
        private bool disableTag = false;
        private string toolName = string.Empty;
        private string devName = string.Empty;
        private bool isEnabled = false;
        private string devType = string.Empty;
        private bool multiScCanDropDown = false;

        /// <summary>
        /// Module key passed to LanguageHelper when OnToolClick looks up the tips text. Being
        /// static, it is shared by every instance.
        /// </summary>
        private static string dllName = "ZalneLio";
        /// <summary>
        /// Gets or sets the name of the tool.
        /// </summary>
        /// <value>
        /// The name of the tool.
        /// </value>
        public override string ToolName
        {
            get
            {
                return toolName;
            }
            // Unlike the other setters in this class, this one raises no PropertyChanged, so
            // bindings to ToolName are not told when it changes.
            set
            {
                toolName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [disable tag].
        /// </summary>
        /// <value>
        /// <c>true</c> if [disable tag]; otherwise, <c>false</c>.
        /// </value>
        public override bool DisableTag
        {
            get
            {
                return disableTag;
            }

            set
            {
                // True while the cast feature is connecting, connected or disconnecting, as
                // decided by IsCastStatusChange. The notification fires on every assignment, even
                // when the value is unchanged.
                disableTag = value;
                OnPropertyChanged("DisableTag");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                // OnToolClick reads this flag. False shows the tips popup, and true goes on to
                // TriggerFeature.
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the name of the dev.
        /// </summary>
        /// <value>
        /// The name of the dev.
        /// </value>
        public string DevName
        {
            get
            {
                return devName;
            }

            set
            {
                devName = value;
                OnPropertyChanged("DevName");
            }
        }

        /// <summary>
        /// 类名为 DevType 的属性值
        /// </summary>
        /// <value>
        /// 当前设备的类型
        /// </value>
        public string DevType
        {
            get
            {
                return devType;
            }

            set
            {
                devType = value;
                OnPropertyChanged("DevType");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [multi sc can drop down].
        /// </summary>
        /// <value>
        /// <c>true</c> if [multi sc can drop down]; otherwise, <c>false</c>.
        /// </value>
        public override bool MultiScCanDropDown
        {
            get
            {
                return multiScCanDropDown;
            }

            set
            {
                // Set only by the refresh methods and ForbiddenState. It is true only for an
                // active TV, or for an active pad when the local pad type is not CLIENT_PAD.
                multiScCanDropDown = value;
                OnPropertyChanged("MultiScCanDropDown");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZalneLio.ViewModels.CastViewModel"/> class.
        /// </summary>
        public CastViewModel()
        {
            Logger.Warn("[Tool] CastViewModel ctor", ".ctor");

            // Normal, press and hover all start with the off icon. ForbiddenState later resets
            // these same three paths.
            NormalImagePath = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            PressImagePath = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            HoverImagePath = "/res/drawable/hwmdc/ic_synergy_off@2x.png";

            // The on icon and the blue background are assigned only here, and no other method in
            // this class changes them.
            DisableImagePath = "/res/drawable/hwmdc/ic_synergy_on@2x.png";
            DisableBkPath = "#0A59F7";
            // Hides the common button and the snipper pull-down and shows the pull-down and
            // multi-screen pull-down parts, which match the MultiScPullDownStyle template assigned
            // next.
            IsToolsCommonButton = Visibility.Collapsed;
            IsToolsPullDownButton = Visibility.Visible;
            IsSnipperPullVisible = Visibility.Collapsed;
            IsMultiScPullVisible = Visibility.Visible;
            //pad 投屏按钮样式
            ButtonTempleStyle = ToolsItemStyle.MultiScPullDownStyle;
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        public override void Init()
        {
            // Refreshing before subscribing makes the button reflect the device lists that already
            // exist before any change event arrives.
            RefreshState();
            SubscribeEvents();
        }

        /// <summary>
        /// 订阅事件
        /// </summary>
        private void SubscribeEvents()
        {
            // These calls use Prism's default subscription options, so each handler runs on the
            // thread that publishes the event, and the property changes it triggers happen on that
            // thread too.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                .GetEvent<ToolDevStateChangedvent>().Subscribe(this.RecvToolDevStateEvent);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                .GetEvent<ToolDevLostEvent>().Subscribe(this.RecvToolDevLostEvent);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                .GetEvent<ToolDevFeatureStateEvent>().Subscribe(this.RecvDevFeatureStateChangedEvent);
        }

        private void RecvDevFeatureStateChangedEvent(DevBaseEvent info)
        {
            // Both null checks must come before the Debug log, because that log dereferences
            // devFeatureStateInfo.
            if (null == info.devId)
            {
                Logger.Error("[CastViewModel] ReceiveDevFeatureStateChangedEvent devId is null",
                    "RecvDevFeatureStateChangedEvent");
                return;
            }

            if (null == info.devFeatureStateInfo)
            {
                Logger.Error("[CastViewModel] ReceiveDevFeatureStateChangedEvent devFeatureStateInfoW is null",
                    "RecvDevFeatureStateChangedEvent");
                return;
            }
                

            Logger.Debug(string.Concat("[CastViewModel]", "devid : ", info.devId, "DevFeatureW:",
                info.devFeatureStateInfo.GetDevFeature(), " featureState :", info.devFeatureStateInfo.GetFeatureState()),
                    "RecvDevFeatureStateChangedEvent");

            // Only the three cast features lead to a refresh. A state change for any other feature
            // returns here.
            if (DevFeatureW.DEV_FEATURE_PAD_CAST != info.devFeatureStateInfo.GetDevFeature() &&
                DevFeatureW.DEV_FEATURE_PHONE_CAST != info.devFeatureStateInfo.GetDevFeature() &&
                DevFeatureW.DEV_FEATURE_TV_CAST != info.devFeatureStateInfo.GetDevFeature())
            {
                return;
            }
            //获取当前设备数据
            var curDev = Singleton<CastViewDataExchange>.GetInstance.toolDevList.FirstOrDefault(t => t.DevId == info.devId);
            if (curDev == null)
            {
                Logger.Warn("[CastViewModel]ToolDevList Find curDev is null", "RecvDevFeatureStateChangedEvent");
                return;
            }
            Logger.Warn("[CastViewModel] RecvDevFeatureStateChanged RefreshState", "RecvDevFeatureStateChangedEvent");
            RefreshState();
        }

        /// <summary>
        /// Receives the tool dev state event.
        /// </summary>
        /// <param name="info">The information.</param>
        private void RecvToolDevStateEvent(DevBaseEvent info)
        {
            // Returns only when both conditions hold: the device is null and devId is exactly the
            // empty string. For example, a null devId with a null device still passes through to
            // RefreshState.
            if (null == info.device && info.devId == string.Empty)
            {
                Logger.Error("[CastViewModel]mdcDeviceW is null", "RecvToolDevStateEvent");
                return;
            }

            Logger.Warn("[CastViewModel] RecvToolDevState RefreshState", "RecvToolDevStateEvent");
            RefreshState();
        }

        /// <summary>
        /// Receives the tool dev lost event.
        /// </summary>
        /// <param name="info">The information.</param>
        private void RecvToolDevLostEvent(DevBaseEvent info)
        {
            // A null, empty or whitespace-only devId is logged and ignored. Any other id triggers
            // a full refresh.
            if (string.IsNullOrWhiteSpace(info.devId))
            {
                Logger.Warn("[CastViewModel]devId is null", "RecvToolDevLostEvent");
                return;
            }

            Logger.Warn("[CastViewModel] RecvToolDevLost RefreshState", "RecvToolDevLostEvent");
            RefreshState();
        }

        /// <summary>
        /// 暂不处理
        /// </summary>
        /// <param name="info"></param>
        private void RecvToolDevFindEvent(DevBaseEvent info)
        {
            // Ignores events without a device and events reporting a disconnected device. Any
            // other state triggers a full refresh.
            if (null == info.device)
            {
                Logger.Error("mdcDeviceW is null", "RecvToolDevFindEvent");
                return;
            }

            // 找到设备为未连接状态
            if (info.devState == DeviceStateW.DEVICE_DISCONNECTED)
            {
                return;
            }
            RefreshState();
        }

        /// <summary>
        /// 界面刷新
        /// </summary>
        private void RefreshState()
        {
            //已连接设备为0，界面灰化
            if (Singleton<CastViewDataExchange>.GetInstance.curConnDevList.Count == 0)
            {
                // Both early exits in this method set DevType to "none" before calling
                // ForbiddenState. DevName is left as it was, so the last shown name remains.
                Logger.Warn("[CastViewModel] RefreshState No dev.", "RefreshState");

                DevType = "none";
                ForbiddenState();
                return;
            }
            //未连接设备为0，界面灰化
            var curDevs = Singleton<CastViewDataExchange>.GetInstance.toolDevList.Where(t => t.ConnectStatus != DeviceStateW.DEVICE_DISCONNECTED && t.DeviceTypeW != DeviceTypeW.SMART_WATCH);
            if (curDevs.Count() == 0)
            {
                Logger.Warn("[CastViewModel]curDev is not connect", "RefreshState");

                DevType = "none";
                ForbiddenState();
                return;
            }

            Logger.Debug("[CastViewModel]" + "curDevs count is " + curDevs.Count(), "RefreshState");

            // Each matching device overwrites the same properties, so the last one in list order
            // wins. With a connected phone followed by a connected TV, the TV's name and flags
            // remain. Devices of any other type are skipped, and if every device is skipped the
            // properties keep their previous values.
            foreach (var curDev in curDevs)
            {
                if (curDev.DeviceTypeW == DeviceTypeW.SMART_PHONE)
                {
                    RefreshPhoneState(curDev);
                }
                else if (curDev.DeviceTypeW == DeviceTypeW.SMART_PAD)
                {
                    RefreshPadState(curDev);
                }
                else if (curDev.DeviceTypeW == DeviceTypeW.SMART_TV)
                {
                    RefreshTVState(curDev);
                }
            }
        }

        /// <summary>
        /// refresh TV state
        /// </summary>
        /// <param name="curDev"></param>
        private void RefreshTVState(ToolDevVM curDev)
        {
            // Name, type and IsEnabled are set before the support check. An unsupported TV
            // therefore still shows its name, with IsEnabled false, while DisableTag and
            // MultiScCanDropDown keep whatever values they had.
            DevName = curDev.DeviceName;
            DevType = "tv";
            IsEnabled = true;
            if (!curDev.IsSupportFeature(DevFeatureW.DEV_FEATURE_TV_CAST))
            {
                Logger.Debug("DevName: " + DevName + " is not Support DEV_FEATURE_TV_CAST", "RefreshTVState");
                IsEnabled = false;
                return;
            }

            // The map is indexed only after IsSupportFeature has returned true for the same
            // feature.
            FeatureStateW currentFeatureState = curDev.FeatureInfoMap[DevFeatureW.DEV_FEATURE_TV_CAST];
            Logger.Debug("TV state is :" + currentFeatureState, "RefreshTVState");
            //show button disable
            if (IsCastStatusChange(currentFeatureState))
            {
                DisableTag = true;
                MultiScCanDropDown = true;
            }
            else
            {
                DisableTag = false;
                MultiScCanDropDown = false;
            }
        }

        /// <summary>
        /// 刷新Pad状态
        /// </summary>
        private void RefreshPadState(ToolDevVM curDev)
        {
            // Follows the same pattern as the TV refresh, checking the pad cast feature instead.
            DevName = curDev.DeviceName;
            DevType = "pad";
            IsEnabled = true;

            if (!curDev.IsSupportFeature(DevFeatureW.DEV_FEATURE_PAD_CAST))
            {
                Logger.Debug("DevName: " + DevName + " is not Support DEV_FEATURE_PAD_CAST", "RefreshPadState");
                IsEnabled = false;
                return;
            }

            FeatureStateW currentFeatureState = curDev.FeatureInfoMap[DevFeatureW.DEV_FEATURE_PAD_CAST];
            Logger.Debug("Pad state is :" + currentFeatureState, "RefreshPadState");
            if (IsCastStatusChange(currentFeatureState))
            {
                DisableTag = true;

                // While the pad cast is active, the drop-down is allowed only when the local pad
                // type is not CLIENT_PAD.
                var padType = CommonTools.GetPadType();
                if (padType == CommonTools.PadType.CLIENT_PAD)
                    MultiScCanDropDown = false;
                else
                    MultiScCanDropDown = true;
            }
            else
            {
                DisableTag = false;
                MultiScCanDropDown = false;
            }
        }

        /// <summary>
        /// 刷新phone状态
        /// </summary>
        /// <param name="curDev"></param>
        private void RefreshPhoneState(ToolDevVM curDev)
        {
            // Follows the same pattern as the TV refresh, checking the phone cast feature instead.
            DevName = curDev.DeviceName;
            DevType = "phone";
            IsEnabled = true;

            if (!curDev.IsSupportFeature(DevFeatureW.DEV_FEATURE_PHONE_CAST))
            {
                Logger.Debug("DevName: " + DevName + " is not Support DEV_FEATURE_PHONE_CAST", "RefreshPhoneState");
                IsEnabled = false;
                return;
            }

            FeatureStateW currentFeatureState = curDev.FeatureInfoMap[DevFeatureW.DEV_FEATURE_PHONE_CAST];
            Logger.Debug("PHONE state is :" + currentFeatureState, "RefreshPhoneState");
            // For a phone, MultiScCanDropDown is false in both branches, so only DisableTag
            // reflects the feature state.
            if (IsCastStatusChange(currentFeatureState))
            {
                DisableTag = true;
                MultiScCanDropDown = false;
            }
            else
            {
                DisableTag = false;
                MultiScCanDropDown = false;
            }
        }

        /// <summary>
        /// Called when [tool click].
        /// </summary>
        public override void OnToolClick()
        {
            Logger.Debug("Cast OnToolClick", "OnToolClick");
            // The usage report is sent on every click, before the enabled check.
            DataReporter.StartFunc("Multi-Screen Collaboration");
            // The tips popup path uses the last value RefreshState left in IsEnabled. An
            // unsupported phone, pad or TV leads here.
            if (!IsEnabled)
            {
                // 先弹窗再显示页面
                IsOpen = true;
                // 弹窗文案
                TipsText = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_TIPS_CAST");
                return;
            }

            TriggerFeature();
        }

        /// <summary>
        /// 投屏按钮功能，判断一键跳转及发送功能按钮状态
        /// </summary>
        public void TriggerFeature()
        {
            //未连接设备通知界面跳至登录页面
            if (Singleton<CastViewDataExchange>.GetInstance.curConnDevList.Count == 0)
            {
                // With no connected devices at all, the launch command is published instead of a
                // device notification.
                Logger.Warn("No connected dev.", "TriggerFeature");

                PushLaunchEvent();
                return;
            }

            GetSettingFromReg();

            // Unlike RefreshState, this filter does not exclude watches. The type selection below
            // leaves them out anyway.
            var curDevs = Singleton<CastViewDataExchange>.GetInstance.toolDevList.Where(t => t.ConnectStatus != DeviceStateW.DEVICE_DISCONNECTED);
            if (curDevs.Count() == 0)
            {
                Logger.Debug("curDevs is no connected dev.", "TriggerFeature");

                PushLaunchEvent();
                return;
            }

            // Picks the first phone, pad or TV in list order. For a list of watch, pad, phone, the
            // pad is chosen, while RefreshState's last-wins loop would show the phone.
            var curDev = curDevs.FirstOrDefault(t => t.DeviceTypeW == DeviceTypeW.SMART_PHONE || t.DeviceTypeW == DeviceTypeW.SMART_PAD || t.DeviceTypeW == DeviceTypeW.SMART_TV);

            Logger.Debug("curDevs Count: " + curDevs.Count(), "TriggerFeature");
            if (curDev == null)
            {
                Logger.Debug("curDev is null", "TriggerFeature");
                PushLaunchEvent();
                return;
            }

            Logger.Debug("curDev DevId: " + curDev.DevId + " DeviceTypeW: " + curDev.DeviceTypeW + " ConnectStatus: " + curDev.ConnectStatus, "TriggerFeature");

            /*跳转页面按钮特性1.未连接状态选择不同设备连接;2.已连接状态跳转查看已连接状态详情*/

            if (curDev.DeviceTypeW == DeviceTypeW.SMART_PHONE)
            {
                Logger.Debug("curDev DeviceTypeW is SMART_PHONE", "TriggerFeature");
                // Each device type is paired with its own cast feature id in the notification.
                PushToolStateDeliverEvent(curDev, DevFeatureW.DEV_FEATURE_PHONE_CAST);
            }
            else if (curDev.DeviceTypeW == DeviceTypeW.SMART_PAD)
            {
                Logger.Debug("curDev DeviceTypeW is SMART_PAD", "TriggerFeature");
                PushToolStateDeliverEvent(curDev, DevFeatureW.DEV_FEATURE_PAD_CAST);
            }
            else if (curDev.DeviceTypeW == DeviceTypeW.SMART_TV)
            {
                Logger.Debug("curDev DeviceTypeW is SMART_TV", "TriggerFeature");
                PushToolStateDeliverEvent(curDev, DevFeatureW.DEV_FEATURE_TV_CAST);
            }
        }

        /// <summary>
        /// Pushes the launch event.
        /// </summary>
        private void PushLaunchEvent()
        {
            // The same local command with a fixed parameter string is published for all three
            // fallback cases in TriggerFeature.
            var launchCmd = new LaunchCmd { type = ClientCmdType.LOCAL_COMMAND, param = "para /feature MyDevicePageTipsCast" };
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(launchCmd);
        }

        /// <summary>
        /// 推送设备状态
        /// </summary>
        /// <param name="curDev"></param>
        private void PushToolStateDeliverEvent(ToolDevVM curDev, DevFeatureW devFeature)
        {
            // isSupportFeature is set to true here without calling curDev.IsSupportFeature. The
            // support check is made only in the refresh methods, through IsEnabled.
            var info = new DevBaseEvent()
            {
                type = DevEventType.EVENT_TOOL_DEV_NOTIFY,
                devId = curDev.DevId,
                devState = curDev.ConnectStatus,
                devFeatureId = devFeature,
                isSupportFeature = true,
            };

            // The event is published before it is logged, so the log line appears after
            // subscribers on the publishing thread have run.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Publish(info);
            Logger.Debug("[CastViewModel]" + "DevId: " + (info.devId) + " ConnectStatus: " + info.devState + " FeatureId: " + devFeature + " IsSupportFeature: " + info.isSupportFeature, "PushToolStateDeliverEvent");
        }

        /// <summary>
        /// Gets settings from reg.
        /// </summary>
        private void GetSettingFromReg()
        {
            //初始化跳转参数
            string curModle = "Mirror";
            CommonTools.ReadReg("VelveNia", "padMode", "mode", out curModle);
            switch (curModle)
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
        /// 禁用状态
        /// </summary>
        private void ForbiddenState()
        {
            // Resets the three images to the off icon, clears both active flags and sets IsEnabled
            // to true. A click in this state therefore reaches TriggerFeature, which finds no
            // suitable device and publishes the launch command.
            NormalImagePath = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            PressImagePath  = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            HoverImagePath  = "/res/drawable/hwmdc/ic_synergy_off@2x.png";

            DisableTag = false;
            IsEnabled = true;
            MultiScCanDropDown = false;
        }

        /// <summary>
        /// Determines whether [is cast status change] [the specified current feature state].
        /// </summary>
        /// <param name="currentFeatureState">State of the current feature.</param>
        /// <returns></returns>
        private bool IsCastStatusChange(FeatureStateW currentFeatureState)
        {
            // Returns true only for CONNECTING, DISCONNECTING or CONNECTED. Every other
            // FeatureStateW value gives false and clears DisableTag in the callers.
            return currentFeatureState == FeatureStateW.CONNECTING ||
                currentFeatureState == FeatureStateW.DISCONNECTING ||
                currentFeatureState == FeatureStateW.CONNECTED;
        }

        /// <summary>
        /// 取消初始化
        /// </summary>
        /// <returns></returns>
        public override bool Uninit()
        {
            // Returns true and does no other work.
            return true;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke makes raising the event a no-op when nothing is bound.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
}
