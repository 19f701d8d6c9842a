/*
 * Builds a DriverErrorNotifyModel at construction and fills its title and error text from
 * CommonUtils when Init is called.
 */
using PriteRa.Common;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    class DriverErrorNotifyViewModel
    {
        public DriverErrorNotifyModel Model { get; set; }
        public DriverErrorNotifyViewModel()
        {
            this.Model = new DriverErrorNotifyModel();
        }
        public void Init()
        {
            this.Model.TitleStr = CommonUtils.TitleStr;
            this.Model.ErrorStr = CommonUtils.ErrorStr;
        }
    }
}
