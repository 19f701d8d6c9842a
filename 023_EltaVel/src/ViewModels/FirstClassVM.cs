/*
 * Presents one device as a WPF-bindable view model. It wraps a SuperDevInfo built from the
 * constructor arguments and exposes its state, name and icon through properties that raise
 * PropertyChanged. Status changes reach OnDevStatusChanged through the devStateChangedEvent
 * callback; it ignores other device ids and picks an animation for each state, and
 * DispatcherTimers step the pairing and unpairing frames. A click through DefaultCmd is refused
 * while a frame timer runs or the state is unstable; otherwise it is published as a DevBaseEvent
 * on the shared Prism event aggregator. Opening the pairing animation and closing any animation
 * publish UpdateOtherDevClickStateEvent with this device id and false or true.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;
using HwMdcClientW;
using EltaVel.Common;
using VelveNia.Core;
using BelvaRel.Util;

namespace EltaVel.ViewModels
{
    public class FirstClassVM : INotifyPropertyChanged
    {
        /// <summary>
        /// True only after OnDevStatusChanged handles MDC_NO_FEATURE or MDC_DISCONNECTING; every
        /// other handled state sets it false.
        /// </summary>
        private bool featureFlag;
        /// <summary>
        /// Frame counter shared by both tick handlers. It is reset to 0 whenever an animation opens
        /// or closes, and it wraps once it passes 62.
        /// </summary>
        private int picIndex;
        private string picPath = "";
        private bool animationOpen;
        private bool enableAnimationOpen;
        /// <summary>
        /// Frame timers that tick every 15 ms once the constructor runs. While either one is
        /// enabled, CheckCurrentStatus refuses clicks.
        /// </summary>
        private DispatcherTimer pairTimer = new DispatcherTimer();
        private DispatcherTimer unPairTimer = new DispatcherTimer();
        /// <summary>
        /// After StartFeatureFailTimer it fires once, 2 s later, because its handler stops it.
        /// </summary>
        private DispatcherTimer showCastFeatureFailTimer = new DispatcherTimer();
        /// <summary>
        /// Started only for a disconnect whose trend is CONNECTING_TO_CONNECTED. It closes the
        /// animation 5 s later unless MDC_DSIABLE stops it first.
        /// </summary>
        private DispatcherTimer connectedAnimationTimer = new DispatcherTimer();
        private bool enableClickFlag = true;
        private bool enableFlag = true;
        private String devName = "";
        private bool showCastFailing;
        private bool currentClickStatus = false;
        private bool prepareConnect = false;
        private bool isTrust = false;
        public SuperDevInfo superDevInfo;
        private bool devClickStatus = false;

        /// <summary>
        /// A device type equal to this code makes DeviceType look up the earphone code by
        /// PictureId. The same value is also the fallback code and icon key.
        /// </summary>
        private const int INIT_EARPHONE_PICTURE = 2591;

        /// <summary>
        /// Keys are the values DeviceType returns, and EnablePath indexes this map with them.
        /// </summary>
        private readonly Dictionary<int, string> PicEnablePaths = new Dictionary<int, string> {
            {10, @"/res/drawable/hwmdc/ic_msg_display@2x.png" },
            {11, @"/res/drawable/hwmdc/ic_aio_pc_on@2x.png" },
            {12, @"/res/drawable/hwmdc/ic_matebook_on@2x.png" },
            {14, @"/res/drawable/hwmdc/ic_phone_on@2x.png" },
            {17, @"/res/drawable/hwmdc/ic_pad_on@2x.png" },
            {109, @"/res/drawable/ic_msg_display@2x.png" },
            {131, @"/res/drawable/hwmdc/ic_public_devices_car_white@2x.png" },
            {133, @"/res/drawable/ic_msg_display@2x.png" },
            {156, @"/res/drawable/hwmdc/ic_smartscreen__monitor_on@2x.png" },
            {255, @"/res/drawable/hwmdc/ic_msg_display@2x.png" },
            {2575, @"/res/drawable/hwmdc/ic_pad_on@2x.png" },
            {2591, @"/res/drawable/hwmdc/ic_device_earphone_mermaid_on@2x.png"},
            {2592, @"/res/drawable/hwmdc/ic_device_16650_filled_on@2x.png" },
            {2601, @"/res/drawable/hwmdc/ic_device_glass_filled_on@2x.png" },
            {2597, @"/res/drawable/hwmdc/ic_device_earphone_nile_filled_on@2x.png" },
            {2602, @"/res/drawable/hwmdc/ic_device_earphone_dove_filled_on@2x.png" },
            {2603, @"/res/drawable/hwmdc/ic_device_earphone_moose_filled_on@2x.png" },
            {2598, @"/res/drawable/hwmdc/ic_device_earphone_otter_filled_on@2x.png" },
        };

        /// <summary>
        /// Used only when the device type is 2591. The key must match superDevInfo.PictureId
        /// exactly (default ordinal comparer); for example, "ic_device_earphone_otter_filled"
        /// yields 2598.
        /// </summary>
        private Dictionary<string, int> earPhonePictureDictionary = new Dictionary<string, int> {
            {"ic_device_earphone_mermaid_filled", 2591},
            {"ic_device_16650_filled", 2592},
            {"ic_device_16896_filled", 2593},
            {"ic_device_earphone_bluetooth_filled", 2594},
            {"ic_device_earphone_h2_filled", 2595},
            {"ic_device_earphone_hero_filled", 2596},
            {"ic_device_earphone_nile_filled", 2597},
            {"ic_device_earphone_otter_filled", 2598},
            {"ic_device_earphone_shark_filled", 2599},
            {"ic_device_earphone_walrus_filled", 2600},
            {"ic_device_glass_filled", 2601},
            {"ic_device_earphone_dove_filled", 2602},
            {"ic_device_earphone_moose_filled", 2603}
        };
        private FuncCommand defDevCmd = new FuncCommand();

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters pass nothing.
        /// ConnStatus and DeviceName use this to notify without storing a value.
        /// </summary>
        protected internal virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private RoutedCommand defaultFeatureCmd = new RoutedCommand();
        /// <summary>
        /// Starts as FEATURE_UNFAIL. Every status change and every fail-timer tick put it back to
        /// that value.
        /// </summary>
        private FeatureStateFailEnum featureState = FeatureStateFailEnum.FEATURE_UNFAIL;

        /// <summary>
        /// The callbacks are assigned right after SuperDevInfo is created, so its status and name
        /// updates go to this instance. Tick handlers are attached before any timer can start.
        /// </summary>
        public FirstClassVM(bool isTrust, MdcDeviceW mdcDevice)
        {
            pairTimer.Tick += EnableAnimation;
            unPairTimer.Tick += DisableAnimation;
            superDevInfo = new SuperDevInfo(isTrust, mdcDevice);
            superDevInfo.devStateChangedEvent = OnDevStatusChanged;
            superDevInfo.devNameChangedEvent = OnDevNameChanged;
            superDevInfo.ChangePicture(superDevInfo.DeviceType, false);

            showCastFeatureFailTimer.Tick += CountDownChangeShowString;
            // At 15 ms per frame, one 63-frame loop takes about 945 ms nominally. DispatcherTimer
            // ticks on the UI thread and can arrive later.
            pairTimer.Interval = new TimeSpan(0, 0, 0, 0, 15);
            unPairTimer.Interval = new TimeSpan(0, 0, 0, 0, 15);
            showCastFeatureFailTimer.Interval = new TimeSpan(0, 0, 0, 2);
            connectedAnimationTimer.Tick += RecConnectedStopAnimation;
            connectedAnimationTimer.Interval = new TimeSpan(0, 0, 0, 5);
            Logger.Debug(String.Format("superDevInfo DevId:{0}, DeviceName:{1}, DeviceType:{2}",superDevInfo.DevId,superDevInfo.DeviceName,superDevInfo.DeviceType),".ctor");
            // Every DefaultCmd execution passes through CheckCurrentStatus first. A refused click
            // only logs and publishes nothing.
            defDevCmd.SetFunc(() =>
            {
                Logger.Debug("defDevCmd click", ".ctor");
                if (!CheckCurrentStatus())
                {
                    Logger.Warn("DevCmd is clicked, no need trigger again, and return", ".ctor");
                    return;
                }

                OnDefaultFeatureClick();

            });
        }

        //当前任意设备pair,unpair和connected时，停止按钮，处于稳定状态，可以按下按钮
        private Boolean CheckCurrentStatus() {
            // An enabled frame timer means a pairing or unpairing animation is still in progress.
            if (pairTimer.IsEnabled) {
                Logger.Error("FirstClassVM Current pairTimer is true", "CheckCurrentStatus");
                return false;
            }
            if (unPairTimer.IsEnabled) {
                Logger.Error("FirstClassVM Current unPairTimer is true", "CheckCurrentStatus");
                return false;
            }
            // These four states all start an animation in OnDevStatusChanged, so clicks wait until
            // the state settles.
            if (superDevInfo.ConnectStatus == DeviceStateW.MDC_CONNECTING || superDevInfo.ConnectStatus == DeviceStateW.MDC_NO_FEATURE|| superDevInfo.ConnectStatus == DeviceStateW.MDC_DISCONNECTING_FAIL|| superDevInfo.ConnectStatus == DeviceStateW.MDC_DSIABLE) {
                Logger.Error("FirstClassVM Current Status is not stable", "CheckCurrentStatus");
                return false;
            }
            Logger.Warn("FirstClassVM Check Clicked is pass", "CheckCurrentStatus");
            return true;
        }

        /// <summary>
        /// The getter reads superDevInfo. The setter discards its value and only raises
        /// PropertyChanged, so superDevInfo must already hold the new state when OnDevStatusChanged
        /// assigns it.
        /// </summary>
        public DeviceStateW ConnStatus
        {
            get { return superDevInfo.ConnectStatus; }
            set 
            {
                Logger.Debug($"OnDevStatusChanged OnPropertyChanged ConnStatus:{ConnStatus}","ConnStatus");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Only the timer is started here; the 2 s tick later sets FeatureState back to
        /// FEATURE_UNFAIL.
        /// </summary>
        public void StartFeatureFailTimer()
        {
            Logger.Debug("Start Feature FailTimer", "StartFeatureFailTimer");
            showCastFeatureFailTimer.Start();
        }

        /// <summary>
        /// The timer is stopped here, so each Start yields a single reset.
        /// </summary>
        private void CountDownChangeShowString(Object sender, EventArgs e)
        {
            FeatureState = FeatureStateFailEnum.FEATURE_UNFAIL;
            showCastFeatureFailTimer.Stop();
            Logger.Debug("Stop Feature FailTimer", "CountDownChangeShowString");
        }

        /// <summary>
        /// Ends the 5 s hold started for a CONNECTING_TO_CONNECTED disconnect. CloseAnimation also
        /// re-enables clicks and publishes state true.
        /// </summary>
        private void RecConnectedStopAnimation(Object sender, EventArgs e)
        {
            connectedAnimationTimer.Stop();
            CloseAnimation();
            Logger.Debug("CloseAnimation and connectedAnimationTimer stop", "RecConnectedStopAnimation");
        }

        /// <summary>
        /// Calls for a null or different devId return before any property changes, so an instance
        /// can be handed other devices' updates without effect.
        /// </summary>
        public void OnDevStatusChanged(String devId, DeviceStateW devConnStateW, AnimationTrend trend)
        {
            if (devId == null || devId != superDevInfo.DevId)
            {
                Logger.Debug("FirstClassVM devId:" + superDevInfo.DevId + " this devId is not belong to FirstClassVM", "OnDevStatusChanged");
                return;
            }
            Logger.Warn($"FirstClassVM connect status change, it current status is :{devConnStateW}, trend:{trend}", "OnDevStatusChanged");
            // Assigning only raises PropertyChanged so bindings re-read the state from
            // superDevInfo.
            ConnStatus = devConnStateW;
            switch (devConnStateW)
            {
                case DeviceStateW.MDC_CONNECTED:
                    PrepareConnect = false;
                    CloseAnimation();
                    FeatureFlag = false;
                    break;
                case DeviceStateW.MDC_DISCONNECTED:
                    PrepareConnect = false;
                    FeatureFlag = false;
                    // With this trend the running animation stays visible for 5 s before
                    // RecConnectedStopAnimation closes it. Any other trend closes it at once.
                    if (trend == AnimationTrend.CONNECTING_TO_CONNECTED)
                    {
                        connectedAnimationTimer.Start();
                    }
                    else 
                    {
                        CloseAnimation();
                    }
                    break;
                case DeviceStateW.MDC_CONNECTING:
                    PrepareConnect = true;
                    FeatureFlag = false;
                    OpenEnableAnimation();
                    break;
                case DeviceStateW.MDC_DISCONNECTING_FAIL:
                    PrepareConnect = false;
                    FeatureFlag = false;
                    OpenDisableAnimation();
                    break;
                case DeviceStateW.MDC_NO_FEATURE:
                    PrepareConnect = false;
                    FeatureFlag = true;
                    OpenDisableAnimation();
                    break;
                case DeviceStateW.MDC_DSIABLE:
                    // Stops a pending 5 s close so it cannot cut off the pairing animation opened
                    // below.
                    if (connectedAnimationTimer.IsEnabled)
                    {
                        connectedAnimationTimer.Stop();
                    }
                    PrepareConnect = false;
                    FeatureFlag = false;
                    OpenEnableAnimation();
                    break;
                case DeviceStateW.MDC_DISCONNECTING:
                    PrepareConnect = false;
                    CloseAnimation();
                    FeatureFlag = true;
                    break;
            }
            // Runs for every state, including states the switch does not handle, so any status
            // change clears a shown failure.
            FeatureState = FeatureStateFailEnum.FEATURE_UNFAIL;
        }

        /// <summary>
        /// DeviceName's setter ignores devNewName and the getter reads superDevInfo, so the name
        /// shown is whatever superDevInfo holds.
        /// </summary>
        public void OnDevNameChanged(String devId, String devNewName)
        {
            if (devId == null || devId != superDevInfo.DevId)
            {
                Logger.Debug("FirstClassVM DevName Changed devId:" + superDevInfo.DevId + " this devId is not belong to PlanetsVM", "OnDevNameChanged");
                return;
            }
            DeviceName = devNewName;
        }

        /// <summary>
        /// Builds a snapshot of the current id, state, feature id and feature support. It publishes
        /// the snapshot as a click-triggered DevNotifyEvent, and subscribers decide what the click
        /// does.
        /// </summary>
        public void OnDefaultFeatureClick()
        {
            Logger.Debug("FirstClassVM OnDefaultFeatureClick", "OnDefaultFeatureClick");
            DataReporter.ConnectDevice("", "", "");
            DevBaseEvent devData = new DevBaseEvent();

            devData.type = DevEventType.MdcEventClickFeatureW;
            devData.devId = superDevInfo.DevId;
            devData.devState = superDevInfo.ConnectStatus;
            devData.devFeatureId = superDevInfo.FeatureId;
            devData.isSupportFeature = superDevInfo.IsSupportFeature;
            devData.enableTriggerType = EnableTriggerType.ENABLE_TRIGGER_DEVICE_CLICK;

            Logger.Debug("FirstClassVM devFeatureData dev Name:" + superDevInfo.DeviceName + "devState:"+ superDevInfo.ConnectStatus, "OnDefaultFeatureClick");
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Publish(devData);
        }

        /// <summary>
        /// Separate from the constructor's isTrust argument, which goes to SuperDevInfo. This field
        /// starts false and nothing here raises PropertyChanged for it.
        /// </summary>
        public bool IsTrust
        {
            get { return isTrust; }
            set { isTrust = value; }
        }

        /// <summary>
        /// Returns the raw device type except for 2591, which is refined by PictureId. For example,
        /// PictureId "ic_device_earphone_nile_filled" gives 2597.
        /// </summary>
        public int DeviceType
        {
            get {
                if ((int)superDevInfo.DeviceType == INIT_EARPHONE_PICTURE) {
                    return CheckEarPhonePicture();
                } 
                return (int)superDevInfo.DeviceType; 
            }
        }

        private int CheckEarPhonePicture() {
            Logger.Debug("FirstClassVM CheckEarPhonePicture", "CheckEarPhonePicture");
            var devicePictureType = INIT_EARPHONE_PICTURE;
            // On a miss TryGetValue overwrites devicePictureType with 0, so the fallback 2591 has
            // to be returned explicitly.
            if (!earPhonePictureDictionary.TryGetValue(superDevInfo.PictureId, out devicePictureType)) {
                Logger.Debug("FirstClassVM dev res false:" + INIT_EARPHONE_PICTURE, "CheckEarPhonePicture");
                return INIT_EARPHONE_PICTURE;
            }
            Logger.Debug("FirstClassVM devicePictureType:" + devicePictureType, "CheckEarPhonePicture");
            return devicePictureType;
        }

        public Boolean FeatureFlag
        {
            get { return featureFlag; }
            set
            {
                featureFlag = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rewritten on every frame tick, and each write raises PropertyChanged so the bound image
        /// follows the animation.
        /// </summary>
        public string AnimationPath
        {
            get { return picPath; }
            set
            {
                picPath = value;
                OnPropertyChanged();
            }
        }

        public String DeviceName
        {
            get { return superDevInfo.DeviceName; }
            set
            {
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True while either animation is shown; only CloseAnimation sets it false.
        /// </summary>
        public bool AnimationOpen
        {
            get
            {
                return animationOpen;
            }
            set
            {
                animationOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while the pairing animation runs. OpenEnableAnimation checks it so repeated
        /// CONNECTING or MDC_DSIABLE updates do not restart the frames.
        /// </summary>
        public bool EnableAnimationOpen
        {
            get
            {
                return enableAnimationOpen;
            }
            set
            {
                enableAnimationOpen = value;
                OnPropertyChanged();
            }
        }


        public FuncCommand DefaultCmd
        {
            get { return defDevCmd; }
        }

        /// <summary>
        /// Subscribers run synchronously on SystemSleep; with none attached, only the log line is
        /// written.
        /// </summary>
        public event Action OnSystemSleep;
        public void SystemSleep()
        {
            OnSystemSleep?.Invoke();
            Logger.Debug("this system is sleep", "SystemSleep");
        }

        /// <summary>
        /// Plain flag with no change notification, so bindings do not see updates to it.
        /// </summary>
        public bool CurrentClickStatus
        {
            get { return currentClickStatus; }
            set { currentClickStatus = value; }
        }
        public bool EnableFlag
        {
            get { return enableFlag; }
            set
            {
                enableFlag = value;
                OnPropertyChanged();
            }
        }

        public String EnablePath
        {
            get {
                // Of the earphone codes, only 2591, 2592, 2597, 2598, 2601, 2602 and 2603 have an
                // entry; other earphone codes use the 2591 icon. Other types without one throw
                // KeyNotFoundException.
                int type = DeviceType;
                if (!PicEnablePaths.ContainsKey(type) && (int)superDevInfo.DeviceType == INIT_EARPHONE_PICTURE) type = INIT_EARPHONE_PICTURE;
                return PicEnablePaths[type];
            }
        }

        /// <summary>
        /// False while any animation is open; CloseAnimation sets it back to true.
        /// </summary>
        public bool EnableClickFlag
        {
            get { return enableClickFlag; }
            set
            {
                enableClickFlag = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only in the MDC_CONNECTING state; every other handled state clears it.
        /// </summary>
        public bool PrepareConnect
        {
            get { return prepareConnect; }
            set
            {
                prepareConnect = value;
                OnPropertyChanged();
            }
        }

        public FeatureStateFailEnum FeatureState
        {
            get { return featureState; }
            set
            {
                featureState = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The index is appended without padding. Index 5 gives "Pairing-96px_05.png", and 62 gives
        /// "Pairing-96px_062.png"; it then reaches 63, and the next tick resets it to 0, so each
        /// loop has 63 frames.
        /// </summary>
        public void EnableAnimation(object sender, EventArgs e)
        {
            if (picIndex > 62) picIndex = 0;

            AnimationPath = @"/res/drawable/hwmdc/pairing-96/Pairing-96px_0" + picIndex + ".png";
            picIndex++;
        }

        /// <summary>
        /// The open path also shows frame _01 immediately; the first tick then starts the sequence
        /// from _00.
        /// </summary>
        public void OpenEnableAnimation()
        {
            if (!EnableAnimationOpen)
            {
                unPairTimer.Stop();
                picIndex = 0;
                pairTimer.Start();
                AnimationPath = @"/res/drawable/hwmdc/pairing-96/Pairing-96px_01.png";
                AnimationOpen = true;
                EnableAnimationOpen = true;
                EnableClickFlag = false;
            }

            // Published on every call, even when the animation was already open, so listeners
            // receive state false repeatedly.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<UpdateOtherDevClickStateEvent>().Publish(
                new UpdateOtherDevClickStateStruct() { devId = superDevInfo.DevId, state = false });
            Logger.Debug("Open pairing animation", "OpenEnableAnimation");
        }

        /// <summary>
        /// Same 63-frame cycle and naming as EnableAnimation, using the unpairing images.
        /// </summary>
        public void DisableAnimation(object sender, EventArgs e)
        {
            if (picIndex > 62) picIndex = 0;
            AnimationPath = @"/res/drawable/hwmdc/unpairing-96/Disconnected-96px_0" + picIndex + ".png";
            picIndex++;
        }

        /// <summary>
        /// No guard here: each call stops pairing and restarts the unpairing frames from 0. Unlike
        /// OpenEnableAnimation, it publishes no UpdateOtherDevClickStateEvent.
        /// </summary>
        public void OpenDisableAnimation()
        {
            pairTimer.Stop();
            EnableAnimationOpen = false;
            picIndex = 0;
            unPairTimer.Start();
            AnimationPath = @"/res/drawable/hwmdc/unpairing-96/Disconnected-96px_01.png";
            AnimationOpen = true;
            EnableClickFlag = false;
            Logger.Debug("Open unpairing animation", "OpenDisableAnimation");
        }

        /// <summary>
        /// Stops both frame timers and restores clicking. It publishes state true even if no
        /// animation was open, and it leaves connectedAnimationTimer running.
        /// </summary>
        public void CloseAnimation()
        {
            picIndex = 0;
            pairTimer.Stop();
            unPairTimer.Stop();
            AnimationOpen = false;
            EnableAnimationOpen = false;
            EnableClickFlag = true;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<UpdateOtherDevClickStateEvent>().Publish(
                new UpdateOtherDevClickStateStruct() { devId = superDevInfo.DevId, state = true });
            Logger.Debug("Close animation", "CloseAnimation");
        }
    }
}
