/*
 * Exposes the built-in news feed as a pluggable card and holds the message classes used for news
 * requests. getCard checks whether the news card is enabled and configures the shared
 * CardNews.g_cardNews instance. Depending on the current site, WebView2 presence and the
 * configured EpidemicUrl, it then either reveals the epidemic panels on the card and main window,
 * or closes them and refreshes the news view. The remaining classes are plain field containers
 * that IPC_CardNews fills and serializes through HiboardMessageInfo when querying news or view
 * styles and when sending feedback.
 */
namespace NS_CardNews
{
    using NS_Controls;
    using System.ComponentModel.Composition;
    using System.Windows.Media.Imaging;
    using DictKey = System.String;
    using NS_CardTools;
    using System.Windows;
    using log4net;
    using System;

    /// <summary>
    /// MEF exports this class under the IGetCards contract; the cardId metadata value must stay
    /// equal to what GetCardId returns.
    /// </summary>
    [Export(typeof(IGetCards))]
    [ExportMetadata("cardId", "BUILTIN_FEED")]//唯一卡片id,必须要有
    public class GetCards : IGetCards
    {

        /// <summary>
        /// Returns null when the news card is disabled, otherwise a one-element array holding the
        /// shared CardNews.g_cardNews instance, so every call reconfigures and returns the same
        /// object.
        /// </summary>
        public Card[] getCard()
        {
            if (!GlobalTools.IsLoadNewsCard()) 
                return null;

            Card[] cards = new Card[1];
            CardNews.g_cardNews.CardType = enumCardType.VERTICAL;
            CardNews.g_cardNews.CardName = (GlobalTools.GetResourceValue("IDS_Container_News")).ToString();
            cards[0] = CardNews.g_cardNews;

            int siteresult = IPC_Base.GetCurrentSite();
            // The epidemic panels appear only when all three conditions hold: site result 1,
            // WebView2 installed and a non-empty EpidemicUrl. Any other combination takes the
            // closing branch.
            if (siteresult == 1 && GlobalTools.IsWebview2Installed() && !string.IsNullOrEmpty(RegeditConfigData.getInstance().EpidemicUrl))
            {
                CardNews.g_cardNews.ui_epidemicStackPanel.Visibility = Visibility.Visible;
                CardData.G_Window().ui_epidemicLabel.Visibility = Visibility.Visible;
                CardData.G_Window().ui_epidemicStackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                if (siteresult == 0)
                {
                    CardData.sm_log.Info("NotFound CurrentSite");
                }
                // Closes the epidemic content on the card and the topic in the main window, then
                // refreshes news so the window no longer shows that content.
                CardNews.g_cardNews.CloseEpidemic();
                CardNews.g_cardNews.ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
                CardData.G_Window().CloseTopic();
                CardData.G_Window().RefreshNews();
                CardData.G_Window().ui_epidemicLabel.Visibility = Visibility.Collapsed;
                CardData.G_Window().ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
                // Moves the news page selection to its first visible tab, done only while the main
                // window is shown.
                if (CardData.G_Window().Visibility == Visibility.Visible)
                {
                    CardData.G_Window().m_newsTabePage.SelectVisualFirst();
                }
            }

            return cards;
        }

        public BitmapImage getCardIcon()
        {
            return ControlTools.GetLocalImage("pack://application:,,,/DllCardNews;component/Resources/images/logo.png");
        }

        /// <summary>
        /// Sets CardType to the requested type before testing it, so even a non-vertical request,
        /// which returns null, leaves the shared card's type changed.
        /// </summary>
        public Card GetCard(enumCardType type)
        {
            CardNews.g_cardNews.CardType = type;
            if (type == enumCardType.VERTICAL)
                return CardNews.g_cardNews;
            else
                return null;
        }

        public string GetAbilityId()
        {
            return GetCardId();
        }

        /// <summary>
        /// Must match the cardId export metadata above; GetAbilityId returns the same value.
        /// </summary>
        public string GetCardId()
        {
            return "BUILTIN_FEED";
        }
    }

    public class FeedBackAction
    {
        public string cardId;
        public string cpId;
        public string action;
        public string info;
        public string strategyId;
        public string requestId;
    }

    public class NewsQueryInfo : HiboardMessageInfo
    {
        public string topNewsPubTime;
        public string refreshTimes;
        public string userGrant;
        public string aaid;
        public string  oaid;
        /// <summary>
        /// Passes the command id through and fixes the base class's second argument to "3".
        /// </summary>
        public NewsQueryInfo(string cmdId):base(cmdId, "3")
        {
        }
    }
    
    public class NewsQueryData
    {
        public string cpType;
        public QurNewsStyle style;
        public string needHwVideo;
        public string disableTopNews;
        public RelateCard[] relateCards;
        public string recommendType;
        public string flowId;
        public string recommendFlag;
    }
    public class NewsQueryV3Data
    {
        public string spId;
        public QurNewsStyle style;
        public RelateCard[] relateCards;
        public string flowId;
        public string recommendFlag;
        public string adParam;
    }
    public class QurNewsStyle
    {
        public string[] template;
        public int pageSize;
        public int pages;
        public string refresh;
        public string cachedCount;
        public string relateRecRefreshCount;
        public int[] adStyle;
        public string refreshTimes;
    }
    public class RelateCard
    {
        public string cardId;
        public string cpId;
    }

    public class QurNewsViewStyleInfo : HiboardMessageInfo
    {
        /// <summary>
        /// Default value sent with every view-style query; both base arguments are null, unlike
        /// NewsQueryInfo.
        /// </summary>
        public string startTime = "20210513";
        public QurNewsViewStyleInfo() : base(null, null) { }
    }
    public class QurNewsViewStyleData
    {
        public string templateType;
    }



}
