/*
 * Drags the orbiting planet elements in this window and, by the distance reached from the point
 * Center, either connects them to the central element or sends them back to their orbit.
 * Mouse-down on a planet's TrackPoint checks that nothing else is animating, stops all revolving,
 * records the start positions and hooks mouse-move and mouse-up on the planet. Mouse-move turns
 * the mouse offset into a translate transform, plays a collide sound, and pulls the central
 * element and busy planets toward the dragged one. Mouse-up picks a single click, a drop outside
 * INSTANCE, or a drop inside it; each path ends in an animation whose callback resets IsDragging.
 * The handlers share devCurrentList and fields such as startPosition, isPhaseSuction,
 * twoPlantLastDis and playCollideAudio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using VelveNia.Common;
using VelveNia.Utils;

namespace VelveNia.Views.PlanetsControls
{
    public partial class PlanetsConnect : Window
    {
        /// <summary>
        /// Animates a planet from where it is now back to its orbit point at PlantCurrentAngle and
        /// Radius, and calls offCompleted once the storyboard ends. When the call returns early on
        /// a guard, offCompleted is invoked right away, so callers that wait on it still go on.
        /// </summary>
        private void BeginOffConnectAnimation(PlantsInfo plant, double time, Action offCompleted = null)
        {
            try
            {
                Logger.Debug("Planets Enter BeginOffConnectAnimation." +
                          "DeviceName:" + plant.DeviceName,
                          "BeginOffConnectAnimation");

                plant.PlantObject.SetConnectingPlanetsLightBg(false);
                // Hides the shared light effect when the planet was last busy, before any guard
                // can return, so the effect is cleared even when no animation runs.
                if (plant.LastStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
                {
                    this.ComputerLightEffect.Visibility = Visibility.Collapsed;
                }


                if (!CheckAnimationLegal(plant))
                {
                    Logger.Error("Planets param is illegal", "BeginOffConnectAnimation");
                    offCompleted?.Invoke();
                    return;
                }

                // A second call while the first animation is still running is refused here, so two
                // storyboards never fight over the same transform.
                if (plant.IsOffConnecting)
                {
                    Logger.Error("Planets current plant IsOffConnecting",
                            "BeginOffConnectAnimation");
                    offCompleted?.Invoke();
                    return;
                }

                // A position-change animation that is still in progress is cut short: the flag is
                // cleared and the transform is reset, unless the planet is revolving.
                if (plant.IsModifying)
                {
                    plant.IsModifying = false;
                    Logger.Error("Planets current plant IsModifying",
                            "BeginOffConnectAnimation");
                    if (plant.PlantObject.RenderTransform != null && !plant.IsRevolving)
                    {
                        SetPlantLocation(plant);
                    }
                }

                // The stale transform is cleared first and a fresh TranslateTransform is set
                // below; the new storyboard then animates from a zero offset.
                ResetPlantRenderTrans(plant.PlantObject);

                Logger.Debug(string.Format("Planets Enter BeginOffConnectAnimation:" +
                    "Left=[{0}];", Canvas.GetLeft(plant.PlantObject)) +
                    string.Format("Top=[{0}]", Canvas.GetTop(plant.PlantObject)),
                    "BeginOffConnectAnimation");
                plant.PlantObject.RenderTransform = new TranslateTransform();
                // Orbit point minus the planet's current center, which the code takes as
                // Canvas.Left or Top plus 37. Y uses minus sine because screen Y grows downward:
                // at angle 90 and Radius 100 the target is (Center.X, Center.Y - 100).
                double deltX = Center.X + plant.Radius * Math.Cos(plant.PlantCurrentAngle * Math.PI / 180.0) -
                    (Canvas.GetLeft(plant.PlantObject) + 37.0);
                double deltY = Center.Y - plant.Radius * Math.Sin(plant.PlantCurrentAngle * Math.PI / 180.0) -
                    (Canvas.GetTop(plant.PlantObject) + 37.0);

                DoubleAnimation animationH =
                    GetDoubleAnimation(plant.PlantObject, deltX, true, time);
                DoubleAnimation animationV =
                    GetDoubleAnimation(plant.PlantObject, deltY, false, time);

                Logger.Debug(string.Format("Planets Enter BeginOffConnectAnimation:" +
                    "deltX=[{0}];deltY=[{1}]", deltX, deltY),
                    "BeginOffConnectAnimation");

                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(animationH);
                storyboard.Children.Add(animationV);
                // The completion handler captures plant and offCompleted, clears IsOffConnecting
                // and only then hands control back to the caller.
                storyboard.Completed +=
                    delegate (object sender, EventArgs ex)
                    {
                        Logger.Debug("Planets BeginOffConnectAnimation Completed." +
                                "DeviceName:" + plant.DeviceName,
                            "BeginOffConnectAnimation");
                        // The reset is skipped when the planet has started revolving meanwhile,
                        // because the revolve animation then owns its position.
                        if (plant.PlantObject.RenderTransform is TranslateTransform transform
                            && !plant.IsRevolving)
                        {
                            SetPlantLocation(plant);
                        }

                        plant.IsOffConnecting = false;
                        offCompleted?.Invoke();
                    };
                Logger.Debug(string.Format("before begin,plant.PlantObject.RenderTransform=[{0}]",
                     plant.PlantObject.RenderTransform),
                     "BeginOffConnectAnimation");
                storyboard.Begin(plant.PlantObject);
                Logger.Debug("after begin", "BeginOffConnectAnimation");
                // The flag is set only after Begin, so it never stays set when Begin throws; the
                // completion handler is what clears it.
                plant.IsOffConnecting = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, so an animation failure never reaches
                // the UI event that started it.
                Logger.Error("exception:ex.Message=[" + ex.Message +
                        "], ex.StackTrace=[" + ex.StackTrace + "]",
                        "BeginOffConnectAnimation");
            }
        }

        /// <summary>
        /// Puts a planet back on its canvas position by clearing its render transform; the name is
        /// kept for its callers.
        /// </summary>
        private void SetPlantLocation(PlantsInfo plant)
        {
            Logger.Debug("Set Plant Location DeviceName is:" + plant.DeviceName, "SetPlantLocation");
            ResetPlantRenderTrans(plant.PlantObject);
        }

        /// <summary>
        /// Hooks the left-button-down handler on the planet's TrackPoint. The delegate is created
        /// once and stored on the plant, so later removals refer to the same delegate.
        /// </summary>
        private void AddMouseDownEvent(PlantsInfo plant)
        {
            Logger.Debug("Planets Enter MouseDownEvent Handler Add", "AddMouseDownEvent");
            if (plant.MouseButtonDownDelegate == null)
            {
                Logger.Debug("Planets Enter MouseButtonDownDelegate New",
                    "AddMouseDownEvent");
                plant.MouseButtonDownDelegate = MouseLeftButtonDownClick;
            }
            // Removing before adding keeps repeated calls from stacking duplicate handlers on the
            // same element.
            plant.PlantObject.TrackPoint.RemoveHandler(
                UIElement.MouseLeftButtonDownEvent,
                plant.MouseButtonDownDelegate
                );
            // The true argument (handledEventsToo) makes the handler run even when a child element
            // has already marked the event handled.
            plant.PlantObject.TrackPoint.AddHandler(
                UIElement.MouseLeftButtonDownEvent,
                plant.MouseButtonDownDelegate,
                true
                );
        }

        /// <summary>
        /// Detaches the mouse-down handler so the planet ignores new presses, for example while it
        /// is animating or selected. Without a stored delegate there is nothing to remove.
        /// </summary>
        private void RemoveMouseDownEvent(PlantsInfo plant)
        {
            Logger.Debug("Planets Enter MouseDownEvent Handler Remove",
                "RemoveMouseDownEvent");
            if (plant.MouseButtonDownDelegate == null)
            {
                Logger.Debug("Planets MouseDownEvent Handler is Null",
                    "RemoveMouseDownEvent");
                return;
            }
            plant.PlantObject.TrackPoint.RemoveHandler(
                UIElement.MouseLeftButtonDownEvent,
                plant.MouseButtonDownDelegate
                );
        }

        /// <summary>
        /// Hooks mouse-move on the planet element itself, not on TrackPoint; together with
        /// CaptureMouse this keeps move events arriving while the cursor is outside the planet.
        /// </summary>
        private void AddMouseMoveEvent(PlantsInfo plant)
        {
            Logger.Debug("Planets Enter MouseMoveEvent Handler Add",
                "AddMouseMoveEvent");
            if (plant.MouseMoveDelegate == null)
            {
                Logger.Debug("Planets Enter MouseMoveEventDelegate New", "AddMouseMoveEvent");
                plant.MouseMoveDelegate = MouseMoveClick;
            }
            plant.PlantObject.RemoveHandler(
                UIElement.MouseMoveEvent,
                plant.MouseMoveDelegate
                );
            // As with mouse-down, the handler is removed first and then added with
            // handledEventsToo set, so it is attached exactly once.
            plant.PlantObject.AddHandler(
                UIElement.MouseMoveEvent,
                plant.MouseMoveDelegate,
                true
                );
        }

        /// <summary>
        /// Stops drag tracking once the button is released; LeftButtonUp calls this.
        /// </summary>
        private void RemoveMouseMoveEvent(PlantsInfo plant)
        {
            Logger.Debug("Planets Enter MouseMoveEvent Handler Remove",
                "RemoveMouseMoveEvent");
            if (plant.MouseButtonDownDelegate == null)
            {
                Logger.Debug("Planets MouseMoveEvent Handler is Null",
                    "RemoveMouseMoveEvent");
                return;
            }
            plant.PlantObject.RemoveHandler(
                UIElement.MouseMoveEvent,
                plant.MouseMoveDelegate
                );
        }

        /// <summary>
        /// Hooks left-button-up on the planet element, which is where the release arrives while the
        /// mouse is captured.
        /// </summary>
        private void AddMouseUpEvent(PlantsInfo plant)
        {
            Logger.Debug("Planets Enter MouseUpEvent Handler Add",
                "AddMouseUpEvent");
            if (plant.MouseButtonUpDelegate == null)
            {
                Logger.Debug("Planets Enter MouseUpEventDelegate New", "AddMouseUpEvent");
                plant.MouseButtonUpDelegate = MouseLeftButtonUpClick;
            }
            plant.PlantObject.RemoveHandler(
                UIElement.MouseLeftButtonUpEvent,
                plant.MouseButtonUpDelegate
                );
            plant.PlantObject.AddHandler(
                UIElement.MouseLeftButtonUpEvent,
                plant.MouseButtonUpDelegate,
                true
                );
        }

        /// <summary>
        /// Detaches the release handler so a later click on the planet does not replay the drop
        /// logic.
        /// </summary>
        private void RemoveMouseUpEvent(PlantsInfo plant)
        {
            Logger.Debug("Planets Enter MouseUpEvent Handler Remove",
                "RemoveMouseUpEvent");
            if (plant.MouseButtonDownDelegate == null)
            {
                Logger.Debug("Planets MouseUpEvent Handler is Null",
                    "RemoveMouseUpEvent");
                return;
            }
            plant.PlantObject.RemoveHandler(
                UIElement.MouseLeftButtonUpEvent,
                plant.MouseButtonUpDelegate
                );
        }

        /// <summary>
        /// Starts a drag. It needs every planet in devCurrentList to be revolving; then it freezes
        /// the orbit, records the start positions and wires the move and up handlers.
        /// </summary>
        private void MouseLeftButtonDownClick(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("Planets Enter to Mouse LeftButton Down Click", "MouseLeftButtonDownClick");
            // Any planet that is not revolving means some animation is still settling, so the
            // press is ignored.
            if (devCurrentList.Any(a => !a.IsRevolving))
            {
                Logger.Debug("Planets At least Exist one plants isrevolving", "MouseLeftButtonDownClick");
                return;
            }
            // The sender is the TrackPoint, so the code walks up to the parent element named
            // Planet to find which plant was pressed.
            EquipmentPlanet temp = GetParentObject(sender as DependencyObject, "Planet");
            PlantsInfo plant = devCurrentList.FirstOrDefault(p => p.PlantObject == temp);
            if (string.IsNullOrEmpty(plant?.PlantId))
            {
                Logger.Error("Planets This plant id is null or empty left button down click",
                        "MouseLeftButtonDownClick");
                return;
            }

            // Rejects the press while this plant is already dragging or any plant is pursuing,
            // modifying or outsiding.
            if (!CheckMouseDownValid(plant))
            {
                return;
            }

            plant.IsDragging = true;
            Logger.Debug("Planets MouseLeftButtonDown current list count is : " + devCurrentList.Count() +
                        " plant id is : " + plant?.PlantId,
                        "MouseLeftButtonDownClick");
            // Positions are taken relative to the window's parent, so startPosition and every
            // later move position share one coordinate space.
            Point leftButtonDownPosition = e.GetPosition(this.Parent as UIElement);
            // Planets already on the inner radius of 61 get their end-light rotation set before
            // the drag begins.
            if (plant.Radius <= 61.0)
            {
                SetEndLightRotate(plant.PlantObject);
            }

            StopAllRevolveAnimation(devCurrentList);
            plant.PlantObject.ChangeDevNameText(Visibility.Hidden);

            // MouseMoveClick and the drop handlers cast RenderTransform to TranslateTransform, so
            // the dragged planet, the central element and every busy planet get one here if they
            // lack it.
            if(!(plant.PlantObject.RenderTransform is TranslateTransform plantTransform))
            {
                plantTransform = new TranslateTransform();
                plant.PlantObject.RenderTransform = plantTransform;
            }

            if (!(CenterPlant.RenderTransform is TranslateTransform centerTransform))
            {
                centerTransform = new TranslateTransform();
                CenterPlant.RenderTransform = centerTransform;
            }

            var connects = devCurrentList.FindAll(p => p.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY);
            foreach (var connect in connects)
            {
                Logger.Debug("Planets connects list is not null new connectsTransform, " +
                    "connects list count is : " + connects.Count(),
                    "MouseLeftButtonDownClick");
                if (!(connect.PlantObject.RenderTransform is TranslateTransform connectTransform))
                {
                    connectTransform = new TranslateTransform();
                    connect.PlantObject.RenderTransform = connectTransform;
                }
            }

            // startPosition anchors the mouse offset; plantCenterStartPosition is the planet's
            // center (top-left plus 37), and MouseMoveClick adds the offset to it to get the live
            // center.
            startPosition.X = leftButtonDownPosition.X;
            startPosition.Y = leftButtonDownPosition.Y;
            plantObjStartPosition.X = Canvas.GetLeft(plant.PlantObject);
            plantObjStartPosition.Y = Canvas.GetTop(plant.PlantObject);
            plantCenterStartPosition.X = plantObjStartPosition.X + 37.0;
            plantCenterStartPosition.Y = plantObjStartPosition.Y + 37.0;
            // Capture makes move and up events reach this planet even when the cursor leaves it,
            // which is why the move and up handlers are attached to PlantObject.
            plant.PlantObject.CaptureMouse();
            AddMouseMoveEvent(plant);
            AddMouseUpEvent(plant);
        }

        /// <summary>
        /// Returns false, with a warning, when a new drag would overlap an animation still running
        /// on this plant or on any other plant.
        /// </summary>
        private bool CheckMouseDownValid(PlantsInfo plant)
        {
            if (plant.IsDragging)
            {
                Logger.Warn("Plants Current plant is dragging now,please wait animation over",
                    "CheckMouseDownValid");
                return false;
            }

            if (devCurrentList.Any(p => p.IsPursuing))
            {
                Logger.Warn("Plants some plant is IsPursuing now,please wait animation over",
                    "CheckMouseDownValid");
                return false;
            }

            if (devCurrentList.Any(p => p.IsModifying))
            {
                Logger.Warn("Plants some plant is Modifying now,please wait animation over",
                    "CheckMouseDownValid");
                return false;
            }

            if (devCurrentList.Any(p => p.IsOutSiding))
            {
                Logger.Warn("Plants some plant is OutSiding now,please wait animation over",
                    "CheckMouseDownValid");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Offset for the central element and busy planets while a planet is dragged within
        /// INSTANCE of Center. It equals the vector from Center to the dragged point scaled by
        /// (INSTANCE - d) / d, where d is that distance, so its length is INSTANCE - d.
        /// </summary>
        private Point GetConnectMovePoint(Point curPlantCenterPosition)
        {
            Point result = new Point();
            // At d equal to INSTANCE the offset is zero; at d equal to INSTANCE / 2 the offset has
            // length d, so the moved element reaches the dragged point. The pull grows as the
            // planet comes closer.
            result.X = -1.0 * (INSTANCE - (curPlantCenterPosition - Center).Length) /
                (curPlantCenterPosition - Center).Length * (Center - curPlantCenterPosition).X;
            result.Y = -1.0 * (INSTANCE - (curPlantCenterPosition - Center).Length) /
                (curPlantCenterPosition - Center).Length * (Center - curPlantCenterPosition).Y;
            return result;
        }

        /// <summary>
        /// Applies the pull from GetConnectMovePoint while the dragged planet is inside the
        /// attraction ring, and switches on the connecting glow once per entry into the ring.
        /// </summary>
        private void MouseMoveEnterInstance(PlantsInfo dragePlant, Point curDragePosition,
            TranslateTransform centerTransform, List<PlantsInfo> connectPlantsList, double delt)
        {
            Logger.Debug("Planets Mouse Move Enter Instance", "MouseMoveEnterInstance");
            Point move = GetConnectMovePoint(curDragePosition);

            // Busy planets other than the dragged one receive the same offset, so they move along
            // with the central element.
            foreach (var connect in connectPlantsList)
            {
                if (!(connect.PlantObject.RenderTransform is TranslateTransform connectTransform))
                {
                    connectTransform = new TranslateTransform();
                }
                Logger.Debug("Planets Move connected plant to welcome new plant",
                    "MouseMoveEnterInstance");
                connectTransform.X = move.X;
                connectTransform.Y = move.Y;
            }

            // A busy dragged planet leaves the central element where it is; only a non-busy planet
            // pulls it.
            if (dragePlant.FeatureStatus != SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
            {
                Logger.Debug("Planets Move center plant to welcome new plant", "MouseMoveEnterInstance");
                centerTransform.X = move.X;
                centerTransform.Y = move.Y;
            }

            // isPhaseSuction makes the glow switch on once when the ring is entered;
            // MouseMoveClick clears it when the planet leaves past INSTANCE.
            if (!isPhaseSuction)
            {
                SetConnectingPlanetsLightBg(dragePlant.PlantObject, true);
                isPhaseSuction = true;
            }

            SetPlanetLightBgOpacity(dragePlant.PlantObject, delt, false);
            SetCurrrntLightShodaw(curDragePosition, dragePlant.PlantObject, false);
        }

        /// <summary>
        /// Returns false when the sender is not a known plant with an id, or when the button has
        /// already been released and IsDragging is cleared.
        /// </summary>
        private bool CheckMouseMoveRelease(PlantsInfo plant, MouseEventArgs e)
        {
            if (string.IsNullOrEmpty(plant?.PlantId))
            {
                Logger.Error("Planets MouseMoveClick current plant id is null or empty or current plant is not dragging",
                        "CheckMouseMoveRelease");
                return false;
            }

            if (!plant.IsDragging)
            {
                Logger.Debug("Planets Left Button is released", "CheckMouseMoveRelease");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs for each mouse move during a drag. It moves the planet by the mouse offset since
        /// the press, then, from its distance to Center and to the central element, resets, plays
        /// the collide sound or applies the pull.
        /// </summary>
        private void MouseMoveClick(object sender, MouseEventArgs e)
        {
            Logger.Debug("Planets Enter MouseMoveClick", "MouseMoveClick");
            var plant = devCurrentList.FirstOrDefault(p => p.PlantObject == sender);
            if (!CheckMouseMoveRelease(plant, e))
            {
                Logger.Error("Planets CheckMouseMoveRelease is false", "MouseMoveClick");
                return;
            }

            // The offset is recomputed from startPosition on every event rather than added up, so
            // missed events cannot build up drift.
            Point leftButtonDownPosition = e.GetPosition(this.Parent as UIElement);

            if (!(plant.PlantObject.RenderTransform is TranslateTransform plantTransform))
            {
                plantTransform = new TranslateTransform();
                plant.PlantObject.RenderTransform = plantTransform;
            }
            plantTransform.X = leftButtonDownPosition.X - startPosition.X;
            plantTransform.Y = leftButtonDownPosition.Y - startPosition.Y;
            // With right-to-left flow the horizontal axis is mirrored, so the X offset is negated
            // to keep the planet under the cursor.
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                plantTransform.X = startPosition.X - leftButtonDownPosition.X;
            }

            // When BoundsCheck rejects the new offset the method returns; the transform has
            // already been set above.
            if (!BoundsCheck(plant, new Point(plantTransform.X, plantTransform.Y)))
            {
                Logger.Error("Planets BoundsCheck is false", "MouseMoveClick");
                return;
            }
            // Live center of the dragged planet: the starting center plus the current translate
            // offset.
            Point plantCurrentPoint =
                new Point(plantTransform.X + plantCenterStartPosition.X,
                plantTransform.Y + plantCenterStartPosition.Y);
            double deltBetPlantAndCenter = (plantCurrentPoint - Center).Length;
            Logger.Debug("Planets Current distance between plant to centerpoint is:  "
                + deltBetPlantAndCenter, "MouseMoveClick");
            SetEndLightRotate(plant.PlantObject);
            // A busy planet only updates its light effects from its distance, and returns below
            // before the attraction logic.
            if (plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
            {
                this.ComputerLightEffect.Visibility = Visibility.Visible;
                SetPlanetLightBgOpacity(plant.PlantObject, deltBetPlantAndCenter, true);
                SetCurrrntLightShodaw(plantCurrentPoint, plant.PlantObject, true);
            }


            // The cast relies on mouse-down having given CenterPlant a TranslateTransform; the
            // central element's current center is Center plus that offset.
            var centerTransform = CenterPlant.RenderTransform as TranslateTransform;
            Point centerPlantCurPoint =
                new Point(Center.X + centerTransform.X, Center.Y + centerTransform.Y);
            double deltPlantToCenPlant = (plantCurrentPoint - centerPlantCurPoint).Length;
            var connects = devCurrentList.FindAll(p =>
                p.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY && p != plant);
            Logger.Debug($"Planets connects.Count=[{connects.Count}]", "MouseMoveClick");

            if (plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
            {
                return;
            }

            // Past INSTANCE the attraction ends: the glow is turned off, the central element
            // returns to offset zero, and twoPlantLastDis is set to -1 so the next approach counts
            // as new.
            if (deltBetPlantAndCenter > INSTANCE)
            {
                if (isPhaseSuction)
                {
                    SetConnectingPlanetsLightBg(plant.PlantObject, false);
                    isPhaseSuction = false;
                }

                centerTransform.X = 0.0;
                centerTransform.Y = 0.0;
                twoPlantLastDis = -1.0;
                return;
            }

            // calculate the center plant move
            if (deltPlantToCenPlant <= 61.5)
            {
                // The sound plays only when the distance crosses into 61.5 from outside or from
                // the reset value -1. Moves from 70 to 60 play it once; a later move from 60 to 55
                // does not.
                if (twoPlantLastDis < 0 || twoPlantLastDis > 61.5)
                {
                    twoPlantLastDis = deltPlantToCenPlant;
                    // The flag tells MouseUpInStance that the collide sound already played during
                    // this drag, so the drop does not play it again.
                    playCollideAudio = true;
                    PlayCollideAudio();
                }
            }
            twoPlantLastDis = deltPlantToCenPlant;

            // The pull applies only between INNER_LINE and INSTANCE and only when CheckStatus
            // finds no other plant in a connecting or feature state.
            if (deltBetPlantAndCenter <= INSTANCE && deltBetPlantAndCenter > INNER_LINE
                && !CheckStatus(devCurrentList))
            {
                MouseMoveEnterInstance(plant, plantCurrentPoint, centerTransform,
                    connects, deltBetPlantAndCenter);
                return;
            }

            // Outside the pull band the light effects still track the distance, with the
            // busy-style flag off.
            SetPlanetLightBgOpacity(plant.PlantObject, deltBetPlantAndCenter, false);
            SetCurrrntLightShodaw(plantCurrentPoint, plant.PlantObject, false);
        }

        /// <summary>
        /// Handles the release. An unknown plant or one without an id resets the central element
        /// and clears dragging; a plant that is not dragging is ignored.
        /// </summary>
        private void MouseLeftButtonUpClick(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("Planets Enter MouseLeftButtonUpClick", "MouseLeftButtonUpClick");
            var plant =
                devCurrentList.FirstOrDefault(p => p.PlantObject == sender);
            if (string.IsNullOrEmpty(plant?.PlantId))
            {
                Logger.Error("Current plant id is null or empty",
                            "MouseLeftButtonUpClick");
                SetCenterPlantBack();
                if (plant != null)
                {
                    plant.IsDragging = false;
                }
                return;
            }

            if (!plant.IsDragging)
            {
                Logger.Error("Planets Current plant is not dragging",
                            "MouseLeftButtonUpClick");
                return;
            }

            LeftButtonUp(plant);
        }

        /// <summary>
        /// Ends the drag: it releases capture, unhooks move and up, then picks a click, a drop
        /// outside INSTANCE or a drop inside it.
        /// </summary>
        private void LeftButtonUp(PlantsInfo plant)
        {
            plant.PlantObject.ReleaseMouseCapture();
            RemoveMouseMoveEvent(plant);
            RemoveMouseUpEvent(plant);
            if (!(plant.PlantObject.RenderTransform is TranslateTransform plantTransform))
            {
                Logger.Error("Planets Cannot give this plant a translate transform",
                            "LeftButtonUp");
                SetCenterPlantBack();
                plant.IsDragging = false;
                return;
            }
            // A total movement of 0.5 or less, for example an offset of (0.3, 0.3) with length
            // about 0.42, counts as a click and not a drag.
            double deltPosition =
                    new Vector(plantTransform.X, plantTransform.Y).Length;
            if (deltPosition <= 0.5)
            {
                MouseUpSingleClick(plant);
                return;
            }

            // Drop point: canvas top-left plus the drag offset plus 37, which is the planet's
            // center in the same space as Center.
            Point plantPoint =
                new Point(Canvas.GetLeft(plant.PlantObject) + plantTransform.X + 37.0,
                Canvas.GetTop(plant.PlantObject) + plantTransform.Y + 37.0);
            double plantToCeneterDelt = (plantPoint - Center).Length;

            Logger.Debug("Planets MouseLeftButtonUpClick current DeviceName is" + plant.DeviceName +
                ";distance is : " + plantToCeneterDelt + " " +
                "from plant center to center plant center", "LeftButtonUp");
            // A drop beyond INSTANCE, or while another plant is mid-connect or mid-feature, sends
            // the planet back to orbit; otherwise it connects.
            if (plantToCeneterDelt > INSTANCE || CheckStatus(devCurrentList, plant))
            {
                MouseUpOutStance(plant, plantTransform, plantPoint);
                return;
            }
            MouseUpInStance(plant, plantTransform, plantToCeneterDelt);
        }

        /// <summary>
        /// Puts the central element back at rest: removes its transform and places its top-left 37
        /// from Center on each axis, so its center sits on Center.
        /// </summary>
        private void SetCenterPlantBack()
        {
            CenterPlant.RenderTransform = null;
            CenterPlant.SetValue(Canvas.LeftProperty, Center.X - 37.0);
            CenterPlant.SetValue(Canvas.TopProperty, Center.Y - 37.0);
        }

        /// <summary>
        /// Returns true when some plant other than the one passed is still mid-operation. Plants
        /// that are ERR, READY, connecting, disconnecting or flagged StatusIsIng are counted, then
        /// any of them that is BUSY or DISCONNECTED is subtracted.
        /// </summary>
        private bool CheckStatus(List<PlantsInfo> plants, PlantsInfo plant = null)
        {
            Logger.Debug("Planets Enter check plants status", "CheckStatus");
            // plantsStatus is a lazy query, so Count and the loop below each run the filter again
            // over the current list.
            IEnumerable<PlantsInfo> plantsStatus =
                plants.Where((PlantsInfo a) => a != plant && (a.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_ERR ||
                a.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_READY ||
                a.ConnectStatus == SolvaZaClientW.DevConnStateW.DEV_CONN_STATE_CONNECTING ||
                a.ConnectStatus == SolvaZaClientW.DevConnStateW.DEV_CONN_STATE_DISCONNECTING || a.StatusIsIng));

            Logger.Debug("Planets Current doing Feature or connect numbers is : " +
                plantsStatus.Count(), "CheckStatus");

            int num = plantsStatus.Count();
            foreach (var item in plantsStatus)
            {
                Logger.Debug("Planets status doing Connecting or " +
                        "Featuring DeviceName=[" + item.DeviceName + "]," +
                        string.Format("Connecting status = [{0}]", item.ConnectStatus) +
                        string.Format("Featurestatus = [{0}]", item.FeatureStatus), "CheckStatus");
                // A BUSY plant can only enter the set through StatusIsIng. Example: one READY
                // plant, one BUSY plant with StatusIsIng and one idle plant give 2 counted, minus
                // 1, leaving 1, so the result is true.
                if (item.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
                {
                    num--;
                }
                else if (item.ConnectStatus == SolvaZaClientW.DevConnStateW.DEV_CONN_STATE_DISCONNECTED)
                {
                    num--;
                }
            }
            Logger.Debug("Planets Judge over Current doing Feature or connect numbers is : " + num,
                "CheckStatus");

            return num > 0;
        }

        /// <summary>
        /// Returns true as soon as any plant in devCurrentList is BUSY or ERR, and false for an
        /// empty list.
        /// </summary>
        private bool CheckPlantFeatureStatus()
        {
            for (int i = 0; i < devCurrentList.Count; i++)
            {
                var plant = devCurrentList[i];
                Logger.Debug("Plants enter CheckPlantFeatureStatus", "CheckPlantFeatureStatus");
                Logger.Debug(string.Format("plant.FeatureStatus=[{0}]",
                    plant.FeatureStatus), "CheckPlantFeatureStatus");
                if (plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY
                    || plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_ERR)
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// True for ERR, READY or StatusIsIng. BUSY is not included, which is why MouseUpOutStance
        /// also tests BUSY next to it.
        /// </summary>
        private bool CheckPlantDoingStatus(PlantsInfo plant)
        {
            Logger.Debug("Plants enter CheckPlantDoingStatus", "CheckPlantDoingStatus");
            Logger.Debug(string.Format("plant.FeatureStatus=[{0}],", plant.FeatureStatus) +
                string.Format("plant.StatusIsIng=[{0}]", plant.StatusIsIng),
                "CheckPlantDoingStatus");
            return plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_ERR ||
                    plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_READY
                    || plant.StatusIsIng;
        }

        /// <summary>
        /// Connects a planet dropped within INSTANCE: it disconnects the other busy planets,
        /// animates this one onto radius 61 toward Center, then either selects it or, if busy,
        /// moves it and restarts revolving.
        /// </summary>
        private void MouseUpInStance(PlantsInfo plant, TranslateTransform trans, double delt)
        {
            Logger.Debug("Planets The plant is : " + plant.DeviceName
                            + " Whice location in instance when left mouse up", "MouseUpInStance");
            var widthShow = (CenterPlant.RenderTransform as TranslateTransform);
            ResetPlantRenderTrans(CenterPlant);
            ResetPlantRenderTrans(plant.PlantObject);
            // If another planet was already busy, this drop takes its place; the preemption flag
            // records that for planetsDragCollaboration once the animation ends.
            List<PlantsInfo> lastConnects = devCurrentList.FindAll(p =>
                p.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY && p != plant);
            planetsDragPreemption = false;
            if (lastConnects.Count > 0)
            {
                planetsDragPreemption = true;
            }
            OffConnectedPlants(lastConnects);
            // Scales the offset from Center to the planet's canvas center by 61 / delt. When that
            // offset has length delt, the target is 61 from Center in the same direction: offset
            // (0, -100) with delt 100 gives (Center.X, Center.Y - 61).
            double x = Center.X + 61.0 / delt * (Canvas.GetLeft(plant.PlantObject) + 37.0 - Center.X);
            double y = Center.Y + 61.0 / delt * (Canvas.GetTop(plant.PlantObject) + 37.0 - Center.Y);
            Point point = new Point(x, y);
            // The mouse-down handler is added in the callback first; the non-busy path removes it
            // again so the selected planet ignores presses.
            BeginBackCenterAnimation(plant, point, 0.5, delegate
            {
                plant.IsDragging = false;
                AddMouseDownEvent(plant);
                // A non-busy planet becomes the connected one: its radius is set to 61 and
                // StatusIsIng is set, and DealSelection is called with its view model.
                if (plant.FeatureStatus != SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
                {
                    RemoveMouseDownEvent(plant);
                    DealSelection(plant.SuperDevVM);
                    if (planetsDragPreemption)
                    {
                        planetsDragCollaboration = DragSynergyStatus.DRAG_PREEMPTION;
                    }
                    else
                    {
                        planetsDragCollaboration = DragSynergyStatus.DRAG_NORMAL;
                    }
                    planetsDragPreemption = false;
                    plant.PlantObject.ChangePlantAnimation(true);
                    plant.Radius = 61.0;
                    plant.StatusIsIng = true;
                    // The collide sound plays here only when it did not already play during the
                    // drag, and the flag is cleared for the next drag.
                    if (playCollideAudio)
                    {
                        playCollideAudio = false;
                    }
                    else
                    {
                        PlayCollideAudio();
                    }
                    plant.IsBackCentering = false;
                }
                else
                {
                    plant.IsBackCentering = false;
                    // A planet that is already busy is not reconnected; it moves to its position
                    // and then all planets resume revolving at 180.
                    BeginModifyPositionAnimation(plant, 1.0, delegate
                    {
                        StopAllRevolveAnimation(devCurrentList);
                        BeginRevolveAnimation(devCurrentList, 180.0);
                    });
                }
            });
        }

        /// <summary>
        /// Returns a planet dropped outside the connect range to its orbit. A plant mid-operation
        /// or busy keeps its animation, takes trackRadius and is reselected; an idle plant regains
        /// its mouse-down handler.
        /// </summary>
        private void MouseUpOutStance(PlantsInfo plant, TranslateTransform trans, Point plantPoint)
        {
            plant.PlantObject.ChangeDevNameText(Visibility.Visible);
            Logger.Debug("Planets not to connect set it to origin position origin angle is : " +
                plant.PlantCurrentAngle, "MouseUpOutStance");
            ResetPlantRenderTrans(plant.PlantObject);
            plant.PlantObject.SetConnectingPlanetsLightBg(false);
            RemoveMouseDownEvent(plant);

            // The radius and StatusIsIng are set before the return animation, so it already aims
            // at trackRadius.
            if (CheckPlantDoingStatus(plant)
                    || plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
            {
                Logger.Debug($"MouseUpOutStance=>plant.ConnectStatus=[{plant.ConnectStatus}]," +
                    $"plant.FeatureStatus=[{plant.FeatureStatus}]", "MouseUpOutStance");
                plant.StatusIsIng = true;
                plant.PlantObject.ChangePlantAnimation(true);
                plant.Radius = plant.trackRadius;
            }
            BeginOutBackAnimation(plant, 0.5, delegate
            {
                plant.IsDragging = false;
                // The state is checked again in the callback because it may have changed during
                // the 0.5 animation.
                if (CheckPlantDoingStatus(plant) ||
                    plant.FeatureStatus == SolvaZaClientW.FeatureStateW.FEATURE_STATE_BUSY)
                {
                    Logger.Debug("Plants DealSelection...", "MouseUpOutStance");
                    DealSelection(plant.SuperDevVM);
                }
                else
                {
                    AddMouseDownEvent(plant);
                    // Revolving resumes only when no other plant is mid-connect or mid-feature, so
                    // ongoing animations are not interrupted.
                    if (!CheckStatus(devCurrentList, plant))
                    {
                        StopAllRevolveAnimation(devCurrentList);
                        BeginRevolveAnimation(devCurrentList, 180.0);
                    }
                }
            });
        }

        /// <summary>
        /// Handles a press and release with almost no movement: it clears dragging and restarts
        /// revolving for all planets at 180.
        /// </summary>
        private void MouseUpSingleClick(PlantsInfo plant)
        {
            Logger.Debug("Plants enter MouseUpSingleClick", "MouseUpSingleClick");

            // A planet on the inner radius of 61, which MouseUpInStance sets for a connected
            // planet, keeps its name hidden; any other planet shows it again.
            if (plant.Radius != 61.0)
            {
                plant.PlantObject.ChangeDevNameText(Visibility.Visible);
            }

            plant.IsDragging = false;
            StopAllRevolveAnimation(devCurrentList);
            BeginRevolveAnimation(devCurrentList, 180.0);
        }
    }
}
