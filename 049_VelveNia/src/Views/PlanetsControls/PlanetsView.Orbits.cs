/*
 * Moves planet elements on a canvas to and along circles around the shared Center point, using WPF
 * storyboards. GetArcPath builds a short arc between two points. BuildModifyPositionAnimation
 * wraps that arc in a MatrixAnimationUsingPath on a freshly named MatrixTransform.
 * BeginModifyPositionAnimation and BeginCorrectLocationAnimation use this to move a planet from
 * its current canvas point to the orbit point given by its Radius and PlantCurrentAngle.
 * BeginOffConnectAnimation covers the same distance in a straight line with a TranslateTransform.
 * The flags IsModifying, IsOffConnecting and IsBackCentering decide whether an animation may
 * start, and each completion handler clears its flag before invoking the caller's callback.
 */
using VelveNia.Common.BaseUI;
using VelveNia.Common.Define;
using VelveNia.Modules.SuperDevice.UICtrl.PlanetsControls;
using VelveNia.Modules.SuperDevice.ViewModel;
using BelvaRel;
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using static VelveNia.Common.Define.UIDefines;
using static VelveNia.Modules.SuperDevice.UICtrl.PlanetsControls.VLine;
using static VelveNia.Modules.SuperDevice.UICtrl.PlanetsControls.WaterRing;

