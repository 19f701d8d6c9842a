/*
 * Lets a user give negative feedback on a news card. Show binds the card's data, places the popup
 * according to the card template, rebuilds the reason buttons from the card's comma-separated
 * unlikeReason string, and opens the popup. The unlike button and each reason button report the
 * choice through DataReportModule. HideThis then closes the popup, removes the card from
 * NewsItemslist by flowId and raises showTostHandler with a localized message. Both reporting
 * handlers read popupDataReportInfo, which Show sets. The complaint button toggles the reason
 * panel and its arrow, and onOpened collapses the panel again each time the popup opens.
 */
using NS_Controls;using NS_CardTools;using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NS_CardNews
{
    /// <summary>
    /// PopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PopupWindow : Popup
    {
        public PopupWindow()
        {
            InitializeComponent();
            // The reason list starts collapsed; only onComplaintBtnClicked expands it.
            this.ui_reasonPanel.Visibility = Visibility.Collapsed;
        }
        public delegate void ShowTost(string strTost);
        /// <summary>
        /// HideThis invokes this with the popup as sender and the localized toast text; while no
        /// host assigns it, no toast is raised.
        /// </summary>
        public EventHandler<string> showTostHandler = null;
        public NewsItemDataReportInfo popupDataReportInfo { get; set; }
        protected NewsItemsData newsItemsData { get; set; }
        public void setInCard()
        {
            // For a popup inside a card, a zero right margin and a fixed 360 width replace the
            // default layout.
            ui_mainGrid.Margin = new Thickness(40, 40, 0, 40);
            Width = 360;
        }
        public void ClearReasonList()
        {
            // Click handlers are detached before the children are dropped, so discarded buttons no
            // longer reach onUnlikeReasonBtnClicked; every child here was added by addReasonList
            // as an EMUI_Button.
            for (int i = 0; i < this.ui_reasonPanel.Children.Count; i++)
            {
                EMUI_Button button = this.ui_reasonPanel.Children[i] as EMUI_Button;
                button.Click -= onUnlikeReasonBtnClicked;
            }
            this.ui_reasonPanel.Children.Clear();
        }
        public void addReasonList(string reason)
        {
            // A null reason string hides the reason header and its underline and adds no buttons.
            if (reason == null)
            {
                this.ui_devote.Visibility = Visibility.Collapsed;
                ui_underline.Visibility = Visibility.Collapsed;
                return;
            }
            // Each comma-separated entry becomes one button, labelled with the text before its
            // first slash, so "A/x,B" yields buttons A and B.
            string[] strs = reason.Split(',');
            if (strs == null || strs.Length == 0)
            {
                this.ui_devote.Visibility = Visibility.Collapsed;
                ui_underline.Visibility = Visibility.Collapsed;
                return;
            }
            ui_underline.Visibility = Visibility.Visible;
            this.ui_devote.Visibility = Visibility.Visible;
            int iMargin = 4;
            for (int i=0; i< strs.Count(); i++)
            {
                var button = new EMUI_Button();
                button.Click += onUnlikeReasonBtnClicked;
                button.Height = 28;
                // A NaN width lets each button size to its label plus the 12-pixel side padding.
                button.Width = Double.NaN; button.Padding = new Thickness(12, 0, 12, 0);
                button.SetResourceReference(Button.ForegroundProperty, "brushTextPrimary");
                // A radius of 14 is half the 28-pixel height, which makes pill-shaped buttons.
                EMUI_Button.SetCornerRadius(button, new CornerRadius(14));
                button.SetResourceReference(EMUI_Button.HoverBrushProperty, "brushStatusButton_Progress");
                button.Margin = new Thickness(iMargin);
                button.FontSize = 12;
                string[] srt= strs[i].Split('/');
                if (srt.Length == 0)
                {
                    continue;
                }
               
                button.Content = srt[0];
                this.ui_reasonPanel.Children.Add(button);
            }
        }
        void HideThis()
        {
            // The popup closes even with no bound data; removal and the toast need newsItemsData.
            IsOpen = false;
            if (newsItemsData == null)
            {
                return;
            }
            // CloseTopic runs only when Remove reports that the card was removed from the list.
            if (NewsItemslist.GetInstance().Remove(popupDataReportInfo.flowId, newsItemsData))
            {
                CardData.G_Window().CloseTopic();
            }
            var s =  GlobalTools.GetResourceValue("IDS_News_ReduceSuchContent").ToString();
            if(showTostHandler != null)
            {
                showTostHandler(this, s);
            }
        }
        void onUnlikeReasonBtnClicked(object sender, RoutedEventArgs e)
        {
            if (newsItemsData == null || newsItemsData.m_recNewsCard == null)
            {
                return;
            }
            Button epBtn = sender as Button;
            RecNewsCard recNewsCard = newsItemsData.m_recNewsCard;
            if (epBtn != null || recNewsCard != null)
            {
                // The clicked button's label, taken from the reason string, is reported as the
                // complaint reason.
                DataReportModule.ReportNewsSue(popupDataReportInfo.pageId, popupDataReportInfo.moduleId , recNewsCard.cardId, popupDataReportInfo.flowId, recNewsCard.cpName, popupDataReportInfo.index, epBtn.Content.ToString(), recNewsCard.cpId);
            }
            else
            {
                CardData.sm_log.Warn("popupWindow button is Null");
            }
            HideThis();
        }
        private void SetData(NewsItemsData data)
        {
            this.newsItemsData = data;
            if (newsItemsData == null || newsItemsData.m_recNewsCard == null)
            {
                return;
            }
            // Template "4" cards shift the popup 167 pixels left and place the arrow path 45
            // pixels in; every other template shifts it 272 left and places the arrow at 255.
            switch (newsItemsData.m_recNewsCard.template)
            {
                case "4":
                    HorizontalOffset = -167;
                    this.ui_path.Margin = new Thickness(45, 0, 0, 0);
                    break;
                default:
                    HorizontalOffset = -272;
                    this.ui_path.Margin = new Thickness(255, 0, 0, 0);
                    break;
            }
        }
        public void Show(NewsItem item, UIElement placementTarget, NewsItemDataReportInfo info)
        {
            if (item == null ||item.cardBindingData == null)
            {
                return;
            }
            // SetData stores newsItemsData, which the click handlers and HideThis read; the report
            // info is stored before IsOpen so any click sees it.
            SetData(item.cardBindingData);
            PlacementTarget = placementTarget;
            ClearReasonList();
            addReasonList(item.cardBindingData.m_recNewsCard.unlikeReason);
            popupDataReportInfo = info;
            IsOpen = true;
        }
        void onUnlikeBtnClicked(object sender, RoutedEventArgs e)
        {
            // The panel is collapsed first, so it is hidden even when no card data is bound.
            this.ui_reasonPanel.Visibility = Visibility.Collapsed;
            if (newsItemsData == null || newsItemsData.m_recNewsCard == null)
            {
                return;
            }
            RecNewsCard recNewsCard = newsItemsData.m_recNewsCard;
            if (recNewsCard != null)
            {
                DataReportModule.ReportNewsNoInterest(popupDataReportInfo.pageId, popupDataReportInfo.moduleId, recNewsCard.cardId, popupDataReportInfo.flowId, recNewsCard.cpName, popupDataReportInfo.index, recNewsCard.cpId);
            }
            HideThis();
        }
        void onComplaintBtnClicked(object sender,RoutedEventArgs e)
        {
            // Toggles the panel; the arrow rotates to -90 degrees while expanded and back to 90
            // while collapsed.
            if(this.ui_reasonPanel.Visibility == Visibility.Collapsed)
            {
                this.ui_reasonPanel.Visibility = Visibility.Visible;
                ui_angle.Angle = -90;
            }
            else if(this.ui_reasonPanel.Visibility == Visibility.Visible)
            {
                this.ui_reasonPanel.Visibility = Visibility.Collapsed;
                ui_angle.Angle = 90;
            }
        }
        void onOpened(object sender, EventArgs e)
        {
            // Each opening starts collapsed with the arrow at 90, the state onComplaintBtnClicked
            // toggles from.
            this.ui_reasonPanel.Visibility = Visibility.Collapsed;
            ui_angle.Angle = 90;
        }
    }
}
