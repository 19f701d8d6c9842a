/*
 * Keeps the cards for one group of file records in step with that group's records. While TUCKED it
 * shows one summary card built with the record count, and any per-file cards behind it stay
 * collapsed. While EXPAND it removes the summary card, shows each file card, and sizes the panel
 * from the record count and whether MainControl is floating or windowed. The constructor adds only
 * the summary card, or the single card when there is one record, and LoadommonInfos adds the
 * per-file cards later. ProcChangedFile, ProcDeletedFile and DeleteCommonFileInfo take locker for
 * record and card access, and the first two send card changes through
 * Application.Current.Dispatcher.Invoke.
 */
using DalleDex.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DalleDex.Items
{
    public class ItemViewCollectionModel : NotifyBase
    {
        /// <summary>
        /// The source records. Index 0 supplies the summary card, and UpdateContext rereads Count
        /// on every call to decide the layout.
        /// </summary>
        public List<CommonFileInfo> commonFileInfoList { get; set; }

        /// <summary>
        /// Backing list for ListItem. Some methods change it through this field, which raises
        /// collection events but no ListItem property change.
        /// </summary>
        private ObservableCollection<ItemView> listItem;

        public static Thickness NORMALTHICKNESS = new Thickness(12, 10, 0, 0);
        /// <summary>
        /// Assigned to ScrollViewerMargin in expanded floating layouts; the 40-unit right margin is
        /// the only difference from NORMALTHICKNESS.
        /// </summary>
        public static Thickness HOVERTHICKNESS = new Thickness(12, 10, 40, 0);

        /// <summary>
        /// Assigned to ScrollViewerMargin in expanded window layouts, adding a 28-unit bottom
        /// margin.
        /// </summary>
        public static Thickness HOVERWINDOWTHICKNESS = new Thickness(12, 10, 0, 28);

        /// <summary>
        /// UpdateContext assigns COLLECTIONEXFLOATETKS or COLLECTIONEXWINDOWTKS below to
        /// CollectionMargin when the group expands.
        /// </summary>
        public static Thickness COLLECTIONNORMALTKS = new Thickness(0, 0, 4, -8);
        public static Thickness COLLECTIOONENNORMALTKS = new Thickness(0, -6, 4, -8);
        public static Thickness COLLECTIONHOVERFLOATETKS = new Thickness(0, 0, 4, -8);
        public static Thickness COLLECTIONEXFLOATETKS = new Thickness(0, 0, 4, -8);

        public static Thickness COLLECTIONHOVERWINDOWTKS = new Thickness(0, 0, 0, 4);

        public static Thickness COLLECTIONEXWINDOWTKS = new Thickness(0, 0, 0, 4);

        /// <summary>
        /// The constructor starts every group in TUCKED. UpdateContext lays out TUCKED and EXPAND
        /// and changes nothing else for any other value.
        /// </summary>
        public enum GroupState
        {
            NONE, TUCKED, EXPAND
        }

        /// <summary>
        /// Notifies only when the whole collection is replaced; adding or removing cards raises the
        /// collection's own events instead.
        /// </summary>
        public ObservableCollection<ItemView> ListItem
        {
            get
            { return listItem; }
            set
            { listItem = value; DoNotify("ListItem"); }
        }

        private double width;
        public double Width
        {
            get
            { return width; }
            set
            { width = value; DoNotify("Width"); }
        }

        private double height;
        public double Height
        {
            get
            { return height; }
            set
            { height = value; DoNotify("Height"); }
        }

        private double itemWidth;
        public double ItemWidth
        {
            get
            { return itemWidth; }
            set
            { itemWidth = value; DoNotify("ItemWidth"); }
        }

        private GroupState state;
        public GroupState State
        {
            get
            { return state; }
            set
            { state = value; DoNotify("State"); }
        }

        private string expandImage;
        public string ExpandImage
        {
            get
            { return expandImage; }
            set
            { expandImage = value; DoNotify("ExpandImage"); }
        }

        private string expandDownImage;
        public string ExpandDownImage
        {
            get
            { return expandDownImage; }
            set
            { expandDownImage = value; DoNotify("ExpandDownImage"); }
        }

        private Visibility borderVisibility;
        public Visibility BorderVisibility
        {
            get
            { return borderVisibility; }
            set
            { borderVisibility = value; DoNotify("BorderVisibility"); }
        }

        private Visibility borderDownVisibility;
        public Visibility BorderDownVisibility
        {
            get
            { return borderDownVisibility; }
            set
            { borderDownVisibility = value; DoNotify("BorderDownVisibility"); }
        }

        private Thickness scrollViewerMargin;
        public Thickness ScrollViewerMargin
        {
            get
            { return scrollViewerMargin; }
            set
            { scrollViewerMargin = value; DoNotify("ScrollViewerMargin"); }
        }

        private ScrollBarVisibility scrollViewerHorizontalVisibility;
        public ScrollBarVisibility ScrollViewerHorizontalVisibility
        {
            get
            { return scrollViewerHorizontalVisibility; }
            // Both scrollbar setters call SetPanningMode so touch panning follows whichever bar is
            // shown.
            set
            {
                scrollViewerHorizontalVisibility = value; DoNotify("ScrollViewerHorizontalVisibility");
                SetPanningMode();
            }
        }

        private ScrollBarVisibility scrollViewerVerticalVisibility;
        public ScrollBarVisibility ScrollViewerVerticalVisibility
        {
            get
            { return scrollViewerVerticalVisibility; }
            set
            {
                scrollViewerVerticalVisibility = value; DoNotify("ScrollViewerVerticalVisibility");
                SetPanningMode();
            }
        }

        private PanningMode scrollViewerPanningMode;
        public PanningMode ScrollViewerPanningMode
        {
            get
            { return scrollViewerPanningMode; }
            set
            { scrollViewerPanningMode = value; DoNotify("ScrollViewerPanningMode"); }
        }

        /// <summary>
        /// Only ScrollBarVisibility.Visible turns panning on; Hidden counts as off. Example: an
        /// expanded floating group with 4 cards gets Horizontal Visible and Vertical Hidden, so the
        /// mode becomes Both.
        /// </summary>
        public void SetPanningMode()
        {
            if (scrollViewerVerticalVisibility == ScrollBarVisibility.Visible || scrollViewerHorizontalVisibility == ScrollBarVisibility.Visible)
            {
                ScrollViewerPanningMode = PanningMode.Both;
            }
            else
            {
                ScrollViewerPanningMode = PanningMode.None;
            }
        }

        private Orientation itemOrientation;
        public Orientation ItemOrientation
        {
            get
            { return itemOrientation; }
            set
            { itemOrientation = value; DoNotify("ItemOrientation"); }
        }

        private Thickness collectionMargin;
        public Thickness CollectionMargin
        {
            get
            { return collectionMargin; }
            set
            { collectionMargin = value; DoNotify("CollectionMargin"); }
        }

        /// <summary>
        /// Panel sizes in WPF units. The floating expanded widths step by 222 per card (266, 488,
        /// 710), while window state keeps WINDOWWIDTHONE and grows the height instead.
        /// </summary>
        public const int WINDOWWIDTHNORMAL = 230;
        public const int WINDOWHEIGHT = 124;
        public const int WINDOWWIDTHONE = 266;
        public const int WINDOWWIDTHTWO = 488;
        public const int WINDOWWIDTHTHREE = 710;
        public const int WINDOWWIDTHONEDOWN = 274;
        public const int WINDOWHEIGHTONE = 152;
        public const int WINDOWHEIGHTTWO = 250;
        public const int WINDOWHEIGHTTHREE = 346;
        public const int MAXVIEWCOUNT = 3;
        /// <summary>
        /// Becomes true once a card exists for every record, either from the single-record
        /// constructor case or from LoadommonInfos. ProcDeletedFile checks it before scanning.
        /// </summary>
        public bool listItemIsLoad = false;
        
        /// <summary>
        /// Guards reads and writes of commonFileInfoList and ListItem in the Proc and Delete
        /// methods.
        /// </summary>
        readonly object locker = new object();
        /// <summary>
        /// Builds the tucked starting layout. Margin and border fields are set directly, without
        /// notification, before UpdateContext runs.
        /// </summary>
        public ItemViewCollectionModel(List<CommonFileInfo> info)
        {
            commonFileInfoList = info;
            State = GroupState.TUCKED;
            ExpandImage = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_grouping_Expand@2x.png";
            ExpandDownImage = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_grouping_down@2x.png";
            Width = WINDOWWIDTHNORMAL;
            Height = WINDOWHEIGHT;
            scrollViewerMargin = NORMALTHICKNESS;
            ListItem = new ObservableCollection<ItemView>();
            borderVisibility = Visibility.Hidden;
            borderDownVisibility = Visibility.Hidden;

            // Example: 3 records give one card built with count 3, which serves as the summary.
            // The file cards wait for LoadommonInfos.
            if (commonFileInfoList != null && commonFileInfoList.Count > 1)
            {
                ItemView item = new ItemView(commonFileInfoList[0], commonFileInfoList.Count);
                listItem.Add(item);
            }
            else if (commonFileInfoList.Count == 1)
            {
                // With one record its own card is the whole group, so the per-file cards count as
                // loaded right away.
                ItemView item = new ItemView(commonFileInfoList[0], 1);
                listItem.Add(item);
                listItemIsLoad = true;
            }
            // With an empty list no card is added here, and UpdateContext just clears ListItem.
            UpdateContext();
        }

        /// <summary>
        /// Appends a card with count 1 for each record after the cards already present, then
        /// reapplies the layout so they start collapsed when tucked. It changes the
        /// ObservableCollection, so ProcDeletedFile runs it on the UI thread.
        /// </summary>
        public void LoadommonInfos()
        {
            foreach (CommonFileInfo entry in commonFileInfoList)
            {
                ItemView item = new ItemView(entry, 1);
                listItem.Add(item);
            }
            UpdateContext();
            // Set after the layout pass; ProcDeletedFile reads it to avoid adding the file cards a
            // second time.
            listItemIsLoad = true;
        }

        /// <summary>
        /// Reconciles ListItem, sizes, icons and scrollbars with State, the record count and the
        /// display mode. It reads ListItem[0] without a count check, so it relies on at least one
        /// card existing whenever records remain.
        /// </summary>
        public void UpdateContext()
        {
            Logger.Debug("[ItemViewCollectionModel] Start UpdateContext");
            if (commonFileInfoList.Count == 0)
            {
                ListItem.Clear();
                return;
            }
            // Floating mode lays cards out side by side, window mode stacks them.
            if (MainControl.Instance().IsFloatingState)
            {
                ItemOrientation = Orientation.Horizontal;
            }
            else
            {
                ItemOrientation = Orientation.Vertical;
            }
            if (State == GroupState.TUCKED)
            {
                ExpandImage = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_grouping_Expand@2x.png";
                ExpandDownImage = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_grouping_down@2x.png";
                // These two are written to the fields, so no change notification is raised for
                // them here.
                borderVisibility = Visibility.Collapsed;
                borderDownVisibility = Visibility.Collapsed;
                ScrollViewerHorizontalVisibility = ScrollBarVisibility.Hidden;
                ScrollViewerVerticalVisibility = ScrollBarVisibility.Hidden;

                // A lone record whose card is already a file card needs no summary, so nothing
                // more changes.
                if (commonFileInfoList.Count == 1 && ListItem[0].itemViewModel.DocNum == 1)
                {
                    return;
                }

                // Example: tucking an expanded group of 3 finds file cards only and inserts a new
                // summary for 3 at index 0, giving 4 cards. The loop below then collapses indexes
                // 1 to 3.
                if (commonFileInfoList.Count > 1 && ListItem[0].itemViewModel.DocNum == 1)
                {
                    ItemView item = new ItemView(commonFileInfoList[0], commonFileInfoList.Count);
                    ListItem.Insert(0, item);
                }
                else if (commonFileInfoList.Count == 1 && ListItem.Count > 1)
                {
                    // Only one record is left, so the old summary is dropped and its card shown.
                    ListItem.RemoveAt(0);
                    // The remaining file card may have been collapsed while tucked, so it is shown
                    // again.
                    ListItem[0].Visibility = Visibility.Visible;
                }
                else
                {
                    // Rebuilds the summary so it shows the current count, for example 2 after one
                    // of 3 records was deleted.
                    ListItem[0] = new ItemView(commonFileInfoList[0], commonFileInfoList.Count);
                }
                if (commonFileInfoList.Count > 1)
                {
                    // Starts at 1 so only the summary card stays visible.
                    for (int i = 1; i < ListItem.Count; i++)
                    {
                        ListItem[i].Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if (State == GroupState.EXPAND)
            {
                // A single record cannot expand, so the state falls back to TUCKED with normal
                // width and margin. The tucked branch is not run on this call.
                if (commonFileInfoList.Count == 1)
                {
                    BorderVisibility = Visibility.Collapsed;
                    BorderDownVisibility = Visibility.Collapsed;
                    Width = WINDOWWIDTHNORMAL;
                    ScrollViewerMargin = NORMALTHICKNESS;
                    State = GroupState.TUCKED;
                    return;
                }
                else if (commonFileInfoList.Count == 2 && MainControl.Instance().displayStatus == MainControl.DisplayStatus.FLOATINGSTATE)
                {
                    // Floating, 2 records: wide enough for two cards side by side.
                    Width = WINDOWWIDTHTWO;
                    ScrollViewerMargin = HOVERTHICKNESS;
                    CollectionMargin = COLLECTIONEXFLOATETKS;
                }
                else if (commonFileInfoList.Count >= 3 && MainControl.Instance().displayStatus == MainControl.DisplayStatus.FLOATINGSTATE)
                {
                    Width = WINDOWWIDTHTHREE;
                    ScrollViewerMargin = HOVERTHICKNESS;
                    CollectionMargin = COLLECTIONEXFLOATETKS;
                }
                else if (commonFileInfoList.Count == 2 && MainControl.Instance().displayStatus == MainControl.DisplayStatus.WINDOWSTATE)
                {
                    // Window state keeps one card width and raises Height to WINDOWHEIGHTTWO for
                    // two stacked cards. The branch below uses WINDOWHEIGHTTHREE for three or
                    // more.
                    Width = WINDOWWIDTHONE;
                    ScrollViewerMargin = HOVERWINDOWTHICKNESS;
                    CollectionMargin = COLLECTIONEXWINDOWTKS;
                    Height = WINDOWHEIGHTTWO;
                }
                else if (commonFileInfoList.Count >= 3 && MainControl.Instance().displayStatus == MainControl.DisplayStatus.WINDOWSTATE)
                {
                    Width = WINDOWWIDTHONE;
                    ScrollViewerMargin = HOVERWINDOWTHICKNESS;
                    CollectionMargin = COLLECTIONEXWINDOWTKS;
                    Height = WINDOWHEIGHTTHREE;
                    if (ListItem.Count >= 1)
                    {
                        // Adds an 8-unit bottom margin to the last card while keeping its other
                        // sides, so the end of the stack has space below it.
                        ItemView item = ListItem.ElementAt((ListItem.Count - 1));
                        if (item != null && item is ItemView)
                        {
                            item.Margin = new Thickness(item.Margin.Left, item.Margin.Top, item.Margin.Right, 8);
                        }
                    }
                    
                }

                ExpandImage = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_grouping_tucked@2x.png";
                ExpandDownImage = "pack://application:,,,/DalleDex;component/Resources/images/2x/ic_grouping_up@2x.png";
                borderVisibility = Visibility.Visible;

                // A first card whose DocNum is not 1 is the summary, which expanded view drops.
                if (commonFileInfoList.Count > 0 && ListItem[0].itemViewModel.DocNum != 1)
                {
                    ListItem.RemoveAt(0);
                }
                // More than 3 cards get a scrollbar along the layout direction only: horizontal
                // when floating, vertical in window state.
                if (ListItem.Count > 3)
                {
                    ScrollViewerHorizontalVisibility = MainControl.Instance().displayStatus == MainControl.DisplayStatus.FLOATINGSTATE ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
                    ScrollViewerVerticalVisibility = MainControl.Instance().displayStatus == MainControl.DisplayStatus.WINDOWSTATE ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
                }
                else
                {
                    ScrollViewerHorizontalVisibility = ScrollBarVisibility.Hidden;
                    ScrollViewerVerticalVisibility = ScrollBarVisibility.Hidden;
                }
                // Undoes the collapsing done while tucked, so every file card shows.
                if (commonFileInfoList.Count > 1)
                {
                    for (int i = 0; i < ListItem.Count; i++)
                    {
                        ListItem[i].Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes size and thumbnail for records at filePath, then updates each matching card's
        /// size and redraws it on the UI thread. The thumbnail is written as
        /// thumbnail_&lt;index&gt;.png in the directory returned for the record's Id.
        /// </summary>
        public void ProcChangedFile(string filePath)
        {
            Logger.Debug("[TransferStation] ProcChangedFile");
            lock (locker)
            {
                Logger.Debug("[TransferStation] proc common file info list");
                for (int i = 0; i < commonFileInfoList.Count; i++)
                {
                    if (commonFileInfoList[i].FilePath == filePath)
                    {
                        commonFileInfoList[i].FileSize = CommonTools.GetFileSize(filePath, false);
                        string saveFilePath = ContentSaveHelper.GetInstance().GetSaveFileDirectoryById(commonFileInfoList[i].Id);
                        // update thumbnail image path
                        commonFileInfoList[i].SubImagePath = DragEventControl.GetInstance().CreateThubnailImage(filePath, saveFilePath + "\\thumbnail_" + i + ".png");
                    }
                }
            }
            Logger.Debug("[TransferStation] proc list item");
            for (int i = 0; i < ListItem.Count; i++)
            {
                // The lock is taken per card and released before Dispatcher.Invoke, so the
                // UI-thread call never runs while this thread holds locker.
                lock (locker)
                {
                    Logger.Debug("[TransferStation] check item");
                    // Count is checked again because the list may have shrunk since the loop test.
                    if (i >= ListItem.Count || ListItem[i].itemViewModel.commonFileInfo.FilePath != filePath)
                    {
                        continue;
                    }
                    ListItem[i].itemViewModel.commonFileInfo.FileSize = CommonTools.GetFileSize(filePath, false);
                }
                Logger.Debug("[TransferStation] update context begin");
                // Invoke waits for the UI thread, so the captured i still names the card checked
                // above.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (i < ListItem.Count)
                    {
                        ListItem[i].UpdateContext();
                    }
                });
                Logger.Debug("[TransferStation] update context end");
            }
        }

        /// <summary>
        /// Removes every file card whose path equals filePath or exists neither as a file nor as a
        /// directory. Returns each removed card's position among the file cards in their starting
        /// order. Example: cards [summary, A, B, C] with B gone return [1], since the summary does
        /// not advance index.
        /// </summary>
        public List<int> ProcDeletedFile(string filePath)
        {

            List<int> deletedIndex = new List<int>();
            int index = 0;
            // Ensures a card exists for every record before scanning, so file cards that were
            // never built are not missed.
            if (!listItemIsLoad)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadommonInfos();
                });
            }

            for (int i = 0; i < ListItem.Count; i++)
            {
                CommonFileInfo fileInfo = null;
                lock (locker)
                {
                    if(i >= ListItem.Count)
                    {
                        continue;
                    }
                    fileInfo = ListItem[i].itemViewModel.commonFileInfo;
                    if (ListItem[i].itemViewModel.DocNum > 1)// file group
                    {
                        // Summary cards are skipped without advancing index.
                        continue;
                    }
                }
                if (fileInfo.FilePath == filePath || (!File.Exists(fileInfo.FilePath) && !Directory.Exists(fileInfo.FilePath)))
                {
                    deletedIndex.Add(index);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (i < ListItem.Count)
                        {
                            ItemView ths = ListItem[i];
                            // Delete runs on the card first. The card is then removed only if it
                            // is still in ListItem, so it is never removed twice.
                            ListItem[i].Delete();
                            if (ListItem.Contains(ths) == true)
                            {
                                ListItem.Remove(ths);
                            }
                        }
                    });
                    commonFileInfoList.Remove(fileInfo);
                    // Stepping back makes the next pass examine the card that shifted into slot i.
                    // index still advances, so later positions stay in starting order.
                    i--;
                }
                index++;
            }
            Logger.Debug("[TransferStation] remove deleted file record ");

            // The layout is refreshed only when something was removed and records remain; removing
            // the last record leaves ListItem untouched here.
            if (commonFileInfoList.Count > 0 && deletedIndex.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UpdateContext();
                });
            } 
            return deletedIndex;
        }

        /// <summary>
        /// Counts checked file cards; summary cards, whose DocNum is above 1, are not counted.
        /// </summary>
        private int NumSelected()
        {
            int num = 0;
            foreach (ItemView info in ListItem)
            {
                if (info.itemViewModel.DocNum <= 1 && info.itemViewModel.ItemChecked == true)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Removes the first card whose record Id matches and whose DocNum is 1, drops the record,
        /// and reapplies the layout while still holding locker. If only the summary card exists, no
        /// card matches and the record stays. Exceptions are logged by type and not rethrown.
        /// </summary>
        public void DeleteCommonFileInfo(CommonFileInfo info)
        {
            Logger.Debug("[TransferStation] DeleteCommonFileInfo");
            try
            {
                lock (locker)
                {
                    Logger.Debug("[TransferStation] check common info list");
                    if (!commonFileInfoList.Contains(info))
                    {
                        return;
                    }
                    for (int i = 0; i < listItem.Count; i++)
                    {
                        if (listItem[i].itemViewModel.commonFileInfo.Id == info.Id && listItem[i].itemViewModel.DocNum == 1)
                        {
                            listItem.RemoveAt(i);
                            commonFileInfoList.Remove(info);
                            UpdateContext();
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Warn("DeleteCommonFileInfo : " + exp.GetType());
            }
        }

    }
}
