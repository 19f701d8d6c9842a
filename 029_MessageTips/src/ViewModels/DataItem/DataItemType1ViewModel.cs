/*
 * Holds the display fields of one data item row: a title, an icon, a level-typed label with text,
 * a remark, their visibilities and a selection status. Every setter stores the value and raises a
 * change notification named after the property. No property is derived from another, so a caller
 * sets each text and its visibility separately.
 */
using MessageTips.Common;
using System.Windows;

namespace MessageTips.ViewModels.DataItem
{
    public class DataItemType1ViewModel : NotifyBase
    {
        private string name;

        /// <summary>
        /// IconBK and LabelLevel share the TIPS_LEVEL type and start at its zero value until set.
        /// </summary>
        private ConstDefine.TIPS_LEVEL iconBK;

        private string iconPath;

        private ConstDefine.TIPS_LEVEL labelLevel;

        private string labelTxt;

        private string labelRemark;

        /// <summary>
        /// Uses the same ConstDefine.SELECT_STATUS values that
        /// SelectButtonViewModel.SelectStatusChanged turns into checkbox visibility.
        /// </summary>
        private ConstDefine.SELECT_STATUS selectStatus;

        /// <summary>
        /// Both visibilities start as Visible, the enum default, whether or not LabelTxt or
        /// LabelRemark holds text.
        /// </summary>
        private Visibility labelTxtVisibility;

        private Visibility labelRemarkVisibility;

        /// <summary>
        /// 主标题
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                DoNotify("Name");
            }
        }

        /// <summary>
        /// icon类型
        /// </summary>
        public ConstDefine.TIPS_LEVEL IconBK
        {
            get { return iconBK; }
            set
            {
                iconBK = value;
                DoNotify("IconBK");
            }
        }

        /// <summary>
        /// icon名称
        /// GPU_Child.png
        /// </summary>
        public string IconPath
        {
            get { return iconPath; }
            set
            {
                iconPath = value;
                DoNotify("IconPath");
            }
        }

        /// <summary>
        /// 标签类型
        /// </summary>
        public ConstDefine.TIPS_LEVEL LabelLevel
        {
            get { return labelLevel; }
            set
            {
                labelLevel = value;
                DoNotify("LabelLevel");
            }
        }

        /// <summary>
        /// 标签
        /// </summary>
        public string LabelTxt
        {
            get { return labelTxt; }
            set
            {
                labelTxt = value;
                DoNotify("LabelTxt");
            }
        }

        /// <summary>
        /// 右侧标签根据返回参数显示
        /// </summary>
        public Visibility LabelTxtVisibility
        {
            get { return labelTxtVisibility; }
            set
            {
                labelTxtVisibility = value;
                DoNotify("LabelTxtVisibility");
            }
        }

        /// <summary>
        /// 右侧的备注根据返回参数显示
        /// </summary>
        public Visibility LabelRemarkVisibility
        {
            get { return labelRemarkVisibility; }
            set
            {
                labelRemarkVisibility = value;
                DoNotify("LabelRemarkVisibility");
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string LabelRemark
        {
            get { return labelRemark; }
            set
            {
                labelRemark = value;
                DoNotify("LabelRemark");
            }
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        public ConstDefine.SELECT_STATUS SelectStatus
        {
            get { return selectStatus; }
            set
            {
                selectStatus = value;
                DoNotify("SelectStatus");
            }
        }

    }
}
