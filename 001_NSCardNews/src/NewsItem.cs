/*
 * Base control for one news entry in the list. It keeps the bound NewsItemsData, raises
 * NewsItemClickCommand when it is left-clicked, and sends click and exposure reports using the
 * card's ids. The exposure flag is reset when the item is hidden, so it reports again the next
 * time it is shown. SetItemStatus sends an ItemsStatus to virtual hooks that subclasses override
 * to change their look. ItemClickEventArgs carries the data of a clicked item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NS_CardNews
{
    public class ItemClickEventArgs : EventArgs
    {
        public NewsItemsData itemData { get; set; }
    }
    
    /// <summary>
    /// 数据分析处理
    /// </summary>
    public class NewsItem : Border, System.IDisposable
    {
        /// <summary>
        /// True once an exposure report has been sent. It goes back to false when the item is
        /// hidden or when DataReportFlash(false) is called.
        /// </summary>
        protected bool m_IsReport = false;

        private bool isRead = false;
        #region 路由命令



        /// <summary>
        /// New的X按钮点击
        /// </summary>
         
        public static readonly RoutedUICommand XButtonClickCommand = new RoutedUICommand("X button Click", "XButtonClickCommand", typeof(NewsItem));

        /// <summary>
        /// 新闻数据
        /// </summary>
        public NewsItemsData cardBindingData = null;

        /// <summary>
        /// Item点击
        /// </summary>
        public static readonly RoutedUICommand NewsItemClickCommand = new RoutedUICommand("NewsItem Click", "NewsItemClickCommand", typeof(NewsItem));

        #endregion

        public NewsItem()
        {
            System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();
            // Alpha 1 of 255 makes the background almost invisible, but it is still a painted
            // brush, so clicks on empty parts of the border reach the item.
            this.Background = (System.Windows.Media.Brush)brushConverter.ConvertFromString("#01FFFFFF");
            this.Focusable = false;

            this.IsVisibleChanged += NewsItem_IsVisibleChanged;
        }

        private void NewsItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 动态刷新卡片曝光
            if ((bool)e.NewValue == false)
            {
                // Only hiding resets the flag; becoming visible sends nothing until
                // DataReportFlash(true) is called.
                m_IsReport = false;
            }
        }

        public void DataReportItemClick(string pageId, string moduleId, string flowId, int index)
        {
            RecNewsCard data = GetNewsData();

            // A negative index or missing card data means no click is reported.
            if (index >= 0 && data != null)
            {
                DataReportModule.ReportNewsClick(pageId, moduleId, data.cardId, flowId, data.cpId, index);
            }
        }

        /// <summary>
        /// 节点左键单击
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // The item itself is passed as both the parameter and the target, so a handler higher
            // in the tree gets the clicked control as its parameter.
            NewsItemClickCommand.Execute(this, this);
        }

        /// <summary>
        /// 卡片自身技术,获取新闻数据
        /// </summary>
        /// <returns></returns>
        public RecNewsCard GetNewsData()
        {
            if (cardBindingData != null)
            {
                return cardBindingData.m_recNewsCard;
            }
            else
            {
                // This happens when SetData was never called with a card, or after Dispose has
                // cleared the field.
                CardData.sm_log.Error("cardBindingData is null");
                return null;
            }
        }

        /// <summary>
        /// Sends at most one exposure report per visible period. Calling with true twice reports
        /// once, and a call with missing data leaves the flag false, so the next call tries again.
        /// </summary>
        public void DataReportFlash(bool isReport, string pageId = "", string moduleId = "", string flowId = "", int index = 0)
        {
            if (isReport)
            {
                if (!m_IsReport)
                {
                    RecNewsCard data = GetNewsData();
                    if(data != null)
                    {
                        DataReportModule.ReportNewsFlash(pageId, moduleId, data.cardId, flowId, data.cpId, index);
                        m_IsReport = true;
                    }
                    else
                    {
                        CardData.sm_log.Error("data is NULL");
                    }

                }
            }
            else
            {
                m_IsReport = false;
            }
        }

        #region 状态
        // 在数据处理的时候进行设置，子类在数据发生变化SetData的时候可以做额外的状态处理
        /// <summary>
        /// 设置Item状态
        /// </summary>
        /// <param name="status"></param>
        public void SetItemStatus(ItemsStatus status)
        {
            switch (status)
            {
                case ItemsStatus.Normal:
                    NormalItem();
                    break;
                case ItemsStatus.Readed:
                    ReadedItem();
                    break;
                case ItemsStatus.CurSelected:
                    SelectedItem();
                    break;
                // Any other status leaves the item's look unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// 选中
        /// </summary>
        public virtual void SelectedItem()
        {
            // 此函数卡是空的，应该是让子类重载的
        }

        /// <summary>
        /// 已读
        /// </summary>
        public virtual void ReadedItem()
        {
            // 此函数卡是空的，应该是让子类重载的
        }

        /// <summary>
        /// 还原
        /// </summary>
        public virtual void NormalItem()
        {
            // 此函数卡是空的，应该是让子类重载的
        }
        #endregion


        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsReaded
        {
            get { return isRead; }
            set
            {
                isRead = value;
            }
        }
        private void IsReadChanged()
        {
            if (isRead == true)
            {
                ReadedItem();
            }
            else
            {
                NormalItem();
            }
        }

        /// <summary>
        /// 解除资源引用
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// 内容绑定
        /// </summary>
        /// <param name="card"></param>
        public virtual void SetData(NewsItemsData card)
        {
            // A null card is ignored, and the data bound before stays in place.
            if (card == null)
                return;
            cardBindingData = card;
            this.DataContext = card;

            // The Contains check stops duplicate entries when SetData is called again with the
            // same card.
            if (!card.m_newItems.Contains(this)) //添加一次哈
                card.m_newItems.Add(this);
            SetItemStatus(card.ItemsStatus);
        }

        
    }
}
