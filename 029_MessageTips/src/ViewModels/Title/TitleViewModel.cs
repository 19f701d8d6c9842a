/*
 * Backs the title bar of a tip: title text, icon, timestamp description, whether a close control
 * is allowed, and the close image with its visibility and opacity. UpdateContext copies the texts
 * from the Message property, so callers replace Message first and then call it to refresh. The
 * close button starts collapsed and transparent, showing the normal image, and
 * TipsLayoutViewModel.MouseStatusChange switches it on hover. BtnFoldCommand sends a close-button
 * reply for the message given at construction.
 */
using MessageTips.Common;
using MessageTips.Messages;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MessageTips.ViewModels.Title
{
    public class TitleViewModel : NotifyBase
    {
        /// <summary>
        /// These constants are public so other code can build image URIs from the names.
        /// DEFAULT_URL and LEAVE_URL name the same normal image.
        /// </summary>
        public const string BASIC_URL = "pack://application:,,,/MessageTips;component/Resource/Images/";

        public const string DEFAULT_URL = "ic_notification_close_normal.png";
        public const string ENTER_URL = "ic_notification_close_hover.png";
        public const string LEAVE_URL = "ic_notification_close_normal.png";

        /// <summary>
        /// Collapsed when the message asks to hide the close control, Visible otherwise.
        /// </summary>
        private Visibility hideClose;
        public Visibility HideClose
        {
            get
            {
                return hideClose;
            }
            set
            {
                hideClose = value;
                DoNotify("HideClose");
            }
        }
        private string titleTxt;
        public string TitleTxt
        {
            get
            {
                return titleTxt;
            }
            set
            {
                titleTxt = value;
                DoNotify("TitleTxt");
            }
        }

        private string titleIcon;
        public string TitleIcon
        {
            get
            {
                return titleIcon;
            }
            set
            {
                titleIcon = value;
                DoNotify("TitleIcon");
            }
        }

        private string timestampDescription;

        public string TimestampDescription
        {
            get
            {
                return timestampDescription;
            }
            set
            {
                timestampDescription = value;
                DoNotify("TimestampDescription");
            }
        }
        private BitmapImage closeImage;
        public BitmapImage CloseImage
        {
            get
            {
                return closeImage;
            }
            set
            {
                closeImage = value;
                DoNotify("CloseImage");
            }
        }
        private Visibility btnCloseVisibility;
        public Visibility BtnCloseVisibility
        {
            get
            {
                return btnCloseVisibility;
            }
            set
            {
                btnCloseVisibility = value;
                DoNotify("BtnCloseVisibility");
            }
        }
        private double btnCloseOpacity;
        public double BtnCloseOpacity
        {
            get
            {
                return btnCloseOpacity;
            }
            set
            {
                btnCloseOpacity = value;
                DoNotify("BtnCloseOpacity");
            }
        }
        public Message Message { get; set; }
        public CommandBase BtnFoldCommand { get; set; }

        public TitleViewModel(Message msg)
        {
            Message = msg;
            // Message is set first because UpdateContext reads every value from it.
            UpdateContext();
            BtnCloseVisibility = Visibility.Collapsed;
            CloseImage = new BitmapImage(new Uri($"pack://application:,,,/MessageTips;component/Resource/Images/{DEFAULT_URL}"));
            BtnCloseOpacity = 0;

            BtnFoldCommand = new CommandBase(
                (p) =>
                {
                    // The command captures the constructor's msg, not the Message property. It
                    // therefore keeps replying with the original message's Guid even after Message
                    // is replaced.
                    if (msg == null)
                    {
                        return;
                    }

                    //点击关闭事件
                    MessageVM.GetInstance().SetUIReply(msg.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN, "");
                }, (p) =>
                {
                    // The command can always execute.
                    return true;
                });
        }

        public void UpdateContext()
        {
            TitleTxt = Message.TitleTxt;
            TitleIcon = Message.TitleIcon;
            TimestampDescription = Message.TimestampDescription;
            // The mapping is inverted: HideClose true collapses the close control, and false shows
            // it.
            HideClose = Message.HideClose ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }


    }
}
