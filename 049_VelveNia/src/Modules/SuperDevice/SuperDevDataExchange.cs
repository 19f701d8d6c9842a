/*
 * Turns device notifications into UI messages and runs connect, disconnect and feature on/off
 * sequences for the devices shown in the planet list. Notifications that pass a feature filter are
 * queued under a lock, and one background thread takes them off the queue and dispatches by event
 * type, publishing SuperDevMsgChangeEvent messages. A task-done event starts a sequence on the
 * thread pool that may first switch off features or disconnect other active devices, then connect
 * the target and switch its feature on or off. Connect, disconnect and feature-off steps publish a
 * command on DevControlEvent and block on a wait handle until connection-state or control-result
 * events signal it or a timeout passes; those events are handled as they are delivered, not
 * through the queue. Start must run first, since it creates the queue.
 */
using VelveNia.Core;
using HwMdcClientW;
using VelveNia.Modules.SuperDevice.Common;
using BelvaRel;
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using VelveNia.Modules.SuperDevice.ViewModel;
using Prism.Events;
using System.Windows.Forms;
using VelveNia.Views.PlanetsControls;

namespace VelveNia.Modules.SuperDevice
{
    /// <summary>
    /// Start wires the queue, the worker thread and the subscriptions. The public lists and
    /// properties give the current device sets, read from PlanetsSetVM on each access.
    /// </summary>
    public class SuperDevDataExchange : Singleton<SuperDevDataExchange>
    {
        /// <summary>
        /// Lock and Monitor signal object for devInfoUpdateList. PushTasks pulses it and PopTasks
        /// waits on it, so both must use this same object. It is static, like the queue.
        /// </summary>
        private static object listObj = new object();
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised from ReceiveDevEvent, on the thread that delivers the notification, and only for
        /// state changes to ONLINE or OFFLINE. ConnectTask subscribes to it to end its wait.
        /// </summary>
        public event Action<DeviceStateW, string> OnConnStateChanged;
        /// <summary>
        /// Waiter for disable and feature-off results while DisconnectCurDevList runs. When it has
        /// any subscriber, it takes every such result and onWaitDisFeatureProcessChanged gets none.
        /// </summary>
        public event Action<DevControlResult> onWaitDisconnProcessChanged;
        /// <summary>
        /// Waiter used by DisFeatureCurDevList. ReceiveDisConnectProcessMessage feeds it only when
        /// onWaitDisconnProcessChanged has no subscriber.
        /// </summary>
        public event Action<DevControlResult> onWaitDisFeatureProcessChanged;
        /// <summary>
        /// Error code and remaining-result counter of the current DisFeatureCurDevList run. They
        /// are fields rather than locals, so the handler and the waiting method read the same
        /// values. A run resets the error code and sets the counter before it sends any command.
        /// </summary>
        private int disFeatureErrorCode;
        private int disFeatureCount;
        private const int FEATURE_DEVICE_MAX_NUM = 2;
        /// <summary>
        /// Features whose feature-state-change notifications CheckDevBaseEventInfo lets through; a
        /// state change for any other feature is dropped before it is queued. Other event types
        /// ignore this list.
        /// </summary>
        public List<DevFeatureW> SuperDevFeatureIdControlList = new List<DevFeatureW>() { DevFeatureW.DEV_FEATURE_IOT, DevFeatureW.DEV_FEATURE_CAST, DevFeatureW.DEV_FEATURE_MCP, DevFeatureW.DEV_FEATURE_HIBOARD_CAST, DevFeatureW.DEV_FEATURE_SYNC_MCP };
        /// <summary>
        /// A task feature in this list makes DeliverProcess add the disconnect step after switching
        /// features off.
        /// </summary>
        public List<DevFeatureW> SuperDevDisconnectList = new List<DevFeatureW>() { DevFeatureW.DEV_FEATURE_CAST, DevFeatureW.DEV_FEATURE_MCP, DevFeatureW.DEV_FEATURE_HIBOARD_CAST };
        /// <summary>
        /// First-in, first-out queue of accepted notifications, created by Start and guarded by
        /// listObj. Until Start runs it is null, and PushTasks and PopTasks only log.
        /// </summary>
        private static Queue<DevBaseEvent> devInfoUpdateList;
        
        #region Thread
        /// <summary>
        /// Creates the queue, starts the single consumer thread and subscribes to notifications and
        /// to control results. It must run before events arrive.
        /// </summary>
        public void Start()
        {
            // Created before the thread starts and before the subscriptions, so the first
            // delivered event and the first PopTasks both find a queue.
            devInfoUpdateList = new Queue<DevBaseEvent>();

            // The thread is a background thread, so it does not keep the process alive. Its loop
            // has no exit.
            Thread workThread = new Thread(ThreadWork);
            workThread.IsBackground = true;
            workThread.Start();

            // Notifications pass CheckDevBaseEventInfo before ReceiveDevEvent sees them, so state
            // changes for unlisted features never reach the queue.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Subscribe(ReceiveDevEvent, filter => CheckDevBaseEventInfo(filter));
            // Only results of disable and feature-off commands reach the waiters. Connect results,
            // including those that DealFeatureStatus and ConnectWaitOutTime publish, are not
            // received here.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Subscribe(ReceiveDisConnectProcessMessage, filter => filter.controlCmd == DevControlCmdW.DEV_CONTROL_CMD_DISABLE || filter.controlCmd == DevControlCmdW.DEV_CONTROL_CMD_SET_FEATURE_OFF);

        }

        /// <summary>
        /// Every accepted notification is queued for the worker. ONLINE and OFFLINE state changes
        /// are also raised at once, so a ConnectTask blocked on a pool thread is woken without
        /// passing through the queue and its 100 ms pacing.
        /// </summary>
        private void ReceiveDevEvent(DevBaseEvent info)
        {
            if (info.devId != null)
            {
                Logger.Debug("DevBaseEvent devId" + info.devId, nameof(ReceiveDevEvent));
            }

            if (info.device != null)
            {
                Logger.Debug("DevBaseEvent devName:" + info.device.GetDevBaseInfo().GetDevName() + " devId:" + info.device.GetDevBaseInfo().GetDevId() + "devType: " + info.device.GetDevBaseInfo().GetDevType(), nameof(ReceiveDevEvent));
            }
            PushTasks(info);
            // Other states, such as DISABLECTING, are only queued.
            if (info.type == DevEventType.DEV_EVENT_STATECHANGE)
            {
                if (info.devState == DeviceStateW.DEVICE_STATE_ONLINE ||
                    info.devState == DeviceStateW.DEVICE_STATE_OFFLINE)
                {
                    if (OnConnStateChanged != null)
                    {
                        Logger.Debug("Recevive task Conncet report", nameof(ReceiveDevEvent));
                        // Invoked synchronously, so a ConnectTask handler runs here before
                        // ReceiveDevEvent returns.
                        OnConnStateChanged(info.devState, info.devId);
                    }
                }
            }

        }

