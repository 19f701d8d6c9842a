/*
 * Keeps this window from slipping below the lowest screen when the main window moves or display
 * settings change, and runs the drag-and-drop of planet elements around a centre planet. A left
 * press on a planet's TrackPoint starts a drag: it captures the mouse, stops the revolve
 * animations and attaches move and release handlers. Each move shifts the planet's
 * TranslateTransform, checks bounds and measures the distance to Center, pulling the centre and
 * connected planets toward it when it is close enough. Release either counts as a click, moves the
 * planet out, or animates the other planets and then places it. The handlers share startPosition,
 * plantObjStartPosition, plantCenterStartPosition, isPhaseSuction and twoPlantLastDis, and each
 * planet's IsDragging flag gates every step.
 */
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Core;
using VelveNia.Modules.SuperDevice.ViewModel;
using BelvaRel.Util;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelvaRel;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        //  main windows move planets Pro0
        private void OnMainWindowsMoved(PlanetsView PlanetsView)
        {
            // Finds the screen under the horizontal middle of the given view, takes that screen's
            // bottom edge scaled by initDpi over the current primary scale, and lifts the view's
            // Top when the view reaches that edge.
            Logger.Warn("Planet OnMainWindowsMoved.", nameof(OnMainWindowsMoved));
            float primaryScale = BelvaRel.PrimaryScreen.ScaleX;
            // A null or hidden view returns before any geometry is read, so collapsed windows are
            // never repositioned.
            if(PlanetsView == null || PlanetsView.Visibility != Visibility.Visible)
            {
                Logger.Error("PlanetsView is null or hide", nameof(OnMainWindowsMoved));
                return;
            }
            Point topLeft = new Point(0, 0);
            Point bottomRight = new Point(PlanetsView.ActualWidth, PlanetsView.ActualHeight);
            // The far corner is checked by CheckPointToScreenParamPass before PointToScreen is
            // called on it; on failure nothing is moved.
            if (!CheckPointToScreenParamPass(bottomRight))
            {
                Logger.Warn("PointToScreen param is error", nameof(OnMainWindowsMoved));
                return;
            }
            var screens = System.Windows.Forms.Screen.AllScreens;
            // PointToScreen yields device-pixel screen coordinates, so planetViewWidth and the
            // screen bounds below share one unit.
            topLeft = PlanetsView.PointToScreen(topLeft);
            bottomRight = PlanetsView.PointToScreen(bottomRight);
            double planetViewWidth = bottomRight.X - topLeft.X;

            // The primary screen is the reference width for each screen's size ratio in the loop.
            var pScreen = screens.FirstOrDefault(t => t.Primary == true);
            //  find screen max Y
            var firstScreenX = topLeft.X;
            System.Windows.Forms.Screen validScreen = null;
            float finalScale = 0;
            foreach (var screen in screens)
            {
                // The ratio of this screen's width to the primary width; for example 3840 against
                // 1920 gives 2, so half of a 200 px view becomes 200 before the range test.
                finalScale = (float)screen.Bounds.Width / pScreen.Bounds.Width;
                float planetMiddleWidth = (float)planetViewWidth * finalScale / 2;
                // Both bounds are inclusive, so a middle point exactly on the edge shared by two
                // side-by-side screens matches both of them.
                if (firstScreenX + planetMiddleWidth >= screen.Bounds.X)
                {
                    if (firstScreenX + planetMiddleWidth <= screen.Bounds.X + screen.Bounds.Width)
                    {
                        // Among the matching screens the one with the greatest Bounds.Y wins; on
                        // equal Y the first screen found is kept.
                        if(validScreen != null)
                        {
                            if(screen.Bounds.Y > validScreen.Bounds.Y)
                            {
                                validScreen = screen;
                            }
                        }
                        else
                        {
                            validScreen = screen;
                        }
                    }
                }
            }
            if(validScreen == null)
            {
                //  Mabey Popup Windows result, Popup Windows not belong to any screen
                Logger.Error("screen is null", nameof(OnMainWindowsMoved));
                // When no screen covers the middle point, the screen whose top is lowest is used
                // instead.
                validScreen = screens.OrderByDescending(t => t.Bounds.Y).FirstOrDefault();
            }
            //  定义屏幕的总向下拓展范围
            int wholeScreenHeight = validScreen.Bounds.Y + validScreen.Bounds.Height;
            // The part of the primary screen's height that lies outside the work area, read from
            // SystemParameters in device-independent units.
            double pScreenButtonLow = SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height;
            //   x屏偏移量 = y屏高度 * x屏当前缩放比例 +40 px
            double pScreenOffSet = pScreenButtonLow * primaryScale + 40;

            //   定义 单应用缩放因子 =  当前屏幕缩放因子 / 启动时所在屏的缩放因子
            float scaleFactor = initDpi / primaryScale;

            //   输出当前缩放因子
            Logger.Debug($"wholeScreenHeight:{wholeScreenHeight}, scale:{scaleFactor}", nameof(OnMainWindowsMoved));
            // Only the whole part of the scaled height is kept before parsing back to
            // int. For example, 2160 / 1.5 = 1440 gives "1440", and 1620 / 1.5 = 1080 stays whole.
            string wholeScreenHeightStr = string.Empty;
            if ((wholeScreenHeight / scaleFactor).ToString().Length > 4)
            {
                wholeScreenHeightStr = ((int)(wholeScreenHeight / scaleFactor)).ToString();
            }
            else
            {
                wholeScreenHeightStr = ((int)(wholeScreenHeight / scaleFactor)).ToString();
            }
            // From here wholeScreenHeight holds the scaled bottom edge instead of the raw pixel
            // value.
            wholeScreenHeight = int.Parse(wholeScreenHeightStr);
            //   x屏当前颗粒Y轴偏离
            var curPlanetViewHeigh = PlanetsView.Top * primaryScale + pScreenOffSet;
            Logger.Debug($"end wholeScreenHeight:{wholeScreenHeight}, planetViewHeigh:{curPlanetViewHeigh}", nameof(OnMainWindowsMoved));
            // Worked case with scale 1.5, offset base 40 and scaled bottom 1440: Top 900 gives
            // 900×1.5 + 40×1.5 + 40 = 1450, which is at least 1440, so Top becomes 1440 / 1.5 − 40
            // − 40 = 880.
            if (curPlanetViewHeigh >= wholeScreenHeight)
            {
                Logger.Debug($"moved to :{wholeScreenHeight / primaryScale - pScreenButtonLow}", nameof(OnMainWindowsMoved));
                PlanetsView.Top = wholeScreenHeight / primaryScale - pScreenButtonLow - 40;
            }
        }

        /// <summary>
        /// Repeats the bottom-edge clamp for this window itself, but only when the primary scale
        /// differs from initDpi. It always measures against the screen whose top is lowest and does
        /// not look for the screen under the window.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Logger.Warn("Planet System displaysetting changed.", nameof(SystemEvents_DisplaySettingsChanged));
            float primaryScale = BelvaRel.PrimaryScreen.ScaleX;
            // An unchanged primary scale leaves the position untouched; the comparison is exact
            // float equality.
            if (primaryScale == initDpi)
            {
                return;
            }
            if (this == null || Visibility != Visibility.Visible)
            {
                Logger.Error("PlanetsView is null or hide", nameof(SystemEvents_DisplaySettingsChanged));
                return;
            }
            var screens = System.Windows.Forms.Screen.AllScreens;
            // FirstOrDefault is null only when AllScreens is empty.
            var validScreen = screens.OrderByDescending(t => t.Bounds.Y).FirstOrDefault();
            if (validScreen == null)
            {
                // Mabey Popup Windows result, Popup Windows not belong to any screen
                Logger.Error("screen is null", nameof(SystemEvents_DisplaySettingsChanged));
                return;
            }
            //  定义屏幕的总向下拓展范围
            int wholeScreenHeight = validScreen.Bounds.Y + validScreen.Bounds.Height;
            double pScreenButtonLow = SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height;
            //   x屏偏移量 = y屏高度 * x屏当前缩放比例 +40 px
            double pScreenOffSet = pScreenButtonLow * primaryScale + 40;

            //   定义 单应用缩放因子 =  当前屏幕缩放因子 / 启动时所在屏的缩放因子
            float scaleFactor = initDpi / primaryScale;

            string wholeScreenHeightStr = string.Empty;
            if ((wholeScreenHeight / scaleFactor).ToString().Length > 4)
            {
                wholeScreenHeightStr = ((int)(wholeScreenHeight / scaleFactor)).ToString();
            }
            else
            {
                wholeScreenHeightStr = ((int)(wholeScreenHeight / scaleFactor)).ToString();
            }
            wholeScreenHeight = int.Parse(wholeScreenHeightStr);
            //   x屏当前颗粒Y轴偏离
            var curPlanetViewHeigh = Top * primaryScale + pScreenOffSet;
            // The same clamp rule and numbers apply as in OnMainWindowsMoved, using this window's
            // own Top.
            Logger.Debug($"wholeScreenHeight:{wholeScreenHeight}, planetViewHeigh:{curPlanetViewHeigh}", nameof(SystemEvents_DisplaySettingsChanged));
            if (curPlanetViewHeigh >= wholeScreenHeight)
            {
                Logger.Debug($"moved to :{wholeScreenHeight / primaryScale - pScreenButtonLow}", nameof(SystemEvents_DisplaySettingsChanged));
                Top = wholeScreenHeight / primaryScale - pScreenButtonLow - 40;
            }
        }

        //   main windows mouse button up event pro1
        private void MainWindowsButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Records where the button was released, relative to this window, in clickPos.
            this.clickPos = e.GetPosition(this);
        }

        //   user the skill of phoneMgr pro2
        private void UseMachineSkillClick(object sender, MouseButtonEventArgs e)
        {
            // Reports the function use, then sends a jump-page LaunchCmd through the shared Prism
            // event aggregator; the param string is passed on as written.
            DataReporter.StartFunc("MachineSkill");
            Singleton<EventAggregatorRepository>
                .GetInstance.eventAggregator
                .GetEvent<LaunchEvent>()
                .Publish(new LaunchCmd { type = ClientCmdType.JUMP_PAGE, param = "para / useTips>>card>>|SF-10317322_f2734" });
            Logger.Debug($"PlanetsView LaunchHwPcMgrPage useTips card", nameof(UseMachineSkillClick));
        }

        // Ready to connect phone button mouse enter event  pro3
        private void PopupMouseEnter(object sender, MouseEventArgs e)
        {
            // A Border sender sets popupEnter and any other sender sets noFoundPhoneEnter, so the
            // popup tracks the pointer over the button and over the popup separately.
            if (sender is Border)
            {
                popupEnter = true;
            }
            else
            {
                noFoundPhoneEnter = true;
            }
            this.popupNotFoundPhone.Visibility = Visibility.Visible;
           
        }

        // Ready to connect phone button mouse leave event pro4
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
            // The popup hides only after the pointer has left both, so crossing from the button
            // into the popup keeps it open; Hidden keeps its layout space.
            if (!popupEnter && !noFoundPhoneEnter)
            {
                popupNotFoundPhone.Visibility = Visibility.Hidden;
            }
           
        }

        // Ready to connect phone button click event pro5
        private void ConnectNowClick(object sender, RoutedEventArgs e)
        {
            // The popup is hidden before the connect page is requested, so it does not stay over
            // the window.
            popupNotFoundPhone.Visibility = Visibility.Hidden;
            Singleton<EventAggregatorRepository>
                .GetInstance.eventAggregator
                .GetEvent<LaunchEvent>()
                .Publish(new LaunchCmd { type = ClientCmdType.JUMP_PAGE, param = "para /phone /connect" });
            Logger.Debug($"PlanetsView LaunchHwPcMgrPage MyPhoneConnectPage", nameof(ConnectNowClick));
        }

        //   add left mouse button event
        private void AddMouseDownEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseDownEvent Handler Add", nameof(AddMouseDownEvent));
            // The delegate is created once and stored on the planet, so the later RemoveHandler
            // call passes the same instance that was added.
            if (planet.MouseButtonDownDelegate == null)
            {
                Logger.Debug("PlanetsView Enter MouseButtonDownDelegate New", nameof(AddMouseDownEvent));
                planet.MouseButtonDownDelegate = new MouseButtonEventHandler(MouseLeftButtonDownClick);
            }
            // Removing before adding means repeated calls for one planet leave one registration
            // rather than stacking handlers.
            planet.TrackPoint.RemoveHandler(UIElement.MouseLeftButtonDownEvent, planet.MouseButtonDownDelegate);
            // handledEventsToo is true, so the press reaches MouseLeftButtonDownClick even when an
            // inner element has already marked it handled.
            planet.TrackPoint.AddHandler(UIElement.MouseLeftButtonDownEvent, planet.MouseButtonDownDelegate, true);
        }

        // remove left mouse button event
        private void RemoveMouseDownEvent(PlanetVM planet)
        {
            Logger.Debug($"PlanetsView Enter MouseDownEvent Handler Remove", nameof(RemoveMouseDownEvent));
            // When no delegate was ever created there is nothing registered, so the call returns.
            if (planet.MouseButtonDownDelegate == null)
            {
                Logger.Debug($"PlanetsView MouseDownEvent Handler is Null", nameof(RemoveMouseDownEvent));
                return;
            }
            planet.TrackPoint.RemoveHandler(UIElement.MouseLeftButtonDownEvent, planet.MouseButtonDownDelegate);
        }

        //   add mouse move event
        private void AddMouseMoveEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseMoveEvent Handler Add", nameof(AddMouseMoveEvent));
            if (planet.MouseMoveDelegate == null)
            {
                Logger.Debug("PlanetsView Enter MouseMoveEventDelegate New", nameof(AddMouseMoveEvent));
                planet.MouseMoveDelegate = new MouseEventHandler(MouseMoveClick);
            }
            // Move and release handlers sit on the planet element itself, while the press handler
            // sits on its TrackPoint.
            planet.RemoveHandler(Mouse.MouseMoveEvent, planet.MouseMoveDelegate);
            planet.AddHandler(Mouse.MouseMoveEvent, planet.MouseMoveDelegate, true);
        }

        // remove mouse move event
        private void RemoveMouseMoveEvent(PlanetVM planet)
        {
            Logger.Debug($"PlanetsView Enter MouseMoveEvent Handler Remove", nameof(RemoveMouseMoveEvent));
            if (planet.MouseButtonDownDelegate == null)
            {
                Logger.Debug($"PlanetsView MouseMoveEvent Handler is Null", nameof(RemoveMouseMoveEvent));
                return;
            }
            planet.RemoveHandler(Mouse.MouseMoveEvent, planet.MouseMoveDelegate);
        }

        //   add mouse up event
        private void AddMouseUpEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseUpEvent Handler Add", nameof(AddMouseUpEvent));
            if (planet.MouseButtonUpDelegate == null)
            {
                Logger.Debug("PlanetsView Enter MouseUpEventDelegate New", nameof(AddMouseUpEvent));
                planet.MouseButtonUpDelegate = new MouseButtonEventHandler(MouseLeftButtonUpClick);
            }
            // Same remove-then-add pattern as the press handler, again receiving events that are
            // already handled.
            planet.RemoveHandler(UIElement.MouseLeftButtonUpEvent, planet.MouseButtonUpDelegate);
            planet.AddHandler(UIElement.MouseLeftButtonUpEvent, planet.MouseButtonUpDelegate, true);
        }

        //   remove mouse up event
        private void RemoveMouseUpEvent(PlanetVM planet)
        {
            Logger.Debug($"PlanetsView Enter MouseUpEvent Handler Remove", nameof(RemoveMouseUpEvent));
            if (planet.MouseButtonDownDelegate == null)
            {
                Logger.Debug($"PlanetsView MouseUpEvent Handler is Null", nameof(RemoveMouseUpEvent));
                return;
            }
            planet.RemoveHandler(UIElement.MouseLeftButtonUpEvent, planet.MouseButtonUpDelegate);
        }

        //   mouse press event
        private void MouseLeftButtonDownClick(object sender, MouseButtonEventArgs e)
        {
            // Starts a drag: validates the press, stops revolving, prepares transforms for the
            // dragged, centre and connected planets, saves the start positions and only then
            // attaches move and release handling.
            Logger.Debug($"PlanetsView Enter to Mouse LeftButton Down Click", nameof(MouseLeftButtonDownClick));
            // A press is ignored while any planet is not revolving, so a drag can start only when
            // every planet is revolving.
            if (PlanetsSetVM.GetInstance().planetsDevList.Any(a => a.IsRevolving == false))
            {
                Logger.Debug($"PlanetsView At least Exist one plants isrevolving", nameof(MouseLeftButtonDownClick));
                return;
            }
            // Walks up from the pressed element to its Planet ancestor; the list lookup then keeps
            // it only if it is a known device planet, else devPlanet is null.
            PlanetVM targetPlanet = GetParentObject(sender as DependencyObject, "Planet");
            PlanetVM devPlanet = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p == targetPlanet);
            // The null-conditional makes a planet missing from the list look like an empty id, so
            // both cases return here.
            if (string.IsNullOrEmpty(devPlanet?.superDevInfo.DevId))
            {
                Logger.Error($"Planets This planet id is null or empty left button down click", nameof(MouseLeftButtonDownClick));
                return;
            }

            if (!CheckMouseDownValid(devPlanet))
            {
                return;
            }
            //   判断当前是否为拖动状态, 是为true, 开始拖动,否为flase, 拖动状态
            devPlanet.IsDragging = true;

            Logger.Debug($"PlanetsView MouseLeftButtonDown current list count is : {PlanetsSetVM.GetInstance().planetsDevList.Count()} planet id is : {devPlanet?.superDevInfo.DevId}", nameof(MouseLeftButtonDownClick));
            // The press point is taken relative to the parent, the same reference MouseMoveClick
            // uses, so later differences are pure drag offsets.
            Point point = e.GetPosition(Parent as UIElement);
            if (devPlanet.Radius <= COORDINATION_RADIUS)
            {
                SetEndLightRotate(devPlanet);
            }

            // All revolve animations stop so no planet keeps orbiting under the one being dragged.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);

            //   开始拖动修改相关ui属性, 
            devPlanet.ChangeDevNameText(Visibility.Hidden);
            //   为选中的颗粒准备一个拖拽useTransForm
            if ((devPlanet.RenderTransform as TranslateTransform) == null)
            {
                // Giving each involved planet a TranslateTransform now lets later code cast
                // RenderTransform without a null case for these planets.
                var t = new TranslateTransform();
                devPlanet.RenderTransform = t;
            }
            //   由于需要移动目前在线和在线的所有颗粒, 所以为在线的颗粒增加useTransForm
            if ((CenterPlant.RenderTransform as TranslateTransform) == null)
            {
                var t = new TranslateTransform();
                CenterPlant.RenderTransform = t;
            }

            //  获取当前在线颗粒列表, 并提供 移动目的坐标
            var curConnectPlantsList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.ConnectStatus == DeviceStateW.DSTATE_CONNECTED && p.superDevInfo.IsTrust && p.superDevInfo.Location);
       
            // Only planets that are connected, trusted and have Location set get a transform; the
            // same filter chooses who moves in MouseMoveEnterInstance.
            foreach (var plant in curConnectPlantsList)
            {
                Logger.Debug($"PlanetsView connects list is not null new connectsTransform, connects list count is : {curConnectPlantsList.Count}", nameof(MouseLeftButtonDownClick));
                if ((plant.RenderTransform as TranslateTransform) == null)
                {
                    var t = new TranslateTransform();
                    plant.RenderTransform = t;
                }
            }

            startPosition.X = point.X;
            startPosition.Y = point.Y;
            plantObjStartPosition.X = Canvas.GetLeft(devPlanet);
            plantObjStartPosition.Y = Canvas.GetTop(devPlanet);
            // The centre is the canvas top-left plus 37 on each axis, the same offset
            // SetCenterPlantBack subtracts from Center.
            plantCenterStartPosition.X = plantObjStartPosition.X + 37;
            plantCenterStartPosition.Y = plantObjStartPosition.Y + 37;
            // Capturing the mouse keeps move and release events arriving even when the pointer
            // leaves the planet during a fast drag.
            devPlanet.CaptureMouse();

            // Move and release handling exist only during a drag; LeftButtonUp removes both again.
            AddMouseMoveEvent(devPlanet);
            AddMouseUpEvent(devPlanet);
        }

        //检查Plometdown有效性
        private bool CheckMouseDownValid(PlanetVM planet)
        {
            //   判断当前是否为拖动状态
            if (planet.IsDragging)
            {
                // A second press on a planet still dragging is refused; the other checks refuse
                // any press while any planet is pursuing, modifying or outside, and the order only
                // decides which warning is logged.
                Logger.Warn($"Plants Current planet is dragging now,please wait animation over", nameof(CheckMouseDownValid));
                return false;
            }

            //   判断当前是否为追逐状态
            if (PlanetsSetVM.GetInstance().planetsDevList.Any(p => p.IsPursuing))
            {
                Logger.Warn($"Plants some planet is IsPursuing now,please wait animation over", nameof(CheckMouseDownValid));
                return false;
            }
            //   判断当前是否为修改状态
            if (PlanetsSetVM.GetInstance().planetsDevList.Any(p => p.IsModifying))
            {
                Logger.Warn($"Plants some planet is Modifying now,please wait animation over", nameof(CheckMouseDownValid));
                return false;
            }
            //   判断当前是否为出界状态
            if (PlanetsSetVM.GetInstance().planetsDevList.Any(p => p.IsOutSiding))
            {
                Logger.Warn($"Plants some planet is OutSiding now,please wait animation over", nameof(CheckMouseDownValid));
                return false;
            }
            return true;
        }

        //   获取连接颗粒移动点坐标
        private Point GetConnectMovePoint(Point curPlantCenterPosition)
        {
            // Scales the vector from the point to Center by (d − INSTANCE)/d, where d is their
            // distance. At d equal to INSTANCE the result is zero. Below it the factor is
            // negative, so the result points from Center toward the point with length INSTANCE −
            // d; a point 10 units inside INSTANCE gives a 10-unit shift toward the dragged planet.
            var res = new Point
            {
                X = (((curPlantCenterPosition - Center).Length) - INSTANCE) / (curPlantCenterPosition - Center).Length * (Center - curPlantCenterPosition).X,
                Y = (((curPlantCenterPosition - Center).Length) - INSTANCE) / (curPlantCenterPosition - Center).Length * (Center - curPlantCenterPosition).Y
            };
            return res;
        }

        //  当颗粒吸附, 设计所有颗粒的移动偏移量
        private void MouseMoveEnterInstance(PlanetVM dragePlant, Point curDragePosition, TranslateTransform centerTransform, List<PlanetVM> connectPlantsList, double delt)
        {
            Logger.Debug($"PlanetsView Mouse Move Enter Instance", nameof(MouseMoveEnterInstance));
            // The shift is taken against the fixed Center, not the centre planet's displaced
            // position, so it does not build up from one move to the next.
            var connectMovePoint = GetConnectMovePoint(curDragePosition);
            foreach (var p in connectPlantsList)
            {
                var t = p.RenderTransform as TranslateTransform;
                if (t == null)
                {
                    t = new TranslateTransform();
                }
                Logger.Debug($"PlanetsView Move connected planet to welcome new planet", nameof(MouseMoveEnterInstance));
                // Every connected planet and the centre planet get the same shift, so the group
                // moves together toward the dragged planet.
                t.X = connectMovePoint.X;
                t.Y = connectMovePoint.Y;
            }
            Logger.Debug($"PlanetsView Move center planet to welcome new planet", nameof(MouseMoveEnterInstance));
            centerTransform.X = connectMovePoint.X;
            centerTransform.Y = connectMovePoint.Y;

            // isPhaseSuction makes the light background switch on only once per entry into range;
            // MouseMoveClick clears it when the planet leaves.
            if (!isPhaseSuction)
            {
                SetConnectingPlanetsLightBg(dragePlant, true);
                isPhaseSuction = true;
            }

            //   对 尾气 特效的变化进行管理
            SetPlanetLightBgOpacity(dragePlant, delt, false);
            // Opacity and shadow are refreshed on every move inside the range, with the distance
            // as input.
            SetCurrrntLightShodaw(curDragePosition, dragePlant, false);

            

            return;
        }


        //   检查每颗粒抬起时的颗粒状态
        private bool CheckMouseMoveRelease(PlanetVM planet, MouseEventArgs e)
        {
            // A planet that was not found or has no id stops move handling.
            if(string.IsNullOrEmpty(planet?.superDevInfo.DevId))
            {
                Logger.Error($"Planets MouseMoveClick current planet id is null or empty or current planet is not dragging", nameof(CheckMouseMoveRelease));
                return false;
            }
            // IsDragging false means the drag has already ended, for example after a bounds
            // failure, so late move events are dropped.
            if (!planet.IsDragging)
            {
                Logger.Debug($"PlanetsView Left Button is released", nameof(CheckMouseMoveRelease));
                return false;
            }
            return true;
        }


        //   每颗粒移动时的响应事件
        private void MouseMoveClick(object sender, MouseEventArgs e)
        {
            Logger.Debug($"PlanetsView Enter MouseMoveClick", nameof(MouseMoveClick));
            // The sender is matched by reference against the device list, since the move handler
            // is registered on the planet element.
            var planet = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p == sender);
            if (!CheckMouseMoveRelease(planet, e))
            {
                Logger.Error("Planets CheckMouseMoveRelease is false", nameof(MouseMoveClick));
                return;
            }
            Point point = e.GetPosition(Parent as UIElement);
            //   计算坐标相对偏移量
            if ((planet.RenderTransform as TranslateTransform) == null)
            {
                var t = new TranslateTransform();
                planet.RenderTransform = t;
            }

            var planetTranslateTransform = planet.RenderTransform as TranslateTransform;
            // The offset is current minus start; a press at (100, 50) now at (130, 40) gives (30,
            // −10).
            planetTranslateTransform.X = point.X - startPosition.X;
            planetTranslateTransform.Y = point.Y - startPosition.Y;
            // In right-to-left layout the X offset is reversed, so the same example gives X = 100
            // − 130 = −30 to match the mirrored canvas.
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                planetTranslateTransform.X = startPosition.X - point.X;
            }

            //   边界检查
            Point curPlantsTransformCoordinate = new Point(planetTranslateTransform.X, planetTranslateTransform.Y);
            // Leaving bounds ends the drag at once: IsDragging is cleared first, then LeftButtonUp
            // releases capture, detaches handlers and settles the planet.
            if (!BoundsCheck(planet, curPlantsTransformCoordinate))
            {
                Logger.Error("Planets BoundsCheck is false", nameof(MouseMoveClick));
                if (planet.IsDragging)
                {
                    planet.IsDragging = false;
                }
                LeftButtonUp(planet);
                return;
            }

            //    提取偏转后的中心点坐标, 用于判断每颗颗粒 的 距中心颗粒的距离 ->  以便为每颗颗粒的 吸附响应 进行对应的处理.
            Point curPlantCenterPosition = new Point(planetTranslateTransform.X + plantCenterStartPosition.X, planetTranslateTransform.Y + plantCenterStartPosition.Y);
            // Distance to the fixed Center, used for the range, snap and release decisions.
            double deltaInstance = ((curPlantCenterPosition) - this.Center).Length;
            Logger.Debug($"PlanetsView Current distance between planet to centerpoint is:  {deltaInstance}", nameof(MouseMoveClick));

            SetEndLightRotate(planet);
            // Only a connected planet shows the computer light effect and updates its glow during
            // the drag.
            if (planet.superDevInfo.ConnectStatus == DeviceStateW.DSTATE_CONNECTED)
            {
                ComputerLightEffect.Visibility = Visibility.Visible;
                SetPlanetLightBgOpacity(planet, deltaInstance, true);
                SetCurrrntLightShodaw(curPlantCenterPosition, planet, true);
            }
            //   根据当前移动的颗粒是否为吸附颗粒, 来决定是否对 吸附状态进行设置
            var centerTransform = CenterPlant.RenderTransform as TranslateTransform;
            // The centre planet's current displaced position; deltaInstance2 to it drives only the
            // collision sound.
            var centerPlantCoordinate = new Point(Center.X + centerTransform.X, Center.Y + centerTransform.Y);
            var deltaInstance2 = (curPlantCenterPosition - centerPlantCoordinate).Length;
            var connectPlantsList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.ConnectStatus == DeviceStateW.DSTATE_CONNECTED && p != planet && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug($"Planets connects.Count=[{connectPlantsList.Count}]", nameof(MouseMoveClick));

            //    如果距离超过 104 直接离线 , 偏移量清零
            if (deltaInstance > INSTANCE && planet.superDevInfo.ConnectStatus != DeviceStateW.DSTATE_CONNECTED)
            {
                //   恢复中心颗粒
                if (isPhaseSuction)
                {
                    SetConnectingPlanetsLightBg(planet, false);
                    isPhaseSuction = false;
                }
                // A disconnected planet out of range undoes any pull: the centre offset goes to
                // zero and twoPlantLastDis is set to −1, so the next approach plays the sound
                // again.
                centerTransform.X = 0;
                centerTransform.Y = 0;
                twoPlantLastDis = -1;
                return;
            }
            //   碰撞音效

            if (deltaInstance2 <= 61.5)
            {
                // The sound plays only on crossing inward past 61.5 or after a reset; 70 then 60
                // plays it, while 60 then 55 does not.
                if (twoPlantLastDis < 0 || twoPlantLastDis > 61.5)
                {
                    twoPlantLastDis = deltaInstance2;
                    //   芜杂的条件表达式，所以采用一个flag 辅助其他条件的Invoke
                    playCollideAudio = true;
                    PlayCollideAudio();
                }
            }
            // The last distance is stored on every move so the crossing test above compares
            // consecutive moves.
            twoPlantLastDis = deltaInstance2;


            //如果颗粒与连接点的距离大于104或颗粒是在线的点， 不处理 
            if (deltaInstance <= INSTANCE && deltaInstance > INNER_LINE && !CheckStatus(PlanetsSetVM.GetInstance().planetsDevList, null))
            {
                // Within the band above INNER_LINE and up to INSTANCE, and when CheckStatus is
                // false, the group is pulled and this move ends there.
                MouseMoveEnterInstance(planet, curPlantCenterPosition, centerTransform, connectPlantsList, deltaInstance);
                return;
            }
            // Outside that band only the dragged planet's glow and shadow change.
            SetPlanetLightBgOpacity(planet, deltaInstance, false);
            SetCurrrntLightShodaw(curPlantCenterPosition, planet, false);
        }



        //   每颗颗粒拖动释放响应的事件函数
        private void MouseLeftButtonUpClick(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug($"PlanetsView Enter MouseLeftButtonUpClick", nameof(MouseLeftButtonUpClick));
            // The release handler is on the planet element, so the sender is looked up by
            // reference in the device list.
            var planet = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p == sender);

            #region 禁止拖动处判断
            // A planet with no id still gets the centre planet put back and its drag flag cleared,
            // so it cannot stay stuck in the dragging state.
            if (string.IsNullOrEmpty(planet?.superDevInfo.DevId))
            {
                Logger.Error($"PlanetsView Current planet id is null or empty", nameof(MouseLeftButtonUpClick));
                // reset translate
                SetCenterPlantBack();
                if (planet != null)
                {
                    planet.IsDragging = false;
                }
                return;
            }

            // A release after the drag already ended, for example through BoundsCheck, is ignored
            // so LeftButtonUp does not run twice.
            if (!planet.IsDragging)
            {
                Logger.Error($"PlanetsView Current planet is not dragging", nameof(MouseLeftButtonUpClick));
                return;
            }
            #endregion

            LeftButtonUp(planet);
        }

        /// <summary>
        /// Shared end of a drag for both a normal release and a bounds failure; it decides between
        /// a click, moving out, or settling near the centre.
        /// </summary>
        private void LeftButtonUp(PlanetVM planet)
        {
            // Capture and handlers go first, so no move event can change the transform while the
            // outcome is being worked out.
            planet.ReleaseMouseCapture();
            RemoveMouseMoveEvent(planet);
            RemoveMouseUpEvent(planet);

            #region 是否需要恢复Plots位置
            var translateTransform = planet.RenderTransform as TranslateTransform;
            if (translateTransform == null)
            {
                Logger.Error($"PlanetsView Cannot give this planet a translate transform", nameof(LeftButtonUp));
                // reset translate
                SetCenterPlantBack();
                planet.IsDragging = false;
                return;
            }
            // An offset of 0.5 or less counts as a click; a drift of (0.3, 0.4) has length 0.5 and
            // still counts.
            double offsetVectorDelta = (new Vector(translateTransform.X, translateTransform.Y)).Length;
            if (offsetVectorDelta <= 0.5)
            {
                MouseUpSingleClick(planet);
                return;
            }
            #endregion

            #region 鼠标停止移动后对颗粒 连接(吸附)状态 的 响应
            // The final centre uses the canvas position plus the transform and the 37 offset, the
            // same rule as the press start.
            Point curPlantCenterPosition = new Point(
                Canvas.GetLeft(planet) + translateTransform.X + 37,
                Canvas.GetTop(planet) + translateTransform.Y + 37);
            var deltaInsance = (curPlantCenterPosition - Center).Length;

            Logger.Debug($"PlanetsView MouseLeftButtonUpClick current superDevInfo.DeviceName is" +
                $"{planet.superDevInfo.DeviceName}" +
                $";distance is : {deltaInsance}" +
                $" from planet center to center planet center", nameof(LeftButtonUp));
            // Beyond INSTANCE, or when CheckStatus holds for this planet, it goes through
            // MouseUpOutStance; otherwise it tries to settle at the centre.
            if (deltaInsance > INSTANCE || CheckStatus(PlanetsSetVM.GetInstance().planetsDevList, planet))
            {
                MouseUpOutStance(planet, translateTransform, curPlantCenterPosition);
            }
            else
            {
                CheckCenterDevPlanets(planet, deltaInsance);
            }
            #endregion
        }

        // Check that the planets can move to the center position
        private void CheckCenterDevPlanets(PlanetVM planet, double delt)
        {
            if (planet == null)
            {
                Logger.Error($"PlanetsView Check out planet is null", nameof(CheckCenterDevPlanets));
                return;
            }
            // Selects every other planet whose connection status differs from the dragged
            // planet's.
            var list = PlanetsSetVM.GetInstance().planetsDevList.Where(
                        m => (planet != null && m != planet
                             && (!m.superDevInfo.ConnectStatus.Equals(planet.superDevInfo.ConnectStatus)
                             || (m.superDevInfo.ConnectStatus == DeviceStateW.DSTATE_CONNECTED
                             && (planet.superDevInfo.ConnectStatus != DeviceStateW.DSTATE_CONNECTED))))).ToList();
            Logger.Debug($"PlanetsView off connect Dev list count:{list.Count}", nameof(CheckCenterDevPlanets));

            // planetsDragPreemption is set before OffConnectedPlants runs.
            planetsDragPreemption = true;
            var resultList = this.OffConnectedPlants(list, planet);
            if (resultList != null && resultList.Count > 0)
            {
                Logger.Debug($"PlanetsView resultList count:{resultList.Count}", nameof(CheckCenterDevPlanets));
                // The centre and dragged planets lose their drag offsets and the drag flag is
                // cleared before the other planets animate.
                ResetPlantRenderTrans(CenterPlant);  
                ResetPlantRenderTrans(planet);
                planet.IsDragging = false;
                // nextCount is shared by all completion callbacks; MouseUpInStance runs when the
                // last of them reports, so three animations call it after the third finishes.
                int nextCount = 0;
                for (int i = 0; i < resultList.Count; i++)
                {
                    ResetPlantRenderTrans(resultList[i]);
                    BeginCorrectLocationAnimation(resultList[i], delt, planet, 0.5, () =>
                    {
                        nextCount++;
                        if (nextCount >= resultList.Count)
                        {
                            MouseUpInStance(planet, delt);
                        }
                    });
                }
                return;
            }
            // With nothing to animate, the planet settles straight away.
            MouseUpInStance(planet, delt);
        }


        private void SetCenterPlantBack()
        {
            // The transform is cleared and the canvas position set so the centre planet's middle
            // is at Center, undoing any pull from the drag.
            CenterPlant.RenderTransform = null;
            CenterPlant.SetValue(Canvas.LeftProperty, Center.X - 37);
            CenterPlant.SetValue(Canvas.TopProperty, Center.Y - 37);
        }
    }
}
