/*
 * Keeps this window's ring of device planets in step with the super device list. Push queues a
 * call to UpdatePlanetsList under the listObj monitor, and ThreadWork's loop pops and runs each
 * queued call. UpdatePlanetsList compares the planets shown with the filtered source list and
 * records add and delete entries. UpdatePlantsTask first waits for revDataEvent and for isPursue
 * to clear, then applies the entries on the UI dispatcher. There it removes and adds planet
 * controls, recomputes angles and starts load, pursue and revolve animations, whose completion
 * callbacks clear isPursue. The remaining handlers set the right-hand status text from localized
 * strings, mark failed planets, drag the window and show the not-found-phone popup.
 */
using Forms = System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SolvaZaClientW;
using VelveNia.Utils;
using VelveNia.ViewModels;
using System.Diagnostics;
using VelveNia.Views.ChooseControls;
using System.Windows.Controls.Primitives;
using VelveNia.Constant;
using Microsoft.Win32;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// PlanetsConnect.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsConnect : Window
    {
        // 右侧提示文字更新
        private void EquipUpdatePlanetsRightText(bool animationSwitch)
        {
            // Returns without touching the text when animationSwitch is set but there is no
            // current connected device or it has no CastState; otherwise the chosen string goes to
            // UpdateStatusRightText with an empty device name.
            Logger.Debug("Planets EquipUpdatePlanetsRightText animationSwitch:" + animationSwitch, "EquipUpdatePlanetsRightText");
            // The description string is the text used when animationSwitch is false.
            string contentText = provider.Document.SelectSingleNode(@"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION']").InnerText;
            bool enterAnimation = false;
            if (animationSwitch)
            {
                if (SuperDevSetVM.GetInstance().CurrentConnDev == null)
                {
                    Logger.Error("Planets EquipUpdatePlanetsRightText CurrentConnDev is null", "EquipUpdatePlanetsRightText");
                    return;
                }
                if (SuperDevSetVM.GetInstance().CurrentConnDev.CastState == null)
                {
                    Logger.Debug("Planets EquipUpdatePlanetsRightText devFeatureW  CastState is null", "EquipUpdatePlanetsRightText");
                    return;
                }
                DevFeatureW dwf = SuperDevSetVM.GetInstance().CurrentConnDev.CastState.GetDevFeature();
                FeatureStateW fwf = SuperDevSetVM.GetInstance().CurrentConnDev.CastState.GetFeatureState();
                Logger.Debug($"Planets EquipUpdatePlanetsRightText devFeatureW is{dwf} featureState:{fwf}", "EquipUpdatePlanetsRightText");
                // Any feature state other than Enabling, Enabled and Disabled included, selects
                // the disabling string.
                if (fwf == FeatureStateW.Enabling)
                {
                    contentText = provider.Document.SelectSingleNode(@"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLEING']").InnerText;
                }
                else
                {
                    contentText = provider.Document.SelectSingleNode(@"resources/string[@name='IDS_MCU_FEATURE_STATE_DISABLEING']").InnerText;
                }
                // Marks the text as animation-driven so the tip-timer check below cannot suppress
                // it.
                enterAnimation = true;
            }
            // While rightTextTipTimer is running, a plain description update is dropped so it does
            // not replace the tip on screen; an enabling or disabling text still goes through.
            if (rightTextTipTimer.IsEnabled && !enterAnimation)
            {
                Logger.Error($"Planets rightTextTipTimer is start:{enterAnimation}", "EquipUpdatePlanetsRightText");
                return;
            }
            UpdateStatusRightText(contentText, "");
        }

        // 获取行星角度
        private double GetPlanetAngle(bool isAdd)
        {
            // Spreads the planets evenly around the circle, using the first planet in
            // devCurrentList as the fixed anchor, and stores each other planet's offset in
            // PlantPursueAngle. For example, with 3 planets and isAdd true the step is
            // CIRCLE_ANGLE/4: planet 1 aims at base+2 steps, planet 2 at base+3 steps, and the
            // returned base+1 step is the slot kept free for a newcomer.
            Logger.Debug("Planets Enter GetPlantAngle", "GetPlanetAngle");
            // An empty list returns 0 early, which also avoids dividing by zero and indexing
            // element 0.
            if (devCurrentList.Count() == 0)
            {
                Logger.Debug("Current device list is null", "GetPlanetAngle");
                return 0;
            }
            int count = devCurrentList.Count();
            Logger.Debug("Planets Current plant list total count is : " + count, "GetPlanetAngle");
            // isAdd counts one extra slot for a planet that is not in the list yet.
            double eachPlantAngle = (double)CIRCLE_ANGLE / (isAdd ? count + 1 : count);
            Logger.Debug("Planets Each plant Included Angle is : " + eachPlantAngle, "GetPlanetAngle");
            double baseFirstAngle = GetCurrentAngle(devCurrentList[0]);
            Logger.Debug($"Planets Base plant is : {devCurrentList[0].DeviceName} current angle is : {devCurrentList[0].PlantCurrentAngle} base plant first angle is : {baseFirstAngle}", "GetPlanetAngle");
            // The anchor's current angle is refreshed and its pursue offset is zeroed, so it stays
            // put while the others move relative to it.
            devCurrentList[0].PlantCurrentAngle = baseFirstAngle;
            devCurrentList[0].PlantPursueAngle = 0;
            for (int i = 1; i < count; i++)
            {
                // Adds the pursue offset left over from the previous layout before that offset is
                // replaced below.
                devCurrentList[i].PlantCurrentAngle = GetCurrentAngle(devCurrentList[i]) + devCurrentList[i].PlantPursueAngle;
                // The offset is target minus current. C# % keeps the sign of the dividend, so the
                // result lies strictly between -CIRCLE_ANGLE and CIRCLE_ANGLE. With isAdd, index i
                // takes slot i+1.
                devCurrentList[i].PlantPursueAngle = (baseFirstAngle + eachPlantAngle * (isAdd ? i + 1 : i) - devCurrentList[i].PlantCurrentAngle) % CIRCLE_ANGLE;
                Logger.Debug($"Planets current plant name is : {devCurrentList[i].DeviceName} current plant angle is : {devCurrentList[i].PlantCurrentAngle} current plant pursue angle is : {devCurrentList[i].PlantPursueAngle}", "GetPlanetAngle");
            }
            Logger.Debug("Planets This plant name is : target angle is : " + (baseFirstAngle + eachPlantAngle) % CIRCLE_ANGLE, "GetPlanetAngle");
            // Returns the slot just after the anchor; the delete path at the UI step below ignores
            // this value.
            return (baseFirstAngle + eachPlantAngle) % CIRCLE_ANGLE;
        }

        // 添加到更新数据列表中
        private void ReceiveUpdateDevList()
        {
            // Does no work here; it only queues an UpdatePlanetsList call for the ThreadWork loop.
            Logger.Debug("Planets Enter RevData", "ReceiveUpdateDevList");
            Push();
        }

        // 更新Pluances动画过程
        public void UpdatePlanetsList()
        {
            Logger.Debug("Planets Enter update planets connect", "UpdatePlanetsList");
            // Only the first 8 source entries are used, in both the add pass and the delete pass.
            // A planet whose device sits past index 8 is therefore deleted.
            int count = SuperDevSetVM.GetInstance().GetSurperListCount;
            if (count > 8)
            {
                Logger.Warn("SuperDev Num Exceeded the maximum limit" + count, "UpdatePlanetsList");
                count = 8;
            }
            Logger.Warn($"Planets GetSuperDevListCount Size value:{count} devCurrentList Size :{devCurrentList.Count}", "UpdatePlanetsList");
            List<BasePlantsStatus> newPlants = new List<BasePlantsStatus>();
            // 首先将入参的list中跟当前存储的list中没有的进行添加
            for (int i = 0; i < count; i++)
            {
                // Distrusted devices, devices still being trusted and devices with Low version
                // capability are not added. The delete pass matches on DevId alone, so an existing
                // planet whose device enters one of these states stays on screen.
                if(SuperDevSetVM.GetInstance().SuperDevList[i].DevTrustState == DevTrustStateW.Distrust || SuperDevSetVM.GetInstance().SuperDevList[i].DevTrustState == DevTrustStateW.Trusting || SuperDevSetVM.GetInstance().SuperDevList[i].VersionCapability == VersionCapabilityInfoW.Low)
                {
                    Logger.Error($"Planets Dev Unable DevName{SuperDevSetVM.GetInstance().SuperDevList[i].DevName} DevTrustState:{SuperDevSetVM.GetInstance().SuperDevList[i].DevTrustState} VersionCapability:{SuperDevSetVM.GetInstance().SuperDevList[i].VersionCapability}", "UpdatePlanetsList");
                    continue;
                }
                bool isAdd = true;
                for (int j = 0; j < devCurrentList.Count; j++)
                {
                    if (SuperDevSetVM.GetInstance().SuperDevList[i].DevId == devCurrentList[j].PlantId)
                    {
                        isAdd = false;
                        break;
                    }
                }
                if (isAdd)
                {
                    Logger.Debug("Planets Add Data devId:PlantId=[" + SuperDevSetVM.GetInstance().SuperDevList[i].DevId + "];DevName=[" + SuperDevSetVM.GetInstance().SuperDevList[i].DevName + "]", "UpdatePlanetsList");
                    AddToNewDataList(newPlants, SuperDevSetVM.GetInstance().SuperDevList[i]);
                }
            }
            // 然后将当前存储的list中跟入参list中没有的进行删除
            for (int i = devCurrentList.Count - 1; i >= 0; i--)
            {
                bool isDelete = true;
                for (int j = 0; j < count; j++)
                {
                    if (devCurrentList[i].PlantId == SuperDevSetVM.GetInstance().SuperDevList[j].DevId)
                    {
                        isDelete = false;
                        break;
                    }
                }
                if (isDelete)
                {
                    Logger.Debug("Planets Delete Data devId:PlantId=[" + devCurrentList[i].PlantId + "];DeviceName=[" + devCurrentList[i].DeviceName + "]", "UpdatePlanetsList");
                    DeleteToNewDataList(newPlants, devCurrentList[i]);
                }
            }
            Logger.Debug($"newPlants.Count=[{newPlants.Count}]", "UpdatePlanetsList");

            // 进行更新
            UpdatePlantsTask(newPlants);
        }

        #region 实现线程先进后出
        /// <summary>
        /// Runs forever. It blocks in Pop while the queue is empty, runs each popped action, then
        /// pauses 100 ms before taking the next one.
        /// </summary>
        public void ThreadWork()
        {
            while (true)
            {
                Action updatePlanetsList = Pop();
                updatePlanetsList();
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Pop dequeues, so actions come out in the order Push enqueued them.
        /// </summary>
        public Action Pop()
        {
            if (planetsUpdateList == null)
            {
                Logger.Error("Planets planetsUpdateList is null", "Pop");
                return null;
            }
            Monitor.Enter(listObj);
            Action updatePlanetsList = null;
            try
            {
                Logger.Debug($"Planets planetsUpdateList Count:{planetsUpdateList.Count}", "Pop");
                if (planetsUpdateList.Count > 0)
                {
                    updatePlanetsList = planetsUpdateList.Dequeue();
                }
                else
                {
                    Logger.Debug($"Planets planetsUpdateList Count is null, wait listObj", "Pop");
                    // Wait releases listObj until Push pulses it and takes the lock back before
                    // returning. The Dequeue that follows relies on the pushed item still being in
                    // the queue.
                    Monitor.Wait(listObj);
                    Logger.Debug($"Planets planetsUpdateList Count is null wait end", "Pop");
                    updatePlanetsList = planetsUpdateList.Dequeue();
                }
            }
            finally
            {
                // The finally block releases the lock even when Dequeue throws.
                Monitor.Exit(listObj);
            }
            return updatePlanetsList;
        }

        /// <summary>
        /// Each call enqueues a full refresh, so several pushes in a row produce several diffs, run
        /// one after another.
        /// </summary>
        public void Push()
        {
            if (planetsUpdateList == null)
            {
                Logger.Error("Planets planetsUpdateList is null", "Push");
                return;
            }
            Monitor.Enter(listObj);
            Logger.Debug("Planets planetsUpdateList is Push start", "Push");
            // 更新行星动画线程
            Action updatePlanetsThread = new Action(UpdatePlanetsList);
            planetsUpdateList.Enqueue(updatePlanetsThread);
            Logger.Debug("Planets planetsUpdateList Push end", "Push");
            // Pulse must be called while listObj is still held. It wakes one thread blocked in
            // Pop's Wait.
            Monitor.Pulse(listObj);
            Monitor.Exit(listObj);
        }

        #endregion


        // 更新显示在行星上的链路名称
        private void UpdateCurrentDevName()
        {
            // count is only logged; the rename loop below goes over the whole SuperDevList.
            int count = SuperDevSetVM.GetInstance().GetDevListCount;
            Logger.Warn("Planets UpdateCurrentDevName SuperDevList Size value:" + count, "UpdateCurrentDevName");
            for (int i = 0; i < devCurrentList.Count; i++)
            {
                for (int j = 0; j < SuperDevSetVM.GetInstance().SuperDevList.Count; j++)
                {
                    // break is reached only when a rename happens. An id match whose name is
                    // already equal lets the scan continue.
                    if (devCurrentList[i].PlantId == SuperDevSetVM.GetInstance().SuperDevList[j].DevId && devCurrentList[i].DeviceName != SuperDevSetVM.GetInstance().SuperDevList[j].DevName)
                    {
                        devCurrentList[i].DeviceName = SuperDevSetVM.GetInstance().SuperDevList[j].DevName;
                        break;
                    }
                }
            }

            // Invoke blocks the calling thread until the UI thread has run this block.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                for (int i = 0; i < devCurrentList.Count; ++i)
                {
                    if (devCurrentList[i].FeatureStatus == FeatureStateW.Enabled)
                    {
                        Logger.Debug("Planets UpdateCurrentDevName devName:" + devCurrentList[i].DeviceName, "UpdateCurrentDevName");
                        string contentText = provider.Document.SelectSingleNode(@"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLE']").InnerText;
                        UpdateStatusRightText(contentText, devCurrentList[i].DeviceName);
                        // When the enabled planet's Radius equals 61, its name label is hidden and
                        // every other planet's label is shown.
                        if (devCurrentList[i].Radius == 61)
                        {
                            devCurrentList[i].PlantObject.ChangeDevNameText(Visibility.Collapsed);
                            Logger.Debug("devCurrentList[n].devName=[" + devCurrentList[i].DeviceName + "]", "UpdateCurrentDevName");
                            for (int j = 0; j < devCurrentList.Count; j++)
                            {
                                if (devCurrentList[j].PlantId != devCurrentList[i].PlantId)
                                {
                                    devCurrentList[j].PlantObject.ChangeDevNameText(Visibility.Visible);
                                }
                            }
                        }
                        // Only the first Enabled planet in list order is handled.
                        break;
                    }
                }
            }));
        }

        // 同步连接关闭效果
        private void SyncUpdateCloseAnimation(string devId)
        {
            Logger.Debug("Planets Close Sync Animation", "SyncUpdateCloseAnimation");
        }

        // 同步连接失败提示信息           
        private void SyncConnectFailMessage(string devId)
        {
            Logger.Debug("Planets Start Wait Fail Message ID:" + devId, "SyncConnectFailMessage");
            // A null or empty id leaves every planet unchanged.
            if (devId == null || devId == string.Empty)
            {
                Logger.Error("Planets recordWaitDevId is null", "SyncConnectFailMessage");
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // 找到对应的链路更新动画为失败
                ChangePlantObjectByStatus(devId, DevConnStateW.IntelligentMultiScreenConnFail);
            }));
        }

        // 同步特性失败信息处理
        private void SyncFeatureFailMessage()
        {
            Logger.Debug("Planets Start Wait Feature Fail Message ID", "SyncFeatureFailMessage");
            if (SuperDevSetVM.GetInstance().CurrentConnDev == null)
            {
                Logger.Error("Planets WaitFailFeatureStatus CurrentConnDev is null", "SyncFeatureFailMessage");
                return;
            }
            Logger.Debug("Planets WaitFailFeatureStatus UnDrag Start Animation", "SyncFeatureFailMessage");
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The connect-fail path uses the passed devId, but this path uses the current
                // connected device's DevId and sets its planet to Disabled.
                ChangePlantObjectByStatus(SuperDevSetVM.GetInstance().CurrentConnDev.DevId, FeatureStateW.Disabled);
            }));
        }

        #region dev数据刷新过程,比对currentList与backDevList,实现插入删除条目的动画
        private void UpdatePlantsTask(List<BasePlantsStatus> devNewList)
        {
            // An empty change list returns before revDataEvent or isPursue are touched, so no-op
            // refreshes never wait on running animations.
            if (devNewList.Count < 1)
            {
                Logger.Debug("Planets nothing to update", "UpdatePlantsTask");
                return;
            }
            Logger.Debug("Planets enter UpdatePlantsTask", "UpdatePlantsTask");
            // WaitOne blocks until the previous pass sets the event at the end of its UI block.
            // Reset closes the event again, so another caller waits for this pass.
            revDataEvent.WaitOne();
            revDataEvent.Reset();
            // Then polls until the animation callbacks clear isPursue, so a new change never
            // starts while planets are still moving. Setting isPursue marks this pass as busy.
            while (isPursue)
            {
                Thread.Sleep(THREED_SLEEP_TIMES);
            }
            isPursue = true;
            List<PlantsInfo> addList = new List<PlantsInfo>();
            List<PlantsInfo> detList = new List<PlantsInfo>();
            // Every list and control change happens on the UI thread while this worker thread
            // waits in Invoke.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // 有新增或者减少链路时，记录下来
                Logger.Debug("Planets Begin Update planets connect new device list count is : " + devNewList.Count, "UpdatePlantsTask");
                for (int i = 0; i < devNewList.Count; i++)
                {
                    Logger.Debug($"Planets UpdatePlantsTask begin deal for n=[{i}]", "UpdatePlantsTask");
                    // 获取新增或者删除的设备
                    PlantsInfo basePlant = devNewList[i].baseTransPlanetsChange;
                    // Entries with a null id are skipped.
                    if (basePlant.PlantId == null)
                    {
                        Logger.Debug("Planets id is null", "UpdatePlantsTask");
                        continue;
                    }
                    // 新增链路，将其加入新增列表
                    if (devNewList[i].planetsStatus == PlanetsStatus.Add_PLANETS &&
                        !devCurrentList.Any(a => a.PlantId == basePlant.PlantId))
                    {
                        addList.Add(basePlant);
                    }
                    // 删除链路，将其加入删除列表
                    if (devNewList[i].planetsStatus == PlanetsStatus.DELETE_PLANETS &&
                        devCurrentList.Any(a => a.PlantId == basePlant.PlantId))
                    {
                        detList.Add(basePlant);
                    }
                }
                Logger.Debug($"Planets UpdatePlantsTask addCount =[{addList.Count}];detCount =[{detList.Count}]", "UpdatePlantsTask");
                // With nothing to apply, no animation will run to clear isPursue, so it is cleared
                // here.
                if (addList.Count == 0 && detList.Count == 0)
                {
                    Logger.Debug("The dev count of addList and detList is 0", "UpdatePlantsTask");
                    isPursue = false;
                }
                else
                {
                    // 暂停所有动画
                    StopAllRevolveAnimation(devCurrentList);
                    // 然后进行排序
                    devCurrentList.Sort((PlantsInfo a, PlantsInfo b) => { return a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle); });
                    // 删除列表，判断是否有删除设备
                    foreach (PlantsInfo plant in detList)
                    {
                        Logger.Debug("Planets UpdatePlanetsConnect delete from DevCurrentList, DevName is : " + plant.DeviceName, "UpdatePlantsTask");
                        // This Invoke is already on the UI thread, so the dispatcher runs it
                        // inline. After stopping backwork it blocks the UI for 100 ms, then
                        // removes the control.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Logger.Debug("Planets enter UI to delete", "UpdatePlantsTask");
                            if (plant.PlantObject != null)
                            {
                                Logger.Debug("Planets stop UI backwork", "UpdatePlantsTask");
                                plant.PlantObject.backwork.Stop();
                                Thread.Sleep(100);
                                LeftPanel.Children.Remove(plant.PlantObject);
                            }
                            // detList holds only ids found in devCurrentList, so First finds the
                            // planet.
                            PlantsInfo deletePlanet = devCurrentList.First(p => p.PlantId == plant.PlantId);
                            if (deletePlanet.IsDragging)
                            {
                                Logger.Debug("Planets current delete plant is dragging", "UpdatePlantsTask");
                                // A planet being dragged to the center is returned to its place
                                // before it is removed.
                                SetCenterPlantBack();
                            }
                            // Runs before the removal, so the planet being deleted still counts
                            // among the planets inside their track radius.
                            UpdateDeletePlanetsRightText(deletePlanet);
                            devCurrentList.Remove(deletePlanet);
                            // Re-spreads the remaining planets' pursue offsets with no reserved
                            // slot.
                            GetPlanetAngle(false);
                        }));
                    }
                    // 添加设备，判断是否有新增设备
                    foreach (PlantsInfo plant in addList)
                    {
                        Logger.Debug("Planets UpdatePlanetsConnect Add Into DevCurrentList, DevName is : " + plant.DeviceName, "UpdatePlantsTask");
                        // Each added planet is placed on the track, then the list is re-sorted and
                        // SetLocation repositions the planets by their new indexes.
                        AddPlanetsToTrack(plant);
                        devCurrentList.Add(plant);
                        devCurrentList.Sort((PlantsInfo a, PlantsInfo b) => { return a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle); });
                        // 根据排序的下标，获取设备的位置信息
                        SetLocation(devCurrentList);
                    }
                    BeginAnimation(addList);
                }
                Logger.Debug("Planets before revDataEvent.Set()", "UpdatePlantsTask");
                // Lets the next UpdatePlantsTask get past WaitOne, but isPursue still holds it
                // back until the animations finish.
                revDataEvent.Set();
                Logger.Debug("Planets after revDataEvent.Set()", "UpdatePlantsTask");
            }));

        }

        /// <summary>
        /// Shows the enabling string in either of two cases. The first is when the planet being
        /// deleted has StatusIsIng set, more than one planet sits inside its track radius and none
        /// is dragging. The second is when any other planet has StatusIsIng set. Otherwise it shows
        /// the description string. For example, deleting an -ing planet while it and one other
        /// planet sit inside their radius, with no drag, gives the enabling string.
        /// </summary>
        private void UpdateDeletePlanetsRightText(PlantsInfo deletePlanets)
        {
            if (deletePlanets == null)
            {
                Logger.Error("Planets UpdateDeletePlanetsRightText deletePlanets is null", "UpdateDeletePlanetsRightText");
                return;
            }
            // Planets whose Radius is below their trackRadius count as pulled in from the track.
            List<PlantsInfo> connPeerPlants = devCurrentList.FindAll(p => p.Radius < p.trackRadius);
            Logger.Debug($"Planets conncPeerPlants count:{connPeerPlants.Count} deletePlant StatusIsIng:{deletePlanets.StatusIsIng}", "UpdateDeletePlanetsRightText");
            List<PlantsInfo> conningPlants = devCurrentList.FindAll(p => p.StatusIsIng);
            List<PlantsInfo> ifDeletePlanets = conningPlants.FindAll(p => p.PlantId != deletePlanets.PlantId);
            if ((deletePlanets.StatusIsIng && connPeerPlants.Count > 1 && connPeerPlants.All(p => !p.IsDragging)) || ifDeletePlanets.Count > 0)
            {
                Logger.Debug("Planets contentText is enabling", "UpdateDeletePlanetsRightText");
                string contentText = provider.Document.SelectSingleNode(@"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLEING']").InnerText;
                UpdateStatusRightText(contentText, "");
            }
            else
            {
                Logger.Debug("Planets contentText is drag", "UpdateDeletePlanetsRightText");
                string contentText = provider.Document.SelectSingleNode(@"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION']").InnerText;
                UpdateStatusRightText(contentText, "");
            }
        }

        // 检查状态
        private void BeginAnimation(List<PlantsInfo> addList)
        {
            // Shows the enabled text for the first planet whose control reports Enabled. It then
            // runs a single pursue animation, or first a load animation for every added planet.
            // When the pursue animation finishes, a revolve animation starts if CheckStatus
            // returns false, and isPursue is cleared, which releases the wait in UpdatePlantsTask.
            Logger.Debug("Planets Update planets end device current list is : " + devCurrentList.Count, "BeginAnimation");
            PlantsInfo firstPlantFeaturing = devCurrentList.FirstOrDefault(p => p.PlantObject.FeatureState == FeatureStateW.Enabled);
            if (!string.IsNullOrEmpty(firstPlantFeaturing?.PlantId))
            {
                string contentText = provider.Document.SelectSingleNode(@"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLE']").InnerText;
                UpdateStatusRightText(contentText, firstPlantFeaturing.DeviceName);
            }
            if (addList.Count < 1)
            {
                // 如果没有新的添加动画，也没有任何链路开启，再进行公转一次，把中心区域设备复原，子设备位置调整至新的位置
                BeginPursueAnimation(devCurrentList, 1, () =>
                {
                    Logger.Debug("Planets Set Pursue to false", "BeginAnimation");
                    bool flag = CheckStatus(devCurrentList);
                    if (!flag)
                    {
                        Logger.Debug("Planets Begin to pursue animation", "BeginAnimation");
                        BeginRevolveAnimation(devCurrentList, 180);
                    }
                    isPursue = false;
                });
            }
            else
            {
                // count is shared by the load callbacks. The pursue animation starts only when
                // count reaches addList.Count, after the last load animation completes, in
                // whatever order they finish.
                int count = 0;
                foreach (PlantsInfo plant in addList)
                {
                    BeginPlantLoadAnimation(plant, () =>
                    {
                        count++;
                        if (count == addList.Count)
                        {
                            BeginPursueAnimation(devCurrentList, 1, () =>
                            {
                                Logger.Debug("Planets Set Pursue to false", "BeginAnimation");
                                bool flag = CheckStatus(devCurrentList);
                                if (!flag)
                                {
                                    Logger.Debug("Planets Begin to pursue animation", "BeginAnimation");
                                    BeginRevolveAnimation(devCurrentList, 180);
                                }
                                isPursue = false;
                            });
                        }
                    });
                }
            }
        }

        /// <summary>
        /// A null device or null CastState adds nothing. Because the device is still absent from
        /// devCurrentList, the next refresh tries it again.
        /// </summary>
        private void AddToNewDataList(List<BasePlantsStatus> newPlants, SuperDevVM data)
        {
            if (data == null)
            {
                Logger.Warn("data is null", "AddToNewDataList");
                return;
            }
            Logger.Debug("Planets AddToNewDataList Add Dev id:" + data.DevId, "AddToNewDataList");

            DevFeatureStateInfoW state = data.CastState;
            if (state == null)
            {
                Logger.Warn("state is null", "AddToNewDataList");
                return;
            }
            PlantsInfo transPlanetsChange = new PlantsInfo(data.DevId, 0, data.FeatureState);
            transPlanetsChange.SuperDevVM = data;
            transPlanetsChange.DeviceName = data.DevName;
            transPlanetsChange.ConnectStatus = data.ConnStatus;
            transPlanetsChange.DevFeatureType = state.GetDevFeature();
            BasePlantsStatus newPlant = new BasePlantsStatus();
            newPlant.baseTransPlanetsChange = transPlanetsChange;
            newPlant.planetsStatus = PlanetsStatus.Add_PLANETS;
            newPlants.Add(newPlant);
        }

        /// <summary>
        /// Wraps the existing PlantsInfo, so the delete path works on the same object whose
        /// PlantObject is removed from LeftPanel.
        /// </summary>
        private void DeleteToNewDataList(List<BasePlantsStatus> newPlants, PlantsInfo data)
        {
            Logger.Debug("Planets AddToNewDataList Delete Dev id:" + data?.PlantId, "DeleteToNewDataList");

            BasePlantsStatus newPlant = new BasePlantsStatus();
            newPlant.baseTransPlanetsChange = data;
            newPlant.planetsStatus = PlanetsStatus.DELETE_PLANETS;
            newPlants.Add(newPlant);
        }

        #endregion

        #region 鼠标操作
        private void MainWindowsButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove returns once the drag ends. Then, on a portrait primary screen no wider
                // than 800 times ScaleX with the acrylic effect on, the window is resized to the
                // viewbox's actual size.
                DragMove();
                if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight && SystemParameters.PrimaryScreenWidth <= 800 * PrimaryScreen.ScaleX && IsAcrylicEffective)
                {
                    if (this.Width != viewbox.ActualWidth || this.Height != viewbox.ActualHeight)
                    {
                        this.Width = viewbox.ActualWidth;
                        this.Height = viewbox.ActualHeight;
                    }
                }
            }
        }

        public void PlanetsControl(bool controlData)
        {
            
        }

        private void MainWindowsButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stores the release position relative to this window.
            clickPos = e.GetPosition(this);
        }
        #endregion

        // 设备使用技巧点击
        private void UseMachineSkillClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing is launched when the client wrapper is null.
            if (solvaZaClientWraper == null)
            {
                Logger.Debug("Planets UseMachineSkillClick solvaZaClientWraper is null", "UseMachineSkillClick");
                return;
            }
            solvaZaClientWraper.LaunchLannoNiaPage("para / useTips");
            Logger.Debug("Planets LaunchLannoNiaPage useTips", "UseMachineSkillClick");
        }
        #region 鼠标进入弹出框
        // 鼠标进入弹出信息框
        private void PopupMouseEnter(object sender, MouseEventArgs e)
        {
            // A Border sender sets popupEnter and any other sender sets noFoundPhoneEnter; in both
            // cases the popup is shown.
            if (sender is Border)
            {
                popupEnter = true;
            }
            else
            {
                noFoundPhoneEnter = true;
            }
            popupNotFoundPhone.Visibility = Visibility.Visible;
        }

        // 鼠标离开弹出信息框
        private void PopupMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Border)
            {
                popupEnter = false;
            }
            else
            {
                noFoundPhoneEnter = false;
            }
            // The popup hides only when both flags are false, so moving from the trigger onto
            // the popup keeps it shown.
            if (!popupEnter && !noFoundPhoneEnter)
            {
                popupNotFoundPhone.Visibility = Visibility.Hidden;
            }
        }

        // 没发现手机处理事件
        private void ConnectNowClick(object sender, RoutedEventArgs e)
        {
            // The popup is hidden before the null check, so it closes even when no page is
            // launched.
            popupNotFoundPhone.Visibility = Visibility.Hidden;
            if (solvaZaClientWraper == null)
            {
                Logger.Debug("Planets UseMachineSkillClick solvaZaClientWraper is null", "ConnectNowClick");
                return;
            }
            solvaZaClientWraper.LaunchLannoNiaPage("para /phone /connect");
            Logger.Debug("Planets LaunchLannoNiaPage MyPhoneConnectPage", "ConnectNowClick");
        }
        #endregion
    }
}
