/*
 * Holds the text and title font size shown by the About window as bindable state. Each of the six
 * properties keeps its value in a private field. Its setter stores the new value and then passes
 * the property's own name to DoNotify from NotifyBase. Setters notify on every assignment, even
 * when the value is unchanged, and they do no checks, so null strings are stored as given.
 */
using PriteRa.Common;

namespace PriteRa.Models
{
    public class AboutModel : NotifyBase
    {
        //About Window页title内容
        private string titleStr;

        //  声明内容
        private string statementStr;

        // 声明标题
        private string aboutTitleStr;

        // 标题字号
        private double titleFontSize;

        // 声明
        private string privacyNoticeStr;

        // version of privacy upgrade
        private string privacyProtectStr;

        #region 界面UI变量
        /// <summary>
        /// Each DoNotify literal equals its property's name, so keep the two in step when renaming
        /// a property.
        /// </summary>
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

        public string AboutTitleStr
        {
            get => aboutTitleStr;
            set
            {
                aboutTitleStr = value;
                DoNotify("AboutTitleStr");
            }
        }

        public double TitleFontSize
        {
            get => titleFontSize;
            set
            {
                titleFontSize = value;
                DoNotify("TitleFontSize");
            }
        }

        public string PrivacyNoticeStr
        {
            get => privacyNoticeStr;
            set
            {
                privacyNoticeStr = value;
                DoNotify("PrivacyNoticeStr");
            }
        }

        public string PrivacyProtectStr
        {
            get => privacyProtectStr;
            set
            {
                privacyProtectStr = value;
                DoNotify("PrivacyProtectStr");
            }
        }

        #endregion
    }
}
