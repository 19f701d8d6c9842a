/*
 * Drives a checkbox look through two visibility flags, one for the checked background and one for
 * the unchecked. SelectStatusChanged sets them so that at most one of the two is visible.
 */
using MessageTips.Common;
using System.Windows;

namespace MessageTips.ViewModels.BottomButton
{
    public class SelectButtonViewModel : NotifyBase
    {

        private Visibility selectFalseVibility;

        private Visibility selectTrueVibility;

        /// <summary>
        /// 复选框背景未选中
        /// </summary>
        public Visibility SelectFalseVibility
        {
            get { return selectFalseVibility; }
            set
            {
                selectFalseVibility = value;
                DoNotify("SelectFalseVibility");
            }
        }

        /// <summary>
        /// 复选框背景选中
        /// </summary>
        public Visibility SelectTrueVibility
        {
            get { return selectTrueVibility; }
            set
            {
                selectTrueVibility = value;
                DoNotify("SelectTrueVibility");
            }
        }

        /// <summary>
        /// 选中状态改变
        /// </summary>
        /// <param name="selectStatus"></param>
        public void SelectStatusChanged(ConstDefine.SELECT_STATUS selectStatus)
        {
            // Both flags are hidden first, so NONE and any unlisted status leave neither
            // background shown. Before the first call both start as Visible, the enum default.
            SelectFalseVibility = Visibility.Collapsed;
            SelectTrueVibility = Visibility.Collapsed;
            switch (selectStatus)
            {
                case ConstDefine.SELECT_STATUS.SELECT_STATUS_TRUE:
                    SelectTrueVibility = Visibility.Visible;
                    break;
                case ConstDefine.SELECT_STATUS.SELECT_STATUS_FALSE:
                    SelectFalseVibility = Visibility.Visible;
                    break;
                case ConstDefine.SELECT_STATUS.SELECT_STATUS_NONE:
                    break;
                default:
                    break;
            }
         
        }

    }
}
