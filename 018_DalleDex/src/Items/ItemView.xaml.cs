/*
 * Shows one stored entry (a file, text, HTML or image, or the head of a group when DocNum is above
 * 1) and turns mouse, stylus and checkbox input on it into selection changes, drag-outs and
 * deletions. Selection state is shared on the MainControl singleton: DicCheckedInfoCollection maps
 * each checked entry to its group, and ListCheckedInfo keeps the same entries in order.
 * CheckClick, AllCheck, AllNotCheck and Delete update both together, and IsCheck then sets the
 * toolbar buttons and content margin. A drag starts in ItemView_MouseLeftButtonDown and
 * ItemView_MouseMove once a left press moves far enough, or after a stylus long press. It then
 * goes through CheckedDrag or UnCheckedDrag to DoDrag, which packs the entries into path, text,
 * HTML and QQFormat strings. ExecuteDrag hands these to IPCHelper and updates the usage counters
 * in DataReporter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DalleDex.Common;
using TransferStation.Models;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace DalleDex.Items {
    public partial class ItemView : UserControl {
        /// <summary>
        /// Set as the DataContext. Other ItemViews read and write it directly, for example when
        /// AllCheck checks every child of a group.
        /// </summary>
        public ItemViewModel itemViewModel;
        /// <summary>
        /// Cached from MainControl.Instance() in the constructor. The visibility test that runs
        /// before it is assigned calls Instance() directly.
        /// </summary>
        MainControl mainControl;
        /// <summary>
        /// (defaultX, defaultY) is written to BtnStartPoint on button release, so a stale press
        /// point is not left behind.
        /// </summary>
        private const int defaultX = -1;
        private const int defaultY = -1;
        /// <summary>
        /// A left press must move at least this far from BtnStartPoint before a drag starts. A
        /// distance of 9.9 returns, and 10 or more drags, so small jitter still ends as a click
        /// that reaches CheckClick.
        /// </summary>
        private const int rangeOfErrors = 10;

        /// <summary>
        /// Gate for StartDrag. StartDrag clears it before doing anything, and CheckedDrag and
        /// UnCheckedDrag set it back after the drag returns. A second StartDrag reached while a
        /// drag is still running returns at once.
        /// </summary>
        private bool locker = true;
        /// <summary>
        /// Written on the UI thread and polled by the long-press thread. Button up or stylus leave
        /// clears it, which cancels a pending long press.
        /// </summary>
        private bool isStylusButtonDown = false;
        /// <summary>
        /// Long-press threshold in milliseconds. Grid_StylusButtonDown polls against it in 50 ms
        /// steps.
        /// </summary>
        private const int LongPressInterval = 600;
        /// <summary>
        /// True only between a left press on this view and its release. MouseMove needs it, so a
        /// drag can start only from a press that began here. Zoom-window mode clears it.
        /// </summary>
        private bool isPreviewDown = false;

        public ItemView(CommonFileInfo info, int docNum) {
            InitializeComponent();
            this.itemViewModel = new ItemViewModel(info, docNum);
            // If either delete toolbar is already visible, the list is in selection mode, so a
            // newly built item shows its checkbox at once.
            if (MainControl.Instance().BtnDeleteVisibility == Visibility.Visible || MainControl.Instance().BtnDownDeleteVisibility == Visibility.Visible) {
                this.itemViewModel.ItemCheckedVisibility = Visibility.Visible;
            }
            this.DataContext = this.itemViewModel;
            mainControl = MainControl.Instance();
            // Reads the icon size from the view model, so it must run after the view model is
            // created.
            CheckIconBorderThickness();
            // isITVersion hides the per-item circulation button entirely. ItemView_MouseMove still
            // sets its enabled state and opacity.
            if (mainControl.isITVersion) {
                singleCirculation.Visibility = Visibility.Collapsed;
            }
            FlipThePicture();
        }

        /// <summary>
        /// Needs Application.Current.Properties["Text_Direction"] to hold a bool before any
        /// ItemView is built. A missing key makes the unboxing cast throw and the constructor fail.
        /// True mirrors the whole item right to left.
        /// </summary>
        void FlipThePicture() {
            bool istrue;
            istrue = (bool)Application.Current.Properties["Text_Direction"];
            FlowDirection = istrue ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public void UpdateContext() {
            itemViewModel?.UpdateContext();
        }

        void ItemView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Only one ItemView is the shared seleteItemView. The previous one is reset before
            // this view takes the slot.
            if (mainControl.seleteItemView != this && mainControl.seleteItemView != null) {
                mainControl.ResetItemView();
            }
            mainControl.seleteItemView = this;
            // The press point and item Id are stored on MainControl. MouseMove measures drag
            // distance from the point, and MouseLeftButtonUp uses the Id to tell a click from a
            // press that ended elsewhere.
            mainControl.BtnStartPoint = e.GetPosition(this);
            mainControl.btnDownItemId = itemViewModel.commonFileInfo.Id;
            isPreviewDown = true;
        }

        void ItemView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            isPreviewDown = false;
            mainControl.BtnStartPoint = new Point(defaultX, defaultY);
            // A press on another item released over this one clears btnDownItemId to 0 and is not
            // treated as a click.
            if (mainControl.btnDownItemId != itemViewModel.commonFileInfo.Id) {
                mainControl.btnDownItemId = 0;
                return;
            }
            // IsallowClick is false while the pointer is over the checkbox. CkBox_Click then does
            // the toggle, so CheckClick does not run twice for one click.
            if (itemViewModel.IsallowClick) {
                CheckClick();
            }
        }

        private void ItemView_MouseMove(object sender, MouseEventArgs e) {
            // Mouse moves promoted from stylus input are ignored. Stylus drags use the long-press
            // path instead.
            if (e.StylusDevice != null) {
                Logger.Debug("Grid_PreviewMouseMove e.StylusDevice != null");
                return;
            }
            // The hover border and circulation button appear only outside selection mode. While a
            // transfer runs, the button stays visible but is disabled and dimmed to 0.4 opacity.
            if (mainControl.BtnDeleteVisibility != Visibility.Visible && mainControl.BtnDownDeleteVisibility != Visibility.Visible) {
                itemViewModel.HoveredBorderVisibility = Visibility.Visible;
                if (mainControl.IsTransfering) {
                    singleCirculation.IsEnabled = false;
                    singleCirculation.Opacity = 0.4;
                } else {
                    singleCirculation.IsEnabled = true;
                    singleCirculation.Opacity = 1;
                }
            }
            // The group's child list loads lazily the first time any member is hovered.
            // CheckedDrag, UnCheckedDrag and AllCheck read that list later.
            if (mainControl.DicAllInfoCollection.ContainsKey(itemViewModel.commonFileInfo) &&
                !mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo].itemViewCollectionModel.listItemIsLoad)
            {
                mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo].itemViewCollectionModel.LoadommonInfos();
            }

            // During any window or file drag, hovering stops here. Passing over other items does
            // not move seleteItemView or start a second drag.
            if (MainWindow.GetInstance().isDrag || MainWindow.GetInstance().isDragMoreDouble ||
                GlobalStateManager.GetInstance().IsFileDraggingOut) {
                Logger.Debug("Grid_PreviewMouseMove return");
                Logger.Debug(string.Format("MainWindow.GetInstance().isDrag:{0}", MainWindow.GetInstance().isDrag));
                Logger.Debug(string.Format("MainWindow.GetInstance().isDragMoreDouble:{0}", MainWindow.GetInstance().isDragMoreDouble));
                return;
            }
            if (mainControl.seleteItemView != this && mainControl.seleteItemView != null)
            {
                mainControl.ResetItemView();
            }
            mainControl.seleteItemView = this;
            // Hovering reveals the checkbox. Grid_MouseLeave hides it again unless the item is
            // checked or selection mode is on.
            itemViewModel.ItemCheckedVisibility = Visibility.Visible;
            // In the zoom window, items cannot be dragged. Clearing isPreviewDown stops the rest
            // of this press from starting a drag even after leaving zoom mode.
            if (mainControl.isZoomWindow) {
                isPreviewDown = false;
                Logger.Debug("ItemView_MouseMove isPreviewDown = false");
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed && sender != null && isPreviewDown) {
                // Moves routed from the checkbox or a Rectangle never start a drag.
                if (sender is CheckBox) {
                    Logger.Warn("mouse in CheckBox");
                    return;
                }
                if (sender is Rectangle) {
                    Logger.Warn("mouse in Rectangle");
                    return;
                }
                Point currentPoint = e.GetPosition(this);
                double distance = UICommonTools.GetDistance(mainControl.BtnStartPoint, currentPoint);
                if (distance < rangeOfErrors) {
                    Logger.Debug("distance : " + distance);
                    return;
                }
                // The reset steps after the drag call run as soon as CheckedDrag or UnCheckedDrag
                // returns, so every flag set here is restored on the same path.
                MouseHookTools.StopMouseHook();
                //标记正在进行文件拖动的状态
                GlobalStateManager.GetInstance().IsFileDraggingOut = true;
                //禁用主窗口的拖拽接收功能，防止拖拽冲突
                MainWindow.GetInstance().mainArea.AllowDrop = false;
                //禁用滚动视图的鼠标交互事件，避免拖拽时干扰滚动操作
                MainWindow.GetInstance().scrollViewer.IsEnabled = false;
                //检查当前选中的项是否是可拖拽的
                if (itemViewModel.ItemChecked != false) {
                    //调用方法检查是否可以拖拽
                    CheckedDrag();
                } else
                {
                    UnCheckedDrag();
                }
                //拖拽结束后重置拖拽状态
                GlobalStateManager.GetInstance().IsFileDraggingOut = false;
                //重新启用主窗口的拖拽接收功能
                MainWindow.GetInstance().mainArea.AllowDrop = true;
                //重新启用主窗口的滚动交互功能
                MainWindow.GetInstance().scrollViewer.IsEnabled = true;
                //在拖拽操作完成后恢复鼠标钩子，以便监听鼠标事件
                MouseHookTools.StartMouseHook();
            }
        }

        /// <summary>
        /// Used when this item is checked or partly checked (ItemChecked true or null). It drags
        /// the whole checked set, which can span several groups, not only this item.
        /// </summary>
        void CheckedDrag() {
            Logger.Debug("CheckedDrag Start");
            // With nothing checked, the drag is dropped. locker is not touched on this path.
            if (mainControl.DicCheckedInfoCollection.Count <= 0 || mainControl.ListCheckedInfo.Count <= 0) {
                Logger.Warn("DicCheckedInfoCollection Or ListCheckedInfo count is 0");
                return;
            }
            // A single entry must itself be checked. A group head that is not in the list falls
            // through to the child test below.
            if (!mainControl.ListCheckedInfo.Contains(itemViewModel.commonFileInfo))
            {
                if (itemViewModel.DocNum.Equals(1)) {
                    Logger.Warn("ListCheckedInfo not contains commonFileInfo and docnum is 1");
                    return;
                }
            }
            // For a group, one checked child is enough. For example, a group of three with only
            // its second child checked passes, and StartDrag then drags all of ListCheckedInfo.
            if (itemViewModel.DocNum > 1) {
                bool isContain = false;
                foreach (CommonFileInfo item in mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo].itemViewCollectionModel.commonFileInfoList) {
                    if (mainControl.ListCheckedInfo.Contains(item)) {
                        isContain = true;
                        break;
                    }
                }
                if (!isContain) {
                    Logger.Warn("isContain is false");
                    return;
                }
            }
            StartDrag();
            // Re-arms StartDrag after the drag and after any early return inside StartDrag.
            locker = true;
        }

        /// <summary>
        /// An unchecked item ignores the checked set. It drags just itself, or every entry of its
        /// group when it heads one.
        /// </summary>
        void UnCheckedDrag() {
            Logger.Debug("UnCheckedDrag Start");
            List<CommonFileInfo> list = new List<CommonFileInfo>();
            if (itemViewModel.DocNum > 1) {
                // Uses the group's own commonFileInfoList rather than a copy. DoDrag and
                // ExecuteDrag only read it.
                list = mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo].itemViewCollectionModel.commonFileInfoList;
            } else {
                list.Add(itemViewModel.commonFileInfo);
            }
            DoDrag(list);
            locker = true;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e) {
            // The hover border stays while the circulation popup is open, because the popup is
            // anchored to this item's circulation button.
            if (!MainWindow.GetInstance().CirculationPopup.IsOpen) {
                itemViewModel.HoveredBorderVisibility = Visibility.Hidden;
            }
            // The checkbox hides only when all three hold: the item is strictly false, selection
            // mode is off, and the hover border is not visible. A partly checked (null) item keeps
            // its checkbox.
            if (itemViewModel.ItemChecked == false && mainControl.BtnDeleteVisibility != Visibility.Visible &&
                mainControl.BtnDownDeleteVisibility != Visibility.Visible && itemViewModel.HoveredBorderVisibility != Visibility.Visible) {
                itemViewModel.ItemCheckedVisibility = Visibility.Hidden;
            } else {
                itemViewModel.ItemCheckedVisibility = Visibility.Visible;
            }
        }

        void StartDrag() {
            if (!locker) {
                return;
            }
            // locker is cleared before the guards, so the caller must set it back. CheckedDrag
            // does this after StartDrag returns.
            locker = false;
            if (mainControl.DicCheckedInfoCollection == null || mainControl.DicCheckedInfoCollection.Count <= 0) {
                Logger.Debug("[StartDrag DicCheckedInfoCollection is null]");
                return;
            }
            if (mainControl.ListCheckedInfo == null || mainControl.ListCheckedInfo.Count <= 0) {
                Logger.Debug("[StartDrag ListCheckedId is null]");
                return;
            }
            DoDrag(mainControl.ListCheckedInfo);
        }

        void ExecuteDrag(CommonFormatInfo format, List<CommonFileInfo> DragCommonmFileInfo) {
            // The text count is a 0/1 flag, and so are the HTML and QQFormat counts below. fileNum
            // is the number of distinct existing paths DoDrag collected. For two text entries and
            // one file, this gives fileNum 1 and textNum 1.
            int textNum = Convert.ToInt32(!string.IsNullOrEmpty(format.Text));
            string html = null;
            if (!string.IsNullOrEmpty(format.Html)) {
                // The HTML and QQFormat pieces that DoDrag joined are wrapped into complete
                // payloads here. An empty piece stays null and its count is 0.
                html = CommonTools.CreateHtml(format.Html);
            }
            string qqFormat = null;
            if (!string.IsNullOrEmpty(format.QQFormat))
            {
                qqFormat = CommonTools.CreateQQUnicodeRichEditFormat(format.QQFormat);
            }
            DragDropParam dragDropParam = new DragDropParam {
                allFilePath = format.FilePath,
                text = textNum == 0 ? null : format.Text,
                html = html,
                qqFormat = qqFormat,
                fileNum = format.FileNum,
                textNum = textNum,
                htmlNum = Convert.ToInt32(!string.IsNullOrEmpty(html)),
                qqFormatNum = Convert.ToInt32(!string.IsNullOrEmpty(qqFormat))
            };
            try {
                // IsAllowShake is false only during the drag call and reporting. The finally block
                // restores it even when they throw, and any exception is only logged.
                MainApp.IsAllowShake = false;
                IPCHelper.ExecuteDragDrop(dragDropParam);
                DataReporter.GetInstance().RecordDragData(OperationType.DRAGOUT, 0, DeviceType.PC, DragCommonmFileInfo);
                DataReporter.GetInstance().usingInfoModel.DragOutTimes++;
                // Only the first entry from a history group adds to UseHistoryTimes. Every other
                // entry present in DicAllInfoCollection goes to the else branch. For three entries
                // from one history group, UseHistoryTimes rises by 1 and TotalDragOutNum by 2.
                // Entries missing from DicAllInfoCollection are not counted.
                bool isHistory = false;
                foreach (CommonFileInfo item in DragCommonmFileInfo) {
                    if (mainControl.DicAllInfoCollection.ContainsKey(item)) {
                        if (!isHistory && mainControl.HistoryItemViewCollection.Contains(mainControl.DicAllInfoCollection[item])) {
                            DataReporter.GetInstance().usingInfoModel.UseHistoryTimes++;
                            isHistory = true;
                        } else {
                            // Each Id is recorded in listBeenUsedId only once, however often it is
                            // dragged.
                            if (!DataReporter.GetInstance().listBeenUsedId.Contains(item.Id)) {
                                DataReporter.GetInstance().listBeenUsedId.Add(item.Id);
                            }
                            DataReporter.GetInstance().usingInfoModel.TotalDragOutNum++;
                        }
                    }
                }
            } catch {
                Logger.Error("[TransferStataion] do dragdrop failed");
            } finally {
                MainApp.IsAllowShake = true;
            }
        }

        /// <summary>
        /// Builds one CommonFormatInfo by appending the entries in list order. Each type adds only
        /// the formats it can supply, and ExecuteDrag derives the per-format counts from the
        /// result.
        /// </summary>
        void DoDrag(List<CommonFileInfo> DragCommonmFileInfo) {
            StringCollection filelist = new StringCollection();
            CommonFormatInfo format = new CommonFormatInfo();
            if (filelist == null || format == null) {
                Logger.Error("[TransferStataion] create listFile or format failed");
                return;
            }
            foreach (CommonFileInfo file in DragCommonmFileInfo) {
                switch (file.FileType) {
                    case FileTypeEnum.DOC:
                        // A document path is added once, and only if a file or directory exists
                        // there now. Paths are appended with a trailing "|", so two files a and b
                        // add "a|" then "b|", and FileNum rises by 2.
                        if (!filelist.Contains(file.FilePath) && (File.Exists(file.FilePath) || Directory.Exists(file.FilePath))) {
                            filelist.Add(file.FilePath);
                            format.FilePath = format.FilePath + file.FilePath + "|";
                            format.FileNum++;
                        }
                        break;
                    case FileTypeEnum.TEXT:
                        // The text is HTML-encoded into its own paragraph for the HTML payload,
                        // appended raw with a newline for plain text, and converted separately for
                        // QQFormat.
                        format.Html = format.Html + "<p>" + System.Web.HttpUtility.HtmlEncode(file.FullText) + "</p>\r\n";
                        format.Text = format.Text + file.FullText + "\n";
                        format.QQFormat += CommonTools.TransTextToQQUnicodeRichEditFormat(file.FullText);
                        break;
                    case FileTypeEnum.HTML:
                        string html = file.Html;
                        // The clipboard HTML is cut from its StartFragment marker up to, but not
                        // including, EndFragment, and then the end marker is added back. If there
                        // is no end marker, the cut runs to the end of the string. For
                        // "x<!--StartFragment-->ab<!--EndFragment-->",
                        // "<!--StartFragment-->ab<!--EndFragment-->\r\n" is appended.
                        int startHtml = html.IndexOf("<!--StartFragment-->");
                        int endHtml = html.IndexOf("<!--EndFragment-->");
                        // Without a start marker, the entry is skipped entirely, including its
                        // plain text and QQFormat.
                        if (startHtml < 0) {
                            Logger.Error("[TransferStataion] parse html formate failed");
                        } else {
                            endHtml = endHtml < 0 ? html.Length : endHtml;
                            string fragment = html.Substring(startHtml, endHtml - startHtml);
                            fragment += "<!--EndFragment-->\r\n";
                            format.Html += fragment;
                            format.Html += "\r\n";
                            if (!string.IsNullOrEmpty(file.FullText)) {
                                format.Text = format.Text + file.FullText + "\n";
                            }
                            format.QQFormat += file.UnicodeRichEditFormat;
                        }
                        break;
                    case FileTypeEnum.IMAGE:
                        // Images add only HTML and QQFormat built from the file path. They add no
                        // path to the file list and no plain text.
                        format.Html += CommonTools.CreateImageHtml(file.FilePath, file.ImageWidth, file.ImageHeight);
                        format.QQFormat += CommonTools.TransImageToQQUnicodeRichEditFormat(file.FilePath);
                        break;
                    default:
                        break;
                }
            }
            ExecuteDrag(format, DragCommonmFileInfo);
        }

        MemoryStream MakeMetafileStream(Bitmap image) {
            Graphics targetGraphics = null;
            Metafile metafile = null;
            MemoryStream destMs = new MemoryStream();
            try {
                using (targetGraphics = Graphics.FromImage(image)) {
                    IntPtr desktop = targetGraphics.GetHdc();
                    metafile = new Metafile(destMs, desktop);
                    targetGraphics.ReleaseHdc(desktop);
                }

                using (targetGraphics = Graphics.FromImage(metafile)) {
                    targetGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    targetGraphics.PixelOffsetMode = PixelOffsetMode.Half;
                    targetGraphics.DrawImage(image, 0, 0);
                }
            } finally {
                targetGraphics?.Dispose();
                metafile?.Dispose();
            }

            return destMs;
        }

        /// <summary>
        /// Anything checked shows the delete button that fits the current mode and the circulation
        /// button. An empty selection only closes the circulation popup and does not hide these
        /// buttons.
        /// </summary>
        void IsCheck() {
            if (mainControl.DicCheckedInfoCollection.Count > 0 && mainControl.ListCheckedInfo.Count > 0) {
                if (!mainControl.IsFloatingState) {
                    mainControl.BtnDownDeleteVisibility = Visibility.Visible;
                } else {
                    mainControl.BtnDeleteVisibility = Visibility.Visible;
                }
                mainControl.BtnCirculationVisibility = Visibility.Visible;
            } else if(MainWindow.GetInstance().CirculationPopup.IsOpen) {
                MainWindow.GetInstance().CirculationPopup.IsOpen = false;
            }
            // In window state, the content margin follows the bottom delete button: Visible picks
            // WINDOWGRIDCONTENTMARGIN and Collapsed picks the checked margin. Hidden leaves the
            // margin unchanged.
            if (mainControl.BtnDownDeleteVisibility == Visibility.Visible && mainControl.displayStatus == MainControl.DisplayStatus.WINDOWSTATE) {
                MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTMARGIN;
            } else if (mainControl.BtnDownDeleteVisibility == Visibility.Collapsed && mainControl.displayStatus == MainControl.DisplayStatus.WINDOWSTATE) {
                MainWindow.GetInstance().gridContent.Margin = MainWindow.WINDOWGRIDCONTENTCHECKEDMARGIN;
            }
        }

        /// <summary>
        /// Checks every loaded child view of this item's group and adds each to both collections
        /// once. Children not yet in ListItem are not checked, which is why CheckClick loads the
        /// group first.
        /// </summary>
        void AllCheck() {
            var grop = mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo];
            foreach (ItemView item in grop.itemViewCollectionModel.ListItem) {
                if (!mainControl.DicCheckedInfoCollection.Keys.Contains(item.itemViewModel.commonFileInfo)) {
                    mainControl.DicCheckedInfoCollection.Add(item.itemViewModel.commonFileInfo, grop);
                }
                if (!mainControl.ListCheckedInfo.Contains(item.itemViewModel.commonFileInfo)) {
                    mainControl.ListCheckedInfo.Add(item.itemViewModel.commonFileInfo);
                }
                item.itemViewModel.ItemChecked = true;
                item.itemViewModel.ItemCheckedVisibility = Visibility.Visible;
            }
            IsCheck();
        }

        /// <summary>
        /// Reverses AllCheck for the same group. It skips null views and removes each entry from
        /// both collections only if it is present.
        /// </summary>
        void AllNotCheck() {
            foreach (ItemView item in MainControl.Instance().DicAllInfoCollection[itemViewModel.commonFileInfo].itemViewCollectionModel.ListItem) {
                if (item != null) {
                    item.itemViewModel.ItemChecked = false;
                    if (mainControl.DicCheckedInfoCollection.Keys.Contains(item.itemViewModel.commonFileInfo)) {
                        mainControl.DicCheckedInfoCollection.Remove(item.itemViewModel.commonFileInfo);
                    }
                    if (mainControl.ListCheckedInfo.Contains(item.itemViewModel.commonFileInfo)) {
                        mainControl.ListCheckedInfo.Remove(item.itemViewModel.commonFileInfo);
                    }
                }
            }
            IsCheck();
        }

        /// <summary>
        /// Any click first shows checkboxes on every current item, and on history items when
        /// history is open, which puts the list into selection mode.
        /// </summary>
        void CheckClick() {
            try {
                foreach (var item in mainControl.ListItem) {
                    foreach (var child in item.itemViewCollectionModel.ListItem) {
                        child.itemViewModel.ItemCheckedVisibility = Visibility.Visible;
                    }
                }
                if (mainControl.IsOpenHistory) {
                    foreach (var item in mainControl.HistoryItemViewCollection) {
                        foreach (var child in item.itemViewCollectionModel.ListItem) {
                            child.itemViewModel.ItemCheckedVisibility = Visibility.Visible;
                        }
                    }
                }

                // Toggles from the state before the click. True unchecks this entry, or the whole
                // group when DocNum is above 1. False checks it, and null (a partly checked group)
                // checks the whole group.
                if (itemViewModel.ItemChecked == true) {
                    itemViewModel.ItemChecked = false;
                    if (itemViewModel.DocNum == 1) {
                        if (mainControl.DicCheckedInfoCollection.Keys.Contains(itemViewModel.commonFileInfo)) {
                            mainControl.DicCheckedInfoCollection.Remove(itemViewModel.commonFileInfo);
                        }
                        if (mainControl.ListCheckedInfo.Contains(itemViewModel.commonFileInfo)) {
                            mainControl.ListCheckedInfo.Remove(itemViewModel.commonFileInfo);
                        }
                        IsCheck();
                    } else {
                        AllNotCheck();
                    }
                } else if (itemViewModel.ItemChecked == false) {
                    // Children are loaded before checking. Otherwise AllCheck would see an empty
                    // ListItem and check nothing.
                    if (mainControl.DicAllInfoCollection.ContainsKey(itemViewModel.commonFileInfo) && !mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo].itemViewCollectionModel.listItemIsLoad)
                    {
                        Logger.Debug("CheckClick LoadommonInfos");
                        mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo].itemViewCollectionModel.LoadommonInfos();
                    }
                    itemViewModel.ItemChecked = true;
                    // The indexer throws if the entry is missing from DicAllInfoCollection. The
                    // catch below then logs the error, and the selection counters are not updated.
                    var group = mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo];
                    if (itemViewModel.DocNum == 1) {
                        // The dictionary test also guards the list add, so both collections gain
                        // the entry together and never twice.
                        if (group != null && !mainControl.DicCheckedInfoCollection.ContainsKey(itemViewModel.commonFileInfo)) {
                            mainControl.DicCheckedInfoCollection.Add(itemViewModel.commonFileInfo, group);
                            mainControl.ListCheckedInfo.Add(itemViewModel.commonFileInfo);
                        }
                        IsCheck();
                    } else {
                        AllCheck();
                    }
                } else if (itemViewModel.ItemChecked == null) {
                    itemViewModel.ItemChecked = true;
                    AllCheck();
                    itemViewModel.UpdateContext();
                }
                // Select-all is a count comparison. With 5 entries in DicAllInfoCollection and 5
                // checked, IsSelectAll becomes true.
                mainControl.IsSelectAll = mainControl.DicCheckedInfoCollection.Count == mainControl.DicAllInfoCollection.Count;
                mainControl.SelectNum = mainControl.DicCheckedInfoCollection.Count;
                mainControl.IsCanDoDelete = mainControl.DicCheckedInfoCollection.Count > 0;
            } catch (Exception exp) {
                Logger.Error("[TransferStataion] CheckClick Failed: " + exp.ToString());
            }
        }

        /// <summary>
        /// Removes this entry, or its whole group when DocNum is above 1, from the in-memory
        /// collections and from storage. An entry missing from DicAllInfoCollection is left alone.
        /// </summary>
        public void Delete() {
            if (!mainControl.DicAllInfoCollection.Keys.Contains(itemViewModel.commonFileInfo)) {
                Logger.Warn("[ItemView] DicAllInfoCollection not contains commonFileInfo");
                return;
            }
            var item = mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo];
            List<long> idList = new List<long>();
            if (itemViewModel.DocNum > 1) {
                // Each child leaves all three shared collections before the group is dropped from
                // the live or history list. Its lists are then cleared, and storage deletes the
                // group by the head's Id.
                foreach (ItemView child in item.itemViewCollectionModel.ListItem) {
                    if (mainControl.DicAllInfoCollection.Keys.Contains(child.itemViewModel.commonFileInfo)) {
                        mainControl.DicAllInfoCollection.Remove(child.itemViewModel.commonFileInfo);
                    }
                    if (mainControl.DicCheckedInfoCollection.Keys.Contains(child.itemViewModel.commonFileInfo)) {
                        mainControl.DicCheckedInfoCollection.Remove(child.itemViewModel.commonFileInfo);
                    }
                    if (mainControl.ListCheckedInfo.Contains(child.itemViewModel.commonFileInfo)) {
                        mainControl.ListCheckedInfo.Remove(child.itemViewModel.commonFileInfo);
                    }
                }
                if (mainControl.ListItem.Contains(item)) {
                    mainControl.ListItem.Remove(item);
                } else if (mainControl.HistoryItemViewCollection.Contains(item)) {
                    mainControl.HistoryItemViewCollection.Remove(item);
                }
                item.itemViewCollectionModel.commonFileInfoList.Clear();
                item.itemViewCollectionModel.ListItem.Clear();
                idList.Add(itemViewModel.commonFileInfo.Id);
                ContentSaveHelper.GetInstance().DeleteGroup(idList);
            } else {
                // A single entry leaves its group's lists and the shared collections. The group
                // itself is dropped from the live or history list only when this was its last
                // entry.
                item.itemViewCollectionModel.commonFileInfoList.Remove(itemViewModel.commonFileInfo);
                item.itemViewCollectionModel.ListItem.Remove(this);
                if (mainControl.DicCheckedInfoCollection.Keys.Contains(itemViewModel.commonFileInfo)) {
                    mainControl.DicCheckedInfoCollection.Remove(itemViewModel.commonFileInfo);
                }
                if (mainControl.ListCheckedInfo.Contains(itemViewModel.commonFileInfo)) {
                    mainControl.ListCheckedInfo.Remove(itemViewModel.commonFileInfo);
                }
                if (mainControl.DicAllInfoCollection.Keys.Contains(itemViewModel.commonFileInfo)) {
                    mainControl.DicAllInfoCollection.Remove(itemViewModel.commonFileInfo);
                }
                if (item.itemViewCollectionModel.commonFileInfoList.Count == 0) {
                    if (mainControl.ListItem.Contains(item)) {
                        mainControl.ListItem.Remove(item);
                    } else if (mainControl.HistoryItemViewCollection.Contains(item)) {
                        mainControl.HistoryItemViewCollection.Remove(item);
                    }
                }
                item.itemViewCollectionModel.DeleteCommonFileInfo(itemViewModel.commonFileInfo);
                idList.Add(itemViewModel.commonFileInfo.Id);
                ContentSaveHelper.GetInstance().DeleteValueWithID(idList);
            }

            // An emptied group is marked not working, whichever branch emptied it, before the
            // refreshes below.
            if (item.itemViewCollectionModel.commonFileInfoList.Count == 0) {
                item.isWork = false;
            }

            item.UpdateContext();
            mainControl.UpdateContext();
            item.itemViewCollectionModel.UpdateContext();
            mainControl.SelectNum = mainControl.DicCheckedInfoCollection.Count;
        }

        void CkBox_MouseEnter(object sender, MouseEventArgs e) {
            // Together with CkBox_MouseLeave, this makes MouseLeftButtonUp skip CheckClick while
            // the pointer is over the checkbox.
            itemViewModel.IsallowClick = false;
        }

        void CkBox_MouseLeave(object sender, MouseEventArgs e) {
            itemViewModel.IsallowClick = true;
        }

        /// <summary>
        /// The three-state checkbox has already stepped the two-way bound ItemChecked
        /// (true to null, null to false, false to true); it is stepped back here, so CheckClick
        /// toggles from the original state.
        /// </summary>
        void CkBox_Click(object sender, RoutedEventArgs e) {
            mainControl.seleteItemView = this;
            if (itemViewModel.ItemChecked == true) {
                itemViewModel.ItemChecked = false;
            } else if (itemViewModel.ItemChecked == false) {
                itemViewModel.ItemChecked = null;
            } else if (itemViewModel.ItemChecked == null) {
                itemViewModel.ItemChecked = true;
            }
            CheckClick();
        }

        private void CheckIconBorderThickness() {
            // Icons smaller than 48 in either dimension get a 1-pixel border. For example, a 32 by
            // 64 icon gets one, and a 48 by 48 icon does not.
            if (itemViewModel.IconBorderWidth < 48 || itemViewModel.IconBorderHeight < 48) {
                iconBorder.BorderThickness = new Thickness(1);
                iconBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19000000"));
            }
        }

        private void Grid_StylusLeave(object sender, StylusEventArgs e) {
            // Leaving the grid cancels a pending long press, the same as lifting the stylus.
            isStylusButtonDown = false;
        }

        private void Grid_StylusButtonDown(object sender, StylusButtonEventArgs e) {
            isStylusButtonDown = true;
            // The worker sleeps 50 ms at a time while count*50 is under 600. count goes from 1 to
            // 12, so it sleeps 11 times (550 ms). It stops at the first wake that finds the button
            // released.
            Thread longPressThread = new Thread(new ThreadStart(() => {
                int onceTime = 50;
                int count = 1;
                while (count * onceTime < LongPressInterval) {
                    ++count;
                    Thread.Sleep(onceTime);
                    if (!isStylusButtonDown) {
                        return;
                    }
                }
                if (isStylusButtonDown) {
                    // OnLongPress runs on the UI thread. Invoke blocks the worker until the drag
                    // finishes. Each press starts its own thread.
                    Dispatcher?.Invoke(OnLongPress);
                }
            }));
            longPressThread.Start();
        }

        /// <summary>
        /// The stylus version of the mouse drag path. It sets the same flags around CheckedDrag or
        /// UnCheckedDrag and restores them afterwards.
        /// </summary>
        private void OnLongPress() {
            MouseHookTools.StopMouseHook();
            GlobalStateManager.GetInstance().IsFileDraggingOut = true;
            MainWindow.GetInstance().mainArea.AllowDrop = false;
            if (itemViewModel.ItemChecked != false) {
                CheckedDrag();
            } else {
                UnCheckedDrag();
            }
            GlobalStateManager.GetInstance().IsFileDraggingOut = false;
            MainWindow.GetInstance().mainArea.AllowDrop = true;
            MainWindow.GetInstance().scrollViewer.IsEnabled = true;
            MouseHookTools.StartMouseHook();
        }

        private void Grid_StylusButtonUp(object sender, StylusButtonEventArgs e) {
            isStylusButtonDown = false;
        }

        private void SingleMouseEnter(object sender, MouseEventArgs e) {
            // The sender's name picks which button border shows the hover brush. Senders that are
            // not a Grid are ignored.
            var border = GetSingleBorder(sender);
            if (border == null) return;
            border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D000000"));
            border.Visibility = Visibility.Visible;
        }

        private void SingleMouseLeave(object sender, MouseEventArgs e) {
            var border = GetSingleBorder(sender);
            if (border == null) return;
            border.Visibility = Visibility.Collapsed;
        }

        private void SingleLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var border = GetSingleBorder(sender);
            if (border == null) return;
            border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A000000"));
            border.Visibility = Visibility.Visible;
            // Marking the press handled keeps it from reaching handlers later in the bubbling
            // route, so pressing these buttons does not run the item's own press handling.
            e.Handled = true;
        }

        private void SingleDeleteButtonUp(object sender, MouseButtonEventArgs e) {
            // Handled for the same reason, so releasing on the delete button does not also run
            // click handling.
            e.Handled = true;
            Delete();
            if (mainControl.DicAllInfoCollection.ContainsKey(itemViewModel.commonFileInfo)) {
                var item = mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo];
                if (mainControl.HistoryItemViewCollection.Contains(item)) {
                    DataReporter.GetInstance().usingInfoModel.DeleteHistoryTimes++;
                }
            }
            // DeleteSingle counts every press of the per-item delete button, including group
            // deletes.
            DataReporter.GetInstance().buttonClickNumModel.DeleteSingle++;
        }

        private Border GetSingleBorder(object sender) {
            if (sender == null) return null;
            if (!(sender is Grid grid))
                return null;
            // A Grid named anything other than the two buttons falls back to the delete border.
            switch (grid.Name) {
                case "singleDelete":
                    return singleDeleteBorder;
                case "singleCirculation":
                    return singlecirulationBorder;
                default:
                    return singleDeleteBorder;
            }
        }

        private void SingleCirculationButtonUp(object sender, MouseButtonEventArgs e) {
            e.Handled = true;
            // The shared popup is anchored below this item's button, and device Ids are requested
            // through IPC just before it opens.
            MainWindow.GetInstance().CirculationPopup.PlacementTarget = singlecirulationBorder;
            IPCHelper.GetInstance().SendDeviceIdGetToFilesystem();
            MainWindow.GetInstance().CirculationPopup.Placement = PlacementMode.Bottom;
            MainWindow.GetInstance().CirculationPopup.HorizontalOffset = 0;
            MainWindow.GetInstance().CirculationPopup.VerticalOffset = 0;
            MainWindow.GetInstance().CirculationPopup.IsOpen = true;
            if (mainControl.DicAllInfoCollection.ContainsKey(itemViewModel.commonFileInfo)) {
                var item = mainControl.DicAllInfoCollection[itemViewModel.commonFileInfo];
                // A group sends the group's own commonFileInfoList, not a copy. A single entry
                // sends a new one-entry list. Each entry is mapped to this group in
                // circulationGroupList.
                if (itemViewModel.DocNum > 1) {
                    mainControl.circulationList = (item.DataContext as ItemViewCollectionModel).commonFileInfoList;
                } else {
                    mainControl.circulationList = new List<CommonFileInfo> {
                        itemViewModel.commonFileInfo
                    };
                }
                mainControl.circulationGroupList = new Dictionary<CommonFileInfo, ItemViewCollection>();
                foreach (CommonFileInfo commonMfileInfo in mainControl.circulationList) {
                    mainControl.circulationGroupList.Add(commonMfileInfo, item);
                }
            }
        }

        /// <summary>
        /// Hides the hover border from outside this view. Grid_MouseLeave keeps it showing while
        /// the circulation popup is open.
        /// </summary>
        public void ResetHoveredBorderStatus() {
            this.itemViewModel.HoveredBorderVisibility = Visibility.Hidden;
        }
    }
}
