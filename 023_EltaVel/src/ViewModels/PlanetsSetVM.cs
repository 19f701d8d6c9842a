/*
 * Keeps a view model of discovered devices shown as planets, fed by device messages from an event
 * aggregator. Incoming SuperDevMsgInfo messages are queued under a shared static lock and drained
 * one at a time by a background worker thread, which routes each message by its event type to a
 * handler. The find, lost and state-change handlers pass list and view work to the WPF dispatcher,
 * then block the worker on a wait handle that is released through one of the three bool events or
 * by a timeout. Display changes go out as ControlPlanetsView messages on PlanetsVMEvent.
 * planetsDevList and each entry's Location flag record which devices are known and which are
 * shown, and new displays are refused once eight entries are marked shown.
 */
using HwMdcClientW;
using EltaVel.Common;
using EltaVel.Views;
using VelveNia.Core;
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Application = System.Windows.Application;

namespace EltaVel.ViewModels
{
    public class PlanetsSetVM
    {
        /// <summary>
        /// Raised with true to release the worker blocked in ReceiveDevFind. A handler is attached
        /// only for the length of that wait, and SetWaitProcess lets other code raise it.
        /// </summary>
        public event Action<bool> onWaiteProcessChanged;
        /// <summary>
        /// Same pattern for ReceiveDevLost. Inside this class only SetWaitLostChanged raises it, so
        /// the lost wait ends on that call or on its 4000 ms timeout.
        /// </summary>
        public event Action<bool> onWaitLostChanged;
        /// <summary>
        /// Raised by the state-change dispatcher callback itself once ConnectStatus is written,
        /// which ends the 500 ms wait in ReceiveDevStatecChange early.
        /// </summary>
        public event Action<bool> onWaitDevStateChanged;

        /// <summary>
        /// Devices known to this view model, matched by superDevInfo.DevId; entries whose Location
        /// is true count as shown. Dispatcher callbacks read and change it, and
        /// ReceiveAnimationChange reads it on the worker thread.
        /// </summary>
        public List<PlanetVM> planetsDevList = new List<PlanetVM> { };

        /// <summary>
        /// Backing field of WaiteProcess; nothing in this class reads it apart from the getter.
        /// </summary>
        private bool waiteProcess = false;

        /// <summary>
        /// Shared instance created with the class and returned by GetInstance; DevDisplayView adds
        /// untrusted devices to this instance's list.
        /// </summary>
        private static PlanetsSetVM instance = new PlanetsSetVM();

        /// <summary>
        /// Lock and Monitor wait/pulse object that guards planetsUpdateList. It is static, so every
        /// PlanetsSetVM shares it.
        /// </summary>
        private static object listObj = new object();

        /// <summary>
        /// Pending messages passed from the aggregator subscription to the worker thread. It stays
        /// null until Init runs; while it is null, PushInfo drops messages and PopInfo returns
        /// null.
        /// </summary>
        private static Queue<SuperDevMsgInfo> planetsUpdateList;

        /// <summary>
        /// Must run before any message can be queued. The queue is created before the worker starts
        /// and before the subscription is added, so neither of them sees a null queue. A second
        /// call would replace the queue, start another worker and add another subscription.
        /// </summary>
        public void Init()
        {
            PlanetsSetVM.planetsUpdateList = new Queue<SuperDevMsgInfo>();
            Thread t = new Thread(ThreadWork);
            // Background thread, so the endless ThreadWork loop does not keep the process alive at
            // exit.
            t.IsBackground = true;
            t.Start();

            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.
                GetEvent<SuperDevMsgChangeEvent>().Subscribe(this.ReceiveSuperDevMsgChangeEvent);
        }

        /// <summary>
        /// Subscription callback. It only validates and enqueues, so the publishing thread is not
        /// held by the blocking handlers that later run on the worker.
        /// </summary>
        private void ReceiveSuperDevMsgChangeEvent(SuperDevMsgInfo superDevMsgInfo)
        {
            if (superDevMsgInfo == null)
            {
                Logger.Error("PlanetsSetVM Rev superDevMsgInfo is null", nameof(ReceiveSuperDevMsgChangeEvent));
                return;
            }
            Logger.Debug("PlanetsSetVM Rev superDevMsgInfo" + superDevMsgInfo.superDevEventsType, nameof(ReceiveSuperDevMsgChangeEvent));
            PushInfo(superDevMsgInfo);
        }

