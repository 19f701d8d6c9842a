/*
 * Wraps the external library's static color-field manager so the app can read and switch the
 * screen's color mode, in particular web mode and e-book mode. Types and MethodInfos are looked up
 * lazily by reflection and cached in static fields. Because the getters are first touched inside
 * Call's lambdas, the assembly is loaded only after the signature check passes and with the
 * working directory already switched. Each public method returns false both when the answer is no
 * and when anything in the chain fails.
 */
using System;
using System.Reflection;

namespace EyeProtect.LCDInterface
{
    /// <summary>
    /// Values of this enum are parsed from the external GetCurrentColorField result and passed as
    /// arguments to SetColorField and IsSupportField.
    /// </summary>
    public enum ColorFieldMode
    {
        DEFAULT_MODE = 0, //初始模式
        SRGB_MODE = 1,    //广色域，已废弃，请勿使用
        P3_MODE = 2,      //DCI-P3
        WEB_MODE = 3,     //SRGB
        DIGITAL_MODE = 4, //NTSC
        PHOTO_MODE = 5,   //Adobe-RGB
        DESIGN_MODE = 6,  //DCI-P3
        EBOOK_MODE = 7,   //阅读模式
        HDTV_MODE = 8,   //黑白电视
        DIGITAL_D65_MODE = 9,   //NTSC D65 白场模式
        MODE_BUTT = 10
    };

    internal class CallLCDColorField : CallLCD
    {
        private static Type colorFieldManagerType;
        private static MethodInfo isSupportFieldMethod;
        private static MethodInfo getCurrentColorFieldMethod;
        private static MethodInfo setColorFieldMethod;
        private static MethodInfo resetDefaultColorFieldMethod; 

        private static Type ColorFieldManagerType
        {
            get
            {
                // If GetType finds nothing, the field stays null, so the lookup is repeated on the
                // next call and the GetMethod access that follows throws inside Call.
                if (colorFieldManagerType == null)
                {
                    var assembly = Assembly.LoadFrom(LCDPath);
                    colorFieldManagerType = assembly.GetType($"{LCDAssembly}.ColorFieldManager");
                }
                return colorFieldManagerType;
            }
        }

        /// <summary>
        /// bool IsSupportField(ColorFieldMode)方法信息
        /// </summary>
        private static MethodInfo IsSupportFieldMethod
        {
            get
            {
                if (isSupportFieldMethod == null)
                {
                    // Lookups ignore case and take public static members only, which is why every
                    // Invoke below passes null as the target.
                    isSupportFieldMethod = ColorFieldManagerType.GetMethod("IsSupportField", BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                }
                return isSupportFieldMethod;
            }
        }



        /// <summary>
        /// ColorFieldMode GetCurrentColorField()方法信息
        /// </summary>
        private static MethodInfo GetCurrentColorFieldMethod
        {
            get
            {
                if (getCurrentColorFieldMethod == null)
                {
                    getCurrentColorFieldMethod = ColorFieldManagerType.GetMethod("GetCurrentColorField", BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                }
                return getCurrentColorFieldMethod;
            }
        }

        /// <summary>
        /// bool SetColorField(ColorFieldMode)方法信息
        /// </summary>
        private static MethodInfo SetColorFieldMethod
        {
            get
            {
                if (setColorFieldMethod == null)
                {
                    setColorFieldMethod = ColorFieldManagerType.GetMethod("SetColorField", BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                }
                return setColorFieldMethod;
            }
        }



        /// <summary>
        /// bool ResetDefaultColorField()方法信息
        /// </summary>
        private static MethodInfo ResetDefaultColorFieldMethod
        {
            get
            {
                if (resetDefaultColorFieldMethod == null)
                {
                    resetDefaultColorFieldMethod = ColorFieldManagerType.GetMethod("ResetDefaultColorField", BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                }
                return resetDefaultColorFieldMethod;
            }
        }

        /// <summary>
        /// 电子阅读模式是否打开
        /// </summary>
        /// <returns></returns>
        public static bool IsEBookOpened()
        {
            return Call(() =>
            {
                var ret = GetCurrentColorFieldMethod.Invoke(null, null);
                // TryParse accepts a member name or a number, so a result whose ToString gives
                // "EBOOK_MODE" or "7" both match. A null result throws here, and Call turns that
                // into false.
                if (Enum.TryParse<ColorFieldMode>(ret.ToString(), out var mode))
                {
                    return mode == ColorFieldMode.EBOOK_MODE;
                }
                return false;
            });
        }

        /// <summary>
        /// 标准色域是否打开
        /// </summary>
        /// <returns></returns>
        public static bool IsSRGBOpened()
        {
            return Call(() =>
            {
                var ret = GetCurrentColorFieldMethod.Invoke(null, null);
                if (Enum.TryParse<ColorFieldMode>(ret.ToString(), out var mode))
                {
                    // WEB_MODE is the member this file treats as sRGB, the same one that OpenSRGB
                    // sets and IsSupportSRGB asks about.
                    return mode == ColorFieldMode.WEB_MODE;
                }
                return false;
            });
        }

        public static bool IsSupportSRGB()
        {
            return Call(() =>
            {
                // Any result that is not a bool counts as unsupported.
                var ret = IsSupportFieldMethod.Invoke(null, new object[] { ColorFieldMode.WEB_MODE });
                if (ret is bool b)
                {
                    return b;
                }
                return false;
            });
        }

        public static bool OpenSRGB()
        {
            return Call(() =>
            {
                var ret = SetColorFieldMethod.Invoke(null, new object[] { ColorFieldMode.WEB_MODE });
                if (ret is bool b)
                {
                    return b;
                }
                return false;
            });
        }

        public static bool CloseSRGB()
        {
            return Call(() =>
            {
                // Closing does not restore the mode that was active before OpenSRGB; it always
                // sets DEFAULT_MODE.
                var ret = SetColorFieldMethod.Invoke(null, new object[] { ColorFieldMode.DEFAULT_MODE });
                if (ret is bool b)
                {
                    return b;
                }
                return false;
            });
        }
    }
}
