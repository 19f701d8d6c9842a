/*
 * Moves a planet control as it is dragged over the canvas and decides what happens when it is
 * released: a tiny move counts as a click, a drop outside the connect radius sends the planet back
 * to its orbit, and a drop inside pulls it toward the center planet to start connecting. While
 * dragging, MouseMoveClick shifts the planet with a TranslateTransform, updates light effects and
 * plays a collision sound near the center planet; it also ends the drag itself through
 * LeftButtonUp when BoundsCheck fails. The handlers share window fields such as startPosition,
 * twoPlantLastDis, playCollideAudio and planetsDragPreemption, and they read the planet list held
 * by the PlanetsSetVM singleton. Each drop path ends in an animation whose callback re-adds mouse
 * handlers, starts connecting through DealSelection or restarts the revolve animation.
 */
using HwMdcClientW;
using EltaVel.Common;
using EltaVel.ViewModels;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EltaVel.Views
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// Guard for each mouse-move step: it returns false when the sender matched no planet, when
        /// the planet has no device id, or when the drag flag is already cleared. The event args
        /// are not used.
        /// </summary>
        bool CheckMouseMoveRelease(PlanetVM planet, MouseEventArgs e)
        {
            // The null-conditional makes a null planet count as an empty id, so the dereference of
            // planet further down is only reached with a real planet.
            if (string.IsNullOrEmpty(planet?.superDevInfo.DevId))
            {
                Logger.Error("Planets MouseMoveClick current planet id is null or empty or current planet is not dragging", "CheckMouseMoveRelease");
                return false;
            }
            // IsDragging going false is how the code sees that the left button is no longer held,
            // so the later move events are ignored.
            if (!planet.IsDragging)
            {
                Logger.Debug("PlanetsView Left Button is released");
                return false;
            }
            return true;
        }

        /// <summary>
        /// change device position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseMoveClick(object sender, MouseEventArgs e)
        {
            Logger.Debug("PlanetsView Enter MouseMoveClick");
            // The sender is compared by reference against the shared planet list, so only controls
            // held in that list are handled; any other sender yields null and is rejected by the
            // guard.
            PlanetVM planet = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p == sender);
          
            if(!CheckMouseMoveRelease(planet,e))
            {
                Logger.Error("Planets CheckMouseMoveRelease is false", "MouseMoveClick");
                return;
            }
            // The position is measured against the parent element, the same frame as
            // startPosition, so the difference is the drag offset.
            Point position = e.GetPosition(Parent as UIElement);
            // A new TranslateTransform is attached only when the planet has none, so later moves
            // update the same transform object.
            if (!(planet.RenderTransform is TranslateTransform trans))
            {
                trans = new TranslateTransform();
                planet.RenderTransform = trans;
            }
            // Worked example: startPosition (100,100) and pointer (130,90) give trans (30,-10). In
            // right-to-left layout the X offset is inverted below to 100-130 = -30, because the
            // visual X axis is mirrored.
            trans.X = position.X - startPosition.X;
            trans.Y = position.Y - startPosition.Y;
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                trans.X = startPosition.X - (position.X);
            }
            // When the offset would move the planet out of bounds, the drag is ended right here by
            // clearing IsDragging and running the same release logic as a button-up.
            if (!BoundsCheck(planet, new Point(trans.X, trans.Y)))
            {
                Logger.Error("Planets BoundsCheck is false", "MouseMoveClick");
                if (planet.IsDragging)
                {
                    planet.IsDragging = false;
                }
                LeftButtonUp(planet);
                return;
            }
            // plantCenterStartPosition is the planet's center when the drag began, so adding the
            // offset gives its current center; distance is then measured to the fixed Center
            // point.
            Point plantCenter = new Point(trans.X + plantCenterStartPosition.X, trans.Y + plantCenterStartPosition.Y);
            double distance = (plantCenter - Center).Length;
            Logger.Debug("PlanetsView Current distance between planet to centerpoint is:  " + distance);
            //复位光圈箭头角度
            SetEndLightRotate(planet);
            //设备是连接的
            if (planet.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED)
            {
                ComputerLightEffect.Visibility = Visibility.Visible;
                //设备拖拽中
                SetPlanetLightBgOpacity(planet, distance);
                SetCurrrntLightShodaw(plantCenter, planet);
            }
            //设备已经连接未移动中心设备
            TranslateTransform centerTran = CenterPlant.RenderTransform as TranslateTransform;
            // The center planet can itself be shifted by its own transform, so the collision
            // distance uses its current position and not Center. The cast assumes CenterPlant
            // already holds a TranslateTransform.
            Point centerCurrentPoint = new Point(Center.X + centerTran.X, Center.Y + centerTran.Y);
            double connect_distance = (plantCenter - centerCurrentPoint).Length;
            //变大并处于连接状态的设备
            List<PlanetVM> connects = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED && p != planet && p.superDevInfo.IsTrust && p.superDevInfo.Location == true);
            Logger.Debug(string.Format("Planets connects.Count=[{0}]", connects.Count));
            // An unconnected planet dragged beyond INSTANCE leaves the attraction zone: the
            // suction light is cleared once, the center planet goes back to zero offset, and
            // twoPlantLastDis = -1 marks that the next approach counts as a new collision.
            if (distance > INSTANCE && planet.superDevInfo.ConnectStatus != DeviceStateW.STATE_CONNECTED)
            {
                if (isPhaseSuction)
                {
                    SetConnectingPlanetsLightBg(planet, false);
                    isPhaseSuction = false;
                }
                centerTran.X = 0;
                centerTran.Y = 0;
                twoPlantLastDis = -1;
            }
            else
            {
                // The collision sound plays only when the gap crosses into 61.5 or less. Example:
                // last gap 70 and new gap 60 plays it once; a next gap of 55 does not play it
                // again because the last gap, 60, is no longer above 61.5.
                if (connect_distance <= 61.5)
                {
                    // playCollideAudio records that the sound already played during the drag, so
                    // the drop handlers skip a second playback.
                    if(twoPlantLastDis < 0 || twoPlantLastDis > 61.5)
                    {
                        twoPlantLastDis = connect_distance;
                        playCollideAudio = true;
                        PlayCollideAudio();
                    }
                }
                // The last gap is stored on every move, inside or outside the collision threshold,
                // so the entry test above compares against the previous step.
                twoPlantLastDis = connect_distance;

                // The attraction effect runs only in the ring between INNER_LINE and INSTANCE and
                // only while CheckStatus finds no other planet busy. Otherwise the light and
                // shadow are set with the false flag.
                if (distance <= INSTANCE && distance > INNER_LINE && !CheckStatus(PlanetsSetVM.GetInstance().planetsDevList))
                {
                    MouseMoveEnterInstance(planet, plantCenter, centerTran, connects, distance);
                }
                else
                {
                    SetPlanetLightBgOpacity(planet, distance, false);
                    SetCurrrntLightShodaw(plantCenter, planet, false);
                }
            }
        }

        /// <summary>
        /// left mouse up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseLeftButtonUpClick(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("PlanetsView Enter MouseLeftButtonUpClick");
            // The button-up handler finds the planet the same way as the move handler, by
            // reference match in the shared list.
            PlanetVM planet = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p == sender);
            // When the planet is missing or has no id, the center planet is still put back and the
            // drag flag is cleared if there is a planet, so the view does not stay mid-drag.
            if (string.IsNullOrEmpty(planet?.superDevInfo.DevId))
            {
                Logger.Error("PlanetsView Current planet id is null or empty");
                SetCenterPlantBack();
                if (planet != null)
                {
                    planet.IsDragging = false;
                }
                return;

            }
            // When the drag was already ended, for example by the bounds check during a move,
            // release has run once already and must not run again.
            if (!planet.IsDragging)
            {
                Logger.Error("PlanetsView Current planet is not dragging", "MouseLeftButtonUpClick");
                return;
            }
            //处理连接完成到竖提示光效设置
            LeftButtonUp(planet);
        }
        private void LeftButtonUp(PlanetVM planet)
        {
            // Mouse capture and the move and up handlers are removed first, so no further move
            // events arrive while the drop animations run.
            planet.ReleaseMouseCapture();
            RemoveMouseMoveEvent(planet);
            RemoveMouseUpEvent(planet);
            // Without a TranslateTransform there is no offset to judge the drop by, so the center
            // planet is reset and the drag is abandoned.
            if (!(planet.RenderTransform is TranslateTransform trans))
            {
                Logger.Error("PlanetsView Cannot give this planet a translate transform", "LeftButtonUp");
                SetCenterPlantBack();
                planet.IsDragging = false;
                return;
            }
            // The offset from the drag start decides between a click and a drop.
            Vector vec = new Vector(trans.X, trans.Y);
            // Movement of 0.5 units or less counts as a click, for example an offset of (0.3,
            // 0.4), whose length is 0.5.
            if (vec.Length <= 0.5)
            {
                MouseUpSingleClick(planet);
                return;
            }
            // Adding the control radius to the canvas left/top plus the offset gives the planet's
            // center in canvas coordinates, and delt is that center's distance from Center.
            Point target = new Point(Canvas.GetLeft(planet) + trans.X + PLANTS_CONTROL_RADIUS, Canvas.GetTop(planet) + trans.Y + PLANTS_CONTROL_RADIUS);
            double delt = (target - Center).Length;
            Logger.Debug("PlanetsView MouseLeftButtonUpClick current superDevInfo.DeviceName is" + planet.superDevInfo.DeviceName + ";distance is : " + delt + " from planet center to center planet center", "LeftButtonUp");
            // The planet returns to its orbit when dropped beyond INSTANCE or when another planet
            // is busy (CheckStatus skips the dragged planet). Otherwise the connect path runs.
            if (delt > INSTANCE || CheckStatus(PlanetsSetVM.GetInstance().planetsDevList, planet))
            {
                //不在连接范围内的回位
                MouseUpOutStance(planet, trans, target);
            }
            else
            {
                //检测merlin能力并获取该能力下已连接的设备
                CheckCenterDevPlanets(planet, delt);
            }
        }

        //多设备拖拽时自动连接方法
        private void CheckCenterDevPlanets(PlanetVM planet, double delt)
        {
            if (planet == null)
            {
                Logger.Error("PlanetsView Check out planet is null");
                return;
            }
            // Candidates are the trusted, located, connected planets other than the dropped one.
            // Their feature ids decide which of them are bumped away and which gather with the new
            // one.
            List<PlanetVM> offConnectList = PlanetsSetVM.GetInstance().planetsDevList.Where(p => p.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED && p != planet && p.superDevInfo.IsTrust && p.superDevInfo.Location == true).ToList();
            Logger.Debug("PlanetsView off connect Dev list count:" + offConnectList.Count);
            // The preemption flag is set before sorting, so MultiDeviceMouseUpInStance later maps
            // it to DRAG_PREEMPTION. MouseUpInStance recomputes it for itself.
            planetsDragPreemption = true;
            List<PlanetVM> resultList = OffConnectedPlants(offConnectList, planet);
            // A null result (no connected planets) and an empty result both take the single-planet
            // path below.
            if (resultList != null && resultList.Count > 0)
            {
                Logger.Debug("PlanetsView resultList count:" + resultList.Count);
                ResetPlantRenderTrans(CenterPlant);
                ResetPlantRenderTrans(planet);
                planet.IsDragging = false;
                // The counter is captured by every callback, so MultiDeviceMouseUpInStance runs
                // only once, after the last of the resultList.Count location animations has
                // reported back.
                int nextCount = 0;
                for (int i = 0; i < resultList.Count; i++)
                {
                    ResetPlantRenderTrans(resultList[i]);
                    //返回连接结果布局
                    BeginCorrectLocationAnimation(resultList[i], delt, planet, 0.5, () => {
                        nextCount++;
                        if (nextCount == resultList.Count)
                        {
                            //返回完成结果布局
                            MultiDeviceMouseUpInStance(planet, delt);
                        }
                    });
                }
            }
            else
            {
                // No planet stays connected alongside this one, so only the dropped planet is
                // animated into the connect orbit.
                MouseUpInStance(planet, delt);
            }
        }

        /// <summary>
        /// set central plants back
        /// </summary>
        private void SetCenterPlantBack()
        {
            //return center planet and clean animation
            CenterPlant.RenderTransform = null;
            // Clearing the transform and placing the control at Center minus CENTER_RADIUS puts
            // the center planet's middle exactly on Center, undoing any pull from a drag.
            CenterPlant.SetValue(Canvas.LeftProperty, (Center.X - CENTER_RADIUS));
            CenterPlant.SetValue(Canvas.TopProperty, (Center.Y - CENTER_RADIUS));
        }

        /// <summary>
        /// center plant return back
        /// </summary>
        /// <param name="story"></param>
        /// <param name="delt"></param>
        /// <param name="child"></param>
        private void CorrectCenterPlantBack(Storyboard story, double delt, PlanetVM child)
        {
            //计算最终坐标值，运行时移动中心设备和子设备坐标回正
            double newChildLeft = Center.X + COORDINATION_RADIUS / delt * (Canvas.GetLeft(child) + PLANTS_CONTROL_RADIUS - Center.X);
            // The child center is scaled along its ray from Center so it lands at
            // COORDINATION_RADIUS. Example: Center.X 400, child center X 600, delt 200 and a
            // radius of 100 give 400 + 100/200*200 = 500. The value is a center coordinate, not a
            // left edge.
            double newChildTop = Center.Y + COORDINATION_RADIUS / delt * (Canvas.GetTop(child) + PLANTS_CONTROL_RADIUS - Center.Y);
            double childOffsetX = newChildLeft - (Canvas.GetLeft(child) + PLANTS_CONTROL_RADIUS);
            double childOffsetY = newChildTop - (Canvas.GetTop(child) + PLANTS_CONTROL_RADIUS);
            double centerOffsetX = Center.X - (Canvas.GetLeft(CenterPlant) + CENTER_RADIUS);
            double centerOffsetY = Center.Y - (Canvas.GetTop(CenterPlant) + CENTER_RADIUS);
            // Fresh transforms start at zero, so the animations move both controls by the computed
            // offsets from their current canvas positions.
            CenterPlant.RenderTransform = new TranslateTransform();
            child.RenderTransform = new TranslateTransform();
            //坐标移动动画
            DoubleAnimation childLeftAnimation = GetDoubleAnimation(child, childOffsetX, true, CENTER_PLANET_BACK_TIME);
            DoubleAnimation childTopAnimation = GetDoubleAnimation(child, childOffsetY, false, CENTER_PLANET_BACK_TIME);
            DoubleAnimation centerLeftAnimation = GetDoubleAnimation(CenterPlant, centerOffsetX, true, CENTER_PLANET_BACK_TIME);
            DoubleAnimation centerTopAnimation = GetDoubleAnimation(CenterPlant, centerOffsetY, false, CENTER_PLANET_BACK_TIME);
            // The animations are only added here; the caller owns the storyboard and must begin
            // it.
            story.Children.Add(childLeftAnimation);
            story.Children.Add(childTopAnimation);
            story.Children.Add(centerLeftAnimation);
            story.Children.Add(centerTopAnimation);
            // IsBackCentering marks the child as being moved back toward the center while the
            // caller's storyboard runs.
            child.IsBackCentering = true;

        }

        /// <summary>
        /// 检查是否有正在进行 删除，退出，注销等过程
        /// </summary>
        /// <param name="plants">设备列表</param>
        /// <param name="planet">当前设备</param>
        /// <returns></returns>
        private bool CheckStatus(List<PlanetVM> plants, PlanetVM planet = null)
        {
            Logger.Debug("PlanetsView Enter check plants status");
            // Planets in the featured, disconnecting, connectable or connecting state, or flagged
            // StatusIsIng, are gathered, excluding the given planet. A null planet excludes
            // nothing.
            IEnumerable<PlanetVM> connectList = plants.Where(a => a != planet && a.superDevInfo.IsTrust && a.superDevInfo.Location == true && (a.superDevInfo.ConnectStatus == DeviceStateW.STATE_FEATRUED || a.superDevInfo.ConnectStatus == DeviceStateW.STATE_DISCONNECTING || a.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTABLE || a.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTING || a.StatusIsIng));
            Logger.Debug("PlanetsView Current doing Feature or connect numbers is : " + connectList.Count());
            // The count then drops for each gathered planet that is not really busy: connected or
            // unconnectable ones, which are here only through StatusIsIng, and idle connectable
            // ones. Example: one connecting and one idle connectable planet give 2 - 1 = 1, which
            // counts as busy.
            int tempNum = connectList.Count();
            foreach (PlanetVM connector in connectList)
            {
                Logger.Debug("Planets status doing Connecting or Featuring superDevInfo.DeviceName=[" + connector.superDevInfo.DeviceName + "],"
                    + string.Format("Connecting status = [{0}]", connector.superDevInfo.ConnectStatus));
                if (connector.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED)
                {
                    tempNum--;
                }
                else if (connector.superDevInfo.ConnectStatus == DeviceStateW.STATE_UNCONNECTABLE)
                {
                    tempNum--;
                }
                // An idle connectable planet not marked StatusIsIng is not busy either.
                else if (connector.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTABLE && !connector.StatusIsIng)
                {
                    tempNum--;
                }
            }
            Logger.Debug("PlanetsView Judge over Current doing Feature or connect numbers is : " + tempNum);
            // Any remaining planet means a connect, feature or disconnect process is running, and
            // callers then block a new connection.
            return tempNum > 0;
        }

        /// <summary>
        /// 检查设备是否已连接上MDC
        /// </summary>
        /// <returns></returns>
        private bool CheckPlantFeatureStatus()
        {
            // The loop returns true at the first planet that is connected or featured. An empty
            // list returns false.
            for (int i = 0; i < PlanetsSetVM.GetInstance().planetsDevList.Count; i++)
            {
                PlanetVM planet = PlanetsSetVM.GetInstance().planetsDevList[i];
                Logger.Debug("Plants enter CheckPlantFeatureStatus");
                Logger.Debug($"planet.FeatureStatus=[{planet.superDevInfo.ConnectStatus}]");
                if (planet.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED || planet.superDevInfo.ConnectStatus == DeviceStateW.STATE_FEATRUED)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断正在执行动作的设备
        /// </summary>
        /// <param name="planet">planet</param>
        /// <returns></returns>
        private bool CheckPlantDoingStatus(PlanetVM planet)
        {
            Logger.Debug("Plants enter CheckPlantDoingStatus");
            Logger.Debug($"planet.FeatureStatus=[{planet.superDevInfo.ConnectStatus}]," +
                         $"planet.StatusIsIng=[{planet.StatusIsIng}]");
            // Busy means featured, disconnecting or flagged StatusIsIng. A plain connected state
            // does not count here, which is why callers test it separately.
            return planet.superDevInfo.ConnectStatus == DeviceStateW.STATE_FEATRUED ||
                   planet.superDevInfo.ConnectStatus == DeviceStateW.STATE_DISCONNECTING ||
                   planet.StatusIsIng == true;
        }

        /// <summary>
        /// 多设备拖拽处理(入口)
        /// </summary>
        /// <param name="planet"></param>
        /// <param name="delt"></param>
        private void MultiDeviceMouseUpInStance(PlanetVM planet, double delt)
        {
            Logger.Debug("PlanetsView  Multi drag planet is : " + planet.superDevInfo.DeviceName + " Whice location in instance when left mouse up");
            TranslateTransform centerTran = CenterPlant.RenderTransform as TranslateTransform;
            // Mouse-down is added first and then removed again for an unconnected planet, so the
            // planet stays clickable only when it is already connected.
            AddMouseDownEvent(planet);
            if (planet.superDevInfo.ConnectStatus != DeviceStateW.STATE_CONNECTED)
            {
                RemoveMouseDownEvent(planet);
                DealSelection(planet);
                //碰撞成功后播放连接状态下的相应动画
                if (planetsDragPreemption)
                {
                    // The preemption flag set before sorting becomes the collaboration mode and is
                    // then cleared, so the next drop starts from false.
                    planetsDragCollaboration = DragSynergyStatus.DRAG_PREEMPTION;
                }
                else
                {
                    planetsDragCollaboration = DragSynergyStatus.DRAG_NORMAL;
                }
                planetsDragPreemption = false;
                planet.ChangePlanetAnimation(true, true);
                planet.Radius = COORDINATION_RADIUS;
                planet.StatusIsIng = true;
                Logger.Debug(string.Format("change StatusIsIng to {0}, devName : {1}", planet.StatusIsIng, planet.superDevInfo.DeviceName));
                // A collision sound that already played during the drag is only consumed here.
                // Otherwise it plays now, so each connect plays the sound once.
                if (playCollideAudio)
                {
                    playCollideAudio = false;
                }
                else
                {
                    PlayCollideAudio();
                }
                planet.IsBackCentering = false;
            }

            // Both branches end with IsBackCentering cleared and the position animation. Its
            // callback stops and restarts the revolve animation for all planets with the value
            // 180.
            planet.IsBackCentering = false;
            BeginModifyPositionAnimation(planet, 1.0, () =>
            {
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            });
        }

        /// <summary>
        /// mouse up plant in instance
        /// </summary>
        /// <param name="planet"></param>
        /// <param name="delt"></param>
        private void MouseUpInStance(PlanetVM planet, double delt)
        {
            Logger.Debug("PlanetsView The planet is : " + planet.superDevInfo.DeviceName + " Whice location in instance when left mouse up");
            TranslateTransform centerTran = CenterPlant.RenderTransform as TranslateTransform;
            ResetPlantRenderTrans(CenterPlant);
            ResetPlantRenderTrans(planet);
            //多设备拖拽防止碰撞动画最后未结束
            List<PlanetVM> connects = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED && p != planet && p.superDevInfo.IsTrust && p.superDevInfo.Location == true);
            // Preemption is true only when other connected planets remain, and it is consumed when
            // the planet starts connecting in the callback below.
            planetsDragPreemption = false;
            if (connects.Count > 0)
            {
                planetsDragPreemption = true;
            }
            // The same radial scaling as CorrectCenterPlantBack moves the planet's center onto the
            // COORDINATION_RADIUS circle along its line to Center.
            double newChildLeft = Center.X + COORDINATION_RADIUS / delt * (Canvas.GetLeft(planet) + PLANTS_CONTROL_RADIUS - Center.X);
            double newChildTop = Center.Y + COORDINATION_RADIUS / delt * (Canvas.GetTop(planet) + PLANTS_CONTROL_RADIUS - Center.Y);
            Point target = new Point(newChildLeft, newChildTop);
            // Every step after the 0.5 animation sits in its callback, so connecting begins only
            // once the planet has settled. The callback also runs at once when the animation is
            // refused.
            BeginBackCenterAnimation(planet, target, 0.5,
                () =>
                {
                planet.IsDragging = false;
                AddMouseDownEvent(planet);
                    // An unconnected planet starts connecting: DealSelection, the collaboration
                    // mode, the animation change, the connect radius, StatusIsIng and the
                    // collision sound. Unlike the connected branch, it does not restart the
                    // revolve animation here.
                    if (planet.superDevInfo.ConnectStatus != DeviceStateW.STATE_CONNECTED)
                    {
                        RemoveMouseDownEvent(planet);
                        DealSelection(planet);
                    //碰撞成功后播放连接状态下的相应动画
                    if (planetsDragPreemption)
                    {
                        planetsDragCollaboration = DragSynergyStatus.DRAG_PREEMPTION;
                    }
                    else
                    {
                        planetsDragCollaboration = DragSynergyStatus.DRAG_NORMAL;
                    }
                    planetsDragPreemption = false;
                    planet.ChangePlanetAnimation(true, true);
                        planet.Radius = COORDINATION_RADIUS;
                        planet.StatusIsIng = true;
                    Logger.Debug(string.Format("change StatusIsIng to {0}, devName : {1}", planet.StatusIsIng, planet.superDevInfo.DeviceName));
                    if (playCollideAudio)
                    {
                        playCollideAudio = false;
                    }
                    else
                    {
                        PlayCollideAudio();
                    }
                    planet.IsBackCentering = false;
                    }
                    else
                    {
                        // An already connected planet is only repositioned, and the revolve
                        // animation is restarted once that finishes.
                        planet.IsBackCentering = false;
                        BeginModifyPositionAnimation(planet, 1.0,
                            () =>
                            {
                                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                            });
                    }
                });
        }

        /// <summary>
        /// mouse up plant out of instance
        /// </summary>
        /// <param name="planet"></param>
        /// <param name="trans"></param>
        /// <param name="plantPoint"></param>
        private void MouseUpOutStance(PlanetVM planet, TranslateTransform trans, Point plantPoint)
        {
            // The name label is shown again, and the center planet and the planet's drag offset
            // are reset before the return animation starts.
            planet.ChangeDevNameText(Visibility.Visible);
            SetCenterPlantBack();
            Logger.Debug("PlanetsView not to connect set it to origin position origin angle is : " + planet.PlantCurrentAngle);
            ResetPlantRenderTrans(planet);
            planet.SetConnectingPlanetsLightBg(false);
            RemoveMouseDownEvent(planet);

            // A busy or connected planet is flagged StatusIsIng and put back on its track radius.
            // The flag also makes the same test after the animation pick DealSelection, unless the
            // flag is changed in the meantime.
            if (CheckPlantDoingStatus(planet) || planet.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED)
            { 
                Logger.Debug($"MouseUpOutStance=>planet.ConnectStatus=[{planet.superDevInfo.ConnectStatus}]");
                planet.StatusIsIng = true;
                Logger.Debug(string.Format("change StatusIsIng to {0}, devName : {1}", planet.StatusIsIng, planet.superDevInfo.DeviceName));
                planet.ChangePlanetAnimation(true, false);
                planet.Radius = planet.trackRadius;
            }

            // The status is checked again after the 0.5 return, because it can change while the
            // planet is moving.
            BeginOutBackAnimation(planet, 0.5, () =>
            {
                planet.IsDragging = false;
                // A busy or connected planet goes to DealSelection and gets no mouse-down handler
                // back. An idle planet becomes clickable again.
                if (CheckPlantDoingStatus(planet) || planet.superDevInfo.ConnectStatus == DeviceStateW.STATE_CONNECTED)
                {
                    Logger.Debug("Plants DealSelection...");
                    DealSelection(planet);
                }
                else
                {
                    AddMouseDownEvent(planet);
                    // The revolve animation is restarted only when no other planet is busy.
                    // Otherwise it is left as it is.
                    if(!CheckStatus(PlanetsSetVM.GetInstance().planetsDevList, planet))
                    {
                        StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                        BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                    }
                }
            });
        }

        private void NotFindPhoneClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("NotFindPhoneClick...");
            // The help page opens only when MDCUtilsW.IsChinaPC returns true. Any other PC only
            // logs a warning.
            if (!MDCUtilsW.IsChinaPC())
            {
                Logger.Warn("[PlanetsView] Not China PC");
                return;
            }

            // The call returns without opening anything or reporting a click when no ClientMgr
            // instance is available.
            if (Singleton<ClientMgr>.GetInstance == null)
            {
                Logger.Error("ClientMgr is null");
                return;
            }

            // OpenUrl gets a page key and a region code, and the FAQ click is reported only after
            // the page has been requested.
            Singleton<ClientMgr>.GetInstance.OpenUrl("PlanetConnectFaq", "CN");
            DataReporter.ClickFaq();
        }


        private void MouseUpSingleClick(PlanetVM planet)
        {
            Logger.Debug("Plants enter MouseUpSingleClick");
            // A planet already on the connect orbit (radius COORDINATION_RADIUS) keeps its name
            // hidden, while others show it again.
            if (planet.Radius != COORDINATION_RADIUS)
            {
                planet.ChangeDevNameText(Visibility.Visible);
            }
            planet.IsDragging = false;
            // A click ends the drag without moving anything and restarts the revolve animation for
            // all planets.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
        }

        /// <summary>
        /// 匹配能力下未连接设备
        /// </summary>
        /// <param name="connectedPlants"></param>
        /// <param name="currentPlanet"></param>
        /// <returns></returns>
        private List<PlanetVM> OffConnectedPlants(List<PlanetVM> connectedPlants, PlanetVM currentPlanet)
        {
            // A null return tells the caller there is nothing to sort, and the caller then uses
            // the single-planet connect path.
            if (connectedPlants.Count <= 0)
            {
                return null;
            }
            Logger.Debug("PlanetsView Enter OffConnected Plants");
            Logger.Debug("PlanetsView Start featureId:" + currentPlanet.superDevInfo.FeatureId);
            List<PlanetVM> disConnectList = new List<PlanetVM>();
            List<PlanetVM> offConnectList = new List<PlanetVM>();
            // A keyboard planet and non-keyboard planets are kept apart: the group that cannot
            // stay with the dropped planet is bumped off, and the other group is returned to
            // gather with it.
            switch (currentPlanet.superDevInfo.FeatureId)
            {
                // The device, airshare and screen features share one rule: connected non-keyboard
                // planets are bumped and connected keyboard planets stay.
                case DevFeatureW.FEATURE_SUPER_DEVICE:
                    disConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    offConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    break;
                case DevFeatureW.FEATURE_SUPER_AIRSHARE:
                    disConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    offConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    break;
                case DevFeatureW.FEATURE_SUPER_SCREEN:
                    disConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    offConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    break;
                // A dropped keyboard planet reverses the rule: other keyboard planets are bumped
                // and non-keyboard planets stay. Any other feature id leaves both lists empty, so
                // nothing is bumped and the caller takes the single-planet path.
                case DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD:
                    disConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    offConnectList = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.FEATURE_SUPER_VIRTUALKEYBOARD)
                        .ToList();
                    break;
            }
            // The bump animations start before the list that stays is returned, so both run side
            // by side.
            OffConnectPlanetsAnimation(disConnectList);
            return offConnectList;
        }

        /// <summary>
        /// 未连接设备碰撞动画
        /// </summary>
        /// <param name="disConnectList"></param>
        private void OffConnectPlanetsAnimation(List<PlanetVM> disConnectList)
        {
            Logger.Debug("off connect dev count:" + disConnectList.Count);
            for (int i = 0; i < disConnectList.Count; i++)
            {
                // Each bumped planet goes back to its track radius, changes animation state, plays
                // a 1.0 bump animation and loses its connecting light.
                disConnectList[i].Radius = disConnectList[i].trackRadius;
                disConnectList[i].ChangePlanetAnimation(true, false);
                BeginOffConnectAnimation(disConnectList[i], 1.0);
                disConnectList[i].SetConnectingPlanetsLightBg(false);
            }
        }

        /// <summary>
        /// plants back center animation , plant back to connect position after dragging
        /// </summary>
        /// <param name="planet">back planet</param>
        /// <param name="plantEnd">back position</param>
        /// <param name="time">back time</param>
        /// <param name="backCompleted">return operation after back</param>
        private void BeginBackCenterAnimation(PlanetVM planet, Point plantEnd, double time, Action backCompleted)
        {
            try
            {
                Logger.Debug("PlanetsView enter Begin Back Center Animation");
                // When CheckAnimationLegal refuses, the callback still runs at once, so callers
                // that continue inside it are not left waiting.
                if (!CheckAnimationLegal(planet))
                {
                    Logger.Error("PlanetsView param is illegal");
                    backCompleted?.Invoke();
                    return;
                }

                // Both offsets are read before the transforms are reset, so they are measured from
                // the canvas positions to the planet's target and to Center.
                double to_x = plantEnd.X - (Canvas.GetLeft(planet) + PLANTS_CONTROL_RADIUS);
                double to_y = plantEnd.Y - (Canvas.GetTop(planet) + PLANTS_CONTROL_RADIUS);

                double center_to_x = Center.X - (Canvas.GetLeft(CenterPlant) + CENTER_RADIUS);
                double center_to_y = Center.Y - (Canvas.GetTop(CenterPlant) + CENTER_RADIUS);
                // The old transforms are reset and new zeroed ones attached, so the four
                // animations move each control by exactly those offsets.
                ResetPlantRenderTrans(planet);
                ResetPlantRenderTrans(CenterPlant);

                planet.RenderTransform = new TranslateTransform();
                CenterPlant.RenderTransform = new TranslateTransform();

                var left_ani = GetDoubleAnimation(planet, to_x, true, time);
                var top_ani = GetDoubleAnimation(planet, to_y, false, time);
                var center_left_ani = GetDoubleAnimation(CenterPlant, center_to_x, true, time);
                var center_top_ani = GetDoubleAnimation(CenterPlant, center_to_y, false, time);
                Storyboard transform_ani = new Storyboard
                {
                    Children =
                                   {
                                       left_ani,
                                       top_ani,
                                       center_left_ani,
                                       center_top_ani,
                                   }
                };
                // After completion both transforms are reset again before the callback runs, so
                // the callback sees the planets without a leftover offset.
                transform_ani.Completed += (sender, ex) =>
                {
                    ResetPlantRenderTrans(planet);
                    ResetPlantRenderTrans(CenterPlant);
                    Logger.Debug("PlanetsView BeginBackCenterAnimation is completed");
                    backCompleted?.Invoke();
                };
                // IsBackCentering is set only after the storyboard starts, and it stays true until
                // a callback clears it.
                transform_ani.Begin();
                planet.IsBackCentering = true;
                Logger.Debug("PlanetsView enter Begin Back Center Animation");
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed without calling backCompleted, so the
                // follow-up steps in the callback do not run.
                Logger.Error(string.Format("exception:ex.result=[{0}]", ex.HResult));
                Logger.Debug("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]");
            }
        }
    }
}
