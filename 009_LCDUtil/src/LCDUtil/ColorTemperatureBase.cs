/*
 * Shared base for views that set colour temperature through a draggable ball and an eye-protection
 * slider. It holds the current eye-protection switch, slider value and ball position, which
 * RestoreCurrentTemperature reloads from configuration and then reapplies. SetColorTemperatureImpl
 * converts a ball position into RGB gains. It either sends them straight to Set3DColorTemperature
 * or first merges them through FunctionApi.Fusion, depending on the device. SetEyeProtectRGBImpl
 * interpolates RGB gains from a table of temperature rows for a given eye-protection factor.
 */
using LCDUtil.CSharpAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Util.Tools;

namespace LCDUtil
{
    /// <summary>
    /// 画色温球的基类
    /// </summary>
    public class ColorTemperatureBase : ResultCheck
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ColorTemperatureBase()
        {
        }

        /// <summary>
        /// 半径
        /// </summary>
        public static readonly double circleRadius = 80;

        /// <summary>
        /// X轴上暖色调的坐标
        /// </summary>
        public static readonly double warmX = 33.938468;

        /// <summary>
        /// Y轴上暖色调的坐标
        /// </summary>
        public static readonly double warmY = 53.332989;

        /// <summary>
        /// X轴上冷色调的坐标
        /// </summary>
        public static readonly double coldX = 126.061728;

        /// <summary>
        /// Y轴上冷色调的坐标
        /// </summary>
        public static readonly double coldY = 106.666672;

        /// <summary>
        /// 色温球的X坐标初始值
        /// </summary>
        protected static readonly double circleXDefault = circleRadius;

        /// <summary>
        /// 色温球的Y坐标初始值
        /// </summary>
        protected static readonly double circleYDefault = circleRadius;

        /// <summary>
        /// 保护眼睛的默认滑动条值
        /// </summary>
        protected static readonly uint eyeProtectSliderDefault = 185;

        /// <summary>
        /// 色温的默认滑动条值
        /// </summary>
        protected static readonly uint temperatureSliderDefault = 175;

        /// <summary>
        /// 保护眼睛的默认值
        /// </summary>
        protected static readonly double eyeProtectDefault = 0.82;

        /// <summary>
        /// 配置文件的保护眼睛值
        /// </summary>
        protected static double eyeProtectConfig = eyeProtectDefault;

        /// <summary>
        /// 当前的保护眼睛开关状态
        /// </summary>
        protected SwitchT eyeProtectStatus;

        /// <summary>
        /// 当前的保护眼睛滚动条的值
        /// </summary>
        protected uint eyeProtectSlider = eyeProtectSliderDefault;

        /// <summary>
        /// 当前的保护眼睛开关状态
        /// </summary>
        public SwitchT EyeProtectStatus
        {
            get { return eyeProtectStatus; }
        }

        /// <summary>
        /// 当前的保护眼睛滚动条的值
        /// </summary>
        public uint EyeProtectSlider
        {
            get { return eyeProtectSlider; }
        }

        /// <summary>
        /// 当前的色温球配置
        /// </summary>
        protected ColorTemperatureConfig colorTemperatureConfig = new ColorTemperatureConfig(circleXDefault, circleYDefault);

        /// <summary>
        /// 当前的色温球配置
        /// </summary>
        public ColorTemperatureConfig ColorBallConfig
        {
            get { return colorTemperatureConfig; }
        }

        /// <summary>
        /// 设置色温的实现函数，此处也需要获取当前的蓝光值。
        /// </summary>
        /// <param name="sliderValue"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected ResultT SetTemperatureImpl(uint sliderValue, SwitchT type)
        {
            // The configured blue value for this switch state is cast to uint and paired with the
            // slider's temperature in a 2D info.
            uint protectValue = (uint)ConfigApi.GetColorBlueValue(type);
            // With the default slider of 175, TransSliderToTemperatureValue gives 133.
            uint temperature = TransSliderToTemperatureValue(sliderValue);
            ColorTemperature2DInfo info = new ColorTemperature2DInfo(temperature, protectValue);
            return FunctionApi.Set2DColorTemperature(ref info);
        }

