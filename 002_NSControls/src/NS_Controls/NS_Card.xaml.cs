/*
 * Defines a templated card control that panels host. It is styled from the "style_card" resource
 * and exposes dependency properties for shape, shadow, delete button and drag state, plus virtual
 * hooks that subclasses override for loading, saving, refreshing and window events. Dragging
 * follows one path: a left press records the hit point, and when AllowDrag is set StartDrag raises
 * IsDraging. Each preview mouse move while a button is held then calls Move, which adds the
 * pointer's drift to the first translate in the render transform group, and release calls
 * StopDrag. Clicks from a button named PART_DeletButton bubble to a static handler that asks
 * CardPanel to delete the card. Loading registers that handler and a ClickEventAction and finds
 * the parent frame used to bound drags; unloading and Dispose undo these.
 */
using NS_CardTools;
using System;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace NS_Controls
{
    public class Card : ContentControl,IDisposable
    {
        public double Scaling
        {
            get;
            set;
        }

        public enumCardType CardType
        {
            get { return (enumCardType)GetValue(_cardType); }
            set { SetValue(_cardType, value);  }
        }

        /// <summary>
        /// Registered under the CLR name CardType with BCard as the default; GetSpec and IsSameType
        /// read it.
        /// </summary>
        public static readonly DependencyProperty _cardType =
            DependencyProperty.Register("CardType", typeof(enumCardType), typeof(Card), new PropertyMetadata(enumCardType.BCard));
        public static readonly DependencyProperty shadowColorProperty =
        DependencyProperty.Register("ShadowColor", typeof(Color?), typeof(Card), new PropertyMetadata(Colors.Black)
        {
        });
        public Color ShadowColor
        {
            get
            {
                return (Color)GetValue(shadowColorProperty);
            }
            set
            {
                SetValue(shadowColorProperty, value);
            }
        }

        /// <summary>
        /// Defaults to NaN rather than zero, so code reading it has to tell an unset thickness
        /// apart from a real value.
        /// </summary>
        public static readonly DependencyProperty shadowThicknessProperty =
            DependencyProperty.Register("ShadowThickness", typeof(double), typeof(Card), new PropertyMetadata(double.NaN));
        public double ShadowThickness
        {
            get
            {
                return (double)GetValue(shadowThicknessProperty);
            }
            set
            {
                SetValue(shadowThicknessProperty, value);
            }
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Card), new PropertyMetadata(new CornerRadius(0)));

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set 
            { 
                SetValue(CornerRadiusProperty,value);
            }
        }

        public static readonly DependencyProperty deleteButtonVisibilityProperty = DependencyProperty.Register("DeleteButtonVisibility", typeof(Visibility), typeof(Card), new PropertyMetadata(Visibility.Collapsed));
        public Visibility DeleteButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(deleteButtonVisibilityProperty);
            }
            set
            {
                SetValue(deleteButtonVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty isChildEnabledProperty = DependencyProperty.Register("IsChildEnabled", typeof(bool), typeof(Card), new PropertyMetadata(true));
        public bool IsChildEnabled
        {
            get
            {
                return (bool)GetValue(isChildEnabledProperty);
            }
            set
            {
                SetValue(isChildEnabledProperty, value);
            }
        }

        /// <summary>
        /// Template part names looked up with GetTemplateChild: the main border is the snapshot
        /// source for CopyToBitmap, and the background grid is redrawn during drags when Target is
        /// set.
        /// </summary>
        const string ElementMAIN = "PART_MAINBORDER";
        const string ElementGRID = "PART_BACKGROUNDGRID";

        /// <summary>
        /// Exposed through a get-only wrapper; within this class only StartDrag and StopDrag write
        /// it, through SetValue.
        /// </summary>
        public static readonly DependencyProperty isDraging = DependencyProperty.Register("IsDraging", typeof(bool), typeof(Card), new PropertyMetadata(false));

        public bool IsDraging
        {
            get
            {
                return (bool)GetValue(isDraging);
            }
           
        }
        /// <summary>
        /// Off by default; when false, a left press still records the hit point but no drag starts.
        /// </summary>
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register("AllowDrag", typeof(bool), typeof(Card), new PropertyMetadata(false));

        public bool AllowDrag
        {
            get
            {
                return (bool)GetValue(AllowDragProperty);
            }
            set
            {
               SetValue(AllowDragProperty,value);
            }
        }


        /// <summary>
        /// Attached property whose callback fires on every value change, true or false, and
        /// re-registers the delete click handler; removing first keeps a single registration
        /// because delegates to the same static method compare equal.
        /// </summary>
        internal static readonly DependencyProperty CardHookProperty =
            DependencyProperty.RegisterAttached("CardHook", typeof(bool), typeof(Card), new PropertyMetadata(OnCardHookChanged));
        public bool CardHook
        {
            get
            {
                return (bool)GetValue(CardHookProperty);
            }
            set
            {
                SetValue(CardHookProperty, value);
            }
 
        }
        private static void OnCardHookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Card).RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ClearButtonClicked));
            (d as Card).AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ClearButtonClicked));
        }
 
        /// <summary>
        /// Click events bubble up from any button inside the card, so only one named
        /// PART_DeletButton goes on; the sender is the card the handler was added to, and that card
        /// is passed to CardPanel.DeleteCard.
        /// </summary>
        private static void ClearButtonClicked(object sender, RoutedEventArgs e)
        {
            var d = e.OriginalSource as Button;
            if (d == null || d.Name != "PART_DeletButton")
                return;

            var t = sender as Card;
            if (t == null)
                return;

            NS_Controls.CardPanel.DeleteCard(t);
        }
        /// <summary>
        /// Positions of the two translates in the render transform group, fixed by the constructor;
        /// Move adjusts only the move translate, so the arrange translate keeps its own offset
        /// independent of dragging.
        /// </summary>
        public int moveFormIndex { get; }
        public int arrangeFormIndex { get; }
        /// <summary>
        /// Cleared on every left button release; nothing in this class sets it true.
        /// </summary>
        public bool isHit { get; set; }
        /// <summary>
        /// Cleared whenever the card becomes invisible.
        /// </summary>
        public bool isFlash;
        /// <summary>
        /// True for the same instance or for any card of equal CardType, so two distinct BCards
        /// match.
        /// </summary>
        public bool IsSameType(Card card)
        {
            if (card.Equals(this))
                return true;
            if (card.CardType.Equals(this.CardType))
                return true;
            return false;
        }

        public string CardName
        {
            get;
            set;
        }

        /// <summary>
        /// Offset from the press point back to the card origin; Move adds it to the pointer
        /// position to get the drift to apply, and rewrites it when an edge blocks movement.
        /// </summary>
        private Vector hitToOriginVector = new Vector(0,0);
        private Vector hitToOriginVector2 = new Vector(0,0);
        private Vector hitToOriginVector3 = new Vector(0,0);
        /// <summary>
        /// Pointer position in card coordinates at the last left press; orginSize records the
        /// card's actual size at the same moment.
        /// </summary>
        private Point HitPt = new Point(0, 0);
        private Size orginSize;

        public CardSeat cardseat;
        /// <summary>
        /// m_cardID goes into the removal report sent by RemovedFromPanel; m_slotID starts at -1.
        /// </summary>
        public string m_cardID = "";
        public int m_slotID = -1;

        public Card()
        {
            // The style comes from a dynamic resource reference, so the style_card resource can be
            // supplied after construction; centring the transform origin makes any scale or
            // rotation added to the group pivot on the card's centre.
            this.SetResourceReference(StyleProperty, "style_card");
            this.RenderTransformOrigin = new Point(0.5, 0.5);

            // Two translates are appended and their indices saved, so the drag offset and the
            // arrange offset can be changed separately and are combined by the group.
            TransformGroup group = GetTransFormGroup();

            TranslateTransform moveTransform = new TranslateTransform();
            group.Children.Add(moveTransform);
            moveFormIndex = group.Children.IndexOf(moveTransform);
            TranslateTransform arrangeTransform = new TranslateTransform();
            group.Children.Add(arrangeTransform);
            arrangeFormIndex = group.Children.IndexOf(arrangeTransform);

            // Preview (tunnelling) events let the card see presses and moves before child controls
            // handle them.
            this.PreviewMouseMove += CardMouseMove;
            this.MouseLeave += CardMouseLeave;
            this.PreviewMouseLeftButtonDown += CardMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp += CardMouseLeftButtonUp;
            this.Loaded += Card_Loaded;
            this.Unloaded += Card_Unloaded;
            this.IsVisibleChanged += Card_IsVisibleChanged;
        }
        #region Virtual Functions
        public virtual void ChangeSize()
        { 
        }

        /// <summary>
        /// Returns null until the template is applied, or if the template has no GridMain element.
        /// </summary>
        public Grid GetMainGrid()
        {
            return this.GetTemplateChild("GridMain") as Grid;
        }

        private void Card_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                isFlash = false;
            }
        }
        /// <summary>
        /// Maps the card type to a size text; any other enum value gives an empty string.
        /// </summary>
        public string GetSpec()
        {
            string spec = "";
            switch (CardType)
            {
                case enumCardType.ACard:
                    spec = "1*2";
                    break;
                case enumCardType.BCard:
                    spec = "2*2";
                    break;
                case enumCardType.CCard:
                    spec = "2*4";
                    break;
               
            }
            return spec;
        }
        private FrameworkElement m_partentFrame = null;
        /// <summary>
        /// Undoes Card_Loaded: drops the ClickEventAction entry and the routed handler, and clears
        /// the cached frame so Move treats the area as unbounded until the next load.
        /// </summary>
        private void Card_Unloaded(object sender, RoutedEventArgs e)
        {
            //remove ref to the event handler
            NS_CardTools.ClickEventAction.RemoveClickEventAction(this);
            this.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ClearButtonClicked));
            if (m_partentFrame != null)
            {
                m_partentFrame = null;
            }
        }
        /// <summary>
        /// Runs on each load, so remove-then-add keeps exactly one delete handler across repeated
        /// unload and load cycles; the parent frame found here bounds later drags.
        /// </summary>
        private void Card_Loaded(object sender, RoutedEventArgs e)
        {
            this.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ClearButtonClicked));
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ClearButtonClicked));

            NS_CardTools.ClickEventAction.AddClickEventAction(this, OnLeftButtonClick);
            m_partentFrame = NS_CardTools.ControlTools.FindVisualParent<FrameworkElement>(VisualTreeHelper.GetParent(this), true) as FrameworkElement;
        }

        /// <summary>
        /// Virtual hooks with empty or null defaults for subclasses to override; the base card has
        /// no preview image.
        /// </summary>
        public virtual BitmapImage GetCardpPreview()
        { 
            return null;
        }
        public virtual void Preloading()
        { }
        public virtual void SaveLoadingData()
        { }
        public virtual void NetworkChanged(bool isConnect)
        { 
        }
        /// <summary>
        /// Only fake cards report removal; the slot text is the one-based index in two digits, so
        /// index 0 yields 03_01 and index 11 yields 03_12.
        /// </summary>
        public virtual void RemovedFromPanel(int index)
        {
            if (m_fakeCard)
            {
                string slotText = (index + 1).ToString("D2");
                IPC_Base.report("A013", "13", "03", "03_" + slotText, m_cardID, "", "", "", "rmv card in preview section", "");
            }
        }

        public virtual void AddedToPanel(int index)
        {
        }
        /// <summary>
        /// Closing saves through the SaveLoadingData hook, which does nothing in the base class.
        /// </summary>
        public virtual void WindowClosed()
        {
            SaveLoadingData();
        }
        public virtual void WindowHidden()
        { }
        public virtual void WindowShow()
        { }
        /// <summary>
        /// Hiding collapses the card rather than hiding it, so it gives up its layout space;
        /// becoming invisible also clears isFlash.
        /// </summary>
        public virtual void Show(bool isShow)
        {
            if (isShow) 
                this.Visibility = Visibility.Visible;
            else
                this.Visibility = Visibility.Collapsed;
        }
        public bool IsRefreshing;
        /// <summary>
        /// The base refresh finishes at once: it clears IsRefreshing and reports success.
        /// </summary>
        public virtual bool RefreshData()
        {
            IsRefreshing = false;
            return true;
        }
        /// <summary>
        /// Records the press point and size before starting a drag, because StartDrag derives its
        /// offset from HitPt.
        /// </summary>
        protected void CardMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HitPt = e.GetPosition(this);
            orginSize.Width = this.ActualWidth;
            orginSize.Height = this.ActualHeight;
            if (AllowDrag)
            {
                StartDrag();
            }
        }

        /// <summary>
        /// Registered with ClickEventAction on load; empty here so subclasses can override it.
        /// </summary>
        protected virtual void OnLeftButtonClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Any left release ends a drag, even when none started, since StopDrag checks IsDraging
        /// first.
        /// </summary>
        protected void CardMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StopDrag();
            isHit = false;
        }

        protected void CardMouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Holding either mouse button keeps a drag going, but only a left press starts one.
        /// Positions are in card coordinates, which include the render transform, so after each
        /// step the pointer reads near the press point again. With Target set, the background grid
        /// is invalidated so it redraws at the new place.
        /// </summary>
        protected void CardMouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed || e.LeftButton == MouseButtonState.Pressed)
            {
                if (IsDraging)
                {
                    Point cuPt = e.GetPosition(this);
                    Move(cuPt);
                    if (Target != null)
                    {
                        FrameworkElement element = GetTemplateChild(ElementGRID) as FrameworkElement;
                        element.InvalidateVisual();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a detached card whose content is a bitmap snapshot of this card's main border,
        /// with the same type and the current actual size; if no snapshot is made, the image has no
        /// source.
        /// </summary>
        public Card GetImageCopyCard()
        {
            RenderTargetBitmap rtb = CopyToBitmap();

            Image img = new Image();
            img.Source = rtb;

            Card copyCard = new Card();
            Border b1 = copyCard.GetTemplateChild(ElementMAIN) as Border;
            copyCard.Content = img;
            copyCard.CardType = this.CardType;
            copyCard.Width = this.ActualWidth;
            copyCard.Height = this.ActualHeight;
            return copyCard;
        }

        /// <summary>
        /// Returns null until the template supplies PART_MAINBORDER.
        /// </summary>
        public RenderTargetBitmap CopyToBitmap()
        {
            FrameworkElement b = this.GetTemplateChild(ElementMAIN) as FrameworkElement;
            if (b != null)
            {
                return b.ToBitmapImage(0, 0, 0, 0);
            }

            return null;
        }

        /// <summary>
        /// Calls made while a drag is active are ignored. Translating the origin into the card's
        /// own space leaves it at (0,0), so the vector is the negated press point: a press at
        /// (30,20) gives (-30,-20).
        /// </summary>
        public void StartDrag()
        {
            if (!IsDraging)
            {
                this.SetValue(Card.isDraging, true);
                Point offset = this.TranslatePoint(new Point(0, 0), this);
                hitToOriginVector =offset-HitPt;
            }
        }

        public void StopDrag()
        {
            if (IsDraging)
            {
                this.SetValue(Card.isDraging, false);
            }
        }

        /// <summary>
        /// Replaces any RenderTransform that is not a TransformGroup with an empty group, so
        /// callers always get a group back.
        /// </summary>
        public TransformGroup GetTransFormGroup()
        {
            TransformGroup render = this.RenderTransform as TransformGroup;
            if (render == null)
            {
                this.RenderTransform = new TransformGroup();
                render = this.RenderTransform as TransformGroup;
            }

            return render;
        }

        /// <summary>
        /// Returns null for an index past the end, so callers that cast the result must check it.
        /// </summary>
        public Transform GetTransFormByIndex(int index)
        {
            Transform transform = null;

            TransformGroup render = GetTransFormGroup();
            if (render.Children.Count > index)
            {
                transform = render.Children[index];
            }
            return transform;
        }

        /// <summary>
        /// The drift is the pointer position plus hitToOriginVector, which is how far the pointer
        /// has moved from the press point; adding it to the move translate puts the press point
        /// back under the pointer. Without a parent frame the width is unbounded and the offset is
        /// zero, so every step applies.
        /// </summary>
        private void Move(Point point)
        {
            FrameworkElement parent = m_partentFrame;

            Double frameWidth= double.MaxValue;
            
            Point parentOffset = new Point(0, 0);
            if (parent != null)
            {
                frameWidth = parent.ActualWidth;
                parentOffset = this.TranslatePoint(new Point(0, 0), parent);
            }

            this.GetTransFormGroup();
            TranslateTransform transform = this.GetTransFormByIndex(moveFormIndex) as TranslateTransform;

            // A horizontal step applies when the card lies within the frame, when it is past the
            // left edge and moving right, or when it is past the right edge and moving left.
            // Otherwise the vector is reset to -point.X, so the next drift is measured from the
            // current pointer and the card stays put. Example: with a frame of 500 and a card of
            // 100 sitting at 410, a drift of +5 is blocked and a drift of -5 applies. The check
            // uses the position from before this step.
            double off = point.X + hitToOriginVector.X;
            //限制拖动范围，不超出边界
            if ((parentOffset.X <= (frameWidth - this.ActualWidth)&&(parentOffset.X>=0|| off>0)) || (parentOffset.X >= 0 && (parentOffset.X <= (frameWidth - this.ActualWidth)|| off<0)))
                transform.X += off;
            else
                hitToOriginVector.X = -point.X;

             // Only the top edge limits vertical movement: above it, only downward drift applies,
             // and there is no bottom bound.
             off = point.Y + hitToOriginVector.Y;
            //限制拖动范围，不超出边界
            if (parentOffset.Y >= 0 || off>0)
                transform.Y += off;
            else
                hitToOriginVector.Y = -point.Y;
        }
        
        #endregion


        #region blur effect
        /// <summary>
        /// When set, each drag step redraws the background grid part; no change callback is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
          DependencyProperty.Register(
            "Target", typeof(FrameworkElement), typeof(Card),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null)
          );

        public FrameworkElement Target
        {
            get { return (FrameworkElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        /// <summary>
        /// Zero by default; this class only stores the value.
        /// </summary>
        public static readonly DependencyProperty BlurRadiusProperty =
          DependencyProperty.Register(
            "BlurRadius", typeof(double), typeof(Card),
            new FrameworkPropertyMetadata((double)0)
          );

        public double BlurRadius
        {
            get { return (double)GetValue(BlurRadiusProperty); }
            set { SetValue(BlurRadiusProperty, value); }
        }
        #endregion

        /// <summary>
        /// Detaches the mouse, load and unload handlers and both click registrations, so the card
        /// stops dragging and stops handling clicks until they are added again.
        /// </summary>
        public void Dispose()
        {
            this.PreviewMouseMove -= CardMouseMove;
            this.MouseLeave -= CardMouseLeave;
            this.PreviewMouseLeftButtonDown -= CardMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp -= CardMouseLeftButtonUp;
            this.Loaded -= Card_Loaded;
            this.Unloaded -= Card_Unloaded;
            NS_CardTools.ClickEventAction.RemoveClickEventAction(this);
            this.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ClearButtonClicked));
        }
        /// <summary>
        /// When true, RemovedFromPanel sends a report that carries m_cardID.
        /// </summary>
        public bool m_fakeCard;

    }
}
