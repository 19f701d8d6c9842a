/*
 * Holds an AboutModel created at construction and, once Init is called, fills its title,
 * statement, about-title, font-size and privacy texts from CommonUtils.
 */
using PriteRa.Common;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    public class AboutViewModel
    {
        public AboutModel Model { get; set; }

        public AboutViewModel()
        {
            this.Model = new AboutModel();
        }

        public void Init()
        {
            this.Model.TitleStr = CommonUtils.TitleStr;
            this.Model.StatementStr = CommonUtils.StatementStr;
            this.Model.AboutTitleStr = CommonUtils.AboutTitleStr;
            // The font size comes from the privacy title setting in CommonUtils, not from an
            // about-specific one.
            Model.TitleFontSize = CommonUtils.PrivacyTitleFontSize;
            this.Model.PrivacyNoticeStr = CommonUtils.PrivacyNoticeStr;
            this.Model.PrivacyProtectStr = CommonUtils.PrivacyProtectStr;
        }

    }

}