namespace VelveNia.Views.PlanetsControls
{
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// Builds a closed circle through the projection of start onto a circle of radius
        /// centerRadius about Center. Both points are first shifted by -37, the same shift the
        /// other path helpers use. The start point is pushed along the ray from the centre by
        /// (centerRadius - radius). Example: centre (100,100), shifted start (130,100),
        /// centerRadius 50 gives a distance of 30 and an angle of 0, so newStart becomes (150,100).
        /// If start equals the centre, Atan2(0,0) is 0, so the point is pushed along +X.
        /// </summary>
        private PathGeometry GetEllipsePath(Point start, double centerRadius)
        {
            BelvaRel.Util.Logger.Debug($"PlanetsView Enter GetEllipsePath start.X is : {start.X} start.Y is : {start.Y} centerRadius is : {centerRadius}",
                nameof(GetEllipsePath));
            Point center = new Point(Center.X - 37, Center.Y - 37);
            Point newStart = new Point(start.X - 37, start.Y - 37);
            Logger.Debug($"PlanetsView First time GetEllipsePath center.X is : {center.X} center.Y is : {center.Y}",
                nameof(GetEllipsePath));
            Logger.Debug($"PlanetsView First time GetEllipsePath newStart.X is : {newStart.X} newStart.Y is : {newStart.Y}",
                nameof(GetEllipsePath));
            Vector vector = newStart - center;
            double radius = Math.Sqrt(Math.Pow(vector.X, 2) + Math.Pow(vector.Y, 2));
            Logger.Debug($"PlanetsView First time new start and center distance of X is : {vector.X} distance of Y is : {vector.Y}",
                nameof(GetEllipsePath));
            double angle = Math.Atan2(vector.Y, vector.X);
            newStart.X = newStart.X + (centerRadius - radius) * Math.Cos(angle);
            newStart.Y = newStart.Y + (centerRadius - radius) * Math.Sin(angle);
            // Recomputed from the moved point, so the arc size matches centerRadius apart from
            // rounding and not the original distance.
            vector = newStart - center;
            radius = Math.Sqrt(Math.Pow(vector.X, 2) + Math.Pow(vector.Y, 2));
            Logger.Debug($"PlanetsView Second time newStart.X : {newStart.X} newStart.Y is : {newStart.Y}", nameof(GetEllipsePath));
            Logger.Debug($"PlanetsView Second time radius is : {radius}", nameof(GetEllipsePath));

            PathFigure pathFigure         = new PathFigure();
            pathFigure.StartPoint         = newStart;
            pathFigure.IsClosed           = true;

            ArcSegment arc1               = new ArcSegment();
            // Reflects newStart through the centre to get the opposite point, (50,100) in the
            // example above. Two half-circle arcs, there and back, make the full circle, because
            // one ArcSegment cannot end where it starts.
            arc1.Point                    = new Point(center.X * 2 - newStart.X, center.Y * 2 - newStart.Y);
            arc1.Size                     = new Size(radius, radius);
            arc1.IsLargeArc               = true;

            // This arc keeps ArcSegment's default sweep direction and IsLargeArc false, and it
            // closes the figure back at newStart.
            ArcSegment arc2               = new ArcSegment();
            arc2.Point                    = newStart;
            arc2.Size                     = new Size(radius, radius);

            pathFigure.Segments.Add(arc1);
            pathFigure.Segments.Add(arc2);
            PathGeometry pathGeometry     = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);
            return pathGeometry;
        }

        /// <summary>
        /// Returns an open, short arc (IsLargeArc false) from start to end around Center, again
        /// with every point shifted by -37. Through the ref parameter it reports which way the arc
        /// sweeps, and BuildModifyPositionAnimation passes that value on to its callers.
        /// </summary>
        private PathGeometry GetArcPath(Point start, Point end, ref bool isClockWise)
        {
            Logger.Debug("PlanetsView Enter GetArcPath to get run path", nameof(GetArcPath));
            Point center = new Point(Center.X - 37, Center.Y - 37);
            start = new Point(start.X - 37, start.Y - 37);
            end = new Point(end.X - 37, end.Y - 37);
            Vector vector = start - center;
            // The arc radius comes only from the start point, so the arc is circular about Center
            // only when end lies at the same distance.
            double radius = vector.Length;
            Logger.Debug($"PlanetsView Arc path center.X is : {center.X} Arc path center.Y is : {center.Y}", nameof(GetArcPath));
            Logger.Debug($"PlanetsView Arc start.X is : {start.X} Arc start.Y is : {start.Y}", nameof(GetArcPath));
            Logger.Debug($"PlanetsView Arc end.X is : {end.X} Arc end.Y is : {end.Y}", nameof(GetArcPath));
            Logger.Debug($"PlanetsView Arc radius is : {radius}", nameof(GetArcPath));
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = start;
            pathFigure.IsClosed = false;
            ArcSegment arc = new ArcSegment();
            arc.Point = end;
            arc.Size = new Size(radius, radius);
            arc.IsLargeArc = false;
            // Angles are measured counterclockwise on screen, so an anticlockwise gap of 180 or
            // more from start to end means the clockwise way is the shorter one. Example: start 10
            // and end 350 give (350+360-10)%360 = 340, so the arc sweeps 20 degrees clockwise.
            // GetAngleByPosition adds the 37 back, which makes the shifted points give the right
            // angles.
            isClockWise = (GetAngleByPosition(end) + 360 - GetAngleByPosition(start)) % 360 >= 180;
            arc.SweepDirection = isClockWise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
            Logger.Debug($"Planets GetArcPath=>isClockWise=[{isClockWise}],\r\n                            arcSeg.SweepDirection=[{arc.SweepDirection}],\r\n                            start=[{start}],end=[{end}],startAngle=[{GetAngleByPosition(start)}],\r\n                            endAngle=[{GetAngleByPosition(end)}]", nameof(GetArcPath));
            pathFigure.Segments.Add(arc);
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures.Add(pathFigure);

            return pathGeometry;
        }

        /// <summary>
        /// Takes a point in the -37 shifted space and returns its angle about Center in degrees, in
        /// the range [0,360). Zero is along +X and values grow counterclockwise on screen. The Y
        /// difference is taken as Center.Y - point.Y because screen Y grows downward. Example: a
        /// point straight above Center gives the vector (0, d), which is 90 degrees.
        /// </summary>
        private double GetAngleByPosition(Point point)
        {
            point.X = point.X + 37;
            point.Y = point.Y + 37;
            System.Windows.Vector vector = new System.Windows.Vector(point.X - Center.X, Center.Y - point.Y);
            // Atan2(0,1) is 0, so only the +360 and %360 matter here: together they map Atan2's
            // (-180,180] range onto [0,360).
            double value = (360 + (Math.Atan2(vector.Y, vector.X) - Math.Atan2(0, 1)) * 180 / Math.PI) % 360;//以x轴正方向为初始
            return value;
        }

        /// <summary>
        /// Returns the on-screen angle of a planet about Center. It works from Canvas.Left/Top plus
        /// 37, then adds any offset the current RenderTransform carries, so a planet that is
        /// partway through a translate or path animation is measured where it is drawn.
        /// </summary>
        public double GetCurrentAngle(PlanetVM planet)
        {
            Logger.Debug("PlanetsView enter GetCurrentAngle", nameof(GetCurrentAngle));
            var renderTrans = planet.RenderTransform;
            double offsetX = 0;
            double offsetY = 0;
            if (renderTrans != null)
            {
                // Reads the offsets of the transform's current matrix, so it works for any
                // Transform type and not just TranslateTransform.
                offsetX = offsetX + renderTrans.Value.OffsetX;
                offsetY = offsetY + renderTrans.Value.OffsetY;
            }
            double X = Canvas.GetLeft(planet) + 37 + offsetX;
            double Y = Canvas.GetTop(planet) + 37 + offsetY;
            Point point = new Point(X, Y);


            Vector vector = new Vector(X - Center.X, Center.Y - Y);
            double angle = (360 + (Math.Atan2(vector.Y, vector.X) - Math.Atan2(0, 1)) * 180 / Math.PI) % 360;
            Logger.Debug($"Planets Angle=[{angle}],deltY=[{offsetY}],deltX=[{offsetX}],point=[{point}]", nameof(GetCurrentAngle));
            return angle;
        }

        /// <summary>
        /// Clamps a proposed TranslateTransform offset (point) so the planet stays inside the range
        /// from 0 to MAX_POINT, with a 13 unit allowance at each edge. It returns false if any edge
        /// was hit. A planet whose transform is not a TranslateTransform is never clamped and
        /// always passes.
        /// </summary>
        private bool BoundsCheck(PlanetVM info, Point point)
        {
            bool result = true;
            TranslateTransform trans = info.RenderTransform as TranslateTransform;
            if (trans == null)
            {
                result = true;
                return result;
            }
            // Example: Left 100 and point.X -120 give -120+100+13 = -7 < 0, so trans.X becomes
            // -113 and Left + trans.X + 13 comes to exactly 0.
            if (point.X + Canvas.GetLeft(info) + 13 < 0)
            {
                trans.X = -Canvas.GetLeft(info) - 13;
                Logger.Debug("PlanetsView on left edge", nameof(BoundsCheck));
                result = false;
            }

            // Both horizontal checks run. If an offset breaks both edges, this assignment runs
            // second and overrides the left clamp. The vertical checks below work the same way.
            if (point.X + Canvas.GetLeft(info) + 74 - 13 > MAX_POINT.X)
            {
                trans.X = MAX_POINT.X - Canvas.GetLeft(info) - 74 + 13;
                Logger.Debug("PlanetsView on right edge", nameof(BoundsCheck));
                result = false;
            }

            if (Canvas.GetTop(info) + point.Y + 13 < 0)
            {
                trans.Y = -Canvas.GetTop(info) - 13;
                Logger.Debug("PlanetsView on top edge", nameof(BoundsCheck));
                result = false;
            }

            if (point.Y + Canvas.GetTop(info) + 74 - 13 > MAX_POINT.Y)
            {
                trans.Y = MAX_POINT.Y - Canvas.GetTop(info) - 74 + 13;
                Logger.Debug("PlanetsView on bottom edge", nameof(BoundsCheck));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Animates a planet along a short arc from its current canvas position to its orbit point
        /// (Radius, PlantCurrentAngle). It also turns the light effects by the same sweep when the
        /// planet is within COORDINATION_RADIUS. modifyCompleted is invoked on every early return
        /// and when the animation completes, but not when an exception is caught.
        /// </summary>
        private void BeginModifyPositionAnimation(PlanetVM planet, double time, Action modifyCompleted = null)
        {
            try
            {
                Logger.Debug("PlanetsView Enter planet Modify position to running after connect." +
                    "superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginModifyPositionAnimation));

                if (!CheckAnimationLegal(planet))
                {
                    planet.IsModifying = false;
                    Logger.Warn("Plant param is illegal", nameof(BeginModifyPositionAnimation));
                    modifyCompleted?.Invoke();
                    return;
                }

                // A call made while a modify animation is still marked as running is turned away
                // and clears the flag. The completion handler of the earlier storyboard then skips
                // SetPlantLocation.
                if (planet.IsModifying)
                {
                    planet.IsModifying = false;
                    Logger.Warn("Planets Modify position animation is not completed", nameof(BeginModifyPositionAnimation));
                    modifyCompleted?.Invoke();
                    return;
                }

                if (planet.IsBackCentering)
                {
                    Logger.Warn("Planets BackCenter position animation is not completed", nameof(BeginModifyPositionAnimation));
                    modifyCompleted?.Invoke();
                    return;
                }

                // An unfinished off-connect animation does not block this one. Its transform is
                // settled first, and the new path animation then takes over the planet.
                if (planet.IsOffConnecting)
                {
                    planet.IsModifying = false;
                    Logger.Error("Planets current planet IsModifying", nameof(BeginModifyPositionAnimation));
                    if (planet.RenderTransform != null && !planet.IsRevolving)
                    {
                        SetPlantLocation(planet);
                    }
                }
                ResetPlantRenderTrans(planet);
                Logger.Debug($"PlanetsView current planet current angle is : {planet.PlantCurrentAngle} planet radius is : {planet.Radius}", nameof(BeginModifyPositionAnimation));
                Point start = new Point(Canvas.GetLeft(planet) + 37, Canvas.GetTop(planet) + 37);
                // Polar to screen coordinates, with Y subtracted because screen Y grows downward.
                // Example: Center (300,300), Radius 100 and angle 90 give (300,200).
                Point end = new Point(
                   Center.X + planet.Radius * Math.Cos(planet.PlantCurrentAngle * Math.PI / 180),
                   Center.Y - planet.Radius * Math.Sin(planet.PlantCurrentAngle * Math.PI / 180));

                Logger.Warn($"PlanetsView Point of start.X is : {start.X} of start.Y is : {start.Y}",
                    nameof(BeginModifyPositionAnimation));
                Logger.Warn($"PlanetsView Point of end.X is : {end.X} of end.Y is : {end.Y}", nameof(BeginModifyPositionAnimation));
                // This chord length is only used to detect start and end points that nearly
                // coincide. It is not the orbit radius.
                double radius = (start - end).Length;
                radius = radius < RENDER_ACCURACY ? RENDER_ACCURACY : radius;
                // 回正当前位置和回正目标位置重叠时回正位置增加精度值
                if (radius == RENDER_ACCURACY)
                {
                    Logger.Warn($"PlanetsView add render accuracy : {end.X} of end.Y is : {end.Y}",
                        nameof(BeginModifyPositionAnimation));
                    // Whenever the distance is at or below RENDER_ACCURACY, the end point is
                    // nudged diagonally. An ArcSegment whose two ends are the same point draws no
                    // arc.
                    end.X += RENDER_ACCURACY;
                    end.Y += RENDER_ACCURACY;
                }

                SetConnectingPlanetsLightBg(planet, false);
                ComputerLightEffect.Visibility = Visibility.Hidden;

                // The path geometry holds absolute coordinates shifted by -37, and the matrix
                // animation supplies them as the translation. Left/Top must be zero so the planet
                // starts where it was drawn: its path start is the old (Left, Top).
                planet.SetValue(Canvas.LeftProperty, 0d);
                planet.SetValue(Canvas.TopProperty, 0d);
                bool isClockWise = false;
                Storyboard pathAnimationStoryboard = BuildModifyPositionAnimation(planet, start, end, time, ref isClockWise);
                pathAnimationStoryboard.Completed += (sender, e) =>
                {
                    // Settles the final position only if IsModifying is still true. A newer call
                    // that cleared the flag skips this step.
                    if (planet.RenderTransform != null && !planet.IsRevolving && planet.IsModifying)
                    {
                        SetPlantLocation(planet);
                    }
                    planet.IsModifying = false;

                    Logger.Debug("Planets Modify is completed." + "superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginModifyPositionAnimation));
                    modifyCompleted?.Invoke();
                };
                double startAngle = GetSphereVectorAngle(start);
                double endAngle = GetSphereVectorAngle(end);
                Logger.Debug($"PlanetsView Enter fsx  GetSphereVectorAngle  end: {endAngle} start : {startAngle}", nameof(BeginModifyPositionAnimation));
                // Takes the smaller of the two angular gaps and gives it a sign from the sweep
                // chosen in GetArcPath, negative for clockwise. Example: 10 and 350 give arcLen
                // 340, so direction is 20, and -20 for clockwise.
                double arcLen = Math.Abs(startAngle - endAngle);
                double direction = (arcLen < 180) ? arcLen : 360 - arcLen;
                if (isClockWise)
                {
                    direction = -direction;
                }

                if (planet.Radius <= COORDINATION_RADIUS)
                {
                    ComputerLightRotate.Angle = startAngle + 90;
                    BeginLightRotateAnimation(direction);
                    planet.SetPlanrtLightAngle(startAngle);
                    planet.BeginLightRotateAnimation(direction);
                }

                // IsModifying is set after Begin, so the guards above see it only for later calls.
                // The Completed handler clears it.
                pathAnimationStoryboard.Begin(planet);
                planet.IsModifying = true;
            }
            catch (Exception ex)
            {
                Logger.Error("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", nameof(BeginModifyPositionAnimation));
            }
        }

        /// <summary>
        /// Runs the same three checks as the start of BeginModifyPositionAnimation and returns
        /// false where that method would return early. It also clears IsModifying on the first two
        /// failures.
        /// </summary>
        private bool CheckAnimationProperties(PlanetVM planet)
        {
            if (!CheckAnimationLegal(planet))
            {
                planet.IsModifying = false;
                Logger.Warn("Plant param is illegal", nameof(CheckAnimationProperties));
                return false;
            }

            if (planet.IsModifying)
            {
                planet.IsModifying = false;
                Logger.Warn("Planets Modify position animation is not completed", nameof(CheckAnimationProperties));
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
        /// Writes the planet's current canvas point (Left/Top plus 37) and its orbit target
        /// computed from Radius and PlantCurrentAngle into the ref parameters, and returns the
        /// straight distance between them.
        /// </summary>
        private double PlanetsRevolvePos(PlanetVM planet, ref Point start, ref Point end)
        {
            Logger.Debug($"PlanetsView current planet current angle is : {planet.PlantCurrentAngle} planet radius is : {planet.Radius}", nameof(PlanetsRevolvePos));
            start = new Point(Canvas.GetLeft(planet) + 37, Canvas.GetTop(planet) + 37);
            end = new Point(
               Center.X + planet.Radius * Math.Cos(planet.PlantCurrentAngle * Math.PI / 180),
               Center.Y - planet.Radius * Math.Sin(planet.PlantCurrentAngle * Math.PI / 180));
            return (start - end).Length;
        }

        /// <summary>
        /// Starts the light rotations that go with a correction move. It needs isClockWise from
        /// BuildModifyPositionAnimation, so it must be called after the storyboard has been built.
        /// The rotation runs only for planets within COORDINATION_RADIUS, and its size is the
        /// shorter angular gap signed by the sweep.
        /// </summary>
        private void PlanetsCorrectAnimation(PlanetVM planet, double time, Point start, Point end, bool isClockWise)
        {
            double startAngle = GetSphereVectorAngle(start);
            double endAngle = GetSphereVectorAngle(end);
            Logger.Debug($"PlanetsView Enter fsx  GetSphereVectorAngle  end: {endAngle} start : {startAngle}", nameof(PlanetsCorrectAnimation));
            double arcLen = Math.Abs(startAngle - endAngle);
            double direction = (arcLen < 180) ? arcLen : 360 - arcLen;
            if (isClockWise)
            {
                direction = -direction;
            }

            if (planet.Radius <= COORDINATION_RADIUS)
            {
                ComputerLightRotate.Angle = startAngle + 90;
                BeginLightRotateAnimation(direction);
                planet.SetPlanrtLightAngle(startAngle);
                planet.BeginLightRotateAnimation(direction);
            }
        }

        /// <summary>
        /// Does the same arc move as BeginModifyPositionAnimation, built from the helper methods.
        /// The storyboard is also handed to CorrectCenterPlantBack with delt and curPlanet before
        /// it begins. On completion it resets CenterPlant's render transform as well as the
        /// planet's.
        /// </summary>
        private void BeginCorrectLocationAnimation(PlanetVM planet, double delt, PlanetVM curPlanet, double time, Action modifyCompleted = null)
        {
            try
            {
                Logger.Debug("PlanetsView Enter planet Modify position to running after connect." +
                    "superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginCorrectLocationAnimation));

                if (!CheckAnimationProperties(planet))
                {
                    modifyCompleted?.Invoke();
                    return;
                }

                if (planet.IsOffConnecting)
                {
                    planet.IsModifying = false;
                    Logger.Error("Planets current planet IsModifying", nameof(BeginCorrectLocationAnimation));
                    if (planet.RenderTransform != null && !planet.IsRevolving)
                    {
                        SetPlantLocation(planet);
                    }
                }
                // Runs before PlanetsRevolvePos, which reads Canvas.Left/Top to find the start
                // point.
                ResetPlantRenderTrans(planet);

                Point start = new Point();
                Point end = new Point();
                double radius = PlanetsRevolvePos(planet, ref start, ref end);
                Logger.Debug($"PlanetsView start and end point distance is : {radius} PlanetsView Point of start.X is : {start.X} of start.Y is : {start.Y} " +
                    $"PlanetsView Point of end.X is : {end.X} of end.Y is : {end.Y}", nameof(BeginCorrectLocationAnimation));
                radius = radius < RENDER_ACCURACY ? RENDER_ACCURACY : radius;

                //回正路径防止圆的完全重合
                if (radius == RENDER_ACCURACY)
                {
                    Logger.Warn($"PlanetsView add render accuracy : {end.X} of end.Y is : {end.Y}", nameof(BeginCorrectLocationAnimation));
                    end.X += RENDER_ACCURACY;
                    end.Y += RENDER_ACCURACY;
                }

                SetConnectingPlanetsLightBg(planet, false);
                ComputerLightEffect.Visibility = Visibility.Hidden;

                planet.SetValue(Canvas.LeftProperty, 0d);
                planet.SetValue(Canvas.TopProperty, 0d);
                bool isClockWise = false;
                Storyboard pathAnimationStoryboard = BuildModifyPositionAnimation(planet, start, end, time, ref isClockWise);
                pathAnimationStoryboard.Completed += (sender, e) =>
                {
                    if (planet.RenderTransform != null && !planet.IsRevolving && planet.IsModifying)
                    {
                        SetPlantLocation(planet);
                    }
                    planet.IsModifying = false;
                    ResetPlantRenderTrans(CenterPlant);
                    Logger.Debug("Planets Modify is completed." + "superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginCorrectLocationAnimation));
                    modifyCompleted?.Invoke();
                };

                // Placed after BuildModifyPositionAnimation, because isClockWise is only set by
                // that call.
                PlanetsCorrectAnimation(planet, time, start, end, isClockWise);

                // Must run before Begin so that whatever it adds to the storyboard starts together
                // with the path animation.
                CorrectCenterPlantBack(pathAnimationStoryboard, delt, curPlanet);
                pathAnimationStoryboard.Begin(planet);
                planet.IsModifying = true;
            }
            catch (Exception ex)
            {
                Logger.Error("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", nameof(BeginCorrectLocationAnimation));
            }
        }

        /// <summary>
        /// 获取转动路径
        /// </summary>
        private Storyboard BuildModifyPositionAnimation(PlanetVM planet, Point start, Point end, double time, ref bool isClockWise)
        {
            // Gives the planet a new MatrixTransform on each call and returns an unstarted
            // storyboard that drives it along GetArcPath's arc for time seconds. The caller must
            // clear Canvas.Left/Top, since the path supplies the full position.
            MatrixTransform matrixTransform = new MatrixTransform();
            NameScope.SetNameScope(matrixTransform, new NameScope());
            // A GUID in "N" format is 32 hex digits, and the "t" prefix makes the name start with
            // a letter. Each call gets a new name, so RegisterName, which throws on a duplicate
            // name, does not collide with names left by earlier animations.
            string matrixTransformName = "t" + Guid.NewGuid().ToString("N");
            planet.RegisterName(matrixTransformName, matrixTransform);
            planet.RenderTransform = matrixTransform;

            MatrixAnimationUsingPath pathAnimation = new MatrixAnimationUsingPath();
            pathAnimation.PathGeometry = GetArcPath(start, end, ref isClockWise);
            pathAnimation.Duration = TimeSpan.FromSeconds(time);

            // The target is found by name, so the storyboard has to be started with Begin(planet),
            // which is the element whose name scope holds the registration.
            Storyboard.SetTargetName(pathAnimation, matrixTransformName);
            Storyboard.SetTargetProperty(pathAnimation, new PropertyPath(MatrixTransform.MatrixProperty));
            Storyboard pathAnimationStoryboard = new Storyboard();
            pathAnimationStoryboard.Children.Add(pathAnimation);
            return pathAnimationStoryboard;
        }



        /// <summary>
        /// Moves a planet in a straight line from its current canvas point to its orbit point by
        /// animating a new TranslateTransform. Canvas.Left/Top are left unchanged here, unlike in
        /// the path animations. offCompleted is invoked on early returns and on completion.
        /// </summary>
        private void BeginOffConnectAnimation(PlanetVM planet, double time, Action offCompleted = null)
        {
            try
            {
                Logger.Debug("PlanetsView Enter BeginOffConnectAnimation." + "superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginOffConnectAnimation));
                planet.SetConnectingPlanetsLightBg(false);
                if (!CheckAnimationLegal(planet))
                {
                    Logger.Error("Planets param is illegal", nameof(BeginOffConnectAnimation));
                    offCompleted?.Invoke();
                    return;
                }

                // Only one off-connect animation runs at a time. The flag is set after Begin and
                // cleared in the Completed handler.
                if (planet.IsOffConnecting)
                {
                    Logger.Error("Planets current planet IsOffConnecting", nameof(BeginOffConnectAnimation));
                    offCompleted?.Invoke();
                    return;
                }
                // An unfinished modify animation is abandoned: its flag is cleared and its
                // transform settled before the translate replaces it.
                if (planet.IsModifying)
                {
                    planet.IsModifying = false;
                    Logger.Error("Planets current planet IsModifying", nameof(BeginOffConnectAnimation));
                    if (planet.RenderTransform != null && !planet.IsRevolving)
                    {
                        SetPlantLocation(planet);
                    }
                }
                ResetPlantRenderTrans(planet);

                Logger.Debug($"Planets Enter BeginOffConnectAnimation:Left=[{Canvas.GetLeft(planet)}];" + $"Top=[{Canvas.GetTop(planet)}]", nameof(BeginOffConnectAnimation));
                planet.RenderTransform = new TranslateTransform();
                // Target minus current center point. Example: Center (300,300), Radius 100, angle
                // 0 and a planet whose Left/Top plus 37 is (350,250) give deltX 50 and deltY 50.
                double deltX = Center.X + planet.Radius * Math.Cos(planet.PlantCurrentAngle * Math.PI / 180) -
                    (Canvas.GetLeft(planet) + 37);
                double deltY = Center.Y - planet.Radius * Math.Sin(planet.PlantCurrentAngle * Math.PI / 180) -
                    (Canvas.GetTop(planet) + 37);
                DoubleAnimation daX = GetDoubleAnimation(planet, deltX, true, time);
                DoubleAnimation daY = GetDoubleAnimation(planet, deltY, false, time);
                Logger.Debug($"Planets Enter BeginOffConnectAnimation:deltX=[{deltX}];deltY=[{deltY}]", nameof(BeginOffConnectAnimation));
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(daX);
                storyboard.Children.Add(daY);
                storyboard.Completed += (sender, ex) =>
                {
                    Logger.Debug("Planets BeginOffConnectAnimation Completed." + "superDevInfo.DeviceName:" + planet.superDevInfo.DeviceName, nameof(BeginOffConnectAnimation));
                    // Settles the position only if the translate is still in place, meaning no
                    // path animation has replaced it, and the planet is not revolving.
                    if (planet.RenderTransform is TranslateTransform translateTransform && !planet.IsRevolving)
                    {
                        SetPlantLocation(planet);
                    }
                    planet.IsOffConnecting = false;
                    offCompleted?.Invoke();
                };
                Logger.Debug($"before begin,planet.RenderTransform=[{planet.RenderTransform}]", nameof(BeginOffConnectAnimation));
                storyboard.Begin(planet);
                Logger.Debug($"after begin", nameof(BeginOffConnectAnimation));
                planet.IsOffConnecting = true;
            }
            catch (Exception ex)
            {
                Logger.Error("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", nameof(BeginOffConnectAnimation));
            }
        }

        /// <summary>
        /// 偏移量动画完成后，按照新的坐标的值
        /// </summary>
        /// <param name="planet"></param>
        private void SetPlantLocation(PlanetVM planet)
        {
            Logger.Debug("Set Plant Location superDevInfo.DeviceName is:" + planet.superDevInfo.DeviceName, nameof(SetPlantLocation));
            ResetPlantRenderTrans(planet);
        }

        /// <summary>
        /// Chooses the right-hand text after a planet is deleted. It shows the feature text while
        /// other trusted, located planets are still in progress, or while several inner-orbit
        /// planets are connected and none is being dragged. Otherwise it shows the initial drag
        /// text.
        /// </summary>
        private void UpdateDeletePlanetsRightText(PlanetVM deletePlanets)
        {
            if (deletePlanets == null)
            {
                Logger.Error("Planets UpdateDeletePlanetsRightText deletePlanets is null", nameof(UpdateDeletePlanetsRightText));
                return;
            }

            // Inner planets are those whose Radius is smaller than their trackRadius. Only trusted
            // planets with Location set are counted.
            List<PlanetVM> conncPeerPlants = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p =>
                p.Radius < p.trackRadius && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug($"PlanetsView conncPeerPlants count:{conncPeerPlants.Count} deletePlant StatusIsIng:{deletePlanets.StatusIsIng}", nameof(UpdateDeletePlanetsRightText));
            List<PlanetVM> statIsIng = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.StatusIsIng && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            // Matches by DevId, so the deleted planet is excluded even if its object in the list
            // is a different instance.
            List<PlanetVM> removePlants = statIsIng.FindAll(p => p.superDevInfo.DevId != deletePlanets.superDevInfo.DevId);

            // The first branch needs the deleted planet to be in progress and at least two inner
            // planets, with no inner planet being dragged. The second needs just one other
            // in-progress planet. Either one selects the feature text.
            if ((deletePlanets.StatusIsIng && conncPeerPlants.Count > 1 && conncPeerPlants.All(p => !p.IsDragging)) || removePlants.Count > 0)
            {
                Logger.Debug("PlanetsView contentText is enabling", nameof(UpdateDeletePlanetsRightText));
                UpdatetRightText(RightTextType.FEATUREING_TEXT, deletePlanets.superDevInfo.DeviceName);
            }
            else
            {
                Logger.Debug("PlanetsView contentText is drag", nameof(UpdateDeletePlanetsRightText));
                string contentText = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION']").InnerText;
                UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            }
        }

        /// <summary>
        /// Lets the window be dragged by the left mouse button, then notifies OnMainWindowsMoved.
        /// DragMove throws unless the left button is down, hence the check.
        /// </summary>
        private void MainWindowsButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove returns only once the button is released, so the code below runs after
                // the move has finished.
                DragMove();
                // Only on a portrait primary screen no wider than 800 scaled units, with the
                // acrylic effect active, is the window resized to the viewbox's actual size, and
                // only if its size differs.
                if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight && SystemParameters.PrimaryScreenWidth <= 800f * PrimaryScreen.ScaleX && IsAcrylicEffective)
                {
                    if (Width != viewbox.ActualWidth || Height != viewbox.ActualHeight)
                    {
                        Width = viewbox.ActualWidth;
                        Height = viewbox.ActualHeight;
                    }
                }
                OnMainWindowsMoved(this);
            }
        }

        /// <summary>
        /// Returns false, with a log line, if either coordinate of the point is NaN or infinite, so
        /// callers can drop a point before using it in screen placement.
        /// </summary>
        private bool CheckPointToScreenParamPass(Point ptRightDown)
        {
            if (double.IsNaN(ptRightDown.X) || double.IsInfinity(ptRightDown.X) || double.IsNegativeInfinity(ptRightDown.X) || double.IsPositiveInfinity(ptRightDown.X))
            {
                Logger.Warn("ptRightDown.X is error", nameof(CheckPointToScreenParamPass));
                return false;
            }

            if (double.IsNaN(ptRightDown.Y) || double.IsInfinity(ptRightDown.Y) || double.IsNegativeInfinity(ptRightDown.Y) || double.IsPositiveInfinity(ptRightDown.Y))
            {
                Logger.Warn("ptRightDown.Y is error", nameof(CheckPointToScreenParamPass));
                return false;
            }
            return true;
        }
    }
}
