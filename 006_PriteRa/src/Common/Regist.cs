/*
 * Stores audio and power settings as named registry values and reads them back through static
 * accessors. Private helpers open one subkey under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE, read
 * or write a single value, then close the keys. The public methods only bind a fixed subkey path
 * and value name to one of those helpers. Per-user settings under the BridaFen and SilentSpace
 * keys are written, and most are also read back, while local-machine values are only ever read.
 * Results come back through ref parameters and failures are logged rather than thrown, so a failed
 * read can leave the caller's variable unchanged.
 */
using System;
using Microsoft.Win32;


namespace PriteRa.Common
{
    class Regist
    {
        /// <summary>
        /// Subkey relative to HKEY_CURRENT_USER that holds every per-user BridaFen value named by
        /// the constants below; the Set helper creates it on first write if it is absent.
        /// </summary>
        private static readonly string GALVORIO_SOUND_REG_DIR = "Software\\Galvorio\\PCManager\\BridaFen";

        private static readonly string GALVORIO_SOUND_PRIVACY_REG_KEY = "BridaFenPrivacyStatus";
        private static readonly string GALVORIO_SOUND_SPEAKER_MODE_REG_KEY = "BridaFenSpeakerMode";
        private static readonly string GALVORIO_SOUND_HEADPHONE_MODE_REG_KEY = "BridaFenHeadphoneMode";
        private static readonly string GALVORIO_SOUND_MICROPHONE_MODE_REG_KEY = "BridaFenMicrophoneMode";
        private static readonly string GALVORIO_SOUND_MICROPHONE_MAIN_MODE_REG_KEY = "BridaFenMicrophoneMainMode";
        private static readonly string GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY = "BridaFenMicrophoneIntelligentNR";
        private static readonly string GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY = "BridaFenMicrophonePeerNR";
        private static readonly string GALVORIO_SOUND_AUDIO_REMOTE_SHARE_REG_KEY = "BridaFenAudioRemoteShareStatus";
        private static readonly string GALVORIO_SOUND_MICROPHONE_AUTO_VOLUMN_REG_KEY = "BridaFenMicrophoneAutoVolumnStatus";
        private static readonly string GALVORIO_SOUND_MICROPHONE_IS_ALGORITHM_REG_KEY = "BridaFenMicrophoneIsAlgorithm";

        /// <summary>
        /// Only ever written by this class; no method here reads SilentSpaceStatus back.
        /// </summary>
        private static readonly string SILENT_SPACE_REG_DIR = "Software\\Galvorio\\PCManager\\SilentSpace";
        private static readonly string SILENT_SPACE_STATUS_REG_KEY = "SilentSpaceStatus";

        /// <summary>
        /// Read from HKEY_LOCAL_MACHINE, so these headset values are shared by every user and are
        /// never written here.
        /// </summary>
        private static readonly string HEADPHONE_MODE_REG_DIR = "Software\\HWAudio\\Headset";
        private static readonly string HEADPHONE_MODE_REG_KEY = "HeadsetStatus";
        private static readonly string HEADPHONE_MODE_CAPTURE_REG_KEY = "HeadsetCapture";

        private static readonly string PHONE_CALLING_REG_DIR = "Software\\HWAudio\\SmartMode";
        private static readonly string PHONE_CALLING_STATUS_REG_KEY = "SmartMode";

        /// <summary>
        /// Also read from HKEY_LOCAL_MACHINE; its PeerNRShowStatus is a different value from the
        /// per-user PeerNR setting under the BridaFen key above, and this key also carries the
        /// version number.
        /// </summary>
        private static readonly string PEER_NR_REG_DIR = "Software\\HWAudio\\BridaFen";
        private static readonly string PEER_NR_STATUS_REG_KEY = "PeerNRShowStatus";
        private static readonly string BRIDAFEN_VERSION_REG_KEY = "BridaFenVersion";

        /// <summary>
        /// Local-machine subkey holding both the power-save support flag and the current power-save
        /// state; both are read-only here.
        /// </summary>
        private static readonly string POWER_SAVE_MODE_REG_DIR = "Software\\PCManager\\MBAPowerManager";
        private static readonly string POWER_SAVE_MODE_SUPPORT_REG_KEY = "IsEnablePerfAdjust";
        private static readonly string POWER_SAVE_MODE_STATUS_REG_KEY = "PerfSettingStatus";

