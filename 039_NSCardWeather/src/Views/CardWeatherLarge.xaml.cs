/*
 * Shows the large weather card as one shared instance that is created on first request. The card
 * is bound to a view model that queries the weather, and it reports card metadata and analytics
 * events. It also scrolls the strip of hourly forecast items sideways. Arrow clicks read the
 * strip's current offset inside ui_scrollContainer, snap it to a fixed anchor, move it five items
 * and clamp it to the range from 0 to -19 item widths before animating. Touch drags instead change
 * the strip's RenderTransform directly, using the last stored touch point. The isFlash flag limits
 * exposure reports to one until setIsOutView clears it.
 */
using System;
using System.Linq;
using NS_CardTools;
using NS_Controls;
using NS_CardWeather.ViewModels;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Markup;

namespace NS_CardWeather.Views
{
    /// <summary>
    /// CardWeatherLarge.xaml 的交互逻辑
    /// </summary>
    public partial class CardWeatherLarge : Card, ICardData, IBigData, ICommunication
    {
        /// <summary>
        /// Set only by GetInstance and null until its first call; ChangeCityDialog's Close reads it
        /// to remove the blur.
        /// </summary>
        public static CardWeatherLarge g_cardWeatherLarge = null;

        /// <summary>
        /// Also assigned as DataContext; most methods fetch the view model back through DataContext
        /// rather than this field.
        /// </summary>
        CardWeatherLargeVM cardWeatherLargeVM;
        //2019年04月19日 15:18:30 : 修改滚动时的宽度.原来是128，现在是64
        const int m_weatherItemWidth = 64;

        /// <summary>
        /// Length in seconds of each arrow-driven scroll animation in BeginHourStackAnim.
        /// </summary>
        const double m_animDuration = 0.5;

        /// <summary>
        /// Loaded once when the type initializes and shared by every use; sm_icon is what getIcon
        /// returns.
        /// </summary>
        public static BitmapImage sm_icon = ControlTools.GetLocalImage("pack://application:,,,/DllCardWeather;component/Resources/images/weatherLogoInServiceMarkert.png");
        private static BitmapImage sm_preview_zh = ControlTools.GetLocalImage("pack://application:,,,/DllCardWeather;component/Resources/images/large_perview.png");
        private static BitmapImage sm_preview_en = ControlTools.GetLocalImage("pack://application:,,,/DllCardWeather;component/Resources/images/previewLargeEn.png");

        /// <summary>
        /// 获取大卡实例
        /// </summary>
        /// <returns></returns>
        public static CardWeatherLarge GetInstance()
        {
            // The first call builds the card and every later call returns that same object.
            if (g_cardWeatherLarge == null)
            {
                g_cardWeatherLarge = new CardWeatherLarge();
            }
            return g_cardWeatherLarge;
        }

        /// <summary>
        /// Private, so GetInstance is the only way to get a card.
        /// </summary>
        private CardWeatherLarge()
        {
            // Must run before SetTextLanguage, which sets properties on elements that the XAML
            // creates.
            InitializeComponent();

            cardWeatherLargeVM = new CardWeatherLargeVM();
            DataContext = cardWeatherLargeVM;

            //导入中英文样式字体
            SetTextLanguage();

            CardName = GlobalTools.GetResourceValue("IDS_Weather_WeatherIconText").ToString();
            CardType = NS_Controls.enumCardType.smallCard;
            m_cardID = "BUILTIN_WEATHER";

            // Hooks the main window's closing so that Dispose runs when it closes.
            GlobalTools.MainWindowClosing += onMainWinodwClosing;
        }

        public override BitmapImage GetCardpPreview()
        {
            // Any language code beginning with "zh", such as "zh-CN", gets the Chinese preview;
            // every other code gets the English one.
            if (GlobalTools.g_currentLanguage.StartsWith("zh"))
            {
                return sm_preview_zh;
            }
            return sm_preview_en;
        }


        private void onContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // Compares the screen X of the menu's origin with the card's origin to find out which
            // side the menu opened on.
            Point ptContextContain = ui_contextMenu.PointToScreen(new Point(0, 0));
            Point ptOriginContain = PointToScreen(new Point(0, 0));

            if (this.FlowDirection == FlowDirection.LeftToRight)
            {
                if (ptContextContain.X < ptOriginContain.X)
                {
                    // In left-to-right layout, a menu that opened left of the card is shifted
                    // right by its own width.
                    ui_contextMenu.HorizontalOffset = ui_contextMenu.ActualWidth;
                }
            }
            else
            {
                if (ptContextContain.X > ptOriginContain.X)
                {
                    // In right-to-left layout the case is mirrored: a menu that opened right of
                    // the card is shifted left by its width.
                    ui_contextMenu.HorizontalOffset = -1.0 * ui_contextMenu.ActualWidth;
                }
            }
            
        }

