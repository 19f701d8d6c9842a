/*
 * Backs the title strip of a popup content area. It shows the content title when the message has
 * one and holds the fold button's visibility and arrow image. A click is delegated to the fold
 * callback supplied by the creator. The callback's boolean result is forwarded to MessageVM as a
 * fold-button reply. The fold button starts collapsed with the expand arrow, and this class never
 * changes either after construction.
 */
using MessageTips.Common;
using MessageTips.Messages;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MessageTips.ViewModels.Content.PopupContent
{
    public class ContentTitleViewModel : NotifyBase
    {
        private const string BASIC_URL = "pack://application:,,,/MessageTips;component/Resource/Images/";

        private const string DEFAULT_PATH = BASIC_URL + "ic_Public_arrow_expend_grey.png";

        private const string EXPAND = BASIC_URL + "ic_Public_arrow_expend_grey.png";

        private const string FOLD = BASIC_URL + "ic_Public_arrow_pack up_grey.png";

        private const string CLOSE_HOVER = "pack://application:,,,/MessageTips;component/Resource/Images//ic_notification_close_hover.png";

        private const string CLOSE_NORMAL = "pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_normal.png";
        private string contentTitle;

        public string ContentTitle
        {
            get
            {
                return contentTitle;
            }
            set
            {
                contentTitle = value;
                DoNotify("ContentTitle");
            }
        }

        private Visibility btnFoldVisibility;
        public Visibility BtnFoldVisibility
        {
            get
            {
                return btnFoldVisibility;
            }
            set
            {
                btnFoldVisibility = value;
                DoNotify("BtnFoldVisibility");
            }
        }

        private Visibility contentTitleVisibility;
        public Visibility ContentTitleVisibility
        {
            get
            {
                return contentTitleVisibility;
            }
            set
            {
                contentTitleVisibility = value;
                DoNotify("ContentTitleVisibility");
            }
        }

        private BitmapImage btnFoldFillImage;
        public BitmapImage BtnFoldFillImage
        {
            get
            {
                return btnFoldFillImage;
            }
            set
            {
                btnFoldFillImage = value;
                DoNotify("BtnFoldFillImage");
            }
        }

        /// <summary>
        /// Supplied by the creator and may be null. When it is null, a click sends no reply at all.
        /// </summary>
        private Func<bool> foldUiAction;
        private Message Message;

        public ContentTitleViewModel(Message tips, Func<bool> foldUiAction)
        {
            Message = tips;
            this.foldUiAction = foldUiAction;
            ContentTitle = tips.ContentTitle;
            // Visibility is derived from the property just set, so a null or empty title collapses
            // the title text.
            ContentTitleVisibility = string.IsNullOrEmpty(ContentTitle) ? Visibility.Collapsed : Visibility.Visible;
            BtnFoldVisibility = Visibility.Collapsed;
            BtnFoldFillImage = new BitmapImage(new Uri(DEFAULT_PATH));

        }

        public void MouseLeftButtonUp()
        {
            // The null-conditional call yields a bool?, so a missing callback gives null rather
            // than false. In that case the method returns before any reply is sent.
            var flag = foldUiAction?.Invoke();
            if (!flag.HasValue)
            {
                return;
            }
            // A true result from the callback is sent as "1" and false as "0".
            MessageVM.GetInstance().SetUIReply(Message.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_FOLD_BTN, flag.Value == true ? "1" : "0");
        }
    }
}
