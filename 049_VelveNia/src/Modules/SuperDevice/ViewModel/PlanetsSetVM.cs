/*
 * Receives super-device messages from the event aggregator, queues them, and handles them one at a
 * time on a background consumer thread. Each message becomes a change to PlanetVM entries or a
 * PlanetsVMEvent command published to the planets view. ReceiveSuperDevMsgChangeEvent pushes onto
 * a static queue guarded by listObj. ThreadWork pops each message and routes it through DealInfo
 * by event type. Most list and view work is posted to the planetsWindows dispatcher. For find,
 * lost and state-change messages the consumer thread then blocks on a wait handle until a
 * completion callback fires or a timeout passes. Init must run before messages can be queued, and
 * handlers dereference planetsWindows, so SetParent has to supply it first.
 */
using HwMdcClientW;
using VelveNia.Core;
using VelveNia.Util;
using VelveNia.Views.PlanetsControls;
using BelvaRel.Util;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace VelveNia.Modules.SuperDevice.ViewModel
{
    /// <summary>
    /// Holds the device view state shared by the whole process. The single instance is created
    /// statically and handed out by GetInstance.
    /// </summary>
    public class PlanetsSetVM
    {
        /// <summary>
        /// Created at type initialization without calling Init. The queue therefore stays null
        /// until Init runs, and until then PushInfo drops messages and PopInfo returns null.
        /// </summary>
        static PlanetsSetVM instance = new PlanetsSetVM();

        /// <summary>
        /// The view whose Dispatcher runs the list and display updates. It is assigned through
        /// SetParent.
        /// </summary>
        public PlanetsView planetsWindows;

        /// <summary>
        /// Backing field for WaiteProcess. Setting it only logs and stores the value.
        /// </summary>
        private bool waiteProcess = false;
        /// <summary>
        /// Raised with true to end a device-find wait. ReceiveDevFind attaches a temporary handler
        /// for each message, and SetWaitProcess lets outside code raise it.
        /// </summary>
        public event Action<bool> onWaiteProcessChanged;

        /// <summary>
        /// Ends a device-lost wait when raised with true. In this file only SetWaitLostChanged
        /// raises it, so ReceiveDevLost otherwise waits out its full 4 s.
        /// </summary>
        public event Action<bool> onWaitLostChanged;

        /// <summary>
        /// Raised with true from the dispatcher callback of ReceiveDevStatecChange, once
        /// ConnectStatus has been written.
        /// </summary>
        public event Action<bool> onWaitDevStateChanged;

        /// <summary>
        /// Devices known to the view, searched by superDevInfo.DevId in every handler.
        /// FirstOrDefault is used, so if ids repeat the first match wins.
        /// </summary>
        public List<PlanetVM> planetsDevList = new List<PlanetVM>();
        /// <summary>
        /// Lock for planetsUpdateList. It is also the monitor that PushInfo pulses to wake a
        /// consumer waiting in PopInfo.
        /// </summary>
        static object listObj = new object();

        /// <summary>
        /// FIFO of pending messages. It is created by Init and static, so it is shared by every
        /// instance.
        /// </summary>
        private static Queue<SuperDevMsgInfo> planetsUpdateList;

        public void Init()
        {
            // The queue is created before the thread starts and before the subscription, so
            // neither PopInfo nor PushInfo finds it null.
            planetsUpdateList = new Queue<SuperDevMsgInfo>();
            Thread consumerThread = new Thread(ThreadWork);
            // A background thread, so the endless consumer loop does not keep the process alive on
            // exit.
            consumerThread.IsBackground = true;
            consumerThread.Start();
            // Subscribing last means messages only start arriving once the queue and consumer
            // exist.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.
                GetEvent<SuperDevMsgChangeEvent>().Subscribe(ReceiveSuperDevMsgChangeEvent);
        }
        /// <summary>
        /// Runs on the thread that publishes the event. A null message is dropped; anything else is
        /// only enqueued, so the publisher returns without waiting on UI work or the consumer's
        /// timeouts.
        /// </summary>
        private void ReceiveSuperDevMsgChangeEvent(SuperDevMsgInfo superDevMsgInfo)
        {
            if (superDevMsgInfo == null)
            {
                Logger.Error("PlanetsSetVM Rev superDevMsgInfo is null");
                return;
            }
            Logger.Debug("PlanetsSetVM Rev superDevMsgInfo");
            PushInfo(superDevMsgInfo);
        }

        /// <summary>
        /// Called on the consumer thread. It drops null and NONE messages and passes each event
        /// type the fields it needs. The find, lost and state-change branches block this thread for
        /// up to 2000, 4000 and 500 ms respectively.
        /// </summary>
        public void DealInfo(SuperDevMsgInfo superDevMsgInfo)
        {
            if ((superDevMsgInfo == null) || (superDevMsgInfo.superDevEventsType == SuperDevEventsType.NONE))
            {
                Logger.Error("DealInfo start is fail");
                return;
            }
            Logger.Debug("PlanetsSetVM DealInfo event type:" + superDevMsgInfo.superDevEventsType);
            switch (superDevMsgInfo.superDevEventsType)
            {
                //发现设备
                case SuperDevEventsType.DEV_FIND:
                    DealDevFind(superDevMsgInfo.isTrust, superDevMsgInfo.mdcDevice);
                    break;
                //设备丢失
                case SuperDevEventsType.DEV_LOST:
                    DealDevLost(superDevMsgInfo.devId);
                    break;
                //设备连接状态改变
                case SuperDevEventsType.DEV_STATE_CHANGE:
                    DealDevStatecChange(superDevMsgInfo.devId, superDevMsgInfo.devState);
                    break;
                //设备连接失败
                case SuperDevEventsType.DEV_CONNECT_FAIL:
                    DealDevConnFail(superDevMsgInfo.devId);
                    break;
                //功能状态改变
                case SuperDevEventsType.DEV_FEATURE_CAHNGE:
                    DealFeatureChange(superDevMsgInfo.devId, superDevMsgInfo.devFeatureStateInfoW);
                    break;
                //UI动画改变
                case SuperDevEventsType.DEV_ANIMATION_CHANGE:
                    DealAnimationChange(superDevMsgInfo.devId, superDevMsgInfo.animationType);
                    break;
                default:
                    Logger.Error("subscribeType is null");
                    break;
            }
        }

        /// <summary>
        /// Filters a missing device before ReceiveDevFind; a non-null device is passed on with its
        /// trust flag.
        /// </summary>
        private void DealDevFind(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM dealInfo devFind is null");
            }
            else
            {
                ReceiveDevFind(isTrust, mdcDevice);
            }
        }
        /// <summary>
        /// These Deal guards compare devId only against the empty string. A null id passes through,
        /// and the Receive methods check for null themselves.
        /// </summary>
        void DealDevLost(string devId)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo devLost is null");
            }
            else
            {
                ReceiveDevLost(devId);
            }
        }
        /// <summary>
        /// Passes the new connection state on for non-empty ids.
        /// </summary>
        void DealDevStatecChange(string devId, DeviceStateW devState)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo devConnStatus is null");
            }
            else
            {
                ReceiveDevStatecChange(devId, devState);
            }
        }
        /// <summary>
        /// Forwards a connection failure for non-empty ids.
        /// </summary>
        void DealDevConnFail(string devId)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo connect fail is null");
            }
            else
            {
                ReceiveDevConnFail(devId);
            }
        }

        /// <summary>
        /// Requires both a non-empty id and feature info, because ReceiveDevFeatureChange reads the
        /// info without checking it.
        /// </summary>
        void DealFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == string.Empty || devFeatureStateInfoW == null)
            {
                Logger.Error("PlanetsSetVM dealInfo feature fail is null");
            }
            else
            {
                ReceiveDevFeatureChange(devId, devFeatureStateInfoW);
            }
        }

        /// <summary>
        /// Forwards the animation type for non-empty ids.
        /// </summary>
        void DealAnimationChange(string devId, AnimationType animationType)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo animation change is null");
            }
            else
            {
                ReceiveAnimationChange(devId, animationType);
            }
        }




        //消息队列
        public void ThreadWork()
        {
            // Never returns; the thread ends only with the process. A null from PopInfo is logged
            // and the loop continues at once, skipping the pause below.
            while (true)
            {
                SuperDevMsgInfo superDevMsgInfo = PopInfo();
                if (superDevMsgInfo == null)
                {
                    Logger.Error("PlanetsSetVM ThreadWork superDevMsgInfo is null");
                    continue;
                }
                Logger.Debug("PlanetsSetVM Start Task");
                DealInfo(superDevMsgInfo);
                Logger.Debug("PlanetsSetVM end Task");
                // Pauses 100 ms after each handled message. Handling is therefore capped at
                // roughly ten messages per second, plus any handler waits.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Takes listObj, dequeues the head if the queue has one, and otherwise waits for PushInfo.
        /// The finally block releases the lock even if Dequeue throws.
        /// </summary>
        public SuperDevMsgInfo PopInfo()//出队
        {
            if (planetsUpdateList == null)
            {
                Logger.Error("PlanetsSetVM planetsUpdateList is null");
                return null;
            }
            Monitor.Enter(listObj);
            SuperDevMsgInfo superDevMsgInfo = null;
            try
            {
                Logger.Debug(string.Format("PlanetsSetVM planetsUpdateList Count:{0}", planetsUpdateList.Count));
                if (planetsUpdateList.Count > 0)
                {
                    superDevMsgInfo = planetsUpdateList.Dequeue();
                }
                else
                {
                    Logger.Debug("PlanetsSetVM planetsUpdateList Count is null, wait listObj");
                    // Wait gives up listObj so PushInfo can enter and enqueue. It returns holding
                    // the lock again after a Pulse, and the dequeue below then takes the new item.
                    Monitor.Wait(listObj);
                    Logger.Debug("PlanetsSetVM planetsUpdateList Count is null wait end");
                    superDevMsgInfo = planetsUpdateList.Dequeue();
                }
            }
            finally
            {
                Monitor.Exit(listObj);
            }
            return superDevMsgInfo;
        }

        //入队
        public void PushInfo(SuperDevMsgInfo superDevMsgInfo)
        {
            // Before Init the message is dropped with an error log.
            if (planetsUpdateList == null)
            {
                Logger.Error("PlanetsSetVM planetsUpdateList is null");
                return;
            }
            // Enqueue and Pulse both happen under the lock. A consumer blocked in PopInfo
            // therefore wakes only once the item is in the queue. Pulse wakes at most one waiter.
            Monitor.Enter(listObj);
            Logger.Debug("PlanetsSetVM planetsUpdateList is Push start");
            SuperDevMsgInfo dataEntity = superDevMsgInfo;
            planetsUpdateList.Enqueue(dataEntity);
            Logger.Debug("PlanetsSetVM planetsUpdateList Push end");
            Monitor.Pulse(listObj);
            Monitor.Exit(listObj);
        }

        /// <summary>
        /// Posts UpdateDeviceList to the dispatcher, then blocks the consumer thread for up to 2 s
        /// on an auto-reset handle. A temporary onWaiteProcessChanged handler releases the handle
        /// on true. While attached, any true raise releases it, including SetWaitProcess(true) from
        /// elsewhere. For a device already in the list the callback raises true itself. A new
        /// device makes UpdateDeviceList return false, so the wait runs the full 2 s unless someone
        /// else raises true.
        /// </summary>
        private void ReceiveDevFind(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFindEvent mdcDeviceW is null");
                return;
            }
            Logger.Debug("PlanetsSetVM devName:" + mdcDevice.GetDevBaseInfo().GetDevName() + " devId:" + mdcDevice.GetDevBaseInfo().GetDevId() + "devType: "+ mdcDevice.GetDevBaseInfo().GetDevType() + "isTrust:" + isTrust);
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            // Ignores false, so only a true raise ends the wait early.
            Action<bool> onWaiteProcessChanged = (bool waitAddFinish) =>
            {
                Logger.Debug("PlanetsSetVM Connect dev state: " + waitAddFinish.ToString());
                if (waitAddFinish)
                {
                    Logger.Debug("PlanetsSetVM Add Dev is finish");
                    connEvt.Set();
                }
            };
            this.onWaiteProcessChanged += onWaiteProcessChanged;
            planetsWindows.Dispatcher.InvokeAsync(() =>
            {
                bool waitUpdate = UpdateDeviceList(isTrust, mdcDevice);
                if (waitUpdate)
                {
                    Logger.Debug("PlanetsSetVM waitUpdate:" + waitUpdate);
                    this.onWaiteProcessChanged?.Invoke(true);
                }
            });
            // The WaitOne result is ignored. After a timeout the posted dispatcher work may still
            // be pending and will run later.
            connEvt.WaitOne(2000);
            // Detaching stops later raises from setting this handle, which is no longer waited on.
            this.onWaiteProcessChanged -= onWaiteProcessChanged;
            Logger.Debug("PlanetsSetVM Finish devFind");
        }
        /// <summary>
        /// Runs on the dispatcher. Returns true when the id is already listed, whether or not its
        /// info changed. Otherwise it builds a PlanetVM and asks DevDisplayView to show it as a new
        /// planet, and returns false even when that succeeds.
        /// </summary>
        private bool UpdateDeviceList(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFindEvent mdcDeviceW is null");
                return false;
            }
            else if(IsUpdateDeviceInfo(isTrust, mdcDevice))
            {
                Logger.Warn("PlanetsSetVM Update current dev info.");
                return true;
            }
            else
            {
                PlanetVM planetVM = AddToPlanetsDevList(isTrust, mdcDevice);
                if(planetVM == null)
                {
                    Logger.Error("PlanetsSetVM Add Planets is null");
                    return false;
                }
                DevDisplayView(planetVM, ControlViewCommand.ADD_NEW_PLANET);
                return false;
            }
        }

        /// <summary>
        /// Same wait pattern as ReceiveDevFind with a 4 s limit. The dispatcher callback only
        /// deletes and never raises onWaitLostChanged, so the thread is released by
        /// SetWaitLostChanged(true) or the timeout.
        /// </summary>
        private void ReceiveDevLost(string devLostId)
        {
            if (devLostId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFindEvent mdcDeviceW is null");
                return;
            }
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            Action<bool> onWaitLostChanged = (bool waitLostFinish) =>
            {
                Logger.Debug("PlanetsSetVM Connect dev state: " + waitLostFinish.ToString());
                if (waitLostFinish)
                {
                    Logger.Debug("PlanetsSetVM Add Dev is finish");
                    connEvt.Set();
                }
            };
            this.onWaitLostChanged += onWaitLostChanged;
            planetsWindows.Dispatcher.InvokeAsync(() =>
            {
                Logger.Debug("PlanetsSetVM devLostId:" + devLostId);
                DeleteFromPlanetsDevList(devLostId);
            });
            connEvt.WaitOne(4000);
            this.onWaitLostChanged -= onWaitLostChanged;
            Logger.Debug("PlanetsSetVM Finish devLost");
        }

        /// <summary>
        /// Waits at most 500 ms. Only trusted entries match the id. When none matches, the callback
        /// returns without raising, and the thread waits the full 500 ms.
        /// </summary>
        private void ReceiveDevStatecChange(string devId, DeviceStateW devState)
        {            
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevConnStateChangedEvent devId is null");
                return;
            }
            Logger.Debug("PlanetsSetVM connState Id:" + devId + " Receive devState:" + devState);
            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            Action<bool> onWaitDevStateChanged = (bool waitDevStateChangeFinish) =>
            {
                Logger.Debug("PlanetsSetVM Connect dev state: " + waitDevStateChangeFinish.ToString());
                if(waitDevStateChangeFinish)
                {
                    Logger.Debug("PlanetsSetVM Add Dev is finish");
                    connEvt.Set();
                }
            };
            this.onWaitDevStateChanged += onWaitDevStateChanged;

            planetsWindows.Dispatcher.InvokeAsync(() =>
            {
                PlanetVM currentDev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId
                && p.superDevInfo.IsTrust == true);
                if (currentDev == null)
                {
                    Logger.Error("PlanetsSetVM ReceiveDevConnStateIsDisplayEvent currentDev is null");
                    return;
                }
                // The status is written on the dispatcher thread before completion is raised. The
                // consumer therefore resumes only after the new value is visible to the view.
                currentDev.superDevInfo.ConnectStatus = devState;
                this.onWaitDevStateChanged?.Invoke(true);
            });
            connEvt.WaitOne(500);
            this.onWaitDevStateChanged -= onWaitDevStateChanged;
            Logger.Debug("PlanetsSetVM Finish devLost");
        }

        /// <summary>
        /// Posts to the dispatcher and returns at once without waiting. The name update and the
        /// failure notice are checked independently, so one message can do both.
        /// </summary>
        private void ReceiveDevFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFeatureStateIsDisplayEvent devId is null");
                return;
            }
            planetsWindows.Dispatcher.InvokeAsync(() =>
            {
                PlanetVM currentDev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
                if (currentDev == null)
                {
                    Logger.Error("PlanetsSetVM FeatureState dev is null");
                    return;
                }
                if (devFeatureStateInfoW.GetDevFeature() == DevFeatureW.DEV_NAME)
                {
                    Logger.Debug("PlanetsSetVM old DevName is :" + currentDev.superDevInfo.DeviceName + " New Name is:" + devFeatureStateInfoW.GetExtInfo());
                    string devName = devFeatureStateInfoW.GetExtInfo();
                    // When the text contains name=, the first five characters (the length of that
                    // prefix) are cut. For example, name=Lab becomes Lab.
                    if (devName.Contains("name="))
                    {
                        devName = devName.Remove(0, 5);
                    }                    
                    currentDev.superDevInfo.DeviceName = devName;
                }
                if (devFeatureStateInfoW.GetFeatureState() == FeatureStateW.FEATURE_FAIL)
                {
                    Logger.Error("PlanetsSetVM Receive feature Fail message");
                    FailMsgNoticeView(devId, FailType.FEATURE_FAIL);
                }
            });
        }

        /// <summary>
        /// Posts the failure notice to the dispatcher and returns without waiting.
        /// </summary>
        private void ReceiveDevConnFail(string devId)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevConnectFailedIsDisplayEvent devId is null");
                return;
            }
            planetsWindows.Dispatcher.InvokeAsync(() =>
            {
                Logger.Error("PlanetsSetVM Receive Connect Fail message");
                FailMsgNoticeView(devId, FailType.CONNECT_FAIL);
            });
        }

        /// <summary>
        /// Unlike the other handlers, builds and publishes an UPDATE_ANIMATION command straight
        /// from the consumer thread, not through the dispatcher.
        /// </summary>
        private void ReceiveAnimationChange(string devId, AnimationType animationType)
        {
            Logger.Debug("PlanetsSetVM ReceiveAnimationChangeEvent start type:" + animationType);
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM animationChangeInfo devId is null");
                return;
            }
            PlanetVM currentDev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM animationChangeInfo devId not in the list");
            }
            Logger.Debug("PlanetsSetVM controlPlanetsView animationType is:" + animationType);
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.UPDATE_ANIMATION;
            controlPlanetsView.planetVM = currentDev;
            controlPlanetsView.animationType = animationType;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }


        /// <summary>
        /// Looks up the device by id, then turns CONNECT_FAIL or FEATURE_FAIL into an
        /// ERROR_CHANGE_RADIUS command through NoticeFormChangeRadius. Any other fail type is only
        /// logged.
        /// </summary>
        private void FailMsgNoticeView(string devId, FailType failType)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM FailMsgNoticeView devId is null");
                return;
            }
            PlanetVM currentDev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM ConnectFail DevState dev is null");
                return;
            }
            Logger.Error("PlanetsSetVM Receive Connect Fail message:" + (int)currentDev.superDevInfo.ConnectStatus);
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            if (failType == FailType.CONNECT_FAIL)
            {
                controlPlanetsView.failType = FailType.CONNECT_FAIL;
                Logger.Warn("PlanetsSetVM Failed Status:" + (int)currentDev.superDevInfo.ConnectStatus);
                NoticeFormChangeRadius(FailType.CONNECT_FAIL, currentDev);
            }
            else if (failType == FailType.FEATURE_FAIL)
            {
                controlPlanetsView.failType = FailType.FEATURE_FAIL;
                Logger.Warn("PlanetsSetVM Failed enabling to connected Status: " + (int)currentDev.superDevInfo.ConnectStatus);
                NoticeFormChangeRadius(FailType.FEATURE_FAIL, currentDev);
            }
            else
            {
                Logger.Error("PlanetsSetVM FailMsgNoticeView failType is none");
            }
        }

        /// <summary>
        /// Builds and publishes the ERROR_CHANGE_RADIUS command. tipText defaults to empty; only
        /// SendErrorCodeTextInfo passes text.
        /// </summary>
        private void NoticeFormChangeRadius(FailType failType, PlanetVM dev, string tipText = "")
        {
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.ERROR_CHANGE_RADIUS;
            controlPlanetsView.failType = failType;
            controlPlanetsView.planetVM = dev;
            controlPlanetsView.tipText = tipText;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }

        /// <summary>
        /// Public entry that shows an error-code tip for a listed device. It reads planetsDevList
        /// on the caller's thread and does nothing when the id is null or unknown.
        /// </summary>
        public void SendErrorCodeTextInfo(string devId, string tipText)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ErrorCodeTextInfo devId is null");
                return;
            }
            PlanetVM dev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (dev == null)
            {
                Logger.Error("PlanetsSetVM ErrorCodeTextInfo cannot find this devId");
                return;
            }
            NoticeFormChangeRadius(FailType.ERROR_CODE_FAIL, dev, tipText);
        }

        /// <summary>
        /// Returns false only for a null device or an id not yet in the list, which tells
        /// UpdateDeviceList to add it. Otherwise it returns true. If CheckDevInfo found
        /// differences, it first refreshes the stored info with SetPlanetInfo and re-evaluates
        /// visibility.
        /// </summary>
        private bool IsUpdateDeviceInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM IsUpdateDeviceInfo devInfo is null");
                return false;
            }
            PlanetVM planetVM = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == mdcDevice.GetDevBaseInfo().GetDevId());
            if (planetVM == null)
            {
                Logger.Debug("PlanetsSetVM find dev is not in planetsDevList devId:" + mdcDevice.GetDevBaseInfo().GetDevId());
                return false;
            }
            if (CheckDevInfo(planetVM, mdcDevice, isTrust))
            {
                return true;
            }
            else
            {
                planetVM.superDevInfo.SetPlanetInfo(isTrust, mdcDevice);
                CheckDevVisibilityStatus(planetVM.superDevInfo.DevId);
                return true;
            }
        }

        /// <summary>
        /// Counts differences in type, name, trust and support for the stored FeatureId, and
        /// returns true only when the count is 0. Example: name changed and trust went from false
        /// to true gives count 2, so it returns false and the caller refreshes. Null inputs return
        /// true, which makes the caller skip the update.
        /// </summary>
        private bool CheckDevInfo(PlanetVM planetVM, MdcDeviceW mdcDevice, bool isTrust)
        {
            if (planetVM == null || mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM planetVM or mdcDevice is null");
                return true;
            }
            int count = 0;
            if (planetVM.superDevInfo.DeviceType != mdcDevice.GetDevBaseInfo().GetDevType())
            {
                Logger.Warn("PlanetsSetVM Type change");
                count += 1;
            }
            if (planetVM.superDevInfo.DeviceName != mdcDevice.GetDevBaseInfo().GetDevName())
            {
                Logger.Warn("PlanetsSetVM Name change");
                count += 1;
            }
            if (planetVM.superDevInfo.IsTrust != isTrust)
            {
                Logger.Warn("PlanetsSetVM Trust change");
                count += 1;
            }
            bool isSupportFeature = false;
            // Support means the device's current feature list contains the FeatureId already
            // stored on the entry.
            if (mdcDevice.GetSupportFeatures().Contains(planetVM.superDevInfo.FeatureId))
            {
                isSupportFeature = true;
            }
            if (planetVM.superDevInfo.IsSupportFeature != isSupportFeature)
            {
                Logger.Warn("PlanetsSetVM SupportFeature change");
                count += 1;
            }
            Logger.Warn("PlanetsSetVM not Same Info Num:" + count);
            if (count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reconciles display with trust. A trusted entry not shown is added as an old planet; a
        /// shown entry that is no longer trusted is removed. Trusted and shown, or untrusted and
        /// hidden, are left alone.
        /// </summary>
        private void CheckDevVisibilityStatus(string devId)
        {
            if (devId == string.Empty || devId == null)
            {
                Logger.Error("PlanetsSetVM CheckDevVisibilityStatus devId is null");
                return;
            }
            else
            {
                PlanetVM currentDev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
                if (currentDev == null)
                {
                    Logger.Error("planetsSetVM currentDev is null");
                    return;
                }
                if (currentDev.superDevInfo.IsTrust == true && currentDev.superDevInfo.Location == false)
                {
                    DevDisplayView(currentDev, ControlViewCommand.ADD_OLD_PLANET);
                }
                else if (currentDev.superDevInfo.IsTrust == false && currentDev.superDevInfo.Location == true)
                {
                    DevCancelDisplayView(currentDev);
                }
            }
        }

        /// <summary>
        /// Guards run in order: null, the eight-shown cap, untrusted, already shown. On success
        /// Location is set before publishing, so a repeat call for the same entry is refused. Every
        /// path returns false.
        /// </summary>
        private bool DevDisplayView(PlanetVM currentDev, ControlViewCommand controlViewCommand)
        {
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DevDisplayView currentDev is null");
                return false;
            }
            // With eight entries already shown, a further trusted device is refused and keeps
            // Location false. A later CheckDevVisibilityStatus can then add it once a slot frees.
            if (!CheckListCount())
            {
                Logger.Error("PlanetsSetVM DevDisplayView list count is max");
                return false;
            }
            if (currentDev.superDevInfo.IsTrust == false)
            {
                Logger.Error("PlanetsSetVM DevDisplayView isdisplay" + currentDev.superDevInfo.IsTrust);
                return false;
            }
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();

            if (currentDev.superDevInfo.Location == true)
            {
                Logger.Debug("PlanetsSetVM UpdateName location is:" + currentDev.superDevInfo.Location);
                return false;
            }
            Logger.Debug("PlanetsSetVM AddPlanets controlViewCommand:" + controlViewCommand + "DevId:" + currentDev.superDevInfo.DevId);
            currentDev.superDevInfo.Location = true;
            controlPlanetsView.controlViewCommand = controlViewCommand;
            controlPlanetsView.planetVM = currentDev;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
            return false;
        }

        private void DevCancelDisplayView(PlanetVM currentDev)
        {
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DevUnDisplayView currentDev is null");
                return;
            }
            // Clearing Location before publishing frees a slot in CheckListCount for the next
            // device.
            currentDev.superDevInfo.Location = false;
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.DELETE_PLANET;
            controlPlanetsView.planetVM = currentDev;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }

        /// <summary>
        /// Counts entries with Location true. Seven gives true and eight gives false, so at most
        /// eight planets are shown at once.
        /// </summary>
        public bool CheckListCount()
        {
            List<PlanetVM> workList =
                         planetsDevList.FindAll(p => p.superDevInfo.Location == true);
            if (workList.Count >= 8)
            {
                Logger.Error("PlanetsSetVM CheckListCount count is max");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds and returns a new PlanetVM from the device. planetsDevList is left unchanged by
        /// this method.
        /// </summary>
        public PlanetVM AddToPlanetsDevList(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null )
            {
                Logger.Warn("PlanetsSetVM data is null");
                return null;
            }
            Logger.Debug("PlanetsSetVM AddToNewDataList Add Dev id:" + mdcDevice.GetDevBaseInfo().GetDevId());
            PlanetVM planetVM = new PlanetVM(isTrust, mdcDevice);
            return planetVM;
        }

        /// <summary>
        /// Hides only entries that are both trusted and shown. Such an entry stays in
        /// planetsDevList with Location false, and any other entry is only logged.
        /// </summary>
        public void DeleteFromPlanetsDevList(string devId)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM DeleteFromPlanetsDevList devId is null");
                return;
            }
            Logger.Debug("PlanetsSetVM DeleteFromPlanetsDevList delete Dev id:" + devId);
            PlanetVM currentDev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DeleteFromPlanetsDevList currentDev is null");
                return;
            }
            //Process delete
            if (currentDev.superDevInfo.IsTrust == true && currentDev.superDevInfo.Location == true)
            {
                Logger.Debug("PlanetsSetVM DeleteFromPlanetsDevList currentDev is Location");
                DevCancelDisplayView(currentDev);
                return;
            }
            Logger.Debug("PlanetsSetVM current delete dev isTrust or locationg is false");


        }

        /// <summary>
        /// Public entry that publishes a STATUE_CHANGE command with the trend for a trusted listed
        /// device. A null id or a NONE trend is rejected before the lookup.
        /// </summary>
        public void DevStatusChanged(string devId, AnimationTrend trend)
        {
            if (devId == null || trend == AnimationTrend.AnimationTrend_NONE)
            {
                Logger.Error("PlanetsSetVM DevStatusChanged devId is null");
                return;
            }
            Logger.Debug("PlanetsSetVM DevStatusChanged Dev id:" + devId);
            PlanetVM currentDev = planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId && p.superDevInfo.IsTrust == true);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DevStatusChanged currentDev is null");
                return;
            }
            //Process changing
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.STATUE_CHANGE;
            controlPlanetsView.planetVM = currentDev;
            controlPlanetsView.trend = trend;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }

        public static PlanetsSetVM GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// A null view is logged but still stored, so later handlers will dereference it.
        /// </summary>
        public void SetParent(PlanetsView value)
        {
            if (value == null)
            {
                Logger.Error("PlanetsSetVM Parent is null");
            }
            this.planetsWindows = value;
        }

        /// <summary>
        /// Reads the pending message count under the same lock that PushInfo and PopInfo use.
        /// </summary>
        public int GetListCount()
        {
            Monitor.Enter(listObj);
            try
            {
                return planetsUpdateList.Count;
            }
            finally
            {
                Monitor.Exit(listObj);
            }
        }


        #region 属性
        /// <summary>
        /// Setting only logs and stores the flag; it raises none of the wait events.
        /// </summary>
        public bool WaiteProcess
        {
            get { return waiteProcess; }
            set {
                Logger.Debug("PlanetsSetVM waiteProcess is:" + value);
                waiteProcess = value; }
        }

        /// <summary>
        /// While ReceiveDevFind is waiting, passing true releases it before its 2 s limit. With no
        /// handler attached, it logs and returns.
        /// </summary>
        public void SetWaitProcess(bool waitFinishProcess)
        {
            if (onWaiteProcessChanged == null)
            {
                Logger.Error("PlanetsSetVM onWaiteProcessChanged is null");
                return;
            }
            onWaiteProcessChanged(waitFinishProcess);
        }

        /// <summary>
        /// The only code in this file that can end ReceiveDevLost's wait before 4 s, by passing
        /// true. With no handler attached, it logs and returns.
        /// </summary>
        public void SetWaitLostChanged(bool waitLostChanged)
        {
            if (onWaitLostChanged == null)
            {
                Logger.Error("PlanetsSetVM onWaitLostChanged is null");
                return;
            }
            onWaitLostChanged(waitLostChanged);
        }

        #endregion
    }
}
