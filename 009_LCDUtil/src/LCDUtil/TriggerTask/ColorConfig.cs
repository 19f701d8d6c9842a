/*
 * Reads and writes integer settings as DWORD values under one HKLM key; each public accessor maps
 * one value name onto the shared GetValue or SetValue helper. Reads never throw: a missing key, a
 * missing value or any exception returns the caller's default. Writes create the key when it is
 * absent and only log failures, so a caller cannot tell whether a value was stored.
 */
using Microsoft.Win32;
using System;

namespace LCDUtil.TriggerTask
{
    public class ColorConfig
    {
        private static readonly string regPath = @"SOFTWARE\Galvorio\LCDEnhancement\ColorConfig";

        private static int GetValue(string name, int defaultValue)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    // GetValue returns defaultValue when the value is absent; Convert.ToInt32
                    // turns a stored DWORD or a numeric string into an int, and a non-numeric
                    // string throws into the catch, which also returns the default.
                    return key == null ? defaultValue : Convert.ToInt32(key.GetValue(name, defaultValue));
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("ColorConfig get " + name + " Exception:" + e.Message);
                return defaultValue;
            }
        }

        private static void SetValue(string name, int value)
        {
            try
            {
                // CreateSubKey opens the key or creates it; writing under HKLM needs rights the
                // process may lack, which shows up as an exception that is only logged.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(regPath))
                {
                    key.SetValue(name, value, RegistryValueKind.DWord);
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("ColorConfig set " + name + " Exception:" + e.Message);
            }
        }

        public static int GetIsColorFieldFirstDefaultAdjust(int defaultValue)
        {
            return GetValue("IsColorFieldFirstDefaultAdjust", defaultValue);
        }

        public static void SetIsColorFieldFirstDefaultAdjust(int value)
        {
            SetValue("IsColorFieldFirstDefaultAdjust", value);
        }

        /// <summary>
        /// Writes the CurrentColorFieldMode value; this value and the next three have write
        /// accessors only.
        /// </summary>
        public static void SetGetCurrentColorFieldMode(int mode)
        {
            SetValue("CurrentColorFieldMode", mode);
        }

        public static void SetColorFieldSetType(int setType)
        {
            SetValue("ColorFieldSetType", setType);
        }

        public static void SetResetColorFieldMode(int mode)
        {
            SetValue("ResetColorFieldMode", mode);
        }

        public static void SetIsEnableWhitePoint(int value)
        {
            SetValue("IsEnableWhitePoint", value);
        }

        public static int GetIsFirstAdjust(int defaultValue)
        {
            return GetValue("IsFirstAdjust", defaultValue);
        }

        public static void SetIsFirstAdjust(int value)
        {
            SetValue("IsFirstAdjust", value);
        }
    }
}
