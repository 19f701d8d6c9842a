namespace EltaVel.Common
{
    using HwMdcClientW;
    using EltaVel.Views;
    using VelveNia.Core;
    using BelvaRel.Util;
    using Prism.Events;
    using System.ComponentModel;

    /// <summary>
    /// State save class
    /// </summary>
    public class SuperDevMsgInfo
    {
        /// <summary>
        /// event types
        /// </summary>
        public SuperDevEventsType superDevEventsType;

        /// <summary>
        /// device id
        /// </summary>
        public string devId = string.Empty;
        public MdcDeviceW mdcDevice;
        public bool isTrust;

        /// <summary>
        /// The state of the device
        /// </summary>
        public DeviceStateW devState = DeviceStateW.DEV_DISCONNECTED;

        public AnimationType animationType;

        /// <summary>
        /// device feature state
        /// </summary>
        public DevFeatureStateInfoW devFeatureStateInfoW;
        /// <summary>
        /// Defaults to HWID, the same fallback FeatureState uses for unmapped device types.
        /// </summary>
        public DevFeatureW devFeatureId = DevFeatureW.DEV_FEATURE_HWID;
    }

    /// <summary>
    /// save a device information and a feature status of this device
    /// Support real-time update of device card status
    /// </summary>
    public class FeatureDevInfo
    {
        /// <summary>
        /// device id
        /// </summary>
        public string devId = string.Empty;

        /// <summary>
        /// feature id
        /// </summary>
        public DevFeatureW featureId;
        public DevFeatureStateInfoW devFeatureStateInfoW;

        /// <summary>
        /// feature init
        /// </summary>
        /// <param name="devId">device id</param>
        /// <param name="featureId">feature id</param>
        /// <param name="devFeatureStateInfoW">device feature state info</param>
        public FeatureDevInfo(string devId, DevFeatureW featureId, DevFeatureStateInfoW devFeatureStateInfoW = null)
        {
            this.devId = devId;
            this.featureId = featureId;
            // Stays null when the caller omits it.
            this.devFeatureStateInfoW = devFeatureStateInfoW;
        }
    }

    public class SuperDevMsgChangeEvent : PubSubEvent<SuperDevMsgInfo>
    {
    }

    public class LocalSupportSetVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Writing this field directly skips both the LocalStatusChangedEvent publish and
        /// PropertyChanged; only the LocalStatus setter does both.
        /// </summary>
        public LocalStatus localStatus;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// PropertyChangedEventHandler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public LocalStatus LocalStatus
        {
            set
            {
                localStatus = value;
                // Published before PropertyChanged is raised, and on every assignment, even when
                // the value is unchanged.
                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LocalStatusChangedEvent>().Publish(value);
                OnPropertyChanged("LocalStatus");
            }

            get
            {
                return localStatus;
            }
        }
    }

    /// <summary>
    /// ControlPlanetsView
    /// </summary>
    public class ControlPlanetsView
    {
        /// <summary>
        /// ControlViewCommand
        /// </summary>
        public ControlViewCommand controlViewCommand;
        public FailType failType;
        public PlanetVM planetVM;
        public AnimationType animationType;
        public AnimationTrend trend;
        /// <summary>
        /// Empty by default, so a command without a tip carries an empty string and never null.
        /// </summary>
        public string tipText = "";
    }

    /// <summary>
    /// PlanetsVMEvent
    /// </summary>
    public class PlanetsVMEvent : PubSubEvent<ControlPlanetsView>
    {
    }

    public class UpdateFirstClassEvent : PubSubEvent<UpdateFirstClassActions>
    {
    }
}
