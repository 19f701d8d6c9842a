/*
 * Runs the service-market window, which lists every available card as a CardDataInMarket entry and
 * lets the user put preview copies of chosen card variants on a layout panel. InitLocalCard builds
 * the entries and places the ones already in GlobalIndexConfig on the panel. Selecting an entry in
 * the list view fills the detail area and carousel, and the add button either adds a copy or swaps
 * its variant. cardCopyDictionary links each panel copy back to its entry, so removals and layout
 * comparisons can find the variant. When the window closes, CheckIsChanged compares the panel with
 * the saved configuration and opens a save popup if they differ, unless m_skipCheck is set; saving
 * writes the new order back through GlobalIndexConfig.
 */
using NS_CardTools;
using NS_Common;
using NS_Config;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NS_CardContainer
{
    /// <summary>
    /// ServiceMarket.xaml 的交互逻辑
    /// </summary>
    public partial class ServiceMarket : EMUI_GlassWindow
    {
        public static log4net.ILog sm_log = Log.getLog("logger_serviceMarket");
        /// <summary>
        /// Set by ShowWindow and cleared in Dispose, so while the window is open other code can
        /// reach the instance that is showing.
        /// </summary>
        public static ServiceMarket ServiceMarketShow = null;
        /// <summary>
        /// Start of the current detail view. reportDuration measures from this time, and it is
        /// reset on each selection, on each show and on each restore from minimized.
        /// </summary>
        private DateTime m_showTime = DateTime.Now;
        /// <summary>
        /// When true, OnClosing skips the layout-change check and the save popup. It is set by
        /// save, discard, container close, disable-all and main-window closing.
        /// </summary>
        private bool m_skipCheck = false;
        /// <summary>
        /// Items source of ui_listView, set on Loaded. Several methods index it with
        /// ui_listView.SelectedIndex, so list order and view order must stay the same.
        /// </summary>
        private ObservableCollection<CardDataInMarket> m_cardDataInMarkets = new ObservableCollection<CardDataInMarket>();

        /// <summary>
        /// Visual states of the add button: Add for an entry not on the panel, Added while the
        /// button is disabled, and change for an entry whose copy is already on the panel.
        /// </summary>
        public enum AddButtonStatus
        {
            Add = 0,
            Added = 1,
            change = 2,
        };

        /// <summary>
        /// Maps the GUID given as CardName to each panel copy back to the market entry it came
        /// from. It is filled by AddCardInPanel and read when a copy is removed and when the layout
        /// is compared.
        /// </summary>
        private Dictionary<string, CardDataInMarket> cardCopyDictionary = new Dictionary<string, CardDataInMarket>();
        /// <summary>
        /// Previous window state, so that a restore is only treated as a new view when the window
        /// comes back from minimized.
        /// </summary>
        private WindowState lastWindowState = WindowState.Normal;
        /// <summary>
        /// 默认第一屏的卡片
        /// </summary>
        private List<string> TabDefaultIndex = new List<string>
             {
                 "BUILTIN_WEATHER","Cloud_calendar", "BUILTIN_LOGISTICS", "Intelligent_topsearch_pc", "Intelligent_clipboard_pc", "Intelligent_documents_pc", "BUILTIN_FEED"
             };

        /// <summary>
        /// Settings dialog, created once and reused. Its size and position follow this window, and
        /// Dispose sets it to null.
        /// </summary>
        private CogWindow m_cogWindow = new CogWindow();
        private bool m_initOver = false;
        /// <summary>
        /// Builds the entries and the panel before any handlers are attached. Events raised while
        /// InitLocalCard adds panel copies therefore do not reach cardPanelChildrenChange or the
        /// add-button handler.
        /// </summary>
        public ServiceMarket()
        {
            InitializeComponent();
            //tip text 赋值
            showDynamicTxt();
            setTextLanguage();
            InitLocalCard();

            StateChanged += ServiceMarket_StateChanged;
            Loaded += ServiceMarket_Loaded;

            ui_addButton.IsEnabledChanged += this.AddButtonEnableChanged;
            ui_serviceMarket_cardPanel.ChildrenChangeHandler += cardPanelChildrenChange;
            // Config changes from elsewhere rebuild the panel. Main-window closing and disable-all
            // close this window without the save prompt.
            GlobalIndexConfig.GetInstance().ListChanged += OnConfigsChanged;
            GlobalTools.MainWindowClosing += OnMainWinodwClosing;
            GlobalTools.DisableAllHandler += OnDisableAll;

            m_cogWindow.FlowDirection = this.FlowDirection;
            this.ui_carousel.PageCanged += CarousePageChanged;
            //监听flowdirection变化
            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(
                       FlowDirectionProperty, typeof(ServiceMarket));
            dependencyPropertyDescriptor.AddValueChanged(this, FlowDirectionChanged);

            // The head image is only synced when the container exists and the user is logged in.
            // Otherwise ui_userHead keeps its default from markup.
            if (ContainerData.g_container != null)
            {
                bool loginState = GlobalTools.IsLogin();
                CardContainer.sm_log.Info("user login state:" + loginState + ",syncAccountInfo in construct");
                if (loginState)
                {
                    SyncAccountInfo(ContainerData.g_container.GetHeadImage(), ContainerData.g_container.GetNickName(), true);
                }
            }
            checkRegionCode();
            // The corner buttons show only when the user has agreed to the protocol and
            // minilauncher support is on.
            if (PrivacyTools.GetCurUserProtocolStatus() == ProtocolStatus.Agree && GlobalTools.IsSupportMinilauncher)
            {
                ui_cornerBtnArea.Visibility = Visibility.Visible;
            }
            else
            {
                ui_cornerBtnArea.Visibility = Visibility.Collapsed;
            }
            m_initOver = true;
            LocationChanged += ServiceMarket_LocationChanged;
            SizeChanged += ServiceMarket_SizeChanged;
        }

        private void ServiceMarket_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetCogWindowSize();
        }

        /// <summary>
        /// Sizes the settings dialog to 0.6875 of this window's width with an 11:7 aspect and
        /// centers it. For example, a window 1280 wide gives a dialog 880 wide and 560 high, placed
        /// 200 to the right of this window's left edge.
        /// </summary>
        private void SetCogWindowSize()
        {
            if (m_cogWindow == null) return;
            m_cogWindow.Width = this.Width * 0.6875;
            m_cogWindow.Height = m_cogWindow.Width / 11 * 7;
            // Math.Max keeps the dialog from moving left of or above this window when the dialog
            // is the larger of the two.
            m_cogWindow.Left = this.Left + Math.Max(0, (this.Width - m_cogWindow.Width) * 0.5);
            m_cogWindow.Top = this.Top + Math.Max(0, (this.Height - m_cogWindow.Height) * 0.5);
        }

        /// <summary>
        /// Re-centers the settings dialog on move using the rendered sizes, so the dialog follows
        /// the window while it is open.
        /// </summary>
        private void ServiceMarket_LocationChanged(object sender, EventArgs e)
        {
            if(m_cogWindow!=null)
            {
                m_cogWindow.Left = this.Left + Math.Max(0, (this.ActualWidth - m_cogWindow.ActualWidth) * 0.5);
                m_cogWindow.Top = this.Top + Math.Max(0, (this.ActualHeight - m_cogWindow.ActualHeight) * 0.5);
            }
        }

        /// <summary>
        /// Records the carousel page as the variant the entry shows. When that page equals the
        /// variant already on the panel (addIndex), the entry does not need adding, so IsNeedAdd is
        /// false; any other page makes it addable again.
        /// </summary>
        private void CarousePageChanged(object sender, int index)
        {
            CardDataInMarket data = m_cardDataInMarkets[this.ui_listView.SelectedIndex];
            data.showCardIndex = this.ui_carousel.PageIndex;
            if (this.ui_carousel.PageIndex == data.addIndex)
            {
                data.IsNeedAdd = false;
            }
            else
            {
                data.IsNeedAdd = true;
            }
        }

        /// <summary>
        /// The list is bound only once the window has loaded, so the selection events it causes
        /// come after construction has finished.
        /// </summary>
        private void ServiceMarket_Loaded(object sender, RoutedEventArgs e)
        {
            this.ui_listView.ItemsSource = m_cardDataInMarkets;
        }

        /// <summary>
        /// Returns null when nothing is selected, because the as-cast of a null SelectedItem yields
        /// null.
        /// </summary>
        protected CardDataInMarket GetCurSelectData()
        {
            try
            {
                return ui_listView.SelectedItem as CardDataInMarket;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Points all detail controls at one entry. A null entry clears the carousel and sets its
        /// page to -1, while an entry without cardData leaves the carousel as it was.
        /// </summary>
        protected void setDataContext(CardDataInMarket cardDataInMarket)
        {
            ui_logo.DataContext = cardDataInMarket;
            ui_cardName.DataContext = cardDataInMarket;
            ui_brief.DataContext = cardDataInMarket;
            ui_developer.DataContext = cardDataInMarket;
            ui_cardIntroBody.DataContext = cardDataInMarket;
            ui_addButton.DataContext = cardDataInMarket;
            ui_privateDeclaim.DataContext = cardDataInMarket;
            if (cardDataInMarket == null)
            {
                ui_carousel.ItemsSource = null;
                ui_carousel.PageIndex = -1;
            }
            else if (cardDataInMarket.cardData != null)
            {
                ui_carousel.ItemsSource = cardDataInMarket.cardData.Cards;
                // The carousel reopens at the variant last viewed for this entry, not at its first
                // page.
                ui_carousel.PageIndex = cardDataInMarket.showCardIndex;
            }
        }

        private void showDynamicTxt()
        {
            this.ui_headLabel.SetResourceReference(TextBlock.TextProperty, "IDS_ServMkt_ServDisvocer");
            this.ui_serviceIntroLabel.SetResourceReference(TextBlock.TextProperty, "IDS_ServMkt_ServiceIntro");
            this.ui_developInfoLabel.SetResourceReference(TextBlock.TextProperty, "IDS_ServMkt_DevelopInfo");
            this.ui_privateDeclaimLabel.SetResourceReference(TextBlock.TextProperty, "IDS_ServMkt_PrivateClaim");
        }

        /// <summary>
        /// Applies the current UI language to the two text blocks that show card-supplied text,
        /// which affects how WPF lays out and hyphenates that text.
        /// </summary>
        private void setTextLanguage()
        {
            XmlLanguage lang = XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
            this.ui_brief.Language = lang;
            this.ui_cardIntroBody.Language = lang;
        }

        /// <summary>
        /// Minimizing ends the current view and reports its duration. Restoring from minimized to
        /// normal or maximized starts a new timing period, so time spent minimized is not counted.
        /// </summary>
        private void ServiceMarket_StateChanged(object sender, EventArgs e)
        {
            switch (WindowState)
            {
                case WindowState.Maximized:
                    {
                        if (lastWindowState == WindowState.Minimized)
                        {
                            //恢复到最大化状态
                            m_showTime = DateTime.Now;
                        }
                        break;
                    }
                case WindowState.Minimized:
                    {
                        reportDuration();
                        break;
                    }
                case WindowState.Normal:
                    {
                        if (lastWindowState == WindowState.Minimized)
                        {
                            //恢复到正常状态
                            m_showTime = DateTime.Now;
                        }
                        break;
                    }
            }

            lastWindowState = WindowState;

        }

        /// <summary>
        /// Closing through this path skips the unsaved-layout prompt, because the whole feature is
        /// being disabled.
        /// </summary>
        private void OnDisableAll(object sender, EventArgs e)
        {
            m_skipCheck = true;
            this.Close();
        }

        /// <summary>
        /// The main window is closing, so this window closes without asking to save the layout.
        /// </summary>
        private void OnMainWinodwClosing(object sender, EventArgs e)
        {
            m_skipCheck = true;
            this.Close();
        }

        /// <summary>
        /// Save passes this window as the source of the change, so the window's own save does not
        /// rebuild its panel. Changes from any other source rebuild the panel from the new
        /// configuration.
        /// </summary>
        public void OnConfigsChanged(object sender, ConfigChangeEventArgs e)
        {
            if (e.Object != this)
            {
                FreshPanel();
                ui_serviceMarket_cardPanel.InitCard();
            }
        }

        #region moveCard
        /// <summary>
        /// 清除所有卡片
        /// </summary>
        public void ClearAll()
        {
            ui_serviceMarket_cardPanel.ClearAll();
            cardCopyDictionary.Clear();
        }

        /// <summary>
        /// Rebuilds the panel from the saved configuration. All entries are first made addable,
        /// then each config entry finds its market entry by card id, selects the configured variant
        /// and adds a copy without refreshing. The panel is refreshed once at the end.
        /// </summary>
        public void FreshPanel()
        {
            sm_log.Info("FreshPanel start");
            // ClearAll also empties cardCopyDictionary. This makes the already-on-panel test in
            // AddCardInPanel fail, so each config entry gets a new copy instead of a variant swap.
            ClearAll();
            List<ConfigData> cardIndex = GlobalIndexConfig.GetInstance().GetConfigDatas().configDatas;
            //需要在添加完配置表中的卡片后， 还有剩余未添加的卡片
            foreach (CardDataInMarket data in m_cardDataInMarkets)
            {
                data.IsNeedAdd = true;
            }
            //遍历配置文件,添加卡片到面板
            foreach (ConfigData configData in cardIndex)
            {
                //遍历市场卡片集合
                foreach (CardDataInMarket data in m_cardDataInMarkets)
                {
                    if (data.m_cardID == configData.cardId)
                    {
                        Card cfgCard = GlobalIndexConfig.GetCardByConfig(data.cardData, configData);
                        // If the config names no variant of this card, showCardIndex is kept as it
                        // was and that variant is added.
                        int cfgIndex = cfgCard == null ? -1 : Array.IndexOf(data.cardData.Cards, cfgCard);
                        if (cfgIndex >= 0)
                        {
                            data.showCardIndex = cfgIndex;
                        }
                        AddCardInPanel(data, false);
                        // The selected entry is checked separately, although it is the same object
                        // whenever its id matches this config entry.
                        CardDataInMarket curCard = GetCurSelectData();
                        if (curCard != null && curCard.m_cardID == configData.cardId)
                        {
                            curCard.IsNeedAdd = false;
                        }
                        data.IsNeedAdd = false;
                        break;
                    }
                }
            }
            ui_serviceMarket_cardPanel.Fresh();
            sm_log.Info("FreshPanel end");
        }

        /// <summary>
        /// Chooses the button state whenever ui_addButton is enabled or disabled. Enabled means
        /// change when the selected entry is already on the panel (addIndex set) and Add when it is
        /// not; disabled means Added.
        /// </summary>
        public void AddButtonEnableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_cardDataInMarkets.Count == 0) return;
            if ((bool)e.NewValue == true)
            {
                var curData = GetCurSelectData();
                // With no selection the null-conditional gives null, which is not -1, so the
                // change state is picked.
                if (curData?.addIndex != -1)
                {
                    SetAddButtonStatu(AddButtonStatus.change);
                }
                else
                {
                    SetAddButtonStatu(AddButtonStatus.Add);
                }
            }
            else
            {
                SetAddButtonStatu(AddButtonStatus.Added);
            }
        }

        /// <summary>
        /// Sets style, label text, brush and tooltip for one of the three AddButtonStatus values
        /// through resource references, so the text follows language changes.
        /// </summary>
        public void SetAddButtonStatu(AddButtonStatus status)
        {
            switch (status)
            {
                case AddButtonStatus.Add:
                    {
                        EMUI_Button.SetButtonStyle(ui_addButton, EMUI_ButtonStyle.Filled);
                        ui_addButtonName.SetResourceReference(TextBlock.ForegroundProperty, "brushPrimaryDark");
                        ui_addButtonName.SetResourceReference(TextBlock.TextProperty, "IDS_ServMkt_Add");
                        ui_addButtonName.SetResourceReference(ToolTipProperty, "IDS_ServMkt_Add");
                        ui_addButtonName.IsHitTestVisible = false;
                        ui_addButton.SetResourceReference(ToolTipProperty, "IDS_ServMkt_Add");
                        break;
                    }
                case AddButtonStatus.Added:
                    {
                        // In the Added state the label gets its own tooltip and becomes
                        // hit-testable. The button's tooltip keeps whatever the previous state
                        // gave it.
                        EMUI_Button.SetButtonStyle(ui_addButton, EMUI_ButtonStyle.Ghost);
                        ui_addButton.SetResourceReference(OpacityProperty, "1");
                        ui_addButtonName.SetResourceReference(TextBlock.ForegroundProperty, "brushPrimary");
                        ui_addButtonName.SetResourceReference(TextBlock.TextProperty, "IDS_ServMkt_Added");
                        ui_addButtonName.SetResourceReference(ToolTipProperty, "IDS_ServMkt_Added");
                        ui_addButtonName.IsHitTestVisible = true;
                        // Marks the selected entry as already added. This assumes a selection
                        // exists, because SelectedIndex indexes the list directly.
                        m_cardDataInMarkets[this.ui_listView.SelectedIndex].IsNeedAdd = false;
                        break;
                    }
                case AddButtonStatus.change:
                    {
                        EMUI_Button.SetButtonStyle(ui_addButton, EMUI_ButtonStyle.Filled);
                        ui_addButtonName.SetResourceReference(TextBlock.ForegroundProperty, "brushPrimaryDark");
                        ui_addButtonName.SetResourceReference(TextBlock.TextProperty, "IDS_Change");
                        ui_addButtonName.SetResourceReference(ToolTipProperty, "IDS_Change");
                        ui_addButton.SetResourceReference(ToolTipProperty, "IDS_Change");
                        ui_addButtonName.IsHitTestVisible = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Puts a preview copy of the entry's shown variant on the panel. The copy is a Card with
        /// m_fakeCard set that holds only a preview image, the card id and the card type. Entries
        /// with no variants are logged and ignored. With fresh true the panel relayouts and the
        /// copy animates in once it loads; false lets callers add many copies and call Fresh once.
        /// </summary>
        public void AddCardInPanel(CardDataInMarket data, bool fresh = true)
        {
            if (data == null || data.cardData == null || data.cardData.Cards == null || data.cardData.Cards.Count() <= 0)
            {
                sm_log.Error("add card failed , card data in market is invalid");
                return;
            }
            //已经在移动队列
            if (data.addIndex != -1 && data.cardData.Cards.Count() > data.addIndex && cardCopyDictionary.ContainsKey(data.cardName))
            {
                // Reached when the entry already has a copy on the panel: addIndex is in range and
                // its cardName is still a key in cardCopyDictionary. That copy has its variant
                // swapped instead of gaining a second copy.
                ChangeCardTypeInPanel(data);
                return;
            }
            // The shown variant becomes the added one, so addIndex and showCardIndex now match and
            // the button shows no pending add.
            Card cardEx = data.cardData.Cards[data.showCardIndex];
            data.addIndex = data.showCardIndex;
            data.IsNeedAdd = false;

            Card tmpCard = new Card();
            tmpCard.m_cardID = cardEx.m_cardID;
            tmpCard.m_fakeCard = true;
            tmpCard.DeleteButtonVisibility = Visibility.Visible;
            // CardType is copied because the panel lays the copy out by type, and a copy without
            // it would not take the variant's footprint.
            tmpCard.CardType = cardEx.CardType;//需要拷贝cardType
            Image img = new Image();
            img.Stretch = Stretch.Uniform;
            img.Source = cardEx.GetCardpPreview();
            tmpCard.Content = img;
            ui_serviceMarket_cardPanel.AddCard(tmpCard, fresh);
            // The animation waits for Loaded because it needs the copy's ActualHeight and a live
            // visual tree.
            if (fresh)
            {
                tmpCard.Loaded += CardTmp_Loaded;
            }

            // A fresh GUID per copy keeps dictionary keys unique even when the same entry is
            // removed and added again. The entry keeps the name to find its copy later.
            tmpCard.CardName = Guid.NewGuid().ToString();
            data.cardName = tmpCard.CardName;
            
            cardCopyDictionary.Add(tmpCard.CardName, data);
            
        }

        /// <summary>
        /// The handler removes itself so the animation runs only on the first load, not each time
        /// the copy is loaded again.
        /// </summary>
        private void CardTmp_Loaded(object sender, RoutedEventArgs e)
        {
            //元素加载完成后再启动动画，防止动画闪烁
            var card = sender as Card;
            if (card != null)
            {
                card.Loaded -= CardTmp_Loaded;
            }
            AddNewCardAnimation(sender as Card);
        }

        /// <summary>
        /// Finds the entry's copy on the panel by its stored card name. It replaces the id, type
        /// and preview with the shown variant, then re-initializes and refreshes the panel because
        /// the type can change the copy's size. If no copy has that name, nothing changes and
        /// addIndex keeps its old value.
        /// </summary>
        private void ChangeCardTypeInPanel(CardDataInMarket data)
        {
            string newCardName = data.cardName;
            Card curCard = null;
            foreach (Card card in ui_serviceMarket_cardPanel.Children)
            {
                if (card == null)
                    continue;
                if (card.CardName == newCardName)
                {
                    curCard = card;
                    break;
                }
            }
            if (curCard == null)
            {
                return;
            }
            Card cardEx = data.cardData.Cards[data.showCardIndex];
            data.addIndex = data.showCardIndex;

            //更新卡片
            curCard.m_cardID = cardEx.m_cardID;

            curCard.CardType = cardEx.CardType;
            Image img = new Image();
            img.Stretch = Stretch.Uniform;
            img.Source = cardEx.GetCardpPreview();

            curCard.Content = img;

            ui_serviceMarket_cardPanel.InitCard();
            ui_serviceMarket_cardPanel.Fresh();
        }

        public void AddCardInPanel()
        {
            AddCardInPanel(GetCurSelectData());
        }
        #endregion

        /// <summary>
        /// Disposes each entry and its cardData before emptying the list. It assumes every entry
        /// has cardData, which the entries built by GetMarketData do.
        /// </summary>
        public void DataInMarketsClear()
        {
            if (m_cardDataInMarkets != null)
            {
                foreach (CardDataInMarket data in m_cardDataInMarkets)
                {
                    data.cardData.dispose();
                    data.Dispose();
                }
            }
            m_cardDataInMarkets.Clear();
        }
        
        /// <summary>
        /// Builds the market list in two passes. First, each config entry, in order, claims the
        /// first card data that has a matching variant; that entry is placed on the panel at that
        /// variant. Then every remaining card data with at least one variant becomes an addable
        /// entry. Entries without a logo or a name are left out in both passes. The list is sorted
        /// last.
        /// </summary>
        public void InitLocalCard()
        {
            sm_log.Info("InitLocalCard start");
            // The set of available cards depends on the user's protocol status.
            List<CardData> cardDatas = CardFactory.GetCardDatas(PrivacyTools.GetCurUserProtocolStatus());

            List<ConfigData> cardIndex = GlobalIndexConfig.GetInstance().GetConfigDatas().configDatas;

            // Entries and panel copies from any earlier build are disposed and removed before
            // rebuilding.
            DataInMarketsClear();
            ClearAll();
            if (cardIndex != null)
            {
                foreach (ConfigData configData in cardIndex)
                {
                    if (configData == null)
                        continue;
                    foreach (CardData cardData in cardDatas)
                    {
                        if (cardData == null)
                            continue;

                        Card cardEx = GlobalIndexConfig.GetCardByConfig(cardData, configData);
                        if (cardEx != null)
                        {
                            CardDataInMarket data = GetMarketData(cardData, false);
                            if (data.logo == null || string.IsNullOrWhiteSpace(data.showName))
                                continue;
                            // Finds the matched variant's position, so the carousel and the panel
                            // copy start on the configured variant.
                            int index = 0;
                            foreach (Card c in cardData.Cards)
                            {
                                if (c == cardEx)
                                {
                                    data.showCardIndex = index;
                                    break;
                                }
                                index++;
                            }
                            AddCardInPanel(data, false);
                            // Removing the claimed card data keeps the second pass from listing it
                            // again. Changing the list during the foreach is only allowed because
                            // the break ends that loop at once.
                            cardDatas.Remove(cardData);
                            m_cardDataInMarkets.Add(data);
                            break;
                        }
                    }
                }
                ui_serviceMarket_cardPanel.Fresh();
            }

            // Cards placed from config are already in the list. These are appended after them and
            // start with IsNeedAdd true.
            foreach (CardData cardData in cardDatas)
            {
                if (cardData == null || cardData.Cards == null || cardData.Cards.Length == 0)
                    continue;
                else
                {
                    CardContainer.sm_log.Info("cardId name:" + cardData.cardId);
                }
                CardDataInMarket data = GetMarketData(cardData, true);
                if (data.logo == null || string.IsNullOrWhiteSpace(data.showName))
                    continue;
                m_cardDataInMarkets.Add(data);
            }

            arrangeCardIndex();

            sm_log.Info("InitLocalCard end");
        }


        /// <summary>
        /// 对数据进行排序
        /// </summary>
        public void arrangeCardIndex()
        {
            // Moves entries named in TabDefaultIndex to the front, in that list's order: the
            // default at position i goes to index i. For example, if the logistics entry sits at
            // index 9, the third default moves it to index 2. Names are matched through
            // GlobalIndexConfig.IsEqualsDllName, and a default with no entry still uses up its
            // position.
            int iSetIndex = 0;
            int iNotSetIndex = 0;
            foreach (string str in TabDefaultIndex)
            {
                foreach (CardDataInMarket card in m_cardDataInMarkets)
                {
                    if (GlobalIndexConfig.IsEqualsDllName(str, card.cardData.cardId))
                    {
                        int inIndex = m_cardDataInMarkets.IndexOf(card);
                        // When a default's position is at or past the list length, its entry goes
                        // to iNotSetIndex instead. That index counts such moves from 0, so these
                        // entries land at the very front.
                        if (iSetIndex >= m_cardDataInMarkets.Count)
                        {
                            m_cardDataInMarkets.Move(inIndex, iNotSetIndex);
                            iNotSetIndex++;
                        }
                        else
                        {
                            m_cardDataInMarkets.Move(inIndex, iSetIndex);
                        }
                        break;
                    }
                }
                iSetIndex++;
            }
        }

        /// <summary>
        /// Builds one market entry from a card data, taking metadata from its first variant. If
        /// that variant is not an ICardData, the entry is returned without logo or name, and
        /// callers then drop it. An exception while reading metadata keeps the fields read so far.
        /// </summary>
        private CardDataInMarket GetMarketData(CardData cardData, bool isNeedAdd)
        {
            sm_log.Info("GetMarketData start");
            var idata = new CardDataInMarket { cardData = cardData, IsNeedAdd = isNeedAdd, m_cardID = cardData.cardId };
            string unreadCard = UserConfig.getInstance().unReadedCard;
            // The unread setting is a '/'-separated list of card ids. For example, "a/b/" gives a,
            // b and an empty item, and any listed id shows the new marker.
            List<string> unreadCardList = new List<string>(unreadCard.Split(new char[] { '/' }));
            if (unreadCardList.Contains(cardData.cardId))
            {
                idata.newTip = Visibility.Visible;
            }

            ICardData data = cardData.Cards[0] as ICardData;
            if (data == null)
            {
                return idata;
            }

            if (data != null)
            {
                try
                {
                    idata.logo = data.getIcon();
                    idata.brief = data.getCardBrief();
                    idata.cardIntroBody = data.getCardIntroBody();
                    idata.developer = data.getCardDeveloper();
                    idata.showName = data.getCardName();
                    idata.PrivateDeclaim = data.getCardPrivateDeclaim();
                    idata.m_cardID = data.getCardID();
                    // An empty id from the card interface falls back to the first variant's
                    // m_cardID.
                    if (idata.m_cardID == null || idata.m_cardID.Length <= 0)
                    {
                        Card cardEx = cardData.Cards[0];
                        if (cardEx != null)
                        {
                            idata.m_cardID = cardEx.m_cardID;
                        }
                    }

                }
                catch (Exception e)
                {
                }
            }

            // A card with no privacy text of its own shows the shared default text from resources.
            if (idata.PrivateDeclaim == null || idata.PrivateDeclaim.ToString() == "")
            {
                idata.PrivateDeclaim = GlobalTools.GetResourceValue("IDS_ServMkt_PrivateClaims").ToString();
            }
            sm_log.Info("GetMarketData end");
            return idata;
        }

        /// <summary>
        /// Handles a copy leaving the panel. The copy's entry loses its addIndex and becomes
        /// addable again: IsNeedAdd is set to true, or, when it was already true, the button is set
        /// to Add. A card name missing from the dictionary throws and is only logged.
        /// </summary>
        public void cardPanelChildrenChange(object sender, ChildrenChangeEventArgs e)
        {
            sm_log.Info("cardPanelChildrenChange start");
            var removeCard = e.visualRemoved as Card;
            try
            {
                if (removeCard != null)
                {
                    CardDataInMarket dataInMarket = cardCopyDictionary[removeCard.CardName];
                    dataInMarket.addIndex = -1;
                    // The dictionary entry is not removed here. It is overwritten only when
                    // ClearAll runs, since a new copy gets a new GUID key.
                    if (dataInMarket.IsNeedAdd == false)
                    {
                        dataInMarket.IsNeedAdd = true;
                    }
                    else
                    {
                        SetAddButtonStatu(AddButtonStatus.Add);
                    }
                }
            }
            catch
            {
                sm_log.Error("cardPanelChildrenChange failed");
            }

            sm_log.Info("cardPanelChildrenChange end");
        }        

        /// <summary>
        /// Handles a new selection. It reports the duration of the previous entry, starts timing
        /// the new one, binds the details, clears the entry's new marker and sends a view report.
        /// Selection index -1 and an empty list are ignored.
        /// </summary>
        private void onListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.ui_listView.SelectedIndex < 0) return;
            if (m_cardDataInMarkets.Count == 0) return;
            reportDuration();
            m_showTime = DateTime.Now;
            var data = GetCurSelectData();
            setDataContext(data);
            if (m_cardDataInMarkets[this.ui_listView.SelectedIndex].newTip != Visibility.Collapsed)
            {
                string cardId = m_cardDataInMarkets[this.ui_listView.SelectedIndex].m_cardID;
                // Removes "id/" from the unread string. This matches the '/'-separated format
                // GetMarketData splits.
                UserConfig.getInstance().unReadedCard = UserConfig.getInstance().unReadedCard.Replace(cardId + "/", "");
                m_cardDataInMarkets[this.ui_listView.SelectedIndex].newTip = Visibility.Collapsed;
            }
            if (data != null && !string.IsNullOrEmpty(data.m_cardID))
            {
                // The report carries the 1-based position as two digits, so SelectedIndex 2 gives
                // "01_03".
                IPC_Base.report("A009", "13", "01_" + (ui_listView.SelectedIndex + 1).ToString("D2"), data.m_cardID, "", "", "", "ServMktDetail show", "", "");
            }
        }

        /// <summary>
        /// Rebinds the carousel to the selected entry's variants so their content is produced again
        /// after a language change.
        /// </summary>
        public void RefreshLanguage()
        {
            CardDataInMarket curMarketData = GetCurSelectData();
            if (curMarketData != null)
            {
                ui_carousel.ItemsSource = curMarketData.cardData.Cards;
            }
        }

        /// <summary>
        /// Saves from the popup with a null sender, so the save method itself does not close. Save
        /// sets m_skipCheck, so this Close does not prompt again.
        /// </summary>
        private void onSaveLayoutClicked(object sender, RoutedEventArgs e)
        {
            this.onSaveLayoutButtonClicked(null, null);
            this.Close();
        }

        /// <summary>
        /// Closes without saving; m_skipCheck makes OnClosing skip the check so the panel changes
        /// are dropped.
        /// </summary>
        private void onDiscardLayoutClicked(object sender, RoutedEventArgs e)
        {
            m_skipCheck = true;
            Close();
        }

        /// <summary>
        /// Releases the window's state when it closes. It clears the static instance, disposes the
        /// entries linked to panel copies, detaches the handlers attached in the constructor,
        /// unbinds the details and disposes the settings dialog. Named controls are then set to
        /// null, so no method that uses them may run afterward.
        /// </summary>
        public void Dispose()
        {
            ServiceMarketShow = null;
            // Only entries that had a panel copy are disposed here; entries still in the list are
            // not.
            foreach (KeyValuePair<string, CardDataInMarket> kv in cardCopyDictionary)
            {
                kv.Value.Dispose();
            }
            sm_log.Info("serviceMarket Window Dispose");
            ui_serviceMarket_cardPanel.ChildrenChangeHandler -= cardPanelChildrenChange;
            GlobalIndexConfig.GetInstance().ListChanged -= OnConfigsChanged;
            GlobalTools.MainWindowClosing -= OnMainWinodwClosing;
            GlobalTools.DisableAllHandler -= OnDisableAll;
            this.StateChanged -= ServiceMarket_StateChanged;
            this.ui_listView.ItemsSource = null;
            setDataContext(null);
            LocationChanged -= ServiceMarket_LocationChanged;
            ui_addButton.IsEnabledChanged -= this.AddButtonEnableChanged;
            this.ui_carousel.PageCanged -= CarousePageChanged;
            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(
                       FlowDirectionProperty, typeof(ServiceMarket));
            dependencyPropertyDescriptor.RemoveValueChanged(this, FlowDirectionChanged);
            m_cogWindow?.dispose();
            m_cogWindow = null;
            this.ui_listView = null;
            this.ui_logo = null;
            this.ui_cardName = null;
            this.ui_brief = null;
            this.ui_developer = null;
            this.ui_cardIntroBody = null;
            this.ui_addButton = null;
            this.ui_privateDeclaim = null;
        }

        protected void FlowDirectionChanged(object sender, EventArgs e)
        {
            m_cogWindow.FlowDirection = this.FlowDirection;
        }

        /// <summary>
        /// Closing has two outcomes. If the check is not skipped and the panel differs from the
        /// saved configuration, the close is cancelled and the save popup opens. Otherwise the
        /// window reports, disposes, forces recycling, records that it is closed and shows the PC
        /// manager.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The carousel is unbound first, before either outcome.
            this.ui_carousel.ItemsSource = null;
            if (!m_skipCheck && CheckIsChanged() == true)//布局发生了变化
            {
                e.Cancel = true;
                ui_saveLayoutPopup.IsOpen = true;
                return;
            }
            else
            {
                if (ui_saveLayoutPopup.IsOpen)
                {
                    ui_saveLayoutPopup.IsOpen = false;
                }
                sm_log.Info("serviceMarket Window close");
                // Runs before Dispose because it reads the container through ContainerData, not
                // the window's controls.
                ReportNumTips();
                Dispose();
                ControlTools.ForcedRecycling();
                GlobalTools.WinClosed_ServiceMarket = true;
                IPC_Base.ShowPCManager();
            }

        }

        /// <summary>
        /// Lets the container close the window without the save prompt.
        /// </summary>
        public void ContainerClose()
        {
            m_skipCheck = true;
            Close();
        }
        #region 主窗口事件

        /// <summary>
        /// Tracks visibility in a global flag, as the inverse of being shown. Each time the window
        /// becomes visible the panel is re-initialized, and each time it is hidden a close report
        /// is sent.
        /// </summary>
        private void Ui_window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isShow = (bool)e.NewValue;
            sm_log.Info("Ui_window_IsVisibleChanged" + isShow.ToString());
            GlobalTools.WinClosed_ServiceMarket = !isShow;
            var window = sender as Window;
            if (window.Visibility == Visibility.Visible)
            {
                ui_serviceMarket_cardPanel.InitCard();
            }
            if (!isShow) IPC_Base.report("A001", "11", "02", "02_01", "", "", "", "", "servMkt closed", "");
        }

        /// <summary>
        /// 添加服务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onAddServiceClicked(object sender, RoutedEventArgs e)
        {
            // Adds the selected entry, or swaps its variant, with fresh true so the copy animates
            // in. The report uses the same selection afterward.
            sm_log.Info("onAddServiceClicked AddCardInPanel");
            AddCardInPanel();
            var data = GetCurSelectData();
            if (data != null)
            {
                IPC_Base.report("A012", "13", "02", "", data.m_cardID, "", "", "", "servMkt add service", "");
            }
        }



        /// <summary>
        /// Reports how long the selected entry was viewed, in milliseconds since m_showTime.
        /// Nothing is sent when no entry or no id is selected.
        /// </summary>
        private void reportDuration()
        {
            var data = GetCurSelectData();
            if (data != null && !string.IsNullOrEmpty(data.m_cardID))
            {
                TimeSpan ts = DateTime.Now - m_showTime;
                IPC_Base.reportDuration("E100", "13", ts.TotalMilliseconds.ToString(), "ability_id", data.m_cardID, "ServMktDetail duration");

            }
        }

        /// <summary>
        /// Returns true when the panel no longer matches the saved configuration. It compares
        /// counts, then compares each position's config entry with the variant added for the panel
        /// copy at that position. For example, config [A, B] against panel [B, A] returns true at
        /// position 0.
        /// </summary>
        private bool CheckIsChanged()
        {
            List<ConfigData> curDatas = GlobalIndexConfig.GetInstance().GetConfigDatas().configDatas;
            //list中去掉隐私卡
            foreach (ConfigData configData in curDatas)
            {
                // The first config entry that is the privacy card or has an empty id is taken out,
                // since it never has a panel copy. Removing inside the foreach is only allowed
                // because the break ends the loop at once.
                if (configData.cardId == "PrivacyCard" || string.IsNullOrEmpty(configData.cardId))
                {
                    curDatas.Remove(configData);
                    break;
                }
            }
            List<Card> newCards = ui_serviceMarket_cardPanel.GetCardIndex();
            //数量不一致
            if (curDatas.Count != newCards.Count)
            {
                // Checked first because the loop below indexes both lists up to curDatas.Count.
                return true;
            }
            for (int i = 0; i < curDatas.Count; ++i)
            {
                //以下几项有不同则返回true
                CardDataInMarket dataInMarket = cardCopyDictionary[newCards[i].CardName];
                // A copy whose entry has addIndex -1 is compared as a null card.
                Card newCard = null;
                if (dataInMarket.addIndex != -1)
                {
                    newCard = dataInMarket.cardData.Cards[dataInMarket.addIndex];
                }

                if (!curDatas[i].isEqualCard(newCard))
                {
                    return true;
                }
            }
            sm_log.Info("CheckIsChanged false");
            return false;
        }
        /// <summary>
        /// 点击保存按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onSaveLayoutButtonClicked(object sender, RoutedEventArgs e)
        {
            // Saves the panel layout. It stores the added variants in serviceMarket_cards, turns
            // panel positions into config entries, publishes them with this window as the source
            // and writes the config file. It then cleans up notes cache data if the notes card was
            // dropped and tells the clipboard service whether its card is on the panel.
            sm_log.Info("onSaveLayoutButtonClicked start");
            IPC_Base.report("A015", "13", "03", "", "", "", "", "", "servMkt layout over", "");
            //获取面板上的卡片位置
            List<KeyValuePair<Card, string>> cardPositions = null;
            // A null position list aborts the save before anything is changed or written.
            ui_serviceMarket_cardPanel.GetCardPosit(out cardPositions);

            if (cardPositions == null)
                return;
            List<ConfigData> configDatas = null;
            GlobalIndexConfig.GetInstance().serviceMarket_cards.Clear();
            GlobalIndexConfig.GetInstance().serviceMarket_cards = GetCards();
            GlobalIndexConfig.GetInstance().GetConfigByCardPosit(cardPositions, out configDatas);
            // Passing this marks the change as coming from this window, so OnConfigsChanged here
            // does not rebuild the panel.
            GlobalIndexConfig.GetInstance().SetConfigDatas(configDatas, this, true);


            GlobalIndexConfig.GetInstance().WriteConfig();
            // hasNote stays true only when no saved entry has the notes card id. In that case the
            // notes sync files under the old data directory are deleted.
            bool hasNote = true;
            foreach (ConfigData configData in configDatas)
            {
                if (configData.cardId.Equals("Intelligent_notes_pc"))
                {
                    hasNote = false;
                }
            }

            if (hasNote == true)
            {
                string neverCardDir = DeleteFilesUtils.GetOldDataDir();
                List<string> oldPaths = new List<string>();
                string item_note = neverCardDir + "/syncNotes.bin";
                string item_todo = neverCardDir + "/syncScreenTodos.bin";
                oldPaths.Add(item_note);
                oldPaths.Add(item_todo);
                //delete catche files.
                DeleteFilesUtils.DeleteCatcheData("Intelligent_notes_pc", oldPaths);
            }

            // Set after saving so the next Close does not ask to save again.
            m_skipCheck = true;

            // Reassigning configDatas to the clipboard entries only affects the local list used
            // for the clipboard decision below.
            configDatas = configDatas.Where<ConfigData>(x => x.cardId == "Intelligent_clipboard_pc").ToList();
            
            if (configDatas.Count > 0)
            {
                bool ret = IPC_Base.SetClipboardCardStatus(true);
                if(ret)
                    sm_log.Info("SetClipboardCardStatus Sucess.");
                else
                    sm_log.Info("SetClipboardCardStatus Fail.");
            }
            else
            {
                bool ret = IPC_Base.SetClipboardCardStatus(false);
                if (ret)
                    sm_log.Info("SetClipboardCardStatus Sucess 1.");
                else
                    sm_log.Info("SetClipboardCardStatus Fail 1.");
            }
            sm_log.Info("onSaveLayoutButtonClicked end");
            // Called as a button handler, with a sender, the save closes the window itself.
            // onSaveLayoutClicked passes null and closes on its own.
            if (sender != null)
            {
                Close();
            }
        }

        /// <summary>
        /// Returns the variant recorded in addIndex for each entry that has one, in market-list
        /// order, not panel order.
        /// </summary>
        private List<NS_Controls.Card> GetCards()
        {
            List<NS_Controls.Card> cardsList = new List<NS_Controls.Card>();
            foreach (CardDataInMarket cardDataInMarket in m_cardDataInMarkets)
            {
                // Collects the added variant of each entry that is on the panel.
                if (cardDataInMarket.addIndex != -1)
                {
                    cardsList.Add(cardDataInMarket.cardData.Cards[cardDataInMarket.addIndex]);
                }
            }
            sm_log.Info("GetCards count: " + cardsList.Count);
            return cardsList;

        }
        /// <summary>
        /// 显示窗口
        /// </summary>
        public void ShowWindow()
        {
            // Shows and activates the window, restoring it first if minimized, and records it as
            // the shown instance.
            sm_log.Info("serviceMarket ShowWindow start ");
            if (this.WindowState == WindowState.Minimized)
            {
                //Window restore from minmin
                this.WindowState = WindowState.Normal;
            }

            this.Show();
            ServiceMarketShow = this;
            // Resetting the selection to -1 before choosing 0 ensures SelectionChanged fires for
            // the first entry even if it was already selected, so details, reports and timing are
            // refreshed.
            this.ui_listView.SelectedIndex = -1;
            this.Activate();
            if (this.ui_listView.Items.Count > 0)
            {
                this.ui_listView.SelectedIndex = 0;
            }
            m_showTime = DateTime.Now;
            sm_log.Info("serviceMarket ShowWindow end ");
        }

        private void onCogButtonClicked(object sender, RoutedEventArgs e)
        {
            // The dialog is sized and centered again just before it opens, and is made modal with
            // this window as owner.
            if (m_cogWindow != null)
            {
                SetCogWindowSize();
                m_cogWindow.Owner = this;
                m_cogWindow.ShowDialog();
            }
            IPC_Base.report("A001", "11", "02", "02_04", "", "", "", "", "cog button clicked", "");
        }

        private void onHeadClicked(object sender, RoutedEventArgs e)
        {
            GlobalTools.OpenLoginWindow();
            IPC_Base.report("A001", "11", "02", "02_05", "", "", "", "", "head button clicked in servMkt", "");
        }

        //sync login user data
        public void SyncAccountInfo(ImageSource s, string nickname, bool login)
        {
            // A logged-in user with no head image, and a logged-out user, both get the default
            // image.
            CardContainer.sm_log.Info("sync account info,,login=" + login);
            if (login)//登录
            {
                if (s != null)//如果有头像信息 则设置头像
                {
                    CardContainer.sm_log.Info("head icon is not null");
                    this.ui_userHead.Source = s;
                }
                else//未设置头像信息则用默认头像代替
                {
                    CardContainer.sm_log.Info("head icon is null,reset to default head");
                    this.ui_userHead.Source = ControlTools.GetLocalImage("pack://application:,,,/AlteVik;component/Resources/images/notLogin.png");
                }
            }
            else//退出登录
            {
                CardContainer.sm_log.Info("log out , head pic set to default");
                this.ui_userHead.Source = ControlTools.GetLocalImage("pack://application:,,,/AlteVik;component/Resources/images/notLogin.png");
            }
            CardContainer.sm_log.Info("sync account info over!");
        }

        /// <summary>
        /// Reads the region code into a 32-byte buffer. The head button is hidden when the code,
        /// upper-cased, is "KR", and shown otherwise.
        /// </summary>
        public void checkRegionCode()
        {
            System.Text.StringBuilder hwRegion = new System.Text.StringBuilder(BufSize.BufSize_32B);
            NS_CardTools.IPC_Base.GetRegion(hwRegion, hwRegion.Capacity);
            string regionCode = hwRegion.ToString();
            CardContainer.sm_log.Info("current region code = " + regionCode);
            if (regionCode.ToUpper() == "KR")
            {
                this.ui_headBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.ui_headBtn.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Sends a report when the window is minimized or restored to normal; maximizing sends
        /// nothing.
        /// </summary>
        private void onThisStateChanged(object sender, EventArgs e)
        {
            switch (this.WindowState)
            {
                case WindowState.Maximized:
                    break;
                case WindowState.Minimized:
                    IPC_Base.report("A001", "11", "02", "02_03", "", "", "", "", "servMkt is minimized", "");
                    break;
                case WindowState.Normal:
                    IPC_Base.report("A001", "11", "02", "02_02", "", "", "", "", "servMkt is normalized", "");
                    break;
            }
        }
        /// <summary>
        /// Marks the preview double-click as handled, so later handlers on the route that do not
        /// ask for handled events do not get it.
        /// </summary>
        private void Ui_headBtn_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        #endregion
        /// <summary>
        /// Counts the entries that still show the new marker.
        /// </summary>
        public int getNewNum()
        {
            int i = 0;
            foreach (CardDataInMarket data in m_cardDataInMarkets)
            {
                if (data.newTip == Visibility.Visible)
                    i++;
            }
            return i;
        }
        /// <summary>
        /// If the container shows a pending count, the market is recorded as read. The container's
        /// count is then set to 0.
        /// </summary>
        public void ReportNumTips()
        {
            if (ContainerData.g_container?.GetNumTip() > 0)
            {
                RegeditConfigData.getInstance().m_marketReaded = true;
            }
            ContainerData.g_container?.ShowNumTip(0);
        }
        /// <summary>
        /// Plays the add effect for a new panel copy over about 1.44 seconds. The copy starts
        /// invisible, the panel scrolls down toward the copy while it fades in over 0.32 s, then
        /// its main grid grows to 1.06 scale and later shrinks back.
        /// </summary>
        public void AddNewCardAnimation(Card card)
        {
            card.Opacity = 0.0;
            double totaltime = 0.32;
            DoubleAnimation animationY = new DoubleAnimation()
            {
                From = ui_panelscroll.VerticalOffset,
                To = ui_panelscroll.ScrollableHeight + card.ActualHeight + ui_serviceMarket_cardPanel.YGap,   // 滚动终点位置
                Duration = TimeSpan.FromSeconds(totaltime),
                EasingFunction = new FastOutSlowInEase { EasingMode = EasingMode.EaseIn }
            };
 
            // A null animation first removes any running scroll animation, so the new one starts
            // cleanly from the current offset.
            ui_panelscroll.BeginAnimation(ScrollAnimationBehavior.VerticalOffsetProperty, null);
            ui_panelscroll.BeginAnimation(ScrollAnimationBehavior.VerticalOffsetProperty, animationY);
            DoubleAnimation CardOpacity = new DoubleAnimation()
            {
                To = 1.0,   // 不透明度1
                Duration = TimeSpan.FromSeconds(totaltime),
                EasingFunction = new FastOutSlowInEase { EasingMode = EasingMode.EaseIn }
            };
 
            card.BeginAnimation(UIElement.OpacityProperty, null);
            card.BeginAnimation(UIElement.OpacityProperty, CardOpacity);
            Grid curGrid = card.GetMainGrid();
            if (curGrid == null) return;
            // These paths need the grid's RenderTransform to be a ScaleTransform; if the grid has
            // none, the method returns early above.
            string pathx = "(UIElement.RenderTransform).(ScaleTransform.ScaleX)";
            string pathy = "(UIElement.RenderTransform).(ScaleTransform.ScaleY)";
 
            Storyboard storyboard = new Storyboard();
            // Growth starts at 0.352 s and runs 0.352 s, reaching 1.06 at 0.704 s. The value then
            // holds until the shrink begins.
            var animationScaleXGrow = new DoubleAnimation
            {
                BeginTime = TimeSpan.FromSeconds(0.352),
                From = 1,
                To = 1.06,
                Duration = TimeSpan.FromSeconds(0.352),
                EasingFunction = new FastOutSlowInEase { EasingMode = EasingMode.EaseIn }
            };
            storyboard.Children.Add(animationScaleXGrow);
            Storyboard.SetTarget(animationScaleXGrow, curGrid);
            Storyboard.SetTargetProperty(animationScaleXGrow, new PropertyPath(pathx));
            var animationScaleYGrow = new DoubleAnimation
            {
                BeginTime = TimeSpan.FromSeconds(0.352),
                From = 1,
                To = 1.06,
                Duration = TimeSpan.FromSeconds(0.352),
                EasingFunction = new FastOutSlowInEase { EasingMode = EasingMode.EaseIn }
            };
            storyboard.Children.Add(animationScaleYGrow);
            Storyboard.SetTarget(animationScaleYGrow, curGrid);
            Storyboard.SetTargetProperty(animationScaleYGrow, new PropertyPath(pathy));
 
            // Shrinking starts at 1.12 s and takes 0.32 s, going from the grown 1.06 back to 1.
            var animationScaleX = new DoubleAnimation
            {
                BeginTime = TimeSpan.FromSeconds(1.12),
                To = 1,
                Duration = TimeSpan.FromSeconds(0.32),
                EasingFunction = new FastOutSlowInEase { EasingMode = EasingMode.EaseOut }
            };
            storyboard.Children.Add(animationScaleX);
            Storyboard.SetTarget(animationScaleX, curGrid);
            Storyboard.SetTargetProperty(animationScaleX, new PropertyPath(pathx));
            var animationScaleY = new DoubleAnimation
            {
                BeginTime = TimeSpan.FromSeconds(1.12),
                To = 1,
                Duration = TimeSpan.FromSeconds(0.32),
                EasingFunction = new FastOutSlowInEase { EasingMode = EasingMode.EaseOut }
            };
            storyboard.Children.Add(animationScaleY);
            Storyboard.SetTarget(animationScaleY, curGrid);
            Storyboard.SetTargetProperty(animationScaleY, new PropertyPath(pathy));
            // With Stop, the scale goes back to its base value once the storyboard ends, so no
            // animation is left holding the transform.
            storyboard.FillBehavior = FillBehavior.Stop;
            storyboard.Begin();
        }
    }
}
