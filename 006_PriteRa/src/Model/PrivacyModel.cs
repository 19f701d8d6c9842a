/*
 * Bindable state for the privacy statement page: a title, a statement, the statement document's
 * text and the page's Visibility. Each setter stores the value and then calls DoNotify with the
 * property name, with no check for an unchanged value.
 */
using PriteRa.Common;
using System.Windows;

namespace PriteRa.Model
{
    /// <summary>
    /// [隐私声明] Model类
    /// </summary>
    class PrivacyModel : NotifyBase
    {
        private string titleStr;      // 款式名称
        private string statementStr;  // 声明
        private string privacyContentStr;        // 隐私声明的文档内容
        private Visibility visibleStatus;        // 是否显示改界面
        public string TitleStr
        {
            get => titleStr;
            set
            {
                titleStr = value;
                DoNotify(nameof(TitleStr));
            }
        }
        public string StatementStr
        {
            get => statementStr;
            set
            {
                statementStr = value;
                DoNotify(nameof(StatementStr));
            }
        }
        public string PrivacyContentStr
        {
            get => privacyContentStr;
            set
            {
                privacyContentStr = value;
                DoNotify(nameof(PrivacyContentStr));
            }
        }
        /// <summary>
        /// A Visibility rather than a bool, so it can bind to an element's Visibility without a
        /// converter.
        /// </summary>
        public Visibility VisibleStatus
        {
            get => visibleStatus;
            set
            {
                visibleStatus = value;
                DoNotify(nameof(VisibleStatus));
            }
        }
    }
}
