/*
 * Assembles a tip window from three cards (title, content and bottom buttons), each built from the
 * same message. It routes later updates and mouse changes to the view models behind those cards.
 * The content card reports through result whether the message type could be shown. Updates find
 * each card by type and reach its view model through DataContext. The close command sends a
 * close-button reply for the message to MessageVM.
 */
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.UIControl.BottomButton;
using MessageTips.UIControl.Content;
using MessageTips.UIControl.Title;
using MessageTips.ViewModels.BottomButton;
using MessageTips.ViewModels.Content;
using MessageTips.ViewModels.Title;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MessageTips.ViewModels
{
    public class TipsLayoutViewModel : NotifyBase
    {
        private ObservableCollection<UserControl> cardList;
        public ObservableCollection<UserControl> CardList
        {
            get
            {
                return cardList;
            }
            set
            {
                cardList = value;
                DoNotify("CardList");
            }
        }
        private double layoutHeight;
        public double LayoutHeight
        {
            get
            {
                return layoutHeight;
            }
            set
            {
                layoutHeight = value;
                DoNotify("LayoutHeight");
            }
        }
        public CommandBase CloseCommand { get; set; }
        public TipsLayoutViewModel(Message msg, out bool result)
        {
            Message = msg;
            // Later lookups search the cards by type, not by position, so the order here does not
            // affect them.
            CardList = new ObservableCollection<UserControl>()
            {
                new TitleView(Message),
                new ContentView(Message,out result),
                new BottomButtonView(Message,this),
            };
            CloseCommand = new CommandBase(
                (p) => {
                    //点击关闭事件
                    MessageVM.GetInstance().SetUIReply(Message.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN, "");
                }, (p) => { return true; });
        }

        private Message Message;
        public void UpdateContext(Message tips, Action action)
        {
            // The ContentViewModel found here is the one in MessageTips.ViewModels.Content, whose
            // UpdateContext feeds the message to the type-specific content callback.
            TitleView titleView = CardList.FirstOrDefault(p => p is TitleView) as TitleView;
            TitleViewModel titleViewModel = titleView.DataContext as TitleViewModel;
            ContentView contentView = CardList.FirstOrDefault(p => p is ContentView) as ContentView;
            ContentViewModel contentViewModel = contentView.DataContext as ContentViewModel;
            BottomButtonView bottomButtonView = CardList.FirstOrDefault(p => p is BottomButtonView) as BottomButtonView;
            BottomButtonViewModel bottomButtonViewModel = bottomButtonView.DataContext as BottomButtonViewModel;

            // The title model reads from its Message property, so it must receive the new message
            // before its UpdateContext is called.
            titleViewModel.Message = tips;
            titleViewModel?.UpdateContext();
            contentViewModel?.UpdateContext(tips, action);
            // The caller's action runs inside the content update, so it runs before the bottom
            // buttons are refreshed.
            bottomButtonViewModel?.UpdateContext(tips, true);
        }

        public void MouseStatusChange(string url)
        {
            TitleView titleView = CardList.FirstOrDefault(p => p is TitleView) as TitleView;
            if (titleView?.DataContext is TitleViewModel titleViewModel)
            {
                titleViewModel.CloseImage = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/MessageTips;component/Resource/Images/{url}"));
                // Only the hover image name shows the close button at full opacity. Any other
                // name, such as the normal image, collapses it with zero opacity.
                titleViewModel.BtnCloseVisibility = url == "ic_notification_close_hover.png" ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                titleViewModel.BtnCloseOpacity = url == "ic_notification_close_hover.png" ? 1 : 0;
            }
        }


        public void UpdateTimeDesc()
        {
            TitleView titleView = CardList.FirstOrDefault(p => p is TitleView) as TitleView;

            // Delegates to the title view and does nothing when the layout has no title card.
            titleView?.UpdateContext();
        }
    }
}
