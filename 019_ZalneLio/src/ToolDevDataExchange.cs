/*
 * Keeps the program's record of discovered tool devices and relays device traffic between the
 * device layer and the view layer. Init subscribes four handlers to device notifications, each
 * filtered on a notification type, plus one handler for control requests coming from the view
 * side. The device handlers run under one lock. They keep toolDevList (one ToolDevVM per DevId)
 * and curConnDevList (ids of devices not disconnected) in step, then republish the notification on
 * a matching Common event. Control requests are checked for nulls and forwarded to the device
 * layer as a DevControlCmd. Nothing flows until Init has been called once.
 */
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ZalneLio
{
    /// <summary>
    /// 该工具模块层主要提供数据收发机制，保存所有的设备信息以及接收响应设备的状态处理；
    /// </summary>
    public class ToolDevDataExchange : BelvaRel.Util.Singleton<ToolDevDataExchange> 
    {
        /// <summary>
        /// Serializes the four device handlers, which all change toolDevList and curConnDevList;
        /// IsUpdateDeviceInfo takes no lock of its own and relies on being called inside
        /// RecvDevFindEvent's lock.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// 通知DataExchange连接的Devid保存到当前连接列表
        /// </summary>
        public List<string> curConnDevList = new List<string>();

        /// <summary>
        /// 保存所有发现的设备
        /// </summary>
        public List<ToolDevVM> toolDevList = new List<ToolDevVM>();


        /// <summary>
        /// 数据交互层初始化
        /// </summary>
        public void Init()
        {
            //此线程中处理DevFindedEvent事件，所有的发现设备由event的消息传出
            BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
                .Subscribe(RecvDevFindEvent, filter => filter.type == DevEventType.DEV_FINDED_EVENT);
            // Each DevNotifyEvent subscription filters on type, so a notification reaches only the
            // handler for its type; with Prism's default thread option the handlers run on the
            // publisher's thread, hence the lock in each.
            BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
               .Subscribe(RecvDevLostEvent, filter => filter.type == DevEventType.DEV_LOST_EVENT);
            BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
                .Subscribe(RecvDevStateChangedEvent, filter => filter.type == DevEventType.DEV_STATE_CHANGED_EVENT);
            BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>()
                .Subscribe(RecvDevFeatureStateChangedEvent, filter => filter.type == DevEventType.DEV_FEATURE_STATE_CHANGED_EVENT);
            // No filter here: every delivery request from the view side is passed to
            // ReceiveDeliveryProcessEvent.
            BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<Common.ToolDeliveryProcessEvent>()
                .Subscribe(ReceiveDeliveryProcessEvent);

        }
        /// <summary>
        /// 接收到ViewModel层传递的自定义交互消息，交由设备处理
        /// </summary>
        /// <param name="Param"></param>
        private void ReceiveDeliveryProcessEvent(Common.ToolDeliveryProcessParamEvent Param)
        {
         
            // A request missing either the device id or the feature info is dropped after logging,
            // and nothing is sent to the device layer.
            if (Param.devId == null)
            {
                Logger.Error("[ToolDevDataExchange]Receive DevId is null");
                return;
            }
            if (Param.devFeatureStateInfoW == null)
            {
                Logger.Error("[ToolDevDataExchange]Receive DevFeatureStateInfoW is null");
                return;
            }
            Logger.Debug("[ToolDevDataExchange]Receive DevControlCmdW: "
                + Param.controlCmd + " DevId: "
                + Param.devId + " FeatureId: " +
                Param.devFeatureStateInfoW.GetDevFeature() + " FeatureSatate: "
                + Param.devFeatureStateInfoW.GetFeatureState());

            //通过DataExchange中转向设备发送请求
            BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(new DevControlCmd(Param.controlCmd, Param.devId, Param.devFeatureStateInfoW));
        }


        #region 设备发现、离开、状态、功能状态改变等几处消息触发
        /// <summary>
        /// 发现设备
        /// </summary>
        /// <param name="info"></param>
        private void RecvDevFindEvent(DevBaseEvent info)
        {
            // Holding the lock makes the lookup-then-add below atomic, so two find events for one
            // id cannot both add a new entry.
            lock (locker)
            {
                // Find events carry the whole device object, while the lost and state handlers
                // work from devId alone.
                if (info.device == null)
                {
                    Logger.Error("[ToolDevDataExchange] RecvDevFindEvent mdcDeviceW is null");
                    return;
                }

                //先打印info
                Logger.Debug("[ToolDevDataExchange] devName: "
                    + info.device.GetDevBaseInfo().GetDevName()
                    + " devId: " + info.device.GetDevBaseInfo().GetDevId()
                    + " devType: " + info.device.GetDevBaseInfo().GetDevType()
                    + " devState: " + info.device.GetDevState() 
                    + " SupportFeatures: " + info.device.GetSupportFeatures().Count);

                //当找到设备（有可能之前已经添加）,由于可能重连，需要更新设备的信息+state
                if (IsUpdateDeviceInfo(info.device))
                {
                    // IsUpdateDeviceInfo has already refreshed the existing entry in place, so no
                    // second entry is added and the list keeps one entry per DevId.
                    Logger.Warn("[ToolDevDataExchange] Update current dev info.");
                    //更新一次信息后，则不需要重复添加已存在的设备
                }
                else
                {
                    //此为第一次添加的设备
                    ToolDevVM dev = new ToolDevVM(info.device);
                    // If the device reports disconnected, the new entry keeps an empty feature
                    // list and all-disabled feature map.
                    toolDevList.Add(dev);
                    Logger.Debug("[ToolDevDataExchange]Publish ToolDevFindEvent " 
                        + " ToolDevList Count :" 
                        + toolDevList.Count);

                }

                // The connected list holds the id exactly when the reported state is not
                // DISCONNECTED; for example, two CONNECTED finds for one id leave a single entry,
                // and a DISCONNECTED find removes it, or does nothing if it is absent.
                string foundDevId = info.device.GetDevBaseInfo().GetDevId();
                if (info.device.GetDevState() != DeviceStateW.STATE_DEV_DISCONNECTED)
                {
                    if (!curConnDevList.Contains(foundDevId))
                    {
                        curConnDevList.Add(foundDevId);
                    }
                }
                else
                {
                    curConnDevList.Remove(foundDevId);
                }

                // Published while the lock is held and after both lists are updated, so a
                // subscriber invoked synchronously sees the device already recorded.
                BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<Common.ToolDevFindEvent>().Publish(info);
            }
        }
        /// <summary>
        /// 离开设备
        /// </summary>
        /// <param name="info"></param>
        private void RecvDevLostEvent(DevBaseEvent info)
        {
            lock (locker)
            {
                if (info.devId == null)
                {
                    Logger.Error("[ToolDevDataExchange] RecvDevLostEvent devId is null");
                    return;
                }
                // A lost device leaves both lists entirely, not just the connected list.
                Logger.Debug("[ToolDevDataExchange] Lost Id:" + info.devId);

                //dev信息处理
                ToolDevVM dev = toolDevList.FirstOrDefault(p => p.DevId == info.devId);
                if (dev != null)
                {
                    Logger.Debug("[ToolDevDataExchange]Remove toolDevList dev");
                    toolDevList.Remove(dev);
                }
                //状态list的处理
                var connDev = curConnDevList.FirstOrDefault(p => p == info.devId);
                // FirstOrDefault over strings yields null when the id is absent, so this skips the
                // remove for ids that were never connected.
                if (connDev != null)
                {
                    Logger.Debug("[ToolDevDataExchange]Remove curConnDevList dev");
                    curConnDevList.Remove(connDev);

                }
                //消息发送
                BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<Common.ToolDevLostEvent>().Publish(info);

                Logger.Debug("[ToolDevDataExchange]Publish ToolDevLostEvent"
                        + " ToolDevList Count : " + toolDevList.Count
                        + " CurConnDevList Count : " + curConnDevList.Count);
            }

        }
        /// <summary>
        /// 设备状态改变，连接状态改变
        /// </summary>
        /// <param name="info"></param>
        private void RecvDevStateChangedEvent(DevBaseEvent info)
        {
            lock (locker)
            {
                if (info.devId == null)
                {
                    Logger.Error("[ToolDevDataExchange] RecvDevStateChangedEvent devId is null");
                    return;
                }
                Logger.Debug("[ToolDevDataExchange] connState Id:" + info.devId + "state :" +
                    info.devState);

                //dev状态处理
                ToolDevVM dev = toolDevList.FirstOrDefault(p => p.DevId == info.devId);
                // Unlike a lost event, a state change for an unknown id returns without publishing
                // anything.
                if (dev == null)
                {
                    Logger.Error("[ToolDevDataExchange] dev is null");
                    return;
                }
                // Only the connection state is refreshed; supported features and the feature map
                // keep their earlier values.
                dev.ConnectStatus = info.devState;
                //连接列表的处理
                var connDev = curConnDevList.FirstOrDefault(p => p == info.devId);
                //断开改为未连接
                if (connDev == null && info.devState != DeviceStateW.STATE_DEV_DISCONNECTED)
                {
                    if (!curConnDevList.Contains(dev.DevId))
                    {
                        curConnDevList.Add(dev.DevId);
                        Logger.Debug("[ToolDevDataExchange] curConnDevList count:" + curConnDevList.Count);
                    }

                }
                if (connDev != null && info.devState == DeviceStateW.STATE_DEV_DISCONNECTED)
                {
                    curConnDevList.Remove(connDev);
                }
                //消息发送
                BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<Common.ToolDevStateChangedvent>().Publish(info);
                Logger.Debug("[ToolDevDataExchange]Publish ToolDevStateChangedvent " 
                    + " ToolDevList Count : " + toolDevList.Count 
                    + " CurConnDevList Count : " + curConnDevList.Count);
            }
        }
        /// <summary>
        /// 设备功能状态改变，功能更新
        /// </summary>
        /// <param name="info"></param>
        private void RecvDevFeatureStateChangedEvent(DevBaseEvent info)
        {
            lock (locker)
            {
                if (info.devId == null)
                {
                    Logger.Error("[ToolDevDataExchange]devId is null");
                    return;
                }
                Logger.Debug("[ToolDevDataExchange]devId Id:" + info.devId
                       + "feture Id:" + info.devFeatureStateInfo.GetDevFeature()
                       + "feature state:" + info.devFeatureStateInfo.GetFeatureState());

                //设备是否存在
                ToolDevVM dev = toolDevList.FirstOrDefault(p => p.DevId == info.devId);
                // An unknown device ends handling here, so no feature event is published for it.
                if (dev == null)
                {
                    Logger.Error("[ToolDevDataExchange]currentDev is null");
                    return;
                }

                //第一步：更新当前设备的Feature info map
                if (info.devFeatureStateInfo.GetFeatureState() != FeatureStateW.STATE_FEATURE_REMOVED)
                {
                    // Known features are overwritten and unseen ones added, so the map can grow
                    // beyond the keys it was seeded with.
                    if (dev.FeatureInfoMap.Keys.Contains(info.devFeatureStateInfo.GetDevFeature()))
                    {
                        dev.FeatureInfoMap[info.devFeatureStateInfo.GetDevFeature()] = info.devFeatureStateInfo.GetFeatureState();
                    }
                    else
                    {
                        // 如果该功能不存在，则添加新项
                        dev.FeatureInfoMap.Add(info.devFeatureStateInfo.GetDevFeature(), info.devFeatureStateInfo.GetFeatureState());
                    }

                }

                //第二步：发布功能状态变化消息，UI界面可根据此处的state进行更新
                BelvaRel.Util.Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<Common.ToolDevFeatureStateEvent>().Publish(info);
                Logger.Warn("[ToolDevDataExchange]Publish DevFeatureStateChangedEvent");

            }
        }
        /// <summary>
        /// Returns true when an entry with the device's id already exists and has been refreshed
        /// from the device; returns false for a null device or an unknown id, which tells the
        /// caller to create a new entry.
        /// </summary>
        private bool IsUpdateDeviceInfo(MdcDeviceW mdcDeviceW)
        {
            if (mdcDeviceW == null)
            {
                Logger.Error("[ToolDevDataExchange] IsUpdateDeviceInfo mdcDeviceW is null");
                return false;
            }

            //先打印info
            Logger.Debug("[ToolDevDataExchange]IsUpdateDeviceInfo devName:" + mdcDeviceW.GetDevBaseInfo().GetDevName()
                    + " devId:" + mdcDeviceW.GetDevBaseInfo().GetDevId()
                    + "devType: " + mdcDeviceW.GetDevBaseInfo().GetDevType());


            //判断list中是否存在
            ToolDevVM currenDev = toolDevList.FirstOrDefault(p => p.DevId == mdcDeviceW.GetDevBaseInfo().GetDevId());
            // Matching is by DevId only, so a rediscovered device with a new name or type still
            // updates the same entry.
            if (currenDev == null)
            {
                //list中不存在，不需要更新，需新加入
                Logger.Debug("[ToolDevDataExchange] find dev is not in planetsDevList");
                return false;
            }
            //list中存在值，需要更新最新状态
            currenDev.SetToolDevVM(mdcDeviceW);

            return true;
        }
        #endregion
    }
}
