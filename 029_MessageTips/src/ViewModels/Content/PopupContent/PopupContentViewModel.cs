/*
 * Builds the popup notification body from four child views (title, content, total text, item list)
 * and switches it between two layouts. Each layout's height is the sum of fixed pixel constants
 * and the measured size of the content text. InitUI fills the child view models from a message;
 * SetFoldStatus flips the layout flag, applies FoldUI or UnFoldUI, and animates the grid height
 * from the last height stored for the other layout to the new one. The title and content views
 * receive callbacks that call SetFoldStatus with a 0.3 second transition. The update callback
 * handed out by the constructor re-runs InitUI and always ends in the FoldUI layout without
 * animation.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.UIControl.Content.PopupContent;

namespace MessageTips.ViewModels.Content.PopupContent
{
  /// <summary>
  /// 弹窗部件ViewModel
  /// </summary>
  public class PopupContentViewModel : NotifyBase
  {
    /// <summary>
    /// These heights are summed in device-independent pixels to give the grid height for each
    /// layout.
    /// </summary>
    private const int CONTENT_SINGLE_HEIGHT = 24;
    private const int CONTENT_MARGIN_TOP = 4;
    private const int ITEM_TYPE2_HEIGHT = 28; //最大容器28
    private const int LIST_MARGIN_TOP = 4;
    private const int NO_BUTTON_MARGIN_BOTTOM = 16;
    private const int TXTCONTENT_ELLIPSIS_WIDTH = 252;
    private const int TXTCONTENT_SINGLE_HEIGHT = 18;
    /// <summary>
    /// This is 2 × 18 and the maximum below is 3 × 18; measured text taller than 36 is treated as
    /// more than two lines.
    /// </summary>
    private const int TXTCONTENT_TWO_LINES_HEIGHT = 36;
    private const int AVAILABLE_WIDTH = 280;
    private const int TXTCONTENT_MAX_HEIGHT = 54;
    private const int CHECKBOX_CONTAINER_HEIGHT = 32;
    /// <summary>
    /// Seconds used for click-driven transitions; the update path passes 0, so the height changes
    /// without a visible transition.
    /// </summary>
    private const double CONTENT_FOLD_TIME = 0.3;
    /// <summary>
    /// Exponent of the PowerEase used in FoldAnimation.
    /// </summary>
    private const double TIPS_POWER = 3.0;

    /// <summary>
    /// Pack URI prefix into the MessageTips assembly's resources; the image constants below append
    /// file names to it.
    /// </summary>
    private const string BASIC_URL = "pack://application:,,,/MessageTips;component/Resource/Images/";
    private const string EXPAND = BASIC_URL + "ic_Public_arrow_expend_grey.png";
    private const string FOLD = BASIC_URL + "ic_Public_arrow_pack up_grey.png";
    private const string CLOSE_HOVER = BASIC_URL + "ic_notification_close_hover.png";
    private const string CLOSE_NORMAL = BASIC_URL + "ic_notification_close_normal.png";

    /// <summary>
    /// 弹窗部件的集合
    /// </summary>
    private ObservableCollection<UserControl> popupContents;

    /// <summary>
    /// 弹出提示的内容区
    /// </summary>
    private FormattedText txtContentFormattedText;

    /// <summary>
    /// 弹窗部件的集合
    /// </summary>
    public ObservableCollection<UserControl> PopupContents
    {
      get
      {
        return this.popupContents;
      }

      set
      {
        this.popupContents = value;
        DoNotify("PopupContents");
      }
    }

    /// <summary>
    /// 当前是否展开标志
    /// </summary>
    private bool foldTag = true;

    /// <summary>
    /// 当前指令PopupContentView
    /// </summary>
    private PopupContentView popupContentView;

    /// <summary>
    /// 当前通知结构体
    /// </summary>
    private Message message;

    /// <summary>
    /// 当前折叠时窗口高度
    /// </summary>
    private double foldHeight;

    /// <summary>
    /// 当前展开时窗口高度
    /// </summary>
    private double unFoldHeight;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="tips">当前要处理的指令</param>
    /// <param name="contentView">当前指令PopupContentView</param>
    /// <param name="action">更新显示内容的处理</param>
    public PopupContentViewModel(Message tips, PopupContentView contentView, out Action<Message> action)
    {
      message = tips;
      popupContentView = contentView;
      // This value is overwritten by UpdateContext below, which always leaves foldTag true.
      this.foldTag = (tips.FoldStatus == ConstDefine.FOLD_STATUS.FOLD_STATUS_FOLD);
      this.PopupContents = new ObservableCollection<UserControl>();
      // Handing out UpdateContext lets the owner push a newer message into the same child views
      // without rebuilding them.
      action = UpdateContext;
      //标题区
      this.PopupContents.Add(
        new ContentTitleView(tips,
          () => {
            // The header and content callbacks both toggle the layout with the 0.3 second
            // transition and return the new flag to the child view.
            return SetFoldStatus(CONTENT_FOLD_TIME);
          }
        )
      );
      //内容区
      this.PopupContents.Add(
        new ContentView(
          tips,
          () => {
            return SetFoldStatus(CONTENT_FOLD_TIME);
          }
        )
      );
      //总文字区
      this.PopupContents.Add(new TotalTextView(tips));
      //项目2列表区
      this.PopupContents.Add(new ItemType2View(tips));
      // This runs only after all four views are added, because InitUI and the layout methods find
      // each child by type and cast the result without a null check.
      UpdateContext(tips);
    }

    /// <summary>
    /// 更新显示内容
    /// </summary>
    /// <param name="tips">当前要处理的指令</param>
    private void UpdateContext(Message tips)
    {
      message = tips;
      InitUI(tips);
      // Setting false before SetFoldStatus toggles it means every update ends with foldTag true,
      // which applies the FoldUI layout with zero duration.
      this.foldTag = false;
      SetFoldStatus();
    }

    /// <summary>
    /// 设置弹出框展开折叠状态
    /// </summary>
    /// <param name="time">当前不进行过渡</param>
    public bool SetFoldStatus(double time = 0)
    {
      // The flag is toggled first, so a call made while it is true applies UnFoldUI, and a call
      // made while it is false applies FoldUI.
      this.foldTag = !this.foldTag;
      double height = 0;
      // A title row adds 24 pixels. Without a title, the content's own fold button is shown only
      // when the measured text exceeds 36 pixels. With a title, that button's visibility is left
      // unchanged.
      if (!string.IsNullOrEmpty(message.ContentTitle)) {
        height += CONTENT_SINGLE_HEIGHT;
      } else {
        ContentViewModel contentView = (PopupContents.FirstOrDefault(p => p is ContentView) as ContentView).DataContext as ContentViewModel;
        if (txtContentFormattedText?.Height > TXTCONTENT_TWO_LINES_HEIGHT)
        {
          contentView.ContentBtnFoldVisibility = System.Windows.Visibility.Visible;
        }
        else
        {
          contentView.ContentBtnFoldVisibility = System.Windows.Visibility.Collapsed;
        }
      }
      if (this.foldTag == false) {
        height += UnFoldUI();
        // Each computed height is stored so that the next switch to the other layout can start its
        // animation from it.
        this.unFoldHeight = height;
      } else {
        height += FoldUI();
        this.foldHeight = height;
      }
      // The animation starts from the height last stored for the opposite layout; on the first
      // call that field is still 0 and the duration is 0. Example with no title, 50-pixel text and
      // three items: UnFoldUI gives 28 + 32 = 60, and FoldUI gives 58 + 24 + 84 = 166, plus 16
      // when all three button texts are set.
      FoldAnimation(height, this.foldTag ? this.unFoldHeight : this.foldHeight, time);
      return this.foldTag;
    }

    /// <summary>
    /// 展开状态的各个区域的显示设定
    /// </summary>
    /// <returns>展开状态的各个区域加和的高度</returns>
    private double UnFoldUI()
    {
      double height = 0;
      //标题区
      ContentTitleViewModel contentTitleView = (PopupContents.FirstOrDefault(p => p is ContentTitleView) as ContentTitleView).DataContext as ContentTitleViewModel;
      //内容区
      ContentViewModel contentView= (PopupContents.FirstOrDefault(p => p is ContentView) as ContentView).DataContext as ContentViewModel;
      //总文字区
      TotalTextViewModel totalTextView = (PopupContents.FirstOrDefault(p => p is TotalTextView) as TotalTextView).DataContext as TotalTextViewModel;
      //项目2区
      ItemType2ViewModel itemType2View = (PopupContents.FirstOrDefault(p => p is ItemType2View) as ItemType2View).DataContext as ItemType2ViewModel;


      //展开状态设置展开图片
      contentTitleView.BtnFoldFillImage = new BitmapImage(new System.Uri(EXPAND));
      contentView.RectangleImageSource = new BitmapImage(new System.Uri(EXPAND));
      //富文本框的显示区设定
      if (txtContentFormattedText?.Height > 0) {
        height += CONTENT_MARGIN_TOP + CONTENT_SINGLE_HEIGHT;
      }
      //该tips存在有ItemType2List时
      if (itemType2View.ItemType2List.Count > 0) {
        height += CHECKBOX_CONTAINER_HEIGHT;
      }
      //设定为不允许换行
      contentView.ContentTextWrapping = System.Windows.TextWrapping.NoWrap;
      // When a total text exists it replaces the item list in this layout; FoldUI reverses both
      // visibilities.
      if (!string.IsNullOrEmpty(message?.TotalText)) {
        //存在总花费时,不再收起和展开时并回原地
        totalTextView.TotalTextPanelVisibility = System.Windows.Visibility.Visible;
        itemType2View.ItemTypeVisibility = System.Windows.Visibility.Collapsed;
      }
      // Long text is cut to one 18-pixel line, 252 pixels wide, docked left beside the fold
      // button.
      if (contentView.ContentBtnFoldVisibility == System.Windows.Visibility.Visible) {
        contentView.ContentMaxWidth = TXTCONTENT_ELLIPSIS_WIDTH;
        contentView.ContentHeight = TXTCONTENT_SINGLE_HEIGHT;
        contentView.ContentDock = Dock.Left;
      }
      // With a title the top margin is taken back out: title, text and items give 24 + (28 + 32 −
      // 4) = 80.
      if (!string.IsNullOrEmpty(message.ContentTitle)) {
        height -= CONTENT_MARGIN_TOP;
      }
      return height;
    }

    /// <summary>
    ///  折叠状态的各个区域的显示设定
    /// </summary>
    /// <returns>折叠状态的各个区域加和的高度</returns>
    private double FoldUI()
    {
      double height = 0;
      //标题区
      ContentTitleViewModel contentTitleView = (PopupContents.FirstOrDefault(p => p is ContentTitleView) as ContentTitleView).DataContext as ContentTitleViewModel;
      //内容区
      ContentViewModel contentView = (PopupContents.FirstOrDefault(p => p is ContentView) as ContentView).DataContext as ContentViewModel;
      //总文字区
      TotalTextViewModel totalTextView = (PopupContents.FirstOrDefault(p => p is TotalTextView) as TotalTextView).DataContext as TotalTextViewModel;
      //项目2区
      ItemType2ViewModel itemType2View = (PopupContents.FirstOrDefault(p => p is ItemType2View) as ItemType2View).DataContext as ItemType2ViewModel;

      //折叠状态设置折叠图片
      contentTitleView.BtnFoldFillImage = new BitmapImage(new System.Uri(FOLD));
      contentView.RectangleImageSource = new BitmapImage(new System.Uri(FOLD));
      if (txtContentFormattedText?.Height > 0) {
        // Wrapping is set directly on the text control here, while UnFoldUI turns it off through
        // the view model property.
        contentView.ContentView.txtContent.TextWrapping = System.Windows.TextWrapping.Wrap;
        //最大不可超过TXTCONTENT_TWO_LINES_HEIGHT
        if (txtContentFormattedText.Height > TXTCONTENT_TWO_LINES_HEIGHT) {
          height += TXTCONTENT_TWO_LINES_HEIGHT + CONTENT_MARGIN_TOP + TXTCONTENT_SINGLE_HEIGHT;
          contentView.ContentMaxWidth = AVAILABLE_WIDTH;
          contentView.ContentHeight = TXTCONTENT_MAX_HEIGHT;
        } else {
          height += txtContentFormattedText.Height + CONTENT_MARGIN_TOP;
          contentView.ContentHeight = txtContentFormattedText.Height;
        }
      }
      // A visible content fold button needs its own 24-pixel row, docked above the text.
      if (contentView.ContentBtnFoldVisibility == System.Windows.Visibility.Visible) {
        height += CONTENT_SINGLE_HEIGHT;
        contentView.ContentDock = Dock.Top;
      }
      if (itemType2View.ItemType2List.Count > 0) {
        // Each item gets a 28-pixel row, so three items add 84.
        height += itemType2View.ItemType2List.Count * ITEM_TYPE2_HEIGHT;
      }
      // The 16-pixel bottom margin is added only when all three button texts are non-empty.
      if (CheckBottomButtonShow()) {
        height += NO_BUTTON_MARGIN_BOTTOM;
      }
      totalTextView.TotalTextPanelVisibility = System.Windows.Visibility.Collapsed;
      itemType2View.ItemTypeVisibility = System.Windows.Visibility.Visible;
      return height;
    }

    #region unit

    /// <summary>
    /// 底部是否有按钮
    /// </summary>
    private bool CheckBottomButtonShow()
    {
      return !string.IsNullOrEmpty(message.FirstBtnText) && !string.IsNullOrEmpty(message.SecondBtnText) && !string.IsNullOrEmpty(message.ThirdBtnText);
    }

    #endregion

    /// <summary>
    /// 初始化UI的显示
    /// </summary>
    private void InitUI(Message tips)
    {
      //标题区
      ContentTitleViewModel contentTitleView = (PopupContents.FirstOrDefault(p => p is ContentTitleView) as ContentTitleView).DataContext as ContentTitleViewModel;
      //内容区
      ContentViewModel contentView = (PopupContents.FirstOrDefault(p => p is ContentView) as ContentView).DataContext as ContentViewModel;
      //总文字区
      TotalTextViewModel totalTextView = (PopupContents.FirstOrDefault(p => p is TotalTextView) as TotalTextView).DataContext as TotalTextViewModel;
      //项目2区
      ItemType2ViewModel itemType2View = (PopupContents.FirstOrDefault(p => p is ItemType2View) as ItemType2View).DataContext as ItemType2ViewModel;

      //多tips场合下,没有title时,如果是主通知则业务不需要显示title,如果不是主通知不显示标题会很突兀显示文字
      if (string.IsNullOrEmpty(tips.ContentTitle)) {
        // Without a title, the content is drawn bold in black at alpha 230.
        contentView.ContentFontWeight = System.Windows.FontWeights.Bold;
        contentView.ContentForeGround = new SolidColorBrush(System.Windows.Media.Color.FromArgb(230, 0, 0, 0));
      }

      //设置超链接的显示方式，覆盖Content的【\n】处理
      //带超链接时，Content无视
      if (!string.IsNullOrEmpty(tips.HyperlinkContent)) {
        // The click handler replies with the message Guid and the clicked hyperlink's Tag, then
        // marks the event handled. The call also measures the laid-out text into
        // txtContentFormattedText.
        MessageTips.Common.UICommonTools.SetHTMLLanguage(contentView.ContentView.txtContent, tips.HyperlinkContent, (sender, e) => {
          MessageVM.GetInstance().SetUIReply(tips.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CONTENT_LINK, (sender as System.Windows.Documents.Hyperlink).Tag.ToString());
          e.Handled = true;
        }, contentView.ContentView.txtContent.Width, out txtContentFormattedText);
        contentView.ContentVisibility = Visibility.Visible;
      }
      // When both texts are empty, txtContentFormattedText keeps whatever was measured for an
      // earlier message.
      if (!string.IsNullOrEmpty(tips.Content) || !string.IsNullOrEmpty(tips.HyperlinkContent)) {
        contentView.Content = tips.Content;
        // With HyperlinkContent, Content is ignored and txtContentFormattedText keeps the size
        // measured for the hyperlink text above.
        if (!string.IsNullOrEmpty(tips.HyperlinkContent)) {
          contentView.Content = tips.HyperlinkContent;
        } else {
          // Plain text is measured against the text control's width, and this size drives the fold
          // buttons and the content row heights.
          this.txtContentFormattedText = UICommonTools.GetNormalStringSize(contentView.Content, contentView.ContentView.txtContent, contentView.ContentView.txtContent.Width);
        }
        contentView.ContentVisibility = Visibility.Visible;
      }

      // The item list is refreshed first because the checks below depend on its count.
      itemType2View.ItemType2Update(tips);
      // The header fold button appears when the text runs over two lines or there is more than one
      // item.
      contentTitleView.BtnFoldVisibility = 
        ((txtContentFormattedText?.Height > TXTCONTENT_TWO_LINES_HEIGHT) || (itemType2View.ItemType2List.Count > 1)) ?
        Visibility.Visible : Visibility.Collapsed;
      // 项目2为1个或没有总文字时，不显示总文字
      if (itemType2View.ItemType2List.Count == 1 || string.IsNullOrEmpty(tips.TotalText)) {
        totalTextView.TotalTextPanelVisibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// 向下展开收起动画
    /// </summary>
    /// <param name="toValue">目标值</param>
    /// <param name="fromHeight">开始值</param>
    private void FoldAnimation(double toValue, double fromHeight, double time = 0)
    {
      // A time of 0 gives a zero duration, so the grid jumps straight to the target height.
      DoubleAnimation animation = new DoubleAnimation()
      {
        From = fromHeight,
        To = toValue,
        EasingFunction = new PowerEase() { Power = TIPS_POWER, EasingMode = EasingMode.EaseOut },
        Duration = System.TimeSpan.FromSeconds(time)
      };
      // BeginAnimation replaces any running height animation on the grid and holds the end value
      // after it completes.
      this.popupContentView.gridContent.BeginAnimation(FrameworkElement.HeightProperty, animation);
    }
  }
}
