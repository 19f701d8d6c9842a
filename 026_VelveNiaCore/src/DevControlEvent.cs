/*
 * A request and result pair for device control, each with its own Prism event. A DevControlCmd
 * carries the command plus an optional device id and feature state. A DevControlResult reports the
 * command, a return code, and the feature and its state for a device id.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class DevControlCmd
    {
        public HwMdcClientW.DevControlCmdW controlCmd;
        public string devId = "";
        public HwMdcClientW.DevFeatureStateInfoW devFeatureStateInfoW;
        public HwMdcClientW.DeviceTypeW deviceType = HwMdcClientW.DeviceTypeW.DEVICE_TYPE_DEFALT;
        /// <summary>
        /// An omitted devId becomes null here, replacing the "" from the field initializer, since
        /// initializers run before the constructor body. deviceType is not a parameter and stays
        /// DEVICE_TYPE_DEFALT unless set afterwards.
        /// </summary>
        public DevControlCmd(HwMdcClientW.DevControlCmdW controlCmd, string devId = null, HwMdcClientW.DevFeatureStateInfoW  devFeatureStateInfoW = null)
        {
            this.controlCmd = controlCmd;
            this.devId = devId;
            this.devFeatureStateInfoW = devFeatureStateInfoW;

        }
    }
    public class DevControlEvent : PubSubEvent<DevControlCmd>
    {
    }
    public class DevControlResult
    {
        public HwMdcClientW.DevControlCmdW controlCmd;
        public string devId= "";
        public int retCode =0;
        public HwMdcClientW.DevFeatureW devFeatureW = HwMdcClientW.DevFeatureW.DEV_FEATURE_DEFAULT;
        public HwMdcClientW.FeatureStateW featureStateW = HwMdcClientW.FeatureStateW.FEATURE_STATE_DEFAULT;
        /// <summary>
        /// With only the command given, the result has retCode 0, default feature and state values,
        /// and devId "".
        /// </summary>
        public DevControlResult(HwMdcClientW.DevControlCmdW controlCmd,  int retCode = 0, HwMdcClientW.DevFeatureW devFeatureW = HwMdcClientW.DevFeatureW.DEV_FEATURE_DEFAULT, HwMdcClientW.FeatureStateW featureStateW = HwMdcClientW.FeatureStateW.FEATURE_STATE_DEFAULT, string devId = "")
        {
            this.controlCmd = controlCmd;
            this.retCode = retCode;
            this.devFeatureW = devFeatureW;
            this.featureStateW = featureStateW;
            this.devId  = devId;
        }
    }
    public class DevControlResultEvent : PubSubEvent<DevControlResult>
    {
    }

}
