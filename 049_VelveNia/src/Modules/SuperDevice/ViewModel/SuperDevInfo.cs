/*
 * Holds one enumerated device's id, name, type, trust flag, feature support and connection state
 * for the device views. It is filled from an MdcDeviceW at construction and refreshed later
 * through SetPlanetInfo. Setting ConnectStatus compares the old and new state, maps the pair to an
 * AnimationTrend through a switch on the previous state and a per-state helper, then reports the
 * id, new state and trend through devStateChangedEvent; renaming reports through
 * devNameChangedEvent. Both callbacks are public fields that stay null until an owner assigns
 * them, so changes made inside the constructor reach no listener. SetParent attaches a PlanetVM,
 * and ChangePicture picks an icon path from a device type and an online flag.
 */
namespace VelveNia.Modules.SuperDevice.ViewModel
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using HwMdcClientW;
    using VelveNia.Views.PlanetsControls;
    using BelvaRel.Util;

    // 保存设备枚举返回的设备信息
    public class SuperDevInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays string.Empty when the constructor receives a null device, and SetPlanetInfo checks
        /// for that value before updating anything.
        /// </summary>
        private string devId = string.Empty;
        private bool isTrust = false;
        private string deviceName;
        private DeviceStateW connectStatus;
        private DeviceTypeW deviceTypeW;
        /// <summary>
        /// Set only by the constructor or the PictureId setter; CheckPictureId builds earphone icon
        /// paths from it and falls back to a default image when it is null or empty.
        /// </summary>
        private string pictureId = "";
        private bool location = false;
        /// <summary>
        /// Written only by the FeatureId setter, which derives it from DeviceType and never stores
        /// the value that was assigned.
        /// </summary>
        private DevFeatureW featureId;
        private bool isSupportFeature;
        /// <summary>
        /// Null until SetParent is called; ConnectStatus checks it to choose its log text and to
        /// decide whether to clear the sound flag on a repeated state.
        /// </summary>
        private PlanetVM planetVM;

        // 界面名称更新回调函数
        public DevNameChangedEvent devNameChangedEvent = null;

        // 界面在线状态更新回调函数
        public DevStateChangedEvent devStateChangedEvent = null;

        /// <summary>
        /// Reads id, name, picture id and type from the device's base info, starts the state at
        /// DEVICE_DISCONNECT and derives the feature. A null device only logs and returns, leaving
        /// every field at its initial value. Both callbacks are still null here, so the setters
        /// called below only log.
        /// </summary>
        public SuperDevInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("SuperDevInfo mdcDevice is null", ".ctor");
                return;
            }

            this.DevId = mdcDevice.GetDevBaseInfo().GetDevId();
            this.DeviceName = mdcDevice.GetDevBaseInfo().GetDevName();
            this.pictureId = mdcDevice.GetDevBaseInfo().GetPictureId();
            this.ConnectStatus = DeviceStateW.DEVICE_DISCONNECT;
            // DeviceType is set before FeatureId below because the FeatureId setter ignores the
            // assigned UNKNOWN_FEATURE and derives the value from the type; for a TAHITI_PC it
            // becomes FLYING_FEATURE.
            this.DeviceType = mdcDevice.GetDevBaseInfo().GetDevType();
            this.IsTrust = isTrust;

            // 默认特性值 （单手指飞行功能）
            this.FeatureId = DevFeatureW.UNKNOWN_FEATURE;
            // True only when the device's supported feature list contains the feature derived just
            // above, for example a PHONE whose list holds SCREEN_SHARE_FEATURE.
            this.IsSupportFeature = mdcDevice.GetSupportFeatures().Contains(this.FeatureId);

            Logger.Debug(
                "SuperDevInfo Add New dev info, devId:" + this.DevId + " DevName:" + this.DeviceName + " IsSupportFeature:" + this.IsSupportFeature.ToString(), ".ctor");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; the property setters in this class report
        /// their changes through the two callback fields instead of calling it.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsTrust
        {
            get { return this.isTrust; }
            set { this.isTrust = value; }
        }

        public string DevId
        {
            get
            {
                return this.devId;
            }

            set
            {
                this.devId = value;
            }
        }

        public string PictureId
        {
            get
            {
                return this.pictureId;
            }

            set
            {
                this.pictureId = value;
            }
        }

        public DevFeatureW FeatureId
        {
            get
            {
                return this.featureId;
            }

            // The assigned value is discarded and the field is recomputed from the current
            // DeviceType, so any assignment acts as a re-derive and gives a different result if
            // DeviceType has not been set yet.
            set
            {
                this.featureId = this.FeatureState();
                Logger.Debug("SuperDevInfo Devid:" + this.DevId + "featureId:" + this.featureId, nameof(FeatureId));
            }
        }

        public bool Location
        {
            get
            {
                return this.location;
            }

            set
            {
                this.location = value;
            }
        }

        public DeviceTypeW DeviceType
        {
            get
            {
                return this.deviceTypeW;
            }

            set
            {
                this.deviceTypeW = value;
            }
        }

        public bool IsSupportFeature
        {
            get
            {
                return this.isSupportFeature;
            }

            set
            {
                this.isSupportFeature = value;
            }
        }

        // devName
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            // Fires devNameChangedEvent on every assignment with the device id and the new name,
            // even when the name has not changed.
            set
            {
                Logger.Debug("SuperDevInfo Update Dev old Name:" + this.deviceName + "to Change New Name:" + value, nameof(DeviceName));
                this.deviceName = value;
                this.devNameChangedEvent?.Invoke(this.DevId, value);
            }
        }

        // 获取特性值
        private DevFeatureW FeatureState()
        {
            // Maps each of four device types to one feature; any other type logs an error and
            // falls back to SCREEN_SHARE_FEATURE, the same value a PHONE gets.
            switch (this.DeviceType)
            {
                case DeviceTypeW.TAHITI_PC:
                    return DevFeatureW.FLYING_FEATURE;
                case DeviceTypeW.PHONE:
                    return DevFeatureW.SCREEN_SHARE_FEATURE;
                case DeviceTypeW.SCREEN:
                    return DevFeatureW.ADB_FEATURE;
                case DeviceTypeW.HW_EARPHONES:
                    return DevFeatureW.WARRANTY_FEATURE;
                default:
                    Logger.Error("FeatureState is null", nameof(FeatureState));
                    return DevFeatureW.SCREEN_SHARE_FEATURE;
            }
        }

        /// <summary>
        /// 状态切换方法
        /// 需要区分星球图还是一级页面界面
        /// 星球图需要播放声效
        /// 一级页面不需要播放声效
        /// </summary>
        public DeviceStateW ConnectStatus
        {
            get
            {
                return this.connectStatus;
            }

            set
            {
                // Both branches only log; whether a PlanetVM is attached affects the log text here
                // and the sound flag handling below.
                if (this.planetVM == null)
                {
                    Logger.Debug("FirstClassVM connectStatus devId:" + this.DevId + "receive status:" + value, nameof(ConnectStatus));
                }
                else
                {
                    Logger.Debug("PlanetVM connectStatus devId:" + this.DevId + "receive status:" + value, nameof(ConnectStatus));
                }

                // A repeated state fires no callback and, when a PlanetVM is attached, sets its
                // isPlaySound flag to false before returning.
                if (this.connectStatus == value)
                {
                    Logger.Debug("SuperDevInfo devid:" + this.DevId + "invalids status:" + value, nameof(ConnectStatus));
                    if (this.planetVM != null)
                    {
                        this.planetVM.isPlaySound = false;
                    }

                    return;
                }

                Logger.Debug(
                    "SuperDevInfo devId:" + this.DevId + " previous status:" + this.connectStatus + " update to current status:" + value, nameof(ConnectStatus));

                // Computed before the field is overwritten, since the trend depends on the
                // previous state.
                AnimationTrend trend = this.GetAnimationTrend(this.connectStatus, value);

                Logger.Debug("DevState trend is:" + trend, nameof(ConnectStatus));
                this.connectStatus = value;

                // Fires even when the trend is STATUS_ERROR; the stored state is updated whether
                // or not the pair is a listed transition.
                this.devStateChangedEvent?.Invoke(this.DevId, this.connectStatus, trend);
            }
        }

        /// <summary>
        /// Dispatches on the previous state to a helper that switches on the new state; any pair
        /// without a case, and any previous state not listed, yields STATUS_ERROR. Example:
        /// CONNECTED to ENABLING gives CONNECTED_TO_ENABLING, while CONNECTING to ENABLED gives
        /// STATUS_ERROR.
        /// </summary>
        private AnimationTrend GetAnimationTrend(DeviceStateW previousStatus, DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (previousStatus)
            {
                case DeviceStateW.DEVICE_DISCONNECT:
                    trend = this.DisConnectedAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEVICE_DISCONNECTING:
                    trend = this.DisConnectingAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEVICE_CONNECTING:
                    trend = this.ConnectingAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEVICE_CONNECTED:
                    trend = this.ConnectedAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEVICE_ENABLING:
                    trend = this.EnablingAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEVICE_ENABLED:
                    trend = this.EnabledAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEVICE_DISABLING:
                    trend = this.DisablingAnimationTrend(currentStatus);
                    break;
            }

            return trend;
        }

        /// <summary>
        /// From DISCONNECT, a move to DISCONNECTING or DISABLING has no case, so those pairs return
        /// STATUS_ERROR.
        /// </summary>
        private AnimationTrend DisConnectedAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEVICE_CONNECTING:
                    trend = AnimationTrend.DISCONNECTED_TO_CONNECTING;
                    break;
                case DeviceStateW.DEVICE_CONNECTED:
                    trend = AnimationTrend.DISCONNECTED_TO_CONNCETED;
                    break;
                case DeviceStateW.DEVICE_ENABLED:
                    trend = AnimationTrend.DISCONNECTED_TO_ENABLED;
                    break;
                case DeviceStateW.DEVICE_ENABLING:
                    trend = AnimationTrend.DISCONNECTED_TO_ENABLING;
                    break;
            }

            return trend;
        }

        /// <summary>
        /// DISCONNECT is the only target with a trend from DISCONNECTING; every other target
        /// returns STATUS_ERROR.
        /// </summary>
        private AnimationTrend DisConnectingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEVICE_DISCONNECT:
                    trend = AnimationTrend.DISCONNECTING_TO_DISCONNECTED;
                    break;
            }

            return trend;
        }

        /// <summary>
        /// From CONNECTING only CONNECTED and DISCONNECT have a trend; a direct move to ENABLING or
        /// ENABLED returns STATUS_ERROR.
        /// </summary>
        private AnimationTrend ConnectingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEVICE_CONNECTED:
                    trend = AnimationTrend.CONNECTING_TO_CONNECTED;
                    break;
                case DeviceStateW.DEVICE_DISCONNECT:
                    trend = AnimationTrend.CONNECTING_TO_DISCONNECTED;
                    break;
            }

            return trend;
        }

        /// <summary>
        /// From CONNECTED, moves to CONNECTING or DISABLING have no case and return STATUS_ERROR.
        /// </summary>
        private AnimationTrend ConnectedAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEVICE_DISCONNECT:
                    trend = AnimationTrend.CONNECTED_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEVICE_ENABLED:
                    trend = AnimationTrend.CONNECTED_TO_ENABLED;
                    break;
                case DeviceStateW.DEVICE_ENABLING:
                    trend = AnimationTrend.CONNECTED_TO_ENABLING;
                    break;
                case DeviceStateW.DEVICE_DISCONNECTING:
                    trend = AnimationTrend.CONNECTED_TO_DISCONNECTING;
                    break;
            }

            return trend;
        }

        /// <summary>
        /// From ENABLING, moves to CONNECTING or DISABLING have no case and return STATUS_ERROR.
        /// </summary>
        private AnimationTrend EnablingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEVICE_DISCONNECT:
                    trend = AnimationTrend.ENABLING_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEVICE_DISCONNECTING:
                    trend = AnimationTrend.ENABLING_TO_DISCONNECTING;
                    break;
                case DeviceStateW.DEVICE_CONNECTED:
                    trend = AnimationTrend.ENABLING_TO_CONNECTED;
                    break;
                case DeviceStateW.DEVICE_ENABLED:
                    trend = AnimationTrend.ENABLING_TO_ENABLED;
                    break;
            }

            return trend;
        }

        /// <summary>
        /// From ENABLED, moves to CONNECTING or ENABLING have no case and return STATUS_ERROR.
        /// </summary>
        private AnimationTrend EnabledAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEVICE_DISCONNECTING:
                    trend = AnimationTrend.ENABLED_TO_DISCONNECTING;
                    break;
                case DeviceStateW.DEVICE_DISABLING:
                    trend = AnimationTrend.ENABLED_TO_DISABLING;
                    break;
                case DeviceStateW.DEVICE_DISCONNECT:
                    trend = AnimationTrend.ENABLED_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEVICE_CONNECTED:
                    trend = AnimationTrend.ENABLED_TO_CONNECTED;
                    break;
            }

            return trend;
        }

        /// <summary>
        /// From DISABLING, only DISCONNECT, DISCONNECTING and CONNECTED have a trend; a move to
        /// ENABLED returns STATUS_ERROR.
        /// </summary>
        private AnimationTrend DisablingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEVICE_DISCONNECT:
                    trend = AnimationTrend.DISABLING_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEVICE_DISCONNECTING:
                    trend = AnimationTrend.DISABLING_TO_DISCONNECTING;
                    break;
                case DeviceStateW.DEVICE_CONNECTED:
                    trend = AnimationTrend.DISABLING_TO_CONNECTED;
                    break;
            }

            return trend;
        }

        // 图片更新
        public string ChangePicture(DeviceTypeW devType, bool connectStatus)
        {
            // Chooses the plain icon when offline and the _on icon when online, using the devType
            // argument rather than the stored DeviceType. Example: PHONE with true returns the
            // ic_phone_on path; an unlisted type returns an empty string in both branches.
            if (!connectStatus)
            {
                switch (devType)
                {
                    case DeviceTypeW.TAHITI_PC:
                        return "/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_pad@1.5x.png";

                    case DeviceTypeW.PHONE:
                        return "/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_phone@1.5x.png";

                    case DeviceTypeW.SCREEN:
                        return "/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_monitor@1.5x.png";
                    case DeviceTypeW.HW_EARPHONES:
                        // Earphone icons come from the stored pictureId rather than a fixed file,
                        // so the result depends on this instance's state as well as the arguments.
                        return this.CheckPictureId(false);
                    default:
                        return "";
                }
            }
            else
            {
                switch (devType)
                {
                    case DeviceTypeW.TAHITI_PC:
                        return "/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_pad_on@1.5x.png";

                    case DeviceTypeW.PHONE:
                        return "/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_phone_on@1.5x.png";

                    case DeviceTypeW.SCREEN:
                        return "/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_monitor_on@1.5x.png";
                    case DeviceTypeW.HW_EARPHONES:
                        return this.CheckPictureId(true);
                    default:
                        return "";
                }
            }
        }

        private string CheckPictureId(bool connectStatus)
        {
            // Null and empty both fall back to a fixed default earphone image, so an earphone
            // without a picture id still gets an icon.
            if (this.pictureId == "" || this.pictureId == null)
            {
                Logger.Warn("pictureId is null", nameof(CheckPictureId));

                // picture_id取不到值时直接设置为默认图片
                if (connectStatus)
                {
                    return "/Modules/SuperDevice/Resources/drawable/PlanetsView/earphone/ic_device_earphone_mermaid_filled_on.png";
                }
                else
                {
                    return "/Modules/SuperDevice/Resources/drawable/PlanetsView/earphone/ic_device_earphone_mermaid_filled.png";
                }
            }

            // 确保pictureId不为 null 时显示设备对应图片
            Logger.Debug("pictureId is:" + this.pictureId, nameof(CheckPictureId));

            // Example: a pictureId of x1 yields the earphone folder path ending in x1_on.png when
            // online and x1.png when offline; the id is inserted unchanged.
            if (connectStatus)
            {
                return "/Modules/SuperDevice/Resources/drawable/PlanetsView/earphone/" + this.pictureId + "_on.png";
            }
            else
            {
                return "/Modules/SuperDevice/Resources/drawable/PlanetsView/earphone/" + this.pictureId + ".png";
            }
        }

        /// <summary>
        /// Refreshes name, type, support flag and trust for an existing entry; the device id and
        /// picture id are not re-read. FeatureId is not assigned here, so IsSupportFeature is
        /// checked against the feature derived at construction even if the type changed. Because
        /// DeviceName is assigned, devNameChangedEvent fires on every call.
        /// </summary>
        public void SetPlanetInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            // DevId is string.Empty when construction got a null device, so such entries are left
            // untouched.
            if (mdcDevice == null || this.DevId == string.Empty)
            {
                Logger.Error("PlanetsSetVM SetPlanetInfo devInfo is null", nameof(SetPlanetInfo));
                return;
            }

            this.DeviceName = mdcDevice.GetDevBaseInfo().GetDevName();
            this.DeviceType = mdcDevice.GetDevBaseInfo().GetDevType();
            this.IsSupportFeature = mdcDevice.GetSupportFeatures().Contains(this.FeatureId);
            this.IsTrust = isTrust;

            Logger.Debug("SuperDevInfo Update dev info, devId:" + this.DevId + " DevName:" + this.DeviceName + " IsSupportFeature:" + this.IsSupportFeature.ToString(), nameof(SetPlanetInfo));
        }

        /// <summary>
        /// Stores the PlanetVM that ConnectStatus checks; a null argument is logged and leaves any
        /// earlier parent in place.
        /// </summary>
        public void SetParent(PlanetVM value)
        {
            if (value == null)
            {
                Logger.Error("SuperDevInfo Parent is null", nameof(this.SetParent));
                return;
            }

            this.planetVM = value;
        }
    }
}
