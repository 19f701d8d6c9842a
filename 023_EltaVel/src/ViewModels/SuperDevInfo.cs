/*
 * Keeps one device's display state for the device views, filled from an MdcDeviceW. The
 * constructor and SetPlanetInfo copy id, name, type and trust from the device, derive the feature
 * id from the device type and check whether the device supports it. For this to work, DeviceType
 * must be set before FeatureId, and FeatureId before IsSupportFeature. ConnectStatus ignores a
 * repeat of the current state; otherwise it looks up an AnimationTrend from the old and new states
 * and passes both to devStateChangedEvent. DeviceName passes every new name to
 * devNameChangedEvent. SetParent attaches a PlanetVM, which changes the logging and lets repeated
 * states clear its sound flag, and ChangePicture maps a type and an on or off flag to an image
 * path.
 */
namespace EltaVel.ViewModels
{
    using HwMdcClientW;
    using EltaVel.Common;
    using EltaVel.Views;
    using BelvaRel.Util;
    using System.ComponentModel;

    /// <summary>
    /// device info
    /// </summary>
    public class SuperDevInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Indicates if the device is trusted
        /// </summary>
        private bool isTrust = false;

        /// <summary>
        /// Empty until the constructor reads it from the device; SetPlanetInfo treats an empty id
        /// as a device that was never loaded.
        /// </summary>
        private string devId = string.Empty;

        /// <summary>
        /// Starts null and is set only through DeviceName, which also raises devNameChangedEvent.
        /// </summary>
        private string deviceName;

        /// <summary>
        /// Equipment connection status
        /// </summary>
        private DeviceStateW connectStatus;

        /// <summary>
        /// Device type
        /// </summary>
        private DeviceTypeW deviceTypeW;

        /// <summary>
        /// The feature status of the device
        /// </summary>
        private DevFeatureW featureId;

        /// <summary>
        /// Whether the feature is supported
        /// </summary>
        private bool isSupportFeature = false;

        /// <summary>
        /// Read only by CheckPictureId for DEV_TYPE_ZENCHARGE images; null or empty selects a
        /// default earphone image.
        /// </summary>
        private string pictureId = string.Empty;
        /// <summary>
        /// Set only through SetParent. While it is null, ConnectStatus logs under the FirstClassVM
        /// label and has no sound flag to clear.
        /// </summary>
        private PlanetVM planetVM;

        /// <summary>
        /// DevName change event
        /// </summary>
        public DevNameChangedEvent devNameChangedEvent;

        /// <summary>
        /// DevState change event
        /// </summary>
        public DevStateChangedEvent devStateChangedEvent;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="isTrust">isTrust</param>
        /// <param name="mdcDevice">mdcDevice</param>
        public SuperDevInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            // A null device leaves every field at its initial value, including an empty DevId,
            // which makes later SetPlanetInfo calls return early.
            if (mdcDevice == null)
            {
                Logger.Error("SuperDevInfo mdcDevice is null", ".ctor");
                return;
            }

            // Each value comes from its own GetDevBaseInfo call. The delegate fields are still
            // null here, so setting DeviceName and ConnectStatus in the constructor fires no event
            // and only logs.
            DevId = mdcDevice.GetDevBaseInfo().GetDevId();
            DeviceName = mdcDevice.GetDevBaseInfo().GetDevName();
            this.pictureId = mdcDevice.GetDevBaseInfo().GetPictureId();
            // Goes through the setter. If the field already holds DEV_DISCONNECTED, this counts as
            // a repeat and returns early; otherwise a trend is computed and logged.
            ConnectStatus = DeviceStateW.DEV_DISCONNECTED;
            // Must precede the FeatureId assignment, since FeatureState switches on DeviceType.
            DeviceType = mdcDevice.GetDevBaseInfo().GetDevType();
            // Trust is stored as given; nothing here checks it against the device.
            IsTrust = isTrust;
            // The assigned value is discarded because the setter stores FeatureState() instead.
            // For example, a DEV_TYPE_PC device gets DEV_FEATURE_SCREEN and an unlisted type gets
            // DEV_FEATURE_HWID.
            FeatureId = default(DevFeatureW);
            // Checked against the derived feature, so it must come after FeatureId; a device whose
            // support list lacks that feature gets false.
            IsSupportFeature = mdcDevice.GetSupportFeatures().Contains(FeatureId);
            Logger.Debug("SuperDevInfo Add New dev info, devId:" + DevId + " DevName:" + DeviceName +
                                         " IsSupportFeature:" + IsSupportFeature.ToString(), ".ctor");
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke means raising the event with no subscribers does
            // nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// IsTrust
        /// </summary>
        public bool IsTrust
        {
            set
            {
                this.isTrust = value;
            }

            get
            {
                return this.isTrust;
            }
        }