        /// <summary>
        /// Routes one message to the matching Deal method by superDevEventsType. NONE or null is
        /// logged and dropped, and an unlisted type reaches the default branch and is only logged.
        /// It runs on the worker thread and returns only after the chosen handler's wait has ended.
        /// </summary>
        public void DealInfo(SuperDevMsgInfo superDevMsgInfo)
        {
            if (superDevMsgInfo == null || superDevMsgInfo.superDevEventsType == SuperDevEventsType.NONE)
            {
                Logger.Error("DealInfo start is fail", nameof(DealInfo));
                return;
            }
            Logger.Debug("PlanetsSetVM DealInfo event type:" + superDevMsgInfo.superDevEventsType, nameof(DealInfo));
            switch (superDevMsgInfo.superDevEventsType)
            {
                case SuperDevEventsType.DEV_FIND:
                    DealDevFind(superDevMsgInfo.isTrust, superDevMsgInfo.mdcDevice);
                    break;
                case SuperDevEventsType.DEV_LOST:
                    DealDevLost(superDevMsgInfo.devId);
                    break;
                case SuperDevEventsType.DEV_STATE_CHANGE:
                    DealDevStatecChange(superDevMsgInfo.devId, superDevMsgInfo.devState);
                    break;
                case SuperDevEventsType.DEV_CONNECT_FAIL:
                    DealDevConnFail(superDevMsgInfo.devId);
                    break;
                case SuperDevEventsType.DEV_FEATURE_CAHNGE:
                    DealFeatureChange(superDevMsgInfo.devId, superDevMsgInfo.devFeatureStateInfoW);
                    break;
                case SuperDevEventsType.DEV_ANIMATION_CHANGE:
                    DealAnimationChange(superDevMsgInfo.devId, superDevMsgInfo.animationType);
                    break;
                default:
                    Logger.Error("subscribeType is null", nameof(DealInfo));
                    break;
            }
        }

        private void DealDevFind(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM dealInfo devFind is null", nameof(DealDevFind));
                return;
            }

            ReceiveDevFind(isTrust, mdcDevice);
        }