        /// <summary>
        /// Writes an Int32 under HKEY_CURRENT_USER. A null path or item is logged and nothing is
        /// written. Registry errors such as denied access are caught and logged, so callers get no
        /// signal that the write did not happen.
        /// </summary>
        private static void SetCurUserRegistInt(string path, string item, int val)
        {
            const string funcName = "SetCurUserRegistInt";
            if (null == path || null == item)
            {
                Logger.Error("Write registor with null path or item.", funcName);
                return;
            }

            try
            {
                RegistryKey pathky = Registry.CurrentUser;
                // Opened writable because SetValue on a key opened read-only throws.
                RegistryKey subky = pathky.OpenSubKey(path, true);
                //如果没有此项，就创建
                if (subky == null)
                {
                    // CreateSubKey builds any missing intermediate keys along the path, so a first
                    // write to a fresh profile still has a key to write into.
                    subky = pathky.CreateSubKey(path, true);
                }
                // Passing an int makes SetValue store it as a DWORD value, which is the form the
                // integer getters read back.
                subky.SetValue(item, val);
                subky.Close();
                pathky.Close();
            }
            catch (Exception e)
            {
                Logger.Error("Set CurrentUser registor int value error!", funcName);
            }
        }
        /// <summary>
        /// Reads an Int32 from HKEY_CURRENT_USER into val. A missing subkey yields 0, and so does a
        /// missing value, because GetValue returns null and Convert.ToInt32(null) is 0; callers
        /// therefore cannot tell an absent value from a stored 0 here and use IsCurUserRegistExists
        /// for that. A null path or item, or data that does not convert (such as non-numeric text),
        /// leaves val as the caller passed it.
        /// </summary>
        private static void GetCurUserRegistInt(string path, string item, ref int val)
        {
            const string funcName = "GetCurUserRegistInt";
            if (null == path || null == item)
            {
                Logger.Error("Write registor with null path or item.", funcName);
                return;
            }

            try
            {
                RegistryKey pathky = Registry.CurrentUser;
                // Opened read-only, since reading needs no write access.
                RegistryKey subky = pathky.OpenSubKey(path);
                if (subky == null)
                {
                    val = 0;
                    pathky.Close();
                    return;
                }

                // String data is parsed as well: a string value "3" yields 3.
                val = Convert.ToInt32(subky.GetValue(item));
                subky.Close();
                pathky.Close();
            }
            catch (Exception e)
            {
                Logger.Error("Get CurrentUser registor int value error!", funcName);
            }
        }

        /// <summary>
        /// Same lookup as GetCurUserRegistInt but under HKEY_LOCAL_MACHINE, with the same 0 result
        /// for a missing subkey or value and the same unchanged val on null arguments or a
        /// conversion error.
        /// </summary>
        private static void GetLocalMachineRegistInt(string path, string item, ref int val)
        {
            const string funcName = "GetLocalMachineRegistInt";
            if (null == path || null == item)
            {
                Logger.Error("Write registor with null path or item.", funcName);
                return;
            }

            try
            {
                RegistryKey pathky = Registry.LocalMachine;
                RegistryKey subky = pathky.OpenSubKey(path);
                if (subky == null)
                {
                    val = 0;
                    pathky.Close();
                    return;
                }

                val = Convert.ToInt32(subky.GetValue(item));
                subky.Close();
                pathky.Close();
            }
            catch (Exception e)
            {
                Logger.Error("Get LocalMachine registor int value error!", funcName);
            }
        }
        /// <summary>
        /// Reads a local-machine value as text. A missing subkey gives an empty string, and a
        /// missing value does too, since Convert.ToString of a null object returns String.Empty.
        /// Non-string data is formatted, so a DWORD 1 comes back as "1".
        /// </summary>
        private static void GetLocalMachineRegistStr(string path, string item, ref string val)
        {
            const string funcName = "GetLocalMachineRegistStr";
            if (null == path || null == item)
            {
                Logger.Error("Write registor with null path or item.", funcName);
                return;
            }

            try
            {
                RegistryKey pathky = Registry.LocalMachine;
                RegistryKey subky = pathky.OpenSubKey(path);
                if (subky == null)
                {
                    val = "";
                    pathky.Close();
                    return;
                }

                val = Convert.ToString(subky.GetValue(item));
                subky.Close();
                pathky.Close();
            }
            catch (Exception e)
            {
                Logger.Error("Get LocalMachine registor string value error!", funcName);
            }
        }

