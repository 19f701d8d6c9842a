/*
 * Bindable state for the about page: a title, a statement, a version title and its font size, plus
 * two privacy texts. Each setter stores the new value in its backing field and then calls DoNotify
 * from NotifyBase with the property's name. The value is never compared with the old one, so every
 * assignment reaches DoNotify, even one that repeats the current value.
 */
using PriteRa.Common;

namespace PriteRa.Model
{
    /// <summary>
    /// [关于界面] Model类
    /// </summary>
    public class AboutModel : NotifyBase
    {
        private string titleStr;                                  // 款式
        private string statementStr;                              // 声明
        private string aboutTitleStr;                             // 版本标题
        private double titleFontSize;                             // 版本字号

        private string privacyNoticeStr;     // 隐私声明
        private string privacyProtectStr;    // 本声明覆盖的终端产品及服务
        public string TitleStr
        {
            get => titleStr;
            set
            {
                titleStr = value;
                // The field is written before DoNotify, so anything DoNotify triggers reads the
                // new value.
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
        public string AboutTitleStr
        {
            get => aboutTitleStr;
            set
            {
                aboutTitleStr = value;
                DoNotify(nameof(AboutTitleStr));
            }
        }
        /// <summary>
        /// A double, unlike the string properties, so it can feed a FontSize binding directly.
        /// </summary>
        public double TitleFontSize
        {
            get => titleFontSize;
            set
            {
                titleFontSize = value;
                DoNotify(nameof(TitleFontSize));
            }
        }
        /// <summary>
        /// 隐私声明
        /// </summary>
        public string PrivacyNoticeStr
        {
            get => privacyNoticeStr;
            set
            {
                privacyNoticeStr = value;
                DoNotify(nameof(PrivacyNoticeStr));
            }
        }
        /// <summary>
        /// 本声明覆盖的终端产品及服务
        /// </summary>
        public string PrivacyProtectStr
        {
            get => privacyProtectStr;
            set
            {
                privacyProtectStr = value;
                DoNotify(nameof(PrivacyProtectStr));
            }
        }
    }
}
