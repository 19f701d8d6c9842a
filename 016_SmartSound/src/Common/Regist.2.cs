/*
 * Reads and writes the integer and string registry values behind the sound settings: BridaFen
 * microphone options, silent space, headset, peer noise reduction, phone calling and power saving.
 * It also works out the UI language code. Every public accessor is a one-line wrapper that passes
 * a fixed path and value name to one private helper per hive and operation. Getters fill a ref
 * argument rather than returning a value, so a caller's existing value survives whenever a helper
 * returns early or catches an exception. Current-user values can be written; local-machine values
 * are only read.
 */
using System;
using BelvaRel.Util;
using Microsoft.Win32;

namespace SmartSound.Common
{
    internal class Regist
    {
        /// <summary>
        /// Current-user key that holds all the writable BridaFen settings; each value name below is
        /// used by one Get/Set pair.
        /// </summary>
        private static readonly string GALVORIO_SOUND_REG_DIR = "Software\\Galvorio\\PCManager\\BridaFen";
        private static readonly string GALVORIO_SOUND_PRIVACY_REG_KEY = "BridaFenPrivacyStatus";
        private static readonly string GALVORIO_SOUND_MICROPHONE_MODE_REG_KEY = "BridaFenMicrophoneMode";
        private static readonly string GALVORIO_SOUND_MICROPHONE_MAIN_MODE_REG_KEY = "BridaFenMicrophoneMainMode";
        private static readonly string GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY = "BridaFenMicrophoneIntelligentNR";
        private static readonly string GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY = "BridaFenMicrophonePeerNR";
        private static readonly string GALVORIO_SOUND_MICROPHONE_IS_ALGORITHM_REG_KEY = "BridaFenMicrophoneIsAlgorithm";

        private static readonly string SILENT_SPACE_REG_DIR = "Software\\Galvorio\\PCManager\\SilentSpace";
        private static readonly string SILENT_SPACE_STATUS_REG_KEY = "SilentSpaceStatus";

        /// <summary>
        /// The headset, phone-calling, peer NR and power-save paths are all read through the
        /// local-machine helpers.
        /// </summary>
        private static readonly string HEADPHONE_MODE_REG_DIR = "Software\\HWAudio\\Headset";
        private static readonly string HEADPHONE_MODE_REG_KEY = "HeadsetStatus";
        private static readonly string HEADPHONE_MODE_CAPTURE_REG_KEY = "HeadsetCapture";

        private static readonly string PHONE_CALLING_REG_DIR = "Software\\HWAudio\\SmartMode";
        private static readonly string PHONE_CALLING_STATUS_REG_KEY = "SmartMode";

        private static readonly string PEER_NR_REG_DIR = "Software\\HWAudio\\BridaFen";
        private static readonly string PEER_NR_STATUS_REG_KEY = "PeerNRShowStatus";

        private static readonly string BRIDAFEN_VERSION_REG_KEY = "BridaFenVersion";

        private static readonly string POWER_SAVE_MODE_REG_DIR = "Software\\PCManager\\MBAPowerManager";
        private static readonly string POWER_SAVE_MODE_SUPPORT_REG_KEY = "IsEnablePerfAdjust";
        private static readonly string POWER_SAVE_MODE_STATUS_REG_KEY = "PerfSettingStatus";
        /// <summary>
        /// Missing key gives 0, and a missing value also gives 0 because Convert.ToInt32(null) is
        /// 0. Null arguments or any exception, such as a non-numeric string that cannot be
        /// converted, leave val unchanged.
        /// </summary>
        private static void GetCurUserRegistInt(String path, String item, ref int val)
        {
            if ((path == null) || (item == null))
            {
                Logger.Error("Write registor with null path or item.");
                return;
            }

            try
            {
                RegistryKey hive = Registry.CurrentUser;
                RegistryKey subKey = hive.OpenSubKey(path);
                // Only the key's absence sets the default here; a key that exists but lacks the
                // value is handled by the conversion below.
                if ((subKey == null))
                {
                    val = 0;
                    hive.Close();
                    return;
                }

                val = Convert.ToInt32(subKey.GetValue(item));
                subKey.Close();
                hive.Close();
            }
            catch
            {
                Logger.Error("Get CurrentUser registor int value error!");
            }
        }

