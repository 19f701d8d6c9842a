/*
 * A WPF card that shows a group of files and switches between a tucked and an expanded layout. The
 * constructor binds a new ItemViewCollectionModel as the DataContext, then plays a size animation
 * followed by a fade-in, on the axis that matches MainControl's display status. Mouse handlers
 * change the model's size, margin, border and scroll-bar properties, and the XAML bindings redraw
 * the card from those values. A click on the toggle button flips the model's State, loads items if
 * needed, refreshes the context, and then reapplies the mouse-leave layout. MainControl and
 * MainWindow are shared singletons, read here for orientation, sibling collections and the outer
 * scroll position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalleDex.Common;

namespace DalleDex.Items
{
    /// <summary>
    /// Interaction logic for ItemViewCollection.xaml
    /// </summary>
    public partial class ItemViewCollection : UserControl
    {
        /// <summary>
        /// Public so other code can reach this card's data; SetScrollToHorOffser reads the models
        /// of sibling collections held by MainControl in the same way.
        /// </summary>
        public ItemViewCollectionModel itemViewCollectionModel;

        public bool isWork;

        private MainControl mainControl;

        /// <summary>
        /// Set only on a left press over the toggle button and cleared on release, so a release
        /// whose press started elsewhere does nothing.
        /// </summary>
        private bool clickStart = false;

        /// <summary>
        /// Animation durations: floating state animates width with LOAD_TIME, and window state
        /// animates height with the shorter LOAD_TIME_VERTICAL. Both are static and writable, so a
        /// change affects every card built afterwards.
        /// </summary>
        public static double LOAD_TIME = 400;
        public static double LOAD_TIME_VERTICAL = 200;

        public ItemViewCollection(List<CommonFileInfo> info)
        {
            // This must run before InitLanguage, which sets properties on borderBtnRightImage, a
            // named element that exists only after the XAML is loaded.
            InitializeComponent();

            InitLanguage();

            this.itemViewCollectionModel = new ItemViewCollectionModel(info);
            this.DataContext = itemViewCollectionModel;

            // The singleton is fetched before the animation choice below because displayStatus
            // decides which axis grows.
            this.mainControl = MainControl.Instance();

            Logger.Debug("[ItemViewCollection] Start Animation");
            if (mainControl.displayStatus == MainControl.DisplayStatus.FLOATINGSTATE)
            {
                // The card grows to the model's Width, and only when that finishes does the
                // callback fade the inner grid's opacity in, so content appears after the frame
                // has its size.
                Animation.CardSizeShowAimation(LOAD_TIME,
                    this.itemViewCollectionModel.Width,
                    this,
                    new PropertyPath(WidthProperty),
                    () => {
                        Animation.CardShowAimation(LOAD_TIME,
                            this.grid,
                            new PropertyPath(OpacityProperty),
                            null);
                    });
            }
            else
            {
                Animation.CardSizeShowAimation(LOAD_TIME_VERTICAL,
                    this.itemViewCollectionModel.Height,
                    this,
                    new PropertyPath(HeightProperty),
                    () => {
                        Animation.CardShowAimation(LOAD_TIME_VERTICAL,
                            this.grid,
                            new PropertyPath(OpacityProperty),
                            null);
                    });
            }
        }

        private void InitLanguage()
        {
            // Unboxing this to bool throws if the application property was never set or holds a
            // non-bool, so it must be stored before any card is built.
            bool text_Direction = (bool)Application.Current.Properties["Text_Direction"];
            if (text_Direction)
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            else
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;

            if (text_Direction)
            {
                // Setting RightToLeft again on this image keeps it consistent with the control in
                // the right-to-left case; it is left alone in the left-to-right case.
                this.borderBtnRightImage.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        public void ProcChangedFile(String filePath)
        {
            this.itemViewCollectionModel.ProcChangedFile(filePath);
        }

        /// <summary>
        /// Forwards to the model and returns its list unchanged. The ints come from the model, and
        /// callers depend on their meaning there.
        /// </summary>
        public List<int> ProcDeletedFile(String filePath)
        {
            return this.itemViewCollectionModel.ProcDeletedFile(filePath);
        }

        public void UpdateContext()
        {
            // The null-conditional guard lets this be called safely while the model is still
            // unset.
            this.itemViewCollectionModel?.UpdateContext();
        }

        #region Event handler
        /// <summary>
        /// True while the pointer moves over the grid and false after it leaves; it is public so
        /// code outside this class can check hover.
        /// </summary>
        public bool isMouseInCollection = false;

        public void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseInCollection = false;
            // In the tucked state, leaving undoes the hover layout. The width and margins are
            // restored only when there is more than one file, since hover only widens multi-file
            // cards, but the height is reset in every case.
            if (itemViewCollectionModel.State == ItemViewCollectionModel.GroupState.TUCKED)
            {
                this.itemViewCollectionModel.BorderVisibility = Visibility.Collapsed;
                this.itemViewCollectionModel.BorderDownVisibility = Visibility.Collapsed;
                if (this.itemViewCollectionModel.commonFileInfoList.Count > 1)
                {
                    if (mainControl.displayStatus == MainControl.DisplayStatus.FLOATINGSTATE)
                    {
                        itemViewCollectionModel.Width = ItemViewCollectionModel.WINDOWWIDTHNORMAL;
                        itemViewCollectionModel.ScrollViewerMargin = ItemViewCollectionModel.NORMALTHICKNESS;
                        itemViewCollectionModel.CollectionMargin = ItemViewCollectionModel.COLLECTIONNORMALTKS;
                    }
                    else
                    {
                        // In window state the width stays at 266 (152 + 114), the same value hover
                        // sets, so leaving does not shrink the width on this axis.
                        itemViewCollectionModel.Width = 152 + 114;
                        itemViewCollectionModel.ScrollViewerMargin = ItemViewCollectionModel.NORMALTHICKNESS;
                        itemViewCollectionModel.CollectionMargin = ItemViewCollectionModel.COLLECTIONNORMALTKS;
                    }
                }
                itemViewCollectionModel.Height = ItemViewCollectionModel.WINDOWHEIGHT;
            }
            else if (itemViewCollectionModel.State == ItemViewCollectionModel.GroupState.EXPAND)
            {
               // In the expanded state, leaving only hides the inner scroll bars that the
               // mouse-move handler may have shown.
               this.itemViewCollectionModel.ScrollViewerHorizontalVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
               this.itemViewCollectionModel.ScrollViewerVerticalVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
            }

            //slidebtn add
            if (mainControl.displayStatus == MainControl.DisplayStatus.WINDOWSTATE)
            {
                mainControl.VerticalSlideBtnVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
            }
            else
            {
                mainControl.HorizontalSlideBtnVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
            }
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            isMouseInCollection = true;
            // Hover widens a tucked multi-file card to 266 (152 + 114). In floating state the
            // height becomes 124 (280 − 156) and the right-hand border shows; in window state the
            // height is 152 and the down border shows.
            if (itemViewCollectionModel.State == ItemViewCollectionModel.GroupState.TUCKED)
            {
                this.itemViewCollectionModel.ScrollViewerHorizontalVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                this.itemViewCollectionModel.ScrollViewerVerticalVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                if (this.itemViewCollectionModel.commonFileInfoList.Count > 1)
                {
                    if (mainControl.displayStatus == MainControl.DisplayStatus.FLOATINGSTATE)
                    {
                        itemViewCollectionModel.BorderDownVisibility = System.Windows.Visibility.Collapsed;
                        itemViewCollectionModel.BorderVisibility = System.Windows.Visibility.Visible;
                        itemViewCollectionModel.Width = 152 + 114;
                        itemViewCollectionModel.Height = 280 - 156;
                        itemViewCollectionModel.ScrollViewerMargin = ItemViewCollectionModel.HOVERTHICKNESS;
                        itemViewCollectionModel.CollectionMargin = ItemViewCollectionModel.COLLECTIONHOVERFLOATETKS;
                    }
                    else
                    {
                        itemViewCollectionModel.BorderVisibility = System.Windows.Visibility.Collapsed;
                        itemViewCollectionModel.BorderDownVisibility = System.Windows.Visibility.Visible;
                        itemViewCollectionModel.Width = 152 + 114;
                        itemViewCollectionModel.Height = 152;
                        itemViewCollectionModel.ScrollViewerMargin = ItemViewCollectionModel.HOVERWINDOWTHICKNESS;
                        itemViewCollectionModel.CollectionMargin = ItemViewCollectionModel.COLLECTIONHOVERWINDOWTKS;
                    }

                    // Widening the last card can push it past the outer viewport, so this may
                    // scroll the main window to its end.
                    this.SetScrollToHorOffser();
                }
            }
            else if (itemViewCollectionModel.State == ItemViewCollectionModel.GroupState.EXPAND)
            {
                // Scroll bars and slide-button changes apply only when the expanded card has more
                // than three items. Only the bar along the orientation axis becomes Visible, and
                // the other is Disabled.
                if (this.itemViewCollectionModel.ListItem.Count > 3)
                {
                    this.itemViewCollectionModel.ScrollViewerHorizontalVisibility = MainControl.Instance().displayStatus == MainControl.DisplayStatus.FLOATINGSTATE ? ScrollBarVisibility.Visible : ScrollBarVisibility.Disabled;
                    this.itemViewCollectionModel.ScrollViewerVerticalVisibility = MainControl.Instance().displayStatus == MainControl.DisplayStatus.WINDOWSTATE ? ScrollBarVisibility.Visible : ScrollBarVisibility.Disabled;

                    //slidebtn add
                    if (mainControl.displayStatus == MainControl.DisplayStatus.WINDOWSTATE)
                    {
                        mainControl.VerticalSlideBtnVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                    }
                    else
                    {
                        mainControl.HorizontalSlideBtnVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                    }
                }
            }
        }

        private void SetScrollToHorOffser()
        {
            // History collections take priority whenever any exist; otherwise the regular ListItem
            // list is checked. The count checks guard the Last() and [0] calls against empty
            // lists.
            if (mainControl.HistoryItemViewCollection.Count == 0)
            {
                if (mainControl.ListItem.Count > 0 && mainControl.ListItem.Last().itemViewCollectionModel.commonFileInfoList.Count > 0 && itemViewCollectionModel.commonFileInfoList.Count > 0)
                {
                    // Identity is decided by the Id of each card's first file, not by object
                    // reference. If this card's first Id matches that of the last card, the outer
                    // viewer jumps to ScrollableWidth, its far right end.
                    if (mainControl.ListItem.Last().itemViewCollectionModel.commonFileInfoList[0].Id == itemViewCollectionModel.commonFileInfoList[0].Id)
                    {
                        MainWindow win = MainWindow.GetInstance();
                        double maxOffset = win.scrollViewer.ScrollableWidth;
                        win.scrollViewer.ScrollToHorizontalOffset(maxOffset);
                    }
                }
            }
            else
            {
                if (mainControl.HistoryItemViewCollection.Count > 0 && mainControl.HistoryItemViewCollection.Last().itemViewCollectionModel.commonFileInfoList.Count > 0 && itemViewCollectionModel.commonFileInfoList.Count > 0)
                {
                    if (mainControl.HistoryItemViewCollection.Last().itemViewCollectionModel.commonFileInfoList[0].Id == itemViewCollectionModel.commonFileInfoList[0].Id)
                    {
                        MainWindow win = MainWindow.GetInstance();

                        double maxOffset = win.scrollViewer.ScrollableWidth;
                        win.scrollViewer.ScrollToHorizontalOffset(maxOffset);
                    }
                }
            }
        }

        private void Button_MouseMove(object sender, MouseEventArgs e)
        {
            // Both borders get the same brush, so whichever border is currently visible shows the
            // hover tint.
            borderBtnRight.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0C000000"));
            borderBtnDown.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0C000000"));
        }

        public void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            borderBtnRight.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Transparent"));
            borderBtnDown.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Transparent"));
        }

        public void Btn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press tint is set here, and release restores the hover tint only if the press
            // began on this button.
            borderBtnRight.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19000000"));
            borderBtnDown.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#19000000"));
            clickStart = true;
        }

        public void Btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (clickStart)
            {
                borderBtnRight.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0C000000"));
                borderBtnDown.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0C000000"));
                // The toggle moves EXPAND to TUCKED and TUCKED to EXPAND. On collapse, the inner
                // viewer returns to offset 0,0 so the next expansion starts at the first item.
                if (this.itemViewCollectionModel.State == ItemViewCollectionModel.GroupState.EXPAND)
                {
                    itemViewCollectionModel.State = ItemViewCollectionModel.GroupState.TUCKED;
                    this.collectionScrollViewer.ScrollToHorizontalOffset(0);
                    this.collectionScrollViewer.ScrollToVerticalOffset(0);
                }
                else if (this.itemViewCollectionModel.State == ItemViewCollectionModel.GroupState.TUCKED)
                {
                    itemViewCollectionModel.State = ItemViewCollectionModel.GroupState.EXPAND;
                }

                // Items are loaded lazily on the first toggle that finds listItemIsLoad false. The
                // flag itself is managed by the model.
                if (!itemViewCollectionModel.listItemIsLoad)
                {
                    this.itemViewCollectionModel?.LoadommonInfos();
                }

                this.UpdateContext();

                // clickStart is cleared before the layout call. Grid_MouseLeave ignores its
                // arguments, so passing nulls simply applies the leave layout for the new State;
                // for example, a card just tucked returns to normal width and height.
                clickStart = false;
                Grid_MouseLeave(null, null);
            }
        }

        #endregion
    }
}
