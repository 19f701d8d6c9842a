/*
 * Moves planet controls around a shared centre point on circular orbits for the PlanetsConnect
 * window. Each animation follows the same steps: the plant's Canvas Left and Top are zeroed, a
 * freshly named MatrixTransform becomes its RenderTransform, and a MatrixAnimationUsingPath drives
 * that transform along a PathGeometry built from Center, the plant's Radius and its angle in
 * degrees. BeginRevolveAnimation loops a full circle, while BeginPursueAnimation and
 * BeginModifyPositionAnimation each play one short arc. StopAllRevolveAnimation removes the loop
 * and reads the angle back through GetCurrentAngle, so later arcs start where the plant stopped.
 * Flags on each PlantsInfo, such as IsRevolving, IsPursuing, IsModifying and IsDragging, are
 * checked and set here to decide which plants a call may touch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Reflection;
using VelveNia.Utils;
using System.Runtime.InteropServices;
using HwMdcClientW;
using System.Windows.Controls.Primitives;
using System.Timers;
using VelveNia.OperationManager;
using VelveNia.Model;
using VelveNia.Model.Device;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// PlanetConnect.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsConnect : Window
    {
        /// <summary>
        /// 轨道动画
        /// </summary>
        /// <param name="infos"></param>
        /// <param name="time"></param>
        public void BeginRevolveAnimation(List<PlantsInfo> infos, double time)
        {
            // All work is wrapped so that any exception is logged and swallowed. Plants handled
            // before the failure keep their running storyboards and IsRevolving stays set on them.
            try
            {
                Logger.Debug("Planets Enter to Begin RevolveAnimation", MethodBase.GetCurrentMethod().Name);

                // One dragged plant cancels the whole call, not just that plant, so no orbit
                // starts until dragging ends and the caller calls again.
                if (infos.Any(p => p.IsDragging))
                {
                    Logger.Debug("Planets some plant is dragging now ,not allow BeginRevolveAnimation", MethodBase.GetCurrentMethod().Name);
                    return;
                }
                if (CheckStatus(infos, null) == true)
                {
                    return;
                }
                // Revolving starts only when no plant is mid status change or returning to centre;
                // otherwise the call does nothing and logs nothing.
                if (!infos.Any(a => a.StatusIsIng || a.IsBackCentering))
                {
                    foreach (PlantsInfo info in infos)
                    {
                        AddMouseDownEvent(info);

                        // These flags are cleared before the legality and IsRevolving checks, so
                        // even plants skipped below leave this call with them reset.
                        info.StatusIsIng = false;
                        info.IsModifying = false;
                        info.IsOffConnecting = false;
                        info.IsOutSiding = false;
                        info.IsBackCentering = false;

                        if (CheckAnimationLegal(info) == false)
                        {
                            Logger.Error("Planets param is illegal", MethodBase.GetCurrentMethod().Name);
                            continue;
                        }
                        // Skipping plants that already revolve makes repeated calls harmless for
                        // them, and their CurrentRevolveStory stays the one
                        // StopAllRevolveAnimation will remove.
                        if (info.IsRevolving)
                        {
                            Logger.Debug("Planets current plant is revolving now", MethodBase.GetCurrentMethod().Name);
                            continue;
                        }

                        ResetPlantRenderTrans(info.PlantObject);

                        // With Left and Top at zero, the matrix offset alone becomes the plant's
                        // Canvas position. That is why the path points are later shifted by 37 to
                        // the top-left corner.
                        info.PlantObject.SetValue(Canvas.LeftProperty, 0.0);
                        info.PlantObject.SetValue(Canvas.TopProperty, 0.0);
                        MatrixTransform transform = new MatrixTransform();
                        info.PlantObject.RenderTransform = transform;
                        // The transform gets a new GUID-based name on every run, because
                        // RegisterName throws on a name already in the scope and the Storyboard
                        // finds its target by this name when begun on PlantObject.
                        NameScope.SetNameScope(transform, new NameScope());
                        string guidStr = $"T{Guid.NewGuid().ToString("N")}";
                        info.PlantObject.RegisterName(guidStr, transform);
                        Logger.Debug($"Planets Revolve Animation trans name is : {guidStr}", MethodBase.GetCurrentMethod().Name);
                        MatrixAnimationUsingPath animation = new MatrixAnimationUsingPath();
                        // 获取起始点角度

                        double x = Center.X + info.Radius * Math.Cos(GetArcAngle(info.PlantCurrentAngle));
                        double y = Center.Y - info.Radius * Math.Sin(GetArcAngle(info.PlantCurrentAngle));
                        // Angles are degrees counter-clockwise from the positive X axis, and Y is
                        // subtracted because Canvas Y grows downwards; with Center (300,300),
                        // Radius 100 and angle 90 the start is (300,200), straight above the
                        // centre.
                        Point start = new Point(x, y);
                        Logger.Debug($"Planets Revolve animation plant name is : {info.DeviceName}" +
                            $"Revolve animation plant current angle is : {info.PlantCurrentAngle}" +
                            $"Revolve animation plant pursue angle is : {info.PlantPursueAngle}" +
                            $"Revolve animation plant radius is : {info.Radius}", MethodBase.GetCurrentMethod().Name);
                        // Plants with a Radius of 61 or less also get their light angles set from
                        // the start point; larger orbits instead turn the connecting light
                        // background off.
                        if (info.Radius <= 61)
                        {
                            info.LastStatus = FeatureStateW.Invalid;
                            double beginAngle = GetSphereVectorAngle(start);
                            // The window's light is set 90 degrees ahead of the start vector
                            // angle, while the plant's own light takes the unshifted angle.
                            ComputerLightRotate.Angle = beginAngle + 90;
                            info.PlantObject.SetPlanrtLightAngle(beginAngle);
                            this.SetBeginLightRotate(info.PlantPursueAngle);
                            info.PlantObject.SetBeginLightRotate(beginAngle);
                            Logger.Debug($"planets start begin rotate story: {guidStr}", MethodBase.GetCurrentMethod().Name);
                        }
                        else
                        {
                            info.PlantObject.SetConnectingPlanetsLightBg(false);
                        }
                        // The path is a closed circle that begins at the plant's current spot, so
                        // the orbit starts without a jump.
                        animation.PathGeometry = GetEllipsePath(start, info.Radius);
                        Logger.Debug($"GetEllipsePath=[{animation.PathGeometry}]", MethodBase.GetCurrentMethod().Name);
                        // 重复时间
                        animation.RepeatBehavior = RepeatBehavior.Forever;
                        // 每次时间
                        animation.Duration = TimeSpan.FromSeconds(time);
                        // Duration is one full lap, and RepeatBehavior.Forever loops it until
                        // StopAllRevolveAnimation removes the storyboard.
                        Storyboard.SetTargetName(animation, guidStr);
                        Storyboard.SetTargetProperty(animation, new PropertyPath(MatrixTransform.MatrixProperty));
                        // The storyboard is kept on the info because StopAllRevolveAnimation must
                        // call Remove on this same instance.
                        info.CurrentRevolveStory = new Storyboard();
                        info.CurrentRevolveStory.Children.Add(animation);
                        // 开启动画
                        info.CurrentRevolveStory.Begin(info.PlantObject);

                        // IsRevolving is set only after Begin, so a plant that throws above stays
                        // marked as not revolving.
                        info.IsRevolving = true;
                        Logger.Debug("Planets One plant matrix transform is ready", MethodBase.GetCurrentMethod().Name);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error("ex.Message=[" + ex.Message + "],ex.StackTrace=[" + ex.StackTrace + "]", MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Converts degrees to radians, so 180 becomes Math.PI and 90 becomes PI/2.
        /// </summary>
        private double GetArcAngle(double angle)
        {
            Logger.Debug("Planets Enter angle is : " + angle, " return arc is : " + angle * Math.PI / 180);
            return angle * Math.PI / 180;
        }
        /// <summary>
        /// 设置小星球的位置
        /// </summary>
        /// <returns></returns>
        public void SetLocation(List<PlantsInfo> infos)
        {
            // Places each idle plant directly through Canvas Left and Top, with no animation, from
            // its current angle and radius.
            foreach (var info in infos)
            {
                // Dragged, off-connecting and modifying plants are left where they are and keep
                // their current position.
                if (info.IsDragging)
                {
                    Logger.Debug("Plants current plant is dragging,do not setLocation", MethodBase.GetCurrentMethod().Name);
                    continue;
                }
                if (info.IsOffConnecting)
                {
                    Logger.Debug("Plants current plant is offConnecting,do not setLocation", MethodBase.GetCurrentMethod().Name);
                    continue;
                }
                if (info.IsModifying)
                {
                    Logger.Debug("Plants current plant is modifying,do not setLocation", MethodBase.GetCurrentMethod().Name);
                    continue;
                }

                double radianAngle = info.PlantCurrentAngle * Math.PI / 180;
                Logger.Debug("Planets current plant radianAngle is : " + radianAngle, MethodBase.GetCurrentMethod().Name);
                // Subtracting 37 turns the orbit point into the top-left corner; Center (300,300),
                // Radius 100 and angle 0 give Left 363 and Top 263. RenderTransform is not changed
                // here, so any offset it carries adds to this position.
                double x = Center.X + info.Radius * Math.Cos(radianAngle) - 37;
                double y = Center.Y - info.Radius * Math.Sin(radianAngle) - 37;
                Canvas.SetLeft(info.PlantObject, x);
                Canvas.SetTop(info.PlantObject, y);
                Logger.Debug($"Planets Current plant name is : {info.DeviceName} Current plant radius is : {info.Radius}" +
                                    $" Current plant angle is : {info.PlantCurrentAngle} Current plant Pursue angle is : {info.PlantPursueAngle}", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// 结束轨道动画
        /// </summary>
        public void StopAllRevolveAnimation(List<PlantsInfo> infos)
        {
            Logger.Debug($"Planets Enter stop all revolve animation,infos.Count=[{infos.Count}]", MethodBase.GetCurrentMethod().Name);
            // Plants with no control or no transform cannot be read back, so they are only marked
            // as not revolving.
            foreach (var info in infos)
            {
                if (info.PlantObject == null || info.PlantObject.RenderTransform == null)
                {
                    Logger.Warn("Planets info is error, cannot stop all revolveAnimation,name=[" + info.DeviceName + "]", MethodBase.GetCurrentMethod().Name);
                    info.IsRevolving = false;
                    continue;
                }
                // Plants that are not revolving are skipped completely, and their stored angle is
                // left untouched.
                if (!CheckStopValid(info))
                {
                    Logger.Error("Planets CheckStopValid is false", MethodBase.GetCurrentMethod().Name);
                    continue;
                }

                ResetPlantRenderTrans(info.PlantObject);
                Logger.Debug($"Planets current plant name is : {info.DeviceName} info Plant Current Angle is : {info.PlantCurrentAngle}", MethodBase.GetCurrentMethod().Name);
                // The angle is read only after the storyboard is removed; changing this order
                // changes which position the new PlantCurrentAngle is computed from.
                info.CurrentRevolveStory?.Remove(info.PlantObject);
                info.PlantCurrentAngle = GetCurrentAngle(info);
                Logger.Debug($"Planets begin GetCurrentAngle info Plant Current Angle is : {info.PlantCurrentAngle}", MethodBase.GetCurrentMethod().Name);
                info.IsRevolving = false;
            }
        }
        /// <summary>
        /// 判断是否可以结束轨道动画
        /// </summary>
        /// <param name="plant"></param>
        /// <returns></returns>
        private bool CheckStopValid(PlantsInfo plant)
        {
            Logger.Debug("Plants enter CheckStopValid", MethodBase.GetCurrentMethod().Name);

            // Returns true only for a revolving plant, so the stop path skips plants that have no
            // running loop.
            if (!plant.IsRevolving)
            {
                Logger.Warn("Plant is not Revolving,name=[" + plant.DeviceName + "]", MethodBase.GetCurrentMethod().Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 开始蠕动动画
        /// </summary>
        /// <param name="infos"></param>
        /// <param name="time"></param>
        /// <param name="pursueCompleted"></param>
        public void BeginPursueAnimation(List<PlantsInfo> infos, double time, Action pursueCompleted)
        {
            try
            {
                Logger.Debug("Planets Enter Begin PursueAnimation", MethodBase.GetCurrentMethod().Name);
                // Only plants with a non-zero PlantPursueAngle take part, and the completion
                // callback is counted against this filtered list.
                var newInfos = infos.FindAll(p => p.PlantPursueAngle != 0);
                // With nothing to move, the callback fires once here; the loop below then has no
                // items, so it does not fire again.
                if (newInfos.Count < 1 || infos.Count < 1)
                {
                    pursueCompleted?.Invoke();
                }
                // count is shared with the Completed handlers below. Each plant adds one, either
                // when it is skipped or when its storyboard completes, and pursueCompleted fires
                // when count reaches newInfos.Count.
                int count = 0;
                // Once any storyboard has started, skipped plants stop firing the callback
                // themselves and leave it to the last Completed handler. With [A animated, B
                // skipped], B makes count 1 and A's completion makes it 2 and fires; with [B
                // skipped, A animated] the same happens in the other order.
                bool isNeedRotateLight = false;
                lock (pursueAniLocker)
                {
                    foreach (var info in newInfos)
                    {
                        // A plant that is already pursuing counts as done, and its pending angle
                        // is kept for a later call.
                        if (info.IsPursuing)
                        {
                            Logger.Debug("Planets Current Animation is begin do not action agin", MethodBase.GetCurrentMethod().Name);
                            ++count;
                            if (!isNeedRotateLight && count == newInfos.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                            }
                            continue;
                        }
                        if (CheckAnimationLegal(info) == false)
                        {
                            Logger.Error("Planets param is illegal", MethodBase.GetCurrentMethod().Name);
                            ++count;
                            if (!isNeedRotateLight && count == newInfos.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                            }
                            continue;
                        }
                        // Dragged plants skip the animation, but their pending angle is still
                        // folded into PlantCurrentAngle, so the next placement uses the target
                        // angle.
                        if (info.IsDragging)
                        {
                            Logger.Debug("Planets Current Animation is begin do not action agin", MethodBase.GetCurrentMethod().Name);
                            ++count;
                            if (!isNeedRotateLight && count == newInfos.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                            }
                            info.PlantCurrentAngle += info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;
                            continue;
                        }
                        // While a connect, disconnect, open or close is in progress, the plant
                        // moves to its target angle in data only, with no animation, and
                        // IsPursuing is cleared.
                        if ((info.ConnectStatus == HwMdcClientW.DevConnStateW.Connecting || info.ConnectStatus == HwMdcClientW.DevConnStateW.DisConnecting)
                            || (info.FeatureStatus == HwMdcClientW.FeatureStateW.Opening || info.FeatureStatus == HwMdcClientW.FeatureStateW.Closeing))
                        {
                            Logger.Debug("Planets The plant is : [" + info.DeviceName + "], Have any planet is doing connecting or featuring ", MethodBase.GetCurrentMethod().Name);

                            ++count;
                            if (!isNeedRotateLight && count == newInfos.Count())
                            {
                                pursueCompleted?.Invoke();
                            }
                            info.PlantCurrentAngle += info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;
                            info.IsPursuing = false;
                            continue;
                        }
                        // An off-connecting plant that is not revolving is first placed through
                        // SetPlantLocation, then still animated below.
                        if (info.IsOffConnecting)
                        {
                            Logger.Debug("Planets The plant is offConnecting DeviceName: [" + info.DeviceName + "]", MethodBase.GetCurrentMethod().Name);
                            if (info.PlantObject.RenderTransform != null && info.IsRevolving == false)
                            {
                                SetPlantLocation(info);
                            }
                        }

                        // Marks that a Completed handler will run, which hands the final callback
                        // to the storyboards.
                        isNeedRotateLight = true;
                        Storyboard story = BuildStoryboard(info, time);
                        // The handler runs on a later frame, outside the lock. It clears
                        // IsPursuing and fires the callback when this completion brings count to
                        // newInfos.Count.
                        story.Completed += (object sender, EventArgs e) =>
                        {
                            ++count;
                            Logger.Debug("Planets BeginPursueAnimation is completed", MethodBase.GetCurrentMethod().Name);
                            info.IsPursuing = false;
                            if (count == newInfos.Count)
                            {
                                pursueCompleted?.Invoke();
                            }
                        };
                        // BuildStoryboard has already read both angles, so the target is committed
                        // now; a current angle of 60 with a pursue of 30 leaves 90 and a pursue
                        // angle of 0.
                        info.PlantCurrentAngle = info.PlantCurrentAngle + info.PlantPursueAngle;
                        info.PlantPursueAngle = 0;
                        // The storyboard is begun as controllable on PlantObject, the element
                        // where BuildStoryboard registered the transform name.
                        story.Begin(info.PlantObject, true);
                        info.IsPursuing = true;

                        Logger.Debug("Planets BeginPursueAnimation is begin", MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Builds a one-arc animation from the current angle to the current plus pursue angle; the
        /// sweep direction that GetArcPath reports is not used here.
        /// </summary>
        private Storyboard BuildStoryboard(PlantsInfo info, double time)
        {
            // With a current angle of 30 and a pursue of 60, the arc runs from 30 to 90 degrees,
            // and GetArcPath picks counter-clockwise because the gap is 60.
            double angle1 = info.PlantCurrentAngle * Math.PI / 180;
            double angle2 = (info.PlantCurrentAngle + info.PlantPursueAngle) * Math.PI / 180;

            Point startPoint = new Point(Center.X + info.Radius * Math.Cos(angle1), Center.Y - info.Radius * Math.Sin(angle1));
            Point endPosint = new Point(Center.X + info.Radius * Math.Cos(angle2), Center.Y - info.Radius * Math.Sin(angle2));

            ResetPlantRenderTrans(info.PlantObject);

            // Left and Top are zeroed here too, so the matrix offset alone positions the plant
            // during the arc.
            info.PlantObject.SetValue(Canvas.LeftProperty, 0.0);
            info.PlantObject.SetValue(Canvas.TopProperty, 0.0);

            MatrixTransform transform = new MatrixTransform();
            info.PlantObject.RenderTransform = transform;
            NameScope.SetNameScope(transform, new NameScope());
            string guidStr = $"T{Guid.NewGuid().ToString("N")}";
            info.PlantObject.RegisterName(guidStr, transform);

            MatrixAnimationUsingPath animation = new MatrixAnimationUsingPath();
            bool isClockWise = false;
            animation.PathGeometry = GetArcPath(startPoint, endPosint, ref isClockWise);
            animation.Duration = TimeSpan.FromSeconds(time);
            Storyboard.SetTargetName(animation, guidStr);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MatrixTransform.MatrixProperty));

            Storyboard story = new Storyboard();
            story.Children.Add(animation);

            return story;
        }
        /// <summary>
        /// Builds a closed circle of radius centerRadius through the start point, in top-left
        /// coordinates, from two arcs that meet at the opposite point.
        /// </summary>
        private PathGeometry GetEllipsePath(Point start, double centerRadius)
        {
            Logger.Debug("Planets Enter GetEllipsePath start.X is : " + start.X + " start.Y is : " + start.Y + " centerRadius is : " + centerRadius, MethodBase.GetCurrentMethod().Name);
            Point center = new Point(Center.X - 37, Center.Y - 37);
            Point newStart = new Point(start.X - 37, start.Y - 37);

            Logger.Debug("Planets First time GetEllipsePath center.X is : " + center.X + " center.Y is : " + center.Y, MethodBase.GetCurrentMethod().Name);
            Logger.Debug("Planets First time GetEllipsePath newStart.X is : " + newStart.X + " newStart.Y is : " + newStart.Y, MethodBase.GetCurrentMethod().Name);
            // The start is pushed along its direction from the centre by centerRadius minus its
            // current distance, which snaps it onto the orbit; a start 98 away with centerRadius
            // 100 moves 2 further out.
            Vector distance = newStart - center;
            double r = Math.Sqrt(Math.Pow(distance.X, 2) + Math.Pow(distance.Y, 2));
            Logger.Debug("Planets First time new start and center distance of X is : " + distance.X + " distance of Y is : " + distance.Y, MethodBase.GetCurrentMethod().Name);
            // If the start equals the centre, Atan2(0,0) is 0 and the start is placed centerRadius
            // to the right.
            double angle = Math.Atan2(distance.Y, distance.X);
            newStart.X = newStart.X + (centerRadius - r) * Math.Cos(angle);
            newStart.Y = newStart.Y + (centerRadius - r) * Math.Sin(angle);
            distance = newStart - center;
            r = Math.Sqrt(Math.Pow(distance.X, 2) + Math.Pow(distance.Y, 2));
            Logger.Debug("Planets Second time newStart.X : " + newStart.X + " newStart.Y is : " + newStart.Y, MethodBase.GetCurrentMethod().Name);
            Logger.Debug("Planets Second time radius is : " + r, MethodBase.GetCurrentMethod().Name);
            PathFigure figure = new PathFigure();
            figure.StartPoint = newStart;
            figure.IsClosed = true;
            ArcSegment firstArc = new ArcSegment();
            // Reflecting the start through the centre gives the opposite point; start (363,263)
            // around (263,263) becomes (163,263).
            firstArc.Point = new Point(center.X * 2 - newStart.X, center.Y * 2 - newStart.Y);
            firstArc.Size = new Size(r, r);
            firstArc.IsLargeArc = true;
            // Neither arc sets SweepDirection, so both use the ArcSegment default of
            // Counterclockwise, and the two halves form one lap in the direction of increasing
            // angle.
            ArcSegment secondArc = new ArcSegment();
            secondArc.Point = newStart;
            secondArc.Size = new Size(r, r);
            figure.Segments.Add(firstArc);
            figure.Segments.Add(secondArc);

            PathGeometry pg = new PathGeometry();
            pg.Figures.Add(figure);
            return pg;
        }

        /// <summary>
        /// Builds the shorter arc from start to end around Center, taking the radius only from the
        /// start's distance.
        /// </summary>
        private PathGeometry GetArcPath(Point start, Point end, ref bool isClockWise)
        {
            Logger.Debug("Planets Enter GetArcPath to get run path", MethodBase.GetCurrentMethod().Name);
            Point center = new Point(Center.X - 37, Center.Y - 37);
            // The inputs are plant centre points; subtracting 37 moves them into the top-left
            // coordinates that the matrix offset uses.
            start = new Point(start.X - 37, start.Y - 37);
            end = new Point(end.X - 37, end.Y - 37);
            Vector distance = start - center;
            double r = distance.Length;

            Logger.Debug("Planets Arc path center.X is : " + center.X + " Arc path center.Y is : " + center.Y, MethodBase.GetCurrentMethod().Name);
            Logger.Debug("Planets Arc start.X is : " + start.X + " Arc start.Y is : " + start.Y, MethodBase.GetCurrentMethod().Name);
            Logger.Debug("Planets Arc end.X is : " + end.X + " Arc end.Y is : " + end.Y, MethodBase.GetCurrentMethod().Name);
            Logger.Debug("Planets Arc radius is : " + r, MethodBase.GetCurrentMethod().Name);
            PathFigure figure = new PathFigure();
            figure.StartPoint = start;
            figure.IsClosed = false;
            ArcSegment arcSeg = new ArcSegment();
            arcSeg.Point = end;
            arcSeg.Size = new Size(r, r);
            arcSeg.IsLargeArc = false;

            // The counter-clockwise gap from start to end sets the direction. Start 10 and end 350
            // give a gap of 340, so the arc goes clockwise through 0; start 350 and end 10 give
            // 20, so it goes counter-clockwise. A gap of exactly 180 counts as clockwise, and the
            // result is also returned through isClockWise.
            isClockWise = ((GetAngleByPosition(end) + 360 - GetAngleByPosition(start)) % 360) >= 180;
            arcSeg.SweepDirection = isClockWise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            Logger.Debug($"Planets GetArcPath=>isClockWise=[{isClockWise}],\r\n                            arcSeg.SweepDirection=[{arcSeg.SweepDirection}],\r\n                            start=[{start}],end=[{end}],startAngle=[{GetAngleByPosition(start)}],\r\n                            endAngle=[{GetAngleByPosition(end)}]", MethodBase.GetCurrentMethod().Name
                            );
            figure.Segments.Add(arcSeg);

            PathGeometry pg = new PathGeometry();
            pg.Figures.Add(figure);
            return pg;
        }
        /// <summary>
        /// 根据坐标计算出当量星球的角度
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private double GetAngleByPosition(Point point)
        {
            // Takes a point in top-left coordinates, adds 37 back to reach the centre point, and
            // measures its angle the same way GetCurrentAngle does.
            point.X += 37;
            point.Y += 37;
            Vector v1 = new Vector(point.X - Center.X, Center.Y - point.Y);
            // Atan2(0, 1) is 0, so this maps the Atan2 result from -180..180 into 0..360; a point
            // straight below the centre gives -90 and then 270.
            double angle = (360 + (Math.Atan2(v1.Y, v1.X) - Math.Atan2(0, 1)) * 180 / Math.PI) % 360;
            return angle;
        }

        /// <summary>
        /// 获取当前角度
        /// </summary>
        public double GetCurrentAngle(PlantsInfo plant)
        {
            Logger.Debug("Planets enter GetCurrentAngle", MethodBase.GetCurrentMethod().Name);
            // The plant's centre is its Canvas position plus 37 plus the transform's offset, so
            // the angle reflects placement by Canvas as well as by a transform offset.
            Transform t = plant.PlantObject.RenderTransform;
            double delt_x = 0;
            double delt_y = 0;
            if (t != null)
            {
                delt_x += t.Value.OffsetX;
                delt_y += t.Value.OffsetY;
            }

            double angleX = Canvas.GetLeft(plant.PlantObject) + 37 + delt_x;
            double angleY = Canvas.GetTop(plant.PlantObject) + 37 + delt_y;
            Point p = new Point(angleX, angleY);
            Vector v1 = new Vector(angleX - Center.X, Center.Y - angleY);
            double angle = (360 + (Math.Atan2(v1.Y, v1.X) - Math.Atan2(0, 1)) * 180 / Math.PI) % 360;
            Logger.Debug($"Planets Angle=[{angle}],deltY=[{delt_y}],deltX=[{delt_x}],point=[{p}]", MethodBase.GetCurrentMethod().Name);
            return angle;
        }
        /// <summary>
        /// 检查视图是否出边
        /// </summary>
        /// <returns>ture:没有出边化</returns>
        private bool BoundsCheck(PlantsInfo info, Point point)
        {
            // Returns true without clamping unless the transform is a TranslateTransform; the
            // MatrixTransforms built in this file are not one.
            bool ret = true;
            var transform = info.PlantObject.RenderTransform as TranslateTransform;
            if (transform == null)
            {
                ret = true;
                return ret;
            }

            // The edge checks treat the plant as 74 wide and let it overhang by 13. With Left 100
            // and point.X -120, 100-120+13 is -7, so transform.X becomes -113 and the left edge
            // sits at -13.
            if (point.X + Canvas.GetLeft(info.PlantObject) + 13 < 0)
            {
                transform.X = -Canvas.GetLeft(info.PlantObject) - 13;
                Logger.Debug("Planets on left edge", MethodBase.GetCurrentMethod().Name);
                ret = false;
            }
            // The right and bottom checks clamp against MAX_POINT with the same 13 overhang, so X
            // becomes MAX_POINT.X minus Left minus 61.
            if (point.X + Canvas.GetLeft(info.PlantObject) + 74 - 13 > MAX_POINT.X)
            {
                transform.X = MAX_POINT.X - Canvas.GetLeft(info.PlantObject) - 74 + 13;
                Logger.Debug("Planets on right edge", MethodBase.GetCurrentMethod().Name);
                ret = false;
            }
            if (Canvas.GetTop(info.PlantObject) + point.Y + 13 < 0)
            {
                transform.Y = -Canvas.GetTop(info.PlantObject) - 13;
                Logger.Debug("Planets on top edge", MethodBase.GetCurrentMethod().Name);
                ret = false;
            }
            if (point.Y + Canvas.GetTop(info.PlantObject) + 74 - 13 > MAX_POINT.Y)
            {
                transform.Y = MAX_POINT.Y - Canvas.GetTop(info.PlantObject) - 74 + 13;
                Logger.Debug("Planets on bottom edge", MethodBase.GetCurrentMethod().Name);
                ret = false;
            }

            return ret;
        }

        private void BeginModifyPositionAnimation(PlantsInfo plant, double time, Action modifyCompleted = null)
        {
            // Moves a plant along an arc from where it now sits to its orbit point at
            // PlantCurrentAngle. modifyCompleted is called on every early return and at the end,
            // unless an exception is thrown.
            try
            {
                Logger.Debug("Planets Enter plant Modify position to running after connect.DeviceName:" + plant.DeviceName, MethodBase.GetCurrentMethod().Name);
                if (CheckAnimationLegal(plant) == false)
                {
                    plant.IsModifying = false;
                    Logger.Warn("Plant param is illegal", MethodBase.GetCurrentMethod().Name);
                    modifyCompleted?.Invoke();
                    return;
                }
                // A call that arrives while a move is running clears IsModifying and returns; the
                // running storyboard's Completed then finds IsModifying false and skips
                // SetPlantLocation.
                if (plant.IsModifying)
                {
                    plant.IsModifying = false;
                    Logger.Warn("Planets Modify position animation is not completed", MethodBase.GetCurrentMethod().Name);
                    modifyCompleted?.Invoke();
                    return;
                }
                // A back-centering plant is left alone, and its flags are not changed.
                if(plant.IsBackCentering)
                {
                    Logger.Warn("Planets BackCenter position animation is not completed", MethodBase.GetCurrentMethod().Name);
                    modifyCompleted?.Invoke();
                    return;
                }

                if (plant.IsOffConnecting == true)
                {
                    plant.IsModifying = false;
                    Logger.Error("Planets current plant IsModifying", MethodBase.GetCurrentMethod().Name);
                    if (plant.PlantObject.RenderTransform != null && plant.IsRevolving == false)
                    {
                        SetPlantLocation(plant);
                    }
                }
                ResetPlantRenderTrans(plant.PlantObject);
                Logger.Debug($"Planets current planet current angle is : {plant.PlantCurrentAngle} planet radius is : {plant.Radius}", MethodBase.GetCurrentMethod().Name);
                // The start is the plant's present Canvas position turned into a centre point; the
                // end is the orbit point for its current angle.
                double x = Canvas.GetLeft(plant.PlantObject) + 37;
                double y = Canvas.GetTop(plant.PlantObject) + 37;
                Point startPoint = new Point(x, y);
                Point endPoint = new Point(Center.X + plant.Radius * Math.Cos(plant.PlantCurrentAngle * Math.PI / 180), Center.Y - plant.Radius * Math.Sin(plant.PlantCurrentAngle * Math.PI / 180));
                Logger.Debug("Planets Point of start.X is : " + startPoint.X + " of start.Y is : " + startPoint.Y, MethodBase.GetCurrentMethod().Name);
                Logger.Debug("Planets Point of end.X is : " + endPoint.X + " of end.Y is : " + endPoint.Y, MethodBase.GetCurrentMethod().Name);

                Vector delt = startPoint - endPoint;

                double length = delt.Length;
                Logger.Debug("Planets start and end point distance is : " + length, MethodBase.GetCurrentMethod().Name);
                // Moves shorter than TOTAL_ERROR count as already in place and finish at once.
                if (length < TOTAL_ERROR)
                {
                    plant.IsModifying = false;
                    Logger.Warn($"delt=[{length}],less than TOTAL_ERROR=[{TOTAL_ERROR}]", MethodBase.GetCurrentMethod().Name);
                    modifyCompleted?.Invoke();
                    return;
                }
                SetConnectingPlanetsLightBg(plant.PlantObject, false);
                ComputerLightEffect.Visibility = Visibility.Collapsed;
                // Canvas position is zeroed only after the start has been read from it, because
                // the matrix offset takes over positioning.
                plant.PlantObject.SetValue(Canvas.LeftProperty, 0.0);
                plant.PlantObject.SetValue(Canvas.TopProperty, 0.0);

                bool isClockWise = false;
                Storyboard story = BuildModifyPositionAnimation(plant, startPoint, endPoint, time, ref isClockWise);

                // SetPlantLocation runs on completion only if the plant is still modifying and not
                // revolving, so a revolve or a second modify call started meanwhile keeps its own
                // position.
                story.Completed += (object sender, EventArgs e) =>
                {
                    if (plant.PlantObject.RenderTransform != null && plant.IsRevolving == false && plant.IsModifying == true)
                    {
                        SetPlantLocation(plant);
                    }
                    plant.IsModifying = false;
                    Logger.Warn("Planets Modify is completed.DeviceName:" + plant.DeviceName, MethodBase.GetCurrentMethod().Name);
                    modifyCompleted?.Invoke();
                };

                double start_a = GetSphereVectorAngle(startPoint);
                double end_a = GetSphereVectorAngle(endPoint);
                Logger.Debug("Planets Enter fsx  GetSphereVectorAngle  end: " + end_a + " start : " + start_a, MethodBase.GetCurrentMethod().Name);

                // The light turns by the smaller angle between the two vector angles, negated for
                // a clockwise arc; 350 and 20 give 330, reduced to 30, and -30 when clockwise.
                double angleDelta_a = Math.Abs(start_a - end_a);
                double angleDelta = angleDelta_a < 180.0 ? angleDelta_a : 360.0 - angleDelta_a;
                if (isClockWise)
                {
                    angleDelta = 0 - angleDelta;
                }

                //设置小行星动画
                if (plant.Radius <= 61)
                {
                    // Only plants with a Radius of 61 or less rotate the window's light and the
                    // plant's light along with the move.
                    ComputerLightRotate.Angle = start_a + 90;
                    this.BeginLightRotateAnimation(angleDelta);
                    plant.PlantObject.SetPlanrtLightAngle(start_a);
                    plant.PlantObject.BeginLightRotateAnimation(angleDelta);
                }
                story.Begin(plant.PlantObject);
                // IsModifying is set after Begin; Completed fires on a later frame, so the handler
                // still sees it true.
                plant.IsModifying = true;
            }
            catch (Exception ex)
            {
                Logger.Error("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", MethodBase.GetCurrentMethod().Name);
            }

        }
        /// <summary>
        /// Unlike BuildStoryboard, this builder neither resets the transform nor zeroes the Canvas
        /// position; the caller does both before calling it.
        /// </summary>
        private Storyboard BuildModifyPositionAnimation(PlantsInfo plant, Point start, Point end, double time, ref bool isClockWise)
        {
            MatrixTransform transform = new MatrixTransform();
            NameScope.SetNameScope(transform, new NameScope());

            string transformName = "t" + Guid.NewGuid().ToString("N");
            plant.PlantObject.RegisterName(transformName, transform);
            plant.PlantObject.RenderTransform = transform;

            MatrixAnimationUsingPath animation = new MatrixAnimationUsingPath();
            // start and end are centre points; GetArcPath shifts them and returns the sweep
            // direction through isClockWise, which the caller uses for the light rotation.
            animation.PathGeometry = GetArcPath(start, end, ref isClockWise);
            animation.Duration = TimeSpan.FromSeconds(time);
            Storyboard.SetTargetName(animation, transformName);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MatrixTransform.MatrixProperty));

            Storyboard story = new Storyboard();
            story.Children.Add(animation);

            return story;
        }
    }
}
