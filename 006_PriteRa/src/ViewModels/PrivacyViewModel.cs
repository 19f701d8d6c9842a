/*
 * Copies the consent texts and the title font size from CommonUtils statics into the model; the
 * model gets whatever those statics hold when Init runs.
 */
using PriteRa.Common;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    /// <summary>
    /// 隐私授权界面ViewModel
    /// </summary>
    class PrivacyViewModel
    {
        public PrivacyModel Model { get; set; }

        public PrivacyViewModel()
        {
            Model = new PrivacyModel();
        }

        public void Init()
        {
            this.Model.TitleStr = CommonUtils.TitleStr;
            this.Model.StatementStr = CommonUtils.StatementStr;
            this.Model.PrivacyContentStr = CommonUtils.PrivacyContentStr;
            this.Model.TitleFontSize = CommonUtils.PrivacyTitleFontSize;
        }
    }
}
