/*
 * Reports whether eye protection is supported or on, and turns it on or off. Open and Close both
 * go through SwitchEyeProtect. When the stored status already matches the request, it returns
 * SUCCEED and does nothing else. Otherwise it reads the slider value and the colour-temperature
 * config, sets the RGB coefficients when opening, and then applies the colour temperature. It
 * stores the new status only if that step succeeds. The static LockObj guards the support query
 * and is also taken by ColorFieldManager.
 */
using LCDUtil;
using LCDUtil.CSharpAdapter;
using LCDUtil.Tools;
using System;

namespace LCDOpenAPI
{
    /// <summary>
    /// 护眼功能
    /// </summary>
    public class EyeProtection : ColorTemperatureBase
    {
        /// <summary>
        /// Shared static lock; in the code here it is held only around support queries, never
        /// around switching.
        /// </summary>
        public static object LockObj = new object();

        /// <summary>
        /// 是否支持nagive护眼模式
        /// </summary>
        /// <returns></returns>
        public bool IsSupportEyeProtection()
        {
            lock (LockObj)
            {
                bool supportEyeProtection = FeatureManager.IsSupportControlCenter(FeatureType.SUPPROT_EYE_PROCTION);
                return supportEyeProtection;
            }
        }

        /// <summary>
        /// 获取护眼是否打开
        /// 可先调用IsSupportEyeProtection查询本机是否支持护眼功能。
        /// </summary>
        /// <returns></returns>
        public bool IsEyeProtectionOpened()
        {
            // The status is read with SwitchT.CLOSE as the argument, and the result is true only
            // when the read yields OPEN.
            return (ConfigApi.GetEyeProtectStatus(SwitchT.CLOSE) == SwitchT.OPEN);
        }

        /// <summary>
        /// 切换nagive护眼模式状态
        /// </summary>
        /// <param name="type">开启or关闭</param>
        /// <returns>结果</returns>
        private ResultT SwitchEyeProtect(SwitchT type)
        {
            ResultT ret = ResultT.SUCCEED;
            try
            {               
                FunctionApi.Init();
                SwitchT currentEyeProtectStatus = ConfigApi.GetEyeProtectStatus(SwitchT.CLOSE);
                // When the states match, all work is skipped, including the data report, and
                // SUCCEED comes from the initial value of ret.
                if (currentEyeProtectStatus != type)
                {
                    uint eyeProtectValue = ConfigApi.GetEyeProtectValue(eyeProtectSliderDefault);
                    ColorTemperatureConfig colorTemperatureConfig = new ColorTemperatureConfig();
                    ConfigApi.GetColorTemperatureConfig(ref colorTemperatureConfig);

                    // When opening, the slider value is translated before the RGB coefficients are
                    // set. A failure there is only logged and does not stop the colour temperature
                    // change.
                    if (type == SwitchT.OPEN)
                    {
                        // 设置护眼模式RGB系数
                        if (SetEyeProtectRGBImpl(ConfigApi.TransEyeProtectSliderValue(eyeProtectValue)) != ResultT.SUCCEED)
                        {
                            Logger.LoggerInfo("set eye protect rgb failed");
                        }
                    }
                    ret = SetColorTemperatureImpl(eyeProtectValue, type, colorTemperatureConfig.x, colorTemperatureConfig.y);
                    if (ret == ResultT.SUCCEED)
                    {
                        // The status is persisted only on success, so a failed change leaves the
                        // stored state as it was.
                        ConfigApi.SetEyeProtectStatus(type);
                    }

                    // The report runs whenever a change was attempted, whether or not it
                    // succeeded.
                    DataReportHelper.DataReportEyeProtectFramework();
                }
                return ret;
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.Message);
                // The switch did not finish, so a failure is returned even where ret still holds
                // SUCCEED.
                return ResultT.RET_FALSE;
            }
            finally
            {
                FunctionApi.Fini();
            }
        }

        /// <summary>
        /// OpenAPI使用，代码在控制中心里。
        /// 功能：OpenAPi开启护眼
        /// 描述：OpenAPI开启护眼模式，调用LIB接口。改变了护眼状态
        /// 返回：返回bool，true设置成功, false设置失败
        /// </summary>
        public bool OpenEyeProtection()
        {
            return SwitchEyeProtect(SwitchT.OPEN) == ResultT.SUCCEED;
        }

        /// <summary>
        /// OpenAPI使用，代码在控制中心里。
        /// 功能：OpenAPi离开护眼模式
        /// 描述：OpenAPI离开护眼模式，调用LIB接口，改变了护眼状态
        /// 返回：返回bool类型，true设置成功；false失败
        /// </summary>
        public bool CloseEyeProtection()
        {
            return SwitchEyeProtect(SwitchT.CLOSE) == ResultT.SUCCEED;
        }
    }
}
