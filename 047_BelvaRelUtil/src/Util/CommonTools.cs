/*
 * Wraps HKCU registry access for the casting panels. It covers string values under per-device
 * subkeys of the root key, integer switches under its setting subkey, and the quick-connection
 * summaries. It also keeps the last mode and audio output chosen by name, and small helpers that
 * pick the 32- or 64-bit window-long entry point and force menu drop alignment. A missing key or
 * value is not an error: depending on the method, a read turns it into "0", null, an empty string,
 * or a ref value left unchanged.
 */
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace BelvaRel.Util
{
    /// <summary>
    /// Shared settings of the casting tools. Values live under HKCU SOFTWARE\Galvorio\PCManager:
    /// per device type in "&lt;app&gt;\&lt;key&gt;", machine-wide switches in "setting".
    /// </summary>
    public class CommonTools
    {
        /// <summary>
        /// Values match the stored mode: "0" mirror, "1" expand, "2" share. The other names are
        /// the same modes as spelled by the older panels.
        /// </summary>
        public enum MODE_TYPE
        {
            MIRROR = 0,
            EXPAND = 1,
            SHARE = 2,
            /// <summary>
            /// Aliases share the same underlying number, so one switch statement cannot list both
            /// MIRROR and MODE_COPY as cases, and ToString on such a value may give either name.
            /// </summary>
            MODE_COPY = MIRROR,
            MODE_EXTEN = EXPAND,
            DUPLICATE_MOD = MIRROR,
            EXTEND_MOD = EXPAND,
            BASE_MOD = SHARE
        }

        /// <summary>
        /// Values match the stored audio output: "0" the PC, "1" the opposite device.
        /// </summary>
        public enum AUDIO_PLAY_DEVICE
        {
            PC = 0,
            OPPOSITEDEVICE = 1,
            /// <summary>
            /// Aliases of the two outputs, so a stored "0" or "1" compares equal to any name for
            /// the same output.
            /// </summary>
            PC_PLAY = PC,
            PAD_PLAY = OPPOSITEDEVICE,
            AUDIO_PLAY_PC = PC,
            AUDIO_PLAY_PAD = OPPOSITEDEVICE,
            AUDIO_PC_PLAY = PC,
            AUDIO_DEV_PLAY = OPPOSITEDEVICE
        }

        /// <summary>
        /// Numbered like the stored padType value. GetPadType casts the number directly, so a
        /// stored 7 gives (PadType)7, which has no name.
        /// </summary>
        public enum PadType
        {
            Desktop = 0,
            CLIENT_PAD = 1,
            HMW_PAD = 2,
            padWatch = 3
        }

        /// <summary>
        /// Every path below is relative to HKCU.
        /// </summary>
        private const string ROOT_KEY = @"SOFTWARE\Galvorio\PCManager";
        private const string SETTING_KEY = ROOT_KEY + @"\setting";
        private const string PAIR_PHONE_KEY = ROOT_KEY + @"\HiShare\PairPhone2";
        private const string HIPLAY_KEY = ROOT_KEY + @"\HiPlay";
        /// <summary>
        /// DRADATIA_KEY is read by GetUserDradatiaRegValue and written by SetDradatiaSwitchValue.
        /// CURRENT_DRADATIA_SWITCH_KEY is read by GetCurrentDradatiaRegValue and written by
        /// SetDradatiaRegValue.
        /// </summary>
        private const string DRADATIA_KEY = "DradatiaSwitchValue";
        private const string CURRENT_DRADATIA_SWITCH_KEY = "CurrentDradatiaSwitchValue";
        private const string PC_MUTE_KEY = "pcmute";
        private const string AUDIO_SWITCH_SUPPORT_KEY = "audioSwitchSupport";
        private const string PAD_TYPE_KEY = "padType";
        private const string QUICK_CONN_SUMMARY_KEY = "quickConnSummary";
        private const string SUMMARY_KEY = "Summary";
        private const string TRUST_DEVICE_SUMMARY_KEY = "TrustDeviceSummary";

        /// <summary>
        /// Mode and audio output of the device whose menu was read last; the panels compare a
        /// click with these before they send anything.
        /// </summary>
        public static MODE_TYPE ModeTypeDeviceCur { get; set; }
        /// <summary>
        /// Both properties start at value 0 (MIRROR and PC) until set, and the name lookups below
        /// fall back to them for unknown names.
        /// </summary>
        public static AUDIO_PLAY_DEVICE AudioPlayDeviceCur { get; set; }

        /// <summary>
        /// GetWindowLongPtr and SetWindowLongPtr are exported only by 64-bit user32, which is why
        /// the wrappers below dispatch on IntPtr.Size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern IntPtr GetWindowLong32(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern IntPtr SetWindowLong32(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        public static IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
        {
            // An IntPtr.Size of 8 means a 64-bit process.
            return IntPtr.Size == 8 ? GetWindowLongPtr(hWnd, nIndex) : GetWindowLong32(hWnd, nIndex);
        }

        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            return IntPtr.Size == 8 ? SetWindowLongPtr(hWnd, nIndex, dwNewLong) : SetWindowLong32(hWnd, nIndex, dwNewLong);
        }

        /// <summary>
        /// Menus and popups open to the right of their target even when Windows is set for
        /// right-handed pen use.
        /// </summary>
        public static void SetAlignment()
        {
            // Overwrites the value that WPF's SystemParameters keeps in a private static field, so
            // later reads of MenuDropAlignment return false. If that field is not found, the
            // null-conditional call does nothing.
            if (SystemParameters.MenuDropAlignment)
            {
                FieldInfo field = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                field?.SetValue(null, false);
            }
        }

        public static string GetCurrentLanguage()
        {
            return UIControl.Common.CommonTools.GetCurrentLanguage();
        }

        public static void CreateRoot()
        {
            // CreateSubKey also just opens the key when it already exists.
            RegistryKey root = Registry.CurrentUser.CreateSubKey(ROOT_KEY);
            root.Close();
        }

        /// <summary>
        /// Reads SOFTWARE\Galvorio\PCManager\appName\keyName; a missing key or value gives "0".
        /// </summary>
        public static void ReadReg(string appName, string keyName, string valueName, out string value)
        {
            // Example: ReadReg("Pad", "setting", "x", out v) reads value x of the root key's
            // Pad\setting subkey.
            value = ReadValue(ROOT_KEY + "\\" + appName + "\\" + keyName, valueName) ?? "0";
        }

        /// <summary>
        /// Reads a value of any HKCU key; a missing key or value gives null.
        /// </summary>
        public static void ReadReg(string keyPath, string valueName, out string value)
        {
            // Unlike the other overload, keyPath is a full path below HKCU, not a path below the
            // root key.
            value = ReadValue(keyPath, valueName);
        }

        /// <summary>
        /// Same place as ReadReg, but what the device has not reported yet gives an empty string,
        /// so callers keep their current state.
        /// </summary>
        public static void ReadPadReg(string appName, string keyName, string valueName, out string value)
        {
            value = ReadValue(ROOT_KEY + "\\" + appName + "\\" + keyName, valueName) ?? string.Empty;
        }

        public static void WriteReg(string appName, string keyName, string valueName, string value)
        {
            // CreateSubKey creates any missing keys along the path, and the value is stored as a
            // string because value is a string.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(ROOT_KEY + "\\" + appName + "\\" + keyName);
            key.SetValue(valueName, value);
            key.Close();
        }

        public static MODE_TYPE GetModeContentByName(string name)
        {
            // Names are matched case-sensitively, so an unknown name such as "mirror" returns the
            // current mode.
            switch (name)
            {
                case "Mirror":
                    return MODE_TYPE.MIRROR;
                case "Expand":
                    return MODE_TYPE.EXPAND;
                case "Share":
                    return MODE_TYPE.SHARE;
                default:
                    return ModeTypeDeviceCur;
            }
        }

        public static void SetModeContentByName(string name)
        {
            // An unknown name leaves ModeTypeDeviceCur as it was, because the lookup returns its
            // current value.
            ModeTypeDeviceCur = GetModeContentByName(name);
        }

        public static AUDIO_PLAY_DEVICE GetAudioPlayDeviceByName(string name)
        {
            // Only the exact strings "pc" and "oppositeDevice" match; anything else returns the
            // current output.
            switch (name)
            {
                case "pc":
                    return AUDIO_PLAY_DEVICE.PC;
                case "oppositeDevice":
                    return AUDIO_PLAY_DEVICE.OPPOSITEDEVICE;
                default:
                    return AudioPlayDeviceCur;
            }
        }

        public static void SetAudioPlayRadioByName(string name)
        {
            AudioPlayDeviceCur = GetAudioPlayDeviceByName(name);
        }

        /// <summary>
        /// The ref parameter carries the caller's default, which survives a missing or non-numeric
        /// value.
        /// </summary>
        public static void GetCurrentDradatiaRegValue(ref int value)
        {
            ReadSettingInt(CURRENT_DRADATIA_SWITCH_KEY, ref value);
        }

        public static void GetUserDradatiaRegValue(ref int value)
        {
            ReadSettingInt(DRADATIA_KEY, ref value);
        }

        /// <summary>
        /// Writes CURRENT_DRADATIA_SWITCH_KEY, not DRADATIA_KEY, which only SetDradatiaSwitchValue
        /// writes.
        /// </summary>
        public static void SetDradatiaRegValue(int value)
        {
            WriteSettingInt(CURRENT_DRADATIA_SWITCH_KEY, value);
        }

        public static void SetDradatiaSwitchValue(int value)
        {
            WriteSettingInt(DRADATIA_KEY, value);
        }

        public static void GetCurrentpcmuteRegValue(ref int value)
        {
            ReadSettingInt(PC_MUTE_KEY, ref value);
        }

        /// <summary>
        /// Only a stored 1 means supported; a missing value, 0 or any other number gives false.
        /// </summary>
        public static bool IsPcSupportAudioSwitch()
        {
            int support = 0;
            ReadSettingInt(AUDIO_SWITCH_SUPPORT_KEY, ref support);
            return support == 1;
        }

        public static bool IsSupportAudioSwitch()
        {
            return IsPcSupportAudioSwitch();
        }

        public static bool IsPadSupportAudioSwitch()
        {
            // Device checks read a string from the per-device setting subkey, while the PC check
            // reads a number from the machine-wide setting key.
            return IsDeviceSupportAudioSwitch("Pad");
        }

        public static bool IsCarSupportAudioSwitch()
        {
            return IsDeviceSupportAudioSwitch("Car");
        }

        public static PadType GetPadType()
        {
            string value;
            ReadPadReg("Pad", "setting", PAD_TYPE_KEY, out value);
            int padType;
            // A missing value becomes an empty string, which TryParse turns into 0, so the result
            // is Desktop.
            int.TryParse(value, out padType);
            return (PadType)padType;
        }

        /// <summary>
        /// Summary of the device paired for quick connection; left unchanged when none is stored.
        /// </summary>
        public static void GetConnectDeviceSummary(ref string summary)
        {
            // Reads the fixed pairing key, not a per-device subkey.
            string value = ReadValue(PAIR_PHONE_KEY, SUMMARY_KEY);
            if (value != null)
            {
                summary = value;
            }
        }

        /// <summary>
        /// True when the summary is among the devices the casting service trusts (';'-separated).
        /// </summary>
        public static bool CheckHiPlayTrustDeviceSummary(string summary)
        {
            string trusted = ReadValue(HIPLAY_KEY, TRUST_DEVICE_SUMMARY_KEY);
            if (string.IsNullOrEmpty(summary) || string.IsNullOrEmpty(trusted))
            {
                return false;
            }
            // Whole entries are matched exactly and case-sensitively. Example: with "a;b" stored,
            // "b" gives true, while "B" or "a;b" gives false.
            return Array.IndexOf(trusted.Split(';'), summary) >= 0;
        }

        public static void SetScreenQuickConnSummary(string summary)
        {
            // Writes under Screen\setting, and the Pad variant below writes the same value name
            // under Pad\setting.
            WriteReg("Screen", "setting", QUICK_CONN_SUMMARY_KEY, summary);
        }

        public static void SetPadQuickConnSummary(string summary)
        {
            WriteReg("Pad", "setting", QUICK_CONN_SUMMARY_KEY, summary);
        }

        private static bool IsDeviceSupportAudioSwitch(string appName)
        {
            string value;
            ReadPadReg(appName, "setting", AUDIO_SWITCH_SUPPORT_KEY, out value);
            // This compares strings, unlike the PC check. So a stored "01" counts as unsupported
            // here, while ReadSettingInt would parse it as 1.
            return value == "1";
        }

        private static string ReadValue(string keyPath, string valueName)
        {
            // Opened read-only; the result is null when the path does not exist.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath);
            if (key == null)
            {
                return null;
            }
            // Any value kind becomes a string, so a DWORD 1 reads as "1"; a missing value gives
            // null.
            string value = key.GetValue(valueName)?.ToString();
            key.Close();
            return value;
        }

        /// <summary>
        /// Leaves value unchanged when the setting is missing or not a number.
        /// </summary>
        private static void ReadSettingInt(string valueName, ref int value)
        {
            int stored;
            // ReadValue's null fails TryParse and leaves value untouched. Example: a stored DWORD
            // 3 sets value to 3.
            if (int.TryParse(ReadValue(SETTING_KEY, valueName), out stored))
            {
                value = stored;
            }
        }

        private static void WriteSettingInt(string valueName, int value)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SETTING_KEY);
            // Stored as a DWORD, which ReadSettingInt reads back through ToString and
            // int.TryParse.
            key.SetValue(valueName, value, RegistryValueKind.DWord);
            key.Close();
        }
    }
}