        /// <summary>
        /// Returns false only for a feature-state-change event whose feature is not in
        /// SuperDevFeatureIdControlList. For example, a NOTIFICATION feature change is dropped,
        /// while FIND, LOST and every other event type pass.
        /// </summary>
        private bool CheckDevBaseEventInfo(DevBaseEvent info)
        {
            if (info.type == DevEventType.DEV_EVENT_FUTURESTATECHANGE)
            {
                if (!SuperDevFeatureIdControlList.Contains(info.devFeatureStateInfo.GetDevFeature()))
                {
                    Logger.Debug("SuperDevDataExchange useless DevFeatureId:" + info.devFeatureStateInfo.GetDevFeature(), nameof(CheckDevBaseEventInfo));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Routes one disable or feature-off result to a single waiter. The disconnect waiter wins
        /// when both have subscribers, and when neither has one the result is dropped.
        /// </summary>
        public void ReceiveDisConnectProcessMessage(DevControlResult devProcessState)
        {
            if (onWaitDisconnProcessChanged != null)
            {
                Logger.Debug("devProcessState disConnect retCode is:" + devProcessState.retCode, nameof(ReceiveDisConnectProcessMessage));
                onWaitDisconnProcessChanged(devProcessState);
                return;
            }
            else if (onWaitDisFeatureProcessChanged != null)
            {
                Logger.Debug("devProcessState disFeature retCode is:" + devProcessState.retCode, nameof(ReceiveDisConnectProcessMessage));
                onWaitDisFeatureProcessChanged(devProcessState);
            }
        }

        /// <summary>
        /// Single consumer. It blocks in PopTasks while the queue is empty, handles one event, then
        /// sleeps 100 ms, so it handles at most about ten events a second. A null from PopTasks
        /// ends in DealInfo's null check.
        /// </summary>
        public void ThreadWork()
        {
            while (true)
            {
                // The worker holds no lock while DealInfo runs, so PushTasks can keep adding
                // events.
                DevBaseEvent task = PopTasks();
                DealInfo(task);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Reads the count under the same lock that the producer and the consumer use.
        /// </summary>
        public int GetListCount()
        {
            lock (listObj)
            {
                return devInfoUpdateList.Count;
            }
        }

        /// <summary>
        /// Blocks while the queue is empty. Monitor.Wait releases listObj so PushTasks can enqueue,
        /// and it reacquires the lock before returning. Returns null without waiting when Start has
        /// not created the queue.
        /// </summary>
        public DevBaseEvent PopTasks()
        {
            if (devInfoUpdateList == null)
            {
                Logger.Error("SurperDevDataExchange devInfoUpdateList is null", nameof(PopTasks));
                return null;
            }
            Monitor.Enter(listObj);
            try
            {
                Logger.Debug($"SurperDevDataExchange devInfoUpdateList Count:{devInfoUpdateList.Count}", nameof(PopTasks));
                if (devInfoUpdateList.Count <= 0)
                {
                    Logger.Debug("SurperDevDataExchange devInfoUpdateList Count is null, wait listObj", nameof(PopTasks));
                    // Woken by the Pulse in PushTasks, which comes after its Enqueue.
                    Monitor.Wait(listObj);
                    Logger.Debug("SurperDevDataExchange devInfoUpdateList Count is null wait end", nameof(PopTasks));
                    return devInfoUpdateList.Dequeue();
                }
                else
                {
                    return devInfoUpdateList.Dequeue();
                }
            }
            finally
            {
                // Released in finally, so a throwing Dequeue or logger cannot leave listObj held.
                Monitor.Exit(listObj);
            }
        }

        /// <summary>
        /// Drops null events and events that arrive before Start. It enqueues under listObj and
        /// pulses it, so a worker parked in PopTasks wakes up.
        /// </summary>
        public void PushTasks(DevBaseEvent updateInfo)
        {
            if(devInfoUpdateList == null || updateInfo == null)
            {
                Logger.Error("SurperDevDataExchange devInfoUpdateList is null", nameof(PushTasks));
                return;
            }
            Monitor.Enter(listObj);
            Logger.Debug("SurperDevDataExchange devInfoUpdateList is Push start", nameof(PushTasks));
            devInfoUpdateList.Enqueue(updateInfo);
            Logger.Debug("SurperDevDataExchange devInfoUpdateList Push end", nameof(PushTasks));
            // Monitor.Pulse requires the caller to hold listObj, so it must come before Exit.
            Monitor.Pulse(listObj);
            Monitor.Exit(listObj);
        }
        #endregion

        #region Dealing DevMsg
        /// <summary>
        /// Dispatches one queued event by its type on the worker thread.
        /// </summary>
        public void DealInfo(DevBaseEvent task)
        {
            // NONE events and the null that PopTasks returns when the queue is missing end here.
            if (task == null || task.type == DevEventType.DEV_EVENT_NONE)
            {
                Logger.Error("DealInfo start is fail", nameof(DealInfo));
                return;
            }
            switch (task.type)
            {
                case DevEventType.DEV_EVENT_FIND:
                    DealDevFind(task);
                    break;
                case DevEventType.DEV_EVENT_LOST:
                    DealDevLost(task);
                    break;
                case DevEventType.DEV_EVENT_STATECHANGE:
                    DealConnStatus(task);
                    break;
                case DevEventType.DEV_EVENT_FUTURESTATECHANGE:
                    DealFeatureStatus(task);
                    break;
                // DealTaskProcess is started without being awaited. The worker returns at once
                // while the connect or disconnect sequence blocks on a pool thread.
                case DevEventType.DEV_EVENT_TASKS_DONE:
                    DealTaskProcess(task);
                    break;
                case DevEventType.DEV_EVENT_CONNECT_FAIL:
                    DealConnectFailed(task);
                    break;
                default:
                    {
                        Logger.Error("subscribeType is null", nameof(DealInfo));
                        break;
                    }
            }
        }

        private void DealDevFind(DevBaseEvent task)
        {
            if (task.device == null)
            {
                Logger.Error("device is null", nameof(DealDevFind));
                return;
            }
            // A found device goes through the trust and version check before a DEV_FIND message is
            // sent to the UI.
            FilterMsgAndSend(task);
        }

        private void DealDevLost(DevBaseEvent task)
        {
            // Only an empty id stops here. A null id is not equal to string.Empty, so it is still
            // published.
            if(task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg devLostId is Empty", nameof(DealDevLost));
                return;
            }
            Logger.Debug("ScreenDealMsg DevLost devId:" + task.devId, nameof(DealDevLost));
            // Lost messages carry only the id and the event type.
            SuperDevMsgInfo msgInfo = new SuperDevMsgInfo
            {
                devId = task.devId,
                superDevEventsType = SuperDevEventsType.DEV_LOST
            };
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(msgInfo);
        }

        private void DealConnStatus(DevBaseEvent task)
        {
            // The empty-id check only logs; the state change is published either way.
            if (task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg DealConnStatus devId is null", nameof(DealConnStatus));
            }
            SuperDevMsgInfo msgInfo = new SuperDevMsgInfo
            {
                devId = task.devId,
                devState = task.devState,
                superDevEventsType = SuperDevEventsType.DEV_STATE_CHANGE
            };
            Logger.Debug($"ScreenDealMsg devId :{task.devId}devState:{task.devState}", nameof(DealConnStatus));
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(msgInfo);

        }

        /// <summary>
        /// Publishes the raw feature change for the UI. Then, for features PreCheckFeatureId
        /// accepts and with non-empty ext info, it publishes the ext info again as a control
        /// result. Example: ext info "12" gives retCode 12.
        /// </summary>
        private void DealFeatureStatus(DevBaseEvent task)
        {
            if (task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg DealFeatureStatus devId is null", nameof(DealFeatureStatus));
            }

            SuperDevMsgInfo msgInfo = new SuperDevMsgInfo
            {
                devFeatureStateInfoW = task.devFeatureStateInfo,
                devId = task.devId,
                superDevEventsType = SuperDevEventsType.DEV_FEATURE_CAHNGE
            };
            // Published before the ext-info check, so the UI gets every feature change that passed
            // the Start filter, including IOT and SYNC_MCP ones.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(msgInfo);

            DevFeatureW featureId = task.devFeatureStateInfo.GetDevFeature();
            Logger.Debug($"[SuperDevDataExchange] this current featureId:{featureId}", nameof(DealFeatureStatus));
            if (PreCheckFeatureId(featureId))
            {
                // No ext info means no control result is published.
                if (string.IsNullOrEmpty(task.devFeatureStateInfo.GetExtInfo()))
                {
                    return;
                }
                Logger.Debug("[SuperDevDataExchange] this current GetExtInfo:" + task.devFeatureStateInfo.GetExtInfo(), nameof(DealFeatureStatus));
                // TryParse leaves errorCode at 0 when parsing fails, so ext info that is not
                // numeric reads as code 0.
                int.TryParse(task.devFeatureStateInfo.GetExtInfo(), out int errorCode);

                // The command is CONNECT, so this result falls outside the filter in Start and
                // goes to other subscribers, not to this class's waiters.
                DevControlResult result = new DevControlResult(DevControlCmdW.DEV_CONTROL_CMD_CONNECT, 0, 0, 0,"");
                result.retCode = errorCode;
                result.devId = task.devId;
                result.featureStateW = task.devFeatureStateInfo.GetFeatureState();

                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Publish(result);

                Logger.Debug("[SuperDevDataExchange] Publish DevControlResultEvent DevId:" + result.devId + "," + $"FeatureStateW:{result.featureStateW},ErrorCode:{result.retCode}", nameof(DealFeatureStatus));

            }
       
        }
        /// <summary>
        /// precheck the feature going to be connect
        /// </summary>
        /// <param name="featureId"></param>
        private bool PreCheckFeatureId(DevFeatureW featureId)
        {
            // IOT, NOTIFICATION and SYNC_MCP changes are not turned into control results.
            if (featureId == DevFeatureW.DEV_FEATURE_IOT ||
                featureId == DevFeatureW.DEV_FEATURE_NOTIFICATION ||
                featureId == DevFeatureW.DEV_FEATURE_SYNC_MCP
                )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Filter whether to add a msg, and Send to UI
        /// </summary>
        /// <param name="task"></param>
        private void FilterMsgAndSend(DevBaseEvent task)
        {
            // Checks the device again and rejects an empty id. A null from GetDevId passes this
            // comparison.
            if(task.device == null||task.device.GetDevBaseInfo().GetDevId() == "")
            {
                Logger.Error("UpdateSuperDevList devId is null or devId is null", nameof(FilterMsgAndSend));
                return;
            }
            Logger.Debug("ScreenDealMsg DevFind devId:" + task.device.GetDevBaseInfo().GetDevId(), nameof(FilterMsgAndSend));
            bool isTrust = CheckDevTrustAndVersion(task.device);
            SendDevFindIsDisplayMsg(task, isTrust);
        }

        /// <summary>
        /// Returns true only when the trust state is TRUSTED or AUTHED and the version capability
        /// is NOT_MATCH or LOWER_MOST; every other combination returns false. Both outcomes are
        /// reported through DataReporter unless the device is in the CONNECING state.
        /// </summary>
        private bool CheckDevTrustAndVersion(MdcDeviceW mdcDeviceW)
        {
            Logger.Warn("Trust:" + (int)mdcDeviceW.GetTrustState() + " Version: " + (int)mdcDeviceW.GetVersionCapability(), nameof(CheckDevTrustAndVersion));

            if (mdcDeviceW.GetTrustState() == DevTrustStateW.DEV_TRUST_STATE_TRUSTED||
                mdcDeviceW.GetTrustState() == DevTrustStateW.DEV_TRUST_STATE_AUTHED)
            {
                if(mdcDeviceW.GetVersionCapability() == VersionCapabilityInfoW.VERSION_CAPABILITY_NOT_MATCH||
                    mdcDeviceW.GetVersionCapability() == VersionCapabilityInfoW.VERSION_CAPABILITY_LOWER_MOST)
                {
                    // report dev version capability
                    if (mdcDeviceW.GetDevState() != DeviceStateW.DEVICE_STATE_CONNECING)
                    {
                        // Reported only outside the connecting state, as is the report below.
                        DataReporter.ScanSuperDevice(mdcDeviceW.GetDevBaseInfo().GetDevType().ToString(), mdcDeviceW.GetTrustState().ToString(), mdcDeviceW.GetVersionCapability().ToString());
                    }
                    return true;
                }
            }

            //report dev trust/version
            if (mdcDeviceW.GetDevState() != DeviceStateW.DEVICE_STATE_CONNECING)
            {
                DataReporter.ScanUnSpuerDevice(mdcDeviceW.GetDevBaseInfo().GetDevType().ToString(),
                    mdcDeviceW.GetTrustState().ToString(),
                    mdcDeviceW.GetVersionCapability().ToString());
            }

            return false;
        }
        /// <summary>
        /// send device find msg to UI
        /// </summary>
        /// <param name="task"></param>
        /// <param name="isTrust"></param>
        public void SendDevFindIsDisplayMsg(DevBaseEvent task, bool isTrust)
        {
            // Only the name is passed through SafeUILogger.SimplifyName, for the log. The message
            // itself carries the whole device object and the isTrust flag.
            string songName = SafeUILogger.SimplifyName(task.device.GetDevBaseInfo().GetDevName());
            Logger.Warn("Send to UI devName:" + songName + " isTrust:" + isTrust.ToString(), nameof(SendDevFindIsDisplayMsg));
            SuperDevMsgInfo msgInfo = new SuperDevMsgInfo
            {
                mdcDevice = task.device,
                isTrust = isTrust,
                superDevEventsType = SuperDevEventsType.DEV_FIND
            };
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(msgInfo);
        }

        #endregion

        #region Dealing DevTask
        /// <summary>
        /// deal task info of currient dev
        /// </summary>
        /// <param name="task"></param>
        private async Task DealTaskProcess(DevBaseEvent task)
        {
            await Task.Run(() =>
            {
                StartDevStateProcess(task);
            });
        }

        
        /// <summary>
        /// Chooses the sequence for one task. With no conflicting active device, it connects and
        /// toggles the feature directly. For an IOT task, DeliverProcess switches features off
        /// first. Otherwise Process may disconnect the active devices. Return codes are only
        /// logged.
        /// </summary>
        public void StartDevStateProcess(DevBaseEvent task)
        {
            Logger.Warn(nameof(StartDevStateProcess), nameof(StartDevStateProcess));
            // Only null is rejected here; an empty id continues.
            if (task.devId == null)
            {
                Logger.Error(nameof(StartDevStateProcess) + " devId is null", nameof(StartDevStateProcess));

                return;
            }

            DevFeatureStateInfoW featureStateInfo = null;
            // A task whose device state is DISABLECTING means switch the feature off, and any
            // other state means switch it on. RunFeature and DealCastAnimation make the same
            // split.
            if(task.devState == DeviceStateW.DEVICE_STATE_DISABLECTING)
            {
                featureStateInfo = new DevFeatureStateInfoW(task.devFeatureId, FeatureStateW.DEVICE_FEATURE_STATE_OFF, "");
            }
            else
            {
                featureStateInfo = new DevFeatureStateInfoW(task.devFeatureId, FeatureStateW.DEVICE_FEATURE_STATE_ON, "");
            }

            // Example: active devices A (CAST) and B (IOT) with task feature MCP give the list
            // [A], so Process runs. With no active device the list is null and MultiDeviceProcess
            // runs alone.
            List<FeatureDevInfo> disconnectList = CheckMultiDeviceIsFeature(task);
            if (disconnectList == null || disconnectList.Count == 0)
            {
                Logger.Debug("disConnectList is null or count is 0", nameof(StartDevStateProcess));
                // There are no conflicts to clear, so the connect and feature steps run directly.
                int ret =  MultiDeviceProcess(task, featureStateInfo);
                if (ret != 0)
                {
                    Logger.Error("Start multi device Process failed, errCode:" + ret, nameof(StartDevStateProcess));
                }
            }
            else if(task.devFeatureId == DevFeatureW.DEV_FEATURE_IOT)
            {
                int ret = DeliverProcess(task, disconnectList, featureStateInfo);
                if (ret != 0)
                {
                    Logger.Error("StartDevStateProcess failed, errCode:" + ret, nameof(StartDevStateProcess));
                }
            }
            else
            {
                int ret = Process(task, disconnectList, featureStateInfo);
                if (ret != 0)
                {
                    Logger.Error("StartDevStateProcess failed, errCode:" + ret, nameof(StartDevStateProcess));
                }
            }
        }


        
        /// <summary>
        /// @param task
		/// </summary>
		private List<FeatureDevInfo> CheckMultiDeviceIsFeature(DevBaseEvent task)
        {
            List<FeatureDevInfo> curFeatureDevList = CurFeatureDevList;
            if (curFeatureDevList.Count == 0)
            { 
                return null;
            }
            List<FeatureDevInfo> disconnectDevList = SceneChange(curFeatureDevList, task.devFeatureId);

            return disconnectDevList;
        }

        /// <summary>
        /// Picks which active devices conflict with the requested feature. MCP, CAST and
        /// HIBOARD_CAST conflict with every active device except IOT ones. IOT ignores featureList
        /// and uses CurDeliverFeatureDevList. DEVICE_ACCESS, SYNC_MCP and any unlisted feature
        /// return an empty list.
        /// </summary>
        public List<FeatureDevInfo> SceneChange(List<FeatureDevInfo> featureList, DevFeatureW devFeatureId)
        {
            Logger.Debug("SceneChange Start featureId:" + devFeatureId, "SceneChange");
            List<FeatureDevInfo> disconnectList = new List<FeatureDevInfo>();
            switch (devFeatureId)
            {
                case DevFeatureW.DEV_FEATURE_MCP:
                    //when it is multi, check whether there is another feature
                    disconnectList = featureList.FindAll(p => p.featureId != DevFeatureW.DEV_FEATURE_IOT).ToList();
                    break;
                case DevFeatureW.DEV_FEATURE_CAST:
                    disconnectList = featureList.FindAll(p => p.featureId != DevFeatureW.DEV_FEATURE_IOT).ToList();
                    break;
                case DevFeatureW.DEV_FEATURE_HIBOARD_CAST:
                    disconnectList = featureList.FindAll(p => p.featureId != DevFeatureW.DEV_FEATURE_IOT).ToList();
                    break;
                case DevFeatureW.DEV_FEATURE_IOT:
                    // Reads the planet list again instead of filtering featureList, so the result
                    // holds only DISABLECTING devices of type MOTOR_OTHER.
                    disconnectList = CurDeliverFeatureDevList;
                    break;
                case DevFeatureW.DEV_FEATURE_DEVICE_ACCESS:
                    break;
                case DevFeatureW.DEV_FEATURE_SYNC_MCP:
                    break;
            }
            return disconnectList;
        }

        /// <summary>
        /// deal dev connect fail
        /// </summary>
        /// <param name="task"></param>
        public void DealConnectFailed(DevBaseEvent task)
        {
            if (task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg DealConnectFailed devId is null", nameof(DealConnectFailed));
                return;
            }
            Logger.Debug("ScreenDealMsg DealConnectFailed devId:" + task.devId, nameof(DealConnectFailed));
            SuperDevMsgInfo msgInfo = new SuperDevMsgInfo
            {
                devId = task.devId,
                superDevEventsType = SuperDevEventsType.DEV_CONNECT_FAIL
            };
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(msgInfo);
        }

        /// <summary>
        /// @param disconnectList
        /// @param task
        /// @param featureInfo
		/// 
		/// </summary>
		private int Process(DevBaseEvent task, List<FeatureDevInfo> disconnectList, DevFeatureStateInfoW featureStateInfo)
        {
            // The null check only logs, and processing continues.
            if (task.devId == null)
            {
                Logger.Error("ScreenDealMsg DisconnectProcess devId is null", nameof(Process));
            }
            Logger.Debug($"[ScreenDealMsg] Dev id:{task.devId}, FeatureId:{task.devFeatureId}," +
                $" FeatureState:{featureStateInfo.GetFeatureState()}, ExtInfo:{featureStateInfo.GetExtInfo()}", nameof(Process));

            List<string> disConnDevList = new List<string>();
            for (int i = 0; i < disconnectList.Count; ++i)
            {
                Logger.Debug("this process need disconnect devId:" + disconnectList[i].devId, nameof(Process));
                disConnDevList.Add(disconnectList[i].devId);
            }

            bool isContains = disConnDevList.Contains(task.devId);
            Logger.Debug("ScreenDealMsg res is:" + isContains.ToString(), nameof(Process));
            // An empty list, or a list that holds the task's device, skips straight to
            // MultiDeviceProcess.
            if (!isContains && disconnectList.Count != 0)
            {
                // A disconnect failure or timeout stops the sequence before the target is
                // connected.
                int disconnectRet = DisconnectCurDevList(task, disConnDevList);
                if (disconnectRet != 0)
                {
                    Logger.Error("ScreenDealMsg disconnectRet:" + disconnectRet, nameof(Process));
                    return disconnectRet;
                }
            }
            Logger.Debug("ScreenDealMsg Process is DeviceProcess", nameof(Process));
            // Reached after a successful disconnect, or directly when nothing needed
            // disconnecting.
            return MultiDeviceProcess(task, featureStateInfo);
        }

        /// <summary>
        /// Sends a disable command for each id and blocks up to 8 s for the results. The counter
        /// starts at the list size. Each result decrements it, and the handle is set when it
        /// reaches 0, or at once on a non-zero retCode. Example: three ids that answer 0, 0, 0 set
        /// the handle on the third result.
        /// </summary>
        private int DisconnectCurDevList(DevBaseEvent task, List<string> curConnDevList)
        {
            Logger.Debug($"ScreenDealMsg curConnDevList count:{curConnDevList.Count}", nameof(DisconnectCurDevList));
            int disconnectCount = curConnDevList.Count;
            int disConnFailErrorCode = 0;
            // Auto-reset handle; the first Set lets WaitOne return.
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            // Runs on the thread that publishes DevControlResultEvent while this method blocks in
            // WaitOne. The captured locals are shared between the two.
            Action<DevControlResult> disConnectHandle = (DevControlResult devDisConnProcessState) =>
            {
                if (devDisConnProcessState == null)
                {
                    Logger.Error("ScreenDealMsg devDisConnProcessState is null", nameof(DisconnectCurDevList));
                    return;
                }
                if(devDisConnProcessState.retCode != 0)
                {
                    Logger.Error("ScreenDealMsg disconnect Dev is fail", nameof(DisconnectCurDevList));
                    disConnFailErrorCode = devDisConnProcessState.retCode;
                    // Set at once so WaitOne returns before the other devices answer; this result
                    // still drops the counter below.
                    connEvt.Set();
                }
                Logger.Debug("ScreenDealMsg disConnectDevList: " + disconnectCount, nameof(DisconnectCurDevList));
                // With zero ids the counter never drops, so an empty list waits the full 8 s.
                // Process and DisConnectProcess do not call this with an empty list.
                if (--disconnectCount<=0)
                {
                    Logger.Debug("ScreenDealMsg devDisConnProcessState is finish", nameof(DisconnectCurDevList));
                    connEvt.Set();
                }
            };
            // Subscribed before any command is sent, so a result that arrives quickly is not lost.
            Singleton<SuperDevDataExchange>.GetInstance.onWaitDisconnProcessChanged += disConnectHandle;
            for (int i = 0; i < curConnDevList.Count; ++i)
            {
                if (curConnDevList[i] == null)
                {
                    Logger.Error("ScreenDealMsg curConnDevList devId is null, errorCode:" + i, nameof(DisconnectCurDevList));
                    continue;
                }
                // DisconnectTask only publishes the command and the animation; the wait for the
                // result is the WaitOne below.
                DisconnectTask(task.devState, curConnDevList[i]);
            }
            // WaitOne returns true when the handle was set and false after 8000 ms. So isTimerOut
            // is true on success or early failure, despite its name.
            bool isTimerOut = connEvt.WaitOne(8000);

            // Unsubscribed before the outcome is judged, so results that arrive later no longer
            // count against this run.
            Singleton<SuperDevDataExchange>.GetInstance.onWaitDisconnProcessChanged -= disConnectHandle;

            // A reported failure takes precedence over the timeout and returns that device's
            // retCode.
            if (disConnFailErrorCode != 0)
            {
                Logger.Error("ScreenDealMsg failError :" + disConnFailErrorCode, nameof(DisconnectCurDevList));
                return disConnFailErrorCode;
            }
            if (isTimerOut)
            {

            }
            else
            {
                // On timeout the UI gets a connect-failed message and the closing animation for
                // the task's device, and 10001 is returned, the same code ConnectTask returns on
                // its timeout.
                Logger.Error("ScreenDealMsg Disconnect dev failed, time out", nameof(DisconnectCurDevList));
                DealConnectFailed(task);
                NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, task.devId);
                return 10001;
            }
            return 0;          
        }

        /// <summary>
        /// @param task
        /// @param curFeatureDevList
		/// 
		/// </summary>
		private int MultiDeviceProcess(DevBaseEvent task, DevFeatureStateInfoW featureStateInfo)
        {
            Logger.Debug("ScreenDealMsg Process start connectTask or EnableFeature", nameof(MultiDeviceProcess));

            // For MCP on, the ext info is cleared here and becomes "NoUserApprove" only after a
            // fresh connect succeeds. A device that is already ONLINE keeps the empty value.
            if (featureStateInfo.GetDevFeature() == DevFeatureW.DEV_FEATURE_MCP && featureStateInfo.GetFeatureState() == FeatureStateW.DEVICE_FEATURE_STATE_ON)
            {
                featureStateInfo.SetExtInfo("");
            }
            if (task.devState != DeviceStateW.DEVICE_STATE_ONLINE && task.devState != DeviceStateW.DEVICE_STATE_DISABLECTING)
            {
                Logger.Debug("dev is no connected, devId:" + task.devId, nameof(MultiDeviceProcess));
                int connectRet = ConnectTask(task);
                if (connectRet != 0)
                {
                    Logger.Error("ScreenDealMsg Process Connect dev failed, errCode:" + connectRet, nameof(MultiDeviceProcess));
                    // Reported with this task's feature, its state and the failure code.
                    DataReporter.ConnectFailed(featureStateInfo.GetDevFeature().ToString(), featureStateInfo.GetFeatureState().ToString(), connectRet.ToString());
                    return connectRet;
                }
                else if (featureStateInfo.GetDevFeature() == DevFeatureW.DEV_FEATURE_MCP && featureStateInfo.GetFeatureState() == FeatureStateW.DEVICE_FEATURE_STATE_ON)
                {
                    featureStateInfo.SetExtInfo("NoUserApprove");
                }
            }
            Logger.Debug("ScreenDealMsg EnableFeature Start", nameof(MultiDeviceProcess));
            // Published without waiting for its result.
            EnableFeatureTask(task, featureStateInfo);
            return 0;
        }

        /// <summary>
        /// @param task
        /// @param disconnectList
        /// @param featureInfo
		/// 
		/// </summary>
		private int DeliverProcess(DevBaseEvent task, List<FeatureDevInfo> disFeatureList, DevFeatureStateInfoW featureStateInfo)
        {
            int ret = 0;
            ret = DisFeatureProcess(task, disFeatureList, featureStateInfo);
            if (ret != 0)
            {
                Logger.Error("DeliverProcess fail disFeature code: " + ret, nameof(DeliverProcess));
                return ret;
            }

            bool isContains = SuperDevDisconnectList.Contains(task.devFeatureId);
            if (isContains)
            {
                ret = DisConnectProcess(task, disFeatureList, featureStateInfo);
                if (ret != 0)
                {
                    Logger.Error("DeliverProcess fail disFeature code: " + ret, nameof(DeliverProcess));
                    return ret;
                }
            }
            return MultiDeviceProcess(task, featureStateInfo);
        }

        /// <summary>
        /// Returns 1 for a null device id. Like Process, it does nothing and returns 0 when the
        /// list is empty or already holds the task's device.
        /// </summary>
        private int DisFeatureProcess(DevBaseEvent task, List<FeatureDevInfo> disFeatureList, DevFeatureStateInfoW featureStateInfo)
        {
            if (task.devId == null)
            {
                Logger.Error("Process DisFeature devId is null", nameof(DisFeatureProcess));
                return 1;
            }
            Logger.Debug($"Process DisFeature Dev id:{task.devId}, FeatureId:{task.devFeatureId}," +
                $" FeatureState:{featureStateInfo.GetFeatureState()}, ExtInfo:{featureStateInfo.GetExtInfo()}", nameof(DisFeatureProcess));

            // Looks for the task's own device among the devices whose feature would be switched
            // off.
            FeatureDevInfo curFeatureInfo = disFeatureList.FirstOrDefault(p => p.devId == task.devId);
            if (curFeatureInfo == null && disFeatureList.Count != 0)
            {
                int ret = DisFeatureCurDevList(task, disFeatureList);
                if (ret != 0)
                {
                    Logger.Error("Process DisFeature fail code:" + ret, nameof(DisFeatureProcess));
                    return ret;
                }
            }
            Logger.Warn("Process DisFeature is success", nameof(DisFeatureProcess));
            return 0;

        }

        /// <summary>
        /// Same selection as Process but without the final connect step: it disconnects the listed
        /// devices unless the task's device is among them.
        /// </summary>
        private int DisConnectProcess(DevBaseEvent task, List<FeatureDevInfo> disconnectList, DevFeatureStateInfoW featureStateInfo)
        {
            Logger.Debug($"[ScreenDealMsg] Dev id:{task.devId}, FeatureId:{task.devFeatureId}," +
                $" FeatureState:{featureStateInfo.GetFeatureState()}, ExtInfo:{featureStateInfo.GetExtInfo()}", nameof(DisConnectProcess));

            List<string> disConnDevList = new List<string>();
            for (int i = 0; i < disconnectList.Count; ++i)
            {
                Logger.Debug("this process need disconnect devId:" + disconnectList[i].devId, nameof(DisConnectProcess));
                disConnDevList.Add(disconnectList[i].devId);
            }

            bool isContains = disConnDevList.Contains(task.devId);
            if (!isContains && disconnectList.Count != 0)
            {
                int disconnectRet = DisconnectCurDevList(task, disConnDevList);
                if (disconnectRet != 0)
                {
                    Logger.Error("Process Disconnect fail code:" + disconnectRet, nameof(DisConnectProcess));
                    return disconnectRet;
                }
            }

            Logger.Warn("Process Disconnect is success", nameof(DisConnectProcess));

            return 0;
        }

        /// <summary>
        /// Same wait pattern as DisconnectCurDevList, but for feature-off commands. Its state lives
        /// in the disFeature fields, results come through onWaitDisFeatureProcessChanged, and a
        /// timeout returns 10003.
        /// </summary>
        private int DisFeatureCurDevList(DevBaseEvent task, List<FeatureDevInfo> curFeatureDevList)
        {
            Logger.Debug($"ScreenDealMsg IoT curConnDevList count:{curFeatureDevList.Count}", nameof(DisFeatureCurDevList));
            disFeatureCount = curFeatureDevList.Count;
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            Action<DevControlResult> disFeatureHandler = (DevControlResult devDisConnProcessState) =>
            {
                if (devDisConnProcessState == null)
                {
                    Logger.Error("ScreenDealMsg IoT devDisConnProcessState is null", nameof(DisFeatureCurDevList));
                    return;
                }
                if (devDisConnProcessState.retCode != 0)
                {
                    Logger.Error("ScreenDealMsg IoT disable Dev is fail", nameof(DisFeatureCurDevList));
                    disFeatureErrorCode = devDisConnProcessState.retCode;
                    connEvt.Set();
                }
                Logger.Debug("ScreenDealMsg IoT disFeatureCount: " + disFeatureCount, nameof(DisFeatureCurDevList));
                if (--disFeatureCount <= 0)
                {
                    Logger.Debug("ScreenDealMsg IoT devDisableProcessState is finish", nameof(DisFeatureCurDevList));
                    connEvt.Set();
                }
            };
            // Reset before subscribing, so a code left by an earlier run cannot fail this one.
            disFeatureErrorCode = 0;
            // Results reach this handler only while onWaitDisconnProcessChanged has no subscriber;
            // see ReceiveDisConnectProcessMessage.
            this.onWaitDisFeatureProcessChanged += disFeatureHandler;
            for (int i = 0; i < curFeatureDevList.Count; ++i)
            {
                if (curFeatureDevList[i] == null)
                {
                    Logger.Error("ScreenDealMsg IoT curFeatureDevList is null, errorCode:" + i, nameof(DisFeatureCurDevList));
                    continue;
                }

                Logger.Debug("i:" + i + "dis feature devId:" + curFeatureDevList[i].devId, nameof(DisFeatureCurDevList));

                // Each entry's own stored feature state info is sent with its command.
                DisableFeature(curFeatureDevList[i].devId, curFeatureDevList[i].devFeatureStateInfoW);
            }

            // True when the handler set the handle, false after 8000 ms.
            bool isTimerOut = connEvt.WaitOne(8000);

            this.onWaitDisFeatureProcessChanged -= disFeatureHandler;

            if (disFeatureErrorCode != 0)
            {
                Logger.Error("ScreenDealMsg IoT disable failError :" + disFeatureErrorCode, nameof(DisFeatureCurDevList));
                return disFeatureErrorCode;
            }
            if (isTimerOut)
            {
                return 0;
            }
            else
            {
                Logger.Error("ScreenDealMsg IoT disable dev failed, time out", nameof(DisFeatureCurDevList));

                DealConnectFailed(task);           
                NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, task.devId);
                return 10003;

            }
        }


        /// <summary>
        /// Handles a connect timeout. Besides the UI failure message and the closing animation, it
        /// publishes a CONNECT result with retCode 4020, which the filter in Start keeps away from
        /// this class's waiters.
        /// </summary>
        private void ConnectWaitOutTime(DevBaseEvent task)
        {
            Logger.Error("ScreenDealMsg ConnectWaitOutTime deal", nameof(ConnectWaitOutTime));
            
            DealConnectFailed(task);
            NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, task.devId);

            DevControlResult result = new DevControlResult(DevControlCmdW.DEV_CONTROL_CMD_CONNECT, 4020,0,0,"");
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Publish(result);
           
        }
		/// <summary>
		/// get the connect wait time according to the device type
		/// </summary>
		/// <param name="devId"> </param>
		/// <returns> </returns>
		private int ConnectMaxTime(string devId)
        {
            if (devId == null)
            {
                Logger.Error("ScreenDealMsg cannot use this time,devId is null", nameof(ConnectMaxTime));
                return 0;
            }
            // Looks the device up in the UI planet list, so only devices the UI knows get a limit
            // based on their type.
            PlanetVM curDev = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (curDev == null)
            {
                Logger.Error("ScreenDealMsg cannot use this time, dev is null", nameof(ConnectMaxTime));
                return int.MaxValue;
            }
            int connectCoolTime = 0;
            Logger.Warn("Connect process dev type:" + (int)curDev.superDevInfo.DeviceType, nameof(ConnectMaxTime));
            switch (curDev.superDevInfo.DeviceType)
            {
                case DeviceTypeW.DEVICE_TYPE_MIX_PAD:
                    connectCoolTime = 45 * 1000;
                    break;
                case DeviceTypeW.DEVICE_TYPE_TV:
                    connectCoolTime = 35 * 1000;
                    break;
                case DeviceTypeW.DEVICE_TYPE_HIBOARD:
                    connectCoolTime = 30 * 1000;
                    break;
                case DeviceTypeW.DEVICE_TYPE_MOTOR_OTHER:
                    connectCoolTime = 15 * 1000;
                    break;
                default:
                    connectCoolTime = int.MaxValue;
                    break;
            }
            Logger.Warn("Connect process wait time:" + connectCoolTime, nameof(ConnectMaxTime));
            return connectCoolTime;
        }

        /// <summary>
        /// Starts the disabling animation and publishes a disable command for one device, then
        /// returns without waiting; the caller collects the results. It returns 0 on every path.
        /// </summary>
        private int DisconnectTask(DeviceStateW devState, string disConnDevId)
        {
            Logger.Debug("DisconnectTask", nameof(DisconnectTask));

            if (IsDisconnectState(devState))
            {
                return 0;
            }

            EventWaitHandle disConnEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            NoticeFirstClassAndPlanets(AnimationType.OPEN_DISABLING_ANIMATION, disConnDevId);
            DisConnectDev(disConnDevId);

            NoticeFormStartAnimationTimer(disConnDevId);

            if (IsDisconnectState(devState))
            {
                Logger.Debug("Dev has already disconnect", nameof(DisconnectTask));
                NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, disConnDevId);
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Publishes a DISABLE command with no feature info. Its result comes back through
        /// DevControlResultEvent to ReceiveDisConnectProcessMessage.
        /// </summary>
        private void DisConnectDev(string disConnDevId)
        {
            if (disConnDevId == null)
            {
                Logger.Error("ScreenDealMsg Send DisConnectDev fail", nameof(DisConnectDev));
                return;
            }
            DevControlCmd devControlCmd = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_DISABLE, disConnDevId, null);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlCmd);
        }

        /// <summary>
        /// Publishes CONNECT. ConnectTask watches the outcome as an ONLINE or OFFLINE state change
        /// through OnConnStateChanged, not as a control result.
        /// </summary>
        private void ConnectDev(string connDevId)
        {
            if (connDevId == null)
            {
                Logger.Error("ScreenDealMsg Send ConnectDev fail", nameof(ConnectDev));
                return;
            }
            DevControlCmd devControlCmd = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_CONNECT, connDevId, null);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlCmd);

        }

