/*
 * Reads and writes the smart camera feature flags, stored as integer values under a per-user
 * registry key, and turns them into a single CameraMode for callers. Each getter opens the key
 * fresh and reads a missing key as zero, empty or false, so absent settings count as off.
 * GetCurrentCameraStatus checks driver support, then the switch value, the product name and the
 * Windows webcam consent keys, and only then the four feature flags. The language helpers read the
 * user's locale name, reshape it into a resource-style tag and fall back to en_US when it is not
 * supported.
 */
using VelveNia.Core;
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace SmartCamera.Common
{
    /// <summary>
    /// Smart Camera Settings
    /// </summary>
    public enum CameraMode
    {
        OFF,
        CORRECT_SIGHT,
        FOCUS_PERSON,
        CUSTOM_BACKGROUND,
        BEAUTY_PERSON,
        /// <summary>
        /// Returned when two or more of the four feature flags are nonzero at the same time.
        /// </summary>
        MORE_THAN_ONE,
        /// <summary>
        /// Returned when the support check on HwSmartUITrans fails, before any registry value is
        /// read.
        /// </summary>
        FILTER_DRIVER_ERROR,
        /// <summary>
        /// Returned when the switch value is zero and either the product name differs from
        /// PRODUCT_VANGOGHH or another app is using the camera.
        /// </summary>
        CAMERA_CLOSE
    }


    /// <summary>
    /// Holds only static members, so no setting is cached and each call reflects what the registry
    /// holds at that moment.
    /// </summary>
    class Regist
    {
        /// <summary>
        ///  读取base路径下的int型注册表项
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="item">关键项</param>
        /// <returns>对应的值</returns>
        private static int GetRegistInt(RegistryKey key, string path, string item)
        {
            // Opens read-only; a missing subkey yields 0, which callers read as the feature being
            // off.
            var reginit = key.OpenSubKey(path);
            if (reginit == null)
            {
                key.Close();
                return 0;
            }
            // Convert.ToInt32 turns a missing value (null) into 0, so an absent item also reads as
            // 0.
            int ret = Convert.ToInt32(reginit.GetValue(item));
            reginit.Close();
            key.Close();
            return ret;
        }

        /// <summary>
        /// Returns the names of the direct subkeys of path, or an empty list when path does not
        /// exist, so callers can loop without a null check.
        /// </summary>
        private static List<string> GetSubRegKeyNames(RegistryKey key, string path)
        {
            List<string> listValues = new List<string>();
            var reginit = key.OpenSubKey(path);
            if (reginit == null)
            {
                key.Close();
                return listValues;
            }
            listValues.AddRange(reginit.GetSubKeyNames());
            reginit.Close();
            key.Close();
            return listValues;
        }

        /// <summary>
        /// Reports whether the app whose consent key is at path is using the camera now: a
        /// LastUsedTimeStop value of 0 counts as in use, while a missing key or a missing value
        /// counts as not in use.
        /// </summary>
        private static bool IsRegCameraUsed(RegistryKey key, string path)
        {
            var reginit = key.OpenSubKey(path);
            if (reginit == null)
            {
                key.Close();
                return false;
            }
            var retValue = reginit.GetValue(WINDOWS_CAMERA_REG_KEY);
            if (retValue == null)
            {
                return false;
            }
            return Convert.ToInt64(retValue) == 0;
        }

        /// <summary>
        /// Value names under SMART_CAMERA_REG_PATH; each holds an integer, except the image path
        /// entry, which is read as a string.
        /// </summary>
        private static readonly string CORRECT_SIGHT_REG_KEY = "smart_camera_eye_correction";
        private static readonly string FOCUS_PERSON_REG_KEY = "smart_camera_person_track";
        private static readonly string CUSTOM_BACKGROUND_REG_KEY = "smart_camera_background_replacement";
        private static readonly string PRE_CUSTOM_BACKGROUND_REG_KEY = "pre_background_replacement";
        private static readonly string BEAUTY_PERSON_REG_KEY = "smart_camera_beauty_person";
        private static readonly string CUSTOM_BACKGROUND_IMAGE_PATH_REG_KEY = "smart_camera_background_image_path";
        private static readonly string CAMERA_CLOSE_REG_KEY = "smart_camera_switch";
        /// <summary>
        /// Value name read from each app's webcam consent subkey by IsRegCameraUsed.
        /// </summary>
        private static readonly string WINDOWS_CAMERA_REG_KEY = "LastUsedTimeStop";
        /// <summary>
        /// Subkey of the webcam consent path that groups desktop apps; IsLocalCameraUsed skips it
        /// in the first scan and scans its children separately.
        /// </summary>
        private static readonly string WINDOWS_CAMERA_NONPACKAGE_KEY = "NonPackaged";
        private static readonly string INIT_ALGORITHM_REG_KEY = "init_algorithm";
        public static readonly string PRODUCT_VANGOGHH = "VanGoghH";
        public static readonly string WINDOWS_CAMERA_REG_PATH = 
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";

        public static readonly string SMART_CAMERA_REG_PATH = 
            @"Software\Galvorio\PCManager\SmartCamera";
        /// <summary>
        /// A mode number for the custom background value; any nonzero mode, this one included,
        /// makes IsCustomBackgroudUsed return true.
        /// </summary>
        public static readonly int CUSTOM_BACKGROUND_MODE = 5;


        /// <summary>
        /// Every smart camera read goes through here, so all of them share GetRegistInt's
        /// zero-on-missing behavior.
        /// </summary>
        private static int GetCurCameraRegist(string item)
        {
            return GetRegistInt(Registry.CurrentUser, SMART_CAMERA_REG_PATH, item);
        }
        private static void SetCurCameraRegist(string item, int val)
        {
            RegistryKey key = Registry.CurrentUser;
            // Opens the key writable and creates it on the first write, so the setters work even
            // before any setting exists.
            var reginit = key.OpenSubKey(SMART_CAMERA_REG_PATH, true);
            if (reginit == null)
            {
                reginit = key.CreateSubKey(SMART_CAMERA_REG_PATH, true);

            }
            // An int argument is stored as a DWORD, which GetRegistInt reads back through
            // Convert.ToInt32.
            reginit.SetValue(item, val);
            reginit.Close();
            key.Close();
        }

        /// <summary>
        /// Checks run in order and the first match wins: driver support, then the switch, then the
        /// four feature flags.
        /// </summary>
        public static CameraMode GetCurrentCameraStatus()
        {
            // Without driver support, no registry value is read.
            if (!HwSmartUITrans.GetInstance().IsSupport())
            {
                return CameraMode.FILTER_DRIVER_ERROR;
            }
            int close;
            close = GetCurCameraRegist(CAMERA_CLOSE_REG_KEY);
            // Zero, including a missing value, means the camera switch is off; this only ends in
            // CAMERA_CLOSE when the product differs or another app holds the camera, and otherwise
            // evaluation goes on to the feature flags.
            if (close == 0)
            {
                Logger.Warn("[SmartCamera]SmartCamera GetProduct Info", "GetCurrentCameraStatus");
                string productName = HwSmartUITrans.GetInstance().GetProductNameString();
                if (productName != PRODUCT_VANGOGHH)
                {
                    return CameraMode.CAMERA_CLOSE;
                }
                if (IsLocalCameraUsed())
                {
                    return CameraMode.CAMERA_CLOSE;

                }
                Logger.Warn("[SmartCamera]SmartCamera Set CameraMode Close End", "GetCurrentCameraStatus");
            }
            int correctSight;
            correctSight = GetCurCameraRegist(CORRECT_SIGHT_REG_KEY);
            int focusPerson;
            focusPerson = GetCurCameraRegist(FOCUS_PERSON_REG_KEY);
            int customBackground;
            customBackground = GetCurCameraRegist(CUSTOM_BACKGROUND_REG_KEY);
            int beautyPerson;
            beautyPerson = GetCurCameraRegist(BEAUTY_PERSON_REG_KEY);
            // Worked example: correctSight=0, focusPerson=0, customBackground=5 and beautyPerson=0
            // fail this test and the next two, then pass the CUSTOM_BACKGROUND test; with
            // correctSight=1 and beautyPerson=1, every single-feature test fails and MORE_THAN_ONE
            // is returned.
            if (IsAllZero(correctSight, focusPerson, customBackground, beautyPerson))
            {
                return CameraMode.OFF;
            }
            if (IsAllZero(focusPerson, customBackground, beautyPerson))
            {
                return CameraMode.CORRECT_SIGHT;
            }
            if (IsAllZero(correctSight, customBackground, beautyPerson))
            {
                return CameraMode.FOCUS_PERSON;
            }
            if (IsAllZero(correctSight, focusPerson, beautyPerson))
            {
                return CameraMode.CUSTOM_BACKGROUND;
            }
            if (IsAllZero(correctSight, focusPerson, customBackground))
            {
                return CameraMode.BEAUTY_PERSON;
            }
            return CameraMode.MORE_THAN_ONE;
        }

        /// <summary>
        /// Returns true for an empty argument list, since no element can fail the test.
        /// </summary>
        public static bool IsAllZero(params int[] nums)
        {
            foreach (int i in nums)
            {
                if (i != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Any positive value means on; zero or a missing value means off.
        /// </summary>
        public static bool IsCorrectSightUsed()
        {
            return GetCurCameraRegist(CORRECT_SIGHT_REG_KEY) > 0;
        }

        public static bool IsBeautyPersonUsed()
        {
            return GetCurCameraRegist(BEAUTY_PERSON_REG_KEY) > 0;
        }

        public static bool IsFocusPersonUsed()
        {
            return GetCurCameraRegist(FOCUS_PERSON_REG_KEY) > 0;
        }

        public static bool IsCustomBackgroudUsed()
        {

            // Any positive mode counts as used, not only 1, so a stored mode of 5 also returns
            // true.
            return GetCurCameraRegist(CUSTOM_BACKGROUND_REG_KEY) > 0;
        }

        /// <summary>
        /// Returns the raw stored mode rather than a flag, or 0 when it is unset.
        /// </summary>
        public static int GetCustomBackgroundMode()
        {
            return GetCurCameraRegist(CUSTOM_BACKGROUND_REG_KEY);
        }

        /// <summary>
        /// Reads a separate value written by SetPreCustomBackground; GetCurrentCameraStatus does
        /// not look at it.
        /// </summary>
        public static int GetPreCustomBackgroundMode()
        {
            return GetCurCameraRegist(PRE_CUSTOM_BACKGROUND_REG_KEY);
        }

        public static string GetCustomBackgrondImagePath()
        {
            RegistryKey key = Registry.CurrentUser;
            var reginit = key.OpenSubKey(SMART_CAMERA_REG_PATH);
            if (reginit == null)
            {
                key.Close();
                return "";
            }
            // Convert.ToString turns a missing value into an empty string, which matches the
            // result for a missing key.
            string ret = Convert.ToString(reginit.GetValue(CUSTOM_BACKGROUND_IMAGE_PATH_REG_KEY));
            reginit.Close();
            key.Close();
            return ret;
        }

        public static void SetCorrectSightUsed(bool status)
        {
            // Convert.ToInt32 on a bool stores 1 for true and 0 for false.
            SetCurCameraRegist(CORRECT_SIGHT_REG_KEY, Convert.ToInt32(status));
        }

        public static void SetBeautyPersonUsed(bool status)
        {
            SetCurCameraRegist(BEAUTY_PERSON_REG_KEY, Convert.ToInt32(status));
        }

        public static void SetFocusPersonUsed(bool status)
        {
            SetCurCameraRegist(FOCUS_PERSON_REG_KEY, Convert.ToInt32(status));
        }

        public static void SetCustomBackground(int mode)
        {
            // Stores the mode as given, with no range check, so any int becomes the custom
            // background value.
            SetCurCameraRegist(CUSTOM_BACKGROUND_REG_KEY, mode);
        }

        public static void SetPreCustomBackground(int mode)
        {
            SetCurCameraRegist(PRE_CUSTOM_BACKGROUND_REG_KEY, mode);
        }

        /// <summary>
        /// Returns true as soon as any app under the webcam consent key is found using the camera;
        /// packaged apps are scanned first, then desktop apps under the NonPackaged subkey.
        /// </summary>
        public static bool IsLocalCameraUsed()
        {
            List<string> appIds = GetSubRegKeyNames(Registry.CurrentUser, WINDOWS_CAMERA_REG_PATH);
            foreach (var id in appIds)
            {
                // NonPackaged only groups other entries, so its own values are not checked here;
                // its children are checked in the second loop.
                if (id == WINDOWS_CAMERA_NONPACKAGE_KEY)
                {
                    continue;
                }
                if (IsRegCameraUsed(Registry.CurrentUser, WINDOWS_CAMERA_REG_PATH + @"\" + id))
                {
                    return true;
                }
            }
            // Desktop app entries sit one level deeper, below the NonPackaged subkey.
            string win7Path = WINDOWS_CAMERA_REG_PATH + @"\" + WINDOWS_CAMERA_NONPACKAGE_KEY;
            List<string> progPathes = GetSubRegKeyNames(Registry.CurrentUser, win7Path);
            foreach (var prog in progPathes)
            {
                if (IsRegCameraUsed(Registry.CurrentUser, win7Path + @"\" + prog))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsAlgoValid()
        {
            // A positive init_algorithm value means valid; a missing value or zero means not
            // valid.
            return GetCurCameraRegist(INIT_ALGORITHM_REG_KEY) > 0;
        }

        /// <summary>
        /// 获取当前Win11系统语种
        /// 比如：zh_CN，en_US
        /// </summary>
        /// <returns>当前Win11系统语种</returns>
        public static string GetCurrentLanguage()
        {
            // LocaleName comes from the user's regional settings; a missing key leaves the empty
            // string, which FormatLanguage turns into en_US.
            string curLanguage = string.Empty;
            RegistryKey key = Registry.CurrentUser;
            RegistryKey subKey = key.OpenSubKey(@"Control Panel\International", true);
            if (subKey != null)
            {
                curLanguage = Convert.ToString(subKey.GetValue("LocaleName"));
                subKey.Close();
            }
            key.Close();
            string result = FormatLanguage(curLanguage);
            // Any tag that is still not in the supported list after remapping falls back to en_US.
            if (!IsSupportLanguage(result))
            {
                result = "en_US";
            }
            return result;
        }

        /// <summary>
        /// 将系统语种格式化为资源语种
        /// 比如：zh_CN,en_US
        /// </summary>
        /// <returns>格式化后的语种</returns>
        public static string FormatLanguage(string language)
        {
            if (language == string.Empty)
            {
                return "en_US";
            }
            // Worked example: 'zh-CN' becomes 'ZH_CN', the separator is found at index 2, the left
            // part is lowercased to 'zh' and the result is 'zh_CN'; 'en' has no separator and
            // returns 'en_US'.
            string result = language.Replace('-', '_').ToUpper();
            int pos = result.IndexOf('_');
            if (pos == -1)
            {
                return "en_US";
            }
            string strLeft = result.Substring(0, pos).ToLower();
            // Everything after the first separator stays uppercase, so 'zh-Hans-CN' becomes
            // 'zh_HANS_CN', which then fails the support check.
            string strRight = result.Substring(pos);
            result = strLeft + strRight;
            string arabicLanguages = "ar_AE|ar_TD|ar_JO|ar_IQ|ar_YE|ar_SY|ar_TN|ar_SO|ar_SD|ar_001|ar_IL|ar_SS|ar_QA|ar_ER|ar_DJ|\r\n                            ar_EG|ar_PS|ar_BH|ar_MA|ar_MR|ar_KW|ar_KM|ar_DZ|ar_OM|ar_LB";
            // Contains does a substring match on the pipe-separated list, so each listed regional
            // Arabic tag maps to ar_SA; the Spanish list below maps its regions to es_MX the same
            // way.
            if (arabicLanguages.Contains(result))
            {
                result = "ar_SA";
            }
            string spanishLanguages = "es_UY|es_GT|es_EC|es_CO|es_CR|es_DO|es_NI|es_PY|es_PA|es_CL|es_HN|es_BO|es_PE|es_SV";
            if (spanishLanguages.Contains(result))
            {
                result = "es_MX";
            }
            if (result == "ru_KZ")
            {
                result = "ru_RU";
            }
            return result;
        }

        /// <summary>
        /// 判断当前语种是否支持
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static bool IsSupportLanguage(string language)
        {
            string supportLanguages = "ar_SA|cs_CZ|da_DK|de_DE|el_GR|en_GB|en_US|es_ES|es_MX|fi_FI|fr_CA|fr_FR|\r\n                it_IT|ja_JP|ko_KR|nb_NO|nl_NL|pl_PL|pt_PT|ru_RU|sv_SE|th_TH|tr_TR|zz_ZX|zh_CN";
            // Substring test against the pipe-separated list; a tag such as 'de_DE' matches
            // directly.
            return supportLanguages.Contains(language);
        }

        public static string FormatResPath(string path)
        {
            return "pack://SiteOfOrigin:,,,/" + path;
        }
    }
}