        #region ICardData
        /// <summary>
        /// 获取卡片名称
        /// </summary>
        /// <returns></returns>
        public string getCardName()
        {
            // Each of these metadata getters looks up a resource string by key at call time, so
            // the text follows the current resources.
            return GlobalTools.GetResourceValue("IDS_Weather_WeatherIconText").ToString();
        }

        /// <summary>
        /// 获取卡片简述
        /// </summary>
        /// <returns></returns>
        public string getCardBrief()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_ServIntroWeather").ToString();
        }

        /// <summary>
        /// 获取服务详情
        /// </summary>
        /// <returns></returns>
        public string getCardIntroBody()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_ServDescWeather").ToString();
        }

        /// <summary>
        /// 获取开发者
        /// </summary>
        /// <returns></returns>
        public string getCardDeveloper()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_DeveloperHW").ToString();
        }

        /// <summary>
        /// 获取服务图标
        /// </summary>
        /// <returns></returns>
        public BitmapImage getIcon()
        {
            return sm_icon;
        }

        /// <summary>
        /// 获取卡片预览图数组
        /// </summary>
        /// <returns></returns>
        public BitmapImage[] getCardPreview()
        {
            // Returns only the Chinese preview, whatever the language, unlike GetCardpPreview.
            return new BitmapImage[] { sm_preview_zh };
        }
        /// <summary>
        /// 获取卡片ID
        /// </summary>
        /// <returns></returns>
        public string getCardID()
        {
            return m_cardID;
        }

        /// <summary>
        /// 获取卡片版本
        /// </summary>
        /// <returns></returns>
        public Version getCardVersion()
        {
            // A fixed version number.
            return new Version(0, 0, 0, 1);
        }

        /// <summary>
        /// 获取卡片声明
        /// </summary>
        /// <returns></returns>
        public string getCardPrivateDeclaim()
        {
            // Returns an empty declaration.
            return "";
        }

      
        #endregion
      


        protected override void OnLeftButtonClick(object sender, RoutedEventArgs e)
        {
            // A left click only sends the click report.
            reportClick();
        }

        /// <summary>
        /// 重置曝光打点标志
        /// </summary>
        public void setIsOutView()
        {
            // Clearing the flag lets the next reportFlash send another exposure report.
            isFlash = false;
        }

        public void reportFlash()
        {
            // Sends at most one exposure report until setIsOutView runs. The slot is formatted to
            // two digits, so slot 3 gives "02_03".
            if (!isFlash)
            {
                IPC_Base.report("E001", "10", "02",
                    "02_" + m_slotID.ToString("D2"), this.m_cardID, BigData.GetType1(this.CardType),
                    "", 
                    "", 
                    "weather flash", "");
                isFlash = true;
            }
        }


        public void reportClick()
        {
            // Sent on every click, with no flag limiting it.
            IPC_Base.report("A004", "10", "02",
                        "02_" + m_slotID.ToString("D2"), this.m_cardID, BigData.GetType1(this.CardType),
                        "",
                        "",
                        "weather clicked", "");
        }



        private void onMainWinodwClosing(object sender, EventArgs e)
        {
            this.Dispose(); //关闭大小卡时反注册
        }

        /// <summary>
        /// 关闭弹框时关闭模糊效果
        /// </summary>
        public void CloseBlurEffect()
        {
            // Walks up to the containing window and removes its effect; nothing happens if the
            // card is not in a window.
            Window parentWindow = ControlTools.FindVisualParent<Window>(this, true) as Window;
            if (parentWindow != null)
            {
                parentWindow.Effect = null;
            }
        }

        /// <summary>
        /// 消息中心展开时，若距上次成功查询已超过5分钟，则重新查询天气
        /// </summary>
        public void onMsgCenterOpened()
        {      
            // Time since the last successful query. A query starts only when its seconds exceed
            // WeatherData.sm_qryWeatherGap.
            TimeSpan diff = DateTime.Now - WeatherData.sm_lastQryWeatherOKTime;
            if(diff.TotalSeconds > WeatherData.sm_qryWeatherGap)
            {
                var vm = this.DataContext as CardWeatherLargeVM;
                // Called with both flags false, while RefreshData passes true as the first
                // argument.
                vm.TaskQueryWeatherDataAsync(false,false);
            }
        }

        /// <summary>
        /// Nothing happens when the message center hides.
        /// </summary>
        public void onMsgCenterHidden() { }

        /// <summary>
        /// 设置文字语言环境
        /// 这个方法是生成该卡片时调用的，在设置中语言修改时通过remote调用
        /// </summary>
        public void SetTextLanguage()
        {
            // Applies the global language code to the three temperature text elements.
            XmlLanguage lang = XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
            ui_maxTemp.Language = lang;
            ui_minTemp.Language = lang;

            ui_curCalcius.Language = lang;  
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <returns></returns>
        public override bool RefreshData()
        {
            WeatherData.sm_log.Info("GlobalRefresh Excute!");

            var vm = this.DataContext as CardWeatherLargeVM;
            // Starts the query without waiting for it, so the method reports true before any data
            // arrives.
            vm.TaskQueryWeatherDataAsync(true, false);
            return true;
        }


        /// <summary>
        /// 小时天气左滚动
        /// </summary>
        private void LeftArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            // The strip's left edge in container coordinates: 0 is the start, and more negative
            // values mean it is scrolled further along.
            Point hourStackrPoint = ui_hourStack.TranslatePoint(new Point(0, 0), ui_scrollContainer);

            double curx = hourStackrPoint.X;

            // Snaps to the nearest left anchor. For example, curx = -600 is nearest to -576, so
            // endx = -576 + 320 = -256; curx = -300 is nearest to -256, so endx = 64, which is
            // clamped to 0.
            double targetPoint = (from v in leftArrowPoints
                                  orderby Math.Abs((long)v - curx)
                                  select v).First();

            double endx = targetPoint + m_weatherItemWidth * 5.0f;
            if (endx > 0)
            {
                endx = 0;
            }

            // Arrow visibility is set from the target offset, not the current one, so it matches
            // the end of the animation.
            Check(endx);//设置小时天气的左右箭头按钮的显示和隐藏
            BeginHourStackAnim(curx, endx);
        }

        /// <summary>
        /// Left anchors are -256, -576, -896 and -1216; right anchors are 0, -320, -640 and -960.
        /// Each pair of neighbours is five 64-pixel items apart.
        /// </summary>
        private double[] leftArrowPoints = { -m_weatherItemWidth * 4, -m_weatherItemWidth * 9, -m_weatherItemWidth * 14, -m_weatherItemWidth * 19 };
        private double[] rightArrowPoints = { 0, -m_weatherItemWidth * 5, -m_weatherItemWidth * 10, -m_weatherItemWidth * 15 };

        /// <summary>
        /// 小时天气右滚动
        /// </summary>
        private void RightArrowBtn_Click(object sender, RoutedEventArgs e)
        {
            Point hourStackrPoint = ui_hourStack.TranslatePoint(new Point(0, 0), ui_scrollContainer);

            double curx = hourStackrPoint.X;

            // Snaps to the nearest right anchor and moves one page further on. For example, curx =
            // 0 gives -320, and curx = -960 gives -1280, which is clamped to -1216.
            double targetPoint = (from v in rightArrowPoints
                                  orderby Math.Abs((long)v - curx)
                                  select v).First();

            double endx = targetPoint - m_weatherItemWidth * 5.0f;
            // -19 item widths (-1216) is the furthest the strip may scroll, matching the limit
            // used in Check and manipulateDelta.
            if (endx < -m_weatherItemWidth * 19)
            {
                endx = (-m_weatherItemWidth * 19);
            }

            Check(endx);//设置小时天气的左右箭头按钮的显示和隐藏

            BeginHourStackAnim(curx, endx);
        }

        /// <summary>
        /// 设置小时天气的左右箭头按钮的显示和隐藏
        /// </summary>
        /// <param name="x"></param>
        private void Check(double x)
        {
            // At or past 0 only the right arrow shows, at or below -1216 only the left arrow
            // shows, and in between both show.
            if (x >= 0)
            {
                ui_leftArrow.Visibility = Visibility.Collapsed;
                ui_rightArrow.Visibility = Visibility.Visible;
            }
            else if (x <= -m_weatherItemWidth * 19)
            {
                ui_rightArrow.Visibility = Visibility.Collapsed;
                ui_leftArrow.Visibility = Visibility.Visible;
            }
            else
            {
                ui_leftArrow.Visibility = Visibility.Visible;
                ui_rightArrow.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 小时天气滚动动画
        /// </summary>
        /// <param name="curx"></param>
        /// <param name="endx"></param>
        private void BeginHourStackAnim(double curx, double endx)
        {
            // Skips the animation when start and end share the same whole-pixel floor, for example
            // when ResetHoursScrollView finds the strip already at 0.
            if (Math.Floor(endx) == Math.Floor(curx))
            {
                return;
            }

            //添加路径信息
            //将当前touch时间段需要的变换参数添加到堆栈树中
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            // A horizontal line at y = 0 from curx to endx; animating a matrix along it only moves
            // the strip along X.
            pathFigure.StartPoint = new Point(curx, 0);
            LineSegment l1 = new LineSegment();
            l1.Point = new Point(endx, 0);
            pathFigure.Segments.Add(l1);
            pathGeometry.Figures.Add(pathFigure);

            // Makes the geometry read-only before the animation uses it.
            pathGeometry.Freeze();

            //创建滚动信息
            //镜像动画(等比例变化)
            MatrixAnimationUsingPath matrixTouchLevAnimation = new MatrixAnimationUsingPath();
            //添加路径信息到动画
            matrixTouchLevAnimation.PathGeometry = pathGeometry;
            //添加滚动动画
            matrixTouchLevAnimation.Duration = TimeSpan.FromSeconds(m_animDuration);
            // A fresh transform replaces whatever transform the strip had, whether from touch or
            // from an earlier animation, and the animation starts from curx.
            MatrixTransform mt = new MatrixTransform();
            ui_hourStack.RenderTransform = mt;
            mt.BeginAnimation(MatrixTransform.MatrixProperty, matrixTouchLevAnimation);
        }


        //最开始点下去的触摸点
        TouchPoint m_curTouchPoint;

        private void Ui_hourStack_TouchMove(object sender, TouchEventArgs e)
        {
            // Moves that arrive before a touch-down has stored a point are ignored.
            if (m_curTouchPoint == null)
            {
                return;
            }

            TouchPoint tp = e.GetTouchPoint(ui_scrollContainer);


            Point preTouchRealPoint = m_curTouchPoint.Position;
            Point curTouchRealPoint = tp.Position;

            // Both points go through the same translation, so their X difference is still the
            // finger's horizontal movement since the previous event.
            preTouchRealPoint = ui_hourStack.TranslatePoint(preTouchRealPoint, ui_scrollContainer);
            curTouchRealPoint = ui_hourStack.TranslatePoint(curTouchRealPoint, ui_scrollContainer);

            // Storing this point makes each move measure only the step since the last event.
            m_curTouchPoint = tp;//保存此次touch的info

            double delta = curTouchRealPoint.X - preTouchRealPoint.X;

            manipulateDelta(delta);

        }

        private void Ui_hourStack_TouchDown(object sender, TouchEventArgs e)
        {
            // Records the starting point that TouchMove measures against.
            m_curTouchPoint = e.GetTouchPoint(ui_scrollContainer);
        }

        private void manipulateDelta(double offsetx)
        {
            StackPanel target = ui_hourStack;
            // Builds on the strip's current matrix, so drag steps add up on top of any earlier
            // animation or drag.
            Matrix m = ((MatrixTransform)target.RenderTransform).Matrix;
            Point origin = new Point(target.ActualWidth / 2, target.ActualHeight / 2);
            origin = m.Transform(origin);

            // Matrix.Identity.OffsetY is 0, so only the X offset changes.
            m.Translate(offsetx, Matrix.Identity.OffsetY);

            Point curTouchPoint = target.TranslatePoint(new Point(0, 0), ui_scrollContainer);
            double originX = curTouchPoint.X;

            // Arrow visibility and the edge checks below use the position before this step is
            // applied.
            Check(originX);

            //小时天气最左右边位置处滚动
            #region hour weather left and right limit action
            if (originX >= 0 && offsetx > 0)
            {
                return;
            }
            else if (originX <= -m_weatherItemWidth * 19 && offsetx < 0)
            {
                return;
            }
            #endregion

            // Only reached inside the limits; a new transform holding the moved matrix replaces
            // the old one.
            MatrixTransform mt = new MatrixTransform(m);
            target.RenderTransform = mt;
                        
        }

        /// <summary>
        /// 切换定位城市后，重置小时天气滚动条位置
        /// </summary>
        public void ResetHoursScrollView(int idx)
        {
            // Runs on the UI thread through the dispatcher, so it can be called from other
            // threads. It shows only the right arrow and animates the strip back to 0.
            Dispatcher.Invoke(() =>
            {
                Point p1 = ui_hourStack.TranslatePoint(new Point(0, 0), ui_scrollContainer);
                double curx = p1.X;

                Check(0);

                BeginHourStackAnim(curx, 0);
            });
        }

    }

    /// <summary>
    /// WeatherHourItem.xaml 的交互逻辑
    /// </summary>
    public partial class WeatherHourItem : Border
    {
        public WeatherHourItem()
        {

            // Sets the item's language from the global code before its XAML content is created.
            Language = XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
            InitializeComponent();
        }


    }
}
