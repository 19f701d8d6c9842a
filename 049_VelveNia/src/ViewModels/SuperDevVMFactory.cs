/*
 * Maps a discovered device's type to its card view model: phones, pads and TVs each get their own
 * subclass, while any other type or a null device yields null. A created view model is bound to
 * the device with SetModel and then initialised.
 */
using HwMdcClientW;

namespace VelveNia.ViewModels
{
    internal class SuperDevVMFactory
    {
        public static SuperDevVM Create(MdcDeviceW dev)
        {
            SuperDevVM devVM = null;
            if (dev == null)
            {
                return devVM;
            }
            DeviceTypeW deviceType = dev.GetDevBaseInfo().GetDevType();
            switch (deviceType)
            {
                // 手机类型
                case DeviceTypeW.DEVICE_TYPE_PHONE:
                    devVM = new PhoneDevVM();
                    break;

                // 平板类型
                case DeviceTypeW.DEVICE_TYPE_PAD:
                    devVM = new PadDevVM();
                    break;

                // 电视
                case DeviceTypeW.DEVICE_TYPE_TV:
                    devVM = new TVDevVM();
                    break;

                default:
                    Logger.Warn("Not support type " + deviceType, "Create");
                    break;
            }
            // SetModel runs before Init, so Init already sees the device data.
            if (devVM != null)
            {
                devVM.SetModel(dev);
                devVM.Init();
            }
            return devVM;
        }
    }
}
