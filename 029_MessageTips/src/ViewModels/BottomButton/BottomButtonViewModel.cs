/*
 * Builds, sizes and runs the row of up to three bottom buttons for a tip message. The constructor
 * creates one ButtonView for each non-empty button text, in first, second, third order. It then
 * queues InitButton and CalculateMaxWidth on the dispatcher. InitButton maps each list position to
 * its text slot, labels the button and starts the countdown on position 0, and CalculateMaxWidth
 * caps every button's width by message type. A button with drop-list options opens a popup of
 * items; other clicks, item clicks and a countdown reaching zero report back through
 * MessageVM.GetInstance().SetUIReply with the message Guid.
 */
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.UIControl.BottomButton;
using MessageTips.UIControl.Content;
using MessageTips.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using UIControl.Common;
using static UIControl.Common.LogTools;
using UIcontrol = MessageTips.UIControl.BottomButton;
using CommonTools = MessageTips.Common.CommonTools;

namespace MessageTips.ViewModels.BottomButton
{
    public class BottomButtonViewModel : NotifyBase
    {
        //存对应的内容(三个按钮左右边距加右侧46个像素)
        private const Int32 AVAILABLE_WIDTH = 280;
        /// <summary>
        /// Height passed when measuring button text; with any button text, BottmBtnHeight is 36 +
        /// 16 - 4 = 48.
        /// </summary>
        private const Int32 MAX_BOTTOM_BUTTON_HEIGHT = 36;
        /// <summary>
        /// Offsets applied to the drop-list popup when a button with options is clicked.
        /// </summary>
        private const Int32 DROPLIST_VERTICAL_OFFSET = -4;
        private const Int32 DROPLIST_HORIZONTAL_OFFSET = -10;
        /// <summary>
        /// Used as BottmBtnHeight when all three texts are empty, and added with
        /// NO_BUTTON_MARGIN_LEFT to the width budget in AverageDivideMaxWidth;
        /// NO_BUTTON_MARGIN_LEFT is also the top and bottom of every button margin.
        /// </summary>
        private const Int32 NO_BUTTON_MARGIN_BOTTOM = 16;
        private const Int32 NO_BUTTON_MARGIN_LEFT = 8;
        /// <summary>
        /// Height passed when measuring the countdown text.
        /// </summary>
        private const Int32 COUNT_DOWN_HEIGHT = 22;
        /// <summary>
        /// Times 3 it gives the -12 left margin of the leftmost button; it is also added to the
        /// countdown width before that width is shared among the buttons.
        /// </summary>
        private const Int32 MARGIN_COUNT_DOWN = 4;
        /// <summary>
        /// Countdown tick in milliseconds, and the amount subtracted from message.CloseDelay on
        /// each tick.
        /// </summary>
        private const Int32 INTERVAL = 1000;
        /// <summary>
        /// Width reserved per button before the rest of AVAILABLE_WIDTH is shared; drop-list
        /// messages reserve 10 more per button.
        /// </summary>
        private const Int32 MARGIN_BOTTOM_BUTTON = 40;
        private const Int32 MARGIN_BOTTOM_DROP_BUTTON = 10;
        /// <summary>
        /// Size in bytes of the buffer that receives the translated countdown, room for 512 UTF-16
        /// characters.
        /// </summary>
        private const Int32 TRANSLATED_TEXT_MAX_LENGTH = 1024;

        /// <summary>
        /// 下拉框选项对应的数据集
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DropListItemView> dropLists;

        /// <summary>
        /// Holds one ButtonView per non-empty button text and is filled only in the constructor;
        /// later updates relabel these views and never add or remove any.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ButtonView> buttonList;

        /// <summary>
        /// IsOpen, the two offsets, PlacementTarget and Placement are set together by a drop-list
        /// button's command to open the popup below that button.
        /// </summary>
        private bool isOpen;

        private double verticalOffset;

        private double horizontalOffset;

        /// <summary>
        /// Bottom area height: 16 when there is no button text and 48 otherwise.
        /// </summary>
        private double bottmBtnHeight;

        private UIElement placementTarget;

