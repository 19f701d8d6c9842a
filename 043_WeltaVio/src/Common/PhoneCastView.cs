/*
 * Phone cast view with the long-range input device feature and the "Phone" settings key. Init adds
 * no items, so MenuButtonShow is false and SetDevName does nothing.
 */
using WeltaVio.Common;
using HwMdcClientW;
using BelvaRel.Util;
using Prism.Ioc;

namespace WeltaVio.Common
{
    public class PhoneCastView : CastViewBase
    {
        public PhoneCastView(IContainerExtension container) : base(container)
        {
            Logger.Debug("Create phoneCastView");
            DevType = DeviceTypeW.DeviceType_Phone;
            FeatureId = DevFeatureW.Kind_LongRangeInputDevice;
            RegKey = "Phone";
        }

        public override void Init()
        {
            Logger.Debug("PhoneCastView init");
        }
    }
}
