/*
 * Holds the shared state behind a file staging window: groups of dragged-in files, history groups
 * loaded from storage, the checked-file selection, and the visibility flags and icons the UI binds
 * to. Instance creates a single object. Its constructor starts a background thread that polls
 * registered file monitors, then reads the saved display mode from the registry. New groups enter
 * through AddItemView or GetHistoryInfo, which map their files in DicAllInfoCollection and attach
 * a DragFileMonitor. DeleteSelectedItem and DeleteAllItem remove groups and their stored rows,
 * while CloseHistoryInfo only drops history groups from memory. UpdateContext recomputes the add
 * area, the delete and circulation buttons and the content margin, and reruns whenever one of the
 * four collection properties is reassigned.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Threading;
using System;

using DalleDex.Common;
using DalleDex.Items;
using System.Windows.Media;

namespace DalleDex {
    /// <summary>
    /// Singleton whose constructor is private, so code reaches it through Instance. Several methods
    /// below read the static mainControl field directly, so they depend on Instance having already
    /// run.
    /// </summary>
    public class MainControl : NotifyBase {
        /// <summary>
        /// IsFloatingState treats every value other than WINDOWSTATE as floating, so NONE behaves
        /// like FLOATINGSTATE; Load only ever assigns the two named states.
        /// </summary>
        public enum DisplayStatus {
            NONE,
            FLOATINGSTATE, //浮动态
            WINDOWSTATE //窗口态
        };
        /* 动画状态，用以区分当前动画是窗口态转浮动态还是浮动态转窗口态，从而保证正确的动画和动作执行 
        *  NOCHANGE:动画播放结束，未发生状态改变
        *  CHANGETOWINDOW：浮动态转窗口态，需先执行转窗口动画
        *  CHANGETOFLOAT:窗口态转浮动态，需先执行转浮动动画
        */
        public enum AnimationStatus {
            NOCHANGE = 1,
            CHANGETOWINDOW,
            CHANGETOFLOAT
        };
        /// <summary>
        /// UpdateContext and the delete methods read state through this field. It is assigned only
        /// after the constructor has finished.
        /// </summary>
        private static MainControl mainControl;
        private ObservableCollection<ItemViewCollection> listItem; //右侧列表用的List
        private ObservableCollection<ItemViewCollection> historyItemViewCollection;
        /// <summary>
        /// Maps every file currently shown, in the live list or in history, to the group that
        /// displays it; keys are CommonFileInfo objects, so lookups use that type's equality.
        /// </summary>
        private Dictionary<CommonFileInfo, ItemViewCollection> dicAllInfoCollection; // 转移用的dic
        /// <summary>
        /// Subset of DicAllInfoCollection holding the checked files; its count drives SelectNum and
        /// BtnCirculationVisibility, and DeleteSelectedItem walks it to know what to remove.
        /// </summary>
        private Dictionary<CommonFileInfo, ItemViewCollection> dicCheckedInfoCollection;
        private List<CommonFileInfo> listCheckedInfo; // 传递方式都是server传过来的，必须有fileInfo才能传输，所以就不用字典了。
        private ObservableCollection<TransferView> transferItem;

        /// <summary>
        /// Shared lock for the item collections, the file monitor list and the transfer flags; both
        /// the monitor thread and callers on the UI side take it.
        /// </summary>
        private object locker = new object();
        private Visibility addGridVisibility;
        private Visibility floateAddScrollVisibility;
        private Visibility windowAddScrollVisibility;
        private string addIcon;
        private Point btnStartPoint; // 右侧列表第一个Icon的X和Y坐标
        public long btnDownItemId;
        private string btnLeftIcon;
        private string btnRightIcon;
        private ScrollBarVisibility horizontalSlideBtnVisibility;
        private ScrollBarVisibility verticalSlideBtnVisibility;
        private Orientation wrapPanelOrientation;
        private string closeIcon;
        private string menuIcon;
        private Visibility btnDeleteVisibility;
        private Visibility btnDownDeleteVisibility;
        private Visibility btnCirculationVisibility;
        /// <summary>
        /// Loop flag for DirMonitorFunc. CreateDirMonitor sets it before starting dirMonitorThread,
        /// and Uninit clears it so the loop ends after its current sleep.
        /// </summary>
        private bool isMonitorDir;
        private Thread dirMonitorThread;
        /// <summary>
        /// DragFileMonitor instances that are still watching files. CreateFileMonitor appends to it
        /// under locker, and DirMonitorFunc removes and releases entries whose group reports
        /// inactive.
        /// </summary>
        private List<DragFileMonitor> fileMonitorList = new List<DragFileMonitor>();

        public List<CommonFileInfo> circulationList = new List<CommonFileInfo>();
        public Dictionary<CommonFileInfo, ItemViewCollection> circulationGroupList = new Dictionary<CommonFileInfo, ItemViewCollection>(); //循环转输时的文件组

        public List<List<CommonFileInfo>> receiveDisplayedList = new List<List<CommonFileInfo>>(); //接收端已展示在收取页面的文件组
        private bool isOpenHistory;
        public bool isHorizontalScreen;
        public bool isITVersion; // IT场景不能传文件夹
        /// <summary>
        /// Chosen in Load from the registry; UpdateContext and the margin selection in the delete
        /// methods branch on it.
        /// </summary>
        public DisplayStatus displayStatus;
        private ObservableCollection<DeviceModel> listDeviceInfo; //右侧列表用的List
        private Visibility historyVisibility;
        /// <summary>
        /// Item last picked in the UI. The delete-button setters and ResetItemView clear its hover
        /// border, and ResetItemView then sets this back to null.
        /// </summary>
        public ItemView seleteItemView; // 传递用的itemView
        private Visibility floateMidGridVisibility;
        private Visibility floateForeignVisibility; //国际化时添加历史记录按钮使用
        private Visibility windowMidGridVisibility;
        public int htmlCardNums;
        private Visibility historyNotVisibility;
        /// <summary>
        /// IsTransfering and IsReceiveFinish write these under locker and raise no change
        /// notification.
        /// </summary>
        private bool isTransfering;
        private bool isReceiveFinish;
        private bool isSelectAll;
        private bool isCanDoDelete;
        private int selectNum;
        private Visibility transferVisibility;
        public bool interfaceIsShrinking; // 界面是否正在收缩
        public bool isZoomWindow; // XS放大来时候,窗口态禁止拖动item问题
        private SolidColorBrush stepColorBrush = new SolidColorBrush(Colors.Transparent);
        public string dfxSendFileSize = "";
        public string dfxReciveFileSize = "";
        private double windowHistoryWidth;
        private double floatHistiryHeight;

        /// <summary>
        /// Creates empty collections, starts the monitor thread, then lets Load set default
        /// visibilities and the display mode. Load writes backing fields directly, so no
        /// notification or UpdateContext runs while mainControl is still null.
        /// </summary>
        private MainControl() {
            listItem = new ObservableCollection<ItemViewCollection>();
            historyItemViewCollection = new ObservableCollection<ItemViewCollection>();
            dicCheckedInfoCollection = new Dictionary<CommonFileInfo, ItemViewCollection>();
            dicAllInfoCollection = new Dictionary<CommonFileInfo, ItemViewCollection>();
            listCheckedInfo = new List<CommonFileInfo>();

            listDeviceInfo = new ObservableCollection<DeviceModel>();
            transferItem = new ObservableCollection<TransferView>();
            isOpenHistory = false;
            isTransfering = false;
            isReceiveFinish = false;
            btnStartPoint = new Point(-1, -1);
            btnDownItemId = 0;

            CreateDirMonitor();
            Load();

        }

        /// <summary>
        /// Creates the object on the first call and returns that same object on every later call.
        /// </summary>
        public static MainControl Instance() {
            if (mainControl == null) {
                mainControl = new MainControl();
            }
            return mainControl;
        }

        /// <summary>
        /// Sets the starting visibility of each panel and button, reads the IT flag, then reads the
        /// saved display mode from the UiInfor registry entry.
        /// </summary>
        private void Load() {
            addGridVisibility = Visibility.Visible;
            verticalSlideBtnVisibility = ScrollBarVisibility.Auto;
            horizontalSlideBtnVisibility = ScrollBarVisibility.Auto;
            btnDeleteVisibility = Visibility.Collapsed;
            btnDownDeleteVisibility = Visibility.Collapsed;
            btnCirculationVisibility = Visibility.Collapsed;
            historyVisibility = Visibility.Collapsed;
            historyNotVisibility = Visibility.Visible;
            floateMidGridVisibility = Visibility.Collapsed;
            floateForeignVisibility = Visibility.Collapsed;
            windowMidGridVisibility = Visibility.Collapsed;
            transferVisibility = Visibility.Collapsed;
            seleteItemView = null;
            // IT场景
            isITVersion = IPCHelper.IsITVersion();

            // Only the exact enum name WINDOWSTATE selects window state; any other stored value,
            // or none, selects floating state. Both branches use vertical orientation and differ
            // in which add-scroll area is visible and which usage flag is reported.
            if (Convert.ToString(UICommonTools.GetRegistryKey("UiInfor", "DisplayStatus")) == DisplayStatus.WINDOWSTATE.ToString()) {
                displayStatus = DisplayStatus.WINDOWSTATE;
                wrapPanelOrientation = Orientation.Vertical;
                floateAddScrollVisibility = Visibility.Collapsed;
                windowAddScrollVisibility = Visibility.Visible;
                DataReporter.GetInstance().usingInfoModel.HasUsedWindState = 1;
            } else {
                displayStatus = DisplayStatus.FLOATINGSTATE;
                wrapPanelOrientation = Orientation.Vertical;
                floateAddScrollVisibility = Visibility.Visible;
                windowAddScrollVisibility = Visibility.Collapsed;
                DataReporter.GetInstance().usingInfoModel.HasUsedFlowState = 1;
            }
        }

        /// <summary>
        /// Reassigning this property, even with the same collection, raises a change notification
        /// and reruns UpdateContext. Adding to or removing from the collection in place does not
        /// call UpdateContext.
        /// </summary>
        public ObservableCollection<ItemViewCollection> ListItem {
            get {
                return listItem;
            }
            set {
                listItem = value;
                DoNotify("ListItem");
                UpdateContext();
            }
        }

        /// <summary>
        /// As with ListItem, only reassignment reruns UpdateContext; AddItemView and the delete
        /// methods change this dictionary in place.
        /// </summary>
        public Dictionary<CommonFileInfo, ItemViewCollection> DicAllInfoCollection {
            get {
                return dicAllInfoCollection;
            }
            set {
                dicAllInfoCollection = value;
                DoNotify("DicAllInfoCollection");
                UpdateContext();
            }
        }

        /// <summary>
        /// Reassigning reruns UpdateContext, which shows the circulation button only while this
        /// dictionary has entries.
        /// </summary>
        public Dictionary<CommonFileInfo, ItemViewCollection> DicCheckedInfoCollection {
            get {
                return dicCheckedInfoCollection;
            }
            set {
                dicCheckedInfoCollection = value;
                DoNotify("DicCheckedInfoCollection");
                UpdateContext();
            }
        }

        /// <summary>
        /// GetHistoryInfo adds to this collection and then assigns it back to itself, so that the
        /// notification and UpdateContext fire.
        /// </summary>
        public ObservableCollection<ItemViewCollection> HistoryItemViewCollection {
            get {
                return historyItemViewCollection;
            }
            set {
                historyItemViewCollection = value;
                DoNotify("HistoryItemViewCollection");
                UpdateContext();
            }
        }

        /// <summary>
        /// Unlike the dictionaries, reassigning this list only raises a notification and does not
        /// rerun UpdateContext.
        /// </summary>
        public List<CommonFileInfo> ListCheckedInfo {
            get {
                return listCheckedInfo;
            }
            set {
                listCheckedInfo = value;
                DoNotify("ListCheckedInfo");
            }
        }

        public ObservableCollection<TransferView> TransferItem {
            get {
                return transferItem;
            }
            set {
                transferItem = value;
                DoNotify("TransferItem");
            }
        }

        public Visibility AddGridVisibility {
            get {
                return addGridVisibility;
            }
            set {
                addGridVisibility = value;
                DoNotify("AddGridVisibility");
            }
        }

        public Visibility FloateAddScrollVisibility {
            get {
                return floateAddScrollVisibility;
            }
            set {
                floateAddScrollVisibility = value;
                DoNotify("FloateAddScrollVisibility");
            }
        }

        public Visibility WindowAddScrollVisibility {
            get {
                return windowAddScrollVisibility;
            }
            set {
                windowAddScrollVisibility = value;
                DoNotify("WindowAddScrollVisibility");
            }
        }

        public string AddIcon {
            get {
                return addIcon;
            }
            set {
                addIcon = value;
                DoNotify("AddIcon");
            }
        }

        public Point BtnStartPoint {
            get {
                return btnStartPoint;
            }
            set {
                btnStartPoint = value;
                DoNotify("BtnStartPoint");
            }
        }

        public string BtnLeftIcon {
            get {
                return btnLeftIcon;
            }

            set {
                btnLeftIcon = value;
                DoNotify("BtnLeftIcon");
            }
        }

        public string BtnRightIcon {
            get {
                return btnRightIcon;
            }

            set {
                btnRightIcon = value;
                DoNotify("BtnRightIcon");
            }
        }

        public ScrollBarVisibility HorizontalSlideBtnVisibility {
            get {
                return horizontalSlideBtnVisibility;
            }
            set {
                horizontalSlideBtnVisibility = value;
                DoNotify("HorizontalSlideBtnVisibility");
            }
        }

        public ScrollBarVisibility VerticalSlideBtnVisibility {
            get {
                return verticalSlideBtnVisibility;
            }
            set {
                verticalSlideBtnVisibility = value;
                DoNotify("VerticalSlideBtnVisibility");
            }
        }

        public Orientation WrapPanelOrientation {
            get {
                return wrapPanelOrientation;
            }
            set {
                wrapPanelOrientation = value;
                DoNotify("WrapPanelOrientation");
            }
        }

        public string CloseIcon {
            get {
                return closeIcon;
            }
            set {
                closeIcon = value;
                DoNotify("CloseIcon");
            }
        }

        public string MenuIcon {
            get {
                return menuIcon;
            }
            set {
                menuIcon = value;
                DoNotify("MenuIcon");
            }
        }

        /// <summary>
        /// Making the button Visible also clears the hover border on seleteItemView when an item is
        /// selected; any other value only raises the notification.
        /// </summary>
        public Visibility BtnDeleteVisibility {
            get {
                return btnDeleteVisibility;
            }
            set {
                btnDeleteVisibility = value;
                DoNotify("BtnDeleteVisibility");
                if (btnDeleteVisibility == Visibility.Visible) {
                    if (seleteItemView != null) {
                        seleteItemView.ResetHoveredBorderStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as BtnDeleteVisibility, applied to the delete button that UpdateContext uses
        /// in window state.
        /// </summary>
        public Visibility BtnDownDeleteVisibility {
            get {
                return btnDownDeleteVisibility;
            }
            set {
                btnDownDeleteVisibility = value;
                DoNotify("BtnDownDeleteVisibility");
                if (btnDownDeleteVisibility == Visibility.Visible) {
                    if (seleteItemView != null) {
                        seleteItemView.ResetHoveredBorderStatus();
                    }
                }
            }
        }

        public Visibility BtnCirculationVisibility {
            get {
                return btnCirculationVisibility;
            }
            set {
                btnCirculationVisibility = value;
                DoNotify("BtnCirculationVisibility");
            }
        }

        public Visibility HistoryVisibility {
            get {
                return historyVisibility;
            }
            set {
                historyVisibility = value;
                DoNotify("HistoryVisibility");
            }
        }

        public Visibility FloateMidGridVisibility {
            get {
                return floateMidGridVisibility;
            }
            set {
                floateMidGridVisibility = value;
                DoNotify("FloateMidGridVisibility");
            }
        }

        public Visibility FloateForeignVisibility {
            get {
                return floateForeignVisibility;
            }
            set {
                floateForeignVisibility = value;
                DoNotify("FloateForeignVisibility");
            }
        }

        public Visibility WindowMidGridVisibility {
            get {
                return windowMidGridVisibility;
            }
            set {
                windowMidGridVisibility = value;
                DoNotify("WindowMidGridVisibility");
            }
        }

        public Visibility HistoryNotVisibility {
            get {
                return historyNotVisibility;
            }
            set {
                historyNotVisibility = value;
                DoNotify("HistoryNotVisibility");
            }
        }

        public Visibility TransferVisibility {
            get {
                return transferVisibility;
            }
            set {
                transferVisibility = value;
                DoNotify("TransferVisibility");
            }
        }

        public bool IsOpenHistory {
            get {
                return isOpenHistory;
            }
            set {
                isOpenHistory = value;
                DoNotify("IsOpenHistory");
            }
        }

        /// <summary>
        /// True for FLOATINGSTATE and NONE; only WINDOWSTATE gives false.
        /// </summary>
        public bool IsFloatingState {
            get {
                return displayStatus == DisplayStatus.WINDOWSTATE ? false : true;
            }
        }

        public ObservableCollection<DeviceModel> ListDeviceInfo {
            get {
                return listDeviceInfo;
            }
            set {
                listDeviceInfo = value;
                DoNotify("ListDeviceInfo");
            }
        }

        /// <summary>
        /// The write is made under locker, and no change notification is raised for it.
        /// </summary>
        public bool IsTransfering {
            get {
                return isTransfering;
            }
            set {
                lock (locker) {
                    isTransfering = value;
                }
            }
        }

        public bool IsReceiveFinish {
            get {
                return isReceiveFinish;
            }
            set {
                lock (locker) {
                    isReceiveFinish = value;
                }
            }
        }

        public bool IsSelectAll {
            get {
                return isSelectAll;
            }
            set {
                isSelectAll = value;
                DoNotify("IsSelectAll");
            }
        }

        public bool IsCanDoDelete {
            get {
                return isCanDoDelete;
            }
            set {
                isCanDoDelete = value;
                DoNotify("IsCanDoDelete");
            }
        }

        public int SelectNum {
            get {
                return selectNum;
            }
            set {
                selectNum = value;
                DoNotify("SelectNum");
            }
        }

        public SolidColorBrush StepColorBrush {
            get {
                return stepColorBrush;
            }
            set {
                stepColorBrush = value;
                DoNotify("StepColorBrush");
            }
        }

        public double WindowHistoryWidth {
            get {
                return windowHistoryWidth;
            }
            set {
                windowHistoryWidth = value;
                DoNotify("WindowHistoryWidth");
            }
        }

        public double FloatHistiryHeight {
            get {
                return floatHistiryHeight;
            }
            set {
                floatHistiryHeight = value;
                DoNotify("FloatHistiryHeight");
            }
        }

        /// <summary>
        /// Recomputes visibilities from the collections and the display state. Example: with one
        /// live group in window state, AddGridVisibility becomes Collapsed and
        /// WindowAddScrollVisibility Visible, the top delete button is collapsed, and the margin
        /// follows the down delete button.
        /// </summary>
        public void UpdateContext() {
            // The empty add area shows only when both the live list and history are empty; a null
            // collection counts as empty.
            AddGridVisibility = (listItem != null && listItem.Count > 0)
                || (historyItemViewCollection != null && historyItemViewCollection.Count > 0) ?
                Visibility.Collapsed : Visibility.Visible;
            // Window state uses the down delete button. A Hidden state on either button becomes
            // Visible on the down button, the top button is collapsed, and with history open the
            // window middle grid replaces the floating one.
            if (!mainControl.IsFloatingState) {
                WindowAddScrollVisibility = AddGridVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                FloateAddScrollVisibility = Visibility.Collapsed;
                if (BtnDownDeleteVisibility == Visibility.Hidden || BtnDeleteVisibility == Visibility.Hidden) {
                    BtnDownDeleteVisibility = Visibility.Visible;
                }
                BtnDeleteVisibility = Visibility.Collapsed;
                if (mainControl.IsOpenHistory) {
                    mainControl.FloateMidGridVisibility = Visibility.Collapsed;
                    mainControl.WindowMidGridVisibility = Visibility.Visible;
                }
            } else {
                // Floating state mirrors the window branch. A Hidden state on either button
                // becomes Visible on the top button, the down button is collapsed, and with
                // history open the language-dependent floating grid is shown.
                FloateAddScrollVisibility = AddGridVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                WindowAddScrollVisibility = Visibility.Collapsed;
                if (BtnDownDeleteVisibility == Visibility.Hidden || BtnDeleteVisibility == Visibility.Hidden) {
                    BtnDeleteVisibility = Visibility.Visible;
                }
                BtnDownDeleteVisibility = Visibility.Collapsed;
                if (mainControl.IsOpenHistory) {
                    mainControl.WindowMidGridVisibility = Visibility.Collapsed;
                    mainControl.SetFloatGridVisiblity();
                }
            }

            // Picks the content margin: one value for window state with the down delete button
            // visible, another for window state with it collapsed, and the floating margin in any
            // other case.
            if (mainControl.BtnDownDeleteVisibility == Visibility.Visible && mainControl.displayStatus == DisplayStatus.WINDOWSTATE) {
                MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTMARGIN;
            } else if (mainControl.BtnDownDeleteVisibility == Visibility.Collapsed && mainControl.displayStatus == DisplayStatus.WINDOWSTATE) {
                MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTCHECKEDMARGIN;
            } else {
                MainWindow.GetInstance().gridContent.Margin = MainWindow.FLOATEGRIDCONTENTMARGIN;
            }

            // The circulation button shows whenever at least one file is checked.
            BtnCirculationVisibility = (DicCheckedInfoCollection == null || DicCheckedInfoCollection.Count == 0) ?
                Visibility.Collapsed : Visibility.Visible;
            // Runs last, so an empty view always ends with both delete buttons collapsed, whatever
            // the branches above set.
            if (AddGridVisibility == Visibility.Visible) {
                BtnDeleteVisibility = Visibility.Collapsed;
                BtnDownDeleteVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Removes every checked file from its group, from the lookups and from storage in one pass
        /// under locker. A group is dropped from the list that holds it when no files are left or
        /// its listItemIsLoad flag is false. A group left with one file has that file's DocNum set
        /// to 1 and is refreshed.
        /// </summary>
        public void DeleteSelectedItem() {
            lock (locker) {
                // With nothing checked, the method only logs and leaves all state untouched.
                if (mainControl.DicCheckedInfoCollection == null || mainControl.DicCheckedInfoCollection.Count == 0) {
                    Logger.Error("[TransferStation] there is no content been checked");
                    return;
                }

                List<long> idList = new List<long>();
                if (idList == null) {
                    Logger.Error("[TransferStation] create id list failed while delete selected item");
                    return;
                }

                foreach (var item in mainControl.DicCheckedInfoCollection) {
                    CommonFileInfo commonFileInfo = item.Key;
                    ItemViewCollection itemViewCollection = item.Value;

                    // Ids are gathered so that storage is updated with a single DeleteValueWithID
                    // call after the loop.
                    long tempId = commonFileInfo.Id;
                    idList.Add(tempId);

                    itemViewCollection.itemViewCollectionModel.DeleteCommonFileInfo(commonFileInfo);
                    // Example: a group holding files A and B with only B checked keeps A and goes
                    // to the single-file branch; with both checked it becomes empty and is
                    // removed.
                    if (itemViewCollection.itemViewCollectionModel.commonFileInfoList.Count == 0 || !itemViewCollection.itemViewCollectionModel.listItemIsLoad) {     //历史导致listitem的count比commonFileInfoList小
                        itemViewCollection.isWork = false;
                        if (mainControl.ListItem.Contains(itemViewCollection)) {
                            mainControl.ListItem.Remove(itemViewCollection);
                        } else if (mainControl.HistoryItemViewCollection.Contains(itemViewCollection)) {
                            mainControl.HistoryItemViewCollection.Remove(itemViewCollection);
                        }
                        itemViewCollection = null;
                    } else if (itemViewCollection.itemViewCollectionModel.commonFileInfoList.Count == 1) {
                        itemViewCollection.itemViewCollectionModel.ListItem[0].itemViewModel.DocNum = 1;
                        itemViewCollection.UpdateContext();  //删除后如果前台只有1个文件了，单个文件时要特别处理
                    }
                    // Every checked file leaves DicAllInfoCollection, whether or not its group
                    // survived.
                    mainControl.DicAllInfoCollection.Remove(commonFileInfo);
                }

                ContentSaveHelper.GetInstance().DeleteValueWithID(idList);

                // The selection is emptied only after the loop, because the loop enumerates
                // DicCheckedInfoCollection and changing a Dictionary during foreach throws.
                mainControl.DicCheckedInfoCollection.Clear();
                mainControl.SelectNum = mainControl.DicCheckedInfoCollection.Count;
                mainControl.listCheckedInfo.Clear();
                mainControl.BtnDeleteVisibility = Visibility.Collapsed;
                mainControl.BtnDownDeleteVisibility = Visibility.Collapsed;
                mainControl.BtnCirculationVisibility = Visibility.Collapsed;
                // When both lists end up empty, the empty add area comes back and both add-scroll
                // areas are hidden directly, not through UpdateContext.
                if (mainControl.ListItem.Count == 0 && mainControl.HistoryItemViewCollection.Count == 0) {
                    mainControl.IsSelectAll = false;
                    mainControl.AddGridVisibility = Visibility.Visible;
                    mainControl.FloateAddScrollVisibility = Visibility.Collapsed;
                    mainControl.WindowAddScrollVisibility = Visibility.Collapsed;
                }

                /* 为控制图标位置，当前按钮放在最后一个 */
                if (mainControl.BtnDownDeleteVisibility == Visibility.Visible && mainControl.displayStatus == DisplayStatus.WINDOWSTATE) {
                    MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTMARGIN;
                } else if (mainControl.BtnDownDeleteVisibility == Visibility.Collapsed && mainControl.displayStatus == DisplayStatus.WINDOWSTATE) {
                    // In window state this is the branch taken, since the down delete button was
                    // set to Collapsed a few lines above; in floating state the margin is left
                    // unchanged.
                    MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTCHECKEDMARGIN;
                }
            }
        }

        /// <summary>
        /// Empties the live list and history, clears every lookup and the selection, and asks
        /// storage to delete everything, passing whether history is open. The view then shows the
        /// empty add area and no delete or circulation buttons.
        /// </summary>
        public void DeleteAllItem() {
            Logger.Debug("[TransferStation] delete all item begin");
            lock (locker) {
                // Each group is flagged isWork = false before its slot is cleared, so the flag is
                // already set when the collections are emptied below.
                for (int i = 0; i < mainControl.ListItem.Count; i++) {
                    ListItem[i].isWork = false;
                    mainControl.ListItem[i] = null;
                }

                for (int j = 0; j < mainControl.HistoryItemViewCollection.Count; j++) {
                    HistoryItemViewCollection[j].isWork = false;
                    mainControl.HistoryItemViewCollection[j] = null;
                }
                if (IsOpenHistory) {
                    ContentSaveHelper.GetInstance().DeleteAll(true);
                } else {
                    ContentSaveHelper.GetInstance().DeleteAll(false);
                }

                mainControl.ListItem.Clear();
                mainControl.HistoryItemViewCollection.Clear();
                mainControl.DicAllInfoCollection.Clear();
                mainControl.DicCheckedInfoCollection.Clear();
                mainControl.SelectNum = mainControl.DicCheckedInfoCollection.Count;
                mainControl.ListCheckedInfo.Clear();
                mainControl.BtnDeleteVisibility = Visibility.Collapsed;
                mainControl.BtnDownDeleteVisibility = Visibility.Collapsed;
                mainControl.BtnCirculationVisibility = Visibility.Collapsed;
                mainControl.AddGridVisibility = Visibility.Visible;
                mainControl.FloateAddScrollVisibility = Visibility.Collapsed;
                mainControl.WindowAddScrollVisibility = Visibility.Collapsed;

                /* 为控制图标位置，当前按钮放在最后一个 */
                if (mainControl.BtnDownDeleteVisibility == Visibility.Visible && mainControl.displayStatus == DisplayStatus.WINDOWSTATE) {
                    MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTMARGIN;
                } else if (mainControl.BtnDownDeleteVisibility == Visibility.Collapsed && mainControl.displayStatus == DisplayStatus.WINDOWSTATE) {
                    // As in DeleteSelectedItem, the down delete button was collapsed just above,
                    // so window state takes this branch.
                    MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTCHECKEDMARGIN;
                }
            }
        }

        //用来检测获取到的历史信息是否合法，如果组总数大于15则表示不合法
        private bool CheckHistoryGroupValid(ref List<CommonFileInfo> fileInfoList, long id) {
            // Accepts a group only when it has at most 15 files and their ids rise strictly,
            // starting at id or above. Example: with id 10, the ids 10, 11, 12 pass, while 10, 10
            // or 9, 10 fail. On failure the list is emptied through ref, and the group row with
            // this id is deleted from storage.
            bool temp = true;
            long topId = id - 1;
            if (fileInfoList.Count <= 15) {
                foreach (CommonFileInfo item in fileInfoList) {    // 检测当前文件组中的文件id是否处于正常连续状态，如果不是直接删除当前组
                    if (item.Id <= topId) {
                        temp = false;
                        break;
                    } else {
                        topId = item.Id;
                    }
                }
                if (temp == true) {
                    return temp;
                }
            }

            // Reached when the group has more than 15 files or its ids are out of order; clearing
            // the caller's list means the next group starts empty.
            fileInfoList.Clear();
            List<long> idList = new List<long>();
            if (idList == null) {
                Logger.Error("[TransferStation] create id list failed while delete history group");
                return false;
            }

            idList.Add(id);
            ContentSaveHelper.GetInstance().DeleteGroup(idList);      //删除错误文件组
            return false;
        }

        //删除无效节点，无效节点是由于bat文件传递文件个数过长导致的数据库崩溃
        private void DeleteResInfo(List<CommonFileInfo> fileInfoList) {
            // Deletes the given files' rows by id; an empty list is logged and ignored.
            // GetHistoryInfo calls it with its working list once the history load has run.
            if (fileInfoList.Count <= 0) {
                Logger.Debug("[TransferStation] file info count can't be less than 1");
                return;
            }
            List<long> idList = new List<long>();
            if (idList == null) {
                Logger.Error("[TransferStation] create id list failed while delete history group");
                return;
            }
            foreach (CommonFileInfo item in fileInfoList) {
                idList.Add(item.Id);
            }

            ContentSaveHelper.GetInstance().DeleteValueWithID(idList);
        }

        /// <summary>
        /// Loads history groups from storage in the order returned for "DESC". A worker thread
        /// converts each row to a CommonFileInfo, then queues one dispatcher call per converted
        /// row. Those calls rebuild groups in a shared working list, closing a group whenever a row
        /// has FirstItemFlag 1.
        /// </summary>
        public void GetHistoryInfo() {
            // IsOpenHistory is set before loading, so UpdateContext and DeleteAllItem treat
            // history as open even when there is nothing to load.
            IsOpenHistory = true;

            // An empty table ends the load after logging, with IsOpenHistory left true.
            List<ContentSaveHelper.TableParam> tableList = ContentSaveHelper.GetInstance().GetHistoryTable("DESC");
            if (tableList.Count < 1) {
                Logger.Error("[TransferStation] file info count can't be less than 1");
                return;
            }

            List<CommonFileInfo> fileInfoList = new List<CommonFileInfo>();
            if (fileInfoList == null) {
                Logger.Error("[TransferStation] create file info failed");
                return;
            }
            // Rows whose conversion yields null are left out of this map, so they never reach a
            // group.
            Dictionary<ContentSaveHelper.TableParam, CommonFileInfo> commonFileInfos = new Dictionary<ContentSaveHelper.TableParam, CommonFileInfo>();

            Thread transTableInfoThread = new Thread(() => {
                foreach (ContentSaveHelper.TableParam item in tableList) {
                    CommonFileInfo commonFileInfo = DragEventControl.GetInstance().TransTableInfo(item);
                    if (commonFileInfo == null) {
                        Logger.Warn("this commonFileInfo is null");
                    } else {
                        commonFileInfos.Add(item, commonFileInfo);
                    }
                }

                // Each converted row gets its own InvokeAsync call, so group and collection
                // changes happen on the dispatcher thread that owns the bound collections.
                foreach (ContentSaveHelper.TableParam key in commonFileInfos.Keys) {
                    {
                        //使用此方式进行UI控件更新，可避免不能执行的问题
                        Application.Current.Dispatcher.InvokeAsync(delegate {        //用于更新界面UI控件
                            CommonFileInfo tempCommonFileInfo = commonFileInfos[key];
                            if (tempCommonFileInfo != null) {// 查询历史记录的时候出现了空指针
                                // Each row goes to the front of the working list, so the group
                                // ends up in reverse of the order the rows are handled. Example:
                                // rows handled as c, b, a give the list a, b, c.
                                if (fileInfoList.Count > 0) {
                                    fileInfoList.Insert(0, tempCommonFileInfo);
                                } else {
                                    fileInfoList.Add(tempCommonFileInfo);
                                }
                            }

                            // A row with FirstItemFlag 1 closes the current group. The group is
                            // built into an ItemViewCollection and kept only if
                            // CheckHistoryGroupValid accepts it, with key.Id as the lowest allowed
                            // file id.
                            if (key.FirstItemFlag == 1) {
                                ItemViewCollection itemViewCollection = new ItemViewCollection(fileInfoList);
                                if (CheckHistoryGroupValid(ref fileInfoList, key.Id)) {
                                    if (itemViewCollection != null) {
                                        lock (locker) {
                                            // Files already mapped from the live list keep their
                                            // mapping, and the rest point to this history group.
                                            // Assigning the collection back raises the
                                            // notification and reruns UpdateContext.
                                            ObservableCollection<ItemViewCollection> tempHistoryItemViewCollection = HistoryItemViewCollection;
                                            tempHistoryItemViewCollection.Add(itemViewCollection);
                                            itemViewCollection.isWork = true;
                                            // 避免出现异常情况导致文件最后拖回桌面可能会有影响，即已转换
                                            foreach (CommonFileInfo commItem in itemViewCollection.itemViewCollectionModel.commonFileInfoList) {
                                                if (!DicAllInfoCollection.Keys.Contains(commItem)) {
                                                    DicAllInfoCollection.Add(commItem, itemViewCollection);
                                                }
                                            }
                                            HistoryItemViewCollection = tempHistoryItemViewCollection;
                                        }

                                        CreateFileMonitor(itemViewCollection, fileInfoList);
                                        // A fresh working list starts the next group, leaving the
                                        // previous list with the finished group and its monitor.
                                        fileInfoList = new List<CommonFileInfo>();
                                        if (fileInfoList == null) {
                                            Logger.Error("[TransferStation] failed to create file info list");
                                            return;
                                        }
                                    }
                                }
                            }
                        });
                    }
                }
            });
            if (transTableInfoThread == null) {
                Logger.Error("create TransTableInfo thread failed!");
            } else {
                // Join blocks the caller until the worker has converted every row and queued its
                // dispatcher calls. The queued calls themselves run afterwards on the dispatcher
                // thread, in queue order.
                transTableInfoThread.Start();
                // 用于阻塞等待transTableInfoThread线程结束
                transTableInfoThread.Join();               //必须等待线程执行完成
            }

            // 删除多余的节点，此处为剩余节点
            DeleteResInfo(fileInfoList);
        }

        /// <summary>
        /// Drops all history groups from memory under locker. Every file they hold is removed from
        /// DicAllInfoCollection, DicCheckedInfoCollection and ListCheckedInfo, then each group is
        /// flagged isWork = false and the collection is cleared. Stored rows are left in place.
        /// </summary>
        public void CloseHistoryInfo() {
            Logger.Warn("[TransferStation] close history");
            lock (locker) {
                IsOpenHistory = false;
                foreach (ItemViewCollection item in HistoryItemViewCollection) {
                    foreach (CommonFileInfo commonFileInfo in item.itemViewCollectionModel.commonFileInfoList) {       //清理历史中相关的镜像
                        if (DicAllInfoCollection.Keys.Contains(commonFileInfo)) {
                            DicAllInfoCollection.Remove(commonFileInfo);
                        }
                        if (DicCheckedInfoCollection.Keys.Contains(commonFileInfo)) {
                            DicCheckedInfoCollection.Remove(commonFileInfo);
                        }
                        if (ListCheckedInfo.Contains(commonFileInfo)) {
                            ListCheckedInfo.Remove(commonFileInfo);
                        }
                    }
                }

                for (int j = 0; j < HistoryItemViewCollection.Count; j++) {
                    HistoryItemViewCollection[j].isWork = false;
                    HistoryItemViewCollection[j] = null;
                }
                HistoryItemViewCollection.Clear();
            }

        }

        /// <summary>
        /// Starts DirMonitorFunc on a new thread unless the loop flag is already set, so the
        /// constructor starts at most one monitor thread.
        /// </summary>
        private void CreateDirMonitor() {
            if (isMonitorDir == false) {
                isMonitorDir = true;
                dirMonitorThread = new Thread(new ThreadStart(DirMonitorFunc));
                if (dirMonitorThread != null) {
                    dirMonitorThread.Start();
                } else {
                    isMonitorDir = false;
                }
            }
        }

        /// <summary>
        /// Builds one DragFileMonitor for a group and watches each file path. The monitor joins
        /// fileMonitorList only when every file is of type DOC and every AddFileMonitor call
        /// returns 0. The first non-DOC file or non-zero result ends the method without registering
        /// it, so a group with any other file type gets no monitor.
        /// </summary>
        public void CreateFileMonitor(ItemViewCollection itemViewCollection, List<CommonFileInfo> commonFileInfoList) {
            DragFileMonitor fileMonitor = new DragFileMonitor(itemViewCollection);
            if (fileMonitor == null) {
                Logger.Error("[TransferStation] failed to create file monitor for item");
                return;
            }
            for (int i = 0; i < commonFileInfoList.Count; i++) {
                if (commonFileInfoList[i].FileType != FileTypeEnum.DOC) {
                    Logger.Error("[TransferStation] file type is not doc");
                    return;
                } else {
                    if (fileMonitor.AddFileMonitor(commonFileInfoList[i].FilePath) != 0) {
                        Logger.Error("[TransferStation] failed to add file monitor for file " + i);
                        fileMonitor = null;
                        return;
                    }
                }
            }
            lock (locker) {
                fileMonitorList.Add(fileMonitor);
            }
        }

        /// <summary>
        /// Adds a new group of dragged-in files at the top of the live list, maps each file to it,
        /// starts its file monitor, then updates the usage statistics.
        /// </summary>
        public void AddItemView(List<CommonFileInfo> commonFileInfoList) {
            ItemViewCollection itemViewCollection = null;
            lock (locker) {
                itemViewCollection = new ItemViewCollection(commonFileInfoList);
                if (itemViewCollection == null) {
                    Logger.Error("[TransferStation] new item failed");
                    return;
                }
                IsSelectAll = false;                                 //由于用拖动方式，新增的放在最前面，重置全选状态，
                ObservableCollection<ItemViewCollection> tempListItem = ListItem;
                if (tempListItem.Count > 0) {
                    tempListItem.Insert(0, itemViewCollection);
                } else {
                    tempListItem.Add(itemViewCollection);
                }
                itemViewCollection.isWork = true;
                // Assigning the same collection back raises the change notification and reruns
                // UpdateContext, which hides the empty add area.
                ListItem = tempListItem;
                foreach (CommonFileInfo item in commonFileInfoList) {
                    // Dictionary.Add throws if a file object is already a key, so no file passed
                    // here may be mapped yet.
                    DicAllInfoCollection.Add(item, itemViewCollection);
                }
            }

            // The monitor is created outside this lock; CreateFileMonitor takes locker only to
            // append to fileMonitorList.
            CreateFileMonitor(itemViewCollection, commonFileInfoList);
            // MaxGroupNum and MaxTotalNum keep the largest group count and file count seen in the
            // live list, without history groups. Example: groups of 3 and 2 files give allFilesNum
            // 5, which replaces a stored maximum of 4.
            if (ListItem.Count > DataReporter.GetInstance().usingInfoModel.MaxGroupNum) {
                DataReporter.GetInstance().usingInfoModel.MaxGroupNum = ListItem.Count;
            }
            int allFilesNum = 0;
            foreach (ItemViewCollection item in ListItem) {
                allFilesNum += item.itemViewCollectionModel.commonFileInfoList.Count;
            }
            if (allFilesNum > DataReporter.GetInstance().usingInfoModel.MaxTotalNum) {
                DataReporter.GetInstance().usingInfoModel.MaxTotalNum = allFilesNum;
            }
            // Each call adds one drag-in event, plus the number of files in this group, to the
            // running totals.
            DataReporter.GetInstance().usingInfoModel.TotalDragInNum = DataReporter.GetInstance().usingInfoModel.TotalDragInNum + commonFileInfoList.Count;
            DataReporter.GetInstance().usingInfoModel.DragInTimes = DataReporter.GetInstance().usingInfoModel.DragInTimes + 1;
        }

        /// <summary>
        /// Background loop. Every 300 ms it moves monitors whose CheckItemViewCollectionStatus
        /// returns false out of fileMonitorList under locker, then releases them. After Uninit
        /// clears isMonitorDir, the loop ends and every remaining monitor is released under locker
        /// and the list emptied.
        /// </summary>
        private void DirMonitorFunc() {
            List<DragFileMonitor> freeMonitorList = new List<DragFileMonitor>();
            if (freeMonitorList == null) {
                Logger.Error("[TransferStation] create freeMonitorList failed");
                return;
            }
            while (isMonitorDir) {
                lock (locker) {
                    for (int i = 0; i < fileMonitorList.Count; i++) {
                        if (fileMonitorList[i].CheckItemViewCollectionStatus() == false) {
                            freeMonitorList.Add(fileMonitorList[i]);
                            // After RemoveAt the next entry shifts into index i, so i is
                            // decremented to check it. Example: with three monitors and the first
                            // inactive, the loop removes it and then checks the former second
                            // entry at index 0.
                            fileMonitorList.RemoveAt(i);
                            Logger.Debug("[TransferStation] remove fileMonitor, idx is " + i);
                            i--;
                        }
                    }
                }
                // Release runs after locker is dropped, so the lock is not held while monitors are
                // released.
                foreach (DragFileMonitor dragFileMonitor in freeMonitorList) {
                    dragFileMonitor.ReleaseFileMonitor();
                }
                freeMonitorList.Clear();
                Thread.Sleep(300);
            }
            lock (locker) {
                foreach (DragFileMonitor dragFileMonitor in fileMonitorList) {
                    dragFileMonitor.ReleaseFileMonitor();
                }
                fileMonitorList.Clear();
            }
        }

        /// <summary>
        /// Only clears the loop flag and does not wait for the thread. Monitors are released by
        /// DirMonitorFunc after this returns, once its current 300 ms sleep ends.
        /// </summary>
        public void Uninit() {
            if (isMonitorDir && dirMonitorThread != null) {
                isMonitorDir = false;
            }
            Logger.Warn("[TransferStation] main ctrl has been deinitialized!");
        }

        /* 还原之前点选的item为初始状态 */
        public void ResetItemView() {
            // With no item selected, this only logs and returns.
            if (mainControl == null || mainControl.seleteItemView == null) {
                Logger.Error("ItemView reset failed");
                return;
            }
            mainControl.seleteItemView.ResetHoveredBorderStatus();
            mainControl.seleteItemView = null;
        }

        /// <summary>
        /// Shows the Chinese middle grid when the current language is zh-cn in any letter case, and
        /// the foreign grid otherwise; only the chosen grid's visibility is changed.
        /// </summary>
        public void SetFloatGridVisiblity() {
            if (string.Compare(App.currentLang.ToLower(), "zh-cn") == 0) {
                FloateMidGridVisibility = Visibility.Visible;
            } else {
                FloateForeignVisibility = Visibility.Visible;
            }
        }
    }
}
