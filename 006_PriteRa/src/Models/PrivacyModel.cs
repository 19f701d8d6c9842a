/*
 * Holds the bindable text, visibility and title font size of the terms-and-policy dialog; each
 * setter stores its value and passes the property name to DoNotify on every assignment, without
 * validating it.
 */
using PriteRa.Common;
using System.Security.Cryptography;
using System.Windows;

namespace PriteRa.Models
{
    class PrivacyModel: NotifyBase
    {
        //条款政策弹框页title内容
        private string titleStr;

        //条款政策弹框页statement内容
        private string statementStr;

        //版本内容
        private string privacyContentStr;

        // 可见状态
        private Visibility visibleStatus;

        private double titleFontSize;

        #region 界面UI变量
        public string TitleStr
        {
            get => titleStr;
            set
            {
                titleStr = value;
                DoNotify("TitleStr");
            }
        }

        public string StatementStr
        {
            get => statementStr;
            set
            {
                statementStr = value;
                DoNotify("StatementStr");
            }
        }

        public string PrivacyContentStr
        {
            get => privacyContentStr;
            set
            {
                privacyContentStr = value;
                DoNotify("PrivacyContentStr");
            }
        }

        /// <summary>
        /// visibleStatus has no initializer, so it starts as Visibility.Visible, the enum's zero
        /// value, until it is set.
        /// </summary>
        public Visibility VisibleStatus
        {
            get => visibleStatus;
            set
            {
                visibleStatus = value;
                DoNotify("VisibleStatus");
            }
        }

        /// <summary>
        /// Starts at 0 until assigned; no range is enforced on the size.
        /// </summary>
        public double TitleFontSize
        {
            get => titleFontSize;
            set
            {
                titleFontSize = value;
                DoNotify("TitleFontSize");
            }
        }
        #endregion
    }
}