        /// <summary>
        /// devId
        /// </summary>
        public string DevId
        {
            set
            {
                this.devId = value;
            }

            get
            {
                return this.devId;
            }
        }

        /// <summary>
        /// pictureId
        /// </summary>
        public string PictureId
        {
            set
            {
                this.pictureId = value;
            }

            get
            {
                return this.pictureId;
            }
        }

        /// <summary>
        /// FeatureId
        /// </summary>
        public DevFeatureW FeatureId
        {
            set
            {
                // Ignores value and recomputes from DeviceType, so assigning any feature yields
                // the same result for the current type.
                this.featureId = FeatureState();
                Logger.Debug("SuperDevInfo Devid:" + DevId + "featureId:" + featureId, "FeatureId");
            }

            get
            {
                return this.featureId;
            }
        }

        /// <summary>
        /// Plain storage: neither the constructor nor SetPlanetInfo sets it, so it stays false
        /// until a caller assigns Location.
        /// </summary>
        private bool location;

        /// <summary>
        /// 是否支持定位
        /// </summary>
        public bool Location
        {
            set
            {
                this.location = value;
            }

            get
            {
                return this.location;
            }
        }

        /// <summary>
        /// DeviceType
        /// </summary>
        public DeviceTypeW DeviceType
        {
            set
            {
                this.deviceTypeW = value;
            }

            get
            {
                return this.deviceTypeW;
            }
        }

        /// <summary>
        /// isSupportFeature
        /// </summary>
        public bool IsSupportFeature
        {
            set
            {
                this.isSupportFeature = value;
            }

            get
            {
                return this.isSupportFeature;
            }
        }

        /// <summary>
        /// DeviceName
        /// </summary>
        public string DeviceName
        {
            set
            {
                Logger.Debug("SuperDevInfo Update Dev old Name:" + this.deviceName +
                    "to Change New Name:" + value, "DeviceName");
                this.deviceName = value;
                // Raised on every assignment, even when the name is unchanged, with DevId and the
                // new name; with no subscriber, nothing is called.
                this.devNameChangedEvent?.Invoke(DevId, value);
            }

            get
            {
                return this.deviceName;
            }
        }

        /// <summary>
        /// Maps the device type to a feature id: pad to card, car to guest mode, phone to HWID, PC
        /// to screen, and ZENCHARGE to its own feature.
        /// </summary>
        private DevFeatureW FeatureState()
        {
            switch (DeviceType)
            {
                case DeviceTypeW.DEV_TYPE_PAD:
                    {
                        return DevFeatureW.DEV_FEATURE_CARD;
                    }

                case DeviceTypeW.DEV_TYPE_CAR:
                    {
                        return DevFeatureW.DEV_FEATURE_GUEST_MODE;
                    }

                case DeviceTypeW.DEV_TYPE_PHONE:
                    {
                        return DevFeatureW.DEV_FEATURE_HWID;
                    }

                case DeviceTypeW.DEV_TYPE_PC:
                    {
                        return DevFeatureW.DEV_FEATURE_SCREEN;
                    }

                case DeviceTypeW.DEV_TYPE_ZENCHARGE:
                    {
                        return DevFeatureW.DEV_FEATURE_ZENCHARGE;
                    }

                // Any other type logs an error and falls back to DEV_FEATURE_HWID, the same value
                // a phone gets.
                default:
                    {
                        Logger.Error("FeatureState is null", "FeatureState");
                        return DevFeatureW.DEV_FEATURE_HWID;
                    }
            }
        }

