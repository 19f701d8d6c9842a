/*
 * Takes device events from the Prism event aggregator, puts them on a locked queue, and dispatches
 * them on a background thread to handlers that republish them to the UI as SuperDevMsgChangeEvent
 * messages. Process-state events run on the thread pool. There the code reads the connected
 * devices from the UI planet list, picks the ones that conflict with the requested feature, and
 * disables their features or disconnects them. It then connects the target device if needed and
 * publishes an enable or disable feature command. Each wait blocks on an EventWaitHandle that a
 * handler temporarily subscribed to this singleton's events sets, so results published through the
 * aggregator release it. Start must run before any event is queued, because it creates the queue,
 * the worker thread and the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using EltaVel.Common;
using EltaVel.Views;
using BelvaRel.Util;
using VelveNia.Core;
using HwMdcClientW;
using EltaVel.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Windows;
using System.Threading.Tasks;
using System.Collections;
using System.Windows.Threading;
using AnimationType = EltaVel.Common.AnimationType;

namespace EltaVel
{
    /// <summary>
    /// 超能力设备管理控制类
    /// </summary>
    public class SuperDevDataExchange : Singleton<SuperDevDataExchange>
    {
        /// <summary>
        /// 超能力特征绑定列表
        /// </summary>
        public List<DevFeatureW> SuperDevFeatureIdControlList = new List<DevFeatureW>
        {
           DevFeatureW.HARMONY_DELIVER,
           DevFeatureW.MIRROR_INPUT,
           DevFeatureW.WIRELESS_DISPLAY,
           DevFeatureW.CONNECT_DEVICE,
           DevFeatureW.AIRSHARE_INPUT,
           DevFeatureW.DEVICE_POWER,
        };
        /// <summary>
        /// 超能力设备互斥特征表
        /// </summary>
        public List<DevFeatureW> SuperDevDisconnectList = new List<DevFeatureW>
        {
           DevFeatureW.MIRROR_INPUT,
           DevFeatureW.CONNECT_DEVICE,
           DevFeatureW.AIRSHARE_INPUT,
           DevFeatureW.WIRELESS_DISPLAY,
        };
        /// <summary>
        /// Connect状态改变通知
        /// </summary>
        public event Action<DeviceStateW, string> OnConnStateChanged;
        /// <summary>
        /// 发送断开连接等待
        /// </summary>
        public event Action<DevControlResult> onWaitDisconnProcessChanged;
        /// <summary>
        /// 发送特性禁用等待
        /// </summary>
        public event Action<DevControlResult> onWaitDisFeatureProcessChanged;
        /// <summary>
        /// property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Guards devInfoUpdateList. PushTasks pulses this object and PopTasks waits on it, so
        /// Monitor.Wait and Monitor.Pulse must be called while this same object is held.
        /// </summary>
        private static readonly object listObj = new object();
        /// <summary>
        /// 超能力设备事件队列
        /// </summary>
        private static Queue<DevBaseEvent> devInfoUpdateList;
        /// <summary>
        /// Declared limit on devices sharing a feature. Nothing in the methods here reads it.
        /// </summary>
        private const int FEATURE_DEVICE_MAX_NUM = 2;
        /// <summary>
        /// disable feature error code
        /// </summary>
        private int disFeatureErrorCode;
        /// <summary>
        /// disable feature count
        /// </summary>
        private int disFeatureCount;
        /// <summary>
        /// 超能力开关方法
        /// </summary>
        public void Start()
        {
            Logger.Warn("SuperDevDataExchange Start", "Start");
            // Until Start runs, the queue is null, so PushTasks returns false and PopTasks returns
            // null. Each call replaces the queue, starts another worker thread and adds another
            // pair of subscriptions.
            devInfoUpdateList = new Queue<DevBaseEvent>();

            // The worker runs ThreadWork forever. It is a background thread, so it does not keep
            // the process alive at exit.
            Thread t = new Thread(ThreadWork);
            t.IsBackground = true;
            t.Start();
            // Before ReceiveDevEvent is called, the filter drops feature-state events whose
            // feature is not in SuperDevFeatureIdControlList. Every other event type passes, for
            // example DEV_FIND and DEV_LOST.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Subscribe(ReceiveDevEvent, filter => CheckDevBaseEventInfo(filter));
            // Only disconnect and disable-feature results reach ReceiveDisConnectProcessMessage.
            // The results this class publishes itself with the connect command, in
            // DealFeatureStatus and ConnectWaitOutTime, are filtered out here and never come back
            // to the waiters.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Subscribe(ReceiveDisConnectProcessMessage, filter => filter.controlCmd == DevControlCmdW.DEV_CONTROL_CMD_DISCONNECT || filter.controlCmd == DevControlCmdW.DEV_CONTROL_CMD_DISABLE_FEATURE);
        }
        /// <summary>
        /// 接收设备事件
        /// </summary>
        /// <param name="info"></param>
        private void ReceiveDevEvent(DevBaseEvent info)
        {
            Logger.Debug("ReceiveDevEvent DevBaseEvent type :" + info.type, "ReceiveDevEvent");
            if (info.devId != null)
            {
                Logger.Debug("DevBaseEvent devId" + info.devId, "ReceiveDevEvent");
            }
            if (info.device != null)
            {
                // Each GetDevBaseInfo call here is made only after the null check on device above.
                Logger.Debug("DevBaseEvent devName:" + info.device.GetDevBaseInfo().GetDevName() + " devId:" + info.device.GetDevBaseInfo().GetDevId() + "devType: " + info.device.GetDevBaseInfo().GetDevType(), "ReceiveDevEvent");
            }
            // Every accepted event is queued for the worker thread, which dispatches it through
            // DealInfo later.
            PushTasks(info);
            //处理过程消息
            if (info.type == DevEventType.DEVICE_CONN_STATE_TYPE)
            {
                // Connected and connect-failed states are queued and also forwarded at once, on
                // the delivering thread, to OnConnStateChanged. This direct path releases a
                // ConnectTask blocked on a pool thread without waiting behind the queue and its
                // 100 ms pacing.
                if (info.devState == DeviceStateW.DEVICE_CONNECTED || info.devState == DeviceStateW.DEVICE_CONNECT_FAILED)
                {
                    if (OnConnStateChanged != null)
                    {
                        Logger.Debug("Recevive task Conncet report", "ReceiveDevEvent");
                        OnConnStateChanged(info.devState, info.devId);
                    }
                }
            }
        }
        /// <summary>
        /// 判定是否为有用的消息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool CheckDevBaseEventInfo(DevBaseEvent info)
        {
            // Only feature-state events are screened. For example, a feature-state event for
            // MULTI_DISPLAY is rejected because that feature is not in the control list, while a
            // DEVICE_CONN_STATE_TYPE event always passes.
            if (info.type == DevEventType.DEVICE_FEATURE_STATE_TYPE)
            {
                if (false == SuperDevFeatureIdControlList.Contains(info.devFeatureStateInfo.GetDevFeature()))
                {
                    Logger.Debug("SuperDevDataExchange useless DevFeatureId:" + info.devFeatureStateInfo.GetDevFeature(), "CheckDevBaseEventInfo");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// disconnect回调
        /// </summary>
        /// <param name="devProcessState"></param>
        public void ReceiveDisConnectProcessMessage(DevControlResult devProcessState)
        {
            //断开dev回调
            if (onWaitDisconnProcessChanged != null)
            {
                // A result goes to one kind of waiter only. A subscribed disconnect waiter takes
                // precedence, and disable-feature waiters receive results only while no disconnect
                // waiter is subscribed. If neither is subscribed, the result is dropped.
                Logger.Debug("devProcessState disConnect retCode is:" + devProcessState.retCode, "ReceiveDisConnectProcessMessage");
                onWaitDisconnProcessChanged(devProcessState);
            }
            else if (onWaitDisFeatureProcessChanged != null)
            {
                //禁用特性回调
                Logger.Debug("devProcessState disFeature retCode is:" + devProcessState.retCode, "ReceiveDisConnectProcessMessage");
                onWaitDisFeatureProcessChanged(devProcessState);
            }
        }
        /// <summary>
        /// 线程等待消息
        /// </summary>
        public void ThreadWork()
        {
            // The loop does not spin on an empty queue, because PopTasks blocks until PushTasks
            // pulses. The 100 ms sleep after each event caps dispatch at about ten events per
            // second.
            while (true)
            {
                DevBaseEvent info = PopTasks();
                // DealInfo returns as soon as the chosen handler returns. Process-state events are
                // handed to the thread pool, so long connect and disconnect waits do not hold up
                // this loop.
                DealInfo(info);
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// 清除队列任务
        /// </summary>
        public void Clear()
        {
            // Drops queued events that have not been dispatched yet. The lock keeps this from
            // interleaving with a push or pop.
            Monitor.Enter(listObj);
            devInfoUpdateList.Clear();
            Monitor.Exit(listObj);
        }

        public int GetListCount()
        {
            Monitor.Enter(listObj);
            // The count is read under the lock, but the value can change as soon as the lock is
            // released.
            int count = devInfoUpdateList.Count;
            Monitor.Exit(listObj);
            return count;
        }
        /// <summary>
        /// 超能力控制队列弹出
        /// </summary>
        /// <returns></returns>
        public DevBaseEvent PopTasks()
        {
            // Before Start, this returns null without touching the lock.
            if (devInfoUpdateList == null)
            {
                Logger.Error("SurperDevDataExchange devInfoUpdateList is null", "PopTasks");
                return null;
            }
            Monitor.Enter(listObj);
            DevBaseEvent result = null;
            try
            {
                Logger.Debug(string.Format("SurperDevDataExchange devInfoUpdateList Count:{0}", devInfoUpdateList.Count), "PopTasks");
                // When the queue is empty, Monitor.Wait releases listObj and blocks until
                // PushTasks pulses. It then reacquires the lock before the dequeue below.
                if (devInfoUpdateList.Count == 0)
                {
                    Logger.Debug("SurperDevDataExchange devInfoUpdateList Count is null, wait listObj", "PopTasks");
                    Monitor.Wait(listObj);
                    Logger.Debug("SurperDevDataExchange devInfoUpdateList Count is null wait end", "PopTasks");
                }
                // Events leave in the order they were pushed.
                result = devInfoUpdateList.Dequeue();
            }
            finally
            {
                // The lock is released even if Dequeue throws.
                Monitor.Exit(listObj);
            }
            return result;
        }
        /// <summary>
        /// 超能力控制队列入列
        /// </summary>
        /// <param name="updateInfo"></param>
        /// <returns></returns>
        public bool PushTasks(DevBaseEvent updateInfo)
        {
            // Null events are rejected, so only non-null events enter the queue. The method also
            // returns false before Start has created the queue.
            if (devInfoUpdateList == null || updateInfo == null)
            {
                Logger.Error("SurperDevDataExchange devInfoUpdateList is null", "PushTasks");
                return false;
            }
            Monitor.Enter(listObj);
            Logger.Debug("SurperDevDataExchange devInfoUpdateList is Push start", "PushTasks");
            devInfoUpdateList.Enqueue(updateInfo);
            Logger.Debug("SurperDevDataExchange devInfoUpdateList Push end", "PushTasks");
            // Pulse wakes a worker waiting in PopTasks. That worker only proceeds once Exit on the
            // next line releases the lock.
            Monitor.Pulse(listObj);
            Monitor.Exit(listObj);
            return true;
        }
        /// <summary>
        /// 超能力设备消息处理入口
        /// </summary>
        /// <param name="task"></param>
        public bool DealInfo(DevBaseEvent task)
        {
            if (task.devId != null)
            {
                Logger.Debug("DevBaseEvent devId" + task.devId + "EventType:" + task.type, "DealInfo");
            }
            // Global-info events are refused and return false. Every other type returns true, even
            // when the switch below only logs it.
            if (task == null || task.type == DevEventType.DEV_GLOBAL_INFO_TYPE)
            {
                Logger.Error("DealInfo start is fail", "DealInfo");
                return false;
            }
            switch (task.type)
            {
                case DevEventType.DEV_FIND:
                    DealDevFind(task);
                    break;
                case DevEventType.DEV_LOST:
                    DealDevLost(task);
                    break;
                case DevEventType.DEVICE_CONN_STATE_TYPE:
                    DealConnStatus(task);
                    break;
                case DevEventType.DEVICE_FEATURE_STATE_TYPE:
                    DealFeatureStatus(task);
                    break;
                case DevEventType.DEVICE_PROCESS_STATE_TYPE:
                    // The Task returned by DealTaskProcess is not awaited. StartDevStateProcess
                    // therefore runs on the thread pool while the worker takes the next event, and
                    // several requests can be in progress at once.
                    DealTaskProcess(task);
                    break;
                case DevEventType.DEVICE_CONNECT_FAIL:
                    DealConnectFailed(task);
                    break;
                default:
                    Logger.Error("subscribeType is null", "DealInfo");
                    break;
            }
            return true;
        }
        /// <summary>
        /// 处理Dev find
        /// </summary>
        /// <param name="task"></param>
        public bool DealDevFind(DevBaseEvent task)
        {
            // A DEV_FIND event without a device object stops here. FilterMsgAndSend then checks
            // the base info and id.
            if (task.device == null)
            {
                Logger.Error("device is null", "DealDevFind");
                return false;
            }
            return FilterMsgAndSend(task);
        }
        /// <summary>
        /// 处理Dev Lost
        /// </summary>
        /// <param name="task"></param>
        private void DealDevLost(DevBaseEvent task)
        {
            // Only an exactly empty id is rejected. A null id passes and is published in the
            // DEV_LOST message.
            if (task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg devLostId is Empty", "DealDevLost");
                return;
            }
            Logger.Debug("ScreenDealMsg DevLost devId:" + task.devId, "DealDevLost");
            SuperDevMsgInfo msg = new SuperDevMsgInfo();
            msg.devId = task.devId;
            msg.superDevEventsType = SuperDevEventsType.DEV_LOST;
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(msg);
        }
        /// <summary>
        /// 处理ConnStatus改变
        /// </summary>
        /// <param name="task"></param>
        private void DealConnStatus(DevBaseEvent task)
        {
            // An empty id is logged, but the state change is still published.
            if (task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg DealConnStatus devId is null", "DealConnStatus");
            }
            SuperDevMsgInfo info = new SuperDevMsgInfo();
            info.devId = task.devId;
            info.devState = task.devState;
            info.superDevEventsType = SuperDevEventsType.DEV_STATE_CHANGE;
            Logger.Debug("ScreenDealMsg devId :" + task.devId + "devState:" + task.devState, "DealConnStatus");
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(info);
        }
        /// <summary>
        /// 处理FeatureStatus改变
        /// </summary>
        /// <param name="task"></param>
        private void DealFeatureStatus(DevBaseEvent task)
        {
            if (task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg DealFeatureStatus devId is null", "DealFeatureStatus");
                return;
            }
            // The UI is told of every accepted feature change first, whatever the steps below
            // decide.
            SuperDevMsgInfo info = new SuperDevMsgInfo();
            info.devFeatureStateInfoW = task.devFeatureStateInfo;
            info.devId = task.devId;
            info.superDevEventsType = SuperDevEventsType.DEV_FEATURE_CAHNGE;
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(info);

            DevFeatureW curFeatureId = task.devFeatureStateInfo.GetDevFeature();
            Logger.Debug(string.Format("[SuperDevDataExchange] this current featureId:{0}", curFeatureId), "DealFeatureStatus");
            // For every feature except HARMONY_DELIVER, MULTI_DISPLAY and DEVICE_POWER, non-empty
            // ext info is read as a result code and republished as a control result. Empty ext
            // info ends the method after the UI message.
            if (PreCheckFeatureId(curFeatureId))
            {
                if (string.IsNullOrEmpty(task.devFeatureStateInfo.GetExtInfo()))
                {
                    return;
                }
                Logger.Debug("[SuperDevDataExchange] this current GetExtInfo:" + task.devFeatureStateInfo.GetExtInfo(), "DealFeatureStatus");
                int retCode = 0;
                // TryParse leaves 0 when the text is not an integer. For example, "12" gives
                // retCode 12 and "abc" gives 0.
                int.TryParse(task.devFeatureStateInfo.GetExtInfo(), out retCode);
                //发布命令
                var temp = new DevControlResult(DevControlCmdW.DEV_CONTROL_CMD_CONNECT, 0, DevFeatureW.DEV_BASE_INFO, FeatureStateW.FEATURE_STATE_IDLE, "");
                temp.retCode = retCode;
                temp.devId = task.devId;
                temp.featureStateW = task.devFeatureStateInfo.GetFeatureState();
                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Publish(temp);
                Logger.Debug("[SuperDevDataExchange] Publish DevControlResultEvent DevId:" + temp.devId + "," + string.Format("FeatureStateW:{0},ErrorCode:{1}", temp.featureStateW, temp.retCode), "DealFeatureStatus");
            }
        }
        /// <summary>
        /// 预检查FeatureId是否处于触发状态
        /// </summary>
        /// <param name="featureId"></param>
        /// <returns></returns>
        private bool PreCheckFeatureId(DevFeatureW featureId)
        {
            // Returns false for these three features and true for all others, including features
            // outside SuperDevFeatureIdControlList.
            if (featureId == DevFeatureW.HARMONY_DELIVER || featureId == DevFeatureW.MULTI_DISPLAY || featureId == DevFeatureW.DEVICE_POWER)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 过滤消息并发送
        /// </summary>
        /// <param name="updateInfo"></param>
        public bool FilterMsgAndSend(DevBaseEvent task)
        {
            // Rejects a null task, device or base info, and an id equal to "". A null id passes
            // this check.
            if (task == null || task.device == null || task.device.GetDevBaseInfo() == null || task.device.GetDevBaseInfo().GetDevId() == "")
            {
                Logger.Error("UpdateSuperDevList devId is null or devId is null", "FilterMsgAndSend");
                return false;
            }
            Logger.Debug("ScreenDealMsg DevFind devId:" + task.device.GetDevBaseInfo().GetDevId(), "FilterMsgAndSend");
            // The flag computed here travels with the DEV_FIND message to the UI.
            bool isTrust = CheckDevTrustAndVersion(task.device);
            //展示消息
            SendDevFindIsDisplayMsg(task, isTrust);
            return true;
        }
        /// <summary>
        /// 匹配Dev是否可以信任，及版本
        /// </summary>
        /// <param name="mdcDevice"></param>
        /// <returns></returns>
        private bool CheckDevTrustAndVersion(MdcDeviceW mdcDevice)
        {
            Logger.Warn("Trust:" + (int)mdcDevice.GetTrustState() + " Version: " + (int)mdcDevice.GetVersionCapability(), "CheckDevTrustAndVersion");
            // True only when the trust state is TRUSTED or NOT_TRUSTED and the version capability
            // is SUPPORT_BY_ALL or SUPPORT_BY_NONE. For example, TRUSTED with any other capability
            // gives false, as does any other trust state.
            if (mdcDevice.GetTrustState() == DevTrustStateW.DEVICE_TRUSTED || mdcDevice.GetTrustState() == DevTrustStateW.DEVICE_NOT_TRUSTED)
            {
                if (mdcDevice.GetVersionCapability() == VersionCapabilityInfoW.VERSION_SUPPORT_BY_ALL || mdcDevice.GetVersionCapability() == VersionCapabilityInfoW.VERSION_SUPPORT_BY_NONE)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 发送Dev Find消息
        /// </summary>
        /// <param name="screenUpdateInfo"></param>
        public void SendDevFindIsDisplayMsg(DevBaseEvent task, bool isTrust)
        {
            // The name is simplified before it goes to the log.
            string devName = BelvaRel.SafeUILogger.SimplifyName(task.device.GetDevBaseInfo().GetDevName());
            Logger.Warn("Send to UI devName:" + BelvaRel.SafeUILogger.SimplifyName(devName) + " isTrust:" + isTrust, "SendDevFindIsDisplayMsg");
            SuperDevMsgInfo info = new SuperDevMsgInfo();
            // The message carries the whole device object, not only its id, so subscribers can
            // read its base info.
            info.mdcDevice = task.device;
            info.isTrust = isTrust;
            info.superDevEventsType = SuperDevEventsType.DEV_FIND;
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(info);
        }

        #region deal with process msg

        /// <summary>
        /// process msg
        /// startDevStateProcess no need to wait
        /// </summary>
        /// <param name="task"></param>
        private async Task DealTaskProcess(DevBaseEvent task)
        {
            // StartDevStateProcess can block for seconds on connect and disconnect waits. Task.Run
            // keeps those waits off the worker thread.
            await Task.Run(() =>
           {
               StartDevStateProcess(task);
           });
        }
        /// <summary>
        /// 获得触发类型
        /// </summary>
        /// <param name="enableTriggerType"></param>
        /// <returns></returns>
        private string GetTriggerType(EnableTriggerType enableTriggerType)
        {
            // Any trigger type other than these three returns an empty string, which
            // DealWithExtInfo still joins with a separator.
            string triggerType = string.Empty;
            switch (enableTriggerType)
            {
                case EnableTriggerType.TRIGGER_BY_AUTO:
                    triggerType = "triggerType:0";
                    break;
                case EnableTriggerType.TRIGGER_BY_USER:
                    triggerType = "triggerType:1";
                    break;
                case EnableTriggerType.TRIGGER_BY_SCENE:
                    triggerType = "triggerType:2";
                    break;
                default:
                    break;
            }
            Logger.Debug("triggerType:" + triggerType, "GetTriggerType");
            return triggerType;
        }
        /// <summary>
        /// dev task process
        /// </summary>
        /// <param name="task"></param>
        public void StartDevStateProcess(DevBaseEvent task)
        {
            Logger.Warn("StartDevStateProcess","StartDevStateProcess");

            //statement check
            if (task.devId == null)
            {
                Logger.Error("StartDevStateProcess devId is null","StartDevStateProcess");
                return;
            }
            // DEVICE_DISABLE_MIRRORING asks for the feature to go IDLE, and any other state asks
            // for WORKING. MultiDeviceProcess later rewrites this object's ext info before sending
            // it.
            DevFeatureStateInfoW devFeatureStateW = null;
            if (task.devState == DeviceStateW.DEVICE_DISABLE_MIRRORING)
            {
                devFeatureStateW = new DevFeatureStateInfoW(task.devFeatureId, FeatureStateW.FEATURE_STATE_IDLE, "");
            }
            else
            {
                devFeatureStateW = new DevFeatureStateInfoW(task.devFeatureId, FeatureStateW.FEATURE_STATE_WORKING, "");
            }

            // The conflict list is built from the devices the UI currently shows as connected,
            // narrowed by SceneChange for the requested feature.
            List<FeatureDevInfo> disFeatureList = CheckMultiDeviceIsFeature(task);
            //not multi device
            if (disFeatureList == null || disFeatureList.Count == 0)
            {
                // When no device conflicts, the request goes straight to the connect and feature
                // step, with nothing disabled or disconnected.
                Logger.Debug("disConnectList is null or count is 0", "StartDevStateProcess");

                //When RequestDevice is DeliveryProcessing, there's no Silent Device or should not be Silent Device disconnected
                //so there is no need to discuss it
                int processRet = MultiDeviceProcess(task, devFeatureStateW);
                if (processRet != 0)
                {
                    Logger.Error("Start multi device Process failed, errCode:" + processRet, "StartDevStateProcess");
                }
                return;
            }
            // HARMONY_DELIVER conflicts are handled by disabling features through DeliverProcess.
            // Every other feature goes through Process, which disconnects the conflicting devices.
            if (task.devFeatureId == DevFeatureW.HARMONY_DELIVER)
            {
                int processRet = DeliverProcess(task, disFeatureList, devFeatureStateW);
                if (processRet != 0)
                {
                    Logger.Error("StartDevStateProcess failed, errCode:" + processRet, "StartDevStateProcess");
                }
                return;
            }
            int res = Process(task, disFeatureList, devFeatureStateW);
            if (res != 0)
            {
                Logger.Error("StartDevStateProcess failed, errCode:" + res, "StartDevStateProcess");
            }
        }
        /// <summary>
        /// 检查多设备处理逻辑
        /// </summary>
        /// <returns></returns>
        private List<FeatureDevInfo> CheckMultiDeviceIsFeature(DevBaseEvent task)
        {
            // CurFeatureDevList is rebuilt from the planet list on each read, so this is a
            // snapshot taken at this moment.
            List<FeatureDevInfo> curDevList = CurFeatureDevList;
            if (curDevList.Count == 0)
            {
                // Returns null, not an empty list, when no device is connected.
                // StartDevStateProcess treats both the same way.
                return null;
            }
            //scene changed
            return SceneChange(curDevList, task.devFeatureId);
        }
        /// <summary>
        /// 场景匹配
        /// </summary>
        /// <param name="preDevList"></param>
        /// <param name="taskFeatureId"></param>
        /// <returns></returns>
        public List<FeatureDevInfo> SceneChange(List<FeatureDevInfo> featureList, DevFeatureW devFeatureId)
        {
            Logger.Debug("SceneChange Start featureId:" + devFeatureId, "SceneChange");
            // Features without a case, such as DEVICE_POWER, return this empty list, which means
            // no conflicts.
            List<FeatureDevInfo> curSceneDevList = new List<FeatureDevInfo>();
            switch (devFeatureId)
            {
                case DevFeatureW.MIRROR_INPUT:
                    // Example: connected devices A with MIRROR_INPUT and B with HARMONY_DELIVER,
                    // and a MIRROR_INPUT request. The result is [A], so only A counts as
                    // conflicting.
                    curSceneDevList = featureList.FindAll(p => p.featureId != DevFeatureW.HARMONY_DELIVER).ToList();
                    break;
                case DevFeatureW.WIRELESS_DISPLAY:
                    curSceneDevList = featureList.FindAll(p => p.featureId != DevFeatureW.HARMONY_DELIVER).ToList();
                    break;
                case DevFeatureW.AIRSHARE_INPUT:
                    curSceneDevList = featureList.FindAll(p => p.featureId != DevFeatureW.HARMONY_DELIVER).ToList();
                    break;
                //miracast传送，不需要断开当前设备，支持miracast+iot传送
                case DevFeatureW.HARMONY_DELIVER:
                    // Ignores featureList. It returns the IoT devices in DEVICE_DISABLE_MIRRORING
                    // state, read fresh from the planet list.
                    curSceneDevList = CurDeliverFeatureDevList;
                    break;
                case DevFeatureW.CONNECT_DEVICE:
                    curSceneDevList = featureList.FindAll(p => p.featureId != DevFeatureW.HARMONY_DELIVER).ToList();
                    break;
                default:
                    break;
            }
            return curSceneDevList;
        }
        /// <summary>
        /// 处理方式
        /// </summary>
        public void DealConnectFailed(DevBaseEvent task)
        {
            // Only an exactly empty id is skipped; a null id is published.
            if (task.devId == string.Empty)
            {
                Logger.Error("ScreenDealMsg DealConnectFailed devId is null", "DealConnectFailed");
                return;
            }
            Logger.Debug("ScreenDealMsg DealConnectFailed devId:" + task.devId, "DealConnectFailed");
            SuperDevMsgInfo info = new SuperDevMsgInfo();
            info.devId = task.devId;
            info.superDevEventsType = SuperDevEventsType.DEV_CONNECT_FAIL;
            // Besides DEVICE_CONNECT_FAIL events, this is also called on the timeout paths of
            // DisconnectCurDevList, DisFeatureCurDevList and ConnectWaitOutTime.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(info);
        }
        /// <summary>
        /// 对task消息进行过程处理
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private int Process(DevBaseEvent task, List<FeatureDevInfo> disconnectList, DevFeatureStateInfoW featureStateInfo)
        {
            //statement check
            if (task.devId == null)
            {
                // A null id is only logged, and processing continues.
                Logger.Error("ScreenDealMsg DisconnectProcess devId is null", "Process");
            }
            Logger.Debug(string.Format("[ScreenDealMsg] Dev id:{0}, FeatureId:{1},", task.devId, task.devFeatureId) +
                    string.Format(" FeatureState:{0}, ExtInfo:{1}", featureStateInfo.GetFeatureState(), featureStateInfo.GetExtInfo()), "Process");
            // Only the ids are kept, because disconnecting works per device regardless of feature.
            List<string> curConnDevList = new List<string>();
            for (int i = 0; i < disconnectList.Count; i++)
            {
                Logger.Debug("this process need disconnect devId:" + disconnectList[i].devId, "Process");
                curConnDevList.Add(disconnectList[i].devId);
            }
            // Example: connected list [A, B]. A request from A disconnects nothing and goes to the
            // connect step. A request from C first disconnects both A and B.
            bool isLocal = curConnDevList.Contains(task.devId);
            Logger.Debug("ScreenDealMsg res is:" + isLocal, "Process");
            //may be silent device
            if (isLocal == false && disconnectList.Count != 0)
            {
                //process curList disconnect
                int disconnectRet = DisconnectCurDevList(task, curConnDevList);
                if (disconnectRet != 0)
                {
                    Logger.Error("ScreenDealMsg disconnectRet:" + disconnectRet, "Process");
                    // A disconnect failure or timeout ends the request before any connect or
                    // feature command is sent.
                    return disconnectRet;
                }
            }
            Logger.Debug("ScreenDealMsg Process is DeviceProcess", "Process");
            return MultiDeviceProcess(task, featureStateInfo);
        }
        /// <summary>
        /// disconnect
        /// </summary>
        /// <param name="task"></param>
        /// <param name="isMultiProcess"></param>
        /// <returns></returns>
        private int DisconnectCurDevList(DevBaseEvent task, List<string> curConnDevList)
        {
            Logger.Debug(string.Format("ScreenDealMsg curConnDevList count:{0}", curConnDevList.Count), "DisconnectCurDevList");
            // Counts down once per result received. It starts at the list length, which includes
            // entries skipped below for a null id.
            int failCount = curConnDevList.Count;
            int failErrorCode = 0;
            // Set either when a failure result arrives or when every expected result has been
            // counted.
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            //发送断开连接消息
            Action<DevControlResult> waitDisconnTask = delegate (DevControlResult devDisConnProcessState)
            {
                // A null result is ignored and does not count toward the total.
                if (devDisConnProcessState == null)
                {
                    Logger.Error("ScreenDealMsg devDisConnProcessState is null", "DisconnectCurDevList");
                    return;
                }
                else if (devDisConnProcessState.retCode != 0)
                {
                    Logger.Error("ScreenDealMsg disconnect Dev is fail", "DisconnectCurDevList");
                    // The first failure records its code and releases the wait at once, without
                    // waiting for the remaining devices. The count still decrements after this.
                    failErrorCode = devDisConnProcessState.retCode;
                    connEvt.Set();
                }
                Logger.Debug("ScreenDealMsg disConnectDevList: " + failCount, "DisconnectCurDevList");
                failCount--;
                if (failCount <= 0)
                {
                    Logger.Debug("ScreenDealMsg devDisConnProcessState is finish", "DisconnectCurDevList");
                    connEvt.Set();
                }
            };
            //执行断开task列表
            failErrorCode = 0;
            // The handler is subscribed before any command is published, so a result that arrives
            // quickly is not lost. ReceiveDisConnectProcessMessage routes disconnect results to
            // it.
            Singleton<SuperDevDataExchange>.GetInstance.onWaitDisconnProcessChanged += waitDisconnTask;
            for (int i = 0; i < curConnDevList.Count; i++)
            {
                if (curConnDevList[i] == null)
                {
                    Logger.Error("ScreenDealMsg curConnDevList devId is null, errorCode:" + i, "DisconnectCurDevList");
                    continue;
                }
                // DisconnectTask only publishes the command and returns. The outcome arrives later
                // through the handler above.
                DisconnectTask(task.devState, curConnDevList[i]);
            }
            //比Dev连接时间长
            bool res = connEvt.WaitOne(8000);
            // Unsubscribed after the wait of up to 8000 ms. Results arriving later are not
            // counted.
            Singleton<SuperDevDataExchange>.GetInstance.onWaitDisconnProcessChanged -= waitDisconnTask;
            // A recorded failure code is returned even if the wait itself was released.
            if (failErrorCode != 0)
            {
                Logger.Error("ScreenDealMsg failError :" + failErrorCode, "DisconnectCurDevList");
                return failErrorCode;
            }
            if (res)
            {
                return 0;
            }
            else
            {
                // On timeout, the UI is told of a connect failure and a closing animation for the
                // requesting device, and 4032 is returned. ConnectTask uses the same code for its
                // own timeout.
                Logger.Error("ScreenDealMsg Disconnect dev failed, time out", "DisconnectCurDevList");
                DealConnectFailed(task);
                NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, task.devId);
                return 4032;
            }

        }
        /// <summary>
        /// 链接处理
        /// task process must be set in Global task list, because many device may process
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private int MultiDeviceProcess(DevBaseEvent task, DevFeatureStateInfoW featureStateInfo)
        {
            bool isConnected = false;
            Logger.Debug("ScreenDealMsg Process start connectTask or EnableFeature", "MultiDeviceProcess");
            string featureId = task.devFeatureId.ToString();
            //ConnectTask
            Logger.Debug("ScreenDealMsg task.devState: " + task.devState, "MultiDeviceProcess");
            // Only a device that is neither connected nor in disable-mirroring state is connected
            // first. A disable request therefore never starts a connect.
            if (task.devState != DeviceStateW.DEVICE_CONNECTED && task.devState != DeviceStateW.DEVICE_DISABLE_MIRRORING)
            {
                isConnected = false;
                Logger.Debug("dev is no connected, devId:" + task.devId, "MultiDeviceProcess");
                // A DEV_CONNECT operation is reported with the feature and trigger type before the
                // connect begins.
                DataReporter.ConnectDevice(featureId, "DEV_CONNECT", task.enableTriggerType.ToString());
                // Blocks until the device reports connected or failed, or until the per-type time
                // limit from ConnectMaxTime passes.
                int connectRet = ConnectTask(task);
                if (connectRet != 0)
                {
                    Logger.Error("ScreenDealMsg Process Connect dev failed, errCode:" + connectRet, "MultiDeviceProcess");
                    // A failed connect is reported and its code returned, so no feature command is
                    // sent.
                    DataReporter.ConnectFailed(featureStateInfo.GetDevFeature().ToString(), featureStateInfo.GetFeatureState().ToString(), connectRet.ToString());
                    return connectRet;
                }
                //链接上之后，匹配状态
                if (featureStateInfo.GetDevFeature() == DevFeatureW.CONNECT_DEVICE &&
                    featureStateInfo.GetFeatureState() == FeatureStateW.FEATURE_STATE_WORKING)
                {
                    featureStateInfo.SetExtInfo("NoUserApprove");
                }
            }
            else
            {
                // Already-connected path: it reports FEATURE_DISABLE for a disable-mirroring
                // request and FEATURE_ENABLE otherwise.
                isConnected = true;
                string type = string.Empty;
                if (task.devState == DeviceStateW.DEVICE_DISABLE_MIRRORING)
                {
                    type = "FEATURE_DISABLE";
                }
                else
                {
                    type = "FEATURE_ENABLE";
                }
                DataReporter.ConnectDevice(featureId, type, task.enableTriggerType.ToString());
            }
            Logger.Debug("ScreenDealMsg featureStateInfo.GetDevFeature: " + featureStateInfo.GetDevFeature() + ", isConnected: " + isConnected, "MultiDeviceProcess");
            // The feature command is sent for every feature except CONNECT_DEVICE on a device that
            // was not yet connected. In that case the connect itself is the whole request, and the
            // method returns 0 after ConnectTask.
            if (!(featureStateInfo.GetDevFeature() == DevFeatureW.CONNECT_DEVICE) || isConnected)
            {
                //EnableFeature
                string dealedExtInfo = DealWithExtInfo(featureStateInfo.GetExtInfo(), task.enableTriggerType, isConnected);
                // Before the command goes out, the ext info is extended with the trigger type and
                // connection status (see DealWithExtInfo).
                featureStateInfo.SetExtInfo(dealedExtInfo);
                Logger.Debug("featureStateInfo extInfo:" + featureStateInfo.GetExtInfo(), "MultiDeviceProcess");
                Logger.Debug("ScreenDealMsg EnableFeature Start", "MultiDeviceProcess");
                EnableFeatureTask(task, featureStateInfo);
            }
            // 0 means the commands were published. The feature's own outcome is not awaited here.
            return 0;
        }

        private string DealWithExtInfo(string currentExtInfo, EnableTriggerType enableTriggerType, bool isConnected)
        {
            // Example: "NoUserApprove", user trigger, not connected gives
            // "NoUserApprove;triggerType:1;connectStatus:0". Empty text, auto trigger, connected
            // gives "triggerType:0;connectStatus:1". An unknown trigger with empty text gives
            // ";connectStatus:1".
            string res = currentExtInfo;
            if (string.IsNullOrWhiteSpace(res))
            {
                res = GetTriggerType(enableTriggerType);
            }
            else
            {
                res = string.Format("{0};{1}", res, GetTriggerType(enableTriggerType));
            }
            if (isConnected)
            {
                res = string.Format("{0};{1}", res, "connectStatus:1");
            }
            else
            {
                res = string.Format("{0};{1}", res, "connectStatus:0");
            }
            Logger.Debug("deal with extInfo:" + res, "DealWithExtInfo");

            return res;
        }
        /// <summary>
        /// dliver process
        /// </summary>
        /// <param name="task"></param>
        /// <param name="disFeatureList"></param>
        /// <param name="featureStateInfo"></param>
        /// <returns></returns>
        private int DeliverProcess(DevBaseEvent task, List<FeatureDevInfo> disFeatureList, DevFeatureStateInfoW featureStateInfo)
        {
            int res = 0;
            //disable conflict
            res = DisFeatureProcess(task, disFeatureList, featureStateInfo);
            if (res != 0)
            {
                Logger.Error("DeliverProcess fail disFeature code: " + res, "DeliverProcess");
                return res;
            }
            //disconnect conflict
            if (SuperDevDisconnectList.Contains(task.devFeatureId))
            {
                // The disconnect step runs only when the requested feature is in
                // SuperDevDisconnectList.
                res = DisConnectProcess(task, disFeatureList, featureStateInfo);
                if (res != 0)
                {
                    Logger.Error("DeliverProcess fail disFeature code: " + res, "DeliverProcess");
                    return res;
                }
            }
            // Reached only after every conflict step has returned 0.
            return MultiDeviceProcess(task, featureStateInfo);
        }
        /// <summary>
        /// dis feature process
        /// </summary>
        /// <param name="task"></param>
        /// <param name="disFeatureList"></param>
        /// <param name="featureStateInfo"></param>
        /// <returns></returns>
        private int DisFeatureProcess(DevBaseEvent task, List<FeatureDevInfo> disFeatureList, DevFeatureStateInfoW featureStateInfo)
        {
            //statement check
            if (task.devId == null)
            {
                // Returns 1 for a null id, unlike Process, which only logs it.
                Logger.Error("Process DisFeature devId is null", "DisFeatureProcess");
                return 1;
            }
            Logger.Debug(string.Format("Process DisFeature Dev id:{0}, FeatureId:{1},", task.devId, task.devFeatureId) +
                string.Format(" FeatureState:{0}, ExtInfo:{1}", featureStateInfo.GetFeatureState(), featureStateInfo.GetExtInfo()), "DisFeatureProcess");
            // Same rule as Process: nothing is disabled when the requesting device is itself in
            // the conflict list.
            if (disFeatureList.FirstOrDefault(p => p.devId == task.devId) == null && disFeatureList.Count != 0)
            {
                //process curList disconnect
                int disconnectRet = DisFeatureCurDevList(task, disFeatureList);
                if (disconnectRet != 0)
                {
                    Logger.Error("Process DisFeature fail code:" + disconnectRet, "DisFeatureProcess");
                    return disconnectRet;
                }
            }
            Logger.Warn("Process DisFeature is success", "DisFeatureProcess");
            return 0;
        }
        /// <summary>
        /// disconnect process
        /// </summary>
        /// <param name="task"></param>
        /// <param name="disconnectList"></param>
        /// <param name="featureStateInfo"></param>
        /// <returns></returns>
        private int DisConnectProcess(DevBaseEvent task, List<FeatureDevInfo> disconnectList, DevFeatureStateInfoW featureStateInfo)
        {
            Logger.Debug(string.Format("[ScreenDealMsg] Dev id:{0}, FeatureId:{1},", task.devId, task.devFeatureId) +
                    string.Format(" FeatureState:{0}, ExtInfo:{1}", featureStateInfo.GetFeatureState(), featureStateInfo.GetExtInfo()), "DisConnectProcess");
            List<string> curConnDevList = new List<string>();
            for (int i = 0; i < disconnectList.Count; i++)
            {
                Logger.Debug("this process need disconnect devId:" + disconnectList[i].devId, "DisConnectProcess");
                curConnDevList.Add(disconnectList[i].devId);
            }
            if (!curConnDevList.Contains(task.devId) && disconnectList.Count != 0)
            {
                //process curList disconnect
                int disconnectRet = DisconnectCurDevList(task, curConnDevList);
                if (disconnectRet != 0)
                {
                    Logger.Error("Process Disconnect fail code:" + disconnectRet, "DisConnectProcess");
                    return disconnectRet;
                }
            }
            Logger.Warn("Process Disconnect is success", "DisConnectProcess");
            return 0;
        }
        /// <summary>
        /// deconnect cur dev
        /// </summary>
        /// <param name="task"></param>
        /// <param name="isMultiProcess"></param>
        /// <param name="disFeatureList">need to disable feature</param>
        /// <returns></returns>
        private int DisFeatureCurDevList(DevBaseEvent task, List<FeatureDevInfo> curFeatureDevList)
        {
            Logger.Debug(string.Format("ScreenDealMsg IoT curConnDevList count:{0}", curFeatureDevList.Count), "DisFeatureCurDevList");
            // The count and error code are instance fields, not locals. Every call on this
            // singleton, and its handler, therefore shares the same pair, which is reset at the
            // start of each call.
            disFeatureCount = curFeatureDevList.Count;
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            //发送断开连接消息
            Action<DevControlResult> waitDisFeatureTask = delegate (DevControlResult devDisConnProcessState)
            {
                // A null result is ignored and not counted.
                if (devDisConnProcessState == null)
                {
                    Logger.Error("ScreenDealMsg IoT devDisConnProcessState is null", "DisFeatureCurDevList");
                    return;
                }
                else if (devDisConnProcessState.retCode != 0)
                {
                    Logger.Error("ScreenDealMsg IoT disable Dev is fail", "DisFeatureCurDevList");
                    // The first failure records its code and releases the wait at once. The count
                    // still decrements.
                    disFeatureErrorCode = devDisConnProcessState.retCode;
                    connEvt.Set();
                }
                Logger.Debug("ScreenDealMsg IoT disFeatureCount: " + disFeatureCount, "DisFeatureCurDevList");
                disFeatureCount--;
                if (disFeatureCount <= 0)
                {
                    Logger.Debug("ScreenDealMsg IoT devDisableProcessState is finish", "DisFeatureCurDevList");
                    connEvt.Set();
                }
            };
            //执行断开特性告警
            disFeatureErrorCode = 0;
            // Subscribed before any command is sent. Results reach this handler only while no
            // disconnect waiter is subscribed, because of the routing in
            // ReceiveDisConnectProcessMessage.
            onWaitDisFeatureProcessChanged += waitDisFeatureTask;
            for (int i = 0; i < curFeatureDevList.Count; i++)
            {
                if (curFeatureDevList[i] == null)
                {
                    Logger.Error("ScreenDealMsg IoT curFeatureDevList is null, errorCode:" + i, "DisFeatureCurDevList");
                    continue;
                }
                Logger.Debug("i:" + i + "dis feature devId:" + curFeatureDevList[i].devId, "DisFeatureCurDevList");
                // Each device's feature is disabled using the WORKING-state info that
                // CurFeatureDevList built for its current feature.
                DisableFeature(curFeatureDevList[i].devId, curFeatureDevList[i].devFeatureStateInfoW);
            }
            //比Dev连接时间长
            bool res = connEvt.WaitOne(8000);
            // Unsubscribed after the wait of up to 8000 ms. Later results are not counted.
            onWaitDisFeatureProcessChanged -= waitDisFeatureTask;
            // A recorded failure code takes precedence over the wait result.
            if (disFeatureErrorCode != 0)
            {
                Logger.Error("ScreenDealMsg IoT disable failError :" + disFeatureErrorCode, "DisFeatureCurDevList");
                return disFeatureErrorCode;
            }
            if (res)
            {
                return 0;
            }
            else
            {
                Logger.Error("ScreenDealMsg IoT disable dev failed, time out", "DisFeatureCurDevList");
                //处理连接失败
                DealConnectFailed(task);
                NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, task.devId);
                // 4034 marks a disable-feature timeout, distinct from the 4032 returned for
                // disconnect and connect timeouts.
                return 4034;
            }
        }
        private void ConnectWaitOutTime(DevBaseEvent task)
        {
            Logger.Error("ScreenDealMsg ConnectWaitOutTime deal", "ConnectWaitOutTime");
            // Tells the UI of the failure and closes the animation for the device, as the other
            // timeout paths do.
            DealConnectFailed(task);
            NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, task.devId);
            // Published with code 4021 and the connect command. Start's filter keeps it from
            // reaching this class's disconnect and disable waiters.
            var temp = new DevControlResult(DevControlCmdW.DEV_CONTROL_CMD_CONNECT, 4021, DevFeatureW.DEV_BASE_INFO, FeatureStateW.FEATURE_STATE_IDLE, "");
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Publish(temp);
        }
        private int ConnectMaxTime(string devId)
        {
            // The limit is used directly as a WaitOne timeout in milliseconds.
            if (devId == null)
            {
                Logger.Error("ScreenDealMsg cannot use this time,devId is null", "ConnectMaxTime");
                return 0;
            }
            else
            {
                Logger.Debug("get connect max time, devId : " + devId + ".", "ConnectMaxTime");
            }
            // Looked up in the UI's planet list. A null id gives a limit of 0, and an unknown
            // device waits until a result arrives, as other device types do below.
            var dev = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (dev == null)
            {
                // Every id in the planet list is logged so a failed lookup can be compared against
                // them.
                foreach (PlanetVM tt in PlanetsSetVM.GetInstance().planetsDevList)
                {
                    Logger.Debug("devId : " + tt.superDevInfo.DevId + ".", "ConnectMaxTime");
                }

                Logger.Error("ScreenDealMsg cannot use this time, dev is null", "ConnectMaxTime");
                return int.MaxValue;
            }
            int retTime = 0;
            Logger.Warn("Connect process dev type:" + (int)dev.superDevInfo.DeviceType, "ConnectMaxTime");
            // Limits by device type: 45000 ms for pad and PC, 35000 for phone, 30000 for TV box
            // and 15000 for IoT.
            switch (dev.superDevInfo.DeviceType)
            {
                case DeviceTypeW.VIRTUAL_SCREEN_PAD:
                    {
                        retTime = 45000;
                        break;
                    }
                case DeviceTypeW.VIRTUAL_SCREEN_MOBILE_PHONE:
                    {
                        retTime = 35000;
                        break;
                    }
                case DeviceTypeW.VIRTUAL_SCREEN_TV_BOX:
                    {
                        retTime = 30000;
                        break;
                    }
                case DeviceTypeW.VIRTUAL_SCREEN_IOT:
                    {
                        retTime = 15000;
                        break;
                    }
                case DeviceTypeW.VIRTUAL_SCREEN_PC:
                    {
                        retTime = 45000;
                        break;
                    }
                default:
                    {
                        // Any other type gets int.MaxValue milliseconds, about 24.8 days.
                        retTime = int.MaxValue;
                        break;
                    }
            }
            Logger.Warn("Connect process wait time:" + retTime, "ConnectMaxTime");
            return retTime;
        }

        public List<string> CurConnDevList
        {
            get
            {
                List<string> retList = new List<string>();
                // Devices the UI shows as connected or in disable-mirroring state. Null ids are
                // skipped and empty ids are kept.
                List<PlanetVM> temp = PlanetsSetVM.GetInstance().planetsDevList.Where(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_CONNECTED ||
                p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_DISABLE_MIRRORING).ToList();
                for (int i = 0; i < temp.Count(); i++)
                {
                    var devId = temp[i].superDevInfo.DevId;
                    if (devId == null)
                    {
                        Logger.Error("SurperDevDataExchange CurConnDevList devId is null", "CurConnDevList");
                        continue;
                    }
                    retList.Add(devId);
                }
                Logger.Debug("SurperDevDataExchange CurConnDevList count:" + retList.Count, "CurConnDevList");
                return retList;
            }
        }

        public List<FeatureDevInfo> CurFeatureDevList
        {
            get
            {
                List<FeatureDevInfo> retList = new List<FeatureDevInfo>();
                // Selects the same devices as CurConnDevList but also skips empty ids. Each entry
                // pairs the id with its current feature in WORKING state, which is what
                // DisFeatureCurDevList sends when disabling.
                List<PlanetVM> temp = PlanetsSetVM.GetInstance().planetsDevList.Where(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_DISABLE_MIRRORING ||
                p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_CONNECTED).ToList();
                for (int i = 0; i < temp.Count(); i++)
                {
                    var devId = temp[i].superDevInfo.DevId;
                    if (devId == null || devId == string.Empty)
                    {
                        Logger.Error("SurperDevDataExchange curFeatureDevList devId is null", "CurFeatureDevList");
                        continue;
                    }
                    DevFeatureStateInfoW devFeatureStateInfoW = new DevFeatureStateInfoW(temp[i].superDevInfo.FeatureId, FeatureStateW.FEATURE_STATE_WORKING, "");
                    FeatureDevInfo featureDevInfo = new FeatureDevInfo(devId, temp[i].superDevInfo.FeatureId, devFeatureStateInfoW);
                    retList.Add(featureDevInfo);
                }
                Logger.Debug("SurperDevDataExchange curFeatureDevList count:" + retList.Count, "CurFeatureDevList");
                return retList;
            }
        }

        public List<FeatureDevInfo> CurDeliverFeatureDevList
        {
            get
            {
                List<FeatureDevInfo> retList = new List<FeatureDevInfo>();
                // Both conditions must hold: disable-mirroring state and IoT device type. These
                // are the conflicts for a HARMONY_DELIVER request.
                List<PlanetVM> temp = PlanetsSetVM.GetInstance().planetsDevList.Where(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_DISABLE_MIRRORING &&
                p.superDevInfo.DeviceType == DeviceTypeW.VIRTUAL_SCREEN_IOT).ToList();
                for (int i = 0; i < temp.Count(); i++)
                {
                    var devId = temp[i].superDevInfo.DevId;
                    if (devId == null)
                    {
                        Logger.Error("SurperDevDataExchange CurIoTFeatureDevList devId is null", "CurDeliverFeatureDevList");
                        continue;
                    }
                    DevFeatureStateInfoW devFeatureStateInfoW = new DevFeatureStateInfoW(temp[i].superDevInfo.FeatureId,
                        FeatureStateW.FEATURE_STATE_WORKING, "");
                    FeatureDevInfo featureDevInfo = new FeatureDevInfo(devId, temp[i].superDevInfo.FeatureId, devFeatureStateInfoW);
                    retList.Add(featureDevInfo);
                }
                Logger.Debug("SurperDevDataExchange CurIoTDevList count:" + retList.Count, "CurDeliverFeatureDevList");
                return retList;
            }
        }
        /// <summary>
        /// NoticeFirstClassAndPlanets
        /// </summary>
        /// <param name="animationType"></param>
        /// <param name="devId"></param>
        private void NoticeFirstClassAndPlanets(AnimationType animationType, string devId)
        {
            // A null id drops the animation request without publishing.
            if (devId == null)
            {
                Logger.Error("ScreenDealMsg NoticeFirstClassAndPlanets devId is null", "NoticeFirstClassAndPlanets");
                return;
            }
            SuperDevMsgInfo info = new SuperDevMsgInfo();
            info.animationType = animationType;
            info.devId = devId;
            // The UI receives the animation type and device id in one DEV_ANIMATION_CHANGE
            // message.
            info.superDevEventsType = SuperDevEventsType.DEV_ANIMATION_CHANGE;
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Publish(info);
        }
        private void NoticeFormStartAnimationTimer(string devId)
        {
        }

        #endregion
        #region dev control
        /// <summary>
        /// start find device
        /// </summary>
        public void StartFindDev(String findType)
        {
            Logger.Warn("Start find device " + findType, "StartFindDev");
            // The find type is passed to subscribers unchanged.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevFindSwitchEvent>().Publish(findType);
        }
        /// <summary>
        /// stop find device
        /// </summary>
        public void StopFindDev()
        {
            Logger.Warn("Stop find device.", "StopFindDev");
            // Stopping is signalled by publishing a null find type on the same event that
            // StartFindDev uses.
            string findType = null;
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevFindSwitchEvent>().Publish(findType);
        }
        /// <summary>
        /// 断开dev
        /// </summary>
        /// <param name="disConnDevId"></param>
        private void DisConnectDev(string disConnDevId)
        {
            if (disConnDevId == null)
            {
                Logger.Error("ScreenDealMsg Send DisConnectDev fail", "DisConnectDev");
                return;
            }
            // A disconnect carries no feature info. Its result comes back as a
            // DevControlResultEvent, which ReceiveDisConnectProcessMessage routes to a waiting
            // DisconnectCurDevList.
            var devControlInfo = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_DISCONNECT, disConnDevId, null);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlInfo);
        }
        /// <summary>
        /// 链接dev
        /// </summary>
        /// <param name="connDevId"></param>
        /// <returns></returns>
        private void ConnectDev(string connDevId)
        {
            if (connDevId == null)
            {
                Logger.Error("ScreenDealMsg Send ConnectDev fail", "ConnectDev");
                return;
            }
            // ConnectTask waits for the outcome on OnConnStateChanged, which ReceiveDevEvent
            // raises from connection-state events.
            var devControlInfo = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_CONNECT, connDevId, null);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlInfo);
        }
        /// <summary>
        /// 特性禁用
        /// </summary>
        /// <param name="devId"></param>
        /// <param name="devFeatureStateW"></param>
        private void DisableFeature(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == null || devFeatureStateInfoW == null)
            {
                Logger.Error("ScreenDealMsg DisableFeature devId is null", "DisableFeature");
                return;
            }
            // Its result comes back as a DevControlResultEvent routed to a waiting
            // DisFeatureCurDevList, when one is subscribed.
            var devControlInfo = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_DISABLE_FEATURE, devId, devFeatureStateInfoW);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlInfo);
        }
        /// <summary>
        /// 触发特性
        /// </summary>
        /// <param name="devId"></param>
        /// <param name="triggerTypeW"></param>
        private void EnableFeature(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == null || devFeatureStateInfoW == null)
            {
                Logger.Error("ScreenDealMsg EnableFeature devId is null", "EnableFeature");
                return;
            }
            // No waiter listens for this command's result here. The caller returns right after
            // publishing.
            var devControlInfo = new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_ENABLE_FEATURE, devId, devFeatureStateInfoW);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(devControlInfo);
        }
        /// <summary>
        /// 触发特性task
        /// </summary>
        /// <param name="task"></param>
        private void EnableFeatureTask(DevBaseEvent task, DevFeatureStateInfoW featureInfo)
        {
            // The animation notice is published before the feature command.
            Logger.Debug("ScreenDealMsg EnableFeatureTask ; FeatureId:" + featureInfo.GetDevFeature() + "; FeatureState:" +
                featureInfo.GetFeatureState() + "; ExtInfo:" + featureInfo.GetExtInfo(), "EnableFeatureTask");
            //start cast animation
            DealCastAnimation(task, featureInfo);
            //enable feature
            RunFeature(task, featureInfo);
        }
        /// <summary>
        /// 播放礼花雨动效
        /// </summary>
        /// <param name="task"></param>
        private void DealCastAnimation(DevBaseEvent task, DevFeatureStateInfoW featureInfo)
        {
            Logger.Debug("ScreenDealMsg DealCastAnimation featureInfo:" + task.devFeatureId, "DealCastAnimation");
            // Only these four features get an animation: opening-disable for disable-mirroring and
            // opening-enable for connected. The state comes from the original task, so a device
            // that had to be connected first gets no enabling animation here, only the connecting
            // one from ConnectTask.
            if (task.devFeatureId == DevFeatureW.MIRROR_INPUT || task.devFeatureId == DevFeatureW.WIRELESS_DISPLAY ||
                task.devFeatureId == DevFeatureW.CONNECT_DEVICE || task.devFeatureId == DevFeatureW.AIRSHARE_INPUT)
            {
                if (task.devState == DeviceStateW.DEVICE_DISABLE_MIRRORING)
                {
                    NoticeFirstClassAndPlanets(AnimationType.OPEN_DISABLING_ANIMATION, task.devId);
                }
                if (task.devState == DeviceStateW.DEVICE_CONNECTED)
                {
                    NoticeFirstClassAndPlanets(AnimationType.OPEN_ENABLING_ANIMATION, task.devId);
                }
            }
        }
        /// <summary>
        /// device process
        /// no need to process
        /// </summary>
        /// <param name="task"></param>
        /// <param name="featureInfo"></param>
        private void RunFeature(DevBaseEvent task, DevFeatureStateInfoW featureInfo)
        {
            // Disable-mirroring sends DisableFeature with the IDLE info built in
            // StartDevStateProcess. Any other state sends EnableFeature with WORKING info.
            if (task.devState == DeviceStateW.DEVICE_DISABLE_MIRRORING)
            {
                DisableFeature(task.devId, featureInfo);
            }
            else
            {
                EnableFeature(task.devId, featureInfo);
            }
        }
        /// <summary>
        /// 判定disconnect在连接状态
        /// </summary>
        /// <param name="devState"></param>
        /// <returns></returns>
        private bool IsDisconnectState(DeviceStateW devState)
        {
            if (devState == DeviceStateW.DEVICE_DISCONNECTED && devState == DeviceStateW.DEVICE_CONNECT_FAILED)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 链接task
        /// </summary>
        /// <param name="task"></param>
        /// <param name="connectType">connectType connect or miracast</param>
        /// <returns></returns>
        private int ConnectTask(DevBaseEvent task)
        {
            Logger.Debug("ScreenDealMsg ConnectTask", "ConnectTask");
            bool conncetFail = false;
            //notice first class start animation
            NoticeFirstClassAndPlanets(AnimationType.OPEN_CONNECTING_ANIMATION, task.devId);
            if (task.devState == DeviceStateW.DEVICE_CONNECTED)
            {
                // An already-connected device needs no connect, and the method reports success.
                return 0;
            }
            // Set by the handler when this device reports either connected or connect-failed.
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            //等待链接事件
            Action<DeviceStateW, string> waitConnTask = delegate (DeviceStateW state, string devId)
            {
                Logger.Debug("ScreenDealMsg Connect dev state: " + state, "ConnectTask");
                // Both the state and the id must match. Reports for other devices are ignored.
                if (state == DeviceStateW.DEVICE_CONNECTED && devId == task.devId)
                {
                    Logger.Debug("ScreenDealMsg devId:" + task.devId + "Finish Connect Process", "ConnectTask");
                    connEvt.Set();
                }
                if (state == DeviceStateW.DEVICE_CONNECT_FAILED && devId == task.devId)
                {
                    Logger.Warn("ScreenDealMsg close connEvt", "ConnectTask");
                    // The failure flag is set before Set, so the waiting thread reads it after it
                    // wakes.
                    conncetFail = true;
                    connEvt.Set();
                }
            };
            //执行连接task
            Singleton<SuperDevDataExchange>.GetInstance.OnConnStateChanged += waitConnTask;
            //Start connect dev
            ConnectDev(task.devId);
            //send start animation timeout task should be after connect dev
            NoticeFormStartAnimationTimer(task.devId);
            // The handler was subscribed before ConnectDev, so a quick reply is not lost. The
            // limit comes from ConnectMaxTime; for example, a phone waits up to 35000 ms, and a
            // null id gives 0, which only checks the handle without blocking.
            bool res = connEvt.WaitOne(ConnectMaxTime(task.devId));
            Singleton<SuperDevDataExchange>.GetInstance.OnConnStateChanged -= waitConnTask;
            // Assigning null removes every handler on OnConnStateChanged, including any added by
            // another ConnectTask that is still waiting.
            Singleton<SuperDevDataExchange>.GetInstance.OnConnStateChanged = null;
            // A timeout is checked first: it runs ConnectWaitOutTime and returns 4032. A reported
            // failure returns 10000, and a successful connect returns 0.
            if (!res)
            {
                Logger.Error("ScreenDealMsg Connect dev failed, time out", "ConnectTask");
                ConnectWaitOutTime(task);
                return 4032;
            }
            if (conncetFail)
            {
                Logger.Error("Connect process dev failed", "ConnectTask");
                return 10000;
            }
            Logger.Debug("ScreenDealMsg Connect dev finish", "ConnectTask");
            return 0;
        }

        /// <summary>
        /// 断开task
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private int DisconnectTask(DeviceStateW devState, string disConnDevId)
        {
            Logger.Debug("DisconnectTask", "DisconnectTask");
            if (IsDisconnectState(devState))
            {
                return 0;
            }
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            //notice first class start animation
            NoticeFirstClassAndPlanets(AnimationType.OPEN_DISABLING_ANIMATION, disConnDevId);
            DisConnectDev(disConnDevId);
            NoticeFormStartAnimationTimer(disConnDevId);
            if (IsDisconnectState(devState))
            {
                Logger.Debug("Dev has already disconnect", "DisconnectTask");
                NoticeFirstClassAndPlanets(AnimationType.CLOSE_ANIMATION, disConnDevId);
                return 0;
            }
            return 0;
        }
        #endregion

    }
}
