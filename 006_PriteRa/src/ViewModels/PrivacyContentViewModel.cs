/*
 * Holds a privacy model for the view to bind to, and copies its title, statement and title font
 * size from shared settings.
 */
using PriteRa.Common;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    class PrivacyContentViewModel
    {
        public PrivacyModel Model { get; set; }

        public PrivacyContentViewModel()
        {
            Model = new PrivacyModel();
        }

        /// <summary>
        /// Must be called after construction, because the constructor only creates the model.
        /// </summary>
        public void Init()
        {
            this.Model.TitleStr = CommonUtils.TitleStr;
            this.Model.StatementStr = CommonUtils.StatementStr;
            this.Model.TitleFontSize = CommonUtils.PrivacyTitleFontSize;
        }
    }
}