        private PlacementMode placement;

        /// <summary>
        /// At most one timer is held here; SetCloseDelay stops and closes the previous one before
        /// creating another.
        /// </summary>
        private System.Timers.Timer autoCloseTimer;

        /// <summary>
        /// Every method reads this message, and the timer lowers its CloseDelay in place, so sizing
        /// done later sees the remaining time.
        /// </summary>
        private Message message;

        private TipsLayoutViewModel tipsLayoutViewModel;

        /// <summary>
        /// Countdown resource text, loaded once in the constructor before the queued InitButton can
        /// need it in SetCloseDelay.
        /// </summary>
        private string countDownDesc = string.Empty;

        /// <summary>
        /// Looked up by SetItemTypeViewModel when a button is clicked in checkbox-list mode, and
        /// kept across clicks.
        /// </summary>
        private Content.PopupContent.ItemType2ViewModel itemType2ViewModel;

        /// <summary>
        /// 选项是否展开
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                DoNotify("IsOpen");
            }
        }

        /// <summary>
        /// 竖直偏移量
        /// </summary>
        public double VerticalOffset
        {
            get
            {
                return verticalOffset;
            }
            set
            {
                verticalOffset = value;
                DoNotify("VerticalOffset");
            }
        }

        /// <summary>
        /// 横着偏移量
        /// </summary>
        public double HorizontalOffset
        {
            get
            {
                return horizontalOffset;
            }
            set
            {
                horizontalOffset = value;
                DoNotify("HorizontalOffset");
            }
        }

        /// <summary>
        /// 参照目标
        /// </summary>
        public UIElement PlacementTarget
        {
            get
            {
                return placementTarget;
            }
            set
            {
                placementTarget = value;
                DoNotify("PlacementTarget");
            }
        }

        /// <summary>
        /// 选项位置
        /// </summary>
        public PlacementMode Placement
        {
            get { return placement; }
            set
            {
                placement = value;
                DoNotify("Placement");
            }
        }

        /// <summary>
        /// 下拉框选项对应的数据集
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DropListItemView> DropLists
        {
            get { return dropLists; }
            set
            {
                dropLists = value;
                DoNotify("DropLists");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ButtonView> ButtonList
        {
            get => buttonList;
            set
            {
                buttonList = value;
                DoNotify("ButtonList");
            }
        }

        public double BottmBtnHeight
        {
            get => bottmBtnHeight;
            set
            {
                bottmBtnHeight = value;
                DoNotify("BottmBtnHeight");
            }
        }

        /// <summary>
        /// Order matters here. UpdateContext with update false only stores the message and sets
        /// BottmBtnHeight. The texts are upper-cased before the buttons are created, and the
        /// countdown text is loaded before the queued InitButton runs.
        /// </summary>
        public BottomButtonViewModel(Message tips, TipsLayoutViewModel tipsLayout)
        {
            tipsLayoutViewModel = tipsLayout;
            ButtonList = new ObservableCollection<ButtonView>();
            UpdateContext(tips, update: false);
            message = tips;

            //根据语言设置按钮英文大写
            ReSetBtnText();
            countDownDesc = UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_COUNT_DOWN")?.ToString();
            SetButtonInit(message.FirstBtnText);
            SetButtonInit(message.SecondBtnText);
            SetButtonInit(message.ThirdBtnText);
            // BeginInvoke queues the labelling and width measurement on the application
            // dispatcher, so they run after the constructor has returned.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //非Delegate线程，内部调用Delegate线程初始化Button控件
                InitButton();
                // With no button text ButtonList is empty, and the width methods, which index
                // ButtonList[0], are skipped.
                if (ButtonList.Count > 0)
                {
                    CalculateMaxWidth();
                }
            }));
        }

        /// <summary>
        /// Upper-cases the three button texts with the rules of the message language. A null button
        /// text stays null.
        /// </summary>
        private void ReSetBtnText()
        {
            var cultureInfo = new System.Globalization.CultureInfo(DllMessageView.messageLanguage);
            if (cultureInfo == null)
            {
                LOGGER_ERROR("cultureInfo is null");
                return;
            }
            message.FirstBtnText = message.FirstBtnText?.ToUpper(cultureInfo);
            message.SecondBtnText = message.SecondBtnText?.ToUpper(cultureInfo);
            message.ThirdBtnText = message.ThirdBtnText?.ToUpper(cultureInfo);
        }

        /// <summary>
        /// Walks from the layout to the checkbox list: the first ContentView in CardList, its
        /// ContentViewModel, the first entry of ContentList, and, when that is a PopupContentView,
        /// the first ItemType2View among its PopupContents, whose DataContext becomes
        /// itemType2ViewModel. Each early return leaves the field as it was.
        /// </summary>
        private void SetItemTypeViewModel(TipsLayoutViewModel tipsLayout)
        {
            if (tipsLayout == null || tipsLayout.CardList == null)
                return;
            var contentView = tipsLayout.CardList.FirstOrDefault(p => p is ContentView) as ContentView;
            var contentVM = contentView.DataContext as Content.ContentViewModel;
            if (contentVM == null)
                return;
            if (contentVM.ContentList == null || contentVM.ContentList.Count < 1)
                return;
            var popupContent = contentVM.ContentList.ElementAt(0);
            if (popupContent == null)
                return;
            if (popupContent is UIControl.Content.PopupContent.PopupContentView)
            {
                var popupContentView = popupContent.DataContext as Content.PopupContent.PopupContentViewModel;
                if (popupContentView == null)
                    return;
                var itemTypeView = popupContentView.PopupContents.FirstOrDefault(p => p is UIControl.Content.PopupContent.ItemType2View) as UIControl.Content.PopupContent.ItemType2View;
                itemType2ViewModel = itemTypeView?.DataContext as Content.PopupContent.ItemType2ViewModel;
            }
        }
        /// <summary>
        /// Adds a ButtonView for a non-empty text and wires its command; a null or empty text adds
        /// nothing, which keeps ButtonList positions in step with GetSlotIndex. Text and options
        /// are filled in later by InitButton, and the command reads data.ButtonTag only at click
        /// time.
        /// </summary>
        private void SetButtonInit(string btnText)
        {
            if (String.IsNullOrEmpty(btnText))
            {
                return;
            }
            ButtonViewModel data = new ButtonViewModel();
            ButtonView button = new ButtonView();
            button.DataContext = data;
            data.ButtonCommand = new CommandBase(new Action<object>((object p) =>
            {
                LOGGER_DEBUG("BottomButtonViewModel=>SetButtonInit is enter");
                // A click whose parameter is null or empty does nothing.
                if (!String.IsNullOrEmpty(p?.ToString()))
                {
                    // When options exist, a fresh DropLists is built on each click, so items from
                    // an earlier click are dropped.
                    if (data.ButtonTag?.Count > 0)
                    {
                        LOGGER_DEBUG(String.Format("BottomButtonViewModel=>data.Count=[{0}]", data.ButtonTag.Count));
                        DropLists = new ObservableCollection<DropListItemView>();

                        foreach (var item in data.ButtonTag)
                        {
                            DropListItemView droplistItem;
                            if (!String.IsNullOrEmpty(item))
                            {
                                droplistItem = new DropListItemView();
                                droplistItem.DataContext = new DropListItemViewModel()
                                {
                                    Text = item
                                };
                                // Tag joins the parameter and the option's index, e.g. parameter
                                // "firstBtn" with options ["A", "B"] gives "firstBtn_0" and
                                // "firstBtn_1". IndexOf returns the first match, so repeated
                                // options share an index, and skipped empty options still count
                                // toward later indexes.
                                droplistItem.Tag = $"{p?.ToString()}_{data.ButtonTag.IndexOf(item)}";
                                droplistItem.MouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
                                {
                                    MessageVM.GetInstance().SetUIReply(message.Guid,
                                        ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_DROPLIST_BTN, droplistItem.Tag.ToString());
                                };
                                DropLists.Add(droplistItem);
                            }
                        }
                        // Opens the popup anchored below the clicked button, shifted by -4
                        // vertically and -10 horizontally.
                        IsOpen = true;
                        VerticalOffset = DROPLIST_VERTICAL_OFFSET;
                        HorizontalOffset = DROPLIST_HORIZONTAL_OFFSET;
                        PlacementTarget = button;
                        Placement = PlacementMode.Bottom;
                    }
                    else
                    {
                        LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.IsCheckboxListEnabled= [{0}]", message.IsCheckboxListEnabled));
                        var param = string.Empty;
                        // In checkbox-list mode the reply carries GetCheckParam from the checkbox
                        // view model instead of the parameter; if that view model cannot be found,
                        // an empty string is sent.
                        if (message.IsCheckboxListEnabled)
                        {
                            SetItemTypeViewModel(tipsLayoutViewModel);
                            if (itemType2ViewModel != null)
                            {
                                LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.itemType2ViewModel= [{0}]", itemType2ViewModel != null));
                                param = itemType2ViewModel.GetCheckParam();
                            }
                        }
                        else
                            param = p?.ToString();
                        LOGGER_DEBUG("BottomButtonViewModel=>message.param= [" + param + "]");
                        MessageVM.GetInstance().SetUIReply(message.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_POPUP_BTN, param);
                    }
                }
            }), new Func<object, bool>((p) => true));
            // Buttons are appended in call order: first, second, third text.
            ButtonList.Add(button);
        }

        /// <summary>
        /// Stores the new message. With update true it also upper-cases the texts, relabels the
        /// existing buttons at once and queues the width measurement. A position with no matching
        /// text in the new message gets slot -1, keeping its old label with an empty name.
        /// </summary>
        public void UpdateContext(Message tips, bool update = true)
        {
            message = tips;
            if (update)
            {
                ReSetBtnText();
                InitButton();
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ButtonList.Count > 0)
                    {
                        CalculateMaxWidth();
                    }
                }));
            }

            // Null texts concatenate as empty, so the sum is empty only when all three texts are
            // null or empty.
            var allBtnText = tips.FirstBtnText + tips.SecondBtnText + tips.ThirdBtnText;
            var isEmpty = String.IsNullOrEmpty(allBtnText);
            BottmBtnHeight = isEmpty ? NO_BUTTON_MARGIN_BOTTOM : MAX_BOTTOM_BUTTON_HEIGHT + NO_BUTTON_MARGIN_BOTTOM - 4;
            LOGGER_DEBUG("UpdateContext = " + tips.FirstBtnText + " = " + tips.SecondBtnText + " = " + tips.ThirdBtnText);
        }

        /// <summary>
        /// Each button gets the slot of the matching non-empty text, skipping empty texts. Only
        /// position 0 gets the countdown and the negative left margin.
        /// </summary>
        private void InitButton()
        {
            for (int i = 0; i < ButtonList.Count; i++)
            {
                ButtonView btn = ButtonList[i];
                ButtonViewModel model = btn.DataContext as ButtonViewModel;
                String name = String.Empty;
                // Example: texts "", "OK", "NO" map position 0 to slot 1 and position 1 to slot 2.
                int slot = GetSlotIndex(i);
                switch (slot)
                {
                    case 0:
                        model.ButtonText = message.FirstBtnText;
                        // ButtonTag is set to the message's option list itself, and the command
                        // checks its Count at click time.
                        model.ButtonTag = message.DropListOption;
                        model.ButtonImageVisibility = message.DropListOption.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                        name = "firstBtn";
                        // Thickness runs left, top, right, bottom: -12 on the left and 8 on the
                        // top and bottom.
                        btn.Margin = new Thickness(-MARGIN_COUNT_DOWN * 3, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
                        SetCloseDelay(model);
                        break;
                    case 1:
                        model.ButtonText = message.SecondBtnText;
                        model.ButtonTag = message.SecondDropListOption;
                        model.ButtonImageVisibility = message.SecondDropListOption.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                        name = "secondBtn";
                        btn.Margin = new Thickness(NO_BUTTON_MARGIN_LEFT, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
                        break;
                    case 2:
                        model.ButtonText = message.ThirdBtnText;
                        model.ButtonTag = message.ThirdDropListOption;
                        model.ButtonImageVisibility = message.ThirdDropListOption.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                        name = "thirdBtn";
                        btn.Margin = new Thickness(NO_BUTTON_MARGIN_LEFT, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
                        break;
                    default:
                        break;
                }
                model.ButtonName = name;
                // For slots 1 and 2 at position 0, this replaces the 8-unit left margin that their
                // switch case set.
                if (i == 0 && slot != 0)
                {
                    btn.Margin = new Thickness(-MARGIN_COUNT_DOWN * 3, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
                    SetCloseDelay(model);
                }
            }
        }

        /// <summary>
        /// Returns the slot holding the position-th non-empty text, or -1 when there are fewer
        /// non-empty texts. The &amp;&amp; skips the decrement for empty texts, so only non-empty
        /// ones use up a position. Example: texts "", "OK", "NO" with position 1: slot 1 sees 1,
        /// fails and lowers it to 0, then slot 2 sees 0 and returns 2.
        /// </summary>
        private int GetSlotIndex(int position)
        {
            var texts = new[] { message.FirstBtnText, message.SecondBtnText, message.ThirdBtnText };
            for (int slot = 0; slot < texts.Length; slot++)
            {
                if (!String.IsNullOrEmpty(texts[slot]) && position-- == 0)
                {
                    return slot;
                }
            }
            return -1;
        }

        /// <summary>
        /// Shows the countdown only when CloseDelay is positive and AutoClose is false; otherwise
        /// the button keeps the hidden countdown its constructor set.
        /// </summary>
        private void SetCloseDelay(ButtonViewModel data)
        {
            if (message.CloseDelay > 0 && !message.AutoClose)
            {
                data.CountDownVisibility = Visibility.Visible;
                var timeSpan = TimeSpan.FromMilliseconds(message.CloseDelay);
                var tempTime = timeSpan.TotalSeconds;
                // Milliseconds become whole seconds rounded half away from zero, e.g. 2500 ms is
                // 2.5 s and shows 3.
                var totalSeconds = (int)Math.Round(tempTime, MidpointRounding.AwayFromZero);
                data.CountDownText = GetTranslatedCountdownText(countDownDesc, totalSeconds);

                // A later relabel can call this again, so the old timer is stopped first and only
                // the newest one counts down.
                autoCloseTimer?.Stop();
                autoCloseTimer?.Close();
                autoCloseTimer = new System.Timers.Timer(INTERVAL); //实例化Timer类，设置间隔时间为1000毫秒（1秒）; 
                // Trace from 2500 ms: ticks leave 1500 (shows 2), then 500 (shows 1), then 0. At 0
                // the timer stops and the close reply is sent with an empty parameter, about three
                // seconds after the start.
                autoCloseTimer.Elapsed += new System.Timers.ElapsedEventHandler(delegate (object sender, System.Timers.ElapsedEventArgs e)
                {
                    // Clamps at 0, so a remainder shorter than one tick ends the countdown on the
                    // next tick.
                    message.CloseDelay = message.CloseDelay > INTERVAL ? message.CloseDelay - INTERVAL : 0;
                    if (message.CloseDelay <= 0)
                    {
                        autoCloseTimer?.Stop();
                        autoCloseTimer?.Close();
                        MessageVM.GetInstance().SetUIReply(message.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN, "");
                    }
                    else
                    {
                        timeSpan = TimeSpan.FromMilliseconds(message.CloseDelay);
                        var remainingTime = timeSpan.TotalSeconds;
                        var remainingSeconds = (int)Math.Round(remainingTime, MidpointRounding.AwayFromZero);
                        data.CountDownText = GetTranslatedCountdownText(countDownDesc, remainingSeconds);
                    }
                }
              );//到达时间的时候执行事件; 
                autoCloseTimer.Start();//启动定时器; 
            }
        }

        /// <summary>
        /// get translated countdown text/倒计时的文本
        /// </summary>
        /// <param name="rawString"></param>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private string GetTranslatedCountdownText(string rawString, Int32 seconds)
        {
            var arguments = new int[] { seconds };
            var byteTargetStr = new byte[TRANSLATED_TEXT_MAX_LENGTH];
            var strTranslated = string.Empty;
            // The helper formats the resource text with the seconds for the message language into
            // byteTargetStr; on false an empty string is returned, and the button shows that.
            bool bBack = CommonTools.GetMultiVarStrForDotnet(rawString, arguments, arguments.Length, DllMessageView.messageLanguage, byteTargetStr, TRANSLATED_TEXT_MAX_LENGTH);
            if (!bBack)
            {
                LOGGER_ERROR("GetTranslatedCountdownText GetMultiVarStrForDotnet returns false");
                return strTranslated;
            }
            // Encoding.Unicode reads the buffer as UTF-16 little-endian, and the text is cut at
            // the first null character, dropping the unused zero bytes.
            strTranslated = Encoding.Unicode.GetString(byteTargetStr);
            strTranslated = strTranslated.Substring(0, strTranslated.IndexOf('\0'));
            // ToUpper without a culture uses the current culture, unlike the button texts, which
            // use the message language.
            return strTranslated.ToUpper();
        }

        /// <summary>
        /// Chooses the width rule by message type. Common tips reserve 40 per button and count the
        /// countdown only when one is shown, drop-list tips reserve 50 and list tips 40. Picture,
        /// process and chat tips use the plain per-button cap, and any other type leaves widths
        /// unchanged.
        /// </summary>
        public void CalculateMaxWidth()
        {
            switch (message.Type)
            {
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_COMMON:
                    {
                        AverageDivideMaxWidth(MARGIN_BOTTOM_BUTTON, message.CloseDelay > 0 && !message.AutoClose);
                    }
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_DROPLIST:
                    {
                        AverageDivideMaxWidth(MARGIN_BOTTOM_BUTTON + MARGIN_BOTTOM_DROP_BUTTON);
                    }
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_LIST:
                    {
                        AverageDivideMaxWidth(MARGIN_BOTTOM_BUTTON);
                    }
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_PICTURE:
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_PROCESS:
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_CHAT:
                    {
                        CalculateBottomButtonMaxWidth(MARGIN_BOTTOM_BUTTON);
                    }
                    break;
            }
        }

        /// <summary>
        /// Caps each button at the smaller of its measured text width and an equal share.
        /// extraMinus is a double, so the share keeps fractions: three buttons give (280 - 120) / 3
        /// = 53.33, two give 100 and one gives 240.
        /// </summary>
        private void CalculateBottomButtonMaxWidth(double extraMinus)
        {
            int count = GetCount();
            if (count == 0)
            {
                return;
            }
            //剩余总宽度在除以按钮个数为每个按钮去除剩余宽值后的值
            var remainingWidth = (AVAILABLE_WIDTH - extraMinus * count) / count;
            // ButtonList indexes are positions, not slots: ButtonList[1] is the second shown
            // button, whichever text it holds.
            var firstBtn = ButtonList[0];
            var firstModel = firstBtn.DataContext as ButtonViewModel;
            ButtonView secondModelBtn = null;
            ButtonViewModel secondModel = null;
            ButtonView thirdBtn = null;
            ButtonViewModel thirdModel = null;
            if (ButtonList.Count > 1)
            {
                secondModelBtn = ButtonList[1];
                secondModel = secondModelBtn.DataContext as ButtonViewModel;
            }
            if (ButtonList.Count > 2)
            {
                thirdBtn = ButtonList[2];
                thirdModel = thirdBtn.DataContext as ButtonViewModel;
            }

            // The -12 left margin goes to position 1 when the first text is empty and to position
            // 2 when the second text is empty, each checked on its own.
            if (String.IsNullOrEmpty(message.FirstBtnText) && secondModel != null)
            {
                secondModel.ButtonMargin = new Thickness(-MARGIN_COUNT_DOWN * 3, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
            }
            if (String.IsNullOrEmpty(message.SecondBtnText) && thirdModel != null)
            {
                thirdModel.ButtonMargin = new Thickness(-MARGIN_COUNT_DOWN * 3, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
            }

            //计算每个按钮的最宽的值
            //与剩余宽度比较，获取控件的Width
            var firstBtnTxtWidth = UICommonTools.GetNormalStringWidth(firstModel.ButtonText, firstBtn.textBlock, MAX_BOTTOM_BUTTON_HEIGHT);
            // Width and MaxWidth both take the capped value, so the button cannot grow past it.
            firstModel.Width = Math.Min(firstBtnTxtWidth.Width, remainingWidth);
            firstModel.MaxWidth = firstModel.Width;
            if (secondModel != null)
            {
                var secondTxtWidth = UICommonTools.GetNormalStringWidth(secondModel.ButtonText, secondModelBtn?.textBlock, MAX_BOTTOM_BUTTON_HEIGHT);
                secondModel.Width = Math.Min(secondTxtWidth.Width, remainingWidth);
                secondModel.MaxWidth = secondModel.Width;
            }
            if (thirdModel != null)
            {
                var thirdTxtWidth = UICommonTools.GetNormalStringWidth(thirdModel.ButtonText, thirdBtn?.textBlock, MAX_BOTTOM_BUTTON_HEIGHT);
                thirdModel.Width = Math.Min(thirdTxtWidth.Width, remainingWidth);
                thirdModel.MaxWidth = thirdModel.Width;
            }
        }

        /// <summary>
        /// Shares the integer budget 280 - extraMinus × count + 24 by integer division. With 40
        /// reserved, three buttons get 184 / 3 = 61 each, two get 224 / 2 = 112 and one gets 264;
        /// drop-list tips with three buttons get 154 / 3 = 51.
        /// </summary>
        private void AverageDivideMaxWidth(int extraMinus, bool isCountDown = false)
        {
            int count = GetCount();
            LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.GetCount= [{0}]", count));
            if (count == 0)
            {
                return;
            }
            //计算每个按钮应具有的最宽的值
            var totalMaxWidth = AVAILABLE_WIDTH - extraMinus * count + NO_BUTTON_MARGIN_BOTTOM + NO_BUTTON_MARGIN_LEFT;
            LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.totalMaxWidth= [{0}]", totalMaxWidth));
            var dividedMaxWidth = totalMaxWidth / count;  //每个按钮应具有的最宽值
            LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.dividedMaxWidth= [{0}]", dividedMaxWidth));

            double countDownWidth = 0;
            var firstBtn = ButtonList[0];
            var firstModel = firstBtn.DataContext as ButtonViewModel;
            ButtonView secondModelBtn = null;
            ButtonViewModel secondModel = null;
            ButtonView thirdBtn = null;
            ButtonViewModel thirdModel = null;
            if (ButtonList.Count > 1)
            {
                secondModelBtn = ButtonList[1];
                secondModel = secondModelBtn.DataContext as ButtonViewModel;
            }
            if (ButtonList.Count > 2)
            {
                thirdBtn = ButtonList[2];
                thirdModel = thirdBtn.DataContext as ButtonViewModel;
            }
            //如果显示剩余时间，则优先第一个按钮
            if (isCountDown)
            {
                // The text is rebuilt from the current CloseDelay, which the timer may already
                // have lowered.
                var timeSpan = TimeSpan.FromMilliseconds(message.CloseDelay);
                var tempTime = timeSpan.TotalSeconds;
                var totalSeconds = (int)Math.Round(tempTime, MidpointRounding.AwayFromZero);
                firstModel.CountDownText = GetTranslatedCountdownText(countDownDesc, totalSeconds);
                var firstCountDownWidth = UICommonTools.GetNormalStringWidth(firstModel.CountDownText, firstBtn.txtCountdown, COUNT_DOWN_HEIGHT);
                if (firstCountDownWidth != null)
                {
                    // The countdown width plus 4 is spread over the buttons, e.g. a 40-wide
                    // countdown with three buttons takes 44 / 3 = 14.67 from each share.
                    countDownWidth = (firstCountDownWidth.Width + MARGIN_COUNT_DOWN) / count;
                    firstModel.Width = firstCountDownWidth.Width;
                }
            }
            // Position 1 gets the -12 margin when the first text is empty, and position 2 gets it
            // only when the second text is empty as well.
            if (String.IsNullOrEmpty(message.FirstBtnText) && secondModel != null)
            {
                secondModel.ButtonMargin = new Thickness(-MARGIN_COUNT_DOWN * 3, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
                if (String.IsNullOrEmpty(message.SecondBtnText) && thirdModel != null)
                {
                    thirdModel.ButtonMargin = new Thickness(-MARGIN_COUNT_DOWN * 3, NO_BUTTON_MARGIN_LEFT, 0, NO_BUTTON_MARGIN_LEFT);
                }
            }
            //计算每个按钮真正的宽
            var firstText = UICommonTools.GetNormalStringWidth(firstModel.ButtonText, firstBtn?.textBlock, MAX_BOTTOM_BUTTON_HEIGHT);
            LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.firstText= [{0}]", firstText.Width));
            FormattedText secondText = null;
            FormattedText thirdText = null;
            if (secondModel != null)
            {
                secondText = UICommonTools.GetNormalStringWidth(secondModel.ButtonText, secondModelBtn.textBlock, MAX_BOTTOM_BUTTON_HEIGHT);
                LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.secondText= [{0}]", secondText.Width));
            }
            if (thirdModel != null)
            {
                thirdText = UICommonTools.GetNormalStringWidth(thirdModel.ButtonText, thirdBtn.textBlock, MAX_BOTTOM_BUTTON_HEIGHT);
                LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.thirdText= [{0}]", thirdText.Width));
            }

            //计算每个按钮实际的最大宽值
            double realMaxWidth = dividedMaxWidth;
            // This addition uses nullable doubles. With fewer than three buttons secondText or
            // thirdText is null, so the sum is null and the comparison below is false, and
            // realMaxWidth stays at the even share.
            var allTextWidth = firstText.Width + secondText?.Width + thirdText?.Width;
            //如果剩余的提示文本长度小于0时，则按照总长度平分
            if (allTextWidth > totalMaxWidth)
            {
                // The countdown share comes off the cap only when the texts overflow the budget,
                // e.g. 61 - 14.67 = 46.33 for three buttons.
                realMaxWidth = dividedMaxWidth - countDownWidth;
            }


            firstModel.Width = firstText.Width;
            // A cap of zero or less counts as no cap, so this rule never gives a button a zero or
            // negative width.
            firstModel.Width = Math.Min(firstText.Width, realMaxWidth > 0 ? realMaxWidth : Double.MaxValue);
            firstModel.MaxWidth = firstModel.Width;
            LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.firstModel= [{0}]", firstModel.MaxWidth));
            if (secondModel != null)
            {
                secondModel.Width = Math.Min(secondText.Width, realMaxWidth > 0 ? realMaxWidth : Double.MaxValue);
                secondModel.MaxWidth = secondModel.Width;
                LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.secondModel= [{0}]", secondModel.MaxWidth));
            }
            if (thirdModel != null)
            {
                thirdModel.Width = Math.Min(thirdText.Width, realMaxWidth > 0 ? realMaxWidth : Double.MaxValue);
                thirdModel.MaxWidth = thirdModel.Width;
                LOGGER_DEBUG(String.Format("BottomButtonViewModel=>message.thirdModel= [{0}]", thirdModel.MaxWidth));
            }
        }

        /// <summary>
        /// Counts the non-empty texts, 0 to 3; it equals ButtonList.Count while the message keeps
        /// the same empty texts the buttons were built from.
        /// </summary>
        private int GetCount()
        {
            int count = 0;
            if (!String.IsNullOrEmpty(message.FirstBtnText))
            {
                count++;
            }
            if (!String.IsNullOrEmpty(message.SecondBtnText))
            {
                count++;
            }
            if (!String.IsNullOrEmpty(message.ThirdBtnText))
            {
                count++;
            }
            return count;
        }
    }
}
