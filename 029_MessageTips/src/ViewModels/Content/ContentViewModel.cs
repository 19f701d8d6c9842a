/*
 * Builds the single content card for a tip. The constructor picks a view by message type and keeps
 * the update callback that view hands back through its out parameter. UpdateContext later pushes
 * each new message through that callback. The result flag tells the caller whether the type was
 * recognized. For any other type the list stays empty and no callback is stored.
 */
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.UIControl.Content.CommonContent;
using MessageTips.UIControl.Content.PopupContent;
using MessageTips.UIControl.Content.ProgressContent;
using MessageTips.ViewModels.Content.ProgressContent;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace MessageTips.ViewModels.Content
{
    public class ContentViewModel : NotifyBase
    {

        private ObservableCollection<UserControl> contentList;
        public ObservableCollection<UserControl> ContentList
        {
            get
            {
                return contentList;
            }
            set
            {
                contentList = value;
                DoNotify("ContentList");
            }
        }
        /// <summary>
        /// Filled by the chosen view's constructor. It stays null for an unknown type, which is why
        /// UpdateContext invokes it with a null-conditional call.
        /// </summary>
        private Action<Message> UpdateContentAction;
        public ContentViewModel(Message tips, out bool result)
        {
            result = true;
            ContentList = new ObservableCollection<UserControl>();
            UserControl userControl = null;
            switch (tips.Type)
            {
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_COMMON:
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_DROPLIST:
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_LIST:
                    userControl = new PopupContentView(tips, out UpdateContentAction);
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_PROCESS:
                    userControl = new ProgressContentView(tips, out UpdateContentAction);
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_PICTURE:
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_CHAT:
                    userControl = new CommonContentView(tips, out UpdateContentAction);
                    break;
                default:
                    result = false;
                    break;
            }
            if (userControl != null)
            {
                ContentList.Add(userControl);
            }
        }

        public void UpdateContext(Message tips, Action action)
        {
            UpdateContentAction?.Invoke(tips);
            // The caller's action runs after the content has been refreshed, and it still runs
            // when no callback was stored.
            action?.Invoke();
        }
    }
}
