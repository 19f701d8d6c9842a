/*
 * Defines structures laid out to match the native colour API, plus FunctionApi, which mixes native
 * imports with three managed initialisers. InitColorField reads the colour-field configuration
 * from FeatureManager and stores the set type and reset mode through ConfigApi. It then builds a
 * ColorFieldComInfo, and ColorFieldInfoParse registers it along with each colour mode. When the
 * configuration enables user design modes, UsrDesignModeParse clears a temp folder and registers
 * each saved design. Each registration marshals a structure into an AllocHGlobal block, passes the
 * pointer, and frees the block straight after the call, so the pointer is only valid during that
 * call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;

namespace LCDUtil.CSharpAdapter
{
    /// <summary>
    /// Passed by ref to Set2DColorTemperature; C# structs are laid out sequentially by default, so
    /// the two uints sit in declaration order.
    /// </summary>
    public struct ColorTemperature2DInfo
    {
        public uint temperature;            //range from 0 to 100
        public uint colorBlue;              //range from 0 to 100 A protect value
        public ColorTemperature2DInfo(uint temperature, uint colorBlue)
        {
            this.temperature = temperature;
            this.colorBlue = colorBlue;
        }
    }

    /// <summary>
    /// Passed by ref to Set3DColorTemperature and filled through the last parameter of Fusion; the
    /// field order is the layout the native side sees.
    /// </summary>
    public struct ColorTemperature3DInfo
    {
        public double r;
        public double g;
        public double b;
        public uint colorBlue;
        public double protectValue;
        public ColorTemperature3DInfo(double r,double g,double b,uint colorBlue,double protectValue)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.colorBlue = colorBlue;
            this.protectValue = protectValue;
        }
    };

    /// <summary>
    /// Embedded inline in ColorFieldComInfo, so its size adds to the block that ColorFieldInfoParse
    /// allocates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ThreeLutColorFieldBaseInfo
    {
        /// <summary>
        /// ByValTStr with CharSet.Ansi stores the path as an inline 100-byte buffer rather than a
        /// pointer; the marshaller truncates longer strings to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string pThreeLutBinFilePath;         // 路径: C: \ ProgramData\Comms\HwLcdEnhancement\threeDlut.bin
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string pGoldenBinFilePath;         // 路径: C: \ ProgramData\Comms\HwLcdEnhancement\threeDlut.bin.golden
        public ThreeLutColorFieldBaseInfo(string pThreeLutBinFilePath, string pGoldenBinFilePath)
        {
            this.pThreeLutBinFilePath = pThreeLutBinFilePath;
            this.pGoldenBinFilePath = pGoldenBinFilePath;
        }
    }

    /// <summary>
    /// Marshalled by ColorFieldInfoParse into unmanaged memory for InitColorFieldInfo, so the field
    /// order here fixes the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ColorFieldComInfo
    {
        public ColorFieldSetType setType;
        public ColorFieldMode defaultMode;
        /// <summary>
        /// Kept as an int, not a bool, so it crosses as a plain integer; InitColorField sets it to
        /// 1 or 0.
        /// </summary>
        public int checkDisplayerChange;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string pIccCheckFilePath;
        /// <summary>
        /// A nested struct, copied inline after the ICC path instead of being referenced.
        /// </summary>
        public ThreeLutColorFieldBaseInfo threeLutBaseInfo;

        /// <summary>
        /// The parameter order differs from the field order: checkDisplayerChange is the last
        /// argument but the third field. The two lut paths are written straight into the nested
        /// struct's fields.
        /// </summary>
        public ColorFieldComInfo(ColorFieldSetType setType, ColorFieldMode defaultMode,
            string pIccCheckFilePath, string pThreeLutBinFilePath, string pGoldenBinFilePath, int checkDisplayerChange)
        {
            this.setType = setType;
            this.defaultMode = defaultMode;
            this.checkDisplayerChange = checkDisplayerChange;
            this.pIccCheckFilePath = pIccCheckFilePath;
            threeLutBaseInfo.pThreeLutBinFilePath = pThreeLutBinFilePath;
            threeLutBaseInfo.pGoldenBinFilePath = pGoldenBinFilePath;
        }
    };

    /// <summary>
    /// Serializable as well as marshal-ready; ColorFieldInfoParse marshals one instance per
    /// configured colour mode.
    /// </summary>
    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct ColorFieldModeAttributeInfo
    {
        public ColorFieldMode mode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string iccFilePath;
        public ColorFieldPccMatrix pccMatrix;
        public double gamma;
        public ColorFieldMode gamut;
        public double temper_r;
        public double temper_g;
        public double temper_b;
        /// <summary>
        /// Copies the configured mode field for field; iccFile becomes the fixed-size iccFilePath,
        /// and by then ColorFieldInfoParse has already rewritten it to the ICC destination folder.
        /// </summary>
        public ColorFieldModeAttributeInfo(ColorFieldModeInfo colorFieldInfo)
        {
            this.mode = colorFieldInfo.mode;
            this.iccFilePath = colorFieldInfo.iccFile;
            this.pccMatrix = colorFieldInfo.pccMatrix;
            this.gamma = colorFieldInfo.gamma;
            this.gamut = colorFieldInfo.gamut;
            this.temper_r = colorFieldInfo.temper_r;
            this.temper_g = colorFieldInfo.temper_g;
            this.temper_b = colorFieldInfo.temper_b;
        }
    };

    [System.Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct UsrDesignAttributeInfo
    {
        public double SerialNum; // 之前是UINT64类型
        public ColorFieldMode mode;
        /// <summary>
        /// description gets a 401-byte inline buffer; every other string field here gets 100.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 401)]
        public string description; // 描述
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string id; // 用户模式索引标记，和注册表键名一致
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string modeName;
        public GamutMode gamut;
        public WhitePointMode whitePointMode;
        public ColorPoint whitePoint;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string whitePointXStr;
        // 仅当whitepoint模式为Custom时，此字段有效
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string whitePointYStr;
        public GammaMode gammaMode;
        public double gamma;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string gammaStr;
        // ICC文件名(不包含路径!)
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string iccFilePath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string threeDLUTFilePath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string gammaLUTFilePath;
        /// <summary>
        /// Copies each field of a UsrDesignInfoAll entry so that UsrDesignModeParse can marshal it
        /// for AddUsrDesignInfo.
        /// </summary>
        public UsrDesignAttributeInfo(UsrDesignInfoAll UsrDesign)
        {
            this.SerialNum = UsrDesign.SerialNum;
            this.mode = UsrDesign.mode;
            this.description = UsrDesign.description;
            this.id = UsrDesign.id;
            this.modeName = UsrDesign.modeName;
            this.gamut = UsrDesign.gamut;
            this.whitePointMode = UsrDesign.whitePointMode;
            this.whitePoint = UsrDesign.whitePoint;
            this.whitePointXStr = UsrDesign.whitePointXStr;
            this.whitePointYStr = UsrDesign.whitePointYStr;
            this.gammaMode = UsrDesign.gammaMode;
            this.gamma = UsrDesign.gamma;
            this.gammaStr = UsrDesign.gammaStr;
            this.iccFilePath = UsrDesign.iccFilePath;
            this.threeDLUTFilePath = UsrDesign.threeDLUTFilePath;
            this.gammaLUTFilePath = UsrDesign.gammaLUTFilePath;
        }
    };
  
    // 白点微调信息
    public struct WhitePointFineTueValue
    {
        /// <summary>
        /// There is no StructLayout attribute, so the struct uses the defaults of sequential layout
        /// and ANSI strings, and id is a 100-byte inline buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string id;
        public ColorFieldMode mode;
        public double r; // 红
        public double g; // 绿
        public double b; // 蓝
        /// <summary>
        /// The float channel values widen to double, id starts empty and mode starts as
        /// DEFAULT_MODE.
        /// </summary>
        public WhitePointFineTueValue(float r, float g, float b)
        {
            this.id = "";
            this.mode = ColorFieldMode.DEFAULT_MODE;
            this.r = r;
            this.g = g;
            this.b = b;
        }
    };



    // 夜觉模式初始化信息（刷新时间，初始化目标色）
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NcInfo
    {
        /// <summary>
        /// Passed by ref to InitNatureColor; the order of the fields that follow is the layout the
        /// native side reads.
        /// </summary>
        public Int32 frameCount;
        public Int32 frameTime;
        public float dimmingThreshold;

        public Int32 methodVersion;
        public float minLuma;
        public float luminanceThreshold;

        public NATURECOLOR_MONITOR_TYPE monitorType;
        public NATURECOLOR_EXECUTION_TYPE executionType;

        public IntPtr algoInfo; // malloc memory
        /// <summary>
        /// Travels with algoInfo as the count that goes with that pointer.
        /// </summary>
        public Int32 algoInfoCnt;

        public NcInfo(Int32 frameCount, Int32 frameTime, float dimmingThreshold
            ,Int32 methodVersion,float minLuma,float luminanceThreshold
            , NATURECOLOR_MONITOR_TYPE monitorType, NATURECOLOR_EXECUTION_TYPE executionType, IntPtr algoInfo, int algoInfoCnt)
        {
            this.frameCount = frameCount;
            this.frameTime = frameTime;
            this.dimmingThreshold = dimmingThreshold;

            this.methodVersion = methodVersion;
            this.minLuma = minLuma;
            this.luminanceThreshold = luminanceThreshold;

            this.monitorType = monitorType;
            this.executionType = executionType;
            this.algoInfo = algoInfo;
            this.algoInfoCnt = algoInfoCnt;
        }
    };

    /// <summary>
    /// The imports share one pattern: structures go either by ref or as AllocHGlobal pointers that
    /// the caller frees after the call.
    /// </summary>
    public class FunctionApi
    {
        /// <summary>
        /// Init and Fini are declared as a pair around the library's lifetime.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT Init();

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT Fini();

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetWhitePoint();
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT ResetWhitePoint();

        [DllImport("OneControlApi.dll",CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT Set3DColorTemperature(ref ColorTemperature3DInfo info);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT Set2DColorTemperature(ref ColorTemperature2DInfo colorInfo);

        /// <summary>
        /// Receives the ColorFieldComInfo block that ColorFieldInfoParse builds; the block is freed
        /// as soon as this call returns.
        /// </summary>
        [DllImport("OneControlApi.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT InitColorFieldInfo(IntPtr ptr);

        /// <summary>
        /// Called once per configured mode with a freshly marshalled ColorFieldModeAttributeInfo.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT AddColorFieldModeInfo(IntPtr ptr);

        /// <summary>
        /// Called once per saved user design with a marshalled UsrDesignAttributeInfo.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT AddUsrDesignInfo(IntPtr ptr);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetColorField(ColorFieldMode mode);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT ResetColorField();

        /// <summary>
        /// 本函数为色彩空间模块提供：基于配置管理对象进行状态同步
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ColorFieldMode SyncSysColorField();

        /// <summary>
        /// 本函数为色彩空间模块提供：基于色温模块计算后的ICC文件，更新基于色彩空间的ICC文件
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SyncCurrentModeIccFile();

        /// <summary>
        /// Returns nothing, so any result comes back only through the by-ref featureInfo and
        /// fusionInfo structures.
        /// </summary>
        [DllImport("OneControlApi.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Fusion(FeatureType feature, ref FeatureInfo featureInfo, ref ColorTemperature3DInfo fusionInfo);
        
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitNatureColor(ref NcInfo dataIn);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FiniNatureColor();

        // 获取厂商名称，根据厂商名称进行适配调整
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetVendor([Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder vendorBuf, int vendorBufLength);


        /// <summary>
        /// Reports its outcome as a bool rather than a ResultT.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetMonitorExtendMode();

        // 保存自定义模式，如果id对应的自定义模式不存在则创建新的，若存在则覆盖旧的。
        // ColorField（色彩空间核心模块）调用
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SaveUserSelfColor(IntPtr ptr);

        // 用户态使用
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT SetUserColorField(string id);

        /// <summary>
        /// id has no CharSet set, so it is marshalled with the DllImport default, which is ANSI.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT DeleteUserSelfColor(string id);

        /// <summary>
        /// Like ConfigApi.EditUserDesignReg, it takes a caller-owned unmanaged block plus an ANSI
        /// id.
        /// </summary>
        [DllImport("OneControlApi.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT EditUserColorField(IntPtr ptr, string id);

        /// <summary>
        /// Takes the same struct as ConfigApi.SetWhitePointTueValue, passed by reference.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT WhitePointFineTue(ref WhitePointFineTueValue whitePoint);

        /// <summary>
        /// Same parameters as HiviewReportDataAsync; the strings use the default ANSI marshalling.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT HiviewReportDataSync(int reportId, string key, string value);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT HiviewReportDataAsync(int reportId, string key, string value);

        /// <summary>
        /// The order of steps matters: the configuration is read first, then the set type and reset
        /// mode are stored, then the base info and modes are registered, and user designs are
        /// registered last. The first failing step returns at once, with RET_FALSE or the code
        /// returned by ColorFieldInfoParse or UsrDesignModeParse.
        /// </summary>
        public static ResultT InitColorField()
        {
            // 配置色彩空间
            ColorFieldInfo colorFieldInfo = new ColorFieldInfo();
            // Without the configuration nothing below has input, so the method stops with
            // RET_FALSE.
            if (!FeatureManager.GetColorFieldInfo(ref colorFieldInfo))
            {
                Logger.LoggerError("[ColorField] GetColorFileInfo error.");
                return ResultT.RET_FALSE;
            }

            ColorFieldSetType setType = colorFieldInfo.colorFieldSetType;
            ColorFieldMode defaultType = colorFieldInfo.colorFieldDefaultMode;
            ColorFieldMode resetMode = colorFieldInfo.colorFieldResetMode;
            // The bool is turned into 1 or 0 because the native struct holds the flag as an int.
            int checkDisplayerChange = FeatureManager.IsCheckDisplayerChange(FeatureType.FEATURE_TYPE_COLOR_FIELD) == true ? 1 : 0;
            // Only the file name is kept from the configured path and joined to the ICC
            // destination folder. For example, a configured path ending in check.icc gives that
            // folder plus check.icc. GetIccDestPath must therefore end with a separator.
            string pIccCheckIccPath = FeatureManager.GetIccDestPath() + Path.GetFileName(colorFieldInfo.iccCheckFilePath);
            string pThreeLutBinFilePath = colorFieldInfo.threeLutBinFilePath;
            string pGoldenBinFilePath = colorFieldInfo.goldenFilePath;

            // The results of these two setters are not checked, so a failure here does not stop
            // initialisation.
            ConfigApi.SetColorFieldSetType(setType);
            ConfigApi.SetColorFieldResetMode(resetMode);

            Logger.LoggerDebug(string.Format("[ColorField]setType:{0},defaultType:{1},pIccCheckIccPath{2},pThreeLutBinFilePath{3},pGoldenBinFilePath{4},checkDisplayerChange:{5}."
                , setType, defaultType, pIccCheckIccPath, pThreeLutBinFilePath, pGoldenBinFilePath, checkDisplayerChange));

            // The reset mode is not part of this struct; it was stored separately just above.
            ColorFieldComInfo colorFieldComInfo = new ColorFieldComInfo(setType, defaultType, pIccCheckIccPath, pThreeLutBinFilePath, pGoldenBinFilePath, checkDisplayerChange);
            ResultT ret = ColorFieldInfoParse(ref colorFieldComInfo, ref colorFieldInfo);
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[ColorField] ColorFieldInfoParse error:" + ret);
                return ret;
            }

            // User design modes are registered only when the configuration enables them.
            if (colorFieldInfo.usrDesignMode)
            {
                ret = UsrDesignModeParse();
                if (ret != ResultT.RET_SUCCESS)
                {
                    Logger.LoggerError("[ColorField] InitUsrDesignMode error:" + ret);
                    return ret;
                }
            }

            return ResultT.RET_SUCCESS;
        }

        /// <summary>
        /// colorFieldInfo is passed by ref, and each mode's iccFile is rewritten in the loop below,
        /// so the caller's configuration ends up holding the destination paths.
        /// </summary>
        public static ResultT ColorFieldInfoParse(ref ColorFieldComInfo colorFieldComInfo, ref ColorFieldInfo colorFieldInfo)
        {
            ResultT ret = ResultT.RET_SUCCESS;
            try
            {
                // The block size comes from the marshalled layout, which includes the inline
                // string buffers and the nested struct, not from the managed size.
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ColorFieldComInfo)));
                Marshal.StructureToPtr(colorFieldComInfo, ptr, false);
                ret = InitColorFieldInfo(ptr);
                // The block is freed before the result is checked, so it is released on both
                // success and failure.
                Marshal.FreeHGlobal(ptr);
                // Any native failure is collapsed to RET_FALSE; the specific code is only logged.
                if (ret != ResultT.RET_SUCCESS)
                {
                    Logger.LoggerError("[ColorField] InitColorFieldInfo error:" + ret);
                    return ResultT.RET_FALSE;
                }
            }
            catch(System.Exception ex)
            {
                Logger.LoggerError("InitColorFieldInfo Exception:" + ex.Message);
                return ResultT.RET_FALSE;
            }

            // Modes are added in list order, and the loop stops at the first one the native side
            // rejects. Modes added before it stay registered, and the method returns RET_NOT_INIT.
            foreach (var info in colorFieldInfo.colorFieldModeInfoList)
            {
                // Same rewrite as the check file: the directory is dropped and the destination
                // folder is prefixed. The assignment persists on the list entry, because the
                // iteration variable can only be assigned through if it is a reference type.
                info.iccFile = FeatureManager.GetIccDestPath() + Path.GetFileName(info.iccFile);
                var infoManaged = new ColorFieldModeAttributeInfo(info);
                // Marshal.SizeOf on the instance gives the same unmanaged size as
                // SizeOf(typeof(ColorFieldModeAttributeInfo)).
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(infoManaged));
                Marshal.StructureToPtr(infoManaged, ptr, false);
                ret = AddColorFieldModeInfo(ptr);
                Marshal.FreeHGlobal(ptr);
                if (ret != ResultT.RET_SUCCESS)
                {
                    Logger.LoggerError("[ColorField] GetColorFileInfo error.");
                    return ResultT.RET_NOT_INIT;
                }
            }

            return ResultT.RET_SUCCESS;
        }

        /// <summary>
        /// The temp folder is cleared before the saved designs are loaded, so temporary files from
        /// earlier runs are gone before the designs are registered.
        /// </summary>
        public static ResultT UsrDesignModeParse()
        {
            // 获取用户自定义模式
            string sTempUsrDesignPath = @"C:\ProgramData\Comms\HwLcdEnhancement\User\temp";
            // The DirectoryInfo is created before the existence check; Delete(true) then removes
            // the folder and everything in it.
            DirectoryInfo di = new DirectoryInfo(sTempUsrDesignPath);
            try
            {
                if (Directory.Exists(sTempUsrDesignPath))
                {
                    // UnauthorizedAccessException and IOException from the recursive delete
                    // are logged and do not stop initialisation.
                    di.Delete(true);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.LoggerError("[ColorField] delete temp dir fail error:" + e.ToString());
            }
            catch (IOException e)
            {
                Logger.LoggerError("[ColorField] delete temp dir fail error:" + e.ToString());
            }

            // An empty list is not an error: the loop below does nothing and the method returns
            // RET_SUCCESS.
            List<UsrDesignInfoAll> usrDesignModeList = new List<UsrDesignInfoAll>();
            if (!FeatureManager.GetUsrDesignModeList(ref usrDesignModeList))
            {
                Logger.LoggerError("[UsrDesign] GetUsrDesignInfo error.");
                return ResultT.RET_FALSE;
            }
            // The same allocate, marshal, call and free sequence as for colour modes; the first
            // rejected design stops the loop with RET_NOT_INIT.
            foreach (UsrDesignInfoAll UsrDesign in usrDesignModeList)
            {
                var UsrDesignInfoManaged = new UsrDesignAttributeInfo(UsrDesign);
                IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(UsrDesignInfoManaged));
                Marshal.StructureToPtr(UsrDesignInfoManaged, ptr, false);
                ResultT ret = AddUsrDesignInfo(ptr);
                Marshal.FreeHGlobal(ptr);
                if (ret != ResultT.RET_SUCCESS)
                {
                    Logger.LoggerError("[UsrDesign] GetUsrDesignInfo error.");
                    return ResultT.RET_NOT_INIT;
                }
            }

            // This is reached only when every design in the list was accepted.
            return ResultT.RET_SUCCESS;
        }
    }
}
