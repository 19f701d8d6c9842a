/*
 * Wraps the external library's eye-protection class so the app can query support and state and
 * switch the mode on or off. Unlike the color-field wrapper, these members are instance methods:
 * one object is created by reflection on first use and shared by every later call. The type, the
 * instance and the MethodInfos are cached lazily in static fields. They are first touched inside
 * Call, after the signature check and with the working directory switched.
 */
using System;
using System.Reflection;

namespace EyeProtect.LCDInterface
{
    internal class CallLCDEyeProtection : CallLCD
    {
        private static Type eyeProtectionType;
        private static object eyeProtectionInstance;
        private static MethodInfo isSupportEyeProtectionMethod;
        private static MethodInfo isEyeProtectionOpenedMethod;
        private static MethodInfo openEyeProtectionMethod;
        private static MethodInfo closeEyeProtectionMethod;

        private static Type EyeProtectionType
        {
            get
            {
                if (eyeProtectionType == null)
                {
                    var assembly = Assembly.LoadFrom(LCDPath);
                    eyeProtectionType = assembly.GetType($"{LCDAssembly}.EyeProtection");
                }
                return eyeProtectionType;
            }
        }

        private static object EyeProtectionInstance
        {
            get
            {
                // The instance is never replaced once created, so any state the external object
                // keeps carries over across all later calls from the view, the view model and the
                // module.
                if (eyeProtectionInstance == null)
                {
                    eyeProtectionInstance = EyeProtectionType.Assembly.CreateInstance(EyeProtectionType.FullName);
                }
                return eyeProtectionInstance;
            }
        }

        /// <summary>
        /// bool IsSupportEyeProtection()方法信息
        /// </summary>
        private static MethodInfo IsSupportEyeProtectionMethod
        {
            get
            {
                if (isSupportEyeProtectionMethod == null)
                {
                    // GetMethod without binding flags finds public members only and matches the
                    // name case-sensitively. An overloaded name makes it throw
                    // AmbiguousMatchException, which Call catches and reports as false.
                    isSupportEyeProtectionMethod = EyeProtectionType.GetMethod("IsSupportEyeProtection");
                }
                return isSupportEyeProtectionMethod;
            }
        }

        /// <summary>
        /// bool IsEyeProtectionOpened()方法信息
        /// </summary>
        private static MethodInfo IsEyeProtectionOpenedMethod
        {
            get
            {
                if (isEyeProtectionOpenedMethod == null)
                {
                    isEyeProtectionOpenedMethod = EyeProtectionType.GetMethod("IsEyeProtectionOpened");
                }
                return isEyeProtectionOpenedMethod;
            }
        }



        /// <summary>
        /// bool OpenEyeProtection()方法信息
        /// </summary>
        private static MethodInfo OpenEyeProtectionMethod
        {
            get
            {
                if (openEyeProtectionMethod == null)
                {
                    openEyeProtectionMethod = EyeProtectionType.GetMethod("OpenEyeProtection");
                }
                return openEyeProtectionMethod;
            }
        }

        /// <summary>
        /// bool CloseEyeProtection()方法信息
        /// </summary>
        private static MethodInfo CloseEyeProtectionMethod
        {
            get
            {
                if (closeEyeProtectionMethod == null)
                {
                    closeEyeProtectionMethod = EyeProtectionType.GetMethod("CloseEyeProtection");
                }
                return closeEyeProtectionMethod;
            }
        }

        /// <summary>
        /// 检查是否支持联动中心使用
        /// </summary>
        /// <returns>true：支持 false: 不支持</returns>
        public static bool IsSupportControlCenter()
        {
            // The module uses this at start-up to decide whether the view is registered at all. A
            // false here covers a missing, unsigned or failing library as well as a real "not
            // supported".
            return Call(() =>
            {
                var ret = IsSupportEyeProtectionMethod.Invoke(EyeProtectionInstance, null);
                if (ret is bool b)
                {
                    return b;
                }
                return false;
            });
        }

        /// <summary>
        /// 检查是否已经打开了护眼模式
        /// </summary>
        /// <returns>true: 已开启 false: 已关闭</returns>
        public static bool IsOpened()
        {
            return Call(() =>
            {
                // Both the view and the view model call this on every refresh; it only reports
                // state and does not change it.
                var ret = IsEyeProtectionOpenedMethod.Invoke(EyeProtectionInstance, null);
                if (ret is bool b)
                {
                    return b;
                }
                return false;
            });
        }

        /// <summary>
        /// 开启护眼模式
        /// </summary>
        /// <returns>true: 成功 false: 失败</returns>
        public static bool Open()
        {
            return Call(() =>
            {
                // Only a true result lets the view flip its shared active flag; false leaves the
                // button state as it was.
                var ret = OpenEyeProtectionMethod.Invoke(EyeProtectionInstance, null);
                if (ret is bool b)
                {
                    return b;
                }
                return false;
            });
        }

        /// <summary>
        /// 关闭护眼模式
        /// </summary>
        /// <returns></returns>
        public static bool Close()
        {
            return Call(() =>
            {
                // Follows the same contract as Open, but switches the mode off.
                var ret = CloseEyeProtectionMethod.Invoke(EyeProtectionInstance, null);
                if (ret is bool b)
                {
                    return b;
                }
                return false;
            });
        }
    }
}
