/*
 * Holds the two strings of the driver error page, a title and an error text. Each is stored and
 * then passed by name to DoNotify from NotifyBase on every set.
 */
using PriteRa.Common;

namespace PriteRa.Model
{
    /// <summary>
    /// [过渡页] Model类
    /// </summary>
    class DriverErrorNotifyModel : NotifyBase
    {
        private string titleStr;                         // 款式名称
        private string errorStr;                         // 存在异常
        public string TitleStr
        {
            get => titleStr;
            set
            {
                titleStr = value;
                DoNotify(nameof(TitleStr));
            }
        }
        public string ErrorStr
        {
            get => errorStr;
            set
            {
                errorStr = value;
                DoNotify(nameof(ErrorStr));
            }
        }
    }
}