        /// <summary>
        /// Sets val to true only when both the subkey and the named value exist under
        /// HKEY_CURRENT_USER. The data itself is not examined, so a value storing 0 still counts as
        /// present. Null arguments or a registry error leave val unchanged.
        /// </summary>
        private static void IsCurUserRegistExists(string path, string item, ref bool val)
        {
            const string funcName = "IsCurUserRegistExists";
            if (null == path || null == item)
            {
                Logger.Error("Write registor with null path or item.", funcName);
                return;
            }
            try
            {
                RegistryKey pathky = Registry.CurrentUser;
                RegistryKey subky = pathky.OpenSubKey(path);
                if (subky == null)
                {
                    val = false;
                    pathky.Close();
                    return;
                }

                val = subky.GetValue(item) != null;
                subky.Close();
                pathky.Close();
            }
            catch (Exception e)
            {
                Logger.Error("Get CurrentUser registor int value error!", funcName);
            }
        }

        /// <summary>
        /// Local-machine counterpart of IsCurUserRegistExists with the same rule: true only when
        /// subkey and value are both present.
        /// </summary>
        private static void IsLocalMachineRegistExists(string path, string item, ref bool val)
        {
            const string funcName = "IsLocalMachineRegistExists";
            if (null == path || null == item)
            {
                Logger.Error("Write registor with null path or item.", funcName);
                return;
            }
            try
            {
                RegistryKey pathky = Registry.LocalMachine;
                RegistryKey subky = pathky.OpenSubKey(path);
                if (subky == null)
                {
                    val = false;
                    pathky.Close();
                    return;
                }

                val = subky.GetValue(item) != null;
                subky.Close();
                pathky.Close();
            }
            catch (Exception e)
            {
                Logger.Error("Get CurrentUser registor int value error!", funcName);
            }
        }

        /// <summary>
        /// Reads the machine-wide headset status; 0 when the key or value is absent.
        /// </summary>
        public static void GetCurrentHeadsetEnableStatus(ref int value)
        {
            GetLocalMachineRegistInt(HEADPHONE_MODE_REG_DIR, HEADPHONE_MODE_REG_KEY, ref value);
        }

        /// <summary>
        /// Pair with GetIsHeadsetCaptureExists to tell an absent capture value from a stored 0,
        /// which this getter reports identically.
        /// </summary>
        public static void GetCurrentHeadsetCaptureEnableStatus(ref int value)
        {
            GetLocalMachineRegistInt(HEADPHONE_MODE_REG_DIR, HEADPHONE_MODE_CAPTURE_REG_KEY, ref value);
        }

        public static void GetCurrentPeerNREnableStatus(ref int value)
        {
            GetLocalMachineRegistInt(PEER_NR_REG_DIR, PEER_NR_STATUS_REG_KEY, ref value);
        }

        /// <summary>
        /// The version is read as an integer, so a version stored as non-numeric text fails
        /// conversion and leaves value unchanged.
        /// </summary>
        public static void GetCurrentBridaFenVersion(ref int value)
        {
            GetLocalMachineRegistInt(PEER_NR_REG_DIR, BRIDAFEN_VERSION_REG_KEY, ref value);
        }

        /// <summary>
        /// Unlike the other getters this returns text, so a DWORD stored here arrives as its
        /// decimal digits.
        /// </summary>
        public static void GetCurrentPhoneCallingStatus(ref string value)
        {
            GetLocalMachineRegistStr(PHONE_CALLING_REG_DIR, PHONE_CALLING_STATUS_REG_KEY, ref value);
        }

        /// <summary>
        /// This writes under a separate SilentSpace key, not the BridaFen key used by the other
        /// setters.
        /// </summary>
        public static void SetCurrentSilentSpaceStatus(int value)
        {
            SetCurUserRegistInt(SILENT_SPACE_REG_DIR, SILENT_SPACE_STATUS_REG_KEY, value);
        }

