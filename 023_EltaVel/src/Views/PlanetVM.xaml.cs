/*
 * Shows one device as a small "planet" control and keeps its picture and name label in step with
 * the device's connection state. The constructor wraps the device in a SuperDevInfo and registers
 * OnDevStatusChanged and OnDevNameChanged as its callbacks; each callback first drops events for
 * other device ids. A status transition is mapped by LoadTrendAnimation onto
 * ChangePlanetAnimation, which either plays one of two 60-frame sequences or shows a still image
 * on a background ball. Two DispatcherTimers step through the frames, and starting one stops the
 * other. Separate helpers show, fade and rotate a light ring behind the planet.
 */
using HwMdcClientW;
using EltaVel.Common;
using EltaVel.ViewModels;
using VelveNia.Core;
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EltaVel.Views
{
    /// <summary>
    /// 卫星类，负责对核心负责的卫星刷新、状态通知以及动画展示
    /// </summary>
    public partial class PlanetVM : UserControl
    {
        //卫星公转半径均值 实际为61
        public const double CoordinationRadius = 61;

        //卫星是否为公转状态
        public bool IsRevolving { get; set; }
        //卫星中间图标是否为旋转状态
        public bool StatusIsIng { get; set; }
        /// <summary>
        /// Set to 0 by the constructor; nothing else in this class changes it.
        /// </summary>
        public double Radius { get; set; }
        public double PlantCurrentAngle { get; set; }
        public double PlantPursueAngle { get; set; }
        public System.Windows.Media.Animation.Storyboard CurrentRevolveStory { get; set; }
        public Delegate MouseButtonDownDelegate { get; set; }
        public Delegate MouseMoveDelegate { get; set; }
        public Delegate MouseButtonUpDelegate { get; set; }

        /// <summary>
        /// Created in the constructor from the device passed in; its DevId is what both callbacks
        /// compare against, and its DeviceType picks the still image.
        /// </summary>
        public SuperDevInfo superDevInfo;
        public bool isPlaySound;
        //动画轨道半径列表
        private static readonly List<double> PlantTrackRadius = new List<double>()
        {
            134, 152, 170
        };
        /// <summary>
        /// Each instance picks one of the three track radii at random when it is created, so
        /// planets built together can sit on different orbits.
        /// </summary>
        public double trackRadius = PlantTrackRadius[(new Random()).Next(0, PlantTrackRadius.Count)];
        //状态是否被修改
        public bool IsModifying { get; set; }
        //标记是否为跟随状态
        public bool IsPursuing { get; set; }
        //标记为未连接状态
        public bool IsOffConnecting { get; set; }
        //标记为外出状态
        public bool IsOutSiding { get; set; }
        //标记为引力状态
        public bool IsAttracting { get; set; }

        public bool IsLoaded { get; set; }

        public bool IsDragging { get; set; }

        //标记为回归归位状态
        public bool IsBackCentering { get; set; }


        /// <summary>
        /// Ignores events for other devices, including a null id. An ERROR trend is logged and
        /// dropped without notifying the set. Otherwise this control's own animation is queued
        /// first, and then PlanetsSetVM is told about the same transition.
        /// </summary>
        public void OnDevStatusChanged(string devId, DeviceStateW devConnStateW, AnimationTrend trend)
        {
            if (devId == null || devId != this.superDevInfo.DevId)
            {
                Logger.Debug("PlanetsVM OnDevStatusChanged devId:" + this.superDevInfo.DevId + " this devId is not belong to PlanetsVM", "OnDevStatusChanged");
                return;
            }

            Logger.Debug("PlanetsVM start trend is : " + trend, "OnDevStatusChanged");

            if (trend == AnimationTrend.ERROR)
            {
                Logger.Error("PlanetsVM OnDevStatusChanged trend is Error", "OnDevStatusChanged");
                return;
            }

            this.LoadTrendAnimation(trend);
            PlanetsSetVM.GetInstance().DevStatusChanged(this.superDevInfo.DevId, trend);
        }

        /// <summary>
        /// Updates the label and its tooltip only for this device's id, then publishes the new name
        /// so the right-hand text elsewhere can follow.
        /// </summary>
        public void OnDevNameChanged(string devId, string devNewName)
        {
            if (devId == null || devId != this.superDevInfo.DevId)
            {
                Logger.Debug("PlanetsVM DevName Changed devId:" + this.superDevInfo.DevId + " this devId is not belong to PlanetsVM", "OnDevNameChanged");
                return;
            }
            this.DevNameText.Text = devNewName;
            this.DevNameText.ToolTip = devNewName;
            this.NoticeFormChangeRightText(devNewName);
        }

        /// <summary>
        /// Packs the command, this control and the name into a ControlPlanetsView message and
        /// publishes it on PlanetsVMEvent; which views react depends on the subscribers.
        /// </summary>
        private void NoticeFormChangeRightText(string devName)
        {
            ControlPlanetsView controlPlanetsView = new ControlPlanetsView();
            controlPlanetsView.controlViewCommand = ControlViewCommand.UPDATE_RIGHT_TEXT;
            controlPlanetsView.planetVM = this;
            controlPlanetsView.tipText = devName;

            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Publish(controlPlanetsView);
        }


        /// <summary>
        /// Maps each transition to one of four displays: (true,true) plays the connecting frames,
        /// (true,false) plays the disconnecting frames, (false,true) shows the normal device image
        /// with its name, and (false,false) shows the alternate image on the centre ball without
        /// its name.
        /// </summary>
        private void LoadTrendAnimation(AnimationTrend trend)
        {
            Logger.Debug("PlanetVM LoadTrendAnimation trend:" + trend, "LoadTrendAnimation");

            switch (trend)
            {
                case AnimationTrend.DISCONNECTED_TO_CONNECTING:
                    this.ChangePlanetAnimation(true, true);
                    break;
                case AnimationTrend.DISCONNECTED_TO_CONNCETED:
                    this.ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.DISCONNECTED_TO_ENABLED:
                    this.ChangePlanetAnimation(false, false);
                    break;
                case AnimationTrend.DISCONNECTED_TO_ENABLING:
                    this.ChangePlanetAnimation(true, true);
                    break;
                case AnimationTrend.DISCONNECTING_TO_DISCONNECTED:
                    this.ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.CONNECTING_TO_CONNECTED:
                    this.ChangePlanetAnimation(true, true);
                    break;
                // Left empty, so whatever animation or image is already showing stays as it is.
                case AnimationTrend.CONNECTING_TO_DISCONNECTED:
                    break;
                case AnimationTrend.CONNECTED_TO_DISCONNECTED:
                    this.ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.CONNECTED_TO_ENABLED:
                    this.ChangePlanetAnimation(false, false);
                    break;
                case AnimationTrend.CONNECTED_TO_ENABLING:
                    this.ChangePlanetAnimation(true, true);
                    break;
                case AnimationTrend.CONNECTED_TO_DISCONNECTING:
                    this.ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.ENABLING_TO_DISCONNECTED:
                    this.ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.ENABLING_TO_DISCONNECTING:
                    this.ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.ENABLING_TO_CONNECTED:
                    this.ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.ENABLING_TO_ENABLED:
                    this.ChangePlanetAnimation(false, false);
                    break;
                case AnimationTrend.ENABLED_TO_DISCONNECTING:
                    this.ChangePlanetAnimation(true, false);
                    break;
                // Both this case and ENABLED_TO_CONNECTED below have no call, so the display stays
                // as it was.
                case AnimationTrend.ENABLED_TO_DISCONNECTED:
                    break;
                case AnimationTrend.ENABLED_TO_DISABLING:
                    this.ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.ENABLED_TO_CONNECTED:
                    break;
                case AnimationTrend.DISABLING_TO_DISCONNECTED:
                    this.ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.DISABLING_TO_DISCONNECTING:
                    this.ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.DISABLING_TO_CONNECTED:
                    this.ChangePlanetAnimation(false, true);
                    break;
                // Logged only; the display is left unchanged.
                default:
                    Logger.Error("PlanetVM LoadTrendAnimation trend is ERROR", "LoadTrendAnimation");
                    break;

            }
        }

        //改变设备名字显示
        public void ChangeDevNameText(Visibility visibility)
        {
            this.DevNameText.Visibility = visibility;
        }

        /// <summary>
        /// The name label changes right away on the calling thread. The image and timer changes are
        /// queued to the dispatcher by the Start and Close methods.
        /// </summary>
        public void ChangePlanetAnimation(bool isOpen, bool animationChoose)
        {
            Logger.Debug("PlanetVM isStart:" + isOpen + " animationChoose:" + animationChoose, "ChangePlanetAnimation");
            if (isOpen)
            {
                this.DevNameText.Visibility = Visibility.Hidden;
                if (animationChoose)
                    this.StartLoadingAnimation();
                else
                {
                    this.StartUnloadingAnimation();
                }
            }
            else
            {
                // The default is a still image on the little ball, as used for connected or
                // disconnected devices.
                String planetBack = "../Resources/drawable/PlanetsView/little_ball.png";
                String planetImage = this.superDevInfo.ChangePicture(this.superDevInfo.DeviceType, false);
                // For the enabled-style end states, ChangePicture is asked for its alternate
                // image, the centre ball is used and the name is hidden. For example,
                // CONNECTED_TO_ENABLED ends here.
                if (!animationChoose)
                {
                    this.DevNameText.Visibility = Visibility.Hidden;
                    planetImage = this.superDevInfo.ChangePicture(this.superDevInfo.DeviceType, true);
                    planetBack = "../Resources/drawable/PlanetsView/center_ball.png";
                }
                else
                {
                    this.DevNameText.Visibility = Visibility.Visible;
                }

                this.CloseLoadingAnimation(planetImage, planetBack);
            }
        }

        /// <summary>
        /// With a null device the constructor returns before InitializeComponent, so no child
        /// elements, timers handlers or superDevInfo are set up for that instance.
        /// </summary>
        public PlanetVM(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("PlanetVM create is fail", ".ctor");
                return;
            }
             
            this.InitializeComponent();

            // The frame lists must be filled before the timers can tick, because the tick handlers
            // index into them.
            InitList();

            // A 15 ms interval moves through the 60 frames in roughly one second per cycle,
            // subject to dispatcher load.
            loadingBackWork.Interval = new TimeSpan(0, 0, 0, 0, 15);
            loadingBackWork.Tick += new EventHandler(CompositionTargetRendering);

            unloadingBackWork.Interval = new TimeSpan(0, 0, 0, 0, 15);
            unloadingBackWork.Tick += new EventHandler(UnLoadingAnimationRendering);

            this.superDevInfo = new SuperDevInfo(isTrust, mdcDevice);
            this.superDevInfo.SetParent(this);

            //change picture
            this.superDevInfo.ChangePicture(this.superDevInfo.DeviceType, false);
            // From here on, state and name changes for the device come back through these two
            // handlers.
            this.superDevInfo.devStateChangedEvent = new DevStateChangedEvent(this.OnDevStatusChanged);
            this.superDevInfo.devNameChangedEvent = new DevNameChangedEvent(this.OnDevNameChanged);

            this.Radius = 0;

            this.DevNameText.Visibility = Visibility.Visible;
            this.DevNameText.Text = this.superDevInfo.DeviceName;
            this.DevNameText.ToolTip = this.superDevInfo.DeviceName;

            //连接动画初始化
            String planetBackground = "../Resources/drawable/PlanetsView/little_ball.png";
            // The still device image is shown at first, and the animated image stays collapsed
            // until a loading or unloading animation starts.
            String planetImage = this.superDevInfo.ChangePicture(this.superDevInfo.DeviceType, false);
            this.TrackPointImage.Visibility = Visibility.Visible;
            this.TrackPointIngImage.Visibility = Visibility.Collapsed;
            TrackPointImage.Source = new BitmapImage(new Uri(planetImage, UriKind.Relative)); ;
            TrackPointBackground.Source = new BitmapImage(new Uri(planetBackground, UriKind.Relative)); ;
        }

        /// <summary>
        /// Both timers are created in field initializers and are only started or stopped through
        /// the Start and Close methods below.
        /// </summary>
        public DispatcherTimer loadingBackWork = new DispatcherTimer();

        public DispatcherTimer unloadingBackWork = new DispatcherTimer();


        /// <summary>
        /// Shows one connecting frame per tick. When index reaches the count it wraps to 0 and
        /// shows no new frame on that tick, so a full cycle of 60 frames takes 61 ticks.
        /// </summary>
        private void CompositionTargetRendering(object sender, EventArgs e)
        {

            if (index < loadingList.Count)
            {
                this.TrackPointIngImage.Source = loadingList[index];
                index++;
            }
            else
            {
                index = 0;
            }
        }

        /// <summary>
        /// Works like the connecting handler but on the disconnecting frames and with its own
        /// counter, unIndex.
        /// </summary>
        private void UnLoadingAnimationRendering(object sender, EventArgs e)
        {

            if (unIndex < unloadingList.Count)
            {
                this.TrackPointIngImage.Source = unloadingList[unIndex];
                unIndex++;
            }
            else
            {
                unIndex = 0;
            }
        }

        /// <summary>
        /// Neither counter is reset when its animation starts again, so a restarted sequence
        /// carries on from the frame where it stopped.
        /// </summary>
        int index = 0;//设备连接中动画当前帧数
        int unIndex = 0;//设备断链动画当前帧数

        /// <summary>
        /// Queued to the dispatcher at Send priority, so it can be called from a device callback on
        /// another thread. It swaps in the little ball and the animated image, stops the
        /// disconnecting timer and starts the connecting one, so only one sequence runs at a time.
        /// </summary>
        public void StartLoadingAnimation()
        {

            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate ()
            {

                String planetBackground = "../Resources/drawable/PlanetsView/little_ball.png";
                TrackPointBackground.Source = new BitmapImage(new Uri(planetBackground, UriKind.Relative)); ;
                this.TrackPointImage.Visibility = Visibility.Collapsed;
                this.TrackPointIngImage.Visibility = Visibility.Visible;
                Logger.Debug("PlanetVM Begin Loading animation", "StartLoadingAnimation");

                if (loadingBackWork == null || unloadingBackWork == null)
                {
                    Logger.Error("PlanetVM StartLoadingAnimation loadingBackWork is null", "StartLoadingAnimation");
                    return;
                }

                unloadingBackWork.Stop();
                loadingBackWork.Start();
            }
            );



        }


        /// <summary>
        /// Mirrors StartLoadingAnimation: the connecting timer is stopped before the disconnecting
        /// timer starts.
        /// </summary>
        public void StartUnloadingAnimation()
        {

            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate ()
            {

                String planetBackground = "../Resources/drawable/PlanetsView/little_ball.png";
                TrackPointBackground.Source = new BitmapImage(new Uri(planetBackground, UriKind.Relative)); ;
                this.TrackPointImage.Visibility = Visibility.Collapsed;
                this.TrackPointIngImage.Visibility = Visibility.Visible;
                Logger.Debug("PlanetVM Begin unLoading animation", "StartUnloadingAnimation");


                if (loadingBackWork == null || unloadingBackWork == null)
                {
                    Logger.Error("PlanetVM StartUnloadingAnimation loadingBackWork is null", "StartUnloadingAnimation");
                    return;
                }
                loadingBackWork.Stop();
                unloadingBackWork.Start();

            }
            );


        }

        /// <summary>
        /// Stops both frame timers on the dispatcher, hides the animated image and shows the given
        /// device image and background, both as relative URIs.
        /// </summary>
        public void CloseLoadingAnimation(String devImgString,String devBackImgString)
        {
            Logger.Debug("PlanetVM Enter to Close Loading Animation","CloseLoadingAnimation");


            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate ()
            {
                Logger.Debug("PlanetVM Close connect animation","CloseLoadingAnimation");

                // Only the connecting timer is checked here, although both are stopped below.
                if (loadingBackWork == null)
                {
                    Logger.Error("PlanetVM CloseLoadingAnimation loadingBackWork is null", "CloseLoadingAnimation");
                    return;
                }
                loadingBackWork.Stop();
                unloadingBackWork.Stop();
                this.TrackPointImage.Visibility = Visibility.Visible;
                this.TrackPointIngImage.Visibility = Visibility.Collapsed;
                TrackPointImage.Source = new BitmapImage(new Uri(devImgString, UriKind.Relative));
                TrackPointBackground.Source = new BitmapImage(new Uri(devBackImgString, UriKind.Relative));
             
            }
            );

        }


        /// <summary>
        /// Each list holds 60 frames, filled once per instance by InitList.
        /// </summary>
        ObservableCollection<BitmapImage> loadingList;
        ObservableCollection<BitmapImage> unloadingList;

        /// <summary>
        /// Loads frames 1 to 60 for each sequence (the loops stop before 61), in order, so list
        /// position 0 is frame 1.
        /// </summary>
        public void InitList()
        {

            loadingList = new ObservableCollection<BitmapImage>();

            for (int i = 1; i < 61; i++)
            {
                BitmapImage myBitmapImage = new BitmapImage(
                    new Uri(GetLoadingImagePath(i),
                    UriKind.Relative));

                loadingList.Add(myBitmapImage);
            }


            unloadingList = new ObservableCollection<BitmapImage>();

            for (int i = 1; i < 61; i++)
            {
                BitmapImage myBitmapImage = new BitmapImage(
                    new Uri(GetUnloadingImagePath(i),
                    UriKind.Relative));

                unloadingList.Add(myBitmapImage);
            }
        }

        private static string GetLoadingImagePath(int i)
        {


            // The number is appended after a literal "_0" with no padding, so frame 1 becomes
            // "_01" and frame 60 becomes "_060".
            return "../Resources/drawable/PlanetsView/pairing_96/Pairing-96px_0" + i.ToString() + ".png";
        }

        private static string GetUnloadingImagePath(int i)
        {
            return "../Resources/drawable/PlanetsView/unpairing_96/Disconnected-96px_0" + i.ToString() + ".png";
        }

        /// <summary>
        /// 为中心光效设置背景。
        /// </summary>
        /// <param name="showLightEffect"></param>
        public void SetConnectingPlanetsLightBg(bool showLightEffect = false)
        {
            // The ring is looked up by name, so if no element with that name exists or it is not a
            // Border, nothing changes. Calling with no argument hides it.
            if (this.FindName("connectPointLightBackground") is Border ling)
            {
                ling.Visibility = showLightEffect ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        // 初始时设置透明度
        public void SetPlanetLightBgOpacity(double opacity)
        {
            // 显示背景。
            this.SetConnectingPlanetsLightBg(true);
            // Makes the ring visible first and then applies the opacity, so any value given also
            // shows the ring.
            if (this.FindName("connectPointLightBackground") is Border ling)
            {
                ling.Opacity = opacity;
            }
        }

        /// <summary>
        ///  根据摄像头的方向设置背景圆周的光线方向
        /// </summary>
        /// <param name="angle"></param>
        public void SetPlanrtLightAngle(double angle)
        {
            // Subtracts 90 from the given angle, so an input of 90 leaves the ring at 0 and an
            // input of 0 turns it to -90.
            this.connectPointRotate.Angle = angle - 90;
        }

        /// <summary>
        /// Needs the "storyboradEquipmentLightRotate" resource to be a Storyboard whose first child
        /// is a DoubleAnimation; if either is missing, nothing happens and the ring is not shown.
        /// </summary>
        public void SetBeginLightRotate(double angle)
        {
            if (!(this.Resources["storyboradEquipmentLightRotate"] is Storyboard sb))
            {
                return;
            }

            // 顺时针旋转。
            if (!(sb.Children[0] is DoubleAnimation db))
            {
                return;
            }

            // 设置透明度
            this.SetPlanetLightBgOpacity(1);
            // Each call rewrites the animation to run from 0 to -360 over 180 seconds before
            // starting it, whatever values the resource held.
            db.From = 0;
            db.To = db.From - 360;
            db.Duration = TimeSpan.FromSeconds(180);
            sb.Begin();
        }

        /// <summary>
        /// Stops only that storyboard; the ring's visibility and opacity are left as they were.
        /// </summary>
        public void SetEndLightRotate()
        {
            if (!(this.Resources["storyboradEquipmentLightRotate"] is Storyboard sb))
            {
                return;
            }

            sb.Stop();
        }


        /// <summary>
        /// 传入结束的角度；给虚拟相机连接的卫星小图标中间蓝色圈圈设置顺时针旋转的动画
        /// </summary>
        /// <param name="endAngle"></param>
        public void BeginLightRotateAnimation(double endAngle)
        {
            // 显示背景。
            this.SetConnectingPlanetsLightBg(true);
            // These two lines show the ring again at full opacity directly, on top of the named
            // lookup above.
            this.connectPointLightBackground.Visibility = System.Windows.Visibility.Visible;
            this.connectPointLightBackground.Opacity = 1;
            // A new storyboard is built on each call; for example, an endAngle of 45 turns the
            // ring from 0 to -45 over one second.
            DoubleAnimation doubleAnimation = new DoubleAnimation();

            doubleAnimation.From = 0;

            doubleAnimation.To = 0 - endAngle;
            doubleAnimation.Duration = TimeSpan.FromSeconds(1);
            Storyboard storyBoard = new Storyboard();
            storyBoard.Children.Add(doubleAnimation);
            Storyboard.SetTarget(doubleAnimation, this.connectPointLightBackground);

            // Targets the third transform (index 2) of the ring's RenderTransform, so the ring
            // needs a TransformGroup with a RotateTransform at that position.
            PropertyPath propertyPath = new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(RotateTransform.Angle)");

            Storyboard.SetTargetProperty(doubleAnimation, propertyPath);
            storyBoard.Begin();
        }

    }
}
