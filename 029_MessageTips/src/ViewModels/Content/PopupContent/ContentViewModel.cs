/*
 * Holds the bindable layout and text state for the body text of a popup tip. The constructor
 * stores the fold callback, the message and the view, then resets every layout property to its
 * default through InitData. It then decides how the body is shown. A hyperlink message removes the
 * text binding on the view's txtContent, so Content no longer drives that text block; plain
 * content is copied into Content instead. In both cases the body becomes visible, and with neither
 * it stays collapsed. Clicks on the fold control go through the supplied callback and are reported
 * to MessageVM as a fold-button reply.
 */
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.UIControl.Content.PopupContent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MessageTips.ViewModels.Content.PopupContent
{
    public class ContentViewModel : NotifyBase
    {
        private Dock contentDock;
        public Dock ContentDock
        {
            get
            {
                return contentDock;
            }
            set
            {
                contentDock = value;
                DoNotify("ContentDock");
            }
        }

        private TextWrapping contentTextWrapping;
        public TextWrapping ContentTextWrapping
        {
            get
            {
                return contentTextWrapping;
            }
            set
            {
                contentTextWrapping = value;
                DoNotify("ContentTextWrapping");
            }
        }

        private double contentMaxWidth;
        public double ContentMaxWidth
        {
            get
            {
                return contentMaxWidth;
            }
            set
            {
                contentMaxWidth = value;
                DoNotify("ContentMaxWidth");
            }
        }

        private double contentHeight;
        public double ContentHeight
        {
            get
            {
                return contentHeight;
            }
            set
            {
                contentHeight = value;
                DoNotify("ContentHeight");
            }
        }

        private const string BASIC_URL = "pack://application:,,,/MessageTips;component/Resource/Images/";
        private const string DEFAULT_URL = BASIC_URL + "ic_Public_arrow_expend_grey.png";

        private Visibility contentVisibility;
        public Visibility ContentVisibility
        {
            get
            {
                return contentVisibility;
            }
            set
            {
                contentVisibility = value;
                DoNotify("ContentVisibility");
            }
        }
        /// <summary>
        /// Starts as an empty string and stays empty unless the message carries plain content
        /// without a hyperlink.
        /// </summary>
        private string content = string.Empty;
        public string Content
        {
            get { return content; }
            set { content = value; DoNotify("Content"); }
        }
        private Visibility contentBtnFoldVisibility;
        public Visibility ContentBtnFoldVisibility
        {
            get { return contentBtnFoldVisibility; }
            set { contentBtnFoldVisibility = value; DoNotify("ContentBtnFoldVisibility"); }
        }
        private BitmapImage rectangleImageSource;
        public BitmapImage RectangleImageSource
        {
            get
            {
                return rectangleImageSource;
            }
            set
            {
                rectangleImageSource = value;
                DoNotify("RectangleImageSource");
            }
        }
        /// <summary>
        /// The view passed to the constructor, whose txtContent element loses its text binding when
        /// the message has a hyperlink.
        /// </summary>
        public ContentView ContentView { get; set; }

        private Func<bool> foldUiAction;
        private Message message;

        private FontWeight contentFontWeight;
        public FontWeight ContentFontWeight
        {
            get
            {
                return contentFontWeight;
            }
            set
            {
                contentFontWeight = value;
                DoNotify("ContentFontWeight");
            }
        }

        private SolidColorBrush contentForeGround;
        public SolidColorBrush ContentForeGround
        {
            get
            {
                return contentForeGround;
            }
            set
            {
                contentForeGround = value;
                DoNotify("ContentForeGround");
            }
        }

        public ContentViewModel(Message tips, ContentView contentView, Func<bool> foldUiAction)
        {
            this.foldUiAction = foldUiAction;
            message = tips;
            ContentView = contentView;
            // InitData runs first so the branches below can override its collapsed default for
            // ContentVisibility.
            InitData();

            // A hyperlink takes precedence: when both HyperlinkContent and Content are set,
            // Content is never copied.
            if (!string.IsNullOrEmpty(tips.HyperlinkContent))
            {
                //设置了超链接后 就不要再绑定content了
                BindingOperations.ClearBinding(contentView.txtContent, TextBlock.TextProperty);
                ContentVisibility = Visibility.Visible;
            }
            else if (!string.IsNullOrEmpty(tips.Content))
            {
                Content = tips.Content;
                ContentVisibility = Visibility.Visible;
            }
        }

        private void InitData()
        {
            // The arrow starts as the expand image and the fold button collapsed, the same
            // starting state the title view model uses.
            RectangleImageSource = new BitmapImage(new Uri(DEFAULT_URL));
            ContentTextWrapping = TextWrapping.Wrap;
            ContentBtnFoldVisibility = Visibility.Collapsed;
            ContentVisibility = Visibility.Collapsed;
            ContentDock = Dock.Left;
            // double.MaxValue for both width and height puts no practical limit on the text area.
            ContentMaxWidth = double.MaxValue;
            ContentHeight = double.MaxValue;
        }

        /// <summary>
        /// 鼠标左键抬起事件
        /// </summary>
        public void MouseLeftButtonUp()
        {
            // A null callback gives a null bool?, so the method returns without a reply. Otherwise
            // true goes out as "1" and false as "0".
            var flag = foldUiAction?.Invoke();
            if (!flag.HasValue)
            {
                return;
            }
            MessageVM.GetInstance().SetUIReply(message.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_FOLD_BTN, flag.Value == true ? "1" : "0");
        }
    }
}