        /// <summary>
        /// Per-user value; reads 0 until SetCurrentBridaFenPrivacyStatus has written it at least
        /// once for this user.
        /// </summary>
        public static void GetCurrentBridaFenPrivacyStatus(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_PRIVACY_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenPrivacyStatus(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_PRIVACY_REG_KEY, value);
        }
        public static void GetCurrentBridaFenSpeakerMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_SPEAKER_MODE_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenSpeakerMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_SPEAKER_MODE_REG_KEY, value);
        }

        public static void GetCurrentBridaFenHeadphoneMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_HEADPHONE_MODE_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenHeadphoneMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_HEADPHONE_MODE_REG_KEY, value);
        }

        public static void GetCurrentBridaFenMicrophoneMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MODE_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenMicrophoneMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MODE_REG_KEY, value);
        }

        public static void GetCurrentBridaFenMicrophoneMainMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MAIN_MODE_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenMicrophoneMainMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_MAIN_MODE_REG_KEY, value);
        }

        public static void GetCurrentBridaFenIntelligentNoiseReductionMode(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenIntelligentNoiseReductionMode(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY, value);
        }

        /// <summary>
        /// Per-user PeerNR setting; not the same value as the machine-wide PeerNRShowStatus read by
        /// GetCurrentPeerNREnableStatus.
        /// </summary>
        public static void GetCurrentBridaFenPeerNR(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenPeerNR(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY, value);
        }

        /// <summary>
        /// Lets callers distinguish a PeerNR setting never written for this user from one stored as
        /// 0, which GetCurrentBridaFenPeerNR reports identically.
        /// </summary>
        public static void GetIsBridaFenPeerNRExists(ref bool value)
        {
            IsCurUserRegistExists(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_PEER_NR_MODE_REG_KEY, ref value);
        }

        /// <summary>
        /// Same existence check, for the intelligent noise reduction value.
        /// </summary>
        public static void GetIsBridaFenIntelligentNRExists(ref bool value)
        {
            IsCurUserRegistExists(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_INTELLIGENT_NOISE_REDUCTION_MODE_REG_KEY, ref value);
        }

        /// <summary>
        /// Existence check under HKEY_LOCAL_MACHINE for the headset capture value read by
        /// GetCurrentHeadsetCaptureEnableStatus.
        /// </summary>
        public static void GetIsHeadsetCaptureExists(ref bool value)
        {
            IsLocalMachineRegistExists(HEADPHONE_MODE_REG_DIR, HEADPHONE_MODE_CAPTURE_REG_KEY, ref value);
        }
        /// <summary>
        /// Remote-share status is per-user and goes through the same BridaFen subkey as the other
        /// modes.
        /// </summary>
        public static void GetCurrentBridaFenAudioRemoteShareStatus(ref int value)
        {

            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_AUDIO_REMOTE_SHARE_REG_KEY, ref value);
        }

        public static void SetCurrentBridaFenAudioRemoteShareStatus(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_AUDIO_REMOTE_SHARE_REG_KEY, value);
        }

        public static void GetCurrentBridaFenMicrophoneAutoVolumnStatus(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_AUTO_VOLUMN_REG_KEY, ref value);
        }
        public static void SetCurrentBridaFenMicrophoneAutoVolumnStatus(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_AUTO_VOLUMN_REG_KEY, value);
        }

        public static void GetCurrentBridaFenIsAlgorithm(ref int value)
        {
            GetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_IS_ALGORITHM_REG_KEY, ref value);
        }
        public static void SetCurrentBridaFenIsAlgorithm(int value)
        {
            SetCurUserRegistInt(GALVORIO_SOUND_REG_DIR, GALVORIO_SOUND_MICROPHONE_IS_ALGORITHM_REG_KEY, value);
        }

        /// <summary>
        /// Reads whether power-save adjustment is supported; 0 when the machine has no such key or
        /// value.
        /// </summary>
        public static void GetPowerSaveModeSupportStatus(ref int value)
        {
            GetLocalMachineRegistInt(POWER_SAVE_MODE_REG_DIR, POWER_SAVE_MODE_SUPPORT_REG_KEY, ref value);
        }

        /// <summary>
        /// Reads the current power-save setting from the same local-machine subkey.
        /// </summary>
        public static void GetPowerSaveModeStatus(ref int value)
        {
            GetLocalMachineRegistInt(POWER_SAVE_MODE_REG_DIR, POWER_SAVE_MODE_STATUS_REG_KEY, ref value);
        }

    }
}
