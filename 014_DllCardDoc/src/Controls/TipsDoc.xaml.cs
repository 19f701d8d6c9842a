/*
 * Card view for one recent document: it shows the file's name and icon and turns clicks on the
 * card or its menu into replies through the DocVM singleton, plus a data report over IPC. A
 * Progress of 100 marks a file that is already local, and this switches each action between
 * opening and downloading. The more button shows gridMore and opens popupMore on release. Leaving
 * that button starts a 300 ms timer that polls until gridMore is collapsed, then closes the popup
 * and stops.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using DllCardDoc.ViewModel;
using UIControl.Common;


namespace DllCardDoc.Controls
{
    /// <summary>
    /// TipsDoc.xaml 的交互逻辑
    /// </summary>
    public partial class TipsDoc : UserControl
    {
        private const int TIPS_DOC_FIXED_HEIGHT = 124;

        private const int TIPS_DOC_POPUP_BTN_DESCRIPTION = 30;

        /// <summary>
        /// Only a Progress of exactly this value counts as local; any other value, even one above
        /// it, takes the download path.
        /// </summary>
        private const int LOCAL_FILE_PROGRESS = 100;

        private const int TIME_INTEERVAL = 300; // 单位：毫秒

        public TipsDoc()
        {
            InitializeComponent();

            // 指定鼠标点击相应测试的刷新时间间隔
            this.main_ui_timer.Interval = TIME_INTEERVAL;
            // The handler is attached once; Start and Stop only switch ticking on and off, so this
            // one subscription serves every hover cycle.
            this.main_ui_timer.Elapsed += new ElapsedEventHandler(MainUITimer_Elapsed);
        }

        //UI相应测试的定时器
        public Timer main_ui_timer = new System.Timers.Timer();


        /// <summary>
        /// 鼠标没有选中时定时器通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainUITimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //这里通过Dispatcher委托执行异步方法
            Action action = () =>
            {
                // While gridMore is still visible nothing happens and the timer ticks again, so
                // the popup closes within about one interval of the menu being hidden.
                if (this.gridMore.Visibility == Visibility.Collapsed)
                {
                    popupMore.IsOpen = false;

                    // 停止定时器
                    this.main_ui_timer.Stop();
                }
            };
            // System.Timers.Timer raises Elapsed on a thread-pool thread, where touching WPF
            // controls throws, so the check is queued onto the control's dispatcher without
            // waiting.
            this.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// The list's item template makes one view per document and hands it the document as its
        /// DataContext: show its file name and the icon for its type and place (phone or PC).
        /// </summary>
        private void DocDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Model.DocMessage doc = this.DataContext as Model.DocMessage;
            if (doc == null)
            {
                return;
            }
            this.txtContent.Text = System.IO.Path.GetFileName(doc.FilePath);
            // Only the file name is shown, without its directory; the progress value is cast to
            // uint before the icon lookup.
            this.imageFile.Source = Common.CommonTools.GetFileIcon(doc.FilePath, (uint)doc.Progress);
        }

        private void CloseAction_Completed(object sender, EventArgs e)
        {
            // Sends the same ignore reply as the menu's ignore entry, keyed by the document's
            // Index, but removes nothing from the list here.
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_IGNORE, (this.DataContext as Model.DocMessage).Index.ToString());
        }

        private void BtnOperationMouseEnter(object sender, MouseEventArgs e)
        {
            this.btnMore.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/32x32/ic_more_hover.png"));
        }

        private void BtnOperationMouseLeave(object sender, MouseEventArgs e)
        {
            // Besides restoring the normal image, leaving starts the polling timer, which is what
            // closes a popup left open once gridMore is hidden.
            this.btnMore.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/32x32/ic_more_normal.png"));

            // 开启隐藏菜单项的定时器
            this.main_ui_timer.Start();
        }

        /// <summary>
        /// 打开按钮按下效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMoreDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from routing on to MouseDown handlers of ancestor
            // elements.
            e.Handled = true;
            // The first menu entry is relabelled on each press rather than on data change. It
            // therefore reflects the progress at the moment the menu opens: folder icon and open
            // text when local, download icon and text otherwise.
            if ((this.DataContext as Model.DocMessage).Progress == LOCAL_FILE_PROGRESS)
            {
                //文档按钮
                this.openImage.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/24x24/ic_folder.png"));
                this.btnopen.Text = Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_OPEN").ToString();
            }
            else
            {
                //下载按钮
                this.openImage.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/24x24/ic_download.png"));
                this.btnopen.Text = Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_DOWN").ToString();
            }
            this.btnMore.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/32x32/ic_more_pressed.png"));
        }

        /// <summary>
        /// 打开操作菜单项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMoreEnter(object sender, MouseEventArgs e)
        {
            this.gridMore.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 打开所在目录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOpenPathClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                return;
            }
            // A local file asks for its folder to be opened; otherwise a download is requested and
            // the progress area is shown at once.
            if ((this.DataContext as Model.DocMessage).Progress == LOCAL_FILE_PROGRESS)
            {
                DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_OPEN_PATH, (this.DataContext as Model.DocMessage).Index.ToString());
            }
            else
            {
                DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_DOWNLOAD, (this.DataContext as Model.DocMessage).Index.ToString());
                this.gridProgress.Visibility = Visibility.Visible;
            }
            // Sent for both branches, always with empty data.
            IPC.IPCDoc.DataReport(ConstDefine.OPEN_PATH_DOC, "");
            // With gridMore collapsed here, a running timer finds it hidden on its next tick and
            // stops.
            this.gridMore.Visibility = Visibility.Collapsed;
            this.popupMore.IsOpen = false;
        }

        /// <summary>
        /// 忽略该卡片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnIgnoreClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                return;
            }

            // The reply and report go out before the item is removed, while DataContext still
            // refers to this card's document.
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_IGNORE, (this.DataContext as Model.DocMessage).Index.ToString());
            IPC.IPCDoc.DataReport(ConstDefine.IGNORE_RECENT_DOC, "");
            this.popupMore.IsOpen = false;

            //删除当前Item
            CardDocLarge.GetInstance().RemoveDocItem((this.DataContext as Model.DocMessage).Index);
            CardDocLarge.GetInstance().ShowThreeDoc(true);
            CardDocLarge.GetInstance().SetClearBtnStatus(true);
        }

        private void BtnMoreUp(object sender, MouseButtonEventArgs e)
        {
            this.btnMore.Source = new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/32x32/ic_more_hover.png"));
            // The popup opens on release, not on press; BtnMoreDown only prepares its first entry.
            this.popupMore.IsOpen = true;
        }

        private void userEnter(object sender, MouseEventArgs e)
        {
            this.gridMore.Visibility = Visibility.Visible;
        }

        private void userLeave(object sender, MouseEventArgs e)
        {
            this.gridMore.Visibility = Visibility.Collapsed;
        }

        private void gridOpenEnter(object sender, MouseEventArgs e)
        {
            // Hover uses a faint translucent black and the pressed handler a denser one; leaving
            // collapses the border instead of clearing its colour.
            this.borderOpen.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0C000000"));
            this.borderOpen.Visibility = Visibility.Visible;
        }

        private void gridOpenLeave(object sender, MouseEventArgs e)
        {
            this.borderOpen.Visibility = Visibility.Collapsed;
        }

        private void gridOpenPressed(object sender, MouseButtonEventArgs e)
        {
            this.borderOpen.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19000000"));
            this.borderOpen.Visibility = Visibility.Visible;
        }

        private void gridClearEnter(object sender, MouseEventArgs e)
        {
            this.borderClear.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0C000000"));
            this.borderClear.Visibility = Visibility.Visible;
        }

        private void gridClearLeave(object sender, MouseEventArgs e)
        {
            this.borderClear.Visibility = Visibility.Collapsed;
        }

        private void gridClearPressed(object sender, MouseButtonEventArgs e)
        {
            this.borderClear.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19000000"));
            this.borderClear.Visibility = Visibility.Visible;
        }

        private void popLeave(object sender, MouseEventArgs e)
        {
            this.gridMore.Visibility = Visibility.Collapsed;
            this.popupMore.IsOpen = false;
        }

        #region 卡片内容相关函数
        /// <summary>
        /// 卡片进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TipGridEnter(object sender, MouseEventArgs e)
        {
            // Card overlay opacity steps: 0 at rest, 0.05 on hover, 0.1 while pressed, back to
            // 0.05 on release.
            this.borderTip.Opacity = 0.05;
        }

        /// <summary>
        /// 卡片退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TipGridLeave(object sender, MouseEventArgs e)
        {
            this.borderTip.Opacity = 0;
        }

        /// <summary>
        /// 卡片单击操作(包括打开、下载、打开所在目录)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TipGridDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext == null)
            {
                return;
            }
            // The second press of a double-click has ClickCount 2 and returns here, so one open
            // reply is sent, not two.
            if (e.ClickCount > 1)
            {
                LogTools.LOGGER_DEBUG(string.Format("TipGridDown is multiple clicks return.times:[{0}]", e.ClickCount));
                return;
            }
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_OPEN, (this.DataContext as Model.DocMessage).Index.ToString());
            // For a file that is not local, the progress area becomes visible right after the open
            // reply.
            if ((this.DataContext as Model.DocMessage).Progress != LOCAL_FILE_PROGRESS)
            {
                this.gridProgress.Visibility = Visibility.Visible;
            }

            // The payload is a fixed JSON object, the same on every card click.
            string reportData = "{\"option\":\"2\"}";
            IPC.IPCDoc.DataReport(ConstDefine.CARDDOC, reportData);

            this.borderTip.Opacity = 0.1;
        }

        /// <summary>
        /// 卡片抬起操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TipGridUp(object sender, MouseButtonEventArgs e)
        {
            this.borderTip.Opacity = 0.05;
        }
        #endregion
    }
}
