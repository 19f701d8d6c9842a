/*
 * Lists program search hits in a compact top section and turns list gestures into actions. The
 * control is its own DataContext, so the XAML binds to Items and HitCount directly, and HitCount
 * also collapses the control when there are no hits. Selection changes go out through
 * SelectionChanged together with PluginName, and the header button raises HeaderClick.
 * Double-click, Enter, the context-menu entries and drag each call a RelayCommand helper and then
 * report the action through HWDataReporter. Drag depends on shared state: ItemMouseLeftButtonDown
 * records the start point and arms isDragAndDropPressed, and the next ItemMouseMove or button
 * release disarms it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenlaNor.Infrastructure.Helper;
using DFSSearchPluginCommonModle;

namespace DFSSearchProgramPlugin
{
    /// <summary>
    /// ProgramTopView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgramTopView : UserControl, ITopView, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Armed by a left-button press and cleared by the button release and by every
        /// ItemMouseMove. As a result, a drag can start only on the first move after a press.
        /// </summary>
        public bool isDragAndDropPressed = false;
        /// <summary>
        /// Position inside the pressed ListViewItem. It is compared with the current position to
        /// measure the drag distance.
        /// </summary>
        private Point startPoint;
        private IEnumerable<ProgramInfo> items;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ProgramTopView()
        {
            InitializeComponent();
            // Binding to itself lets the XAML reach Items and HitCount without a separate view
            // model.
            this.DataContext = this;
            Items = new ObservableCollection<ProgramInfo>();
        }

        public string PluginName { get; set; }
        public string PluginDisplayName { get; set; }
        public int OrderIndex { get; set; }

        private int hitCount;

        public int HitCount
        {
            get
            {
                return hitCount;
            }

            // Visibility is updated and a notification is sent only on a real change. A count of 0
            // or less collapses the control, and any positive count shows it.
            set
            {
                if (hitCount != value)
                {
                    hitCount = value;

                    if (hitCount <= 0)
                    {
                        Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Visibility = Visibility.Visible;
                    }

                    NotifyPropertyChanged("HitCount");
                }
            }
        }

        public IEnumerable<ProgramInfo> Items
        {
            get
            {
                return items;
            }

            set
            {
                items = value;
                NotifyPropertyChanged("Items");
            }
        }

        public event SelectedItemChangedEventHandler SelectionChanged;
        public event HeaderClickEventHandler HeaderClick;

        public int Category { get; set; }

        /// <summary>
        /// Index used in the keyboard and drag reports; -1 is reported as 0.
        /// </summary>
        public int SelectIndex { get; set; }

        public void ClearSelectedItem()
        {
            listview.SelectedItem = null;
        }

        /// <summary>
        /// Passes on the selected item as a BaseFileInfo, or null when the selection is cleared,
        /// for example by ClearSelectedItem.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(PluginName, listview.SelectedItem as BaseFileInfo);
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RelayCommand.OpenFile((sender as ListViewItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "click", "apps", "");
        }

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.OpenFile((sender as MenuItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open", "apps", "");
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.OpenDirectory((sender as MenuItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open_location", "apps", "");
        }

        private void OpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.OpenFileAsAdmin((sender as MenuItem)?.DataContext as ProgramInfo);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open_as_admin", "apps", "");
        }

        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            RelayCommand.Uninstall();
            HWDataReporter.ReportTypeShowAllActionTimes("local", "uninstall", "apps", "");
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            HeaderClick?.Invoke(PluginName);
        }

        public IEnumerable<BaseFileInfo> GetItems()
        {
            return Items;
        }

        /// <summary>
        /// Items keeps the argument only when it is an ObservableCollection&lt;ProgramInfo&gt;. Any
        /// other collection type becomes null through the as-cast.
        /// </summary>
        public void SetItems(IEnumerable<BaseFileInfo> items)
        {
            Items = items as ObservableCollection<ProgramInfo>;
        }

        public void ClearItems()
        {
            Items = new ObservableCollection<ProgramInfo>();
        }

        /// <summary>
        /// Only the first Return press opens the item, and auto-repeat events from a held key are
        /// ignored. This handler opens the item's FilePath, while the mouse and menu handlers pass
        /// the whole ProgramInfo.
        /// </summary>
        public void ItemKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !e.IsRepeat)
            {
                RelayCommand.OpenFile(((sender as ListViewItem)?.DataContext as ProgramInfo).FilePath);
                int index = SelectIndex == -1 ? 0 : SelectIndex;
                HWDataReporter.ReportTypeShowAllActionTimes("open", "keyboard_enter", "apps", index.ToString());
            }
        }

        public void ItemMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // 增加lis空指针判断
                if (sender != null && sender is ListViewItem)
                {
                    Point endPoint = e.GetPosition(sender as ListViewItem);
                    // A drag starts on any distance greater than zero, but only while the left
                    // button is held and the flag is armed.
                    double distance = Helper.GetDistance(startPoint, endPoint);
                    if (e.LeftButton == MouseButtonState.Pressed && isDragAndDropPressed)
                    {
                        if (distance > 0)
                        {
                            RelayCommand.Drag(sender, e);
                            int index = SelectIndex == -1 ? 0 : SelectIndex;
                            HWDataReporter.ReportTypeShowAllActionTimes("copy", "drag", "apps", index.ToString());
                        }
                    }
                }
                // Disarms the flag after each move, whether or not a drag started.
                this.isDragAndDropPressed = false;
            }
            catch (Exception)
            {
                // Errors while measuring or starting the drag are only logged. When one occurs,
                // the flag is not reset on that move.
                Logger.Error("dragAndDrop exception");
            }
        }

        public void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragAndDropPressed = false;
        }

        public void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is ListViewItem)
            {
                // The start point is recorded only when the sender is a ListViewItem, but the flag
                // is armed for any sender.
                startPoint = e.GetPosition(sender as ListViewItem);
            }
            isDragAndDropPressed = true;
        }

        /// <summary>
        /// Opens the folder of the item's FilePath, and a null item does nothing. The report always
        /// uses index "0".
        /// </summary>
        public void ItemTopDoubleClick(BaseFileInfo item)
        {
            if (item == null)
            {
                return;
            }
            RelayCommand.OpenDirectory((item as ProgramInfo).FilePath);
            HWDataReporter.ReportTypeShowAllActionTimes("local", "open_location", "apps", "0");
        }

        public void UpdateItems(IEnumerable<BaseFileInfo> updateItems)
        {
        }

        public void ItemTopCopyLink(BaseFileInfo item)
        {
        }

        private void Grid_ToolTipOpening(object sender, ToolTipEventArgs e)
        {

        }
    }
}
