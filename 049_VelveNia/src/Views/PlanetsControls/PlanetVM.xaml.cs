/*
 * A WPF control that draws one managed device as a planet on the planet view. Its constructor
 * wraps the device in a SuperDevInfo and hands it this control's status and name handlers. Each
 * status transition then becomes one of three visual results: a looping pairing frame sequence, a
 * looping disconnect frame sequence, or a still device image over a background. Two
 * DispatcherTimers step through 60 preloaded frames each. Starting one timer stops the other, and
 * closing stops both, with the UI work queued on the dispatcher at Send priority. Other methods
 * show, fade and rotate a light-effect border behind the planet.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using SolvaZaClientW;
using VelveNia.Core;
using VelveNia.Extension;
using VelveNia.Utils;
using BelvaRel.Util;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using VelveNia.Modules.SuperDevice.ViewModel;
using VelveNia.Modules.SuperDevice;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    ///     PlanetVM.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetVM : UserControl
    {
        /// <summary>
        /// 播放器搜索和漏网搜索半径集
        /// </summary>
        private static readonly List<double> PlantTrackRadius = new List<double> {134, 152, 170};

        // 星球动效用List
        private ObservableCollection<BitmapImage> loadingList; 
        private ObservableCollection<BitmapImage> unloadingList;//星球卸载动效动态图集合 
    /// <summary>
    /// Gets no Tick handler or interval until the constructor runs; after that, each 15 ms tick
    /// shows the next frame of loadingList in TrackPointIngImage.
    /// </summary>
    public DispatcherTimer loadingBackWork = new DispatcherTimer();//动画定时器
        /// <summary>
        /// Counterpart of loadingBackWork for unloadingList, also set to 15 ms by the constructor.
        /// </summary>
        public DispatcherTimer unloadingBackWork = new DispatcherTimer();

        /// <summary>
        /// 轨道半径
        /// </summary>
        public double trackRadius = PlantTrackRadius[new Random().Next(0, PlantTrackRadius.Count - 1)];

        /// <summary>
        /// Index of the next loadingList frame. It is not reset when the timer starts again, so a
        /// restarted loop resumes at the frame where it stopped.
        /// </summary>
        private int index;
        /// <summary>
        /// Index of the next unloadingList frame, kept across stops and starts the same way as
        /// index.
        /// </summary>
        private int unIndex;
        /// <summary>
        /// 公转半径
        /// </summary>
        public double Radius { get; set; }

        ///<summary>
        ///动画圈重半径
        ///</summary>
        public const double CoordinationRadius = 61d;
     

        /// <summary>
        /// 正在旋转
        /// </summary>
        public bool IsRevolving { get; set; }

        /// <summary>
        /// 是否处于过渡状态
        /// </summary>
        public bool StatusIsIng { get; set; }

        /// <summary>
        /// 星球当前角度
        /// </summary>
        public double PlantCurrentAngle { get; set; }

        /// <summary>
        /// 星球目标角度
        /// </summary>
        public double PlantPursueAngle { get; set; }

        /// <summary>
        /// 当前公转Story
        /// </summary>
        public Storyboard CurrentRevolveStory { get; set; }

        /// <summary>
        /// 鼠标按下代理
        /// </summary>
        public Delegate MouseButtonDownDelegate { get; set; }

        /// <summary>
        /// 鼠标移动代理
        /// </summary>
        public Delegate MouseMoveDelegate { get; set; }

        /// <summary>
        /// 鼠标松开代理
        /// </summary>
        public Delegate MouseButtonUpDelegate { get; set; }

        ///设备
        public SuperDevInfo superDevInfo;

        ///是否播放音效
        public bool isPlaySound = false;

        /// <summary>
        /// 是否正在获取添加窗修改中
        /// </summary>
        public bool IsModifying { get; set; }

        /// <summary>
        /// 是否正在捕获特定星球
        /// </summary>
        public bool IsPursuing { get; set; }

        /// <summary>
        /// 是否正在飞离打开或连接状态
        /// </summary>
        public bool IsOffConnecting { get; set; }

        /// <summary>
        /// 是否正在界外
        /// </summary>
        public bool IsOutSiding { get; set; }

        /// <summary>
        /// 是否正被吸入
        /// </summary>
        public bool IsAttracting { get; set; }

        /// <summary>
        /// 是否已加载
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// 正在拖拽
        /// </summary>
        public bool IsDragging { get; set; }

        /// <summary>
        /// 正在回归
        /// </summary>
        public bool IsBackCentering { get; set; }

        ///设备状态改变
        public void OnDevStatusChanged(string devId, DeviceStateW devConnStateW, AnimationTrend trend)
        {
            // Status callbacks are filtered by device id, so a null or foreign id is logged and
            // ignored. The log prints this planet's own id, not the incoming one.
            if (devId == null || devId != superDevInfo.DevId)
            {
                Logger.Debug("PlanetsVM OnDevStatusChanged devId:" + superDevInfo.DevId + " this devId is not belong to PlanetsVM", "OnDevStatusChanged");
                return;
            }
            Logger.Debug("PlanetsVM start trend is : " + trend.ToString(), "OnDevStatusChanged");
            // An ERROR trend stops here, so neither the animation nor the settings popup sees it.
            if (trend == AnimationTrend.ERROR)
            {
                Logger.Error("PlanetsVM OnDevStatusChanged trend is Error", "OnDevStatusChanged");
                return;
            }
            // The planet's own animation is queued first; only then is the settings popup
            // singleton told about the same device and trend.
            LoadTrendAnimation(trend);
            //设备状态改变通知星球设置弹窗
            PlanetsSetVM.GetInstance().DevStatusChanged(superDevInfo.DevId, trend);
        }

        ///设备名称改变
        public void OnDevNameChanged(string devId, string devNewName)
        {
            if (devId == null || devId != superDevInfo.DevId)
            {
                Logger.Debug("PlanetsVM DevName Changed devId:" + superDevInfo.DevId + " this devId is not belong to PlanetsVM", "OnDevNameChanged");
                return;
            }
            // The text and the tooltip both carry the full new name, so a name cut off in the
            // label can still be read on hover.
            DevNameText.Text = devNewName;
            DevNameText.ToolTip = devNewName;
            NoticeFormChangeRightText(devNewName);
        }

        private void NoticeFormChangeRightText(string devName)
        {
            // Builds a message that carries this planet and the new name under UPDATE_RIGHT_TEXT,
            // then publishes it on PlanetsVMEvent through the shared event aggregator.
            ControlPlanetsView controlPlanets = new ControlPlanetsView();
            controlPlanets.controlViewCommand = ControlViewCommand.UPDATE_RIGHT_TEXT;
            controlPlanets.planetVM = this;
            controlPlanets.tipText = devName;
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator
                .GetEvent<PlanetsVMEvent>().Publish(controlPlanets);
        }

        ///加载动画过渡
        private void LoadTrendAnimation(AnimationTrend trend)
        {       
            Logger.Debug("PlanetVM LoadTrendAnimation trend:" + trend, "LoadTrendAnimation");
            // Transitions into CONNECTING or ENABLING, and CONNECTING_TO_CONNECTED, start the
            // loading loop (true, true). Those into DISCONNECTING or DISABLING start the unloading
            // loop (true, false). The handled ones into DISCONNECTED, and the other handled ones
            // into CONNECTED, show the still image with the name (false, true). Those into ENABLED
            // show the alternate image on the centre-ball background (false, false).
            switch (trend)
            {                      
                case AnimationTrend.DISCONNECTED_TO_CONNECTING:
                    ChangePlanetAnimation(true, true);
                    break;
                case AnimationTrend.DISCONNECTED_TO_CONNCETED:
                    ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.DISCONNECTED_TO_ENABLED:
                    ChangePlanetAnimation(false, false);
                    break;
                case AnimationTrend.DISCONNECTED_TO_ENABLING:
                    ChangePlanetAnimation(true, true);
                    break;
                case AnimationTrend.DISCONNECTING_TO_DISCONNECTED:
                    ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.CONNECTING_TO_CONNECTED:
                    ChangePlanetAnimation(true, true);
                    break;
                case AnimationTrend.CONNECTED_TO_DISCONNECTED:
                    ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.CONNECTED_TO_ENABLED:
                    ChangePlanetAnimation(false, false);
                    break;
                case AnimationTrend.CONNECTED_TO_ENABLING:
                    ChangePlanetAnimation(true, true);
                    break;
                case AnimationTrend.CONNECTED_TO_DISCONNECTING:
                    ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.ENABLING_TO_DISCONNECTED:
                    ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.ENABLING_TO_DISCONNECTING:
                    ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.ENABLING_TO_CONNECTED:
                    ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.ENABLING_TO_ENABLED:
                    ChangePlanetAnimation(false, false);
                    break;
                case AnimationTrend.ENABLED_TO_DISCONNECTING:
                    ChangePlanetAnimation(true, false);
                    break;                   
                case AnimationTrend.ENABLED_TO_DISABLING:
                    ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.DISABLING_TO_DISCONNECTED:
                    ChangePlanetAnimation(false, true);
                    break;
                case AnimationTrend.DISABLING_TO_DISCONNECTING:
                    ChangePlanetAnimation(true, false);
                    break;
                case AnimationTrend.DISABLING_TO_CONNECTED:
                    ChangePlanetAnimation(false, true);
                    break;
                // These three transitions leave the current visuals exactly as they are and log
                // nothing.
                case AnimationTrend.CONNECTING_TO_DISCONNECTED:
                case AnimationTrend.ENABLED_TO_DISCONNECTED:
                case AnimationTrend.ENABLED_TO_CONNECTED:
                    break;
                // Any other value, including one not listed above, only logs; the planet keeps its
                // current visuals.
                default:
                    Logger.Error("PlanetVM LoadTrendAnimation trend is ERROR", "LoadTrendAnimation");
                    break;
            }
        }

        ///开放(关闭)设备名字标签
        public void ChangeDevNameText(System.Windows.Visibility visibility)
        {
            DevNameText.Visibility = visibility;
        }

        /// <summary>
        /// isOpen picks a looping frame animation (true) or a still image (false). animationChoose
        /// then picks loading over unloading, or the normal still image over the alternate one.
        /// </summary>
        public void ChangePlanetAnimation(bool isOpen, bool animationChoose)
        {
            Logger.Debug("PlanetVM isStart:" + isOpen.ToString() + " animationChoose:" + animationChoose.ToString(), "ChangePlanetAnimation");
            // The name is hidden here at once, and again inside the queued Start call.
            if (isOpen)
            {
                DevNameText.Visibility = Visibility.Hidden;
                if (animationChoose)
                {
                    StartLoadingAnimation();//载入动效加载                   
                }
                else
                {
                    StartUnloadingAnimation();//载入卸载动效
                }
            }
            else
            {
                // The default still look is the around background with ChangePicture(type, false);
                // this is the (false, true) case.
                string devBackImage = "/Modules/SuperDevice/Resources/drawable/PlanetsView/around@1.5x.png";
                string imgString = superDevInfo.ChangePicture(superDevInfo.DeviceType, false);
                // For (false, false) the image path is computed again with ChangePicture(type,
                // true), and the background becomes the centre ball with the name hidden.
                if (!animationChoose)
                {
                    //完成输入断开连接动作
                    DevNameText.Visibility = Visibility.Hidden;
                    imgString = superDevInfo.ChangePicture(superDevInfo.DeviceType, true);
                    devBackImage = "/Modules/SuperDevice/Resources/drawable/PlanetsView/Centerball@1.5x.png";
                }
                else
                {
                   DevNameText.Visibility = Visibility.Visible;
                }
                // Stops both frame timers and applies both image paths on the dispatcher, after
                // any Start call queued earlier.
                CloseLoadingAnimation(imgString, devBackImage);                
            }
        }

        /// <summary>
        /// 星球Vm构造函数
        /// </summary>
        /// <param name="isTrust">是否受信任</param>
        /// <param name="mdcDevice">托管设备</param>
        public PlanetVM(bool isTrust, MdcDeviceW mdcDevice)
        {
            // A null device returns before InitializeComponent. The control then has no child
            // elements, no timer handlers and no superDevInfo.
            if (mdcDevice == null)
            {
                Logger.Error("PlanetVM create is fail", ".ctor");
                return;
            }
            // Must run before InitList and before any access to DevNameText or the TrackPoint
            // images, because it builds those named elements.
            InitializeComponent();
            //星球动效部分
            InitList();
            //重写星球动画的动画定时器和函数
            loadingBackWork.Interval = new TimeSpan(0, 0, 0, 0, 15);
            // With 60 frames at 15 ms, one pass takes 60 drawing ticks plus one reset tick, about
            // 915 ms, and repeats until the timer stops.
            loadingBackWork.Tick += CompositionTargetRendering;
            unloadingBackWork.Interval = new TimeSpan(0, 0, 0, 0, 15);
            unloadingBackWork.Tick += UnLoadingAnimationRendering;

            // The device info gets a back-reference to this control, and its state and name
            // callback fields are set to this control's handlers.
            superDevInfo = new SuperDevInfo(isTrust, mdcDevice);
            superDevInfo.SetParent(this);
            superDevInfo.ChangePicture(superDevInfo.DeviceType);
            superDevInfo.devStateChangedEvent = this.OnDevStatusChanged;
            superDevInfo.devNameChangedEvent = this.OnDevNameChanged;
            // The revolution radius starts at 0.
            Radius = 0d;

            DevNameText.Visibility = Visibility.Visible;
            DevNameText.Text = superDevInfo.DeviceName;
            DevNameText.ToolTip = superDevInfo.DeviceName;

            // The first look matches the (false, true) still state: device image on the around
            // background with the name visible. The image path comes from the one-argument
            // ChangePicture overload.
            string backImage = "/Modules/SuperDevice/Resources/drawable/PlanetsView/around@1.5x.png"; //添加一个待连接背景（换回大房子灰色）
            string imgString = superDevInfo.ChangePicture(superDevInfo.DeviceType);
            // Only one of the two image elements shows at a time. The still image is shown now,
            // and the frame image stays collapsed until a loop starts.
            TrackPointImage.Visibility = Visibility.Visible;
            TrackPointIngImage.Visibility = Visibility.Collapsed;
            TrackPointImage.Source = new BitmapImage(
                    new Uri(imgString, UriKind.Relative));
            TrackPointBackground.Source = new BitmapImage(
                    new Uri(backImage, UriKind.Relative));
        }

        /// <summary>
        /// 动态壁纸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CompositionTargetRendering(object sender, EventArgs e)
        {
            // Once index reaches Count (60), one tick only resets it to 0 without drawing, so the
            // last frame stays one tick longer. An empty list would just keep resetting and show
            // nothing.
            if (index < loadingList.Count)
            {
                TrackPointIngImage.Source = loadingList[index];
                index++;
            }
            else
            {
                index = 0;
            }
        }

        /// <summary>
        /// 动态壁纸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnLoadingAnimationRendering(object sender, EventArgs e)
        {
            // Same reset-and-wrap rule as the loading loop, applied to unloadingList.
            if (unIndex < unloadingList.Count)
            {
                TrackPointIngImage.Source = unloadingList[unIndex];
                unIndex++;
            }
            else
            {
                unIndex = 0;
            }
        }

        /// <summary>
        /// 再第一次进入到星球空间时候，星球不会跑动，当设备状态变成了Connecting的时候，开始播放分离效果。
        /// </summary>
        /// <returns></returns>
        public void StartLoadingAnimation()
        {
            // BeginInvoke returns at once and runs the body on the UI thread at the highest
            // priority. Callers on any thread can therefore use it, but the visuals change only
            // later.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
            {
                DevNameText.Visibility = Visibility.Hidden;
                string backImage = "/Modules/SuperDevice/Resources/drawable/PlanetsView/around@1.5x.png";
                TrackPointBackground.Source = new BitmapImage(
                new Uri(backImage, UriKind.Relative));
                TrackPointImage.Visibility = Visibility.Collapsed;
                TrackPointIngImage.Visibility = Visibility.Visible;
                Logger.Debug("PlanetVM Begin Loading animation", "StartLoadingAnimation");
                if (loadingBackWork == null || unloadingBackWork == null)
                {
                    Logger.Error("PlanetVM StartLoadingAnimation loadingBackWork is null", "StartLoadingAnimation");
                    return;
                }
                // The other timer is stopped first, so only one sequence writes to
                // TrackPointIngImage.
                unloadingBackWork.Stop();
                loadingBackWork.Start();
            });
        }

        public void StartUnloadingAnimation()
        {
            // Mirrors StartLoadingAnimation with the two timers' roles swapped.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate ()
            {
                DevNameText.Visibility = Visibility.Hidden;
                string backImage = "/Modules/SuperDevice/Resources/drawable/PlanetsView/around@1.5x.png";
                TrackPointBackground.Source = new BitmapImage(
                new Uri(backImage, UriKind.Relative));
                TrackPointImage.Visibility = Visibility.Collapsed;
                TrackPointIngImage.Visibility = Visibility.Visible;
                Logger.Debug("PlanetVM Begin unLoading animation", "StartUnloadingAnimation");
                if (loadingBackWork == null || unloadingBackWork == null)
                {
                    Logger.Error("PlanetVM StartUnloadingAnimation loadingBackWork is null", "StartUnloadingAnimation");
                    return;
                }
                loadingBackWork.Stop();
                unloadingBackWork.Start();
            });
        }

        /// <summary>
        /// 添加连接状态结束时候，该方法结束正在播放的方法。
        /// </summary>
        /// <returns></returns>
        public void CloseLoadingAnimation(string devImgString, string devBackImgString)
        {
            Logger.Debug("PlanetVM Enter to Close Loading Animation", "CloseLoadingAnimation");
            // The dispatcher runs items of equal priority in order, so this close comes after any
            // pending Start call and its still image wins.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart)delegate()
            {
                Logger.Debug("PlanetVM Close connect animation", "CloseLoadingAnimation");
                if (loadingBackWork == null)
                {
                    Logger.Error("PlanetVM CloseLoadingAnimation loadingBackWork is null", "CloseLoadingAnimation");
                    return;
                }
                // Stopping both timers leaves index and unIndex where they were.
                loadingBackWork.Stop();
                unloadingBackWork.Stop();
                // Swaps back to the still image element and hides the frame element.
                TrackPointImage.Visibility = Visibility.Visible;
                TrackPointIngImage.Visibility = Visibility.Collapsed;
                TrackPointImage.Source = new BitmapImage(
                new Uri(devImgString, UriKind.Relative));
                TrackPointBackground.Source = new BitmapImage(
                new Uri(devBackImgString, UriKind.Relative));
            });
        }

        public void InitList()
        {
            loadingList = new ObservableCollection<BitmapImage>();
            // Loads frames 1 to 60 of each sequence up front for every planet, so ticks only swap
            // already created bitmaps.
            for (int i = 1; i < 61; i++)
            {
                string path = GetLoadingImagePath(i);
                // The path is absolute because it is built from the application base directory, so
                // the Uri needs no UriKind.
                var image = new BitmapImage(new Uri(path));
                loadingList.Add(image);
            }
            unloadingList = new ObservableCollection<BitmapImage>();
            for (int i = 1; i < 61; i++)
            {
                string path = GetUnloadingImagePath(i);
                var image = new BitmapImage(new Uri(path));
                unloadingList.Add(image);
            }
        }

        private static string GetLoadingImagePath(int i)
        {
            // The number is added after a fixed "_0" with no padding, so i = 7 gives
            // "Pairing-96px_07.png" and i = 42 gives "Pairing-96px_042.png".
            return AppDomain.CurrentDomain.BaseDirectory +
                   "/res/drawable/solvaza/pairing-96/Pairing-96px_0" + i
                   + ".png";
        }

        private static string GetUnloadingImagePath(int i)
        {
            // Same naming rule for the disconnect frames, for example i = 15 gives
            // "Disconnected-96px_015.png".
            return AppDomain.CurrentDomain.BaseDirectory +
                   "/res/drawable/solvaza/unpairing-96/Disconnected-96px_0" + i
                   + ".png";
        }

        /// <summary>
        /// 打开行星背景队列光效
        /// </summary>
        public void SetConnectingPlanetsLightBg(bool showLightEffect = false)
        {
            // The element is looked up by name and changed only if it is a Border; otherwise the
            // call does nothing. With the default argument it hides the border.
            if (FindName("connectPointLightBackground") is Border lightBg)
            {
                lightBg.Visibility = showLightEffect ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置行星背景队列光效透明度
        /// </summary>
        /// <param name="opacity">透明度,合法输入为：0-1</param>
        public void SetPlanetLightBgOpacity(double opacity)
        {
            // Makes the border visible first, so any opacity set here can be seen; the value
            // itself is passed through unchecked.
            SetConnectingPlanetsLightBg(true);
            if (FindName("connectPointLightBackground") is Border lightBg)
            {
                lightBg.Opacity = opacity;
            }
        }

        /// <summary>
        /// 设置行星背景队列光效位置
        /// </summary>
        public void SetPlanrtLightAngle(double angle)
        {
            // Shifts by a quarter turn, so an input of 90 gives a rotation of 0 and an input of 0
            // gives -90.
            connectPointRotate.Angle = angle - 90;
        }

#pragma warning disable 100
        /// <summary>
        /// 临时实现设备连接闪耀效果,开启动画
        /// </summary>
        /// <param name="angle">大圈位置旋转角度，无偏移角度; 小圈 71 </param>
        public void SetBeginLightRotate(double angle)
        {
            #region 光效闪耀光点旋转入口

            // A missing resource or a wrong type makes the method return without any effect.
            if (!(Resources["storyboradEquipmentLightRotate"] is Storyboard storyBoard))
            {
                return;
            }

            // The storyboard's first child must be a DoubleAnimation; otherwise nothing starts.
            if (!(storyBoard.Children[0] is DoubleAnimation rotateAnimation))
            {
                return;
            }

            //行星队列光效全亮度
            SetPlanetLightBgOpacity(1);
            // Runs from 0 to -360, one full anticlockwise turn in 180 seconds, or 2 degrees per
            // second.
            rotateAnimation.From = 0;
            rotateAnimation.To = rotateAnimation.From - 360;
            rotateAnimation.Duration = TimeSpan.FromSeconds(180);
            storyBoard.Begin();

            #endregion
        }

        /// <summary>
        /// 光效闪耀光点旋转出口
        /// </summary>
        public void SetEndLightRotate()
        {
            // Does nothing if the resource is missing.
            if (Resources["storyboradEquipmentLightRotate"] is Storyboard storyBoard)
            {
                storyBoard.Stop();
            }
        }
#pragma warning restore 100
        /// <summary>
        /// 代码驱动旋转动画
        /// </summary>
        /// <param name="endAngle"></param>
        public void BeginLightRotateAnimation(double endAngle)
        {
            // 显示状态
            SetConnectingPlanetsLightBg(true);
            // Visibility and full opacity are also set directly here, so the border shows even if
            // the name lookup above did not find a Border.
            connectPointLightBackground.Visibility = Visibility.Visible;
            connectPointLightBackground.Opacity = 1;
            // 实例化动画对象
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0;
            // The angle is negated, so endAngle 90 animates from 0 to -90, a quarter turn
            // anticlockwise in one second.
            animation.To = 0 - endAngle;
            animation.Duration = TimeSpan.FromSeconds(1);
            // 设置动画对象
            Storyboard.SetTarget(animation, connectPointLightBackground);
            // 设置属性
            Storyboard.SetTargetProperty(animation,
                new PropertyPath(
                    @"(UIElement.RenderTransform).(TransformGroup.Children)[2].(RotateTransform.Angle)"));
            // Each call builds a new one-child storyboard. The path only resolves if the border's
            // RenderTransform is a TransformGroup with a RotateTransform at position 2. With the
            // default fill behaviour, the border keeps the final angle after the second ends.
            Storyboard brightnessAnimation = new Storyboard();
            brightnessAnimation.Children.Add(animation);
            brightnessAnimation.Begin();
        }
    }
}