        /// <summary>
        /// ConnectStatus
        /// </summary>
        public DeviceStateW ConnectStatus
        {
            // The log label shows whether SetParent has attached a PlanetVM yet; the state
            // handling below is the same either way.
            set
            {
                if (planetVM == null)
                {
                    Logger.Debug("FirstClassVM connectStatus devId:" + DevId +
                             "receive status:" + value, "ConnectStatus");
                }
                else
                {
                    Logger.Debug("PlanetVM connectStatus devId:" + DevId +
                             "receive status:" + value, "ConnectStatus");
                }

                // A repeated state is dropped: no trend is computed and no event is raised. If a
                // parent is attached, its isPlaySound is set to false.
                if (connectStatus == value)
                {
                    Logger.Debug("SuperDevInfo devid:" + DevId +
                                 "invalids status:" + value, "ConnectStatus");
                    if (planetVM != null)
                    {
                        planetVM.isPlaySound = false;
                    }

                    return;
                }

                Logger.Debug("SuperDevInfo devId:" + DevId + " previous status:" + this.connectStatus +
                            " update to current status:" + value, "ConnectStatus");
                // The trend must be computed before the field is overwritten below, since it reads
                // the old state. For example, DEV_CONNECTING to DEV_CONNECTED gives
                // CONNECTING_TO_CONNECTED.
                AnimationTrend animationTrend = GetAnimationTrend(this.connectStatus, value);
                Logger.Debug("DevState trend is:" + animationTrend, "ConnectStatus");

                this.connectStatus = value;

                // Listeners receive the new state, already stored, together with the trend; an
                // unlisted pair arrives as STATUS_ERROR rather than being filtered out.
                this.devStateChangedEvent?.Invoke(DevId, this.connectStatus, animationTrend);
            }

            get
            {
                return this.connectStatus;
            }
        }

