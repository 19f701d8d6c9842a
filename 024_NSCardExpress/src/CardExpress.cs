/*
 * Implements the express card as one lazily created instance whose private constructor binds a
 * CardExpressViewModel as DataContext. UI handlers pass double-click, unload, message-center and
 * login events to that view model. Clicks, flashes and removal are reported through
 * IPC_Base.report with the slot number and card ID. RefreshData queries packages for the view
 * model's bound phone numbers only when windows are not all closed, the network is available and
 * the user is logged in, then restarts the shared check timer. The ICardData members return
 * localized text, icons and a fixed ID and version.
 */
namespace NS_CardExpress
{
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media.Imaging;


	using Prism.Modularity;

	using NS_Controls;
	using NS_CardTools;

	/// <summary>
	/// 卡片类
	/// </summary>
	public partial class CardExpress : Card, ICardData, IBigData, ICommunication, IPoll {

		// 加载本地资源
		private static BitmapImage sm_prev_en = ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/previewEn.png");
		/// <summary>
		/// The two preview images are chosen by language in GetCardpPreview, and the Chinese one is
		/// also the only entry returned by getCardPreview; all three images load once and are
		/// shared.
		/// </summary>
		private static BitmapImage sm_prev_zh = ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/preview.png");
		private static BitmapImage sm_icon = ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/tab_myPackage.png");
		/// <summary>
		/// This is the same object as DataContext. The event handlers use this field, while other
		/// methods cast DataContext, so replacing only one of them would split these two paths.
		/// </summary>
		private CardExpressViewModel _viewModel;

		public static CardExpress g_cardExpress = null;        // 用于首页调用 “打开我的快递”

		/// <summary>
		/// Creates the card on the first call and returns that same object afterwards.
		/// StaticCard.sm_express is reassigned on every call, so it refers to this instance after
		/// any call.
		/// </summary>
		public static CardExpress Instance() 
		{
			if (g_cardExpress == null)
			{
                g_cardExpress = new CardExpress();
            }

			StaticCard.sm_express = g_cardExpress;
            return g_cardExpress;
		}

		// <---------------- 界面逻辑 ----------------->
		private CardExpress() { 

			InitializeComponent();
			_viewModel = new CardExpressViewModel(this);
			this.DataContext = _viewModel;
			// Used as the card ID in every report call and returned by getCardID.
			m_cardID = "BUILTIN_LOGISTICS";
		}

		private void onMouseDoubleClick(Object sender, MouseButtonEventArgs e)
		{
			_viewModel.MouseDoubleClick();
		}

		private void onThisUnloaded(Object sender, RoutedEventArgs e)
		{
			_viewModel.Unloaded();
		}

		private void onRemoveThisClicked(Object sender, RoutedEventArgs e)
		{
            // The slot is formatted with D2, so slot 3 gives "02_03". The report is sent before
            // the card is deleted.
            IPC_Base.report("A005", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID,
                            BigData.GetType1(this.CardType), "", "", "rmv express clicked", "");
            CardPanel.DeleteCard(this);
		}

		private void onContextMenuOpened(Object sender, RoutedEventArgs e)
		{
			// Both points are the screen positions of the top-left corners, so they compare
			// directly. In left-to-right layout, a menu that opened left of the card is moved
			// right by its own width. In right-to-left layout, one that opened to the right is
			// moved left by its width.
			Point cm_pos = ui_contextMenu.PointToScreen(new Point(0.0, 0.0));
			Point this_pos = PointToScreen(new Point(0.0, 0.0));
			if (this.FlowDirection == FlowDirection.LeftToRight)
			{
				if (cm_pos.X < this_pos.X)
					ui_contextMenu.HorizontalOffset = ui_contextMenu.ActualWidth;
			}
			else
			{
				if (cm_pos.X > this_pos.X)
					ui_contextMenu.HorizontalOffset = -1.0 * ui_contextMenu.ActualWidth;
			}
        }

