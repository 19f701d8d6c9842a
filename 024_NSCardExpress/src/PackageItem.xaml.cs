/*
 * Card for one package that shows its details, lets the user track, sign or delete it, and reports
 * clicks. PackageItemViewModel, created in the constructor with this item, is the data context and
 * handles hover and delete. A click counts only when the press is released within half a second
 * and within 5 units of where it started; it then raises itemClick and, outside the card view,
 * sends a report keyed by m_inUnSignPanel and the item's position. Dispose clears bindings,
 * resources and handlers after deletion.
 */
using NS_CardTools;
using NS_Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace NS_CardExpress
{
    /// <summary>
    /// PackageItem.xaml 的交互逻辑
    /// </summary>
    public partial class PackageItem : Border,IDisposable
    {
        public PackageItemViewModel _viewModel = null;
        public PackageInfo unSignPackageInfo = null;
        public int m_indexInPanel = -1;
       
       
        public PackageItem()
        {
            InitializeComponent();
            this._viewModel = new PackageItemViewModel(this);
            this.DataContext = _viewModel;
            showDynamicTxt();
            RefreshLanguage();
        }
        public void SetInCard()
        {
            // In the card view the detail text is capped at 48 units high and shows a tooltip
            // automatically.
            ui_detailInfo.MaxHeight = 48;
            NS_Controls.TextBlockToolTip.SetAutoTooltip(this.ui_detailInfo, true);
        }
        public event EventHandler itemClick;
        private void onDeleteThisClicked(object sender, RoutedEventArgs e)
        {
            (this.DataContext as PackageItemViewModel).DeleteThisCp(m_inUnSignPanel);
            // The item disposes itself straight after asking its view model to delete the package,
            // flagged by whether it sits in the unsigned panel.
            Dispose();
        }


        private void onMouseEnter(object sender, MouseEventArgs e)
        {
           ( this.DataContext as PackageItemViewModel).MouseEnter();
            this.Cursor = Cursors.Hand;
        }

        private void onMouseLeave(object sender, MouseEventArgs e)
        {
            (this.DataContext as PackageItemViewModel).MouseLeave();
            this.Cursor = Cursors.Arrow;
        }
        private void onSignClicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn)) return;
            PackageItemViewModel _vm = btn.DataContext as PackageItemViewModel;
            // The package comes from the clicked button's own data context and is stored on this
            // item, which is what run_sign receives.
            this.unSignPackageInfo = _vm.m_packageInfo;
            if (ExpressData.g_comTool == null) return;
            ExpressData.g_comTool?.run_sign(this);
        }
        
        private void onContextMenuOpened(object sender, RoutedEventArgs e)
        {
            //使用HorizonOffset根据右击位置调整菜单
            Point screenPosCnt = ui_contextMenu.PointToScreen(new Point(0, 0));
            Point screenPosThis = this.PointToScreen(new Point(0, 0));
            // If the menu opened on the far side of the item's origin, it is shifted by its own
            // width: right for left-to-right, left for right-to-left.
            if (FlowDirection == FlowDirection.LeftToRight)
            {
                if (screenPosCnt.X < screenPosThis.X)//LeftToRight   
                {
                    ui_contextMenu.HorizontalOffset = ui_contextMenu.ActualWidth;
                }

            }
            else
            {
                if (screenPosCnt.X > screenPosThis.X)//RIghtToLeft
                {
                    ui_contextMenu.HorizontalOffset = (-1) * ui_contextMenu.ActualWidth;
                }
            }

        }
        DateTime m_lastCopyTime = DateTime.UtcNow;
        DateTime m_downTime = DateTime.Now;
        double m_x = 0;
        double m_y = 0;
        public bool m_inUnSignPanel = false;//是否属于未签收的包裹

        private void onThisLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.m_downTime = DateTime.Now;
            // Positions are taken relative to GlobalTools.g_container, the same reference used on
            // release.
            m_x =  e.GetPosition(NS_CardTools.GlobalTools.g_container).X;
            m_y =  e.GetPosition(NS_CardTools.GlobalTools.g_container).Y;
        }

        private void onThisLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // TimeSpan(5000 * 1000) is 5,000,000 ticks of 100 ns, that is 500 ms.
            DateTime tmp = DateTime.Now;
            //500毫秒包含时间
            if (tmp - m_downTime < new TimeSpan(5000 * 1000))
            {
                double x = e.GetPosition(NS_CardTools.GlobalTools.g_container).X;
                double y = e.GetPosition(NS_CardTools.GlobalTools.g_container).Y;
                //防止过微小的拖动
                double detla_x = (x - m_x);
                double detla_y = (y - m_y);
                double d = Math.Sqrt(detla_x * detla_x + detla_y * detla_y);
                // A move of 3 across and 4 down gives exactly 5 and still counts as a click;
                // anything longer is taken as a drag.
                if (d > 5)
                {
                    return;//位移距离过大
                }
                if (this.itemClick != null)
                {
                    this.itemClick(sender, e);
                }
                if (!this._viewModel.m_inCard)
                {
                    if (m_inUnSignPanel)
                    {
                        // Position is one-based with two digits: index 0 gives 04_01, and the
                        // default -1 gives 04_00.
                        IPC_Base.report("A004", "16", "04", "04_" + (this.m_indexInPanel + 1).ToString("D2"),
                            "express", "", "", "", "unsign package clicked", "");
                    }
                    else
                    {
                        IPC_Base.report("A001", "16", "04", "04_" + (this.m_indexInPanel + 1).ToString("D2"),
                            "express", "", "", "", "signed package clicked", "");
                    }
                }
                 
            }
        }

        public void RefreshLanguage()
        {
            string s = NS_CardTools.GlobalTools.GetResourceValue("IDS_Express_PhoneTail") as string;
            // Removes the ****{0} placeholder and trims, leaving only the label part of the
            // localized string.
            s = s.Replace("****{0}", "").Trim();
            this.ui_phoneTailLabel.Text = s;
        }

        public void Dispose()
        {
          this.ui_icon.Source = null;//清理掉缓存

            this.MouseEnter -= onMouseEnter;
            this.MouseLeave -= onMouseLeave;
            // Content, brushes and resource references are cleared here, and itemClick is nulled
            // below so no subscriber is called after disposal.
            this.ui_track.ClearValue(ContentControl.ContentProperty);
            this.ui_signButton.ClearValue(ContentControl.ContentProperty);
            this.ClearValue(Border.CornerRadiusProperty);
            this.ui_menuItem.ClearValue(MenuItem.HeaderProperty);
            this.ui_role.ClearValue(TextBlock.ForegroundProperty);
            this.ui_detailInfo.ClearValue(TextBlock.ForegroundProperty);
            this.ui_footPackage.ClearValue(TextBlock.ForegroundProperty);
            this.ui_sepLine.ClearValue(System.Windows.Shapes.Rectangle.FillProperty);
            this.ui_phoneTailLabel.ClearValue(TextBlock.ForegroundProperty);
            this.ui_footPhone.ClearValue(TextBlock.ForegroundProperty);

            this.itemClick = null;
            
            this.unSignPackageInfo = null;
        }

        private void showDynamicTxt()
        {
            this.ui_track.SetResourceReference(ContentControl.ContentProperty, "IDS_Express_TrackButton");
            this.ui_signButton.SetResourceReference(ContentControl.ContentProperty, "IDS_Express_SignButton");
        }
    }
}