        /// <summary>
        /// SET_FEATURE_OFF results pass the filter in Start and reach the waiters, as DISABLE
        /// results do.
        /// </summary>
        private void DisableFeature(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == null || devFeatureStateInfoW == null)
            {
                Logger.Error("ScreenDealMsg DisableFeature devId is null", nameof(DisableFeature));
                return;
            }
            DevControlCmd devControlCmd = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_SET_FEATURE_OFF, devId, devFeatureStateInfoW);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlCmd);
        }

        /// <summary>
        /// SET_FEATURE_ON results are not routed to any waiter here, and the feature step is not
        /// awaited.
        /// </summary>
        private void EnableFeature(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == null || devFeatureStateInfoW == null)
            {
                Logger.Error("ScreenDealMsg EnableFeature devId is null", nameof(EnableFeature));
                return;
            }
            DevControlCmd devControlCmd = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_SET_FEATURE_ON, devId, devFeatureStateInfoW);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlCmd);
        }

        /// <summary>
        /// @Description: enable feature
        /// @param task
        /// @param featureInfo
        /// </summary>
        private void EnableFeatureTask(DevBaseEvent task, DevFeatureStateInfoW featureInfo)
        {
            Logger.Debug($"ScreenDealMsg EnableFeatureTask ; FeatureId {featureInfo.GetDevFeature()}; FeatureState {featureInfo.GetFeatureState()}; ExtInfo {featureInfo.GetExtInfo()}", nameof(EnableFeatureTask));
            DealCastAnimation(task, featureInfo);
            RunFeature(task, featureInfo);
        }

        /// <summary>
        /// Only CAST, MCP and HIBOARD_CAST tasks animate here. DISABLECTING gets the disabling
        /// animation and ONLINE the enabling one; other states get none.
        /// </summary>
        private void DealCastAnimation(DevBaseEvent task, DevFeatureStateInfoW featureInfo)
        {
            Logger.Debug("ScreenDealMsg DealCastAnimation featureInfo:" + task.devFeatureId, nameof(DealCastAnimation));

            if (task.devFeatureId == DevFeatureW.DEV_FEATURE_CAST ||
                task.devFeatureId == DevFeatureW.DEV_FEATURE_MCP ||
                task.devFeatureId == DevFeatureW.DEV_FEATURE_HIBOARD_CAST)
            {
                if (task.devState == DeviceStateW.DEVICE_STATE_DISABLECTING)
                {
                    NoticeFirstClassAndPlanets(AnimationType.OPEN_DISABLING_ANIMATION, task.devId);
                }
                if (task.devState == DeviceStateW.DEVICE_STATE_ONLINE)
                {
                    NoticeFirstClassAndPlanets(AnimationType.OPEN_ENABLING_ANIMATION, task.devId);
                }
            }
        }

        /// <summary>
        /// Uses the same DISABLECTING test as StartDevStateProcess, so an OFF state info goes with
        /// SET_FEATURE_OFF and an ON one with SET_FEATURE_ON.
        /// </summary>
        private void RunFeature(DevBaseEvent task, DevFeatureStateInfoW featureInfo)
        {
            if (task.devState == DeviceStateW.DEVICE_STATE_DISABLECTING)
            {
                DisableFeature(task.devId, featureInfo);
            }
            else
            {
                EnableFeature(task.devId, featureInfo);
            }

        }

        private bool IsDisconnectState(DeviceStateW devState)
        {
            if (devState == DeviceStateW.DEVICE_STATE_DISCONNECTING && devState == DeviceStateW.DEVICE_STATE_OFFLINE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Connects one device and blocks until it reports ONLINE (returns 0), reports OFFLINE
        /// (returns 10000) or the time limit for its type passes (returns 10001 after
        /// ConnectWaitOutTime). The connecting animation is shown even when the device is already
        /// ONLINE, in which case it returns 0 at once.
        /// </summary>
        private int ConnectTask(DevBaseEvent task)
        {
            Logger.Debug("ScreenDealMsg ConnectTask", nameof(ConnectTask));
            bool conncetFail = false;
            NoticeFirstClassAndPlanets(AnimationType.OPEN_CONNECTING_ANIMATION, task.devId);

            if (task.devState == DeviceStateW.DEVICE_STATE_ONLINE)
            {
                return 0;
            }
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            // Runs on the notification thread through ReceiveDevEvent. Events for other device ids
            // are ignored, and OFFLINE sets the failure flag before it releases the wait.
            Action<DeviceStateW, string> connChanged = (DeviceStateW state, string devId) =>
            {
                Logger.Debug("ScreenDealMsg Connect dev state: " + state, nameof(ConnectTask));
                if (state == DeviceStateW.DEVICE_STATE_ONLINE && devId == task.devId)
                {
                    Logger.Debug("ScreenDealMsg devId:" + task.devId + "Finish Connect Process", nameof(ConnectTask));
                    connEvt.Set();
                }
                if (state == DeviceStateW.DEVICE_STATE_OFFLINE && devId == task.devId)
                {
                    Logger.Warn("ScreenDealMsg close connEvt", nameof(ConnectTask));
                    conncetFail = true;
                    connEvt.Set();
                }
            };
            // Subscribed before ConnectDev, so a fast state change cannot be missed.
            Singleton<SuperDevDataExchange>.GetInstance.OnConnStateChanged += connChanged;
            ConnectDev(task.devId);
            NoticeFormStartAnimationTimer(task.devId);
            // ConnectMaxTime returns 0 for a null id, and WaitOne(0) only tests the handle and
            // returns at once. An unknown device or an unlisted type waits until a result arrives.
            bool isTimerOut = connEvt.WaitOne(ConnectMaxTime(task.devId));
            Singleton<SuperDevDataExchange>.GetInstance.OnConnStateChanged -= connChanged;

            if (!isTimerOut)
            {
                Logger.Error("ScreenDealMsg Connect dev failed, time out", nameof(ConnectTask));
                ConnectWaitOutTime(task);
                return 10001;
            }
            if (conncetFail)
            {
                Logger.Error("Connect process dev failed", nameof(ConnectTask));
                return 10000;
            }
            Logger.Debug("ScreenDealMsg Connect dev finish", nameof(ConnectTask));

            return 0;
        }
        #endregion
        #region Animation

        /// <summary>
        /// Asks the UI to change a device's animation through a DEV_ANIMATION_CHANGE message. A
        /// null id sends nothing.
        /// </summary>
        private void NoticeFirstClassAndPlanets(AnimationType animationType, string devId)
        {
            if (devId == null)
            {
                Logger.Error("ScreenDealMsg NoticeFirstClassAndPlanets devId is null", nameof(NoticeFirstClassAndPlanets));
                return;
            }
            SuperDevMsgInfo msgInfo = new SuperDevMsgInfo
            {
                animationType = animationType,
                devId = devId,
                superDevEventsType = SuperDevEventsType.DEV_ANIMATION_CHANGE
            };
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(msgInfo);
        }

        private void NoticeFormStartAnimationTimer(string devId)
        {
        }
        #endregion

        #region CurConnectList
        //return cur connect dev list
        public List<string> CurConnDevList
        {
            // Ids of planet entries whose status is ONLINE or DISABLECTING, rebuilt on each read.
            // Null ids are skipped but empty ones are kept.
            get
            {
                List<string> curConnDevList = new List<string>();
                List<PlanetVM> planetVMs = PlanetsSetVM.GetInstance().planetsDevList.Where(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_STATE_ONLINE || p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_STATE_DISABLECTING).ToList();
                for (int i = 0; i < planetVMs.Count(); ++i)
                {
                    string devId = planetVMs[i].superDevInfo.DevId;
                    if (devId == null)
                    {
                        Logger.Error("SurperDevDataExchange CurConnDevList devId is null", nameof(CurConnDevList));
                        continue;
                    }
                    curConnDevList.Add(devId);
                }

                Logger.Debug("SurperDevDataExchange CurConnDevList count:" + curConnDevList.Count, nameof(CurConnDevList));
                return curConnDevList;
            }
        }

        /// <summary>
        /// Active devices (ONLINE or DISABLECTING) as FeatureDevInfo entries, rebuilt on each read.
        /// Null and empty ids are skipped. Each entry's state info is marked ON with empty ext
        /// info, whatever the device's real feature state.
        /// </summary>
        public List<FeatureDevInfo> CurFeatureDevList
        {
            get
            {
                List<FeatureDevInfo> curFeatureDevList = new List<FeatureDevInfo>();
                List<PlanetVM> planetVMs = PlanetsSetVM.GetInstance().planetsDevList.Where(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_STATE_DISABLECTING || p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_STATE_ONLINE).ToList();
                for (int i = 0; i < planetVMs.Count; ++i)
                {
                    string devId = planetVMs[i].superDevInfo.DevId;
                    if ( devId == null || devId == string.Empty)
                    {
                        Logger.Error("SurperDevDataExchange curFeatureDevList devId is null", nameof(CurFeatureDevList));
                        continue;
                    }
                    else
                    {
                        DevFeatureStateInfoW stateInfo = new DevFeatureStateInfoW(planetVMs[i].superDevInfo.FeatureId, FeatureStateW.DEVICE_FEATURE_STATE_ON, "");
                        FeatureDevInfo tpmInfo = new FeatureDevInfo(devId, planetVMs[i].superDevInfo.FeatureId,stateInfo);
                        curFeatureDevList.Add(tpmInfo);
                    }

                }
                Logger.Debug("SurperDevDataExchange curFeatureDevList count:" + curFeatureDevList.Count, nameof(CurFeatureDevList));
                return curFeatureDevList;
            }
        }

        /// <summary>
        /// Subset used by the IOT path: only DISABLECTING devices of type MOTOR_OTHER, with empty
        /// ids kept. The ON state info in these entries is what DisFeatureCurDevList sends with
        /// SET_FEATURE_OFF.
        /// </summary>
        public List<FeatureDevInfo> CurDeliverFeatureDevList
        { 
            get
            {
                List<FeatureDevInfo> curFeatureDevList = new List<FeatureDevInfo>();
                List<PlanetVM> planetVMs = PlanetsSetVM.GetInstance().planetsDevList.Where(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_STATE_DISABLECTING && p.superDevInfo.DeviceType == DeviceTypeW.DEVICE_TYPE_MOTOR_OTHER).ToList();
                for (int i = 0; i < planetVMs.Count; ++i)
                {
                    string devId = planetVMs[i].superDevInfo.DevId;
                    if (devId == null)
                    {
                        Logger.Error("SurperDevDataExchange CurIoTFeatureDevList devId is null", nameof(CurDeliverFeatureDevList));
                        continue;
                    }
                    else
                    {
                        DevFeatureStateInfoW stateInfo = new DevFeatureStateInfoW(planetVMs[i].superDevInfo.FeatureId, FeatureStateW.DEVICE_FEATURE_STATE_ON, "");
                        FeatureDevInfo tpmInfo = new FeatureDevInfo(devId, planetVMs[i].superDevInfo.FeatureId, stateInfo);
                        curFeatureDevList.Add(tpmInfo);
                    }

                }
                Logger.Debug("SurperDevDataExchange CurIoTDevList count:" + curFeatureDevList.Count, nameof(CurDeliverFeatureDevList));
                return curFeatureDevList;
            }
        }
        #endregion

        #region FindDev
        /// <summary>
        /// Publishes the find type as given on DevFindSwitchEvent.
        /// </summary>
        public void StartFindDev(string findType)
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevFindSwitchEvent>().Publish(findType);
        }

        /// <summary>
        /// Stopping is a publish of null on the same event that StartFindDev uses.
        /// </summary>
        public void StopFindDev()
        {
            string findType = null;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevFindSwitchEvent>().Publish(findType);
        }
        #endregion
    }
}
