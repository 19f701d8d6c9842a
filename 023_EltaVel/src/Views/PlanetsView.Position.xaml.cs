/*
 * Places and animates planet controls on a canvas around the point Center, converting between
 * orbit angles in degrees and canvas coordinates. Angles count counterclockwise from the positive
 * x axis with y flipped, so a planet at angle a and radius r has its centre at (Center.X + r·cos
 * a, Center.Y − r·sin a), and PLANTS_CONTROL_RADIUS is subtracted to get the control's top-left
 * corner. Moves play as MatrixAnimationUsingPath storyboards along a short circular arc. The
 * builders zero Canvas.Left/Top and let the animated matrix offset carry the position. Per-planet
 * flags IsDragging, IsModifying, IsOffConnecting, IsBackCentering and IsRevolving decide which
 * planets may be positioned or animated, and GetCurrentAngle reads a drawn position back into
 * PlantCurrentAngle after an animation stops.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using EltaVel.ViewModels;
using System.Linq;
using System.Windows.Threading;
using EltaVel.Common;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;
using Brushes = System.Windows.Media.Brushes;
using BelvaRel.Util;

namespace EltaVel.Views
{
    public partial class PlanetsView : Window
    {
        // 定位行星的位置
        public void SetLocation(List<PlanetVM> infos)
        {
            // Only planets that have both IsTrust and Location set, and are not dragging,
            // off-connecting or modifying, are moved. The others keep whatever position or
            // animation they have, so a running move is not overwritten.
            foreach (PlanetVM info in infos)
            {
                if (!info.superDevInfo.IsTrust || !info.superDevInfo.Location)
                {
                    Logger.Debug("PlanetsView current planetVM is cannot DisPlay", "SetLocation");
                    continue;
                }
                if (info.IsDragging)
                {
                    Logger.Debug("PlanetsView current planet is dragging,do not setLocation", "SetLocation");
                    continue;
                }
                else if (info.IsOffConnecting)
                {
                    Logger.Debug("PlanetsView current planet is offConnecting,do not setLocation", "SetLocation");
                    continue;
                }
                else if (info.IsModifying)
                {
                    Logger.Debug("PlanetsView current planet is modifying,do not setLocation", "SetLocation");
                    continue;
                }
                // Degrees to radians. Example: Center (400,300), Radius 100 and PlantCurrentAngle
                // 90 give an angle of π/2, so left = 400 − PLANTS_CONTROL_RADIUS and top = 200 −
                // PLANTS_CONTROL_RADIUS, which puts the control directly above the centre.
                double angle = info.PlantCurrentAngle * Math.PI / 180;
                Logger.Debug("PlanetsView current planet radianAngle is : " + angle, "SetLocation");

                // Y is subtracted because canvas y grows downward, which makes larger angles turn
                // counterclockwise on screen.
                double left = Center.X + info.Radius * Math.Cos(angle) - PLANTS_CONTROL_RADIUS;
                double top = Center.Y - info.Radius * Math.Sin(angle) - PLANTS_CONTROL_RADIUS;

                Canvas.SetLeft(info, left);
                Canvas.SetTop(info, top);
                Logger.Debug("PlanetsView Current planet name is : " + info.superDevInfo.DeviceName + " Current planet radius is : " + info.Radius + " Current planet angle is : " + info.PlantCurrentAngle + " Current planet Pursue angle is : " + info.PlantPursueAngle, "SetLocation");
            }
        }

        // 停止本次行星自转
        public void StopAllRevolveAnimation(List<PlanetVM> infos)
        {
            // Freezes every revolving planet where it stands. Each remaining planet's storyboard
            // is removed, its angle is read back from its canvas position plus its transform
            // offset, and IsRevolving is cleared. Afterwards CheckPlanetCurrentAngle looks for
            // planets that ended on the same angle.
            Logger.Debug(string.Format("Planets Enter stop all revolve animation,infos.Count=[{0}]", infos.Count), nameof(StopAllRevolveAnimation));

            foreach (PlanetVM info in infos)
            {
                if (null == info)
                {
                    Logger.Debug("info is null", nameof(StopAllRevolveAnimation));
                    continue;
                }

                // A planet with no transform has no revolve animation to stop, so it is only
                // marked as not revolving.
                if (null == info.RenderTransform)
                {
                    Logger.Debug("Planets info is error, cannot stop all revolveAnimation,name=[" + info.superDevInfo.DeviceName + "]", nameof(StopAllRevolveAnimation));
                    info.IsRevolving = false;
                    continue;
                }
                if (!info.superDevInfo.IsTrust || !info.superDevInfo.Location)
                {
                    Logger.Debug("PlanetsView current planetVM is cannot DisPlay.name=[" + info.superDevInfo.DeviceName + "]", nameof(StopAllRevolveAnimation));
                    continue;
                }
                // Planets that are not revolving are skipped, and their angle is left untouched.
                if (!CheckStopValid(info))
                {
                    Logger.Error("Planets CheckStopValid is false", nameof(StopAllRevolveAnimation));
                    continue;
                }

                ResetPlantRenderTrans(info);
                Logger.Debug("PlanetsView current planet name is : " + info.superDevInfo.DeviceName + " info Plant Current Angle is : " + info.PlantCurrentAngle, "StopAllRevolveAnimation");
                // Removing the storyboard detaches its clocks from the planet. The reference is
                // then cleared so that a later stop does not remove it again.
                info.CurrentRevolveStory?.Remove(info);
                info.CurrentRevolveStory = null;
                // The angle is recomputed after the removal, so it reflects Canvas.Left/Top plus
                // whatever transform offset remains at that point.
                info.PlantCurrentAngle = GetCurrentAngle(info);
                Logger.Debug("PlanetsView begin GetCurrentAngle info Plant Current Angle is : " + info.PlantCurrentAngle, "StopAllRevolveAnimation");
                info.IsRevolving = false;
            }

            CheckPlanetCurrentAngle();
        }

        /// <summary>
        /// Sets a flag when any planet's PlantCurrentAngle exactly equals that of another planet
        /// with Location and IsTrust set, using exact double equality. Only the other planet's
        /// flags are tested. Example: two located, trusted planets both at 45.0 set the flag, while
        /// 45.0 and 45.0001 do not.
        /// </summary>
        public void CheckPlanetCurrentAngle()
        {
            Logger.Warn("PlanetsView enter check Planet Current Angle", "CheckPlanetCurrentAngle");
            bool bIsExistSameAngle = false;
            for (int i = 0; i < PlanetsSetVM.GetInstance().planetsDevList.Count; i++)
            {
                double plantCurrentAngle = PlanetsSetVM.GetInstance().planetsDevList[i].PlantCurrentAngle;
                if (PlanetsSetVM.GetInstance().planetsDevList.Where(p => p != PlanetsSetVM.GetInstance().planetsDevList[i] && p.PlantCurrentAngle == plantCurrentAngle && p.superDevInfo.Location && p.superDevInfo.IsTrust).ToList().Count > 0)
                {
                    bIsExistSameAngle = true;
                }
            }

            Logger.Warn("PlanetsView check Planet Current Angle is:" + bIsExistSameAngle, "CheckPlanetCurrentAngle");
            // On a collision, every planet in planetsDevList loses its pursue angle and its
            // RenderTransform. GetPlanetAngle(false, null) is called once per planet in the list.
            if (bIsExistSameAngle)
            {
                for (int i = 0; i < PlanetsSetVM.GetInstance().planetsDevList.Count; i++)
                {
                    GetPlanetAngle(false, null);
                    PlanetsSetVM.GetInstance().planetsDevList[i].PlantPursueAngle = 0;
                    PlanetsSetVM.GetInstance().planetsDevList[i].RenderTransform = null;
                }
            }
        }


        /// <summary>
        /// Returns true only for a planet whose IsRevolving is set, so a stop request for an idle
        /// planet is rejected.
        /// </summary>
        private bool CheckStopValid(PlanetVM planet)
        {
            Logger.Debug("PlanetsView enter CheckStopValid", "CheckStopValid");
            if (planet.IsRevolving == false)
            {
                Logger.Debug("PlanetsView is not Revolving,name=[" + planet.superDevInfo.DeviceName + "]", "CheckStopValid");
                return false;
            }
            return true;
        }

        // 创建行星动画剧本
        private Storyboard BuildStoryboard(PlanetVM info, double time)
        {
            // Builds an arc move on the planet's orbit from PlantCurrentAngle to PlantCurrentAngle
            // + PlantPursueAngle. It returns null when the two points fall on the same whole
            // pixel, for example with a pursue angle of 0 or 360, so callers must handle a null
            // storyboard.
            Logger.Debug("build story board. plant cuurent angle is " + info.PlantCurrentAngle, "BuildStoryboard");
            double startAngle = info.PlantCurrentAngle * Math.PI / 180;
            double endAngle = (info.PlantCurrentAngle + info.PlantPursueAngle) * Math.PI / 180;

            Point start = new Point(Center.X + info.Radius * Math.Cos(startAngle),
                Center.Y - info.Radius * Math.Sin(startAngle));
            Point end = new Point(Center.X + info.Radius * Math.Cos(endAngle),
                Center.Y - info.Radius * Math.Sin(endAngle));

            Logger.Debug("start.X = " + start.X + " start.Y = " + start.Y + " end.X = " + end.X + " end.Y = " + end.Y, nameof(BuildStoryboard));
            // The coordinates are truncated to int before the comparison, so moves shorter than
            // about a pixel also count as no move.
            if ((int)start.X == (int)end.X && (int)start.Y == (int)end.Y)
            {
                Logger.Error($"start=[{start}],end=[{end}]", nameof(BuildStoryboard));
                return null;
            }

            // Canvas.Left/Top are zeroed because the animated matrix offset then supplies the
            // whole position. GetArcPath subtracts PLANTS_CONTROL_RADIUS so the path runs in
            // top-left coordinates that match.
            ResetPlantRenderTrans(info);
            info.SetValue(Canvas.LeftProperty, 0.0);
            info.SetValue(Canvas.TopProperty, 0.0);

            var matrixTransform = new MatrixTransform();
            info.RenderTransform = matrixTransform;

            // Each build gets its own transform and a fresh Guid-based name. The storyboard
            // targets this transform by name without clashing with names that earlier builds
            // registered on the same planet.
            NameScope.SetNameScope(matrixTransform, new NameScope());
            string name = "T" + Guid.NewGuid().ToString("N");
            info.RegisterName(name, matrixTransform);

            // MatrixAnimationUsingPath moves the matrix offset along the path geometry over time
            // seconds. isClockWise is filled in but not read here.
            var animation = new MatrixAnimationUsingPath();
            bool isClockWise = false;
            animation.PathGeometry = GetArcPath(start, end, ref isClockWise);

            animation.Duration = TimeSpan.FromSeconds(time);
            Storyboard.SetTargetName(animation, name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MatrixTransform.MatrixProperty));

            return new Storyboard { Children = { animation } };
        }

        // 获取动画路径
        private PathGeometry GetEllipsePath(Point start, double centerRadius)
        {
            // Builds a closed circle around Center that passes through start, after start has been
            // moved radially to distance centerRadius. All points are in top-left coordinates.
            Logger.Debug("PlanetsView Enter GetEllipsePath start.X is : " + start.X + " start.Y is : " + start.Y + " centerRadius is : " + centerRadius, "GetEllipsePath");

            Point center = new Point(Center.X - PLANTS_CONTROL_RADIUS, Center.Y - PLANTS_CONTROL_RADIUS);
            Point newStart = new Point(start.X - PLANTS_CONTROL_RADIUS, start.Y - PLANTS_CONTROL_RADIUS);
            Logger.Debug("PlanetsView First time GetEllipsePath center.X is : " + center.X + " center.Y is : " + center.Y, "GetEllipsePath");
            Logger.Debug("PlanetsView First time GetEllipsePath newStart.X is : " + newStart.X + " newStart.Y is : " + newStart.Y, "GetEllipsePath");

            Vector delt = newStart - center;
            double radius = Math.Sqrt(Math.Pow(delt.X, 2) + Math.Pow(delt.Y, 2));
            Logger.Debug("PlanetsView First time new start and center distance of X is : " + delt.X + " distance of Y is : " + delt.Y, "GetEllipsePath");
            // This nudges the start point radially onto centerRadius, along its direction from
            // the center.
            double angle = Math.Atan2(delt.Y, delt.X);
            newStart.X += (centerRadius - radius) * Math.Cos(angle);
            newStart.Y += (centerRadius - radius) * Math.Sin(angle);
            // The distance is recomputed after the nudge, so the arcs use the corrected radius.
            // Example: center (300,200), newStart (420,200) and centerRadius 100 give radius 120
            // and angle 0. newStart.X then drops by 20 to 400, and the radius becomes 100.
            delt = newStart - center;
            radius = Math.Sqrt(Math.Pow(delt.X, 2) + Math.Pow(delt.Y, 2));
            Logger.Debug("PlanetsView Second time newStart.X : " + newStart.X + " newStart.Y is : " + newStart.Y, "GetEllipsePath");
            Logger.Debug("PlanetsView Second time radius is : " + radius, "GetEllipsePath");
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = newStart;
            pathFigure.IsClosed = true;

            ArcSegment arcSegment1 = new ArcSegment();
            // The first arc goes to the point mirrored through the centre, (200,200) in the
            // example, and the second arc comes back to the start. Together the two half circles
            // close the loop.
            arcSegment1.Point = new Point(center.X * 2 - newStart.X, center.Y * 2 - newStart.Y);
            arcSegment1.Size = new Size(radius, radius);
            arcSegment1.IsLargeArc = true;

            ArcSegment arcSegment2 = new ArcSegment();
            arcSegment2.Point = newStart;
            arcSegment2.Size = new Size(radius, radius);

            pathFigure.Segments.Add(arcSegment1);
            pathFigure.Segments.Add(arcSegment2);
            var pathGeometry = new PathGeometry
            {
                Figures = {
                    pathFigure
                }
            };

            return pathGeometry;
        }

        /// <summary>
        /// Builds a single open arc from start to end around Center. Its radius is the start
        /// point's distance from the centre, and the turn direction is picked so the arc takes the
        /// shorter way round.
        /// </summary>
        private PathGeometry GetArcPath(Point start, Point end, ref bool isClockWise)
        {
            Logger.Debug("PlanetsView Enter GetArcPath to get run path", "GetArcPath");
            Point center = new Point(Center.X - PLANTS_CONTROL_RADIUS, Center.Y - PLANTS_CONTROL_RADIUS);

            // Points arrive as control centres. Subtracting PLANTS_CONTROL_RADIUS turns them into
            // the top-left positions that the zeroed Canvas.Left/Top and the matrix offset expect.
            start = new Point(start.X - PLANTS_CONTROL_RADIUS, start.Y - PLANTS_CONTROL_RADIUS);
            end = new Point(end.X - PLANTS_CONTROL_RADIUS, end.Y - PLANTS_CONTROL_RADIUS);

            Vector delt = start - center;
            double radius = delt.Length;
            Logger.Debug("PlanetsView Arc path center.X is : " + center.X + " Arc path center.Y is : " + center.Y, "GetArcPath");
            Logger.Debug("PlanetsView Arc start.X is : " + start.X + " Arc start.Y is : " + start.Y, "GetArcPath");
            Logger.Debug("PlanetsView Arc end.X is : " + end.X + " Arc end.Y is : " + end.Y, "GetArcPath");
            Logger.Debug("PlanetsView Arc radius is : " + radius, "GetArcPath");

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = start;
            pathFigure.IsClosed = false;

            ArcSegment arcSeg = new ArcSegment();
            arcSeg.Point = end;
            arcSeg.Size = new Size(radius, radius);
            arcSeg.IsLargeArc = false;

            // The counterclockwise span from start to end decides the sweep: under 180 degrees
            // turns counterclockwise, and 180 or more turns clockwise. Example: a start at 350 and
            // an end at 10 give (10 + 360 − 350) % 360 = 20, so the arc turns 20 degrees
            // counterclockwise across zero instead of 340 degrees clockwise. The result is also
            // handed back through isClockWise.
            isClockWise = ((GetAngleByPosition(end) + 360 - GetAngleByPosition(start)) % 360) >= 180;
            arcSeg.SweepDirection = isClockWise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;

            Logger.Debug($"Planets GetArcPath=>isClockWise=[{isClockWise}],\r\n" +
                $"                            arcSeg.SweepDirection=[{arcSeg.SweepDirection}],\r\n" +
                $"                            start=[{start}],end=[{end}],startAngle=[{GetAngleByPosition(start)}],\r\n" +
                $"                            endAngle=[{GetAngleByPosition(end)}]", nameof(GetArcPath));
            pathFigure.Segments.Add(arcSeg);
            var pathGeometry = new PathGeometry
            {
                Figures = {
                    pathFigure
                }
            };

            return pathGeometry;
        }

        // 转换坐标系角度
        private double GetAngleByPosition(Point point)
        {
            // The method receives a top-left point, so the control radius is added back to measure
            // from the control's centre.
            point.X += PLANTS_CONTROL_RADIUS;
            point.Y += PLANTS_CONTROL_RADIUS;

            const double initialAngle = 0.0;
            const double finalAngle = 1.0;

            Vector vector = new Vector(point.X - Center.X, Center.Y - point.Y);
            // Atan2(0, 1) is zero, so the result is the Atan2 angle in degrees folded into [0,
            // 360). Example: a point straight above Center gives 90, a point to its left gives
            // 180, and a point straight below gives −90 + 360 = 270.
            return (360 + (Math.Atan2(vector.Y, vector.X) - Math.Atan2(initialAngle, finalAngle)) * 180 / Math.PI) % 360;
        }

        /// <summary>
        /// Recovers a planet's angle from where it is drawn. It takes Canvas.Left/Top plus the
        /// translation part of the RenderTransform, shifts that by PLANTS_CONTROL_RADIUS to the
        /// control centre, and measures the angle the same way as GetAngleByPosition.
        /// </summary>
        public double GetCurrentAngle(PlanetVM planet)
        {
            Logger.Debug("PlanetsView enter GetCurrentAngle", "GetCurrentAngle");
            var transform = planet.RenderTransform;
            double deltX = 0.0;
            double deltY = 0.0;
            // With no transform only the canvas position counts, which matches a planet placed by
            // SetLocation.
            if (null != transform)
            {
                deltX += transform.Value.OffsetX;
                deltY += transform.Value.OffsetY;
            }

            double x = Canvas.GetLeft(planet) + PLANTS_CONTROL_RADIUS + deltX;
            double y = Canvas.GetTop(planet) + PLANTS_CONTROL_RADIUS + deltY;
            Point point = new Point(x, y);

            Vector vector = new Vector(x - Center.X, Center.Y - y);
            var angle = (360 + (Math.Atan2(vector.Y, vector.X) - Math.Atan2(0.0, 1.0)) * 180 / Math.PI) % 360;
            Logger.Debug($"Planets Angle=[{angle}],deltY=[{deltY}],deltX=[{deltX}],point=[{point}]", nameof(GetCurrentAngle));
            return angle;
        }

        // 行星边界测试
        private bool BoundsCheck(PlanetVM info, Point point)
        {
            // Clamps a planet's TranslateTransform so the control stays inside 0..MAX_POINT, using
            // the literal offsets 13 and 74 from the checks below. Any other transform type, or
            // none, passes unchecked. Returns false when at least one edge was clamped.
            bool result = true;
            if (!(info.RenderTransform is TranslateTransform transform))
            {
                result = true;
                return result;
            }

            // Example: Canvas.Left 10 and point.X −30 give −30 + 10 + 13 = −7, so transform.X
            // becomes −23, which brings the sum back to exactly 0.
            if (point.X + Canvas.GetLeft(info) + 13 < 0)
            {
                transform.X = -Canvas.GetLeft(info) - 13;
                Logger.Debug("PlanetsView on left edge", "BoundsCheck");
                result = false;
            }

            if (point.X + Canvas.GetLeft(info) + 74 - 13 > MAX_POINT.X)
            {
                transform.X = MAX_POINT.X - Canvas.GetLeft(info) - 74 + 13;
                Logger.Debug("PlanetsView on right edge", "BoundsCheck");
                result = false;
            }

            if (Canvas.GetTop(info) + point.Y + 13 < 0)
            {
                transform.Y = -Canvas.GetTop(info) - 13;
                Logger.Debug("PlanetsView on top edge", "BoundsCheck");
                result = false;
            }

            if (point.Y + Canvas.GetTop(info) + 74 - 13 > MAX_POINT.Y)
            {
                transform.Y = MAX_POINT.Y - Canvas.GetTop(info) - 74 + 13;
                Logger.Debug("PlanetsView on bottom edge", "BoundsCheck");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Animates a planet along a short arc from where it is drawn back onto its orbit point at
        /// PlantCurrentAngle, and turns the light effects with it. modifyCompleted is invoked on
        /// each early return and when the storyboard completes, but not when an exception is
        /// caught.
        /// </summary>
        private void BeginModifyPositionAnimation(PlanetVM planet, double time, Action modifyCompleted = null)
        {
            try
            {
                Logger.Debug("PlanetsView Enter planet Modify position to running after connect.superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginModifyPositionAnimation));
                if (!CheckAnimationLegal(planet))
                {
                    planet.IsModifying = false;
                    Logger.Warn("Plant param is illegal", "BeginModifyPositionAnimation");
                    modifyCompleted?.Invoke();
                    return;
                }

                // A second request while a move is running is not queued. It clears IsModifying
                // and returns, so the running storyboard's Completed handler will then skip
                // SetPlantLocation.
                if (planet.IsModifying)
                {
                    planet.IsModifying = false;
                    Logger.Warn("Planets Modify position animation is not completed", "BeginModifyPositionAnimation");
                    modifyCompleted?.Invoke();
                    return;
                }

                if (planet.IsBackCentering)
                {
                    Logger.Warn("Planets BackCenter position animation is not completed", nameof(BeginModifyPositionAnimation));
                    modifyCompleted?.Invoke();
                    return;
                }

                // An off-connecting planet is still animated. Its flag is cleared first, and if it
                // has a transform and is not revolving, SetPlantLocation snaps it into place
                // before the move.
                if (planet.IsOffConnecting)
                {
                    planet.IsModifying = false;
                    Logger.Error("Planets current planet IsModifying", nameof(BeginModifyPositionAnimation));
                    if (null != planet.RenderTransform && !planet.IsRevolving)
                    {
                        SetPlantLocation(planet);
                    }
                }
                ResetPlantRenderTrans(planet);

                Logger.Debug("PlanetsView current planet current angle is : " + planet.PlantCurrentAngle + " planet radius is : " + planet.Radius, "BeginModifyPositionAnimation");
                // Start is the control centre taken from Canvas.Left/Top, and it is read before
                // those values are zeroed below.
                Point start = new Point(Canvas.GetLeft(planet) + PLANTS_CONTROL_RADIUS, Canvas.GetTop(planet) + PLANTS_CONTROL_RADIUS);
                Point end = new Point(Center.X + planet.Radius * Math.Cos(planet.PlantCurrentAngle * Math.PI / 180), Center.Y - planet.Radius * Math.Sin(planet.PlantCurrentAngle * Math.PI / 180));
                Logger.Warn("PlanetsView Point of start.X is : " + start.X + " of start.Y is : " + start.Y, "BeginModifyPositionAnimation");
                Logger.Warn("PlanetsView Point of end.X is : " + end.X + " of end.Y is : " + end.Y, "BeginModifyPositionAnimation");
                Vector delt = start - end;
                double distance = delt.Length;
                // When start and end are closer than RENDER_ACCURACY, end is shifted by
                // RENDER_ACCURACY on both axes so the arc still has two distinct points to span.
                // Example: a distance of 0 leaves end moved diagonally by RENDER_ACCURACY.
                distance = distance < RENDER_ACCURACY ? RENDER_ACCURACY : distance;
                if (RENDER_ACCURACY == distance)
                {
                    Logger.Warn("PlanetsView add render accuracy : " + end.X + " of end.Y is : " + end.Y, "BeginModifyPositionAnimation");
                    end.X += RENDER_ACCURACY;
                    end.Y += RENDER_ACCURACY;
                }

                SetConnectingPlanetsLightBg(planet, false);

                ComputerLightEffect.Visibility = Visibility.Hidden;

                planet.SetValue(Canvas.LeftProperty, 0.0);
                planet.SetValue(Canvas.TopProperty, 0.0);
                bool isClockWise = false;
                Storyboard story = BuildModifyPositionAnimation(planet, start, end, time, ref isClockWise);
                // SetPlantLocation runs only if the move was not cancelled, shown by IsModifying
                // still being set, and the planet has not begun revolving in the meantime.
                story.Completed += (object sender, EventArgs e) =>
                {
                    if (null != planet.RenderTransform && !planet.IsRevolving && planet.IsModifying)
                    {
                        SetPlantLocation(planet);
                    }
                    planet.IsModifying = false;
                    Logger.Debug("Planets Modify is completed.superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginModifyPositionAnimation));
                    modifyCompleted?.Invoke();
                };

                // 开始计算旋转动画
                double beginAngle = GetSphereVectorAngle(start);
                double destAngle = GetSphereVectorAngle(end);
                Logger.Debug($"PlanetsView Enter fsx  GetSphereVectorAngle  end: {destAngle} start : {beginAngle}", "BeginModifyPositionAnimation");
                // Shortest angular distance between the two positions. Example: 350 and 10 give a
                // diff of 340, so angle is 20. With a clockwise arc it becomes −20, so the lights
                // turn the same way as the planet.
                double diff = Math.Abs(beginAngle - destAngle);
                double angle = diff < 180 ? diff : 360 - diff;

                // 保证光始终向中心点照。
                if (isClockWise)
                {
                    angle = 0 - angle;
                }

                // Only planets within COORDINATION_RADIUS turn the lights.
                if (planet.Radius <= COORDINATION_RADIUS)
                {
                    ComputerLightRotate.Angle = beginAngle + 90;
                    BeginLightRotateAnimation(angle);

                    // 此处和动画一起开始，以修正转圈时方向不一致
                    planet.SetPlanrtLightAngle(beginAngle);
                    planet.BeginLightRotateAnimation(angle);
                }
                // 结束计算旋转动画

                story.Begin(planet);
                // IsModifying is set after Begin, and the Completed handler relies on it to decide
                // whether to snap the planet.
                planet.IsModifying = true;
            }
            catch (Exception ex)
            {
                Logger.Error($"exception:ex.result=[{ex.HResult}]", nameof(BeginModifyPositionAnimation));
                Logger.Debug($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]", nameof(BeginModifyPositionAnimation));
            }
        }

        /// <summary>
        /// Holds the three preconditions of BeginModifyPositionAnimation without the callback. It
        /// fails on illegal parameters, on an unfinished move (also clearing IsModifying) or on an
        /// unfinished back-centre move.
        /// </summary>
        private bool CheckAnimationProperties(PlanetVM planet)
        {
            if (!CheckAnimationLegal(planet))
            {
                planet.IsModifying = false;
                Logger.Warn("Plant param is illegal", "CheckAnimationProperties");
                return false;
            }

            if (planet.IsModifying)
            {
                planet.IsModifying = false;
                Logger.Warn("Planets Modify position animation is not completed", "CheckAnimationProperties");
                return false;
            }

            if (planet.IsBackCentering)
            {
                Logger.Warn("Planets BackCenter position animation is not completed", nameof(CheckAnimationProperties));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills start with the control centre from Canvas.Left/Top and end with the orbit point at
        /// PlantCurrentAngle, then returns their distance in pixels.
        /// </summary>
        private double PlanetsRevolvePos(PlanetVM planet,ref Point start,ref Point end)
        {
            Logger.Debug("PlanetsView current planet current angle is : " + planet.PlantCurrentAngle + " planet radius is : " + planet.Radius, "PlanetsRevolvePos");
            start = new Point(Canvas.GetLeft(planet) + PLANTS_CONTROL_RADIUS, Canvas.GetTop(planet) + PLANTS_CONTROL_RADIUS);
            end = new Point(Center.X + planet.Radius * Math.Cos(planet.PlantCurrentAngle * Math.PI / 180), Center.Y - planet.Radius * Math.Sin(planet.PlantCurrentAngle * Math.PI / 180));
           
            Vector delt = start - end;
            double distance = delt.Length;
            return distance;
        }

        /// <summary>
        /// Turns the light effects by the shortest angle between start and end, negated when the
        /// arc is clockwise. Only planets whose Radius is at most COORDINATION_RADIUS are affected.
        /// </summary>
        private void PlanetsCorrectAnimation(PlanetVM planet, double time, Point start, Point end, bool isClockWise)
        {
            // 开始计算旋转动画
            double beginAngle = GetSphereVectorAngle(start);
            double destAngle = GetSphereVectorAngle(end);
            Logger.Debug($"PlanetsView Enter fsx  GetSphereVectorAngle  end: {destAngle} start : {beginAngle}", "PlanetsCorrectAnimation");
            double diff = Math.Abs(beginAngle - destAngle);
            double angle = diff < 180 ? diff : 360 - diff;

            // 保证光始终向中心点照。
            if (isClockWise)
            {
                angle = 0 - angle;
            }

            if (planet.Radius <= COORDINATION_RADIUS)
            {
                ComputerLightRotate.Angle = beginAngle + 90;
                BeginLightRotateAnimation(angle);

                // 此处和动画一起开始，以修正转圈时方向不一致
                planet.SetPlanrtLightAngle(beginAngle);
                planet.BeginLightRotateAnimation(angle);
            }
            // 结束计算旋转动画
        }

        /// <summary>
        /// Performs the same move as BeginModifyPositionAnimation. The centre planet's return is
        /// tied to the same storyboard through CorrectCenterPlantBack, using delt and curPlanet.
        /// </summary>
        private void BeginCorrectLocationAnimation(PlanetVM planet, double delt, PlanetVM curPlanet, double time, Action modifyCompleted = null)
        {
            try
            {
                Logger.Debug("PlanetsView Enter planet Modify position to running after connect.superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, "BeginCorrectLocationAnimation");
                if (!CheckAnimationProperties(planet))
                {
                    modifyCompleted?.Invoke();
                    return;
                }

                if (planet.IsOffConnecting)
                {
                    planet.IsModifying = false;
                    Logger.Error("Planets current planet IsModifying", "BeginCorrectLocationAnimation");
                    if (null != planet.RenderTransform && !planet.IsRevolving)
                    {
                        SetPlantLocation(planet);
                    }
                }
                ResetPlantRenderTrans(planet);

                Point start = new Point(0d, 0d);
                Point end = new Point(0d, 0d);
                var distance = PlanetsRevolvePos(planet,ref start,ref end);
                Logger.Debug("PlanetsView start and end point distance is : " + distance + " PlanetsView Point of start.X is : " + start.X + " of start.Y is : " + start.Y + " PlanetsView Point of end.X is : " + end.X + " of end.Y is : " + end.Y, "BeginCorrectLocationAnimation");
                distance = distance < RENDER_ACCURACY ? RENDER_ACCURACY : distance;
                if (RENDER_ACCURACY == distance)
                {
                    Logger.Warn("PlanetsView add render accuracy : " + end.X + " of end.Y is : " + end.Y, "BeginCorrectLocationAnimation");
                    end.X += RENDER_ACCURACY;
                    end.Y += RENDER_ACCURACY;
                }

                SetConnectingPlanetsLightBg(planet, false);

                ComputerLightEffect.Visibility = Visibility.Hidden;

                planet.SetValue(Canvas.LeftProperty, 0.0);
                planet.SetValue(Canvas.TopProperty, 0.0);
                bool isClockWise = false;
                Storyboard story = BuildModifyPositionAnimation(planet, start, end, time, ref isClockWise);
                // Besides snapping the planet and clearing IsModifying, completion resets
                // CenterPlant's render transform before the callback runs.
                story.Completed += (object sender, EventArgs e) =>
                {
                    if (null != planet.RenderTransform && !planet.IsRevolving && planet.IsModifying)
                    {
                        SetPlantLocation(planet);
                    }
                    planet.IsModifying = false;
                    ResetPlantRenderTrans(CenterPlant);
                    Logger.Debug("Planets Modify is completed.superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginCorrectLocationAnimation));
                    modifyCompleted?.Invoke();
                };

                // This is called after BuildModifyPositionAnimation, so isClockWise already holds
                // the sweep that GetArcPath chose.
                PlanetsCorrectAnimation(planet, time, start, end, isClockWise);

                //修正旋回的中心行星
                CorrectCenterPlantBack(story, delt, curPlanet);

                story.Begin(planet);
                planet.IsModifying = true;
            }
            catch (Exception ex)
            {
                Logger.Error($"exception:ex.result=[{ex.HResult}]", "BeginCorrectLocationAnimation");
                Logger.Debug($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]", "BeginCorrectLocationAnimation");
            }
        }

        /// <summary>
        /// Builds the storyboard without zeroing Canvas.Left/Top and without checking for a
        /// zero-length move; callers do both before calling. The Guid name on a fresh transform
        /// lets several builds coexist on one planet, and isClockWise is passed through from
        /// GetArcPath.
        /// </summary>
        private Storyboard BuildModifyPositionAnimation(PlanetVM planet, Point start, Point end, double time, ref bool isClockWise)
        {
            Logger.Debug("build modify position animation. ", nameof(BuildModifyPositionAnimation));

            var translateTransform = new MatrixTransform();

            NameScope.SetNameScope(translateTransform, new NameScope());
            string name = "t" + Guid.NewGuid().ToString("N");
            planet.RegisterName(name, translateTransform);
            planet.RenderTransform = translateTransform;

            var animation = new MatrixAnimationUsingPath();
            animation.PathGeometry = GetArcPath(start, end, ref isClockWise);
            animation.Duration = TimeSpan.FromSeconds(time);

            Storyboard.SetTargetName(animation, name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MatrixTransform.MatrixProperty));

            return new Storyboard { Children = { animation } };
        }
    }
}
