/*
 * Lays out Card children as a vertical stack of full-width rows and lets the user reorder them by
 * dragging, with the mouse or with a touch long press. Children order is mirrored in
 * ChildrenIndex. CalulateItemPosition walks that order and builds a tree of CardSeat slots: CCard
 * rows, which may hold BCard columns, which may hold ACard cells. CalculateItemIndex then rewrites
 * ChildrenIndex to follow the tree. A drag hit-tests the other cards' seats, swaps seats at the
 * matching level and reorders ChildrenIndex, while Fresh restarts a short DispatcherTimer so that
 * a burst of layout requests collapses into one recompute. GetCardPosit and SetCardPosit save and
 * restore the order as position strings.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NS_Controls
{
    /// <summary>
    /// cardpanel的核心数据结构为三级列表，一级列表元素为CardSeat，如果其cardType为CCard，则
    /// CardSeat中holds元素，如果不为CCard，则cards元素。
    /// </summary>
    public class CardPanel : Canvas
    {
        #region DependencyProperties
        /// <summary>
        /// 卡片之间的X间距
        /// </summary>
        public double XGap
        {
            set { SetValue(dXGap, value); }
            get { return (double)GetValue(dXGap); }
        }
        /// <summary>
        /// 卡片之间的Y间距
        /// </summary>
        public double YGap
        {
            set { SetValue(dYGap, value); }
            get { return (double)GetValue(dYGap); }
        }
        //dependency properties
        public static readonly DependencyProperty dXGap = DependencyProperty.Register("XGap", typeof(double), typeof(CardPanel), new PropertyMetadata(12.0));
        /// <summary>
        /// Backing store for YGap, default 12.0. CalulateItemPosition adds it below every row, and
        /// inside ACard columns between the two stacked cells.
        /// </summary>
        public static readonly DependencyProperty dYGap = DependencyProperty.Register("YGap", typeof(double), typeof(CardPanel), new PropertyMetadata(12.0));
        #endregion

        /// <summary>
        /// Passed to MoveChildren after each debounced layout pass.
        /// </summary>
        public bool isOpenAnimation { get; set; } = true;

        #region Event

        /// <summary>
        /// Children变化事件
        /// </summary>
        public event EventHandler<ChildrenChangeEventArgs> ChildrenChangeHandler;
        /// <summary>
        /// Raised only by DeleteCard, after the card has been removed and told its former index.
        /// </summary>
        public event EventHandler<EventArgs> ChildRemoved;
        /// <summary>
        /// Raised when a touch or left-button release ends a drag in progress, before the refresh
        /// is queued. A drag ended by the mouse leaving the panel does not raise it.
        /// </summary>
        public event EventHandler ExchangedHandler;
        #endregion

        #region 卡片定位算法

        #region 定义
        //1， cardTmps：保存每个CarTmp对象在第一层级的CardTmp对象列表
        //  由于CardTmp为树状结构，每个CardTmp作为一个整体来布局
        //  其中，CardTmp分为holdCard为CCard类型，和cards不为CCard类型两种。
        //  如果cardTmp.holdCard.cardType为CCard，则cards中不存放内容，否则
        //  holdCard为null,cards用来保存下一层级的布局列表
        //  当拖动某个卡片的时候，可以用来快速查找卡片的目的地
        /// <summary>
        /// 顶层布局树，cardtmp中存放整张卡片的树状布局信息，当拖动某个卡片的时候，可以用来快速查找
        /// 卡片的目的地
        /// </summary>
        private List<CardSeat> cCardTmps = new List<CardSeat>();

        //2, cardIndex 用来保存实际的卡片的渲染的层级关系，其次序会影响卡片的显示效果，最后次序的卡片
        //   会显示在最前面
        //3，   cardIndex的次序表达为Children的显示次序
        public ObservableCollection<DependencyObject> ChildrenIndex { get; } = new ObservableCollection<DependencyObject>();

        //1， 如果该值为卡片的cardType为CCard，则holdCard用来保存CCard类型的Card或则object对象
        //  如果为ACard或BCard，holdCard保存object对象，
        //2， 如果该值为其cardType不为CCard，则holdCard为null，此时，cards保存具体的CardTmp对象
        //3， 该值实际完成的是树状的布局结构，通过内部的结构完成对卡片布局
        //   1)   布局结构是每个层级的CardTmp对象的实际在可布局容器里面的布局状态，可以是
        //   x，y，width，height等（具体的需要具体的算法实现来确定）
        //   2） 计算布局后，可以根据树状结构来进行渲染，从而完成整体布局和实际card显示的更新
        #endregion

        #endregion

        public UIElement LastNailChild
        {
            get { return this.lastNailChild; }
            set { this.lastNailChild = value; }
        }

        /// <summary>
        /// Card pressed or being dragged. It is set on press and cleared when the interaction ends,
        /// so on touch it is already non-null before the long-press timer fires.
        /// </summary>
        public Card DragChild
        {
            get { return this.dragChild; }
        }

        #region 拖动变量
        //当拖动某个卡片的时候需要用到的变量
        Card dragChild;
        /// <summary>
        /// Distance threshold in pixels, used three ways. A long press is abandoned if the finger
        /// moved farther than this, a mouse move shorter than this since the last exchange is
        /// ignored, and smaller vector components are zeroed before the direction check.
        /// </summary>
        private const double giveUpLength = 10; // 当鼠标移动值超过该值，放弃移动打开菜单机会
        /// <summary>
        /// True only while a drag is active. It is set by a left-button press or by the long-press
        /// timer, and cleared on release or mouse leave.
        /// </summary>
        public bool isDraging = false;
        /// <summary>
        /// Ancestor seats of the dragged card, keyed by card type. GetParentCard fills them when a
        /// drag starts and they are cleared when it ends; OnPreviewMouseMove uses them to compare a
        /// larger-type card against the dragged card's enclosing block.
        /// </summary>
        private Dictionary<enumCardType, CardSeat> dragChildParents = new Dictionary<enumCardType, CardSeat>();
        #endregion

        #region 属性
        /// <summary>
        /// Press position, moved forward only when an exchange happens. The next move vector is
        /// therefore measured from the last swap point, not from the previous mouse event.
        /// </summary>
        private Point lastPoint;    //正在拖动的过程中，上一次鼠标的位置
        /// <summary>
        /// Move vector that triggered the last exchange; reset to zero when a drag ends.
        /// </summary>
        private Vector vectorLast = new Vector(); //正在拖动的过程中，最后一次鼠标的移动向量
        /// <summary>
        /// Card last swapped with. Swapping with it again is allowed only after the direction of
        /// motion turns by 90 degrees or more.
        /// </summary>
        private Card exchange;     //正在拖动的过程中，触动的卡片，防止反复提交
        /// <summary>
        /// Set by InitCard so that only the first OnRender builds the layout.
        /// </summary>
        private bool IsInit;

        /// <summary>
        /// Debounce timer behind Fresh and callFresh: each request restarts it, and its tick
        /// recomputes the layout once. Its interval is 1000 ticks (0.1 ms), so the work runs on a
        /// later dispatcher pass rather than after a noticeable delay.
        /// </summary>
        private DispatcherTimer delayResizeTimer = new DispatcherTimer()
        {
            Interval = new TimeSpan(1000)
        };
        #endregion

        #region 长按触摸启动拖动的定时器
        /// <summary>
        /// Long-press timer: started on touch-down, it turns a press held for one second into a
        /// drag.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer(); // 定时器
        #endregion

        #region 防止鼠标按下的情况下误拖动
        /// <summary>
        /// Card kept out of pressing and swapping. CalulateItemPosition skips it in the main pass
        /// and, if it is a CCard, appends it as the last row.
        /// </summary>
        private UIElement lastNailChild = null; //用于隔开菜单，防止鼠标按下过程中误拖动卡片cNail菜单
        #endregion//防止鼠标按下的情况下误拖动
        #region 构造函数
        /// <summary>
        /// Wires the long-press timer, the touch and stylus handlers and the debounce timer. No
        /// layout runs here; the first one happens in OnRender.
        /// </summary>
        public CardPanel()
        {
            timer.Interval = TimeSpan.FromSeconds(1.0);// 1s超时
            timer.Tick += Dptimer_Tick;
            // Touch input goes through these Preview handlers and the long-press timer. Mouse
            // input goes through the OnMouse overrides, which ignore events promoted from stylus
            // or touch.
            this.PreviewTouchDown += CardPanel_PreviewTouchDown;
            this.PreviewTouchUp += CardPanel_PreviewTouchUp;
            this.StylusUp += CardPanel_StylusUp;
            // Turns off the stylus press-and-hold gesture on the panel, so that it does not act
            // alongside the panel's own one-second timer.
            Stylus.SetIsPressAndHoldEnabled(this,false);
            delayResizeTimer.Tick += DelayResizeTimer_Tick;
        }

        /// <summary>
        /// Runs once per burst of Fresh or callFresh calls. It stops itself first so it does not
        /// repeat, then rebuilds the seat tree and re-initialises the top-level seats.
        /// </summary>
        private void DelayResizeTimer_Tick(object sender, EventArgs e)
        {
            delayResizeTimer.Stop();
            CalulateItemPosition();
            MoveChildren(isOpenAnimation);
        }

  

        /// <summary>
        /// Stops the long-press timer, so a stylus lifted within the second never starts a drag.
        /// </summary>
        private void CardPanel_StylusUp(object sender, StylusEventArgs e)
        {
            timer.Stop();
            Log.sm_log.Info("touch timer stop");
        }

        /// <summary>
        /// Ends a touch interaction. It tears down any drag, then checks whether the gesture was a
        /// held press with almost no movement, which opens the card's context menu.
        /// </summary>
        private void CardPanel_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            timer.Stop();
            Log.sm_log.Info("touch timer stop");

            // The card is kept before dragChild is cleared so that the menu check below can still
            // use it.
            Card cardDraging = this.dragChild;
            if (this.dragChild != null)
            {
               
                dragChild.StopDrag();
                // Restores the normal z-order after the 9999 raise made when the drag started.
                Panel.SetZIndex(dragChild, 0);

                dragChild = null;
                this.dragChildParents.Clear();
                if (ExchangedHandler != null)
                {
                    ExchangedHandler(this, new EventArgs());
                }
                // Layout is requeued so the dragged card settles into its seat.
                this.Fresh();
            }


            // Distance from the touch-down point. Example: down at (50,50) and up at (56,55) gives
            // a length of about 7.8, under 10. If the long press had started a drag, the card's
            // menu opens instead of the gesture being treated as a move.
            var vect = e.GetTouchPoint(this).Position- touchPoint;
            if (cardDraging!=null&&vect.Length < 10)
            {
                if (cardDraging.ContextMenu != null && isDraging)
                {
                    cardDraging.ContextMenu.IsOpen = true;
                }
            }
            // All drag state is reset whether or not a card was involved.
            isDraging = false;
            this.vectorLast.X = 0;
            this.vectorLast.Y = 0;
            exchange = null;
        }
      
        private Point touchPoint;
        private TouchEventArgs touch;
        /// <summary>
        /// Hit-tests the touch point, records the card under it as the candidate, then starts the
        /// one-second timer. Nothing happens for a miss, a non-Card hit, a card not in
        /// ChildrenIndex, or the lastNailChild card.
        /// </summary>
        private void CardPanel_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            Point point = e.GetTouchPoint(this).Position;
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(this, point);
            if (hitTestResult == null) return;
            // With isMustEquel false, subclasses of Card are accepted too, so a hit on any visual
            // inside a card resolves to that card.
            Card card = FindVisualParent<Card>(hitTestResult.VisualHit, false) as Card;
            if (card == null) return;
            if (!ChildrenIndex.Contains(card)) return;
            if (lastNailChild == card) return;


            lastPoint = point;
            touchPoint = point;
            dragChild = card;
            // The event args are kept so the timer tick can ask the same touch device whether it
            // is still down and where it is.
            touch =e;
            Log.sm_log.Info("touch timer start");
            timer.Start();
        }
        /// <summary>
        /// Moves the card to the front of ChildrenIndex, which CalulateItemPosition walks in order,
        /// so after the queued refresh the card is laid out first, at the top. A card not in
        /// Children stays where it is, but a refresh is still queued.
        /// </summary>
        public void MoveCardToTop(Card card)
        {
            if (this.Children.Contains(card))
            {
                if (ChildrenIndex.Contains(card))
                {
                    ChildrenIndex.Remove(card);
                    ChildrenIndex.Insert(0, card);
                }
            }
            Fresh();
        }
        /// <summary>
        /// Long-press handler. It starts a drag only if the touch that began it is still active and
        /// has moved no more than giveUpLength from the press point; the timer is stopped first so
        /// it fires once per press.
        /// </summary>
        private void Dptimer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            Log.sm_log.Info("touch timer stop");

            if (touch!=null) {
                if (!touch.TouchDevice.IsActive) return;
                if ((touch.TouchDevice.GetTouchPoint(this).Position - lastPoint).Length > giveUpLength) return; //鼠标移动过多，不启动菜单打开  
            }else
            {
                return;
            }
            if (dragChild == null) return;
            // Capturing the touch device keeps further touch input routed to the card even if the
            // finger leaves its bounds.
            dragChild.CaptureTouch(touch.TouchDevice) ;
            dragChild.StartDrag();       //进入拖动状态           
            isDraging = true;
            // The dragged card's ancestor seats are collected now, while its seat tree is intact,
            // for the hit test in OnPreviewMouseMove.
            GetParentCard(dragChild, this.dragChildParents); //获取可能被牵动的布局卡片
            // Raised above the other children so the dragged card draws on top.
            Panel.SetZIndex(dragChild, 9999);
        }

        ~CardPanel()
        {
            timer?.Stop();
            GC.SuppressFinalize(this);
        }
        #endregion


        #region public members
        /// <summary>
        /// Adds each non-null card to Children, which appends it to ChildrenIndex through
        /// OnVisualChildrenChanged, then queues one refresh for the whole batch.
        /// </summary>
        public void AddCards(List<Card> cards)
        {
            foreach (Card card in cards)
            {
                if (card != null)
                {
                    this.Children.Add(card);
                }
            }
            Fresh();
        }
        /// <summary>
        /// Null is ignored. Pass isFresh false when adding many cards, and call Fresh once
        /// afterwards.
        /// </summary>
        public void AddCard(Card card,bool isFresh=true)
        {
            if (card == null) return;
            this.Children.Add(card);
            if (isFresh)
            {
                this.Fresh();
            }
        }

       
        //从Children中删除元素
        public void RemoveCard(Card card,bool isFresh=true)
        {
            // Removal from Children also drops the card from ChildrenIndex and unhooks its
            // SizeChanged handler, through OnVisualChildrenChanged. A card that is not a child
            // only triggers the refresh.
            if (card == null) return;
            if (this.Children.Contains(card))
            {
                this.Children.Remove(card);
            }
            if (isFresh)
            {
                Fresh();
            }
        }

        /// <summary>
        /// 监控Children的变化，并触发相应事件
        /// </summary>
        /// <param name="visualAdded"></param>
        /// <param name="visualRemoved"></param>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // Keeps ChildrenIndex in step with Children. An added visual is appended at the end,
            // so new cards are laid out last until a reorder, and the SizeChanged of every
            // FrameworkElement child queues a refresh.
            if (visualAdded != null)
            {
                ChildrenIndex.Add(visualAdded);
                if (visualAdded is FrameworkElement)
                {
                    (visualAdded as FrameworkElement).SizeChanged += callFresh;
                }

            }

            if (visualRemoved != null)
            {
                ChildrenIndex.Remove(visualRemoved);
                if (visualRemoved is FrameworkElement)
                {
                    (visualRemoved as FrameworkElement).SizeChanged -= callFresh;
                }
            }
            // Card widths depend on card type and panel width, so every add or remove resizes all
            // cards.
            this.InitializeCardSize();

            // Raised on every add and every remove; one of the two visuals may be null.
            ChildrenChangeEventArgs args = new ChildrenChangeEventArgs();
            args.visualAdded = visualAdded;
            args.visualRemoved = visualRemoved;
            if (this.ChildrenChangeHandler != null)     //触发ChildrenChange事件
            {
                this.ChildrenChangeHandler(this, args);
            }
        }
        /// <summary>
        /// Restarting the timer, rather than only starting it, pushes the layout back on repeated
        /// calls, so it runs once after the last one.
        /// </summary>
        public void Fresh()
        {
            delayResizeTimer.Stop();
            delayResizeTimer.Start();
        }
        /// <summary>
        /// Same debounce as Fresh, with the SizeChanged signature so it can be attached to each
        /// child.
        /// </summary>
        public void callFresh(object sender,SizeChangedEventArgs e)
        {
            delayResizeTimer.Stop();
            delayResizeTimer.Start();
        }

        /// <summary>
        /// 鼠标移动预处理函数，如果菜单打开，将关闭。
        /// 如果当前处于拖动状态，则调用DragCardTmps函数对卡片的位置进行重新编排
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Active only during a drag. It looks for the first other card whose seat centre falls
            // inside the dragged card's area and swaps with it.
            if (isDraging && dragChild != null)
            {
                if (dragChild.ContextMenu != null)
                {
                    dragChild.ContextMenu.IsOpen = false;   //关闭菜单
                }

                //找出拖动过程中触及的第一个卡
                var mousePoint = e.GetPosition(this);
                // Measured from lastPoint, which only moves on an exchange, so small jitters add
                // up until they cross giveUpLength.
                var changeVector = mousePoint - lastPoint;

                if (changeVector.Length < giveUpLength) return; //防止闪烁


                //缩小拖动卡片的矩形框到这个矩形框和拖动卡片中心点的两倍大小感应范围。
                //可以改善布局效果

                var childPoint = dragChild.TranslatePoint(new Point(0, 0), this);

                // childPoint is the dragged card's top-left in panel coordinates, transforms
                // included, so it follows the card as it is dragged.
                Card exCard = null;
                foreach (var controlChild in this.ChildrenIndex)
                {
                    Card carditem = controlChild as Card;
                    // Skips non-Card children, cards being dragged, and cards that have no seat.
                    if (carditem != null && !carditem.IsDraging && carditem.cardseat != null)
                    {
                        Rect seatRect = carditem.cardseat.rect;
                        Point seatCenter = seatRect.TopLeft + new Vector(seatRect.Width / 2, seatRect.Height / 2);

                        Size dragSize = dragChild.RenderSize;
                        Rect dragRect = new Rect(childPoint, dragSize);
                        // When the candidate is of a larger type, the dragged card is compared as
                        // its enclosing block of that type: the ancestor seat's rect is shifted by
                        // how far the card has moved from its own seat. Example: seat at (0,117)
                        // and card now at (0,60) give an offset of (0,-57), so a parent row at
                        // (0,117) is tested at (0,60).
                        if (carditem.CardType > dragChild.CardType)
                        {
                            Vector dragOffset = childPoint - dragChild.cardseat.rect.TopLeft;
                            dragRect = this.dragChildParents[carditem.CardType].rect;
                            Point parentTopLeft = dragRect.TopLeft;
                            dragRect.Location = parentTopLeft + dragOffset;
                        }

                        // The test uses the centre of the candidate's seat rather than any
                        // overlap, so about half of the candidate must be covered before a swap
                        // happens.
                        if (dragRect.Contains(seatCenter))
                        {
                            exCard = carditem;
                            break;
                        }
                    }
                }

                if (exCard != null) //如果找到
                {
                    // If the first match is the lastNailChild card, nothing is swapped on this
                    // move.
                    if (exCard == this.lastNailChild) return;

                    // Components shorter than giveUpLength are dropped, so the direction test
                    // below reacts only to the main direction of motion.
                    if (Math.Abs(changeVector.X) < giveUpLength)
                    {
                        changeVector.X = 0;                                //放弃微小移动向量，防止摇动
                    }
                    if (Math.Abs(changeVector.Y) < giveUpLength)
                    {
                        changeVector.Y = 0;
                    }
                    // Example: last swap vector (0,40). Moving on by (4,30) becomes (0,30), angle
                    // 0, so there is no second swap with the same card; moving back by (0,-30)
                    // gives 180 degrees and swaps again.
                    double angle = Vector.AngleBetween(changeVector, vectorLast);
                    if (exCard == exchange && Math.Abs(angle)<90)            //当鼠标移动角度比较大的时候触发交换此为性能，也应改善布局效果
                    {
                        return;
                    }
                    // Swaps the seats in the tree and reorders ChildrenIndex; lastPoint, exchange
                    // and vectorLast then record this swap for the next comparison.
                    ExChangeCard(dragChild, exCard);           //完成第一层的Tmp交换      
                    lastPoint = mousePoint;
                    exchange = exCard;
                    vectorLast = changeVector;


                }
            }
        }

       
        /// <summary>
        /// 重新布局
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            // The seat tree is built on the first render; later updates go through Fresh.
            if (!IsInit)
            { 
                InitCard();
            }
            base.OnRender(dc);
        }

        //插入卡片到指定的index
        public void InsertCard(Card card,int index)
        {
            //只是进行Children中的删除或者插入
            //动态布局系统会自动根据Children的变化进行重新布局
            this.Children.Add(card);
            // Adding appends the card to ChildrenIndex, then MoveCardToIndex moves it to the
            // requested slot and queues a refresh.
            this.MoveCardToIndex(card, index);
        }

        /// <summary>
        /// Returns false, changing nothing, for a card not in Children. The index is clamped after
        /// removal: a negative index goes to the front, and one at or past the count goes to the
        /// end. Example: with 5 entries the removal leaves 4, so index 7 appends the card last.
        /// </summary>
        public bool MoveCardToIndex(Card card,int index)
        {
            if (!this.Children.Contains(card)) return false;
            this.ChildrenIndex.Remove(card);
            if (index < 0)
            {
                this.ChildrenIndex.Insert(0, card);
            }else  if(index >= this.ChildrenIndex.Count)
            {
                this.ChildrenIndex.Add(card);
            }else
            {
                this.ChildrenIndex.Insert(index, card);
            }

            Fresh();
            return true;
        }
        /// <summary>
        /// Swaps by positions in ChildrenIndex; equal or out-of-range indexes are ignored.
        /// </summary>
        public void ExChangeCard(int card1index,int card2index)
        {
            int count = this.ChildrenIndex.Count;
            if (card1index == card2index || card1index < 0 || card2index < 0 || card1index >= count || card2index >= count) return;
            ExChangeCard(this.ChildrenIndex[card1index] as Card, this.ChildrenIndex[card2index] as Card);
        }
        /// <summary>
        /// 第一层的布局交换函数
        /// </summary>
        /// <param name="card1"></param>
        /// <param name="card2"></param>
        private void ExChangeCard (Card card1, Card card2)         //card1要求的类型不大于card2类型
            {
                // Same-type cards swap their own seats. Otherwise the smaller-type card is lifted
                // to its ancestor seat of the larger card's type, so the swap happens between
                // whole blocks at one level.
                if (card1.IsSameType(card2))
                {
                    ExChangeCardTmp(card1.cardseat, card2.cardseat);     //同级类型交换无问题
                }else if (card1.CardType > card2.CardType)           //不同级时需要搜索找到搜索类型小的级别
                {
                    ExChangeCardS2M(card2, card1);  //根据卡片的cardseat向上搜寻      
                }else
                {
                    ExChangeCardS2M(card1, card2);  //根据卡片的cardseat向上搜寻            
                }
                // ChildrenIndex is rebuilt from the changed tree so its order matches the new
                // arrangement.
                this.CalculateItemIndex();     //重新计算层级关系
            }
            /// <summary>
            /// Walks up from cardS's seat until the level matches cardM's type; if the top is
            /// passed first, nothing is swapped. Example: an ACard climbs from its cell to its
            /// BCard column to swap with a BCard.
            /// </summary>
            private void ExChangeCardS2M(Card cardS, Card cardM)     //将小级别card提高层级进行交换
            {
                var cardSeat = cardS.cardseat;
                while (cardSeat.cardType != cardM.CardType)
                {
                    cardSeat = cardSeat.parent;
                    if (cardSeat == null) return;
                }
                ExChangeCardTmp(cardSeat, cardM.cardseat);    //提升层级之后可以进行同级交换
            }
            private void ExChangeCardTmp(CardSeat cardTmp1, CardSeat cardTmp2)       //第二层的布局交换函数
                                                                                 //相当于定义布局算法
            {
                // Only seats of the same level may trade places.
                if (cardTmp1.cardType != cardTmp2.cardType)
                {
                    return;
                }
                // Top-level seats live in cCardTmps, and siblings share their parent's list. Seats
                // under different parents take the branch below instead.
                List<CardSeat> list = null;
                if (cardTmp1.parent == null)
                {
                    list = this.cCardTmps;
                }
                else if (cardTmp1.parent == cardTmp2.parent)
                {
                    list = cardTmp1.parent.cards;
                }
                if (list != null)
                {
                    // If only cardTmp1 is top-level, IndexOf gives -1 for cardTmp2 and the list
                    // swap does nothing.
                    this.ExchangeItemInList<CardSeat>(list.IndexOf(cardTmp1), list.IndexOf(cardTmp2), list);
                }
                else
                {
                    // Seats under different parents swap slots in each parent's list and trade
                    // parent references, so later upward walks follow the new tree.
                    int num = cardTmp1.parent.cards.IndexOf(cardTmp1);
                    int num2 = cardTmp2.parent.cards.IndexOf(cardTmp2);
                    cardTmp1.parent.cards[num] = cardTmp2;
                    CardSeat parent = cardTmp2.parent;
                    cardTmp2.parent = cardTmp1.parent;
                    parent.cards[num2] = cardTmp1;
                    cardTmp1.parent = parent;
                }
                // cardSeat is the lower seat (greater Top) and cardSeat2 the upper one. When the
                // tops are equal, cardSeat is cardTmp2 and cardSeat2 is cardTmp1.
                CardSeat cardSeat = (cardTmp1.rect.Top > cardTmp2.rect.Top) ? cardTmp1 : cardTmp2;
                CardSeat cardSeat2 = (cardTmp1.rect.Top <= cardTmp2.rect.Top) ? cardTmp1 : cardTmp2;
                Point location = cardSeat.rect.Location;
                Point location2 = cardSeat2.rect.Location;
                // The lower seat is given the offset to the upper one's location. The upper seat
                // is given the offset to the lower one's location plus the size difference, which
                // puts its bottom where the lower block's bottom was. Example: upper at (0,5)
                // 400x100, lower at (0,117) 400x200: offsets (0,-112) and (0,112)+(0,100)=(0,212),
                // so the old upper seat goes to (0,217) and its bottom stays at 317.
                Vector vector = new Vector(cardSeat.rect.Width - cardSeat2.rect.Width, cardSeat.rect.Height - cardSeat2.rect.Height);
                cardSeat.Move(location2 - location);
                cardSeat2.Move(location - location2 + vector);
            }

            /// <summary>
            /// 集合内部Index的元素交换
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="IndexFirst"></param>
            /// <param name="IndexNext"></param>
            /// <param name="ts"></param>
            private void ExchangeItemInList<T>(int IndexFirst, int IndexNext, List<T> ts)
            {
                // Out-of-range indexes, including -1 from IndexOf, leave the list unchanged; equal
                // indexes swap an item with itself.
                if (IndexFirst < 0 || IndexFirst >= ts.Count || IndexNext < 0 || IndexNext >= ts.Count)
                {
                    return;
                }
                int num = (IndexFirst > IndexNext) ? IndexFirst : IndexNext;
                int num2 = (IndexFirst > IndexNext) ? IndexNext : IndexFirst;
                T value = ts[num2];
                ts[num2] = ts[num];
                ts[num] = value;
            }
            #endregion

            #region 鼠标交互事件

            /// <summary>
            /// 鼠标移出panel范围的预处理，同OnMouseLeftButtonUp
            /// </summary>
            /// <param name="e"></param>
            protected override void OnMouseLeave(MouseEventArgs e)
            {
                // Treated like a release: any drag ends and the state is reset, but
                // ExchangedHandler is not raised.
                timer.Stop();   //停止timer
                if (this.dragChild != null)
                {
                    dragChild.StopDrag();
                    Panel.SetZIndex(dragChild, 0);
                    dragChild = null;
                    this.dragChildParents.Clear();
                    this.Fresh();
                }
                isDraging = false;
                this.vectorLast.X = 0;
                this.vectorLast.Y = 0;
                exchange = null;
            }

            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
            {
                // Mouse events promoted from stylus or touch are ignored here; the touch path,
                // with its long-press timer, handles those.
                if (e.StylusDevice != null) return;
                Point point = e.GetPosition(this);
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(this, point);
                if (hitTestResult == null) return;
                Card card = FindVisualParent<Card>(hitTestResult.VisualHit,false) as Card;
                if (card == null) return;
            if (!ChildrenIndex.Contains(card)) return;
            if (lastNailChild == card) return;

            // Unlike touch, a mouse press starts the drag at once, with no timer.
            lastPoint = point;
            dragChild = card;
            if (dragChild == null) return;
            isDraging = true;
            dragChild.StartDrag();
            Panel.SetZIndex(dragChild, 9999);
            // Records the ancestor seats that OnPreviewMouseMove uses for larger-type targets.
            GetParentCard(card, this.dragChildParents);

            }

            protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
            {
            // Promoted stylus or touch releases are left to CardPanel_PreviewTouchUp.
            if (e.StylusDevice != null) return;
            timer.Stop();
                if (this.dragChild != null)
                {
                    dragChild.StopDrag();
                    Panel.SetZIndex(dragChild, 0);
                    dragChild = null;
                    this.dragChildParents.Clear();
                    if (ExchangedHandler != null)
                    {
                        ExchangedHandler(this, new EventArgs());
                    }
                    this.Fresh();
                }
                isDraging = false;
                this.vectorLast.X = 0;
                this.vectorLast.Y = 0;
                exchange = null;
            }
            #endregion
            #region helper functions

            /// <summary>
            /// 删除一个card元素，假如panel元素没有得到reload
            /// </summary>
            /// <param name="card"></param>
            public static void DeleteCard(Card card)
            {
                // Starts at the card itself, accepts only an exact CardPanel type, and climbs
                // through nested CardPanels until it finds one that directly contains the card.
                CardPanel panel = FindVisualParent<CardPanel>(card) as CardPanel;
                while (panel != null)
                {
                    if (panel.Children.Contains(card))
                    {
                        try
                        {
                            card.SizeChanged -= panel.callFresh;
                        }catch(Exception)
                        {

                        }
                        // The index in GetCardIndex is read before removal, so the card can be
                        // told where it was.
                        int index = panel.GetCardIndex().IndexOf(card);
                        // RemoveCard queues a refresh, then RemovedFromPanel and ChildRemoved
                        // follow in that order. The search stops at the first panel that held the
                        // card.
                        panel.RemoveCard(card);
                        card.RemovedFromPanel(index);
                        if (panel.ChildRemoved != null)     //触发ChildRemoved事件
                        {
                            panel.ChildRemoved(panel, new EventArgs());
                        }
                        break;
                    }
                    // Mode 0 begins at the panel's parent, so the search moves outward instead of
                    // finding the same panel again.
                    panel = FindVisualParent<CardPanel>(panel, true, 0) as CardPanel;
                }
            }

            /// <summary>
            /// 一直向上搜索直到条件符合
            /// </summary>
            /// <param name="obj"></param>
            /// <param name="IsMustEquel"></param>
            /// <param name="mode">1：从自己开始搜索，0：从上级开始搜索</param>
            /// <returns></returns>
            private static DependencyObject FindVisualParent<T>(DependencyObject obj,bool isMustEquel=true,int mode = 1)
            {
                // Any mode other than 1 skips obj itself. Only UIElements are tested, and other
                // visuals are passed over while climbing; the result is null once the root is
                // passed.
                if (mode != 1)
                {
                    obj = VisualTreeHelper.GetParent(obj);
                }               
                while (obj != null)
                {
                    UIElement element = obj as UIElement;
                    if (element != null)
                    {
                        // An exact type match is always accepted; a subclass is accepted only when
                        // isMustEquel is false.
                        if (element.GetType() == typeof(T))                        
                        {
                            return element;
                        }else if (isMustEquel == false &&element.GetType().IsSubclassOf(typeof(T)))
                        {
                            return element;
                        }
                    }                
                    obj = VisualTreeHelper.GetParent(obj);
                }
                return null;
            }
           


            /// <summary>
            /// 触发动画
            /// </summary>
            /// <param name="card"></param>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <param name="time"></param>
            public static void AnimateArrange(Card card,double x,double y, double time=0.35)
            {
                // Dispatcher.Invoke runs the body synchronously on the card's UI thread, so the
                // method can be called from another thread.
                card.Dispatcher.Invoke(() =>
                {
                    TranslateTransform travelTransform = card.GetTransFormByIndex(card.arrangeFormIndex) as TranslateTransform;
                    TranslateTransform moveTransform = card.GetTransFormByIndex(card.moveFormIndex) as TranslateTransform;
                    // The move transform is zeroed, so the arrange transform alone carries the
                    // card to (x, y); the animation targets therefore equal x and y.
                    moveTransform.X = 0;
                    moveTransform.Y = 0;
                    DoubleAnimation cardChangeX = new DoubleAnimation()
                    {
                        To = x - moveTransform.X,
                        Duration = TimeSpan.FromSeconds(time),
                        EasingFunction = new FastOutSlowInEase() { EasingMode = EasingMode.EaseIn }

                    };
                    // SnapshotAndReplace starts the new animation from the current animated value,
                    // so a layout change during an animation continues from where the card is
                    // instead of jumping.
                    travelTransform.BeginAnimation(TranslateTransform.XProperty, cardChangeX, HandoffBehavior.SnapshotAndReplace);
                    DoubleAnimation cardChangeY = new DoubleAnimation()
                    {
                        To = y - moveTransform.Y,
                        Duration = TimeSpan.FromSeconds(time),
                        EasingFunction = new FastOutSlowInEase() { EasingMode = EasingMode.EaseIn }
                    };

                    travelTransform.BeginAnimation(TranslateTransform.YProperty, cardChangeY, HandoffBehavior.SnapshotAndReplace);
                });
            
            }

           

            /// <summary>
            /// 判断类型是否为Card,不为Card则不触发按下事件
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            private Card IsParentCard(UIElement type)
            {
                // Returns the element as a Card, or null for any other type.
                if (type is Card)  //判断按下的系统类型
                {
                    return type as Card;
                }
                return null;
            }
            #endregion helper functions

            #region redraw functions
            /// <summary>
            /// 计算每个子控件的位置和大小       
            /// cardTmps保存每个CardTmp对象在第一层级的CardTmp对象列表
            /// 由于CardTmp为树状结构，每个CardTmp作为一个整体来布局
            /// 其中，CardTmp分为holdCard为CCard类型，和cards不为CCard类型两种。
            /// 如果cardTmp.holdCard.cardType为CCard，则cards中不存放内容，否则
            /// holdCard为null,cards用来保存下一层级的布局列表
            /// </summary>
            public void InitCard()
            {
                // Runs from the first OnRender. It sizes the cards, builds the seat tree,
                // initialises every top-level seat, and only then marks the panel initialised.
                InitializeCardSize();
                CalulateItemPosition();
                foreach (var cardTmp in cCardTmps)
                {
                    cardTmp.Init();
                }
                IsInit = true;
            }

            /// <summary>
            /// Calls Init on each top-level seat, in layout order.
            /// </summary>
            private void MoveChildren(bool moveAnimate = true)
            {
                foreach(var cardTmp in cCardTmps)
                {
                    cardTmp.Init();
                }
            }

            //根据cardTmps表达的布局，重新对卡片进行布局
            //1， 布局的宽度等于当前UIElement的宽度
            //2,  将UIelement中的卡片按照cardTmps树状结构的顺序进行布局，此处的树状结构指的是
            //cardTmps是可能是树状化cardTmp的集合
            //3,  当前的计算布局主要包含为BCard和CCard，布局排版如下：
            //    1)  CCard布局方向为自上而下排列，布局的实际位置由程序根据就近原则自行计算
            //         用户无法指定
            //    2） BCard布局中的方向由用户指定，其布局的Y由程序自动根据就近原则自动确定
            //    用户可以指定其在X布局中的位置
            protected void CalulateItemPosition()
            {
                //用运算符的行为来考虑
                //根据现有布局来确定下一个布局
                //已有布局和待放置元素的比较
                //CCard : CCard 
                //BCard : CCard BCard
                //ACard : CCard BCard ACard

                CardTmpClear();

                // Per-type lists of every seat created in this pass, in creation order. BCard and
                // ACard placement scans them for the first unfilled seat that is big enough.
                Dictionary<enumCardType, List<CardSeat>> listDictForFill = new Dictionary<enumCardType, List<CardSeat>>();
                listDictForFill.Add(enumCardType.CCard, new List<CardSeat>());
                listDictForFill.Add(enumCardType.BCard, new List<CardSeat>());
                listDictForFill.Add(enumCardType.ACard, new List<CardSeat>());
                // Layout cursor: x stays 0, and y starts 5 below the top and advances by each new
                // row's height plus YGap.
                Point positForDraw = new Point(0, 5);

                foreach (FrameworkElement item in this.ChildrenIndex)
                {
                    // The lastNailChild card is handled after all the others, below.
                    if (item == this.lastNailChild) continue;     //过滤掉cNail
                    Card cardChild = item as Card;
                    // Cards that are not Visible, and non-Card children, get no seat.
                    if (cardChild == null || cardChild.Visibility != Visibility.Visible) continue;
                    //获取层级关系，计算移动目标
                    //计算要处理元素的大小

                    double widthMe= item.Width;
                    // An unset or zero Width or Height falls back to the rendered size.
                    if (widthMe == 0|| double.IsNaN(widthMe))
                    {
                        widthMe = item.ActualWidth;
                    }

                    double heightMe= item.Height;
                    if (double.IsNaN(heightMe)|| heightMe == 0)
                    {
                        heightMe = item.ActualHeight;
                    }


                    //如果集合中没有多余的可填充空间，直接置点返回
                    if (cardChild.CardType == enumCardType.CCard)
                    {
                        // A CCard always takes a new full-width row of its own height and becomes
                        // a top-level seat holding the card. Example: Width 400, a first card 100
                        // high at y 5 moves the cursor to 117.
                        CardSeat cardTmp = new CardSeat()   //yRect的矩阵制定layoutKit显示的矩阵
                        {
                            cardType = enumCardType.CCard,
                            rect = new Rect(positForDraw, new Size(Width, heightMe)),
                            isFill = true,   //占位确定
                        };
                        cardTmp.card = cardChild;
                        cardChild.cardseat = cardTmp;
                        listDictForFill[enumCardType.CCard].Add(cardTmp);   //第二层显示
                        this.cCardTmps.Add(cardTmp);    //第一层显示
                        positForDraw.Y += heightMe + YGap;
                    }
                    else if (cardChild.CardType == enumCardType.BCard)
                    {
                        // A BCard first takes the earliest unfilled BCard seat at least its size.
                        // Otherwise it opens a new row split into a filled left seat and an empty
                        // right seat.
                        List<CardSeat> listB = listDictForFill[cardChild.CardType];
                        //1,找以前被填充过，现在处于不被填充状态的armTmp,找不到则退出
                        //2,创建一个虚拟CCard的cardTmp
                        //3，创建一个虚拟BCard的cardTmp并填充
                        //4，创建一个虚拟BCard的cardTmp并放到元素list
                        if (listB.Count > 0)
                        {
                            bool isFind = false;
                            foreach (CardSeat br in listB)
                            {
                                if (br.isFill == false && br.rect.Width >= widthMe && br.rect.Height >= heightMe)
                                {
                                    br.isFill = true;   //占位确定    
                                    br.card = cardChild;
                                    // The reused seat is resized to the card's DesiredSize.
                                    br.rect.Size = item.DesiredSize;
                                    cardChild.cardseat = br;
                                    isFind = true;
                                    break;
                                }
                            }
                            if (isFind)
                            {
                                continue;
                            }
                        }
                        //找不到占位符进行新创建
                        Vector v = new Vector(widthMe + XGap, 0);   //填充之后的移动向量


                        // Example with Width 400, XGap 12 and a 194x194 card at y 117: a row at
                        // (0,117) 400x194, a filled seat at (0,117) 194x194, and an empty seat at
                        // (206,117) of width 400-194=206; the cursor moves to 323. A second
                        // 194x194 BCard then fits the empty seat.
                        CardSeat creCC = new CardSeat()   //创建新的Cmin cell
                        {
                            cardType = enumCardType.CCard,
                            rect = new Rect(positForDraw, new Size(Width, heightMe)),
                            isFill = true,   //占位确定
                        };
                        listDictForFill[enumCardType.CCard].Add(creCC);  //第二层显示
                        this.cCardTmps.Add(creCC);          //第一层显示
                                                            //创建横向排列的Bmin cell

                        CardSeat BarC1 = new CardSeat()
                        {
                            cardType = enumCardType.BCard,
                            rect = new Rect(positForDraw, new Size(widthMe, heightMe)),
                            isFill = true,   //占位确定
                        };
                        creCC.cards.Add(BarC1);
                        BarC1.parent = creCC;
                        BarC1.card = cardChild;
                        cardChild.cardseat = BarC1;
                        listDictForFill[enumCardType.BCard].Add(BarC1); //第二层显示                                                      //未填充的Bmin Cell

                        CardSeat BarC3 = new CardSeat()
                        {
                            cardType = enumCardType.BCard,
                            rect = new Rect(positForDraw + v, new Size(Width - widthMe, heightMe)),
                            isFill = false,   //占位确定
                        };
                        creCC.cards.Add(BarC3);   //ccCell并不存ccCell的指针
                        BarC3.parent = creCC;
                        listDictForFill[enumCardType.BCard].Add(BarC3);
                      
                        positForDraw.Y += heightMe + YGap;

                    }
                    else if (cardChild.CardType == enumCardType.ACard)
                    {
                        // An ACard tries, in order: an unfilled ACard cell, then an unfilled BCard
                        // seat it fits, and only then a new row.
                        List<CardSeat> listForFill = listDictForFill[enumCardType.ACard];
                        if (listForFill.Count > 0)
                        {
                            bool isFind = false;

                            foreach (CardSeat la in listForFill)
                            {
                                if (la.isFill == false && la.rect.Width >= widthMe && la.rect.Height >= heightMe)
                                {

                                    //可以填充,找到
                                    la.isFill = true;   //占位确定

                                    la.card = cardChild;
                                    cardChild.cardseat = la;
                                    isFind = true;
                                    break;
                                }
                            }
                            if (isFind)
                            {
                                continue;
                            }
                        }
                       
                    // A free BCard seat becomes a column: it is narrowed to the card's width,
                    // marked filled, and given a filled ACard cell at its top plus an empty cell
                    // below for the next ACard.
                    listForFill = listDictForFill[enumCardType.BCard];
                        if (listForFill.Count > 0)
                        {
                            bool isFind = false;
                            foreach (CardSeat la in listForFill)
                            {
                                if (la.isFill == false && la.rect.Width >= widthMe && la.rect.Height >= heightMe)
                                {
                                    Vector lav = new Vector(0, heightMe + YGap);   //填充之后的移动向量

                                    la.rect.Width = widthMe;
                                    la.isFill = true;   //宽度变化，填充，占位确定

                                    CardSeat va = new CardSeat()   //填充cell  
                                    {
                                        cardType = enumCardType.ACard,
                                        rect = new Rect(la.rect.Location, new Size(widthMe, heightMe)),
                                        isFill = true,   //占位确定
                                        card = cardChild
                                    };
                                    la.cards.Add(va); //ccCell并不存ccCell的指针
                                    va.parent = la;
                                    cardChild.cardseat = va;
                                    
                                    listDictForFill[enumCardType.ACard].Add(va); //第二层显示

                                    // Example: a free BCard seat at (206,117) 206x194 and a 194x90
                                    // card. The seat is narrowed to 194, the card's cell is
                                    // (206,117) 194x90, and the empty cell is at (206,219) with
                                    // height 194-90=104.
                                    CardSeat vaa = new CardSeat()   //未填充的显示cell
                                    {
                                        cardType = enumCardType.ACard,
                                        rect = new Rect(la.rect.Location + lav, new Size(widthMe, la.rect.Height - heightMe)),
                                        isFill = false,   //占位确定
                                        card = null
                                    };
                                    la.cards.Add(vaa);   //ccCell并不存ccCell的指针
                                    vaa.parent = la;
                                    listDictForFill[enumCardType.ACard].Add(vaa);   //第二层显示

                                    isFind = true;
                                    break;
                                }
                            }
                            if (isFind)
                            {
                                continue;
                            }
                        }

                        // With no free seat, a new row tall enough for two stacked ACards (2 ×
                        // height + YGap) gets a filled column on the left and an empty BCard seat
                        // to its right; the column holds the card's cell and an empty cell below
                        // it. Example: a 194x90 card at y 323 gives a row 192 high, a card cell at
                        // (0,323), an empty cell at (0,425), and the empty seat at (206,323); the
                        // cursor moves by (90+12)×2 = 204 to 527.
                        Vector av = new Vector(0, heightMe + YGap);   //填充之后的移动向量
                                                                      // aBCard ->cCard(bCard-aCard )
                        Vector akv = new Vector(widthMe + XGap, 0);   //填充之后的移动向量
                                                                      //找不到占位符进行新创建CCard


                        CardSeat creCC = new CardSeat()   //创建新的Cmin cell
                        {
                            cardType = enumCardType.CCard,
                            rect = new Rect(positForDraw, new Size(this.Width, heightMe * 2 + YGap)),
                            isFill = true,   //占位确定
                        };
                        listDictForFill[enumCardType.CCard].Add(creCC);  //第二层显示
                        this.cCardTmps.Add(creCC);          //第一层显示
                                                            //在CCARD里创建横向排列的Bmin cell
                        CardSeat BarC1 = new CardSeat()
                        {
                            cardType = enumCardType.BCard,
                            rect = new Rect(positForDraw, new Size(widthMe, heightMe * 2 + YGap)),
                            isFill = true,   //占位确定
                        };
                        creCC.cards.Add(BarC1);
                        BarC1.parent = creCC;
                        cardChild.cardseat = BarC1;
                        listDictForFill[enumCardType.BCard].Add(BarC1); //第二层显示                                                          //未填充的Bmin Cell

                        CardSeat BarC3 = new CardSeat()
                        {
                            cardType = enumCardType.BCard,
                            rect = new Rect(positForDraw + akv, new Size(Width - widthMe, heightMe * 2 + YGap)),
                            isFill = false,   //占位确定           
                        };
                        creCC.cards.Add(BarC3);   //ccCell并不存ccCell的指针
                        BarC3.parent = creCC;
                        listDictForFill[enumCardType.BCard].Add(BarC3);
                       
                        //BCard->ACard
                        //在BCARD里创建ACard横向排列的Bmin cell
                        CardSeat barl1 = new CardSeat()
                        {
                            cardType = enumCardType.ACard,
                            rect = new Rect(positForDraw, new Size(widthMe, heightMe)),
                            isFill = true,   //占位确定
                        };
                        BarC1.cards.Add(barl1);
                        barl1.parent = BarC1;
                        barl1.card = cardChild;
                        cardChild.cardseat = barl1;
                        listDictForFill[enumCardType.ACard].Add(barl1); //第二层显示             
                                                                        //未填充的Bmin Cell
                        CardSeat cardTmp = new CardSeat()
                        {
                            cardType = enumCardType.ACard,
                            rect = new Rect(positForDraw + av, new Size(widthMe, heightMe)),
                            isFill = false,   //占位确定           
                        };
                        BarC1.cards.Add(cardTmp);   //ccCell并不存ccCell的指针
                        cardTmp.parent = BarC1;
                        listDictForFill[enumCardType.ACard].Add(cardTmp);
                        positForDraw.Y += (heightMe+ YGap)*2;

                    } //end of else if (cardChild.CardType == CardType.ACard)

                }  //end of (UIElement item in this.ChildrenIndex)
                // The lastNailChild card gets a final full-width row only when it is a CCard;
                // otherwise no new seat is made for it.
                if (this.lastNailChild != null)
                {
                    Card cardChild = this.lastNailChild as Card;
                    if(cardChild.CardType == enumCardType.CCard)
                    {
                        CardSeat yRect = new CardSeat()   //yRect的矩阵制定layoutKit显示的矩阵
                        {
                            cardType = enumCardType.CCard,
                            rect = new Rect(positForDraw, new Size(this.Width, cardChild.ActualHeight)),
                            isFill = true,   //占位确定
                        };
                        yRect.card = cardChild;
                        cardChild.cardseat = yRect;
                        listDictForFill[enumCardType.CCard].Add(yRect);   //第二层显示
                        cCardTmps.Add(yRect);    //第一层显示
                        positForDraw.Y += cardChild.ActualHeight + YGap;
                    }
                    
                }
                
                // The panel's Height is set to the cursor, so the panel grows or shrinks to fit
                // all rows plus the trailing gap.
                this.Height = positForDraw.Y;

                // Rewrites ChildrenIndex in tree order now that the seats exist.
                this.CalculateItemIndex();
        }
            #endregion
            #region 查询和辅助函数  

            /// <summary>
            /// 返回ChildrenIndex中按显示次序排列的卡片
            /// </summary>
            public List<Card> GetCardIndex()
            {
                // Returns a new list of the Card entries of ChildrenIndex in their current order;
                // other children are left out.
                List<Card> CardIndex = new List<Card>();
                foreach (DependencyObject card in ChildrenIndex) {
                    if (card is Card)
                    {
                        CardIndex.Add(card as Card);
                    }
                }
                return CardIndex;
            }

            /// <summary>
            /// Unhooks the size handlers, empties the seat tree and removes every child;
            /// ChildrenIndex is cleared explicitly as well.
            /// </summary>
            public void ClearAll()
            {
                //清除布局,
                foreach(FrameworkElement element in this.Children)
                {
                    if (element != null)
                    {
                        element.SizeChanged -= callFresh;
                    }
                }
                this.CardTmpClear();
                this.Children.Clear();
                this.ChildrenIndex.Clear();
            }
            /// <summary>
            /// 根据cardTmps进行显示层级的计算，并将计算结果重新赋值到子集中。
            /// </summary>
            protected void CalculateItemIndex()
            {
                // With no top-level seats, the order is left as it is.
                if (this.cCardTmps.Count <= 0) return;  //最后一个布局Tmp一定要保存，否则显示会有问题
                List<DependencyObject> listTmp = this.ChildrenIndex.ToList();
                // ChildrenIndex is emptied and refilled depth-first from the seat tree. Entries
                // the tree does not reach, such as hidden cards or non-Card children, are then
                // appended in their old relative order.
                this.ChildrenIndex.Clear();
                // The list argument is a copy made after the clear and is only carried through the
                // recursion; GetAllChild adds straight to ChildrenIndex.
                this.GetAllChild(this.cCardTmps, this.ChildrenIndex.ToList());
                foreach(var element in listTmp)
                {
                    if (!ChildrenIndex.Contains(element))
                    {
                        ChildrenIndex.Add(element);
                    }
                    
                }
                
            }

            /// <summary>
            /// 初始化card的大小
            /// </summary>
            private void InitializeCardSize()
            {
                // Uses ActualWidth once loaded, and the Width property before then.
                double nPanelSize = 0;
                if (this.IsLoaded)
                {
                    nPanelSize= this.ActualWidth;
                }else
                {
                    nPanelSize = this.Width;
                }
                // Half of the panel width after one gap. Example: 400 wide with XGap 12 gives
                // (400-12)/2 = 194, so two half-width cards and a gap fill a row.
                double nNheight = (nPanelSize - XGap) / 2;
                foreach (DependencyObject item in this.ChildrenIndex)
                {
                    Card card = item as Card;
                    if (card != null)
                    {
                        // A panel narrower than XGap gives a negative half width, and the loop
                        // stops without resizing any card.
                        if (nNheight < 0) return;
                        switch (card.CardType)
                        {
                            case enumCardType.ACard:
                                // ACards get the half width only; their height is left unchanged.
                                card.Width = nNheight;
                                break;
                            case enumCardType.BCard:
                                card.Width = nNheight;
                                // BCards become squares at half width; CCards take the full panel
                                // width.
                                card.Height = card.Width;
                                break;
                            case enumCardType.CCard:
                                card.Width = nPanelSize;
                                break;
                        }
                    }
                }
            }

            //非级联函数，直接指向最表的card
            private void GetAllChild(List<CardSeat> cardTmps, List<DependencyObject> cardIndex)
            {
               // Depth-first walk: a seat holding a card contributes that card, and its own
               // children are not visited. A seat without a card contributes its descendants, in
               // list order.
               foreach(var cardseat in cardTmps)
                {
                    if (cardseat.card != null)
                    {
                        ChildrenIndex.Add(cardseat.card as DependencyObject);
                    }else
                    {
                        GetAllChild(cardseat.cards, cardIndex);
                    }
                }
            }

            /// <summary>
            /// Adds every ancestor seat of the card, nearest first, keyed by its cardType. The
            /// CCard, BCard, ACard nesting built by CalulateItemPosition gives each ancestor a
            /// different type; a repeated type would make Dictionary.Add throw.
            /// </summary>
            private void GetParentCard(Card card, Dictionary<enumCardType, CardSeat> cardParent)
            {
                if (card.cardseat == null) return;
                for (CardSeat parent = card.cardseat.parent; parent != null; parent = parent.parent)
                {
                    cardParent.Add(parent.cardType, parent);
                }
            }

            /// <summary>
            /// 读取卡片位置
            /// </summary>
            /// <param name=" card_posits"></param>
            public void GetCardPosit(out List<KeyValuePair<Card, string>> card_posits)
            {
                // Produces one entry per placed card, each with a string of the form row-slot,
                // where row counts top-level seats from 1.
                card_posits = new List<KeyValuePair<Card, string>>();
                card_posits.Clear();
                int index = 1;
                foreach (CardSeat cardSeat in this.cCardTmps)       //每层搜寻
                {
                    // A row without its own card is walked one and two levels down.
                    if (cardSeat.card == null)
                    {
                        //如果holdCard为null，则放入的卡片都定义为X-4;                   
                        int index2 = 1;
                        foreach (CardSeat cardSeat2 in cardSeat.cards)      //每层搜寻
                        {
                            if (cardSeat2.card == null)
                            {
                                //5 6 为保留位置
                                //如果holdCard为null，则放入的卡片都定义为X-3         
                                int index3 = 1;
                                foreach (CardSeat cardSeat3 in cardSeat2.cards)   //每层搜寻
                                {
                                    if (cardSeat3.card != null)
                                    {
                                        if (!ChildrenIndex.Contains(cardSeat3.card)) continue;
                                        // Cards in column cells get index2 + index3. Example: the
                                        // first column's two cells give 2 and 3, and the second
                                        // column's give 3 and 4.
                                        card_posits.Add(new KeyValuePair<Card, string>(cardSeat3.card, $"{index}-{index2 + index3}"));

                                    }
                                    index3++;
                                }
                            }
                            else
                            {
                                if (!ChildrenIndex.Contains(cardSeat2.card)) continue;
                                // A BCard directly in a row is labelled 12 in the first slot and
                                // 34 otherwise. A card absent from ChildrenIndex is skipped
                                // without advancing index2.
                                if (index2 == 1)
                                {
                                    card_posits.Add(new KeyValuePair<Card, string>(cardSeat2.card, $"{index}-12"));
                                }
                                else
                                {
                                    card_posits.Add(new KeyValuePair<Card, string>(cardSeat2.card, $"{index}-34"));
                                }
                            }
                            index2++;
                        }

                    }
                    else
                    {
                        // A row card missing from ChildrenIndex, or equal to lastNailChild, is
                        // skipped without advancing the row counter, so the rows after it are
                        // numbered one lower.
                        if (!ChildrenIndex.Contains(cardSeat.card)) continue;
                        if (cardSeat.card == lastNailChild) continue;
                        card_posits.Add(new KeyValuePair<Card, string>(cardSeat.card, $"{index}-1234"));
                    }
                    index++;
                }
            }

            /// <summary>
            /// Restores an order saved by GetCardPosit. It sorts the caller's list in place by
            /// position string, clears the panel and re-adds the cards in sorted order, so
            /// ChildrenIndex and the next layout follow that order.
            /// </summary>
            public void SetCardPosit(List<KeyValuePair<Card, string>> cardId_posits)
            {
                //排序
              
              
                cardId_posits.Sort(CardPositComparison);
                this.ClearAll();
                foreach (var val in cardId_posits)
                {
                    this.Children.Add(val.Key);
                }
                Fresh();

            }

            /// <summary>
            /// Compares two pairs by their position strings only.
            /// </summary>
            protected int CardPositComparison(KeyValuePair<Card, string> first, KeyValuePair<Card, string> second)
            {
                return comparStringposit(first.Value, second.Value);
            }

            /// <summary>
            /// 排序
            /// </summary>
            /// <param name="first"></param>
            /// <param name="second"></param>
            /// <returns></returns>
            public static int comparStringposit(string first, string second)
            {
                // Orders strings of the form a-b by a, then by b when both have exactly two parts;
                // null or empty sorts first. Example: 2-12 against 2-34 gives -1, and 1-1234
                // against 2-3 gives -1 from the first part. int.Parse throws on a part that is not
                // a number.
                if (first == second)
                {
                    return 0;
                }
                if (string.IsNullOrEmpty(first))
                {
                    return -1;
                }
                if (string.IsNullOrEmpty(second))
                {
                    return 1;
                }
                string[] firArr = first.Split(new char[]
                {
                '-'
                });
                string[] secArr = second.Split(new char[]
                {
                '-'
                });
                int num = int.Parse(firArr[0]);
                int num2 = int.Parse(secArr[0]);
                if (num > num2)
                {
                    return 1;
                }
                if (num < num2)
                {
                    return -1;
                }
                // If either string lacks a second part, equal first parts compare as equal.
                if (firArr.Count<string>() == 2 && secArr.Count<string>() == 2)
                {
                    int nfir = int.Parse(firArr[1]);
                    int nsec = int.Parse(secArr[1]);
                    if (nfir > nsec)
                    {
                        return 1;
                    }
                    if (nfir < nsec)
                    {
                        return -1;
                    }
                }
                return 0;
            }
            #endregion

            /// <summary>
            /// Calls Clear on each top-level seat before dropping them all from cCardTmps.
            /// </summary>
            public void CardTmpClear()
        {
            foreach(CardSeat cardSeat in cCardTmps)
            {
                cardSeat.Clear();
                
            }
            cCardTmps.Clear();

        }
    }
}
