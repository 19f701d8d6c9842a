/*
 * Bridges the native device manager proxy and the Prism event bus in both directions. Init creates
 * the proxy, subscribes to DevFindSwitchEvent and DevControlEvent on the shared aggregator, and
 * hooks five native callbacks. Each callback checks its input and republishes it as a DevBaseEvent
 * on DevNotifyEvent, tagged with a DevEventType. In the other direction, find-switch strings start
 * or stop discovery, and control commands run on the proxy with the outcome published as a
 * DevControlResult on DevControlResultEvent. State-change publications pass through one static
 * semaphore so they go out one at a time.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using HwMdcClientW;
using BelvaRel.Util;
using System.Threading.Tasks;

namespace VelveNia.Core
{
    /// <summary>
    /// Singleton whose proxy field is null until Init succeeds and null again after UnInit; the
    /// find methods check for that before touching the proxy.
    /// </summary>
    public class DevMgr : Singleton<DevMgr>
    {
        private static ConcurrentQueue<System.Action> _tasks;
        public HwMdcDevMgrWraper hwMdcDevMgrWraper;
        /// <summary>
        /// Static with a count of 1 of 1, so every DevMgr instance shares this single slot and only
        /// one SendStateMsgToVelveNia body runs at a time.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        public DevMgr() 
        {
            _tasks = new ConcurrentQueue<System.Action>();
        }

        /// <summary>
        /// Must run before any native callback or bus message can reach this class; if proxy
        /// creation returns null it returns before subscribing or hooking anything, so the manager
        /// stays inert.
        /// </summary>
        public void Init()
        {
            Logger.Warn("[DevMgr] Init", "Init");
            hwMdcDevMgrWraper = ClientMgr.GetInstance.CreateDevMgrProxy();
            if (null == hwMdcDevMgrWraper)
            {
                Logger.Warn("[DevMgr] Init hwMdcDevMgrWraper null", "Init");
                return;
            }
            
            // Prism's default Subscribe delivers on the publishing thread, so the find-switch and
            // control handlers run on whatever thread publishes those events.
            var subscriptionFindSwitch = EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevFindSwitchEvent>()
                .Subscribe(ReceiveDevFindSwitch);
            var subscriptionDevConnect = EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlEvent>()
                .Subscribe(RecvDevControlCmd);
            
            // Each handler hooked here only validates its argument and republishes on
            // DevNotifyEvent; no device state is kept in this class.
            hwMdcDevMgrWraper.OnDevFindEvent += OnDevFind;
            hwMdcDevMgrWraper.OnDevLostEvent += OnDevLost;
            hwMdcDevMgrWraper.OnDevStateChanged += OnDevStateChanged;
            hwMdcDevMgrWraper.OnFeatureStateChanged += OnFeatureStateChanged;
            hwMdcDevMgrWraper.OnDevConnFailed += OnDevConnFailed;
            Logger.Warn("[DevMgr] Init Finished", "Init");
        }

        /// <summary>
        /// Unhooks the same five native handlers added in Init before disposing the proxy, then
        /// nulls the field so later find calls log and return instead of using it.
        /// </summary>
        public void UnInit()
        {
            Logger.Warn("[DevMgr] UnInit", "UnInit");
            if (null == hwMdcDevMgrWraper)
            {
                Logger.Warn("[DevMgr] UnInit hwMdcDevMgrWraper null", "UnInit");
                return;
            }
            hwMdcDevMgrWraper.OnDevFindEvent -= OnDevFind;
            hwMdcDevMgrWraper.OnDevLostEvent -= OnDevLost;
            hwMdcDevMgrWraper.OnDevStateChanged -= OnDevStateChanged;
            hwMdcDevMgrWraper.OnFeatureStateChanged -= OnFeatureStateChanged;
            hwMdcDevMgrWraper.OnDevConnFailed -= OnDevConnFailed;
            hwMdcDevMgrWraper.Dispose();
            hwMdcDevMgrWraper = null;
            Logger.Warn("[DevMgr] UnInit Finished", "UnInit");
        }

        /// <summary>
        /// Only DEV_FIND carries the whole device object; the other notifications carry just the
        /// id. A null device is logged and nothing is published.
        /// </summary>
        private void OnDevFind(MdcDeviceW mdcDeviceW)
        {
            Logger.Warn("OnDevFind", "OnDevFind");
            if (null == mdcDeviceW)
            {
                Logger.Error("OnDevFind mdcDeviceW is null", "OnDevFind");
                return;
            }
            var devInfo = mdcDeviceW.GetDevBaseInfo();
            var logMsg = "DevMgr Recv dev, type:" + mdcDeviceW.GetDevBaseInfo().GetDevType() + "; Id:" + mdcDeviceW.GetDevBaseInfo().GetDevId()
                + "; Name:" + mdcDeviceW.GetDevBaseInfo().GetDevName() + "; Devstate:" + mdcDeviceW.GetDevState()
                + ": Features:" + mdcDeviceW.GetSupportFeatures().Count + ": Trust:" + mdcDeviceW.GetTrustState()
                + ": Version: " + mdcDeviceW.GetVersionCapability();
            Logger.Debug(logMsg, "OnDevFind");
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Publish(new DevBaseEvent()
            {
                type = DevEventType.DEV_FIND,
                device = mdcDeviceW,
            });
        }

        /// <summary>
        /// Publishes DEV_LOST with only devId set; a null id is logged and dropped, but an empty
        /// string is not rejected and is passed on as is.
        /// </summary>
        private void OnDevLost(string devId)
        {
            if (null == devId)
            {
                Logger.Error("OnDevLost devId is null", "OnDevLost");
                return;
            }
            
            Logger.Debug("DevMgr state lost devId:" + devId, "OnDevLost");
            
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
                .Publish(new DevBaseEvent()
                {
                    type = DevEventType.DEV_LOST,
                    devId = devId
                });
        }

        private void OnDevStateChanged(string devId, DeviceStateW devState)
        {
            if (null == devId)
            {
                Logger.Error("OnDevStateChanged devId is null", "OnDevStateChanged");
                return;
            }
            
            var logMsg = "DevMgr devState devId:" + devId + "devState:" + devState;
            Logger.Debug(logMsg, "OnDevStateChanged");
            
            // The task is discarded: if the semaphore is free, the publish and the 100 ms sleep
            // run on this callback thread before returning; if it is held, this returns at once
            // and the rest runs once the slot frees.
            _ = SendStateMsgToVelveNia(devId, devState);
        }

        /// <summary>
        /// Public, so any other caller goes through the same serialized path as the native state
        /// callback; it publishes DEV_STATE_CHANGE with the id and new state.
        /// </summary>
        public async Task SendStateMsgToVelveNia(string devId, DeviceStateW devState)
        {
            await semaphoreSlim.WaitAsync();
            try
            {
                var logMsg = "Send devState devId:" + devId + "devState:" + devState;
                Logger.Debug(logMsg, "SendStateMsgToVelveNia");
                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
                    .Publish(new DevBaseEvent()
                    {
                        type = DevEventType.DEV_STATE_CHANGE,
                        devId = devId,
                        devState = devState
                    });
                // The sleep happens while the slot is still held, which spaces out successive
                // state publications: changes arriving at t=0 and t=10 ms publish at about t=0 and
                // no earlier than t=100 ms.
                Thread.Sleep(100);
            }
            finally
            {
                // Released in finally so a subscriber that throws during Publish does not leave
                // the slot taken and block every later state change.
                semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Publishes FEATURE_STATE_CHANGE with the native feature info object attached unchanged; a
        /// null devId is logged and dropped.
        /// </summary>
        private void OnFeatureStateChanged(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (null == devId)
            {
                Logger.Error("OnFeatureStateChanged devId is null", "OnFeatureStateChanged");
                return;
            }
            var logMsg = "DevMgr feature devId:" + devId + "featureId:" +
            devFeatureStateInfoW.GetDevFeature() + " FeatureState: " + devFeatureStateInfoW.GetFeatureState() +
            " ExtInfo: " + devFeatureStateInfoW.GetExtInfo();
            Logger.Debug(logMsg, "OnFeatureStateChanged");
            
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
                .Publish(new DevBaseEvent()
                {
                    type = DevEventType.FEATURE_STATE_CHANGE,
                    devId = devId,
                    devFeatureStateInfo = devFeatureStateInfoW
                });
        }

        /// <summary>
        /// Publishes DEV_CONNECT_FAILED with just the id; null ids are logged and dropped.
        /// </summary>
        private void OnDevConnFailed(string devId)
        {
            if (null == devId)
            {
                Logger.Error("OnDevConnFailed devId is null", "OnDevConnFailed");
                return;
            }
            var logMsg = "DevMgr  state fail devId:" + devId;
            Logger.Debug(logMsg, "OnDevConnFailed");
            
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
                .Publish(new DevBaseEvent()
                {
                    type = DevEventType.DEV_CONNECT_FAILED,
                    devId = devId
                });
        }

        /// <summary>
        /// A null or empty string means stop; anything else is passed unchanged as the find type,
        /// e.g. "FIND_NEW_DEVICE" starts discovery, "" stops it, and " " starts with " ".
        /// </summary>
        private void ReceiveDevFindSwitch(string findType)
        {
            Logger.Warn("[DevMgr] findType is:" + findType, "ReceiveDevFindSwitch");
            if (null == findType || findType == string.Empty)
            {
                StopFindDev();
            }
            else
            {
                StartFindDev(findType);
            }
        }
        
        /// <summary>
        /// Both find methods log and return when the proxy is absent, so a switch event after
        /// UnInit has no effect.
        /// </summary>
        private void StartFindDev(string findType)
        {
            if (null == hwMdcDevMgrWraper)
            {
                Logger.Error("StartFindDev hwMdcDevMgrWraper is null", "StartFindDev");
                return;
            }
            
            hwMdcDevMgrWraper.StartFindDev(findType);
        }

        private void StopFindDev()
        {
            if (null == hwMdcDevMgrWraper)
            {
                Logger.Error("StopFindDev hwMdcDevMgrWraper is null", "StopFindDev");
                return;
            }
            // Stop always names FIND_NEW_DEVICE, whatever type was passed to StartFindDev earlier.
            var findType = "FIND_NEW_DEVICE";
            hwMdcDevMgrWraper.StopFindDev(findType);
        }

        /// <summary>
        /// Runs a DevControlEvent command on the proxy and publishes a DevControlResult built from
        /// the proxy's return code; a null command is logged and dropped.
        /// </summary>
        private void RecvDevControlCmd(DevControlCmd cmd)
        {
            if (null == cmd)
            {
                Logger.Error("cmd is null", "RecvDevControlCmd");
                return;
            }

            int err = 0;
            var msg = "Receive DevControlCmdW :" + cmd.controlCmd + " devId:" + cmd.devId;
            Logger.Debug(msg, "RecvDevControlCmd");
            DevControlResult devState = null;
            // Commands other than these five leave devState null, so they are logged and dropped
            // below without publishing.
            switch (cmd.controlCmd)
            {
                case DevControlCmdW.CONNECT:
                    err = hwMdcDevMgrWraper.ConnectDev(cmd.devId);
                    Logger.Warn("Receive CONNECT ret :" + err, "RecvDevControlCmd");
                    // CONNECT, DISCONNECT and DISABLE_FEATURE report the fixed CLOUD_STORAGE and
                    // ENABLED pair in the result whatever device or feature was involved; only err
                    // varies between them.
                    devState = new DevControlResult(DevControlCmdW.CONNECT, err, 
                        DevFeatureW.CLOUD_STORAGE, 
                        FeatureStateW.ENABLED, "");
                    break;

                case DevControlCmdW.DISCONNECT:
                    err = hwMdcDevMgrWraper.DisconnectDev(cmd.devId);
                    Logger.Warn("Receive DISCONNECT ret :" + err, "RecvDevControlCmd");
                    devState = new DevControlResult(DevControlCmdW.DISCONNECT,  err, 
                        DevFeatureW.CLOUD_STORAGE, 
                        FeatureStateW.ENABLED, "");
                    break;

                case DevControlCmdW.DISABLE_FEATURE:
                    // Unlike CONNECT and DISCONNECT, this passes the command's feature info to the
                    // proxy, yet the result still carries the fixed pair.
                    err = hwMdcDevMgrWraper.DisableFeature(cmd.devId, cmd.devFeatureStateInfoW);
                    Logger.Warn("Receive DISABLE ret :" + err, "RecvDevControlCmd");
                    devState = new DevControlResult(DevControlCmdW.DISABLE_FEATURE, err, 
                        DevFeatureW.CLOUD_STORAGE, 
                        FeatureStateW.ENABLED, "");
                    break;

                case DevControlCmdW.ENABLE_FEATURE:
                    err = hwMdcDevMgrWraper.EnableFeature(cmd.devId, cmd.devFeatureStateInfoW);
                    Logger.Warn("Receive ENABLE ret :" + err, "RecvDevControlCmd");
                    var state = err != (int)MdcError.MDC_OK ? "Fail" : "Success";
                    // ENABLE_FEATURE and CastMode echo the requested feature and state from
                    // cmd.devFeatureStateInfoW into the result, so these two cases need that info
                    // set on the command.
                    devState = new DevControlResult(DevControlCmdW.ENABLE_FEATURE, err, 
                        cmd.devFeatureStateInfoW.GetDevFeature(), 
                        cmd.devFeatureStateInfoW.GetFeatureState(), "");
                    break;

                case DevControlCmdW.CastMode:
                    // A cast mode or audio choice is the cast feature enabled with the choice as
                    // its info, as 049's SuperDevVM.OnCastModeChangeClick sends it.
                    err = hwMdcDevMgrWraper.EnableFeature(cmd.devId, cmd.devFeatureStateInfoW);
                    Logger.Warn("Receive CastMode ret :" + err, "RecvDevControlCmd");
                    devState = new DevControlResult(DevControlCmdW.CastMode, err,
                        cmd.devFeatureStateInfoW.GetDevFeature(),
                        cmd.devFeatureStateInfoW.GetFeatureState(), "");
                    break;
            }

            if (null == devState)
            {
                Logger.Error("devState is null", "RecvDevControlCmd");
                return;
            }

            // Only failed results get the device id copied in; successful ones leave devId as
            // DevControlResult's constructor set it.
            if (err != (int)MdcError.MDC_OK)
            {
                devState.devId = cmd.devId;
            }

            Logger.Debug("Receive devState featureId:" + devState.devFeatureW, "RecvDevControlCmd");
            // Each of the five handled commands publishes exactly one result here, whether the
            // proxy call succeeded or not.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Publish(devState);
        }
    }
}
