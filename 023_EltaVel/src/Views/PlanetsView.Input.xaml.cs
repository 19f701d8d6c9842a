/*
 * Handles pointer and window-position input for the planets window. It animates a planet back onto
 * its orbit when it disconnects, picks the right-hand text after a planet is removed, keeps the
 * window above the bottom of a screen after a drag or a DPI change, opens tips and launch commands
 * from popups, and starts a planet drag. A left press on a planet's track point runs
 * MouseLeftButtonDownClick. That method checks shared planet flags, records start positions and
 * captures the mouse, and only then attaches the move and up handlers through the Add/Remove
 * helpers. Planets come from the PlanetsSetVM singleton. Per-planet flags such as IsDragging,
 * IsOffConnecting and IsModifying decide which animations may start.
 */
using HwMdcClientW;
using EltaVel.Common;
using EltaVel.ViewModels;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using RotateTransform = System.Windows.Media.RotateTransform;

namespace EltaVel.Views
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        #region 与设备可交接按钮事件

        /// <summary>
        /// 断开连接动画
        /// </summary>
        /// <param name="planet"></param>
        /// <param name="time"></param>
        private void BeginOffConnectAnimation(PlanetVM planet, double time, Action offCompleted = null)
        {
            // Any exception below is only logged. On that path offCompleted is not invoked and
            // IsOffConnecting is left as it was.
            try
            {
                Logger.Debug($"PlanetsView Enter BeginOffConnectAnimation.superDevInfo.DeviceName:{planet.superDevInfo.DeviceName}",
                    "BeginOffConnectAnimation");
                // The connecting light background is switched off before any check, so it goes
                // away even when the animation is refused below.
                planet.SetConnectingPlanetsLightBg(false);
                if (!CheckAnimationLegal(planet))
                {
                    Logger.Error("Planets param is illegal", "BeginOffConnectAnimation");
                    // Every early return still invokes offCompleted, so a caller that chains work
                    // after the animation continues even when nothing moves.
                    offCompleted?.Invoke();
                    return;
                }

                // A planet already returning to orbit is not animated a second time; the running
                // storyboard's callback will clear the flag.
                if (planet.IsOffConnecting)
                {
                    Logger.Error("Planets current planet IsOffConnecting", "BeginOffConnectAnimation");
                    offCompleted?.Invoke();
                    return;
                }

                // A modification in progress is cancelled rather than refused. The flag is cleared
                // and, for a non-revolving planet with a transform, its location is reset before
                // the return animation starts.
                if (planet.IsModifying)
                {
                    planet.IsModifying = false;
                    Logger.Error("Planets current planet IsModifying", "BeginOffConnectAnimation");
                    if (planet.RenderTransform != null && !planet.IsRevolving)
                    {
                        SetPlantLocation(planet);
                    }
                }

                ResetPlantRenderTrans(planet);

                Logger.Debug($"Planets Enter BeginOffConnectAnimation:Left=[{System.Windows.Controls.Canvas.GetLeft(planet)}];" +
                             $"Top=[{System.Windows.Controls.Canvas.GetTop(planet)}]", "BeginOffConnectAnimation");

                // A fresh TranslateTransform starts from zero offset, so the storyboard animates
                // relative to the planet's Canvas position.
                planet.RenderTransform = new TranslateTransform();

                // deltX and deltY are the offsets from the planet's current center (Canvas
                // left/top plus PLANTS_CONTROL_RADIUS) to its orbit point at PlantCurrentAngle. Y
                // uses minus sin because screen Y grows downward. Example: Center (300,300),
                // Radius 200, angle 0 gives target (500,300); with Left 380 and control radius 40
                // the center X is 420, so deltX is 80.
                double deltX = Center.X + planet.Radius * Math.Cos(
                                   (planet.PlantCurrentAngle * Math.PI) / 180) - (System.Windows.Controls.Canvas.GetLeft(planet) + PLANTS_CONTROL_RADIUS);
                double deltY = Center.Y - planet.Radius * Math.Sin(
                                   (planet.PlantCurrentAngle * Math.PI) / 180) - (System.Windows.Controls.Canvas.GetTop(planet) + PLANTS_CONTROL_RADIUS);

                // The boolean selects the X or Y axis of the animation, and both last for time
                // seconds.
                DoubleAnimation doubleAnimationX = GetDoubleAnimation(planet, deltX, true, time);
                DoubleAnimation doubleAnimationY = GetDoubleAnimation(planet, deltY, false, time);

                Logger.Debug($"Planets Enter BeginOffConnectAnimation:deltX=[{deltX}];deltY=[{deltY}]",
                    "BeginOffConnectAnimation");

                Storyboard storyboardMove = new Storyboard();
                storyboardMove.Children.Add(doubleAnimationX);
                storyboardMove.Children.Add(doubleAnimationY);
                // The completion callback ends the off-connect state. It resets the location if
                // the planet still has its translate transform and is not revolving, clears
                // IsOffConnecting, runs offCompleted and restores the drag hint text. It is also
                // given the animation length in milliseconds plus 100, for example 600 for time
                // 0.5.
                OffConnectAnimatCompleteCallBack callBack = new OffConnectAnimatCompleteCallBack(() =>
                    {
                        Logger.Debug(
                            $"Planets BeginOffConnectAnimation Completed.superDevInfo.DeviceName:{planet.superDevInfo.DeviceName}",
                            "BeginOffConnectAnimation");
                        if (planet.RenderTransform is System.Windows.Media.TranslateTransform && !planet.IsRevolving)
                        {
                            SetPlantLocation(planet);
                        }

                        planet.IsOffConnecting = false;
                        offCompleted?.Invoke();
                        UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
                    },
                    (int)(time * 1000) + 100, this);

                // The storyboard's own Completed event forwards to the callback object, which is
                // then the single place that finishes the animation.
                storyboardMove.Completed += (sender, ex) =>
                {
                    Logger.Debug("story completed, callback invoke.", "BeginOffConnectAnimation");
                    callBack.Completed();
                };

                Logger.Debug($"before begin,planet.RenderTransform=[{planet.RenderTransform}]",
                    "BeginOffConnectAnimation");

                // The storyboard is begun on the planet itself, so the animations target that
                // element's transform.
                storyboardMove.Begin(planet);

                Logger.Debug("after begin", "BeginOffConnectAnimation");
                // StartListen and the IsOffConnecting flag are set only after Begin succeeds. An
                // exception from Begin therefore leaves the planet marked as not off-connecting.
                callBack.StartListen();
                planet.IsOffConnecting = true;
            }
            catch (Exception ex)
            {
                Logger.Error($"exception:ex.result=[{ex.HResult}]", "BeginOffConnectAnimation");
                Logger.Debug("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" +
                             ex.StackTrace + "]",
                    "BeginOffConnectAnimation");
            }
        }

        /// <summary>
        /// Puts the planet back to its untransformed position via ResetPlantRenderTrans; the device
        /// name is logged for tracing.
        /// </summary>
        private void SetPlantLocation(PlanetVM planet)
        {
            Logger.Debug("Set Plant Location superDevInfo.DeviceName is:" + planet.superDevInfo.DeviceName, "SetPlantLocation");
            ResetPlantRenderTrans(planet);
        }
        #endregion

        #region 星球点击事件
        /// <summary>
        /// Chooses the right-hand text after a planet is deleted: the featuring text naming the
        /// deleted device, or the initial drag hint.
        /// </summary>
        private void UpdateDeletePlanetsRightText(PlanetVM deletePlanets)
        {
            if (deletePlanets == null)
            {
                Logger.Error("Planets UpdateDeletePlanetsRightText deletePlanets is null", "UpdateDeletePlanetsRightText");
                return;
            }

            // Connected peers here are trusted, located planets drawn inside their track (Radius
            // smaller than trackRadius).
            List<PlanetVM> conncPeerPlants = PlanetsSetVM.GetInstance().planetsDevList.FindAll(
                p => p.Radius < p.trackRadius && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug($"PlanetsView conncPeerPlants count:{conncPeerPlants.Count}" +
                         $" deletePlant StatusIsIng:{deletePlanets.StatusIsIng}", "UpdateDeletePlanetsRightText");

            // Other trusted, located planets still in progress; the deleted planet is excluded by
            // DevId so its own status does not count twice.
            List<PlanetVM> featuringPlants = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.StatusIsIng 
            && p.superDevInfo.IsTrust && p.superDevInfo.Location).FindAll(plant => plant.superDevInfo.DevId != deletePlanets.superDevInfo.DevId);
            // Featuring text is shown if the deleted planet was in progress, more than one peer is
            // inside its track and none is being dragged, or if any other planet is in progress.
            // Example: deleting in-progress planet A while A and B sit inside their tracks and
            // neither is dragged shows the featuring text for A.
            if ((deletePlanets.StatusIsIng && conncPeerPlants.Count > 1 &&
                    conncPeerPlants.All(p => !p.IsDragging)) || featuringPlants.Count > 0)
            {
                Logger.Debug("PlanetsView contentText is enabling", "UpdateDeletePlanetsRightText");
                UpdatetRightText(RightTextType.FEATUREING_TEXT, deletePlanets.superDevInfo.DeviceName);
            }
            else
            {
                Logger.Debug("PlanetsView contentText is drag", "UpdateDeletePlanetsRightText");
                LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION");
                UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            }
        }

        #endregion

        #region 主界面窗口拖拽事件

        /// <summary>
        /// Lets a left press anywhere on the window drag it. The fix-ups after DragMove run once
        /// the drag ends, because DragMove returns only when the button is released.
        /// </summary>
        private void MainWindowsButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();

                // On a portrait primary screen no wider than 800 scaled units, with the acrylic
                // effect active, the window is resized to match the viewbox's actual size after
                // the move.
                if (SystemParameters.PrimaryScreenWidth<SystemParameters.PrimaryScreenHeight && SystemParameters.PrimaryScreenWidth <= 800 * PrimaryScreen.ScaleX && IsAcrylicEffective)
                {
                    if (this.Width!= viewbox.ActualWidth || this.Height != viewbox.ActualHeight)
                    {
                        this.Width = viewbox.ActualWidth;
                        this.Height = viewbox.ActualHeight;
                    }
                }

                // After any drag the window is pushed back up if it now reaches past the bottom of
                // the screen it sits on.
                OnMainWindowsMoved(this);
            }
        }

        /// <summary>
        /// Rejects NaN or infinite coordinates so PointToScreen is only called with finite points;
        /// the window's actual size can be non-finite before layout.
        /// </summary>
        private bool CheckPointToScreenParamPass(Point ptRightDown)
        {
            if (double.IsNaN(ptRightDown.X) || double.IsInfinity(ptRightDown.X) || double.IsNegativeInfinity(ptRightDown.X)
                || double.IsPositiveInfinity(ptRightDown.X))
            {
                Logger.Warn("ptRightDown.X is error", "CheckPointToScreenParamPass");
                return false;
            }

            if (double.IsNaN(ptRightDown.Y) || double.IsInfinity(ptRightDown.Y) || double.IsNegativeInfinity(ptRightDown.Y)
                || double.IsPositiveInfinity(ptRightDown.Y))
            {
                Logger.Warn("ptRightDown.Y is error", "CheckPointToScreenParamPass");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the screen under the window's horizontal midpoint and moves the window up if its
        /// top, plus taskbar and a 40-unit margin, reaches that screen's bottom edge.
        /// </summary>
        private void OnMainWindowsMoved(PlanetsView PlanetsView)
        {
            Logger.Warn("Planet OnMainWindowsMoved.", "OnMainWindowsMoved");
            // The scale is read before the visibility check and is used both to convert Top into
            // pixels and to convert the screen bottom back.
            var scale = PrimaryScreen.ScaleX;
            if (PlanetsView == null || PlanetsView.Visibility != Visibility.Visible)
            {
                Logger.Error("PlanetsView is null or hide", "OnMainWindowsMoved");
                return;
            }

            Point ptLeftUp = new Point(0, 0);
            // The bottom-right corner in window coordinates is the actual size; both corners are
            // converted to screen pixels to get the window width in pixels.
            Point ptRightDown = new Point(PlanetsView.ActualWidth, PlanetsView.ActualHeight);
            if (!CheckPointToScreenParamPass(ptRightDown))
            {
                Logger.Warn("PointToScreen param is error", "OnMainWindowsMoved");
                return;
            }

            System.Windows.Forms.Screen[] allScreens = System.Windows.Forms.Screen.AllScreens;
            ptLeftUp = PlanetsView.PointToScreen(ptLeftUp);
            ptRightDown = PlanetsView.PointToScreen(ptRightDown);
            double width = ptRightDown.X - ptLeftUp.X;

            System.Windows.Forms.Screen primaryScr =
                allScreens.FirstOrDefault(t => t.Primary);
            double leftBorder = ptLeftUp.X;
            System.Windows.Forms.Screen screen = null;
            float biLi = 0;
            // For each screen, half the window width (scaled by that screen's width relative to
            // the primary screen) is added to the left edge. A screen matches when that midpoint
            // falls within its horizontal bounds.
            foreach (var sr in allScreens)
            {
                biLi = (float)sr.Bounds.Width / (float)primaryScr.Bounds.Width;
                float add = (float)width * biLi / 2;
                if (leftBorder + add >= sr.Bounds.X && leftBorder + add <= sr.Bounds.X + sr.Bounds.Width)
                {
                    // When several screens match, such as stacked monitors, the lowest one
                    // (largest Y) is kept.
                    if (screen != null)
                    {
                        if (sr.Bounds.Y > screen.Bounds.Y)
                        {
                            screen = sr;
                        }
                    }
                    else
                    {
                        screen = sr;
                    }
                }
            }

            if (screen == null)
            {
                Logger.Error("screen is null", "OnMainWindowsMoved");
                // With no matching screen, the lowest screen overall is used so there is still a
                // bottom edge to clamp against.
                screen = allScreens.OrderByDescending(t => t.Bounds.Y)
                    .FirstOrDefault();
            }

            // wholeScreenHeight is the bottom edge of the chosen screen in pixels, not its height.
            int wholeScreenHeight = screen.Bounds.Y + screen.Bounds.Height;
            // The taskbar height is measured on the primary screen only and then scaled, with 40
            // units of margin added.
            double titleHeight = SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height; //任务栏高度
            double title1Height = titleHeight * scale + 40;
            // scaleChange compares the start-up DPI with the current one. Dividing the bottom edge
            // by it converts the edge into the current scale; with initDpi equal to scale it is 1
            // and the edge is unchanged.
            float scaleChange = initDpi / scale;

            Logger.Debug($"wholeScreenHeight:{wholeScreenHeight}, scale:{scaleChange}", "OnMainWindowsMoved");

            var linshi = string.Empty;
            // Only the whole part of the value is kept before parsing, so 1620.5 becomes 1620
            // and a five-digit value such as 12345 stays whole.
            if ((wholeScreenHeight / scaleChange).ToString().Length > 4)
            {
                linshi = ((int)(wholeScreenHeight / scaleChange)).ToString();
            }
            else
            {
                linshi = (wholeScreenHeight / scaleChange).ToString();
            }

            // The text form is parsed back into an int, so the bottom edge stays a whole number
            // for the comparison below.
            wholeScreenHeight = (int)double.Parse(linshi);

            double planetViewHeigh = PlanetsView.Top * scale + title1Height;
            Logger.Debug($"end wholeScreenHeight:{wholeScreenHeight}, planetViewHeigh:{planetViewHeigh}", "OnMainWindowsMoved");

            // Example with scale 1, screen Y 0 and height 1080, taskbar 40: title1Height is 80.
            // Top 1010 gives 1090, which is at least 1080, so Top becomes 1080 - 40 - 40 = 1000.
            if (planetViewHeigh >= wholeScreenHeight)
            {
                Logger.Debug($"moved to :{wholeScreenHeight / scale - titleHeight}", "OnMainWindowsMoved");
                PlanetsView.Top = wholeScreenHeight / scale - titleHeight - 40;
            }
        }

        /// <summary>
        /// Reacts to system display changes only when the DPI differs from the start-up value and
        /// the window is shown; any exception is logged and swallowed.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            Logger.Warn("Planet System displaysetting changed.", "SystemEvents_DisplaySettingsChanged");
            try
            {
                var currentDPI = PrimaryScreen.ScaleX;
                Logger.Warn($"Planet System displaysetting changed.currentDPI:{currentDPI}", "SystemEvents_DisplaySettingsChanged");
                if (currentDPI != initDpi)
                {
                    if (this == null || this.Visibility != Visibility.Visible)
                    {
                        Logger.Error("PlanetsView is null or hide", "SystemEvents_DisplaySettingsChanged");
                        return;
                    }
                    DealPlanetsOnDisplayChanged(currentDPI);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"exception:ex.result=[{ex.HResult}]", "SystemEvents_DisplaySettingsChanged");
                Logger.Debug("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" +
                             ex.StackTrace + "]",
                    "SystemEvents_DisplaySettingsChanged");
            }
        }

        /// <summary>
        /// Same bottom-edge clamp as OnMainWindowsMoved, except it always uses the lowest screen
        /// and rounds the converted edge to the nearest integer instead of truncating.
        /// </summary>
        private void DealPlanetsOnDisplayChanged(float currentDPI)
        {
            System.Windows.Forms.Screen[] allScreens = System.Windows.Forms.Screen.AllScreens;
            if (allScreens == null || allScreens.Count() == 0)
            {
                Logger.Warn("allScreen is null or count is 0", "DealPlanetsOnDisplayChanged");
                return;
            }

            // The lowest screen (largest Y) is used, without testing where the window currently
            // is.
            System.Windows.Forms.Screen screen = allScreens.OrderByDescending(t => t.Bounds.Y)
                .FirstOrDefault();

            if (screen == null)
            {
                Logger.Error("screen is null", "DealPlanetsOnDisplayChanged");
                return;
            }

            int wholeScreenHeight = screen.Bounds.Y + screen.Bounds.Height;

            double taskHeight = SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height; //任务栏高度
            double title2Height = taskHeight * currentDPI + 40;

            float scaleChange = initDpi / currentDPI;

            // Example: initDpi 1 and currentDPI 1.25 give scaleChange 0.8, so a bottom edge of
            // 1080 becomes 1350 after the "#0" rounding.
            wholeScreenHeight = int.Parse((wholeScreenHeight / scaleChange).ToString("#0"));

            double planetViewHeight = Top * currentDPI + title2Height;

            Logger.Debug($"wholeScreenHeight:{wholeScreenHeight}, planetViewHeigh:{planetViewHeight}", "DealPlanetsOnDisplayChanged");

            // If the window's top in pixels plus taskbar and margin reaches the edge, Top is moved
            // to the edge in window units minus taskbar height and 40.
            if (planetViewHeight >= wholeScreenHeight)
            {
                Logger.Debug($"moved to :{wholeScreenHeight / currentDPI - taskHeight}", "DealPlanetsOnDisplayChanged");
                Top = wholeScreenHeight / currentDPI - taskHeight - 40;
            }
        }

        /// <summary>
        /// Records the release point relative to this window in clickPos.
        /// </summary>
        private void MainWindowsButtonUp(object sender, MouseButtonEventArgs e)
        {
            clickPos = e.GetPosition(this);
        }
        /// <summary>
        /// Reports the feature use and then asks, through the Prism event aggregator, for the
        /// client to open a window with the given parameter.
        /// </summary>
        private void UseMachineSkillClick(object sender, MouseButtonEventArgs e)
        {
            DataReporter.StartFunc("MachineSkill");
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(new LaunchCmd()
            {
                type = ClientCmdType.wnd,
                param = "para / useTips>>card>>|SF-10317322_f2734"
            });
            Logger.Debug("PlanetsView LaunchHwPcMgrPage useTips card", "UseMachineSkillClick");
        }

        /// <summary>
        /// Opening the popup and showing the tips element go together; CloseTipsPopup undoes both
        /// in reverse order.
        /// </summary>
        private void ShowTipsPopup(object sender, MouseEventArgs e)
        {
            Logger.Debug("PlanetsView ShowTipsPopup", "ShowTipsPopup");
            popupNotFoundDev.IsOpen = true;
            UseMachineSkillTips.Visibility = Visibility.Visible;
        }

        private void CloseTipsPopup(object sender, MouseEventArgs e)
        {
            Logger.Debug("PlanetsView CloseTipsPopup", "CloseTipsPopup");
            UseMachineSkillTips.Visibility = Visibility.Hidden;
            popupNotFoundDev.IsOpen = false;
        }

        /// <summary>
        /// Two elements share this handler: a Border sender sets popupEnter, and any other sender
        /// sets noFoundPhoneEnter.
        /// </summary>
        private void PopupMouseEnter(object sender, MouseEventArgs e)
        {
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

            // The phone popup is hidden only when the pointer has left both the border and the
            // other element, so moving from one onto the other keeps it shown.
            if (!popupEnter && !noFoundPhoneEnter)
            {
                popupNotFoundPhone.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The phone popup is hidden before the connect request is published, so it does not stay
        /// open over the launched page.
        /// </summary>
        private void ConnectNowClick(object sender, RoutedEventArgs e)
        {
            popupNotFoundPhone.Visibility = Visibility.Hidden;

            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(new LaunchCmd()
            {
                type = ClientCmdType.wnd,
                param = "para /phone /connect"
            });
            Logger.Debug("PlanetsView LaunchHwPcMgrPage MyPhoneConnectPage", "ConnectNowClick");
        }
        /// <summary>
        /// Attaches the left-press handler to the planet's track point. The delegate is cached on
        /// the planet so the same instance can later be removed.
        /// </summary>
        private void AddMouseDownEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseDownEvent Handler Add", "AddMouseDownEvent");
            if (planet.MouseButtonDownDelegate == null)
            {
                Logger.Debug("PlanetsView Enter MouseButtonDownDelegate New", "AddMouseDownEvent");
                planet.MouseButtonDownDelegate = this.MouseLeftButtonDownClick;
            }
            // Removing before adding keeps exactly one subscription when this is called
            // repeatedly. Passing true makes the handler run even for events a child already
            // marked handled.
            planet.TrackPoint.RemoveHandler(UIElement.MouseLeftButtonDownEvent, planet.MouseButtonDownDelegate);
            planet.TrackPoint.AddHandler(UIElement.MouseLeftButtonDownEvent, planet.MouseButtonDownDelegate, true);
        }

        /// <summary>
        /// Detaches the track-point press handler; if none was ever cached there is nothing to
        /// remove.
        /// </summary>
        private void RemoveMouseDownEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseDownEvent Handler Remove", "RemoveMouseDownEvent");
            if (planet.MouseButtonDownDelegate == null)
            {
                Logger.Debug("PlanetsView MouseDownEvent Handler is Null", "RemoveMouseDownEvent");
                return;
            }
            planet.TrackPoint.RemoveHandler(UIElement.MouseLeftButtonDownEvent, planet.MouseButtonDownDelegate);
        }

        /// <summary>
        /// Attaches the move handler to the planet element itself (not its track point), using the
        /// same cache-then-remove-then-add pattern as the press handler.
        /// </summary>
        private void AddMouseMoveEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseMoveEvent Handler Add", "AddMouseMoveEvent");
            if (planet.MouseMoveDelegate == null)
            {
                Logger.Debug("PlanetsView Enter MouseMoveEventDelegate New", "AddMouseMoveEvent");
                planet.MouseMoveDelegate = this.MouseMoveClick;
            }
            planet.RemoveHandler(UIElement.MouseMoveEvent, planet.MouseMoveDelegate);
            planet.AddHandler(UIElement.MouseMoveEvent, planet.MouseMoveDelegate, true);
        }

        /// <summary>
        /// Detaches the planet's move handler; a planet whose delegate was never created is left
        /// untouched.
        /// </summary>
        private void RemoveMouseMoveEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseMoveEvent Handler Remove", "RemoveMouseMoveEvent");
            if (planet.MouseMoveDelegate == null)
            {
                Logger.Debug("PlanetsView MouseMoveEvent Handler is Null", "RemoveMouseMoveEvent");
                return;
            }
            planet.RemoveHandler(UIElement.MouseMoveEvent, planet.MouseMoveDelegate);
        }

        /// <summary>
        /// Attaches the release handler to the planet element, again removing first so repeated
        /// drags do not stack handlers.
        /// </summary>
        private void AddMouseUpEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseUpEvent Handler Add", "AddMouseUpEvent");
            if (planet.MouseButtonUpDelegate == null)
            {
                Logger.Debug("PlanetsView Enter MouseUpEventDelegate New", "AddMouseUpEvent");
                planet.MouseButtonUpDelegate = this.MouseLeftButtonUpClick;
            }
            planet.RemoveHandler(UIElement.MouseLeftButtonUpEvent, planet.MouseButtonUpDelegate);
            planet.AddHandler(UIElement.MouseLeftButtonUpEvent, planet.MouseButtonUpDelegate, true);
        }

        /// <summary>
        /// Detaches the planet's release handler, or does nothing if it was never attached.
        /// </summary>
        private void RemoveMouseUpEvent(PlanetVM planet)
        {
            Logger.Debug("PlanetsView Enter MouseUpEvent Handler Remove", "RemoveMouseUpEvent");
            if (planet.MouseButtonUpDelegate == null)
            {
                Logger.Debug("PlanetsView MouseUpEvent Handler is Null", "RemoveMouseUpEvent");
                return;
            }
            planet.RemoveHandler(UIElement.MouseLeftButtonUpEvent, planet.MouseButtonUpDelegate);
        }

        /// <summary>
        /// 鼠标左键单击事件
        /// </summary>
        private void MouseLeftButtonDownClick(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("PlanetsView Enter to Mouse LeftButton Down Click", "MouseLeftButtonDownClick");

            // The press is ignored as soon as any located planet is not revolving, so a drag
            // starts only while every located planet revolves.
            if (PlanetsSetVM.GetInstance().planetsDevList.Where(a => a.superDevInfo.Location).Any(a => !a.IsRevolving))
            {
                Logger.Debug("PlanetsView At least Exist one plants isrevolving", "MouseLeftButtonDownClick");
                return;
            }

            // The planet is resolved from the pressed element and then looked up in the shared
            // list, so a planet not in the set yields null and is rejected by the DevId check.
            PlanetVM equipment = GetParentObject(sender as DependencyObject, "Planet");
            PlanetVM dragePlant = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p == equipment);

           if (string.IsNullOrEmpty(dragePlant?.superDevInfo.DevId))
            {
               Logger.Error("Planets This planet id is null or empty left button down click", "MouseLeftButtonDownClick");
               return;
            }

            // Refused while this planet is already dragging or any planet is pursuing, modifying
            // or outsiding.
            if (!CheckMouseDownValid(dragePlant))
            {
                return;
            }
            // IsDragging is set before the remaining setup, so a second press during this drag
            // fails CheckMouseDownValid.
            dragePlant.IsDragging = true;
            Logger.Debug($"PlanetsView MouseLeftButtonDown current list count is : {PlanetsSetVM.GetInstance().planetsDevList.Count()}" +
                         $" planet id is : {dragePlant?.superDevInfo.DevId}", "MouseLeftButtonDownClick");
            // The start mouse position is taken relative to the window's parent element.
            Point mousePosition = e.GetPosition(this.Parent as UIElement);

            // Planets drawn within COORDINATION_RADIUS of the center get their end light rotated
            // before the drag begins.
            if (dragePlant.Radius <= COORDINATION_RADIUS)
            {
                SetEndLightRotate(dragePlant);
            }

            // All revolve animations stop, so positions read below come from Canvas values that
            // the drag can move from.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            dragePlant.ChangeDevNameText(Visibility.Hidden);

            // The dragged planet, the center planet and every connected planet are given a
            // TranslateTransform if they lack one, so the move code can set X and Y directly.
            if (!(dragePlant.RenderTransform is TranslateTransform plantTransform))
            {
                plantTransform = new TranslateTransform();
                dragePlant.RenderTransform = plantTransform;
            }

            if (!(CenterPlant.RenderTransform is TranslateTransform centerTransform))
            {
                centerTransform = new TranslateTransform();
                CenterPlant.RenderTransform = centerTransform;
            }
            // Connected here means trusted, located and reporting CONNECTED; these are the planets
            // the move code shifts together with the center.
            List<PlanetVM> conncPeerPlants = PlanetsSetVM.GetInstance().planetsDevList.FindAll(
                p => p.superDevInfo.ConnectStatus == DeviceStateW.CONNECTED 
                     && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            
            foreach (var plant in conncPeerPlants)
            {
                Logger.Debug($"PlanetsView connects list is not null new connectsTransform, connects list count is : {conncPeerPlants.Count}","MouseLeftButtonDownClick");
                if (!(plant.RenderTransform is TranslateTransform connectsTransform))
                {
                    connectsTransform = new TranslateTransform();
                    plant.RenderTransform = connectsTransform;
                }
            }
            // Start positions are stored for the move handler: the mouse point, the planet's
            // Canvas top-left, and its center (top-left plus PLANTS_CONTROL_RADIUS).
            startPosition.X = mousePosition.X;
            startPosition.Y = mousePosition.Y;
            plantObjStartPosition.X = System.Windows.Controls.Canvas.GetLeft(dragePlant);
            plantObjStartPosition.Y = System.Windows.Controls.Canvas.GetTop(dragePlant);
            plantCenterStartPosition.X = plantObjStartPosition.X + PLANTS_CONTROL_RADIUS;
            plantCenterStartPosition.Y = plantObjStartPosition.Y + PLANTS_CONTROL_RADIUS;
            //捕获鼠标，防止继续其他元素上
            dragePlant.CaptureMouse();
            // Move and release handlers are attached only after capture, so they are active only
            // while this drag is in progress.
            AddMouseMoveEvent(dragePlant);
            AddMouseUpEvent(dragePlant);
        }

        private bool CheckMouseDownValid(PlanetVM planet)
        {
            if (planet.IsDragging)
            {
                Logger.Warn("Plants Current planet is dragging now,please wait animation over", "CheckMouseDownValid");
                return false;
            }
            if (PlanetsSetVM.GetInstance().planetsDevList.Any(p => p.IsPursuing))
            {
                Logger.Warn("Plants some planet is IsPursuing now,please wait animation over", "CheckMouseDownValid");
                return false;
            }

            if (PlanetsSetVM.GetInstance().planetsDevList.Any(p => p.IsModifying))
            {
                Logger.Warn("Plants some planet is Modifying now,please wait animation over", "CheckMouseDownValid");
                return false;
            }

            if (PlanetsSetVM.GetInstance().planetsDevList.Any(p => p.IsOutSiding))
            {
                Logger.Warn("Plants some planet is OutSiding now,please wait animation over", "CheckMouseDownValid");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns an offset that points from Center toward the given point, with length INSTANCE
        /// minus the point's distance from Center. Example: Center (0,0), point (60,0), INSTANCE
        /// 100 gives distance 60 and offset (40,0).
        /// </summary>
        private Point GetConnectMovePoint(Point curPlantCenterPosition)
        {
            
            return new Point()
            {
                X = -1 *  (INSTANCE - (curPlantCenterPosition - Center).Length) / (curPlantCenterPosition - Center).Length * (Center - curPlantCenterPosition).X,
                Y = -1 *  (INSTANCE - (curPlantCenterPosition - Center).Length) / (curPlantCenterPosition - Center).Length * (Center - curPlantCenterPosition).Y
            };
        }

        /// <summary>
        /// 进入点击范围，放大 点击区域
        /// </summary>
        private void MouseMoveEnterInstance(PlanetVM dragePlant, Point curDragePosition, TranslateTransform centerTransform,
            List<PlanetVM> connectPlantsList, double delt)
        {
            Logger.Debug("PlanetsView Mouse Move Enter Instance", "MouseMoveEnterInstance");
            // One offset is computed from the dragged planet's position and applied to every
            // connected planet and the center, so they move as a group.
            var movePoint = GetConnectMovePoint(curDragePosition);
            foreach (PlanetVM connectPlant in connectPlantsList)
            {
                if (!(connectPlant.RenderTransform is TranslateTransform connectTransform))
                {
                    connectTransform = new TranslateTransform();
                }
                Logger.Debug("PlanetsView Move connected planet to welcome new planet", "MouseMoveEnterInstance");
                connectTransform.X = movePoint.X;
                connectTransform.Y = movePoint.Y;
            }

            Logger.Debug("PlanetsView Move center planet to welcome new planet", "MouseMoveEnterInstance");
            centerTransform.X = movePoint.X;
            centerTransform.Y = movePoint.Y;

            // The connecting light background is turned on only at the first entry; isPhaseSuction
            // prevents repeating it on later moves.
            if (!isPhaseSuction)
            {
                SetConnectingPlanetsLightBg(dragePlant, true);
                isPhaseSuction = true;
            }
            
            // Opacity and shadow are refreshed on every call, using delt and the current drag
            // position.
            SetPlanetLightBgOpacity(dragePlant, delt);
            SetCurrrntLightShodaw(curDragePosition, dragePlant);    
        }

        #endregion
    }
}
