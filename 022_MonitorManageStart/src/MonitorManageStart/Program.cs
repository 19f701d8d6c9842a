/*
 * Reapplies saved display color settings at startup through the native SetColorDll library. Main
 * registers the crash handler and, when the framework type is CSHARP, hands off to MonitorStart
 * and returns. For any other type, or if that first block throws, it runs the older path in order:
 * the language step, NVIDIA color temperature, Intel or AMD color settings, white-point defaults
 * and color-field setup. Settings come from SetColor.ini through Read, which wraps the Win32
 * profile API. Native color calls sit between EnterColorObject and ExitColorObject, and AMD work
 * sits further between InitAdlGamut and UninitAdlGamut.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Configuration;
using System.IO;
using Util.Tools;
using LCDUtil;
using LCDUtil.CSharpAdapter;
using LCDUtil.TriggerTask;
using LCDUtil.LanguageManger;
using DorviTec;
using DISPLAY_TYPE = Util.Tools.DISPLAY_TYPE;

namespace MonitorManageStart
{
    class Program
    {

        /// <summary>
        /// Win32 profile writer; a nonzero return means success, which is how Write tests it.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString
        (string section, string key, string val, string filePath);

        /// <summary>
        /// Win32 profile reader; it copies at most size characters, including the terminator, into
        /// retVal and falls back to def when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section,
        string key, string def, StringBuilder retVal,
        int size, string filePath);

        /// <summary>
        /// Begins the native color session that ExitColorObject ends; the callers below place their
        /// native color calls between the two.
        /// </summary>
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EnterColorObject();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ExitColorObject();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetColorAdjust(uint uColorTemp,uint uColorBlue);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTemperature(uint uColorTemp,uint uColorBlue);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTemperatureForNvidia(float r, float g, float b, uint eyeProtectValue,
                                               double currentBlueProtect);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopLogger();

        /*adl gamut start*/
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitAdlGamut();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void UninitAdlGamut();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetWhitePointForAmd();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ResetWhitePointForAmd();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitWhitePointInfo();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetDeviceType([Out][MarshalAs(UnmanagedType.LPStr)]StringBuilder deviceType);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTemperatureForAMD(float r, float g, float b, uint colorBlue,double protectValue);
        /*adl gamut end*/

        /*INTEL GAMUT START*/
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetWhitePointForIntel();
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ResetWhitePointForIntel();
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetWhitePointGoldenData(StringBuilder goldenData);
        /*INTEL GAMUT END*/

        public static int IsEnableWhitePointAdjust { get; set; }
        /// <summary>
        /// Both are set by SetWhitePointData and then persisted through ColorConfig, with 1 and 0
        /// acting as on and off.
        /// </summary>
        public static int IsFirstDefaultAdjust { get; set; }

        static void Main(string[] args)
        {
            try
            {
                FrameWorkType frameworkType = FeatureManager.GetFrameWorkType();
                // Passes false for both isShowDumpWnd and ifRestart, with language type 1.
                CPPDLL.RegisterCrashHandler(false, false, 1);
                Logger.LoggerInfo("MonitorManageStart with framework:" + frameworkType);
                // Only the CSHARP framework uses MonitorStart; any other type, or an exception in
                // this block, falls through to the steps below.
                if (frameworkType == FrameWorkType.CSHARP)
                {
                    MonitorStart.Start(args);
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError("Main MonitorStart Exception:" + ex.Message);
            }

            // Each later stage has its own try, so a failure in one still lets the white-point and
            // color-field stages run. Within this block an exception skips the remaining calls;
            // e.g. a parse error in the NVIDIA step skips SetColorDll.
            try
            {
                StopLogger();
                SetMouseRightMenuName setMouseRightMenuName = new SetMouseRightMenuName();
                setMouseRightMenuName.MofifyMouseRightMenuName();
                SetColorTemperatureForNvidia();
                SetColorDll();
            }
            catch (Exception ex)
            {
                Logger.LoggerError("Main Exception:" + ex.Message);
            }

            try
            {
                SetWhitePointData();
            }
            catch (Exception error)
            {
                Logger.LoggerError("SetWhitePointData Exception:" + error.Message);
            }

            try
            {
                /* color field deal */
                ColorFieldInitHandler.InitColorField();
                /* color field deal */
            }
            catch (Exception error)
            {
                Logger.LoggerError("InitColorField Exception:" + error.Message);
            }
        }

        public class SetMouseRightMenuName
        {
            public void MofifyMouseRightMenuName()
            {
                // The language step runs only when Language.xml exists under the StartUri folder
                // from the app settings.
                string strLanguageFilePath = ConfigurationManager.AppSettings["StartUri"] + "\\Language.xml";
                if (File.Exists(strLanguageFilePath) == false)
                {
                    return;
                }

                // GetCurrentLanguage also writes the language it gets to a fixed language.txt
                // path.
                string curLanguage = GetCurrentLanguage();
            }

            private string GetCurrentLanguage()
            {
                // Starts as en-US, so that value is returned if LanguageManager throws; if only
                // the file write throws, the language already read is returned.
                string result = "en-US";
                try
                {
                    string filePath = @"C:\ProgramData\Comms\RenveDex\language.txt";
                    result = LanguageManager.GetCurrentLanguage();
                    File.WriteAllText(filePath, result);
                }
                catch (Exception ex)
                {
                    Logger.LoggerError("GetCurrentLanguage Exception:" + ex.Message);
                }
                return result;
            }
        }


        public static void SetColorTemperatureForNvidia()
        {
            // Only NVIDIA displays use this step; Intel and AMD are handled in SetColorDll.
            if (DisplayQuery.GetDisplayType() != DISPLAY_TYPE.DISPLAY_TYPE_NVIDIA)
            {
                return;
            }
            string strIniFilePath = ConfigurationManager.AppSettings["StartCommUri"] + "\\SetColor.ini";
            if (!File.Exists(strIniFilePath))
            {
                return;
            }
            // Read returns the empty default for a missing key, which int.Parse and float.Parse
            // reject with an exception that ends this stage in Main.
            int isEnableEyeProtect = int.Parse(Read("EYEPROTECT", "EyeProtectValue", "",strIniFilePath));
            double currentBlueProtect = double.Parse(Read("BLUEPROTECT", "CurrentBlueProtect", "",strIniFilePath));
            float r, g, b;
            r = float.Parse(Read("CIRCLE", "R", "", strIniFilePath));
            g = float.Parse(Read("CIRCLE", "G", "", strIniFilePath));
            b = float.Parse(Read("CIRCLE", "B", "", strIniFilePath));

            // The stored value is scaled down by 1000, e.g. 500 in the ini becomes 0.5.
            currentBlueProtect = currentBlueProtect / 1000;

            EnterColorObject();
            SetTemperatureForNvidia(r, g, b, (uint)isEnableEyeProtect, currentBlueProtect);
            ExitColorObject();
        }

        /**
        * 根据当前位置数据计算距离的色温数据
        */
        private static uint ChangePositionToColorTemp(int value)
        {
            // Maps slider positions 0 to 366 linearly onto 255 down to 0 in unsigned integer math,
            // truncating: 0 gives 93330/366 = 255, 100 gives 67830/366 = 185, and 366 gives 0.
            return (93330 - 255 * (uint)value) / 366;  // 0 --> 1S --> 7R
        }

        private static void SetColorDll()
        {          
            // The session is opened before the try, so the ExitColorObject calls below close it on
            // the missing-ini return, after success, and after any caught exception.
            EnterColorObject();
            try
            {
                string strIniFilePath = ConfigurationManager.AppSettings["StartCommUri"] + "\\SetColor.ini";
                if (!File.Exists(strIniFilePath))
                {
                    ExitColorObject();
                    return;
                }
                DISPLAY_TYPE displayType = DisplayQuery.GetDisplayType();
                if (displayType == DISPLAY_TYPE.DISPLAY_TYPE_INTEL)
                {
                    int temperatureSlider = int.Parse(Read("TEMPERATURE", "CurrentTemperatureSlider", "",strIniFilePath));
                    int isEnableEyeProtect = int.Parse(Read("EYEPROTECT", "IsEnableEyeProtect", "",strIniFilePath));

                    // Eye protection selects the second argument, 0 when disabled and 255
                    // otherwise; the same slider temperature goes to both SetTemperature and
                    // SetColorAdjust.
                    if (isEnableEyeProtect == 0)
                    {
                        SetTemperature(ChangePositionToColorTemp(temperatureSlider), 0);
                        SetColorAdjust(ChangePositionToColorTemp(temperatureSlider), 0);
                    }
                    else
                    {
                        SetTemperature(ChangePositionToColorTemp(temperatureSlider), 255);
                        SetColorAdjust(ChangePositionToColorTemp(temperatureSlider), 255);
                    }
                }
                /* set AMD gamut */
                else if (displayType == DISPLAY_TYPE.DISPLAY_TYPE_AMD)
                {
                    SetColorForAmdNew(strIniFilePath);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are absorbed here so that ExitColorObject below still runs.
                string msg = ex.Message;
            }

            ExitColorObject();
        }

        private static void SetColorForAmdNew(string strIniFilePath)
        {
            InitAdlGamut();
            // Any nonzero flag is normalized to 255, matching the values the Intel branch passes.
            int isEnableEyeProtect = int.Parse(Read("EYEPROTECT", "IsEnableEyeProtect", "", strIniFilePath)) == 0 ? 0 : 255;
            double currentBlueProtect = double.Parse(Read("BLUEPROTECT", "CurrentBlueProtect", "", strIniFilePath));
            float r, g, b;
            r = float.Parse(Read("CIRCLE", "R", "", strIniFilePath));
            g = float.Parse(Read("CIRCLE", "G", "", strIniFilePath));
            b = float.Parse(Read("CIRCLE", "B", "", strIniFilePath));

            // Same divide-by-1000 scaling as the NVIDIA step.
            currentBlueProtect = currentBlueProtect / 1000;

            SetTemperatureForAMD(r, g, b, (uint)isEnableEyeProtect, currentBlueProtect);
            UninitAdlGamut();
        }

        /* get ini data */
        public static string Read(string Section, string Key, string NoText,string iniFilePath)
        {      
            // The given ini path is tried first, then a fixed SetColor.ini under Program Files;
            // with neither present the result is an empty string, not NoText.
            if (File.Exists(iniFilePath))
            {
                // Values longer than 1023 characters come back truncated to fit this
                // 1024-character buffer.
                StringBuilder temp = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, NoText, temp, 1024, iniFilePath);
                return temp.ToString();
            }
            else if (File.Exists(@"C:\Program Files\Galvorio\RenveDex\SetColor.ini"))
            {
                StringBuilder temp = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, NoText, temp, 1024, @"C:\Program Files\Galvorio\RenveDex\SetColor.ini");
                return temp.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /* set white point data */
        public static void SetWhitePointData()
        {
            // When white point is unsupported, adjustment is stored as disabled before returning.
            if (!FeatureManager.IsSupportWhitePoint())
            {
                ColorConfig.SetIsEnableWhitePoint(0);
                return;
            }
            string goldenData = "";
            if (!FeatureManager.GetWhitePointGoldenData(ref goldenData))
            {
                Logger.LoggerError("GetWhitePointGoldenData Failed!");
                return;
            }
            // The golden data goes to the native library before the first-adjust check, so it is
            // sent on every start where white point is supported.
            SetWhitePointGoldenData(new StringBuilder(goldenData));
            DISPLAY_TYPE displayType = DisplayQuery.GetDisplayType();

            IsFirstDefaultAdjust =  ColorConfig.GetIsFirstAdjust(0);

			// A stored 0 means the default white point was already applied, so nothing more runs.
			if (IsFirstDefaultAdjust == 0)
            {
                return;
            }

			EnterColorObject();

            if (displayType == DISPLAY_TYPE.DISPLAY_TYPE_AMD)
            {
                InitAdlGamut();
            }

            // Starts as enabled and is cleared only when a vendor call fails. A display that is
            // neither AMD nor INTEL_GAMUT keeps 1 and leaves IsFirstDefaultAdjust nonzero, so this
            // step repeats on the next start.
            IsEnableWhitePointAdjust = 1;
            if (displayType == DISPLAY_TYPE.DISPLAY_TYPE_AMD)
            {
                // The || short-circuits, so SetWhitePointForAmd runs only after InitWhitePointInfo
                // returns RET_OK. Success clears IsFirstDefaultAdjust so later starts skip this
                // block, while failure leaves it set for a retry.
                if (InitWhitePointInfo() != (int)ResultT.RET_OK || SetWhitePointForAmd() != (int)ResultT.RET_OK)
                {
                    IsEnableWhitePointAdjust = 0;
                    Logger.LoggerError("Set Default WhitePoint For Amd Failed!");
                }
                else
                {
                    IsFirstDefaultAdjust = 0;
                }
            }
            else
            {
                if (displayType == DISPLAY_TYPE.DISPLAY_TYPE_INTEL_GAMUT)
                {
                    if (InitWhitePointInfo() !=  (int)ResultT.RET_OK || SetWhitePointForIntel() != (int)ResultT.RET_OK)
                    {
                        IsEnableWhitePointAdjust = 0;
                        Logger.LoggerError("Set Default WhitePoint For Intel Failed!");
                    }
                    else
                    {
                        IsFirstDefaultAdjust = 0;
                    }
                }
            }
            if ( displayType == DISPLAY_TYPE.DISPLAY_TYPE_AMD)
            {
                UninitAdlGamut();
            }

            ExitColorObject();

            // Both results are persisted after the native session is closed.
            ColorConfig.SetIsEnableWhitePoint(IsEnableWhitePointAdjust);
            ColorConfig.SetIsFirstAdjust(IsFirstDefaultAdjust);
        }

        /// 写INI文件
        public static bool Write(string Section, string Key, string Value,string iniFilePath)
        {
            // Write targets the given path, else SetColor.ini under StartUri, whereas Read falls
            // back to a Program Files path; false means neither file exists or the API returned 0.
            if (File.Exists(iniFilePath))
            {
                if (WritePrivateProfileString(Section, Key, Value, iniFilePath) != 0)
                {
                    return true;
                }
                return false;
            }

            string filePath = ConfigurationManager.AppSettings["StartUri"] + "\\SetColor.ini";
            if (File.Exists(filePath))
            {
                if (WritePrivateProfileString(Section, Key, Value, filePath) != 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Built from StartCommUri, the same folder the color steps read SetColor.ini from.
        /// </summary>
        public static string INIFilePath { get { return ConfigurationManager.AppSettings["StartCommUri"] + "\\SetColor.ini";} }
    }
}
