/*
 * Manages a single pop-up window listing recent documents, shared through GetInstance and cleared
 * when the window closes. The list is bound to CardDocLarge's bindingItems, so flags set here on
 * each DocMessage (NeedToSelect, NeedToRemove) drive the list's selection mode. The selected count
 * lives in the SelectedNumber dependency property, and its change callback asks IPCDoc to build
 * the localized "selected" caption. A refresh click sends a sync request through DocVM, dims the
 * controls and animates a loading image until SetDocSyncResult reports the outcome, with
 * isRefreshClick marking syncs the user started.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DllCardDoc.Common;
using DllCardDoc.IPC;
using DllCardDoc.Model;
using DllCardDoc.ViewModel;
using UIControl.Common;
using CommonTools = DllCardDoc.Common.CommonTools;
using static DllCardDoc.IPC.IPCDoc;

namespace DllCardDoc
{
    /// <summary>
    /// doc文档更多弹窗
    /// </summary>
    public partial class RecentDocs : Window
    {
        /// <summary>
        /// Clearing the static instance makes the next GetInstance call build a fresh window, since
        /// a closed WPF window cannot be shown again.
        /// </summary>
        public void Window_Closing(object sender, CancelEventArgs e)
        {
            LogTools.LOGGER_WARN("Closing recentDocs Window");
            recentDocs = null;

        }

        /// <summary>
        /// Closing and Closed both reset the instance, so it is cleared whichever event fires.
        /// </summary>
        public void Window_Closed(object sender, EventArgs e)
        {
            LogTools.LOGGER_WARN("Closing recentDocs Window");
            recentDocs = null;
        }

        /// <summary>
        /// Shared instance returned by GetInstance; static helpers below check it for null before
        /// touching controls.
        /// </summary>
        private static RecentDocs recentDocs = null;
        //用户选中的刚需记录数量
        public static readonly DependencyProperty selectedNumberProperty = DependencyProperty.Register("SelectedNumber", typeof(int), typeof(RecentDocs),
            new PropertyMetadata(0, new PropertyChangedCallback(OnNumberChanged)));
        public int SelectedNumber
        {
            get { return (int)GetValue(selectedNumberProperty); }
            set { SetValue(selectedNumberProperty, value); }
        }

        /// <summary>
        /// Reads the count from the shared instance rather than from e, which is why SelcetClick
        /// can call it with empty arguments. The template is formatted by IPCDoc into a 1024-byte
        /// buffer, decoded as UTF-16 (at most 512 chars), then cut at the first null char. If
        /// formatting fails, the caption keeps its previous text.
        /// </summary>
        private static void OnNumberChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            string str = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_SELECTED").ToString();
            int[] intArray = new int[] {GetInstance().SelectedNumber };
            Byte[] bytes = new Byte[1024];           
            bool result = IPCDoc.GetMultiVarStrForDotnet(str, intArray, intArray.Length, CommonTools.GetCurrentLanguage(), bytes, 1024);
            if (result == false)
            {
                LogTools.LOGGER_DEBUG("GetMultiVarStrForDotnet returns false.");
                return;
            }
            
            string newStr = Encoding.Unicode.GetString(bytes);
            newStr = newStr.Substring(0, newStr.IndexOf('\0'));
            GetInstance().selectedText.Text = newStr;
        }

        /// <summary>
        /// Opacity 0.4 marks a control as dimmed or unavailable; 1 restores it.
        /// </summary>
        private const double GRIDCOPY_OPACITY = 0.4;
        private const int GRIDCOPY_OPACITY_NOMAL = 1;
        /// <summary>
        /// Frames advance every 20 ms over images loading_0 to loading_71.
        /// </summary>
        private const int LOADING_ANIMATION_INTERVAL = 20;
        private const int LOADING_PIC_TOTAL = 71;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer timerLoading = new System.Timers.Timer();
        private bool isRefreshClick = false;
        private int loadingIndex = 0;

        public static RecentDocs GetInstance()
        {
            if (recentDocs == null)
            {
                recentDocs = new RecentDocs();
            }
            return recentDocs;
        }

        private RecentDocs()
        {
            // Assigning 0 here equals the property default, so OnNumberChanged does not run before
            // InitializeComponent creates selectedText.
            SelectedNumber = 0;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            lstContent.ItemsSource = CardDocLarge.GetInstance().bindingItems;
            RefreshUiDirection();
            this.timerLoading.Interval = LOADING_ANIMATION_INTERVAL;
            // The timer is only started and stopped by RefreshStatus.
            this.timerLoading.Elapsed += new System.Timers.ElapsedEventHandler(this.TimerLoadingElapsed);
        }

        //关闭弹窗
        private void CloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LogTools.LOGGER_DEBUG("Close the RecentDocs Window.");
            // Hiding instead of closing keeps the same instance for the next opening.
            Application.Current.Properties["RecentDocWin"] = false;
            this.Hide();
            //双击双退场景如果没有取消选择，设置过滤为true会导致弹窗卡死
            for (int i = 0; i < CardDocLarge.GetInstance().bindingItems.Count; i++)
            {
                CardDocLarge.GetInstance().bindingItems[i].NeedToSelect = false;
                CardDocLarge.GetInstance().bindingItems[i].NeedToRemove = false;
            }
            gridChoosed.Visibility = Visibility.Hidden;
            gridNormal.Visibility = Visibility.Visible;
            gridNoDoc.Visibility = Visibility.Hidden;
            imageChoose.Opacity = GRIDCOPY_OPACITY_NOMAL;
            choose.Opacity = GRIDCOPY_OPACITY_NOMAL;
        }

        /// <summary>
        /// The frame index is passed to BeginInvoke by value, so the UI thread draws the frame
        /// current at scheduling time while this thread moves on. Example: at index 71 the frame
        /// loading_71 is queued, the index becomes 72, exceeds 71 and wraps to 0.
        /// </summary>
        private void TimerLoadingElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Action<int> playOneFrame = delegate (int index) {
                pathLoading.Fill = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Loading/loading_" + index + ".png")));
            };
            this.Dispatcher.BeginInvoke(playOneFrame, loadingIndex);
            loadingIndex++;
            if (loadingIndex > LOADING_PIC_TOTAL)
            {
                loadingIndex = 0;
            }
        }

        public void RefreshUiDirection()
        {
            // Turns a code such as "ar_EG" into the hyphenated form CultureInfo expects; a name
            // CultureInfo does not know raises an exception.
            string currentLanguage = CommonTools.GetCurrentLanguage().Replace('_', '-');
            CultureInfo ciSet = new CultureInfo(currentLanguage, false);
            bool isRighttoLeft = ciSet.TextInfo.IsRightToLeft;
            if (isRighttoLeft == true)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }

        }

        /// <summary>
        /// Does nothing if the window has not been created.
        /// </summary>
        public static void SetRefreshVisible(Visibility visible)
        {
            if (recentDocs != null)
            {
                recentDocs.imageRefresh.Visibility = visible;
                recentDocs.refresh.Visibility = visible;
            }
        }

        public void SetDocSyncResult(ConstDefine.DOC_SYNC_STATUS status)
        {
            if (recentDocs != null)
            {
                switch (status)
                {
                    // Success falls through to the restart case; both just restore the refresh
                    // controls, and only when the user started the sync.
                    case ConstDefine.DOC_SYNC_STATUS.DOC_SYNC_STATUS_SUCCESS:

                    case ConstDefine.DOC_SYNC_STATUS.DOC_SYNC_STATUS_RESTART:
                        if (isRefreshClick)
                        {
                            RefreshStatus(false);
                            isRefreshClick = false;
                        }
                        break;

                    // Any other status is treated as a failure. A user-started refresh also shows
                    // the failure toast and re-applies the empty or list layout.
                    default:
                        if (isRefreshClick)
                        {
                            Storyboard sb = (Storyboard)this.Resources["SyncFailToastShow"];
                            sb.Begin();
                            RefreshStatus(false);
                            isRefreshClick = false;
                            SetRecentDocsStatus();
                        }
                        //在摄像头拍照场景中，如果明文一未同步成功，刷新明文一的接口提示连接失败，此时同步不会被
                        //暂停，后台一直重试，即使同步成功也不会显示明文一，这是不正常的，应该显示明文一，由界面去控制不切换
                        //到其他场景
                        Application.Current.Properties["is_phone_doc_sync"] = false;
                        CardDocLarge.GetInstance().ShowThreeDoc(true);
                        CardDocLarge.GetInstance().SetClearBtnStatus(true);
                        break;
                }
            }
        }
        /// <summary>
        /// Counts the flagged items, e.g. 2 of 5 marked gives 2, and the change callback updates
        /// the caption.
        /// </summary>
        public static void SetDocSelectNum()
        {
            GetInstance().SelectedNumber = CardDocLarge.GetInstance().bindingItems.Where(t => t.NeedToRemove).Count();
            RecentDocs.SetStatus();
        }
        /// <summary>
        /// Requires the window to exist, as it reads recentDocs without a null check.
        /// </summary>
        public static void SetItemsSource()
        {
            recentDocs.lstContent.ItemsSource = CardDocLarge.GetInstance().bindingItems;
        }
        /// <summary>
        /// Skips the layout update while CardDocLarge.isMoreLoad is set.
        /// </summary>
        public static void SetStatus()
        {
            if (recentDocs != null)
            {
                if (!CardDocLarge.isMoreLoad)
                {
                    SetRecentDocsStatus();
                }
            }
        }

        /// <summary>
        /// With an empty list the choose control is dimmed and the "no documents" panel replaces
        /// the list; otherwise the list is shown at full opacity. Callers must ensure the window
        /// exists.
        /// </summary>
        public static void SetRecentDocsStatus()
        {
            if (CardDocLarge.GetInstance().bindingItems.Count == 0)
            {
                recentDocs.gridChoosed.Visibility = Visibility.Hidden;
                recentDocs.gridNormal.Visibility = Visibility.Visible;
                recentDocs.imageChoose.Opacity = GRIDCOPY_OPACITY;
                recentDocs.choose.Opacity = GRIDCOPY_OPACITY;
                recentDocs.lstContent.Visibility = Visibility.Hidden;
                recentDocs.gridNoDoc.Visibility = Visibility.Visible;
            }
            else
            {
                recentDocs.imageChoose.Opacity = GRIDCOPY_OPACITY_NOMAL;
                recentDocs.choose.Opacity = GRIDCOPY_OPACITY_NOMAL;
                recentDocs.lstContent.Visibility = Visibility.Visible;
                recentDocs.gridNoDoc.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 进入多选选择模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelcetClick(object sender, MouseButtonEventArgs e)
        {
            // An empty list never enters selection mode.
            if (CardDocLarge.GetInstance().bindingItems.Count == 0)
            {
                return;
            }
            //双击双退场景适配，如果刚刚编辑清空了数据，这里进入编辑就不应该
            gridNormal.Visibility = Visibility.Hidden;
            gridChoosed.Visibility = Visibility.Visible;
            select.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_SELECTALL").ToString();

            // If the count is already 0, setting it raises no change callback, so the caption is
            // refreshed by the explicit call that follows.
            SelectedNumber = 0;
            RecentDocs.OnNumberChanged(new DependencyObject(), new DependencyPropertyChangedEventArgs());

            foreach (DocMessage doc in CardDocLarge.GetInstance().bindingItems)
            {
                doc.NeedToSelect = true;
            }

            //打点上传
            string param = "{\"option\":\"3\"}";
            DataReport(ConstDefine.CARDDOC, param);
        }
        /// <summary>
        /// 全选/取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChooseAllClick(object sender, MouseButtonEventArgs e)
        {
            // The button's current label is the only record of the toggle state: if it reads
            // "deselect all", everything is unflagged.
            if (select.Text == CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_NOTSELECTALL").ToString())
            {
                needRemove(false);
                select.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_SELECTALL").ToString();
            }
            else
            {
                needRemove(true);
                select.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_DOCDLL_NOTSELECTALL").ToString();
            }
        }

        //写一个单独的设置文档是否需要移除的函数，方便后续其他地方也可以直接调用
        //设置删除数量的函数也在这里
        private void needRemove(bool isRemove)
        {
            foreach (var doc in CardDocLarge.GetInstance().bindingItems)
            {
                doc.NeedToRemove = isRemove;
            }
            // Example: with 5 items, selecting all sets the count to 5 and deselecting sets it to
            // 0.
            SelectedNumber = isRemove ? CardDocLarge.GetInstance().bindingItems.Count : 0;

            string param = "{\"option\":\"4\"}";
            DataReport(ConstDefine.CARDDOC, param);
        }

        /// <summary>
        /// 根据标记清除首页中对应的记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveSelecedClick(object sender, MouseButtonEventArgs e)
        {
            int count = 0;
            // Each flagged item is reported to DocVM with an ignore reply carrying its Index,
            // walking from the last item to the first.
            for (int i = CardDocLarge.GetInstance().bindingItems.Count - 1; i >= 0; i--)
            {
                if (CardDocLarge.GetInstance().bindingItems[i].NeedToRemove)
                {
                    count++;
                    DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_IGNORE, CardDocLarge.GetInstance().bindingItems[i].Index.ToString());
                }
            }
            // When every item was flagged, e.g. 3 of 3, the window switches to the empty layout
            // and removes the hand cursor from the choose controls.
            if (count == CardDocLarge.GetInstance().bindingItems.Count)
            {
                gridNoDoc.Visibility = Visibility.Visible;
                imageChoose.Opacity = GRIDCOPY_OPACITY;
                choose.Opacity = GRIDCOPY_OPACITY;
                imageChoose.Cursor = null;
                choose.Cursor = null;
                gridNormal.Visibility = Visibility.Visible;
                gridChoosed.Visibility = Visibility.Hidden;
            }
            SelectedNumber = 0;

            //打点上传
            string param = "{\"option\":\"5\"}";
            DataReport(ConstDefine.CARDDOC, param);
        }
        /// <summary>
        /// 退出编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelSelcetClick(object sender, MouseButtonEventArgs e)
        {
            // Grid visibility is switched inside the loop, so it only changes when the list has at
            // least one item.
            foreach (DocMessage doc in CardDocLarge.GetInstance().bindingItems)
            {
                doc.NeedToSelect = false;
                doc.NeedToRemove = false;
                gridChoosed.Visibility = Visibility.Hidden;
                gridNormal.Visibility = Visibility.Visible;
            }
            SelectedNumber = 0;

            //打点上传
            string param = "{\"option\":\"6\"}";
            DataReport(ConstDefine.CARDDOC, param);
        }

        /// <summary>
        /// 文档列表信息同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshClick(object sender, MouseButtonEventArgs e)
        {
            // Set before sending the sync request so SetDocSyncResult treats the reply as
            // user-started.
            isRefreshClick = true;
            DocVM.GetInstance().SetUIReply(ConstDefine.DOC_REPLY_EVENT.DOC_REPLY_EVENT_DOC_SYNC, "");
            string param = "{\"option\":\"7\"}";
            DataReport(ConstDefine.CARDDOC, param);
            RefreshStatus(true);
        }

        /// <summary>
        /// true dims and disables refresh and choose, shows the searching toast and starts the
        /// frame timer; false reverses each step. Only the true branch sets isRefreshClick.
        /// </summary>
        public static void RefreshStatus(bool status)
        {
            if (recentDocs != null)
            {
                if (status)
                {
                    recentDocs.isRefreshClick = true;
                    recentDocs.imageRefresh.Opacity = GRIDCOPY_OPACITY;  //设置不可点击态，设置opacity，cursor和IsEnabled
                    recentDocs.imageRefresh.Cursor = null;
                    recentDocs.imageRefresh.IsEnabled = false;
                    recentDocs.refresh.Opacity = GRIDCOPY_OPACITY;
                    recentDocs.refresh.Cursor = null;
                    recentDocs.refresh.IsEnabled = false;
                    recentDocs.imageChoose.Opacity = GRIDCOPY_OPACITY;
                    recentDocs.imageChoose.Cursor = null;
                    recentDocs.imageChoose.IsEnabled = false;
                    recentDocs.choose.Opacity = GRIDCOPY_OPACITY;
                    recentDocs.choose.Cursor = null;
                    recentDocs.choose.IsEnabled = false;
                    recentDocs.borderSearchingToast.Visibility = Visibility.Visible;
                    recentDocs.timerLoading.Start();
                }
                else
                {
                    recentDocs.imageRefresh.Opacity = GRIDCOPY_OPACITY_NOMAL;  //设置正常态
                    recentDocs.imageRefresh.Cursor = Cursors.Hand;
                    recentDocs.imageRefresh.IsEnabled = true;
                    recentDocs.refresh.Opacity = GRIDCOPY_OPACITY_NOMAL;
                    recentDocs.refresh.Cursor = Cursors.Hand;
                    recentDocs.refresh.IsEnabled = true;
                    recentDocs.imageChoose.Opacity = GRIDCOPY_OPACITY_NOMAL;
                    recentDocs.imageChoose.Cursor = Cursors.Hand;
                    recentDocs.imageChoose.IsEnabled = true;
                    recentDocs.choose.Opacity = GRIDCOPY_OPACITY_NOMAL;
                    recentDocs.choose.Cursor = Cursors.Hand;
                    recentDocs.choose.IsEnabled = true;
                    recentDocs.borderSearchingToast.Visibility = Visibility.Hidden;
                    recentDocs.timerLoading.Stop();
                }
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Lets the user drag the window by any area while the left button is held.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// At the top the upper fade offset is 0, so no fade shows; once scrolled it becomes 0.05.
        /// At the bottom the lower offset is 1, otherwise 0.95, fading the edge where more content
        /// remains.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (scrollViewer.ContentVerticalOffset == 0)
            {
                topBlack.Offset = 0;
            }
            else
            {
                topBlack.Offset = 0.05;
            }

            if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
            {
                bottomOpacity.Offset = 1;
            }
            else
            {
                bottomOpacity.Offset = 0.95;
            }
        }

    }
}
