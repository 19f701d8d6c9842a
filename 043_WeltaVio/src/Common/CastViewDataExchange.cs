/*
 * Keeps an in-memory list of nearby devices by listening for device notifications and republishing
 * them as tool-specific events. Init subscribes four handlers to DevNotifyEvent, each filtered to
 * one DevEventType. It also subscribes a handler that turns ToolDeliveryProcessEvent payloads into
 * DevControlEvent commands. The discover, lost, state and feature handlers share toolDevList (one
 * ToolDevVM per device id) and curConnDevList (ids whose reported state is not disconnected). They
 * change these lists while holding locker, then republish the same DevBaseEvent so views can
 * reread both lists. Init must run before any notification is handled.
 */
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WeltaVio.Common
{
    public class CastViewDataExchange : Singleton<CastViewDataExchange>
    {
        /// <summary>
        /// Guards both lists; it is exposed through Locker so code reading the lists elsewhere can
        /// take the same lock.
        /// </summary>
        private object locker = new object();
        public object Locker { get => locker; }
        /// <summary>
        /// Ids of devices last reported in a state other than disconnected; the handlers check
        /// Contains before adding, so each id appears at most once.
        /// </summary>
        public List<string> curConnDevList = new List<string>();
        /// <summary>
        /// One view model per device id: added on first discovery, updated in place on later
        /// discoveries, removed on loss.
        /// </summary>
        public List<ToolDevVM> toolDevList = new List<ToolDevVM>();

        /// <summary>
        /// Wires up the handlers; until this runs, no device notification reaches this class.
        /// </summary>
        public void Init()
        {
            // Each subscription passes a filter so its handler only sees one event type, so a
            // published DevNotifyEvent reaches at most one of these four handlers.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Subscribe(RecvDevFindEvent, filter => filter.type == DevEventType.discover);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Subscribe(RecvDevLostEvent, filter => filter.type == DevEventType.lost);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Subscribe(RecvDevStateChangedEvent, filter => filter.type == DevEventType.stateChanged);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Subscribe(RecvDevFeatureStateChangedEvent, filter => filter.type == DevEventType.featureStateChanged);

            // Unfiltered, so every ToolDeliveryProcessEvent is forwarded.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolDeliveryProcessEvent>().Subscribe(ReceiveDeliveryProcessEvent);
        }

        /// <summary>
        /// Turns a control request into a DevControlEvent carrying the same command, device id and
        /// feature state; it touches neither list, so it runs without the lock.
        /// </summary>
        private void ReceiveDeliveryProcessEvent(ToolDeliveryProcessParamEvent Param)
        {
            // The payload is a struct, so only its reference fields can be null; if either is
            // missing, the request is logged and dropped.
            if (Param.devId == null)
            {
                Logger.Error("[ToolDevDataExchange]Receive DevId is null", "ReceiveDeliveryProcessEvent");
                return;
            }

            if (Param.devFeatureStateInfoW == null)
            {
                Logger.Error("[ToolDevDataExchange]Receive DevFeatureStateInfoW is null", "ReceiveDeliveryProcessEvent");
                return;
            }

            Logger.Debug("[ToolDevDataExchange]Receive DevControlCmdW: " + Param.controlCmd + " DevId: " + Param.devId +
                  " FeatureId: " + Param.devFeatureStateInfoW.GetDevFeature() + " FeatureSatate: " + Param.devFeatureStateInfoW.GetFeatureState(), "ReceiveDeliveryProcessEvent");

            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(new DevControlCmd(Param.controlCmd, Param.devId, Param.devFeatureStateInfoW));
        }

        /// <summary>
        /// Handles a discovery notification, which may also repeat for a known device: it inserts
        /// or updates the view model, then brings curConnDevList in line with the reported state
        /// before republishing.
        /// </summary>
        private void RecvDevFindEvent(DevBaseEvent info)
        {
            lock (locker)
            {
                // Without a device object nothing can be recorded, so the event is dropped and
                // nothing is republished.
                if (info.device == null)
                {
                    Logger.Error("[ToolDevDataExchange] RecvDevFindEvent mdcDeviceW is null", "RecvDevFindEvent");
                    return;
                }

                Logger.Debug("[ToolDevDataExchange] devName: " + info.device.GetDevBaseInfo().GetDevName() + " devId: " + info.device.GetDevBaseInfo().GetDevId() + " devType: "+ info.device.GetDevBaseInfo().GetDevType() +
                      " devState: " + info.device.GetDevState() + " SupportFeatures: " + info.device.GetSupportFeatures().Count, "RecvDevFindEvent");

                //find event, update mdcdeviceW
                if (IsUpdateDeviceInfo(info.device))
                {
                    Logger.Warn("[ToolDevDataExchange] Update current dev info.", "RecvDevFindEvent");
                }
                else
                {
                    // IsUpdateDeviceInfo returned false, so no view model has this id yet, and a
                    // new one is built from the device snapshot.
                    ToolDevVM toolDev = new ToolDevVM(info.device);
                    toolDevList.Add(toolDev);
                    Logger.Debug("[ToolDevDataExchange]Publish ToolDevFindEvent ToolDevList Count :" + toolDevList.Count, "RecvDevFindEvent");
                }

                // A discovery can report any state, so the id is added or removed here rather than
                // waiting for a separate state change; e.g. a device found as disconnected never
                // enters the list, and a rediscovered disconnected one leaves it.
                string foundDevId = info.device.GetDevBaseInfo().GetDevId();
                if (info.device.GetDevState() != DeviceStateW.disconnected)
                {
                    if (!curConnDevList.Contains(foundDevId))
                    {
                        curConnDevList.Add(foundDevId);
                    }
                }
                else
                {
                    // Remove does nothing when the id is absent.
                    curConnDevList.Remove(foundDevId);
                }

                // Republished with the original payload while the lock is still held, after both
                // lists reflect the device.
                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolDevFindEvent>().Publish(info);
            }
        }

        /// <summary>
        /// Removes a lost device from both lists and republishes; a lost id that was never seen
        /// still produces a ToolDevLostEvent.
        /// </summary>
        private void RecvDevLostEvent(DevBaseEvent info)
        {
            lock (locker)
            {
                if (info.devId == null)
                {
                    Logger.Error("[ToolDevDataExchange] RecvDevLostEvent devId is null", "RecvDevLostEvent");
                    return;
                }
                Logger.Debug("[ToolDevDataExchange] Lost Id:" + info.devId, "RecvDevLostEvent");

                // Only the first match is removed; the find handler updates an existing entry
                // instead of adding a second one with the same id.
                ToolDevVM toolDevVM = toolDevList.FirstOrDefault(p => p.DevId == info.devId);
                if (toolDevVM != null)
                {
                    Logger.Debug("[ToolDevDataExchange]Remove toolDevList dev", "RecvDevLostEvent");
                    toolDevList.Remove(toolDevVM);
                }

                string dev = curConnDevList.FirstOrDefault(p => p == info.devId);
                if (dev != null)
                {
                    Logger.Debug("[ToolDevDataExchange]Remove curConnDevList dev", "RecvDevLostEvent");
                    curConnDevList.Remove(dev);
                }

                // Published after removal, so subscribers that read the lists already see the
                // device gone.
                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolDevLostEvent>().Publish(info);

                Logger.Debug("[ToolDevDataExchange]Publish ToolDevLostEvent ToolDevList Count : " + toolDevList.Count +
                    " CurConnDevList Count : " + curConnDevList.Count, "RecvDevLostEvent");
            }
        }

        /// <summary>
        /// Applies a connection state change to a known device by updating its ConnectStatus, then
        /// adds or removes the id in curConnDevList.
        /// </summary>
        private void RecvDevStateChangedEvent(DevBaseEvent info)
        {
            lock (locker)
            {
                if (info.devId == null)
                {
                    Logger.Error("[ToolDevDataExchange] RecvDevStateChangedEvent devId is null", "RecvDevStateChangedEvent");
                    return;
                }

                Logger.Debug("[ToolDevDataExchange] connState Id:" + info.devId + "state :" + info.devState, "RecvDevStateChangedEvent");
                ToolDevVM toolDev = toolDevList.FirstOrDefault(p => p.DevId == info.devId);
                // State changes for an id never discovered are dropped without republishing, since
                // there is no view model to update.
                if (toolDev == null)
                {
                    Logger.Error("[ToolDevDataExchange] dev is null", "RecvDevStateChangedEvent");
                    return;
                }

                toolDev.ConnectStatus = info.devState;

                // Four cases: absent and now not disconnected adds the id; present and now
                // disconnected removes it; absent and disconnected, or present and not
                // disconnected, leaves the list as is.
                string dev = curConnDevList.FirstOrDefault(p => p == info.devId);
                if (dev == null && info.devState != DeviceStateW.disconnected)
                {
                    if (!curConnDevList.Contains(toolDev.DevId))
                    {
                        curConnDevList.Add(toolDev.DevId);
                        Logger.Debug("[ToolDevDataExchange] curConnDevList count:" + curConnDevList.Count, "RecvDevStateChangedEvent");
                    }
                }
                else if (dev != null && info.devState == DeviceStateW.disconnected)
                {
                    curConnDevList.Remove(dev);
                }
                
                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolDevStateChangedvent>().Publish(info);
                Logger.Debug("[ToolDevDataExchange]Publish ToolDevStateChangedvent ToolDevList Count : " + toolDevList.Count +
                    " CurConnDevList Count : " + curConnDevList.Count, "RecvDevStateChangedEvent");
            }
        }

        /// <summary>
        /// Records one feature's state on a known device and republishes; the event is forwarded
        /// even when the state is invalid and nothing was stored.
        /// </summary>
        private void RecvDevFeatureStateChangedEvent(DevBaseEvent info)
        {
            lock (locker)
            {
                if (info.devId == null)
                {
                    Logger.Error("[ToolDevDataExchange]devId is null", "RecvDevFeatureStateChangedEvent");
                    return;
                }

                Logger.Debug("[ToolDevDataExchange]devId Id:" + info.devId + "feture Id:" + info.devFeatureStateInfo.GetDevFeature() +
                    "feature state:" + info.devFeatureStateInfo.GetFeatureState(), "RecvDevFeatureStateChangedEvent");
                ToolDevVM currentDev = toolDevList.FirstOrDefault(p => p.DevId == info.devId);
                if (currentDev == null)
                {
                    Logger.Error("[ToolDevDataExchange]currentDev is null", "RecvDevFeatureStateChangedEvent");
                    return;
                }

                // An invalid state is not stored, so the previous state for that feature is kept.
                // Otherwise the state is inserted or overwritten: e.g. a feature outside the seven
                // preset keys is added, while DEVFEATURE_SCREEN replaces its current value.
                if (info.devFeatureStateInfo.GetFeatureState() != FeatureStateW.FEATURE_STATE_INVALID)
                {
                    if (!currentDev.FeatureInfoMap.Keys.Contains(info.devFeatureStateInfo.GetDevFeature()))
                    {
                        currentDev.FeatureInfoMap.Add(info.devFeatureStateInfo.GetDevFeature(), info.devFeatureStateInfo.GetFeatureState());
                    }
                    else
                    {
                        currentDev.FeatureInfoMap[info.devFeatureStateInfo.GetDevFeature()] = info.devFeatureStateInfo.GetFeatureState();
                    }
                }

                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolDevFeatureStateEvent>().Publish(info);
                Logger.Warn("[ToolDevDataExchange]Publish DevFeatureStateChangedEvent", "RecvDevFeatureStateChangedEvent");
            }
        }

        /// <summary>
        /// Returns true when a view model with the device's id already exists and has been
        /// refreshed from it; returns false when the device is null or unknown, leaving the caller
        /// to create one.
        /// </summary>
        private bool IsUpdateDeviceInfo(MdcDeviceW mdcDeviceW)
        {
            if (mdcDeviceW == null)
            {
                Logger.Error("[ToolDevDataExchange] IsUpdateDeviceInfo mdcDeviceW is null", "IsUpdateDeviceInfo");
                return false;
            }

            Logger.Debug("[ToolDevDataExchange]IsUpdateDeviceInfo devName:" + mdcDeviceW.GetDevBaseInfo().GetDevName() +
                  " devId:" + mdcDeviceW.GetDevBaseInfo().GetDevId() + "devType: " + mdcDeviceW.GetDevBaseInfo().GetDevType(), "IsUpdateDeviceInfo");
            // The caller already holds this same lock; C# locks are reentrant for the owning
            // thread, so this does not block.
            lock (Locker)
            {
                ToolDevVM currentDev = toolDevList.FirstOrDefault(p => p.DevId == mdcDeviceW.GetDevBaseInfo().GetDevId());
                if (currentDev == null)
                {
                    Logger.Debug("[ToolDevDataExchange] find dev is not in planetsDevList", "IsUpdateDeviceInfo");
                    return false;
                }

                // Updates name, type, state and feature list, but not FeatureInfoMap.
                currentDev.SetToolDevVM(mdcDeviceW);
            }
            return true;
        }
    }

    /// <summary>
    /// A snapshot of one device for display: its identity, connection state, supported features,
    /// and a per-feature state map seeded with seven features in the unknown state.
    /// </summary>
    public class ToolDevVM
    {
        //dev basic info
        public string DevId { get; set; }
        public DeviceTypeW DeviceTypeW { get; set; }
        public string DeviceName { get; set; }
        public DeviceStateW ConnectStatus { get; set; }
        private List<DevFeatureW> devFeatureIds = new List<DevFeatureW>();
        public List<DevFeatureW> DevFeatureIds { get => devFeatureIds; set => devFeatureIds = value; }

        public string GetExtInfo { get; set; }
        /// <summary>
        /// Every instance starts with these seven keys, so lookups for them never miss; the
        /// constructor fills in states only for these keys.
        /// </summary>
        private Dictionary<DevFeatureW, FeatureStateW> featureInfoMap = new Dictionary<DevFeatureW, FeatureStateW>() {
            {DevFeatureW.DEVFEATURE_CLIPBOARD, FeatureStateW.FEATURE_STATE_UNKNOWN},
            {DevFeatureW.DEVFEATURE_SUPER_DEVICE, FeatureStateW.FEATURE_STATE_UNKNOWN },
            {DevFeatureW.DEVFEATURE_MOUSE, FeatureStateW.FEATURE_STATE_UNKNOWN },
            {DevFeatureW.DEVFEATURE_KEYBOARD, FeatureStateW.FEATURE_STATE_UNKNOWN },
            {DevFeatureW.DEVFEATURE_CAMERA, FeatureStateW.FEATURE_STATE_UNKNOWN },
            {DevFeatureW.DEVFEATURE_SCREEN, FeatureStateW.FEATURE_STATE_UNKNOWN },
            {DevFeatureW.DEVFEATURE_SPEAKER, FeatureStateW.FEATURE_STATE_UNKNOWN }
        };
        public Dictionary<DevFeatureW, FeatureStateW> FeatureInfoMap { get => featureInfoMap; set => featureInfoMap = value; }

        /// <summary>
        /// Copies identity and state from the device. A null device leaves every property at its
        /// default. A disconnected device stops after the state, so DevFeatureIds stays empty and
        /// every preset feature stays unknown.
        /// </summary>
        public ToolDevVM(MdcDeviceW mdcDeviceW)
        {
            if (mdcDeviceW == null)
            {
                Logger.Error("[ToolDevDataExchange]SuperDevInfo mdcDevice is null");
                return;
            }

            DevId = mdcDeviceW.GetDevBaseInfo().GetDevId();
            DeviceName = mdcDeviceW.GetDevBaseInfo().GetDevName();
            DeviceTypeW = mdcDeviceW.GetDevBaseInfo().GetDevType();
            ConnectStatus = mdcDeviceW.GetDevState();

            if (ConnectStatus == DeviceStateW.disconnected)
            {
                return;
            }

            DevFeatureIds = mdcDeviceW.GetSupportFeatures();

            if (mdcDeviceW.GetFeatureInfoMap() == null)
            {
                Logger.Debug("GetFeatureInfoMap is null");
                return;
            }
            // Keys are copied to a list first because the loop writes into the same dictionary,
            // which would invalidate a live key enumeration.
            List<DevFeatureW> keyList = FeatureInfoMap.Keys.ToList();
            // map is the same object as featureInfoMap, so the assignment after the loop puts back
            // the same dictionary.
            Dictionary<DevFeatureW, FeatureStateW> map = featureInfoMap;

            for (int loop = 0; loop < keyList.Count; loop++)
            {
                // A linear search over the device's map. When the key is absent, FirstOrDefault
                // yields a default pair whose Value is null, so that feature is skipped and stays
                // unknown. Features in the device's map outside the preset keys are never copied.
                DevFeatureStateInfoW devfu = mdcDeviceW.GetFeatureInfoMap().FirstOrDefault(t => t.Key == keyList[loop]).Value;
                if (devfu == null)
                {
                    Logger.Debug("feature is null");
                    continue;
                }

                map[keyList[loop]] = devfu.GetFeatureState();
            }
            FeatureInfoMap = map;

            Logger.Debug("[ToolDevDataExchange] Init DevId: " + DevId + " DeviceName: " + DeviceName + " DeviceTypeW: " +
                DeviceTypeW + " DevFeatureIds count: " + DevFeatureIds.Count);
        }

        /// <summary>
        /// Refreshes a known view model on rediscovery, leaving DevId and FeatureInfoMap untouched;
        /// when the device is now disconnected, the previous DevFeatureIds list is kept.
        /// </summary>
        public void SetToolDevVM(MdcDeviceW mdcDeviceW)
        {
            if (mdcDeviceW != null)
            {
                DeviceName = mdcDeviceW.GetDevBaseInfo().GetDevName();
                DeviceTypeW = mdcDeviceW.GetDevBaseInfo().GetDevType();
                ConnectStatus = mdcDeviceW.GetDevState();
                if (ConnectStatus == DeviceStateW.disconnected)
                {
                    return;
                }

                DevFeatureIds = mdcDeviceW.GetSupportFeatures();
                Logger.Debug("[ToolDevDataExchange]update DeviceName: " + DeviceName + " DeviceTypeW: " + DeviceTypeW + " ConnectStatus: "
                    + ConnectStatus + " DevFeatureIds Count " + DevFeatureIds.Count, "SetToolDevVM");
            }
            else
            {
                Logger.Error("[ToolDevDataExchange]PlanetsSetVM SetPlanetInfo devInfo is null", "SetToolDevVM");
            }
        }

        /// <summary>
        /// Answers from DevFeatureIds, which is empty for a device first seen disconnected, so in
        /// that case it returns false for every feature.
        /// </summary>
        public bool IsSupportFeature(DevFeatureW devFeatureId)
        {
            Logger.Debug("[ToolDevDataExchange]DevFeatureId: " + devFeatureId + " is: " + DevFeatureIds.Contains(devFeatureId), "IsSupportFeature");
            return DevFeatureIds.Contains(devFeatureId);
        }
    }

    /// <summary>
    /// Bundles the device view models with the ids of connected devices.
    /// </summary>
    public struct ToolCurrentDevListChangedEvent
    {
        public List<ToolDevVM> toolDevs;
        public List<string> curConnDevs;
    }
}
