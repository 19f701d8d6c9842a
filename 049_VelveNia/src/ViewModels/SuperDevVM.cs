/*
 * A per-device view model: it reads name, id, type, trust and version from the service's device
 * model, keeps connection and feature state, and turns card or tool clicks into connect, enable
 * and disable calls on the shared SuperDevSetVM. SetModel and then Init must run before the
 * getters return real values; with no model they give empty strings or defaults. Connection
 * reports arrive through SetConnectStatus, which also drives the event that OnUserFeatureClick
 * waits on. Subclasses supply the cast feature, the time limits and the default click, and the
 * animation methods lock and unlock clicks on this card and, through SuperDevSetVM, on the other
 * cards.
 */
using HwMdcClientW;
using System;
using System.ComponentModel;
using System.Threading;

namespace VelveNia.ViewModels
{
    /// <summary>
    /// One device of the super-device list: its model from the device service, connection state,
    /// click and animation flags, and the feature requests made from its card and the tools.
    /// </summary>
    public abstract class SuperDevVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by SetModel; every getter and feature lookup checks it for null first.
        /// </summary>
        protected MdcDeviceW model;

        private DevConnStateW connStatus = DevConnStateW.DEV_CONN_STATE_DISCONNECTED;
        private DevConnStateW connectReportState = DevConnStateW.DEV_CONN_STATE_DISCONNECTED;
        private bool prepareConnect = false;
        private bool enableFlag = true;
        private bool enableClickFlag = true;
        private bool animationOpen = false;
        /// <summary>
        /// Starts unset; only SetConnectStatus with CONNECTED sets it, and any other state or
        /// DevLost resets it.
        /// </summary>
        private readonly ManualResetEventSlim connectedEvent = new ManualResetEventSlim(false);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Carries each non-zero result code from OnUserFeatureClick and DisConnectCurrentDev.
        /// </summary>
        public event Action<int> BussinessError;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual bool IsSupportCast
        {
            get { return false; }
        }

        public virtual bool IsSupportDfs
        {
            get { return false; }
        }

        public abstract DevFeatureStateInfoW CastState { get; }

        /// <summary>
        /// Milliseconds passed to the connection wait in OnUserFeatureClick.
        /// </summary>
        public abstract int ConnectMaxTime { get; }

        public abstract int FeatureMaxTime { get; }

        public abstract void OnDefaultFeatureClick();

        public void SetModel(MdcDeviceW dev)
        {
            model = dev;
            // Only DevName is announced; bindings of the other model-based getters are not
            // refreshed here.
            OnPropertyChanged("DevName");
        }

        public virtual void Init()
        {
            if (model == null)
            {
                return;
            }
            // Copies the model's own state back into it and sets or resets the connection event to
            // match; the field is then assigned directly, so no ConnStatus change is raised.
            SetConnectStatus(model.GetConnState());
            connStatus = model.GetConnState();
        }

        public string DevId
        {
            // Empty string when the model or its base info is null.
            get { return model?.GetDevBaseInfo()?.GetDevId() ?? ""; }
        }

        public string DevName
        {
            get { return model?.GetDevBaseInfo()?.GetDevName() ?? ""; }
        }

        public DeviceTypeW DeviceType
        {
            get { return model == null || model.GetDevBaseInfo() == null ? default(DeviceTypeW) : model.GetDevBaseInfo().GetDevType(); }
        }

        public DevTrustStateW DevTrustState
        {
            get { return model == null ? default(DevTrustStateW) : model.GetTrustState(); }
        }

        public VersionCapabilityInfoW VersionCapability
        {
            get { return model == null ? default(VersionCapabilityInfoW) : model.GetVersionCapability(); }
        }

        public DevConnStateW ConnStatus
        {
            get { return connStatus; }
            set
            {
                connStatus = value;
                OnPropertyChanged("ConnStatus");
            }
        }

        public DevConnStateW ConnectReportState
        {
            get { return connectReportState; }
            // Unlike the other setters, this one raises no property change.
            set { connectReportState = value; }
        }

        public bool PrepareConnect
        {
            get { return prepareConnect; }
            set
            {
                prepareConnect = value;
                OnPropertyChanged("PrepareConnect");
            }
        }

        public bool EnableFlag
        {
            get { return enableFlag; }
            set
            {
                enableFlag = value;
                OnPropertyChanged("EnableFlag");
            }
        }

        public bool EnableClickFlag
        {
            get { return enableClickFlag; }
            set
            {
                enableClickFlag = value;
                OnPropertyChanged("EnableClickFlag");
            }
        }

        public bool AnimationOpen
        {
            get { return animationOpen; }
            set
            {
                animationOpen = value;
                OnPropertyChanged("AnimationOpen");
            }
        }

        /// <summary>
        /// Keeps the reported state in the model and wakes a click that waits for the connection.
        /// </summary>
        public void SetConnectStatus(DevConnStateW state)
        {
            model?.SetConnState(state);
            if (state == DevConnStateW.CONNECTED)
            {
                connectedEvent.Set();
            }
            else
            {
                connectedEvent.Reset();
            }
        }

        public void FeatureStateChanged(DevFeatureStateInfoW info)
        {
            if (model == null || info == null || model.GetFeatureInfoMap() == null)
            {
                return;
            }
            // The map entry for the feature is added or replaced, and CastState is announced
            // whatever the feature is, so a bound cast state re-reads its entry.
            model.GetFeatureInfoMap()[info.GetDevFeature()] = info;
            OnPropertyChanged("CastState");
        }

