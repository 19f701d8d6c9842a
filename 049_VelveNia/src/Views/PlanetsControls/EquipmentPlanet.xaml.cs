/*
 * A WPF user control that draws one device as a planet: an icon chosen by device type, a
 * background ring, a name label and a 60-frame pairing spinner. Changes to the feature state or
 * connection status choose between three looks: the idle icon with its name, the running spinner,
 * or the connected icon on a center ball. StartConnectingAnimation and CloseLoadingAnimation first
 * invoke the syncUpdateRightText delegate on the caller's thread, then queue their visual changes
 * on the UI dispatcher. A 15 ms DispatcherTimer drives the spinner by stepping through bmList,
 * which the constructor fills before anything can start the timer. Separate methods show, fade and
 * rotate a light border around the planet.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using HwMdcClientW;
using System;
using System.Threading;
using System.Windows.Threading;
using VelveNia.Utils;

using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;


namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// EquipmentPlanet.xaml 的交互逻辑
    /// </summary>
    public partial class EquipmentPlanet : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// Defaults to "text"; each change is copied into the DevNameText block, while the tooltip
        /// is set only once in the constructor.
        /// </summary>
        public static readonly DependencyProperty DevNameProperty = DependencyProperty.Register(
            "DevName", typeof(string), typeof(EquipmentPlanet), new PropertyMetadata("text", OnDevNameChangedCallback));

        public string DevName
        {
            get { return (string)GetValue(DevNameProperty); }
            set { SetValue(DevNameProperty, value); }
        }

        private static void OnDevNameChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                (d as EquipmentPlanet).OnDevNameChanged((string)e.NewValue);
            }
        }
        private void OnDevNameChanged(string text)
        {

            this.DevNameText.Text = text;
        }

        /// <summary>
        /// Defaults to DEV_PHONE; a change swaps the static icon for the matching image of the new
        /// type.
        /// </summary>
        public static readonly DependencyProperty DevFeatureTypeProperty = DependencyProperty.Register(
            "DevFeatureType", typeof(DevFeatureW), typeof(EquipmentPlanet), new PropertyMetadata(DevFeatureW.DEV_PHONE, OnDevFeatureTypeChangedCallback));

        public DevFeatureW DevFeatureType
        {
            get { return (DevFeatureW)GetValue(DevFeatureTypeProperty); }
            set { SetValue(DevFeatureTypeProperty, value); }
        }

        private static void OnDevFeatureTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                (d as EquipmentPlanet).OnDevFeatureTypeChanged((DevFeatureW)e.NewValue);
            }
        }
        private void OnDevFeatureTypeChanged(DevFeatureW feature)
        {
            // Reads the property rather than the parameter, which inside the callback hold the
            // same new value; false always picks the unconnected icon, whatever the current state.
            string newPicPath = this.ChangePicture(DevFeatureType, false);
            TrackPointImage.Source = new BitmapImage(new Uri(newPicPath, UriKind.Relative));
        }

        /// <summary>
        /// Defaults to StateInvalid, which OnFeatureStateWChanged treats like Disconnected.
        /// </summary>
        public static readonly DependencyProperty FeatureStateProperty = DependencyProperty.Register(
            "FeatureState", typeof(FeatureStateW), typeof(EquipmentPlanet), new PropertyMetadata(FeatureStateW.StateInvalid, OnFeatureStateWChangedCallback));

        public FeatureStateW FeatureState
        {
            get { return (FeatureStateW)GetValue(FeatureStateProperty); }
            set { SetValue(FeatureStateProperty, value); }
        }

        private static void OnFeatureStateWChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                (d as EquipmentPlanet).OnFeatureStateWChanged((FeatureStateW)e.NewValue);
            }
        }

        /// <summary>
        /// Maps feature states to three looks: Invalid or Disconnected show the name, the ring
        /// background and the plain icon; Connecting or Disconnecting hide the name and run the
        /// spinner; Aborting or Connected hide the name and show the center ball with the lit icon.
        /// Any other state changes nothing.
        /// </summary>
        private void OnFeatureStateWChanged(FeatureStateW featureState)
        {
            Logger.Debug("Enter OnFeatureStateWChanged call back on equipment plant, feature is : " + featureState, "OnFeatureStateWChanged");

            if (featureState == FeatureStateW.StateInvalid || featureState == FeatureStateW.StateDisconnected)
            {
                this.DevNameText.Visibility = Visibility.Visible;
                string devBackImg = "/Resources/drawable/PlanetsConnect/around@1.5x.png";
                string devImg = ChangePicture(DevFeatureType, false);
                CloseLoadingAnimation(devImg, devBackImg);

                return;
            }

            if (featureState == FeatureStateW.StateDisconnecting || featureState == FeatureStateW.StateConnecting)
            {
                this.DevNameText.Visibility = Visibility.Hidden;
                this.StartConnectingAnimation();
                return;
            }

            if (featureState == FeatureStateW.StateAborting || featureState == FeatureStateW.StateConnected)
            {
                this.DevNameText.Visibility = Visibility.Hidden;
                string devBackImg = "/Resources/drawable/PlanetsConnect/Centerball@1.5x.png";
                string devImg = ChangePicture(DevFeatureType, true);
                CloseLoadingAnimation(devImg, devBackImg);
                return;
            }
        }

        /// <summary>
        /// Defaults to the enum's zero value, whichever member that is.
        /// </summary>
        public static readonly DependencyProperty ConnectStatusProperty = DependencyProperty.Register(
            "ConnectStatus", typeof(DevConnStateW), typeof(EquipmentPlanet), new PropertyMetadata(default(DevConnStateW), OnConnectStatusChangedCallback));

        public DevConnStateW ConnectStatus
        {
            get { return (DevConnStateW)GetValue(ConnectStatusProperty); }
            set { SetValue(ConnectStatusProperty, value); }
        }
        private static void OnConnectStatusChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                (d as EquipmentPlanet).OnConnectStatusChanged((DevConnStateW)e.NewValue);
            }
        }

        /// <summary>
        /// Follows the feature-state handler with only two groups: Disconnected or Rejected return
        /// to the idle look, Connected or Streaming start the spinner; any other status leaves the
        /// visuals as they are.
        /// </summary>
        private void OnConnectStatusChanged(DevConnStateW devConnStateW)
        {
            Logger.Debug("Enter Equipment plant connect status change, it current status is : " + devConnStateW, "OnConnectStatusChanged");
            if (devConnStateW == DevConnStateW.DevStateDisconnected || devConnStateW == DevConnStateW.DevStateRejected)
            {
                this.DevNameText.Visibility = Visibility.Visible;
                string devBackImg = "/Resources/drawable/PlanetsConnect/around@1.5x.png";
                string devImg = ChangePicture(DevFeatureType, false);
                CloseLoadingAnimation(devImg, devBackImg);
                return;
            }

            if (devConnStateW == DevConnStateW.DevStateConnected || devConnStateW == DevConnStateW.DevStateStreaming)
            {
                this.DevNameText.Visibility = Visibility.Hidden;
                this.StartConnectingAnimation();
            }
        }

        /// <summary>
        /// Sets the label's visibility directly, apart from the state handlers.
        /// </summary>
        public void ChangeDevNameText(Visibility visibility)
        {
            this.DevNameText.Visibility = visibility;
        }

        /// <summary>
        /// true hides the name and starts the spinner; false stops it and restores the look that
        /// matches the current FeatureState.
        /// </summary>
        public void ChangePlantAnimation(bool isStart)
        {
            if (isStart)
            {
                this.DevNameText.Visibility = Visibility.Hidden;
                this.StartConnectingAnimation();
            }
            else
            {
                string devBackImg = "/Resources/drawable/PlanetsConnect/around@1.5x.png";
                // The icon is the unconnected variant in both branches; only the background and
                // the label's visibility depend on the state.
                string devImg = ChangePicture(DevFeatureType, false);
                if (this.FeatureState == FeatureStateW.StateAborting || this.FeatureState == FeatureStateW.StateConnected)
                {
                    this.DevNameText.Visibility = Visibility.Hidden;
                    devBackImg = "/Resources/drawable/PlanetsConnect/Centerball@1.5x.png";
                }
                else
                {
                    this.DevNameText.Visibility = Visibility.Visible;
                }
                CloseLoadingAnimation(devImg, devBackImg);
            }

            return;
        }

        /// <summary>
        /// Maps a device type to a relative resource path, with connectStatus choosing the lit
        /// variant; any type other than pad, phone or monitor yields an empty string, which callers
        /// pass straight to a Uri.
        /// </summary>
        private string ChangePicture(DevFeatureW devFeatureType, bool connectStatus)
        {
            if (connectStatus)
            {
                switch (devFeatureType)
                {
                    case DevFeatureW.DEV_PAD:
                        return "/Resources/drawable/PlanetsConnect/ic_pad_on@1.5x.png";
                    case DevFeatureW.DEV_PHONE:
                        return "/Resources/drawable/PlanetsConnect/ic_phone_on@1.5x.png";
                    case DevFeatureW.DEV_MONITOR:
                        return "/Resources/drawable/PlanetsConnect/ic_monitor_on@1.5x.png";
                    default:
                        return "";
                }
            }
            else
            {
                switch (devFeatureType)
                {
                    case DevFeatureW.DEV_PAD:
                        return "/Resources/drawable/PlanetsConnect/ic_pad@1.5x.png";
                    case DevFeatureW.DEV_PHONE:
                        return "/Resources/drawable/PlanetsConnect/ic_phone@1.5x.png";
                    case DevFeatureW.DEV_MONITOR:
                        return "/Resources/drawable/PlanetsConnect/ic_monitor@1.5x.png";
                    default:
                        return "";
                }
            }

        }
        /// <summary>
        /// Public, and both animation methods check it for null before use.
        /// </summary>
        public DispatcherTimer backwork = new DispatcherTimer();
        #endregion
        /// <summary>
        /// Order matters: InitializeComponent creates the named elements that the property
        /// callbacks write to, and InitList fills bmList before the Tick handler can read it.
        /// </summary>
        public EquipmentPlanet(string devName, DevFeatureW devFeatureType, string devId)
        {
            InitializeComponent();
            InitList();
            // 15 ms per tick; 60 frames plus one wrap tick make one cycle of about 915 ms, subject
            // to dispatcher timing.
            backwork.Interval = new TimeSpan(0, 0, 0, 0, 15);
            backwork.Tick += CompositionTargetRendering;
            // WPF runs property callbacks only when the value changes, so passing the defaults
            // DEV_PHONE or "text" updates nothing through them here.
            this.DevFeatureType = devFeatureType;
            this.DevName = devName;
            DevNameText.ToolTip = devName;
        }

        private bool isRendering = false;
        private bool backworkControl = false;
        public SyncUpdateRightText syncUpdateRightText;
        private ObservableCollection<BitmapImage> bmList;
        private int index = 0;

        /// <summary>
        /// Each tick shows the frame at index and moves on; the tick that finds index equal to
        /// Count only resets it and shows nothing new. With 60 frames, ticks 1 to 60 show frames 0
        /// to 59 and tick 61 wraps.
        /// </summary>
        private void CompositionTargetRendering(object sender, EventArgs e)
        {
            if (this.index < this.bmList.Count)
            {
                TrackPointIngImage.Source = this.bmList[this.index];
                this.index++;
            }
            else
            {
                this.index = 0;
            }
        }

        /// <summary>
        /// The delegate runs at once on the calling thread, while the UI work is only queued and
        /// runs later on the dispatcher thread, so callers need not be on the UI thread.
        /// </summary>
        public void StartConnectingAnimation()
        {
            if(syncUpdateRightText != null)
            {
                syncUpdateRightText.Invoke(true);
            }

            // Send is the highest dispatcher priority, so this runs ahead of other queued work.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(() =>
            {
                string devBackImg = "/Resources/drawable/PlanetsConnect/around@1.5x.png";
                TrackPointBackground.Source = new BitmapImage(new Uri(devBackImg, UriKind.Relative));
                // Hides the static icon and shows the frame image; CloseLoadingAnimation swaps
                // them back.
                TrackPointImage.Visibility = Visibility.Collapsed;
                TrackPointIngImage.Visibility = Visibility.Visible;
                Logger.Debug("Begin connect animation", "StartConnectingAnimation");
                backworkControl = true;
                isRendering = true;
                if (backwork != null)
                {
                    backwork.Start();
                }
                else
                { Logger.Error("Planets StartConnectingAnimation backwork is null", "StartConnectingAnimation"); }
            }));
        }

        /// <summary>
        /// Callers supply both image paths, so each caller decides between the idle and the
        /// connected look.
        /// </summary>
        public void CloseLoadingAnimation(string devImgString, string devBackImgString)
        {
            Logger.Debug("Enter to Close Loading Animation", "CloseLoadingAnimation");

            // 更新底标
            if(syncUpdateRightText != null)
            {
                syncUpdateRightText.Invoke(false);
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new ThreadStart(() =>
            {
                Logger.Debug("Close connect animation", "CloseLoadingAnimation");
                if (backwork !=null)
                {
                    // Stopping leaves index where it was, so the next start resumes mid-cycle.
                    backwork.Stop();

                    TrackPointImage.Visibility = Visibility.Visible;
                    TrackPointIngImage.Visibility = Visibility.Collapsed;
                    TrackPointImage.Source = new BitmapImage(new Uri(devImgString, UriKind.Relative));
                    TrackPointBackground.Source = new BitmapImage(new Uri(devBackImgString, UriKind.Relative));
                }
                else
                { Logger.Error("Planets CloseLoadingAnimation backwork is null", "CloseLoadingAnimation"); }

            }));
        }

       
        /// <summary>
        /// Builds 60 BitmapImages for i from 1 to 60, each from the absolute file path built by
        /// GetImagePath.
        /// </summary>
        public void InitList()
        {
            this.bmList = new ObservableCollection<BitmapImage>();
            for (int i = 1; i < 61; i++)
            {
                string curImgPath = GetImagePath(i);

                // A Uri built without a UriKind must be absolute, which the base-directory path
                // provides.
                BitmapImage bmpImg = new BitmapImage(new Uri(curImgPath));
                bmList.Add(bmpImg);
            }
        }

        private static string GetImagePath(int i)
        {
            // The number follows a fixed "_0", so i = 5 gives "..._05.png" and i = 60 gives
            // "..._060.png".
            string curImgPath = AppDomain.CurrentDomain.BaseDirectory + "/res/drawable/hwmdc/pairing-96/Pairing-96px_0" + i + ".png";
            return curImgPath;
        }

        /**
 * 设置星球光效提示出现或消失
 */
        public void SetConnectingPlanetsLightBg(bool showLightEffect = false)
        {
            // FindName searches this control's namescope; if no Border by that name is found,
            // nothing happens.
            if (this.FindName("connectPointLightBackground") is Border curBorder)
            {
                curBorder.Visibility = showLightEffect ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设置光效背景图的透明度
        /// </summary>
        /// <param name="opacity">透明度</param>
        public void SetPlanetLightBgOpacity(double opacity)
        {
            // Makes the border visible first so the opacity change can be seen.
            this.SetConnectingPlanetsLightBg(true);
            if (this.FindName("connectPointLightBackground") is Border curBorder)
            {
                curBorder.Opacity = opacity;
            }
        }

        /// <summary>
        /// 设置当前星球光环效果的角度
        /// </summary>
        /// <param name="angle">角度</param>
        public void SetPlanrtLightAngle(double angle)
        {
            // Subtracts 90, so an input of 90 gives a rotation of 0 and 180 gives 90.
            this.connectPointRotate.Angle = angle - 90;
        }
        public void SetBeginLightRotate(double angle)
        {
            // Acts only if the resource is a Storyboard whose first child is a DoubleAnimation;
            // otherwise the call does nothing.
            if (this.Resources["storyboradEquipmentLightRotate"] is Storyboard storyBoard)
            {
                if (storyBoard.Children[0] is DoubleAnimation animate)
                {
                    this.SetPlanetLightBgOpacity(1);
                    animate.From = 0;
                    // From and To are fixed at 0 and -360, one full counterclockwise turn over 180
                    // s, or 2 degrees per second.
                    animate.To = animate.From - 360;
                    animate.Duration = TimeSpan.FromSeconds(180);
                    storyBoard.Begin();
                }
            }
        }

        public void SetEndLightRotate()
        {
            if (this.Resources["storyboradEquipmentLightRotate"] is Storyboard storyBoard)
            {
                storyBoard.Stop();
            }
        }

        /// <summary>
        /// 开始光环背景动画
        /// </summary>
        /// <param name="endAngle"></param>
        public void BeginLightRotateAnimation(double endAngle)
        {
            // SetConnectingPlanetsLightBg already shows the border through FindName; the next
            // lines set it again through the generated field and fix the opacity at 1.
            this.SetConnectingPlanetsLightBg(true);
            this.connectPointLightBackground.Visibility = Visibility.Visible;
            this.connectPointLightBackground.Opacity = 1;

            DoubleAnimation animate = new DoubleAnimation();    //设置动画
            animate.From = 0;
            // Negative angles turn counterclockwise in WPF, so endAngle 90 animates from 0 to -90
            // within one second.
            animate.To = 0 - endAngle;//开转到这里顺时针方向与12点方向重叠
            animate.Duration = TimeSpan.FromSeconds(1);///光效旋转的时间
            Storyboard.SetTarget(animate, this.connectPointLightBackground);  //动画设置到border上
            // The path indexes the third child of the border's TransformGroup, so the XAML must
            // keep a RotateTransform at position 2.
            Storyboard.SetTargetProperty(animate, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(RotateTransform.Angle)")); //2表示transformGroup的第3个变换

            // A new storyboard on each call; its default HoldEnd fill keeps the final angle once
            // it finishes.
            Storyboard storyboard = new Storyboard();   //开启动画
            storyboard.Children.Add(animate);
            storyboard.Begin();
        }
    }
}
