/*
 * Holds one device's id, name, type number and icon path for data binding. Every setter stores the
 * value and then calls DoNotify with the property's name, so a bound view refreshes that one
 * field. Setting the same value still raises the notice.
 */
namespace DalleDex.Common
{
    /// <summary>
    /// An online phone or pad. DeviceType 0 is a phone and 1 a pad.
    /// </summary>
    public class DeviceModel : NotifyBase
    {
        private string deviceId;
        private string deviceName;
        private int deviceType;
        private string deviceTypeIcon;

        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; DoNotify("DeviceId"); }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; DoNotify("DeviceName"); }
        }

        public int DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; DoNotify("DeviceType"); }
        }

        public string DeviceTypeIcon
        {
            get { return deviceTypeIcon; }
            set { deviceTypeIcon = value; DoNotify("DeviceTypeIcon"); }
        }
    }
}
