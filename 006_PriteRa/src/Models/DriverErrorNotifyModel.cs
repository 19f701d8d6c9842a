/*
 * Holds the bindable title and warning text for a driver error dialog; both setters store the
 * value and pass the property's own name to DoNotify on every assignment.
 */
using PriteRa.Common;

namespace PriteRa.Models
{
    class DriverErrorNotifyModel: NotifyBase
    {
        //弹框页title内容
        private string titleStr;
        //告警内容
        private string errorStr;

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
        public string ErrorStr
        {
            get => errorStr;
            set
            {
                errorStr = value;
                DoNotify("ErrorStr");
            }
        }
        #endregion
    }
}
