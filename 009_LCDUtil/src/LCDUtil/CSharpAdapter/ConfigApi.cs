/*
 * Declares the configuration entry points of OneControlApi.dll that the adapter layer calls, all
 * as static cdecl imports, so every setting lives in the native library and none is kept on the
 * managed side. Most settings come in get and set pairs: each getter takes a fallback of its own
 * result type, and each setter reports a ResultT. The per-feature sync calls take a FeatureType.
 * The registry-editing calls take an IntPtr to a structure the caller has marshalled into
 * unmanaged memory, as FunctionApi does for its own IntPtr calls.
 */
using System;
using System.Runtime.InteropServices;

namespace LCDUtil.CSharpAdapter
{
    #region 定义配置管理API
    /// <summary>
    /// The class has no instance members, so each call goes straight to the native export with the
    /// same name.
    /// </summary>
    public class ConfigApi
    {
        #region 配置项操作

        /// <summary>
        /// 用户快速切换调用，存在对注册表操作的必要
        /// 在自定义模式切换回相机模式时需要刷新GMM Gamma定制文件
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SwitchUser();


        /// <summary>
        /// 读取白点模式状态
        /// 配置管理精细到各个功能模块的开关
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern SwitchT GetWhitePointStatus(SwitchT defaultValue);

        /// <summary>
        /// 设置白点模式开关
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetWhitePointStatus(SwitchT value);

        /// <summary>
        /// 获取护眼模式的开启状态
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern SwitchT GetEyeProtectStatus(SwitchT defaultValue);

        /// <summary>
        /// 设置护眼模式开关
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetEyeProtectStatus(SwitchT value);

        /// <summary>
        /// 读取护眼百分比 1-100
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetColorBlueValue(SwitchT value);

        /// <summary>
        /// 读取护眼等级 0-100
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetEyeProtectValue(uint defaultValue);

        /// <summary>
        /// 设置护眼等级,0-100
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetEyeProtectValue(uint eyeProtectValue);

        /// <summary>
        /// 获取PSR开启值
        /// 配置管理精细到各个功能模块的开关
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern SwitchT GetPSRStatusValue(SwitchT defaultValue);

        /// <summary>
        /// 设置PSR开关
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetPSRStatusValue(SwitchT value);

        /// <summary>
        /// Takes a double, unlike the uint level setters above that use a 0-100 range.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetRhineValue(double rhineValue);

        /// <summary>
        /// The three channel values go by value as doubles, so nothing is written back to the
        /// caller.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetEyeProtectRGB(double r, double g, double b);

        /// <summary>
        /// The enum crosses the boundary as its underlying integer value, so the enum members must
        /// keep the numbers the native side expects.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetEyeProtectHandleType(EyeProtectHandleType handleType);

        /// <summary>
        /// The conversion from slider position to double is done entirely in native code; the
        /// managed side only passes the uint through.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern double TransEyeProtectSliderValue(uint sliderValue);


        /// <summary>
        /// config and rgb are passed by reference, so the native code works on the caller's storage
        /// and may write into rgb; the double result comes back separately as the return value.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern double TransColorTemperatureConfigToRGB(ref ColorTemperatureConfig config, double radius, ref RGBInfo rgb);

        /// <summary>
        /// 读取色温等级 0-100
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetTemperatureValue(uint defaultValue);

        /// <summary>
        /// 设置色温等级,0-100
        /// </summary>
        /// <param name="temperaturValue">色温等级</param>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetTemperatureValue(uint temperaturValue);

        /// <summary>
        /// 读取色温模式
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern EColorType GetColorTemperatureType(EColorType defaultType);

        /// <summary>
        /// 设置色温模式
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetColorTemperatureType(EColorType type);

        /// <summary>
        /// Passed by ref so the native code can fill the caller's structure; the caller supplies
        /// the storage and reads it after the call.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT GetColorTemperatureConfig(ref ColorTemperatureConfig config);

        /// <summary>
        /// Pairs with GetColorTemperatureConfig and uses the same structure layout.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetColorTemperatureConfig(ref ColorTemperatureConfig config);

        /// <summary>
        /// On/off switch for the nature-colour feature; GetNatureColorStatus below reads it back.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetNatureColorStatus(SwitchT value);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern SwitchT GetNatureColorStatus(SwitchT defaultStatus);

        /// <summary>
        /// The current mode and the reset mode are stored as separate settings, each with its own
        /// getter and setter.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ColorFieldMode GetColorFieldCurrentMode(ColorFieldMode defaultMode);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetColorFieldCurrentMode(ColorFieldMode config);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ColorFieldMode GetColorFieldResetMode(ColorFieldMode defaultMode);

        /// <summary>
        /// FunctionApi.InitColorField writes the reset mode through this call while it reads the
        /// colour-field configuration.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetColorFieldResetMode(ColorFieldMode config);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ColorFieldSetType GetColorFieldSetType(ColorFieldSetType defaultType);

        /// <summary>
        /// InitColorField calls this before it hands the combined colour-field info to the native
        /// side.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetColorFieldSetType(ColorFieldSetType setType);


        /// <summary>
        /// Init and Fini bracket the sync object for one FeatureType, the same key that
        /// NotifyConfigChange and WaitConfigChangeSync take.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT InitConfigSyncObject(FeatureType type);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT FiniConfigSyncObject(FeatureType type);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT NotifyConfigChange(FeatureType type); // 通知comms服务某配置已更改

        /// <summary>
        /// millsec is unsigned, so a negative wait cannot be passed from here.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT WaitConfigChangeSync(FeatureType type, uint millsec); // 等待配置项同步事件发生，用于后台服务维护统一的配置管理状态


        /// <summary>
        /// The native result is returned as the HkeyType enum value.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern HkeyType GetUserRegHkey();

        /// <summary>
        /// ptr must point to unmanaged memory the caller allocated and filled, for example with
        /// Marshal.AllocHGlobal and StructureToPtr, and the caller frees it after the call.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT DeleteUserDesignReg(IntPtr ptr);

        /// <summary>
        /// CharSet.Ansi marshals id as a null-terminated ANSI string, alongside the unmanaged block
        /// in ptr.
        /// </summary>
        [DllImport("OneControlApi.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT EditUserDesignReg(IntPtr ptr, string id);

        /// <summary>
        /// Like DeleteUserDesignReg, it takes only a caller-owned unmanaged pointer.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT EditUserSerialNumReg(IntPtr ptr);

        /// <summary>
        /// Passed by ref, so the struct, including its fixed-size id buffer, is marshalled in
        /// place.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetWhitePointTueValue(ref WhitePointFineTueValue whitePoint);

        /// <summary>
        /// The caller's WhitePointFineTueValue is passed by reference so the native side can fill
        /// it.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]

        public static extern ResultT GetWhitePointTueValue(ref WhitePointFineTueValue whitePoint);

        #endregion
    }
    #endregion
}