        public DevFeatureStateInfoW GetFeatureInfo(DevFeatureW feature)
        {
            if (model == null || model.GetFeatureInfoMap() == null)
            {
                return null;
            }
            DevFeatureStateInfoW info;
            // Returns null both when the map is missing and when the feature has no entry yet.
            return model.GetFeatureInfoMap().TryGetValue(feature, out info) ? info : null;
        }

        /// <summary>
        /// A started or casting feature is asked to stop, any other state to start.
        /// </summary>
        public DevFeatureStateInfoW ComputeCastFeatureState(DevFeatureStateInfoW current)
        {
            // current must not be null; its feature and extra info are carried into the new
            // request unchanged.
            FeatureStateW state = current.GetFeatureState();
            if (state == FeatureStateW.HMW_FEATURE_STATE_CASTING || state == FeatureStateW.HMW_FEATURE_STATE_STARTING)
            {
                return new DevFeatureStateInfoW(current.GetDevFeature(), FeatureStateW.FEATURE_STATE_STOPPED, current.GetExtInfo());
            }
            return ComputeClickFeatureState(current);
        }

        public DevFeatureStateInfoW ComputeClickFeatureState(DevFeatureStateInfoW current)
        {
            FeatureStateW state = current.GetFeatureState();
            // Example: HMW_FEATURE_STATE_STARTED or FEATURE_STATE_WORKING gives a STOPPED request,
            // while STOPPED or any state not listed gives STARTED.
            bool started = state == FeatureStateW.ENABLED || state == FeatureStateW.FEATURE_STATE_STARTED ||
                state == FeatureStateW.HMW_FEATURE_STATE_STARTED || state == FeatureStateW.FEATURE_STATE_WORKING;
            return new DevFeatureStateInfoW(current.GetDevFeature(), started ? FeatureStateW.FEATURE_STATE_STOPPED : FeatureStateW.FEATURE_STATE_STARTED, current.GetExtInfo());
        }

        /// <summary>
        /// Connects first when the device is not connected (waiting up to ConnectMaxTime), then
        /// asks the service to start or stop the feature. A non-zero result is raised as
        /// BussinessError and returned.
        /// </summary>
        public int OnUserFeatureClick(DevFeatureStateInfoW request)
        {
            SuperDevSetVM devSet = SuperDevSetVM.GetInstance();
            int ret = 0;
            // The decision to connect uses ConnStatus, while the wait below uses the event that
            // SetConnectStatus drives; this call blocks its caller for up to ConnectMaxTime
            // milliseconds.
            if (ConnStatus != DevConnStateW.CONNECTED)
            {
                ret = devSet.ConnectDev(DevId);
                // A failed ConnectDev skips the wait and keeps its own code; a wait that times out
                // becomes the connect-timeout error.
                if (ret == 0 && !connectedEvent.Wait(ConnectMaxTime))
                {
                    ret = (int)VelveNia.MdcError.MDC_SYNERGY_BUSSINESS_ERR_CONENCT_TIMEOUT;
                }
            }
            if (ret == 0)
            {
                // Only a STOPPED request disables; every other state, including
                // FEATURE_STATE_VALUE_CHANGE from OnCastModeChangeClick, goes to EnableFeature.
                ret = request.GetFeatureState() == FeatureStateW.FEATURE_STATE_STOPPED
                    ? devSet.DisableFeature(DevId, request)
                    : devSet.EnableFeature(DevId, request);
            }
            if (ret != 0)
            {
                BussinessError?.Invoke(ret);
            }
            return ret;
        }

        /// <summary>
        /// Sends a cast mode or audio choice ("optModeDup", "optAudioPC", ...) with the cast feature.
        /// </summary>
        public int OnCastModeChangeClick(string option)
        {
            // The option string travels as the extra info of a request for the subclass's cast
            // feature.
            return OnUserFeatureClick(new DevFeatureStateInfoW(CastState.GetDevFeature(), FeatureStateW.FEATURE_STATE_VALUE_CHANGE, option));
        }

        public int DisConnectCurrentDev()
        {
            int ret = SuperDevSetVM.GetInstance().DisConnectDev(DevId);
            if (ret != 0)
            {
                BussinessError?.Invoke(ret);
            }
            return ret;
        }

        public void OpenEnableAnimation()
        {
            PrepareConnect = true;
            AnimationOpen = true;
            EnableClickFlag = false;
            // Other cards cannot be clicked while this one connects; CloseAnimation makes them
            // clickable again.
            SuperDevSetVM.GetInstance().UpdateOtherDevClickState(DevId, false);
        }

        public void OpenDisableAnimation()
        {
            // Unlike OpenEnableAnimation, this leaves the other cards and PrepareConnect as they
            // are.
            AnimationOpen = true;
            EnableClickFlag = false;
        }

        public void CloseAnimation()
        {
            AnimationOpen = false;
            EnableClickFlag = true;
            SuperDevSetVM.GetInstance().UpdateOtherDevClickState(DevId, true);
        }

        public void DevLost()
        {
            PrepareConnect = false;
            // Reset so that a later click waits for a fresh CONNECTED report instead of passing at
            // once.
            connectedEvent.Reset();
            ConnStatus = DevConnStateW.DEV_CONN_STATE_DISCONNECTED;
        }
    }
}