        protected override void OnLeftButtonClick(Object sender, RoutedEventArgs e)
        {
            // Overrides the base click handling without calling it, so the only effect is the
            // click report.
            this.reportClick();
        }

		// <---------------- 数据逻辑 ----------------->
        public override bool RefreshData()
        {
            // ToArray copies the bound phone list at this moment, so later changes to the list do
            // not alter this query.
            CardExpressViewModel viewmodel = (this.DataContext as CardExpressViewModel);
            ParaCheckPackage param = new ParaCheckPackage() {
                data = new PackageInfoData() { phoneNoList = viewmodel.m_bindPhoneList.ToArray() }
            };

            // If any precondition fails, IsRefreshing is cleared and the method still returns
            // true, so callers see success although no query was made.
            if (GlobalTools.AllWinClosed()
                || !ExpressData.NetAvailable()
                || !GlobalTools.IsLogin() || param == null)
            {
                ExpressData.sm_log.Info("GlobalRefresh Not Excute!");
                this.IsRefreshing = false;
                return true;
            }
            ExpressData.sm_log.Info("GlobalRefresh Excute!");

            viewmodel.QueryAllPackageInfo(param, true);

            // Stopping and then starting the timer begins its interval again, so the next periodic
            // check counts from this refresh.
            if (ExpressData.sm_checkPackageTimer != null) 
            {
                ExpressData.sm_checkPackageTimer.Stop();
                ExpressData.sm_checkPackageTimer.Start();
            }
            return true;
        }

        public void reportClick()
        {
            IPC_Base.report("A004", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID,
                             BigData.GetType1(this.CardType), "", "", "express click", "");
        }

        public void reportFlash()
        {
            // isFlash limits the flash report to one until setIsOutView clears the flag. For
            // example, three flashes in a row send a single E001 report.
            if (!isFlash)
            {
                IPC_Base.report("E001", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID,
                           BigData.GetType1(this.CardType), "", "", "express flash", "");
                isFlash = true;
            }
        }

        public void setIsOutView()
        {
            isFlash = false;
        }


        public void onMsgCenterHidden()
        {
        }

        public void onMsgCenterOpened()
        {
            ((CardExpressViewModel)this.DataContext).MsgCenterOpened();
        }

        /// <summary>
        /// Any language code starting with "zh", such as "zh-CN", gets the Chinese preview. All
        /// other codes get the English one.
        /// </summary>
        public override BitmapImage GetCardpPreview()
        {
            return  GlobalTools.g_currentLanguage.StartsWith("zh") ? sm_prev_zh : sm_prev_en;
        }

        public void onLoginStateChanged(Boolean login)
        {
            ((CardExpressViewModel)this.DataContext).LoginStateChanged(login);
        }


        #region ICardData
        public string getCardName()
        {
            return NS_CardTools.GlobalTools.GetResourceValue("IDS_Express_Express").ToString();
        }

        public string getCardBrief()
        {
            return NS_CardTools.GlobalTools.GetResourceValue("IDS_ServMkt_ServIntroExpress").ToString();
        }

        public string getCardIntroBody()
        {
            return NS_CardTools.GlobalTools.GetResourceValue("IDS_ServMkt_ServDescExpress").ToString();
        }

        public string getCardDeveloper()
        {
            return NS_CardTools.GlobalTools.GetResourceValue("IDS_ServMkt_DeveloperHW").ToString();
        }

        public BitmapImage getIcon()
        {
            return sm_icon;
        }

        /// <summary>
        /// Returns the Chinese preview whatever the current language is.
        /// </summary>
        public BitmapImage[] getCardPreview()
        {
            return new BitmapImage[] { sm_prev_zh };
        }

        public string getCardID()
        {
            return m_cardID;
        }

        public Version getCardVersion()
        {
            return new Version(0, 0, 0, 1);
        }

        public string getCardPrivateDeclaim()
        {
            return "";
        }

        #endregion
    }
}