        /// <summary>
        /// Two-level table: the previous state picks a helper, and the helper maps the new state to
        /// a trend. Any pair not listed, including a previous state with no case here, yields
        /// STATUS_ERROR. For example, DEV_CONNECTING to DEV_ENABLED returns STATUS_ERROR.
        /// </summary>
        private AnimationTrend GetAnimationTrend(DeviceStateW previousStatus, DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (previousStatus)
            {
                case DeviceStateW.DEV_DISCONNECTED:
                    trend = DisConnectedAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEV_DISCONNECTING:
                    trend = DisConnectingAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEV_CONNECTING:
                    trend = ConnectingAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEV_CONNECTED:
                    trend = ConnectedAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEV_ENABLING:
                    trend = EnablingAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEV_ENABLED:
                    trend = EnabledAnimationTrend(currentStatus);
                    break;
                case DeviceStateW.DEV_DISABLING:
                    trend = DisablingAnimationTrend(currentStatus);
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// From disconnected, only connecting, connected, enabling or enabled produce a trend;
        /// DEV_DISCONNECTING or DEV_DISABLING give STATUS_ERROR.
        /// </summary>
        private AnimationTrend DisConnectedAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEV_CONNECTING:
                    trend = AnimationTrend.DISCONNECTED_TO_CONNECTING;
                    break;
                case DeviceStateW.DEV_CONNECTED:
                    trend = AnimationTrend.DISCONNECTED_TO_CONNCETED;
                    break;
                case DeviceStateW.DEV_ENABLING:
                    trend = AnimationTrend.DISCONNECTED_TO_ENABLING;
                    break;
                case DeviceStateW.DEV_ENABLED:
                    trend = AnimationTrend.DISCONNECTED_TO_ENABLED;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// Disconnecting has a single valid target, DEV_DISCONNECTED; any other new state gives
        /// STATUS_ERROR.
        /// </summary>
        private AnimationTrend DisConnectingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEV_DISCONNECTED:
                    trend = AnimationTrend.DISCONNECTING_TO_DISCONNECTED;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// Connecting can only finish as connected or fall back to disconnected; for example,
        /// DEV_CONNECTING to DEV_ENABLING gives STATUS_ERROR.
        /// </summary>
        private AnimationTrend ConnectingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEV_CONNECTED:
                    trend = AnimationTrend.CONNECTING_TO_CONNECTED;
                    break;
                case DeviceStateW.DEV_DISCONNECTED:
                    trend = AnimationTrend.CONNECTING_TO_DISCONNECTED;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// Connected accepts four targets, including both disconnecting and a direct drop to
        /// disconnected; DEV_DISABLING gives STATUS_ERROR.
        /// </summary>
        private AnimationTrend ConnectedAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEV_DISCONNECTED:
                    trend = AnimationTrend.CONNECTED_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEV_ENABLED:
                    trend = AnimationTrend.CONNECTED_TO_ENABLED;
                    break;
                case DeviceStateW.DEV_ENABLING:
                    trend = AnimationTrend.CONNECTED_TO_ENABLING;
                    break;
                case DeviceStateW.DEV_DISCONNECTING:
                    trend = AnimationTrend.CONNECTED_TO_DISCONNECTING;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// Enabling may end in enabled, fall back to connected, or go to disconnecting or
        /// disconnected; DEV_DISABLING gives STATUS_ERROR.
        /// </summary>
        private AnimationTrend EnablingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEV_DISCONNECTED:
                    trend = AnimationTrend.ENABLING_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEV_DISCONNECTING:
                    trend = AnimationTrend.ENABLING_TO_DISCONNECTING;
                    break;
                case DeviceStateW.DEV_CONNECTED:
                    trend = AnimationTrend.ENABLING_TO_CONNECTED;
                    break;
                case DeviceStateW.DEV_ENABLED:
                    trend = AnimationTrend.ENABLING_TO_ENABLED;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// Enabled may go to disabling, back to connected, or to disconnecting or disconnected;
        /// DEV_ENABLING gives STATUS_ERROR.
        /// </summary>
        private AnimationTrend EnabledAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEV_DISCONNECTING:
                    trend = AnimationTrend.ENABLED_TO_DISCONNECTING;
                    break;
                case DeviceStateW.DEV_DISABLING:
                    trend = AnimationTrend.ENABLED_TO_DISABLING;
                    break;
                case DeviceStateW.DEV_DISCONNECTED:
                    trend = AnimationTrend.ENABLED_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEV_CONNECTED:
                    trend = AnimationTrend.ENABLED_TO_CONNECTED;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// Disabling may end in connected or move to disconnecting or disconnected; DEV_ENABLED
        /// gives STATUS_ERROR.
        /// </summary>
        private AnimationTrend DisablingAnimationTrend(DeviceStateW currentStatus)
        {
            AnimationTrend trend = AnimationTrend.STATUS_ERROR;
            switch (currentStatus)
            {
                case DeviceStateW.DEV_DISCONNECTED:
                    trend = AnimationTrend.DISABLING_TO_DISCONNECTED;
                    break;
                case DeviceStateW.DEV_DISCONNECTING:
                    trend = AnimationTrend.DISABLING_TO_DISCONNECTING;
                    break;
                case DeviceStateW.DEV_CONNECTED:
                    trend = AnimationTrend.DISABLING_TO_CONNECTED;
                    break;
                default:
                    break;
            }

            return trend;
        }

        /// <summary>
        /// ChangePicture
        /// </summary>
        /// <param name="devType">设备类型</param>
        /// <param name="connectStatus">连接状态</param>
        /// <returns>图片资源</returns>
        public string ChangePicture(DeviceTypeW devType, bool connectStatus)
        {
            // Works only from its arguments, not from this instance's DeviceType or connection
            // state, and the bool parameter hides the connectStatus field. true picks the _on
            // image set and false picks the plain one.
            if (connectStatus)
            {
                switch (devType)
                {
                    case DeviceTypeW.DEV_TYPE_PAD:
                        {
                            return "../Resources/drawable/PlanetsView/ic_pad_on@1.5x.png";
                        }

                    case DeviceTypeW.DEV_TYPE_PHONE:
                        {
                            return "../Resources/drawable/PlanetsView/ic_phone_on@1.5x.png";
                        }

                    case DeviceTypeW.DEV_TYPE_PC:
                        {
                            return "../Resources/drawable/PlanetsView/ic_monitor_on@1.5x.png";
                        }

                    case DeviceTypeW.DEV_TYPE_ZENCHARGE:
                        {
                            // ZENCHARGE images come from pictureId rather than a fixed path, with
                            // the same on or off choice passed through.
                            return CheckPictureId(true);
                        }

                    case DeviceTypeW.DEV_TYPE_CAR:
                        {
                            return "../Resources/drawable/PlanetsView/ic_public_devices_car_white@1.5x.png";
                        }

                    // An unlisted type returns an empty string, not null, so callers get no image
                    // path.
                    default:
                        {
                            return "";
                        }
                }
            }
            else
            {
                switch (devType)
                {
                    case DeviceTypeW.DEV_TYPE_PAD:
                        {
                            return "../Resources/drawable/PlanetsView/ic_pad@1.5x.png";
                        }

                    case DeviceTypeW.DEV_TYPE_PHONE:
                        {
                            return "../Resources/drawable/PlanetsView/ic_phone@1.5x.png";
                        }

                    case DeviceTypeW.DEV_TYPE_PC:
                        {
                            return "../Resources/drawable/PlanetsView/ic_monitor@1.5x.png";
                        }

                    case DeviceTypeW.DEV_TYPE_ZENCHARGE:
                        {
                            return CheckPictureId(false);
                        }

                    case DeviceTypeW.DEV_TYPE_CAR:
                        {
                            return "../Resources/drawable/PlanetsView/ic_public_devices_car@1.5x.png";
                        }

                    default:
                        {
                            return "";
                        }
                }
            }
        }

        /// <summary>
        /// SetPlanetInfo
        /// </summary>
        /// <param name="isTrust">isTrust</param>
        /// <param name="mdcDevice">mdcDevice</param>
        public void SetPlanetInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            // Refuses a null device, and also an instance whose DevId is still empty, which is
            // what a constructor given null leaves behind.
            if (mdcDevice == null || this.DevId == string.Empty)
            {
                Logger.Error("PlanetsSetVM SetPlanetInfo devInfo is null", "SetPlanetInfo");
                return;
            }

            // Name and type are refreshed, but FeatureId is not re-derived, so support is checked
            // against the feature chosen from the type seen at construction. Setting DeviceName
            // here raises devNameChangedEvent even if the name is unchanged.
            DeviceName = mdcDevice.GetDevBaseInfo().GetDevName();
            DeviceType = mdcDevice.GetDevBaseInfo().GetDevType();
            IsSupportFeature = mdcDevice.GetSupportFeatures().Contains(FeatureId);
            IsTrust = isTrust;

            Logger.Debug("SuperDevInfo Update dev info, devId:" + DevId + " DevName:" + DeviceName +
                                         " IsSupportFeature:" + IsSupportFeature.ToString(), "SetPlanetInfo");
        }

        /// <summary>
        /// Builds an earphone image path from pictureId under the PlanetsView earphone folder. For
        /// pictureId abc, connected gives abc_on.png and disconnected gives abc.png.
        /// </summary>
        private string CheckPictureId(bool connectStatus)
        {
            // Null and empty are treated alike and fall back to a fixed default earphone image,
            // logged as a warning.
            if (this.pictureId == "" || this.pictureId == null)
            {
                Logger.Warn("pictureId is null", "CheckPictureId");
                if (connectStatus)
                {
                    return "../Resources/drawable/PlanetsView/earphone/ic_device_earphone_mermaid_filled_on.png";
                }
                else
                {
                    return "../Resources/drawable/PlanetsView/earphone/ic_device_earphone_mermaid_filled.png";
                }
            }
            else
            {
                Logger.Debug("pictureId is:" + pictureId, "CheckPictureId");
                if (connectStatus)
                {
                    return "../Resources/drawable/PlanetsView/earphone/" + this.pictureId + "_on.png";
                }
                else
                {
                    return "../Resources/drawable/PlanetsView/earphone/" + this.pictureId + ".png";
                }
            }
        }

        /// <summary>
        /// SetParent
        /// </summary>
        /// <param name="value">value</param>
        public void SetParent(PlanetVM value)
        {
            // A null parent is logged and ignored, leaving any previously attached PlanetVM in
            // place.
            if (value == null)
            {
                Logger.Error("SuperDevInfo Parent is null", "SetParent");
                return;
            }

            // Stored without raising any event; later ConnectStatus calls use it for logging and
            // for the sound flag.
            planetVM = value;
        }
    }
}