        /// <summary>
        /// 设置色温的实现函数，为鼠标拖动用,需要传入保护眼睛开关、当前X坐标的值，当前Y坐标的值
        /// </summary>
        /// <param name="sliderValue"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public ResultT SetColorTemperatureImpl(uint sliderValue, SwitchT type, double x, double y)
        {
            // Stays RET_FALSE if any step throws. The exception is only logged, so callers learn
            // of the failure only through this value.
            ResultT ret = ResultT.RET_FALSE;
            try
            {
                uint protectValue = (uint)ConfigApi.GetColorBlueValue(type);
                // Here sliderValue is the eye-protection slider, which ConfigApi turns into a
                // factor rather than a temperature.
                double eyeProtect = ConfigApi.TransEyeProtectSliderValue(sliderValue);
                // The ball position is converted to RGB gains relative to circleRadius (80), with
                // the doubles narrowed to float.
                var colorValue = CoordinateChange.GetRGBGain((float)x, (float)y, (float)circleRadius);

                ColorTemperature3DInfo info = new ColorTemperature3DInfo(colorValue.r, colorValue.g, colorValue.b, protectValue, eyeProtect);

                // Desktops with a hardware monitor skip fusion: the built info is applied as is,
                // except that protectValue is forced to 0.77.
                if (BasicApi.IsDesktopDevice && BasicApi.IsHwMonitor)
                {
                    info.protectValue = 0.77;
                    ret = FunctionApi.Set3DColorTemperature(ref info);
                }
                else
                {
                    // isSetPSR is cleared only when enabling PSR returns RET_SUCC, so a failed
                    // attempt is retried on the next call.
                    if (FeatureManager.isSetPSR)
                    {
                        FeatureManager.isSetPSR = ConfigApi.SetPSRStatusValue(SwitchT.SWITCH_ENABLE) != ResultT.RET_SUCC;
                    }

                    // Fusion receives the built info wrapped in a FeatureInfo and writes the
                    // merged settings into outInfo, and outInfo is what gets applied.
                    FeatureInfo featureInfo = new FeatureInfo() { fusionInfo = info };
                    ColorTemperature3DInfo outInfo = new ColorTemperature3DInfo();

                    FunctionApi.Fusion(FeatureType.FEATURE_TYPE_TEMPERATURE, ref featureInfo, ref outInfo);

                    ret = FunctionApi.Set3DColorTemperature(ref outInfo);
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("SetColorTemperatureImpl Exception : " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// 色温转换，将滑动条的值转换为色温值
        /// </summary>
        /// <param name="sliderValue">滑动条的值</param>
        /// <returns></returns>
        protected uint TransSliderToTemperatureValue(uint sliderValue)
        {
            // Worked values: slider 0 gives 93330/366 = 255, slider 366 gives 0, and the default
            // 175 gives 48705/366 = 133 after integer division. The result falls as the slider
            // rises.
            uint temperature = (93330u - 255u * sliderValue) / 366u;
            return temperature;
        }

        /// <summary>
        /// 恢复当前色温值，从配置文件中获取滑动条值和中心位置
        /// </summary>
        /// <returns></returns>
        public ResultT RestoreCurrentTemperature()
        {
            // Switch state and slider are loaded first, with SWITCH_DISABLE and 185 passed as
            // defaults. The ball position is then filled in by ref, starting from (80, 80). All
            // three are applied together.
            eyeProtectStatus = ConfigApi.GetEyeProtectStatus(SwitchT.SWITCH_DISABLE);
            eyeProtectSlider = ConfigApi.GetEyeProtectValue(eyeProtectSliderDefault);
            ConfigApi.GetColorTemperatureConfig(ref colorTemperatureConfig);
            ResultT ret = SetColorTemperatureImpl(eyeProtectSlider, eyeProtectStatus, colorTemperatureConfig.x, colorTemperatureConfig.y);

            return ret;
        }

        /// <summary>
        /// 设置RGB眼睛保护接口
        /// </summary>
        /// <param name="protectValue"></param>
        /// <returns></returns>
        protected ResultT SetEyeProtectRGBImpl(double protectValue)
        {
            // Only the first EyeProtectInfo is used. A missing first entry, or one with no
            // parameter rows, returns RET_FALSE without setting any RGB.
            List<EyeProtectInfo> eyeProtectInfos = new List<EyeProtectInfo>();
            FeatureManager.GetProtectInfo(ref eyeProtectInfos);

            var outKey = eyeProtectInfos.FirstOrDefault();

            if (outKey == null)
            {
                return ResultT.RET_FALSE;
            }

            if (!outKey.eyeProtectParamInfos.Any())
            {
                return ResultT.RET_FALSE;
            }

            // The factor scales 6500; for example, the default 0.82 gives a target of 5330.
            double targetTemperature = protectValue * 6500;

            EyeProtectParamInfo beforeInfo = default(EyeProtectParamInfo);

            double r = 0f, g = 0f, b = 0f;

            bool inSection = false;

            // Takes the first row at or above the target, so the bracketing pair is found only
            // when rows ascend by temperatureValue.
            foreach (var nextInfo in outKey.eyeProtectParamInfos)
            {
                if (nextInfo.temperatureValue >= targetTemperature)
                {
                    // A predecessor whose temperatureValue is below 1 counts as absent, so a
                    // target at or below the first row takes that row's gains unchanged.
                    if (beforeInfo.temperatureValue < 1)//处理第一个
                    {
                        r = nextInfo.r;
                        g = nextInfo.g;
                        b = nextInfo.b;
                        inSection = true;
                        break;
                    }

                    //处理两个下标中间值
                    double ratio = (targetTemperature - beforeInfo.temperatureValue) / (nextInfo.temperatureValue - beforeInfo.temperatureValue);
                    // Linear interpolation between the two rows. The denominator cannot be zero,
                    // because the predecessor lies below the target and this row lies at or above
                    // it. For example, rows at 5000 and 6000 with a target of 5330 give a ratio of
                    // 0.33.
                    r = beforeInfo.r + (nextInfo.r - beforeInfo.r) * ratio;
                    g = beforeInfo.g + (nextInfo.g - beforeInfo.g) * ratio;
                    b = beforeInfo.b + (nextInfo.b - beforeInfo.b) * ratio;
                    inSection = true;
                    break;
                }
                beforeInfo = nextInfo;
            }

            // When every row is below the target, beforeInfo holds the last row and its gains are
            // used as they are.
            if (!inSection)
            {
                r = beforeInfo.r;
                g = beforeInfo.g;
                b = beforeInfo.b;
            }

            return ConfigApi.SetEyeProtectRGB(r, g, b);
        }
    }
}