        public static void GetCurrentBridaFenPrivacyStatus(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_PRIVACY_REG_KEY, ref value);
        }

        public static void GetCurrentBridaFenMicrophoneMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MODE_REG_KEY, ref value);
        }

        public static void SetCurrentSilentSpaceStatus(int value)
        {
            SetCurUserRegistInt(SILENT_SPACE_REG_DIR, SILENT_SPACE_STATUS_REG_KEY, value);
        }

        public static void GetCurrentBridaFenPeerNR(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY, ref value);
        }

        public static void GetCurrentBridaFenIntelligentNoiseReductionMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY, ref value);
        }

        public static void GetCurrentBridaFenMicrophoneMainMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MAIN_MODE_REG_KEY, ref value);
        }

        /// <summary>
        /// The version is read from HKLM under the HWAudio path, which it shares with the peer NR
        /// status. It does not come from the HKCU directory that holds the other BridaFen values.
        /// </summary>
        public static void GetCurrentBridaFenVersion(ref int value)
        {
            GetLocalMachineRegistInt(PEER_NR_REG_DIR, BRIDAFEN_VERSION_REG_KEY, ref value);
        }

        public static void GetCurrentBridaFenIsAlgorithm(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_IS_ALGORITHM_REG_KEY, ref value);
        }

        /// <summary>
        /// Creates the key path if it does not exist yet, so the first save on a fresh profile
        /// succeeds; failures are logged and swallowed, and the caller is not told.
        /// </summary>
        private static void SetCurUserRegistInt(string path, string item, int val)
        {
            if ((path == null) || (item == null))
            {
                Logger.Error("Write registor with null path or item.");
                return;
            }

            try
            {
                RegistryKey hive = Registry.CurrentUser;
                RegistryKey subKey = hive.OpenSubKey(path, true);
                if ((subKey == null))
                {
                    subKey = hive.CreateSubKey(path, true);
                }
                subKey.SetValue(item, val);
                subKey.Close();
                hive.Close();
            }
            catch
            {
                Logger.Error("Set CurrentUser registor int value error!");
            }
        }

        public static void SetCurrentBridaFenMicrophoneMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MODE_REG_KEY, value);
        }

        public static void SetCurrentBridaFenPeerNR(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY, value);
        }

        public static void SetCurrentBridaFenIntelligentNoiseReductionMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY, value);
        }

        public static void SetCurrentBridaFenMicrophoneMainMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MAIN_MODE_REG_KEY, value);
        }

        public static void SetCurrentBridaFenIsAlgorithm(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_IS_ALGORITHM_REG_KEY, value);
        }



        /// <summary>
        /// Same contract as the current-user integer getter: 0 for a missing key or value,
        /// unchanged val on null arguments or exceptions.
        /// </summary>
        private static void GetLocalMachineRegistInt(String path, String item, ref int val)
        {
            if ((path == null) || (item == null))
            {
                Logger.Error("Write registor with null path or item.");
                return;
            }

            try
            {
                RegistryKey hive = Registry.LocalMachine;
                RegistryKey subKey = hive.OpenSubKey(path);
                if ((subKey == null))
                {
                    val = 0;
                    hive.Close();
                    return;
                }

                val = Convert.ToInt32(subKey.GetValue(item));
                subKey.Close();
                hive.Close();
            }
            catch
            {
                Logger.Error("Get LocalMachine registor int value error!");
            }
        }

        public static void GetCurrentHeadsetEnableStatus(ref int value)
        {
            GetLocalMachineRegistInt(HEADPHONE_MODE_REG_DIR, HEADPHONE_MODE_REG_KEY, ref value);
        }

        public static void GetCurrentPeerNREnableStatus(ref int value)
        {
            GetLocalMachineRegistInt(PEER_NR_REG_DIR, PEER_NR_STATUS_REG_KEY, ref value);
        }


        public static void GetCurrentHeadsetCaptureEnableStatus(ref int value)
        {
            GetLocalMachineRegistInt(HEADPHONE_MODE_REG_DIR, HEADPHONE_MODE_CAPTURE_REG_KEY, ref value);
        }

        public static void GetPowerSaveModeSupportStatus(ref int value)
        {
            GetLocalMachineRegistInt(POWER_SAVE_MODE_REG_DIR, POWER_SAVE_MODE_SUPPORT_REG_KEY, ref value);
        }

        public static void GetPowerSaveModeStatus(ref int value)
        {
            GetLocalMachineRegistInt(POWER_SAVE_MODE_REG_DIR, POWER_SAVE_MODE_STATUS_REG_KEY, ref value);
        }

        /// <summary>
        /// String variant: a missing key yields "", and a missing value also yields "" because
        /// Convert.ToString of a null object returns an empty string.
        /// </summary>
        private static void GetLocalMachineRegistStr(String path, String item, ref string val)
        {
            if ((path == null) || (item == null))
            {
                Logger.Error("Write registor with null path or item.");
                return;
            }

            try
            {
                RegistryKey hive = Registry.LocalMachine;
                RegistryKey subKey = hive.OpenSubKey(path);
                if ((null == subKey))
                {
                    val = "";
                    hive.Close();
                    return;
                }

                val = Convert.ToString(subKey.GetValue(item));
                subKey.Close();
                hive.Close();
            }
            catch
            {
                Logger.Error("Get LocalMachine registor string value error!");
            }
        }

        public static void GetCurrentPhoneCallingStatus(ref string value)
        {
            GetLocalMachineRegistStr(PHONE_CALLING_REG_DIR, PHONE_CALLING_STATUS_REG_KEY, ref value);
        }

        /// <summary>
        /// Sets val true only when the key opens and the named value is present; the value's
        /// content is never looked at, so a stored 0 still counts as existing.
        /// </summary>
        private static void IsCurUserRegistExists(String path, String item, ref bool val)
        {
            if ((path == null) || (item == null))
            {
                Logger.Error("Write registor with null path or item.");
                return;
            }

            try
            {
                RegistryKey hive = Registry.CurrentUser;
                RegistryKey subKey = hive.OpenSubKey(path);
                if ((subKey == null))
                {
                    val = false;
                    hive.Close();
                    return;
                }
                // Assumed present, then cleared if GetValue finds no such value name.
                val = true;
                if ((subKey.GetValue(item) == null))
                {
                    val = false;
                }

                subKey.Close();
                hive.Close();
            }
            catch
            {
                Logger.Error("Get CurrentUser registor int value error!");
            }
        }

        public static void GetIsBridaFenPeerNRExists(ref bool value)
        {
            IsCurUserRegistExists(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY, ref value);
        }

        public static void GetIsBridaFenIntelligentNRExists(ref bool value)
        {
            IsCurUserRegistExists(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY, ref value);
        }

        /// <summary>
        /// Local-machine twin of the existence check above, with the same true-only-if-present
        /// rule.
        /// </summary>
        private static void IsLocalMachineRegistExists(String path, String item, ref bool val)
        {
            if ((path == null) || (item == null))
            {
                Logger.Error("Write registor with null path or item.");
                return;
            }

            try
            {
                RegistryKey hive = Registry.LocalMachine;
                RegistryKey subKey = hive.OpenSubKey(path);
                if ((subKey == null))
                {
                    val = false;
                    hive.Close();
                    return;
                }
                val = true;
                if ((subKey.GetValue(item) == null))
                {

                    val = false;
                }

                subKey.Close();
                hive.Close();
            }
            catch
            {
                Logger.Error("Get CurrentUser registor int value error!");
            }
        }

        public static void GetIsHeadsetCaptureExists(ref bool value)
        {
            IsLocalMachineRegistExists(HEADPHONE_MODE_REG_DIR, HEADPHONE_MODE_CAPTURE_REG_KEY, ref value);
        }

        /// <summary>
        /// Reads the user's LocaleName (for example "fr-CA"), normalises it and falls back to
        /// "en_US" when the result is not in the supported list.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string language = string.Empty;
            RegistryKey hive = Registry.CurrentUser;
            RegistryKey subKey = hive.OpenSubKey(@"Control Panel\International", true);
            if (subKey != null)
            {
                language = Convert.ToString(subKey.GetValue("LocaleName"));
                subKey.Close();
            }
            hive.Close();

            // An unreadable key leaves language empty, which FormatLanguage already maps to
            // "en_US".
            string lang = FormatLanguage(language);
            if (!IsSupportLanguage(lang))
            {
                lang = "en_US";
            }

            return lang;
        }

        /// <summary>
        /// Turns a culture name such as "es-CO" into the underscore form and folds regional
        /// variants onto one supported code. Trace: "es-CO" becomes "ES_CO", then "es_CO", then
        /// matches the Spanish list and becomes "es_MX".
        /// </summary>
        public static string FormatLanguage(string language)
        {
            if (language == string.Empty)
            {
                return "en_US";
            }

            // Upper-casing the whole string first and then lower-casing only the part before the
            // first underscore gives a lower-case language and an upper-case remainder.
            string language_test = language.Replace('-', '_').ToUpper();
            int index = language_test.IndexOf('_');
            if (index == -1)
            {
                return "en_US";
            }

            // The suffix keeps its leading underscore and everything after it. For example,
            // "zh-Hans-CN" becomes "zh_HANS_CN", which is not in the supported list, so
            // GetCurrentLanguage answers "en_US".
            string languagePrefix = language_test.Substring(0, index).ToLower();
            string regionSuffix = language_test.Substring(index);
            language_test = languagePrefix + regionSuffix;
            // Arabic regional variants all map to ar_SA. The check is a substring search in this
            // pipe-separated text, not an exact list lookup.
            string languages = @"ar_AE|ar_TD|ar_JO|ar_IQ|ar_YE|ar_SY|ar_TN|ar_SO|ar_SD|ar_001|ar_IL|ar_SS|ar_QA|ar_ER|ar_DJ|
                            ar_EG|ar_PS|ar_BH|ar_MA|ar_MR|ar_KW|ar_KM|ar_DZ|ar_OM|ar_LB";
            if (languages.Contains(language_test))
            {
                language_test = "ar_SA";
            }

            // Latin-American Spanish variants map to es_MX, again by substring search.
            string languages_test_sp = @"es_UY|es_GT|es_EC|es_CO|es_CR|es_DO|es_NI|es_PY|es_PA|es_CL|es_HN|es_BO|es_PE|es_SV";
            if (languages_test_sp.Contains(language_test))
            {
                language_test = "es_MX";
            }

            // Kazakhstan Russian is the only Russian variant that is remapped; for example,
            // "ru-KZ" becomes "ru_RU".
            if (language_test == "ru_KZ")
            {
                language_test = "ru_RU";
            }

            return language_test;
        }

        /// <summary>
        /// Supported codes are matched as substrings of this pipe-separated text, so a code must
        /// appear exactly as written here to be accepted.
        /// </summary>
        public static bool IsSupportLanguage(string language)
        {
            string languages = @"ar_SA|cs_CZ|da_DK|de_DE|el_GR|en_GB|en_US|es_ES|es_MX|fi_FI|fr_CA|fr_FR|
                it_IT|ja_JP|ko_KR|nb_NO|nl_NL|pl_PL|pt_PT|ru_RU|sv_SE|th_TH|tr_TR|zz_ZX|zh_CN";

            return languages.Contains(language);
        }
    }
}