        /// <summary>
        /// These Deal methods reject an empty id, and the Receive methods they call reject a null
        /// id, so both cases end in a log line with no further work.
        /// </summary>
        private void DealDevLost(string devId)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo devLost is null", nameof(DealDevLost));
                return;
            }

            ReceiveDevLost(devId);
        }

        private void DealDevStatecChange(string devId, DeviceStateW devState)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo devConnStatus is null", nameof(DealDevStatecChange));
                return;
            }

            ReceiveDevStatecChange(devId, devState);
        }

        private void DealDevConnFail(string devId)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo connect fail is null", nameof(DealDevConnFail));
                return;
            }

            ReceiveDevConnFail(devId);
        }

        /// <summary>
        /// Also requires the feature info, because ReceiveDevFeatureChange dereferences it inside
        /// its dispatcher callback.
        /// </summary>
        private void DealFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == string.Empty || devFeatureStateInfoW == null)
            {
                Logger.Error("PlanetsSetVM dealInfo feature fail is null", nameof(DealFeatureChange));
                return;
            }
            ReceiveDevFeatureChange(devId, devFeatureStateInfoW);
        }

        private void DealAnimationChange(string devId, AnimationType animationType)
        {
            if (devId == string.Empty)
            {
                Logger.Error("PlanetsSetVM dealInfo animation change is null", nameof(DealAnimationChange));
                return;
            }

            ReceiveAnimationChange(devId, animationType);
        }

        /// <summary>
        /// Worker loop. It blocks in PopInfo until a message is queued, handles that message
        /// synchronously, then sleeps 100 ms, so messages are processed strictly one after another.
        /// It never exits: a null from PopInfo is logged and the loop tries again.
        /// </summary>
        public void ThreadWork()
        {
            while (true)
            {
                var superDevMsgInfo = PopInfo();
                if (superDevMsgInfo == null)
                {
                    Logger.Error("PlanetsSetVM ThreadWork superDevMsgInfo is null", nameof(ThreadWork));
                    continue;
                }

                Logger.Debug("PlanetsSetVM Start Task", nameof(ThreadWork));
                DealInfo(superDevMsgInfo);
                Logger.Debug("PlanetsSetVM end Task", nameof(ThreadWork));
                // Pause between messages. For example, five queued find messages that all hit the
                // 2000 ms timeout take about 5 × 2.1 s ≈ 10.5 s to drain.
                Thread.Sleep(100);
            }

        }

        /// <summary>
        /// Consumer side. Under the lock it dequeues at once if a message is waiting. Otherwise it
        /// releases the lock in Monitor.Wait until PushInfo pulses, then reacquires the lock and
        /// dequeues. If Init has not run, it returns null without locking.
        /// </summary>
        public SuperDevMsgInfo PopInfo()
        {
            if (planetsUpdateList == null)
            {
                Logger.Error("PlanetsSetVM planetsUpdateList is null", nameof(PopInfo));
                return null;
            }
            Monitor.Enter(listObj);

            SuperDevMsgInfo superDevMsgInfo = null;
            try
            {
                Logger.Debug($"PlanetsSetVM planetsUpdateList Count:{planetsUpdateList.Count}", nameof(PopInfo));
                if (planetsUpdateList.Count > 0)
                {
                    superDevMsgInfo = planetsUpdateList.Dequeue();
                }
                else
                {
                    Logger.Debug("PlanetsSetVM planetsUpdateList Count is null, wait listObj", nameof(PopInfo));
                    // Wait gives up the lock so PushInfo can enter, and it reacquires the lock
                    // after the pulse, before the Dequeue below.
                    Monitor.Wait(listObj);
                    Logger.Debug("PlanetsSetVM planetsUpdateList Count is null wait end", nameof(PopInfo));
                    superDevMsgInfo = planetsUpdateList.Dequeue();
                }
            }
            finally
            {
                // Released in finally, so an exception from Dequeue does not leave the lock held
                // and stall PushInfo.
                Monitor.Exit(listObj);
            }
            return superDevMsgInfo;
        }

        /// <summary>
        /// Producer side. It enqueues under listObj and pulses one waiter, which wakes the worker
        /// if it is parked in PopInfo. Messages pushed before Init are logged and discarded.
        /// </summary>
        public void PushInfo(SuperDevMsgInfo superDevMsgInfo)
        {

            if (planetsUpdateList == null)
            {
                Logger.Error("PlanetsSetVM planetsUpdateList is null", nameof(PushInfo));
                return;
            }

            Monitor.Enter(listObj);
            Logger.Debug("PlanetsSetVM planetsUpdateList is Push start", nameof(PushInfo));
            var superDevInfoTmp = superDevMsgInfo;
            planetsUpdateList.Enqueue(superDevInfoTmp);
            Logger.Debug("PlanetsSetVM planetsUpdateList Push end", nameof(PushInfo));
            // Pulse must be called while the lock is held; the woken worker continues only after
            // the Exit below releases the lock.
            Monitor.Pulse(listObj);
            Monitor.Exit(listObj);
        }

        /// <summary>
        /// Handles a discovery on the worker thread. The list update runs on the dispatcher, and
        /// the worker waits up to 2000 ms for onWaiteProcessChanged(true), so the next message sees
        /// the updated list.
        /// </summary>
        private void ReceiveDevFind(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFindEvent mdcDeviceW is null", nameof(ReceiveDevFind));
                return;
            }
            Logger.Debug($"PlanetsSetVM devName:{mdcDevice.GetDevBaseInfo().GetDevName()} " +
                      $"devId:{mdcDevice.GetDevBaseInfo().GetDevId()}" +
                      $"devType: {mdcDevice.GetDevBaseInfo().GetDevType()}" +
                      $"isTrust:{isTrust}", nameof(ReceiveDevFind));

            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            Action<bool> waitProcess = (waitAddFinish) =>
            {
                Logger.Debug("PlanetsSetVM Connect dev state: " + waitAddFinish, nameof(ReceiveDevFind));
                if (waitAddFinish)
                {
                    Logger.Debug("PlanetsSetVM Add Dev is finish", nameof(ReceiveDevFind));
                    connEvt.Set();
                }
            };
            // Attached before dispatching, so a true raised by the callback cannot arrive before
            // the handler exists.
            onWaiteProcessChanged += waitProcess;
            // InvokeAsync queues the update on the UI thread and returns at once. If Dispatcher
            // were null, nothing would run and the wait below would end by timeout.
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                bool waitUpdate = UpdateDeviceList(isTrust, mdcDevice);
                // Equivalent to waitUpdate || !isTrust. An already listed device or a new
                // untrusted one releases the wait at once. A new trusted device leaves the release
                // to SetWaitProcess(true) from other code, or to the 2000 ms timeout.
                if (waitUpdate || !waitUpdate && !isTrust)
                {
                    Logger.Debug("PlanetsSetVM waitUpdate:" + waitUpdate, nameof(ReceiveDevFind));
                    onWaiteProcessChanged?.Invoke(true);
                }

            });
            //阻塞当前线程，等待Dev数据刷新。
            connEvt.WaitOne(2000);
            // Detached after the wait, whether it was released or timed out, so a later
            // SetWaitProcess call no longer reaches this call's handle.
            onWaiteProcessChanged -= waitProcess;
            Logger.Debug("PlanetsSetVM Finish devFind", nameof(ReceiveDevFind));
        }

        /// <summary>
        /// Runs on the dispatcher. It returns true when the device id is already listed, whether or
        /// not its data changed, and false for a new device or null input.
        /// </summary>
        private bool UpdateDeviceList(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFindEvent mdcDeviceW is null", nameof(UpdateDeviceList));
                return false;
            }

            if (IsUpdateDeviceInfo(isTrust, mdcDevice))
            {
                Logger.Warn("PlanetsSetVM Update current dev info.", nameof(UpdateDeviceList));
                return true;
            }

            // AddToPlanetsDevList only constructs the PlanetVM; DevDisplayView decides whether the
            // device is listed and shown.
            PlanetVM currentDev = AddToPlanetsDevList(isTrust, mdcDevice);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM Add Planets is null", nameof(UpdateDeviceList));
                return false;
            }
            // For a new device, ADD_NEW_PLANET goes through the eight-shown cap and the trust
            // rules in DevDisplayView.
            DevDisplayView(currentDev, ControlViewCommand.ADD_NEW_PLANET);
            return false;
        }



        /// <summary>
        /// onWaitLostChanged is raised only by SetWaitLostChanged, so this wait ends on a true
        /// passed there or after 4000 ms, even though the deletion is dispatched immediately.
        /// </summary>
        private void ReceiveDevLost(string devLostId)
        {
            if (devLostId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFindEvent mdcDeviceW is null", nameof(ReceiveDevLost));
                return;
            }

            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            Action<bool> waitDisplayProcess = (waitLostFinish) =>
            {
                Logger.Debug("PlanetsSetVM Connect dev state: " + waitLostFinish, nameof(ReceiveDevLost));
                if (waitLostFinish)
                {
                    Logger.Debug("PlanetsSetVM Add Dev is finish", nameof(ReceiveDevLost));
                    connEvt.Set();
                }
            };
            onWaitLostChanged += waitDisplayProcess;
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                Logger.Debug("PlanetsSetVM devLostId:" + devLostId, nameof(ReceiveDevLost));
                DeleteFromPlanetsDevList(devLostId);
            });
            //阻塞当前线程，等待Dev数据刷新。
            connEvt.WaitOne(4000);
            // Detached after the wait, so later SetWaitLostChanged calls no longer reach this
            // call's handle.
            onWaitLostChanged -= waitDisplayProcess;
            Logger.Debug("PlanetsSetVM Finish devLost", nameof(ReceiveDevLost));
        }

        /// <summary>
        /// Writes the new connection state on the dispatcher and waits up to 500 ms. Unlike the
        /// lost case, the dispatcher callback signals the wait itself.
        /// </summary>
        private void ReceiveDevStatecChange(string devId, DeviceStateW devState)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevConnStateChangedEvent devId is null", nameof(ReceiveDevStatecChange));
                return;
            }
            Logger.Debug($"PlanetsSetVM connState Id:{devId} Receive devState:{devState}", nameof(ReceiveDevStatecChange));

            EventWaitHandle connEvt = new EventWaitHandle(false, EventResetMode.AutoReset);
            Action<bool> waitDevStateProcess = (waitDevStateChangeFinish) =>
            {
                Logger.Debug("PlanetsSetVM Connect dev state: " + waitDevStateChangeFinish, nameof(ReceiveDevStatecChange));
                if (waitDevStateChangeFinish)
                {
                    Logger.Debug("PlanetsSetVM Add Dev is finish", nameof(ReceiveDevStatecChange));
                    connEvt.Set();
                }
            };
            onWaitDevStateChanged += waitDevStateProcess;
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                // The lookup runs on the dispatcher, the same thread on which DevDisplayView and
                // DeleteFromPlanetsDevList change list entries.
                PlanetVM currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == devId);
                // An unknown id returns without raising the event, so the worker sits out the full
                // 500 ms.
                if (currentDev == null)
                {
                    Logger.Error("PlanetsSetVM ReceiveDevConnStateIsDisplayEvent currentDev is null", nameof(ReceiveDevStatecChange));
                    return;
                }

                currentDev.superDevInfo.ConnectStatus = devState;

                if (onWaitDevStateChanged != null)
                {
                    onWaitDevStateChanged.Invoke(true);
                }
            });
            //阻塞当前线程，等待Dev数据刷新。
            connEvt.WaitOne(500);
            onWaitDevStateChanged -= waitDevStateProcess;
            Logger.Debug("PlanetsSetVM Finish devLost", nameof(ReceiveDevStatecChange));
        }

        /// <summary>
        /// Nothing waits here, so the worker moves on while the name change or failure notice is
        /// still queued on the dispatcher.
        /// </summary>
        private void ReceiveDevFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevFeatureStateIsDisplayEvent devId is null", nameof(ReceiveDevFeatureChange));
                return;
            }
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                PlanetVM currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == devId);
                if (currentDev == null)
                {
                    Logger.Error("PlanetsSetVM FeatureState dev is null", nameof(ReceiveDevFeatureChange));
                    return;
                }
                //修改名字
                if (devFeatureStateInfoW.GetDevFeature() == DevFeatureW.FEATURE_DEVICE_NAME)
                {
                    // A device-name feature carries the new name in its ext info. When that text
                    // contains "name=", the first five characters are removed; for example,
                    // "name=Lab" becomes "Lab".
                    Logger.Debug("PlanetsSetVM old DevName is :" + currentDev.superDevInfo.DeviceName +
                        " New Name is:" + devFeatureStateInfoW.GetExtInfo(), nameof(ReceiveDevFeatureChange));
                    string extInfo = devFeatureStateInfoW.GetExtInfo();
                    if (extInfo.Contains("name="))
                    {
                        extInfo = extInfo.Remove(0, 5);
                    }
                    currentDev.superDevInfo.DeviceName = extInfo;
                }
                //判断接受到的是否是Fail
                if (devFeatureStateInfoW.GetFeatureState() == FeatureStateW.FEATURE_FAIL)
                {
                    // A failed feature, whether or not it is the name feature, is passed as
                    // FEATURE_FAIL to FailMsgNoticeView in the same dispatcher callback.
                    Logger.Error("PlanetsSetVM Receive feature Fail message", nameof(ReceiveDevFeatureChange));
                    FailMsgNoticeView(devId, FailType.FEATURE_FAIL);
                }
            });
        }

        /// <summary>
        /// Also not waited on; the dispatcher callback turns the failure into a CONNECT_FAIL
        /// notice.
        /// </summary>
        private void ReceiveDevConnFail(string devId)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ReceiveDevConnectFailedIsDisplayEvent devId is null", nameof(ReceiveDevConnFail));
                return;
            }
            Application.Current.Dispatcher?.InvokeAsync(() =>
            {
                Logger.Error("PlanetsSetVM Receive Connect Fail message", nameof(ReceiveDevConnFail));
                FailMsgNoticeView(devId, FailType.CONNECT_FAIL);
            });
        }

        /// <summary>
        /// Unlike the other handlers, this one runs entirely on the worker thread and publishes
        /// UPDATE_ANIMATION directly. An id not found in planetsDevList is only logged; the message
        /// is still published, with planetVM left null.
        /// </summary>
        private void ReceiveAnimationChange(string devId, AnimationType animationType)
        {
            Logger.Debug("PlanetsSetVM ReceiveAnimationChangeEvent start type:" + animationType, nameof(ReceiveAnimationChange));
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM animationChangeInfo devId is null", nameof(ReceiveAnimationChange));
                return;
            }

            var currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM animationChangeInfo devId not in the list", nameof(ReceiveAnimationChange));
            }

            Logger.Debug("PlanetsSetVM controlPlanetsView animationType is:" + animationType, nameof(ReceiveAnimationChange));
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.UPDATE_ANIMATION;
            controlPlanetsView.planetVM = currentDev;
            controlPlanetsView.animationType = animationType;

            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                            .GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }

        /// <summary>
        /// Runs on the dispatcher for both fail paths, and the device must be listed. CONNECT_FAIL
        /// and FEATURE_FAIL are passed on to NoticeFormChangeRadius; other fail types are only
        /// logged.
        /// </summary>
        private void FailMsgNoticeView(string devId, FailType failType)
        {

            if (devId == null)
            {
                Logger.Error("PlanetsSetVM FailMsgNoticeView devId is null", nameof(FailMsgNoticeView));
                return;
            }

            PlanetVM currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == devId);
            //如果当前列表中没有该DEV则返回
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM ConnectFail DevState dev is null", nameof(FailMsgNoticeView));
                return;
            }
            Logger.Error("PlanetsSetVM Receive Connect Fail message:" + (int)currentDev.superDevInfo.ConnectStatus, nameof(FailMsgNoticeView));

            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            if (failType == FailType.CONNECT_FAIL)
            {
                controlPlanetsView.failType = FailType.CONNECT_FAIL;
                Logger.Warn("PlanetsSetVM Failed Status:" + (int)currentDev.superDevInfo.ConnectStatus, nameof(FailMsgNoticeView));
                NoticeFormChangeRadius(FailType.CONNECT_FAIL, currentDev);
            }
            else if (failType == FailType.FEATURE_FAIL)
            {
                controlPlanetsView.failType = FailType.FEATURE_FAIL;
                Logger.Warn("PlanetsSetVM Failed enabling to connected Status: " + (int)currentDev.superDevInfo.ConnectStatus, nameof(FailMsgNoticeView));
                NoticeFormChangeRadius(FailType.FEATURE_FAIL, currentDev);
            }
            else
            {
                Logger.Error("PlanetsSetVM FailMsgNoticeView failType is none", nameof(FailMsgNoticeView));
            }
        }


        /// <summary>
        /// Builds and publishes one ERROR_CHANGE_RADIUS message carrying the fail type, the device
        /// and tipText. tipText defaults to an empty string, which is what the two fail paths pass.
        /// </summary>
        private void NoticeFormChangeRadius(FailType failType, PlanetVM dev, string tipText = "")
        {
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.ERROR_CHANGE_RADIUS;
            controlPlanetsView.failType = failType;
            controlPlanetsView.planetVM = dev;
            controlPlanetsView.tipText = tipText;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                            .GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }

        /// <summary>
        /// Public entry for showing error text. The id must match a listed device, and the message
        /// is published as ERROR_CODE_FAIL through NoticeFormChangeRadius on the caller's thread.
        /// </summary>
        public void SendErrorCodeTextInfo(string devId, string tipText)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM ErrorCodeTextInfo devId is null", nameof(SendErrorCodeTextInfo));
                return;
            }
            PlanetVM currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM ErrorCodeTextInfo cannot find this devId", nameof(SendErrorCodeTextInfo));
                return;
            }
            NoticeFormChangeRadius(FailType.ERROR_CODE_FAIL, currentDev, tipText);
        }

        /// <summary>
        /// For a listed device, refreshes its info and visibility only when CheckDevInfo reports a
        /// difference. It returns true for any listed device, and false for an unlisted one or for
        /// null input.
        /// </summary>
        private bool IsUpdateDeviceInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM IsUpdateDeviceInfo devInfo is null", nameof(IsUpdateDeviceInfo));
                return false;
            }
            // The lookup is by DevId alone, so a listed id whose trust has changed is treated as
            // an update, not as a new device.
            PlanetVM currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == mdcDevice.GetDevBaseInfo().GetDevId());
            //如果当前列表中没有该DEV则返回false
            if (currentDev == null)
            {

                Logger.Debug("PlanetsSetVM find dev is not in planetsDevList devId:" + mdcDevice.GetDevBaseInfo().GetDevId(), nameof(IsUpdateDeviceInfo));
                return false;
            }

            //判断是否有数据变化
            if (!CheckDevInfo(currentDev, mdcDevice, isTrust))
            {
                // SetPlanetInfo runs before CheckDevVisibilityStatus, which reads the new IsTrust.
                // For example, a shown device that has become untrusted is then removed from
                // display.
                currentDev.superDevInfo.SetPlanetInfo(isTrust, mdcDevice);
                CheckDevVisibilityStatus(currentDev.superDevInfo.DevId);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Returns true when nothing differs. sameInfoNum counts the differing fields among type,
        /// name, trust and feature support; a rename plus a trust change gives 2 and a false
        /// result. Null input returns true, so IsUpdateDeviceInfo makes no update.
        /// </summary>
        private bool CheckDevInfo(PlanetVM planetVM, MdcDeviceW mdcDevice, bool isTrust)
        {
            if (planetVM == null || mdcDevice == null)
            {
                Logger.Error("PlanetsSetVM planetVM or mdcDevice is null", nameof(CheckDevInfo));
                return true;
            }
            int sameInfoNum = 0;
            if (planetVM.superDevInfo.DeviceType != mdcDevice.GetDevBaseInfo().GetDevType())
            {
                Logger.Warn("PlanetsSetVM Type change", nameof(CheckDevInfo));
                sameInfoNum++;
            }
            if (planetVM.superDevInfo.DeviceName != mdcDevice.GetDevBaseInfo().GetDevName())
            {
                Logger.Warn("PlanetsSetVM Name change", nameof(CheckDevInfo));
                sameInfoNum++;
            }
            if (planetVM.superDevInfo.IsTrust != isTrust)
            {
                Logger.Warn("PlanetsSetVM Trust change", nameof(CheckDevInfo));
                sameInfoNum++;
            }
            // Feature support is derived by checking whether the device's reported features
            // include the FeatureId already stored for this entry.
            bool isSupportFeature = mdcDevice.GetSupportFeatures().Contains(planetVM.superDevInfo.FeatureId);
            if (planetVM.superDevInfo.IsSupportFeature != isSupportFeature)
            {
                Logger.Warn("PlanetsSetVM SupportFeature change", nameof(CheckDevInfo));
                sameInfoNum++;
            }
            Logger.Warn("PlanetsSetVM not Same Info Num:" + sameInfoNum, nameof(CheckDevInfo));
            if (sameInfoNum > 0)
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Brings display in line with trust. A trusted entry that is not shown is added again as
        /// ADD_OLD_PLANET, subject to the cap in DevDisplayView, and an untrusted shown entry is
        /// removed with DELETE_PLANET. Trusted-and-shown and untrusted-and-hidden entries are left
        /// alone.
        /// </summary>
        private void CheckDevVisibilityStatus(String devId)
        {
            if (devId == string.Empty || devId == null)
            {
                Logger.Error("PlanetsSetVM CheckDevVisibilityStatus devId is null", nameof(CheckDevVisibilityStatus));
                return;
            }

            PlanetVM currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("planetsSetVM currentDev is null", nameof(CheckDevVisibilityStatus));
                return;
            }

            if (currentDev.superDevInfo.IsTrust && !currentDev.superDevInfo.Location)
            {
                Logger.Warn("currentDev ControlViewCommand.ADD_OLD_PLANET", nameof(CheckDevVisibilityStatus));
                DevDisplayView(currentDev, ControlViewCommand.ADD_OLD_PLANET);
            }
            else if (!currentDev.superDevInfo.IsTrust && currentDev.superDevInfo.Location)
            {
                Logger.Warn("currentDev ControlViewCommand.DELETE_PLANET", nameof(CheckDevVisibilityStatus));
                DevCancelDisplayView(currentDev, ControlViewCommand.DELETE_PLANET);
            }
        }

        /// <summary>
        /// 添加显示
        /// </summary>
        /// <param name="currentDev"></param>
        /// <param name="controlViewCommand"></param>
        private bool DevDisplayView(PlanetVM currentDev, ControlViewCommand controlViewCommand)
        {
            // Checks run in this order: null, then the eight-shown cap, then trust. Untrusted
            // devices go into planetsDevList with Location false and nothing is published. A
            // trusted device already shown is skipped; otherwise it is marked shown and published.
            // Every path returns false.
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DevDisplayView currentDev is null", nameof(DevDisplayView));
                return false;
            }

            // At the cap nothing is listed or published, so a new untrusted device is not added to
            // planetsDevList either.
            if (!CheckListCount())
            {
                Logger.Error("PlanetsSetVM DevDisplayView list count is max", nameof(DevDisplayView));
                return false;
            }

            //如果为不可信设备则加入planetsDevList中。
            if (!currentDev.superDevInfo.IsTrust)
            {
                Logger.Error("PlanetsSetVM DevDisplayView isdisplay" + currentDev.superDevInfo.IsTrust, nameof(DevDisplayView));
                currentDev.superDevInfo.Location = false;
                Logger.Debug("add not trusted device to planetsDevList, devId : " + currentDev.superDevInfo.DevId + ".", nameof(DevDisplayView));
                // Adds to the list of the static instance returned by GetInstance, which is not
                // necessarily this object's list.
                PlanetsSetVM.GetInstance().planetsDevList.Add(currentDev);
                Logger.Debug("planetsDevList add not trust device, count = " + PlanetsSetVM.GetInstance().planetsDevList.Count, nameof(DevDisplayView));
                return false;
            }
            //需要展示该星球
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            // Location also serves as the duplicate guard: a device that is already shown is not
            // published twice.
            if (currentDev.superDevInfo.Location)
            {
                Logger.Debug("PlanetsSetVM UpdateName location is:" + currentDev.superDevInfo.Location, nameof(DevDisplayView));
                return false;
            }
            Logger.Debug($"PlanetsSetVM AddPlanets controlViewCommand:{controlViewCommand}DevId:{currentDev.superDevInfo.DevId}", nameof(DevDisplayView));
            // Set before publishing, so CheckListCount counts this device from now on.
            currentDev.superDevInfo.Location = true;
            //发送事件显示星球
            controlPlanetsView.controlViewCommand = controlViewCommand;
            controlPlanetsView.planetVM = currentDev;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                            .GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
            return false;
        }



        /// <summary>
        /// 星球需要被删除显示
        /// </summary>
        /// <param name="currentDev"></param>
        /// <param name="deleteCommand"></param>
        private void DevCancelDisplayView(PlanetVM currentDev, ControlViewCommand deleteCommand)
        {
            // Clears Location before publishing the delete command, which frees a slot under the
            // eight-shown cap; the entry stays in planetsDevList.
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DevUnDisplayView currentDev is null", nameof(DevCancelDisplayView));
                return;
            }
            currentDev.superDevInfo.Location = false;

            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = deleteCommand;
            controlPlanetsView.planetVM = currentDev;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                            .GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);

        }


        /// <summary>
        /// Returns the instance created with the class; it does not call Init.
        /// </summary>
        public static PlanetsSetVM GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Counts the entries whose Location is true. With eight shown it returns false and
        /// DevDisplayView refuses another; with seven it returns true.
        /// </summary>
        public bool CheckListCount()
        {
            if (planetsDevList.FindAll((p) => { return p.superDevInfo.Location; }).Count >= 8)
            {
                Logger.Error("PlanetsSetVM CheckListCount count is max", nameof(CheckListCount));
                return false;
            }
            return true;

        }

        /// <summary>
        /// Creates a PlanetVM from the device without touching planetsDevList; the caller decides
        /// whether the device is listed.
        /// </summary>
        public PlanetVM AddToPlanetsDevList(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Warn("PlanetsSetVM data is null", nameof(AddToPlanetsDevList));
                return null;
            }
            Logger.Debug("PlanetsSetVM AddToNewDataList Add Dev id:" + mdcDevice.GetDevBaseInfo().GetDevId(), nameof(AddToPlanetsDevList));
            return new PlanetVM(isTrust, mdcDevice);


        }

        /// <summary>
        /// Marks the matching entry hidden and publishes DELETE_DEV; the entry itself is not
        /// removed from planetsDevList here.
        /// </summary>
        public void DeleteFromPlanetsDevList(string devId)
        {
            if (devId == null)
            {
                Logger.Error("PlanetsSetVM DeleteFromPlanetsDevList devId is null", nameof(DeleteFromPlanetsDevList));
                return;
            }

            Logger.Debug("PlanetsSetVM DeleteFromPlanetsDevList delete Dev id:" + devId, nameof(DeleteFromPlanetsDevList));
            var currentDev = this.planetsDevList.FirstOrDefault((p) => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DeleteFromPlanetsDevList currentDev is null", nameof(DeleteFromPlanetsDevList));
                return;
            }
            Logger.Debug("PlanetsSetVM DeleteFromPlanetsDevList currentDev is Location", nameof(DeleteFromPlanetsDevList));
            DevCancelDisplayView(currentDev, ControlViewCommand.DELETE_DEV);
            Logger.Debug("PlanetsSetVM current delete dev isTrust or locationg is false", nameof(DeleteFromPlanetsDevList));

        }

        /// <summary>
        /// A trusted entry gets a STATUE_CHANGE message carrying the trend. If only an untrusted
        /// entry matches, its animation is changed in place according to its connect status, and
        /// nothing is published. TREND_NONE is rejected up front.
        /// </summary>
        public void DevStatusChanged(String devId, AnimationTrend trend)
        {
            if (devId == null || trend == AnimationTrend.TREND_NONE)
            {
                Logger.Error("PlanetsSetVM DevStatusChanged devId is null", nameof(DevStatusChanged));
                return;
            }

            Logger.Debug("PlanetsSetVM DevStatusChanged Dev id:" + devId, nameof(DevStatusChanged));

            var currentDev = this.planetsDevList.FirstOrDefault((p) => (p.superDevInfo.DevId == devId && p.superDevInfo.IsTrust));
            if (currentDev == null)
            {
                Logger.Error("PlanetsSetVM DevStatusChanged currentDev is null", nameof(DevStatusChanged));
                // This second lookup ignores trust; reaching it means no trusted entry has this
                // id.
                var unTrustDev = this.planetsDevList.FirstOrDefault((p) => (p.superDevInfo.DevId == devId));
                if (unTrustDev == null)
                {
                    Logger.Error("unTrustDev is null", nameof(DevStatusChanged));
                    return;
                }
                // An untrusted entry in any other connect state returns without change.
                if (unTrustDev.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_STATE_CONNECTING || unTrustDev.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_STATE_AUTHORIZING)
                {
                    //正在连接中，恢复背景文本和星球
                    unTrustDev.ChangePlanetAnimation(false, true);
                }
                if (unTrustDev.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_NOT_SUPPORT_FEATURE)
                {
                    unTrustDev.ChangePlanetAnimation(false, false);
                }
                return;
            }
            //改变星球视图、状态视图。
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.STATUE_CHANGE;
            controlPlanetsView.planetVM = currentDev;
            controlPlanetsView.trend = trend;

            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }

        /// <summary>
        /// Reports the queued message count under listObj. Unlike PopInfo and PushInfo it has no
        /// null check, so Init must have run first.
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

        /// <summary>
        /// Plain flag: the setter logs and stores the value, raising no event and touching none of
        /// the wait handles.
        /// </summary>
        public bool WaiteProcess
        {
            get
            {
                return waiteProcess;
            }
            set
            {
                Logger.Debug("PlanetsSetVM waiteProcess is:" + value, nameof(WaiteProcess));
                waiteProcess = value;
            }
        }

        /// <summary>
        /// Lets other code end ReceiveDevFind's wait: passing true sets that call's handle. Outside
        /// a find wait, unless other code has subscribed, the event has no handler and the call is
        /// only logged, so a true sent too early is lost.
        /// </summary>
        public void SetWaitProcess(bool waitFinishProcess)
        {
            if (onWaiteProcessChanged == null)
            {
                Logger.Error("PlanetsSetVM onWaiteProcessChanged is null", nameof(SetWaitProcess));
                return;
            }
            onWaiteProcessChanged.Invoke(waitFinishProcess);
        }

        /// <summary>
        /// Counterpart for ReceiveDevLost and the only code in this class that raises
        /// onWaitLostChanged. A false value is passed on but releases nothing, because the handler
        /// sets its handle only on true.
        /// </summary>
        public void SetWaitLostChanged(bool waitLostChanged)
        {
            if (onWaitLostChanged == null)
            {
                Logger.Error("PlanetsSetVM onWaitLostChanged is null", nameof(SetWaitLostChanged));
                return;
            }
            onWaitLostChanged.Invoke(waitLostChanged);
        }

    }
}
