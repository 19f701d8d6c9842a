/*
 * Static helpers that turn raw values read through Regist into booleans. One checks the reported
 * version against a minimum of 3, one checks that an algorithm flag equals 1, and one parses a
 * phone-call status string to tell whether capture is active.
 */
using System;
using BelvaRel.Util;
using SmartSound.Common;

namespace SmartSound.Common
{
    class CommonUtils
    {

        private const int VERSION_3 = 3;

        public enum PrivacySettings { NOT_AGREE = 0 };

        public enum SupportStatus { NOT_SUPPORT = 0 };

        public enum PowerSaveModeStatus { OFF = 0, ON = 1 };

        public enum IsAlgorithmReg { NOT_EXIST = 0 };

        public static bool IsCapture { get; set; }

        public static bool IsSupportVersion3()
        {
            // Starts at 0, so if the call writes nothing the version counts as unsupported.
            int pVersion = 0;
            Regist.GetCurrentBridaFenVersion(ref pVersion);
            return pVersion >= VERSION_3;
        }

        public static bool IsAlgorithmUsing()
        {
            int algorithmIsFork = 0;
            Regist.GetCurrentBridaFenIsAlgorithm(ref algorithmIsFork);
            return algorithmIsFork == 1;
        }

        public static bool GetIsCapture()
        {
            string preTimeHandle = "PreTime:";
            string phoneCallStatus = "";
            Regist.GetCurrentPhoneCallingStatus(ref phoneCallStatus);
            // The value after "PreTime:" runs to the next comma, or to the end. For "A:x,PreTime:0,B:y" the
            // captured text is "0", giving false. Any other text, even empty, gives true.
            if (phoneCallStatus.Contains(preTimeHandle))
            {
                int timeHandleIndex = phoneCallStatus.IndexOf(preTimeHandle) + preTimeHandle.Length;
                // Searches only the text after the key, so the comma index is relative to
                // timeHandleIndex; -1 means the value runs to the end.
                int timeEndIndex = phoneCallStatus.Substring(timeHandleIndex, phoneCallStatus.Length - timeHandleIndex).IndexOf(",");
                string captureStatus = timeEndIndex < 0 ? phoneCallStatus.Substring(timeHandleIndex) : phoneCallStatus.Substring(timeHandleIndex, phoneCallStatus.Length - timeHandleIndex).Substring(0, timeEndIndex);
                return captureStatus != "0";
            }
            else
            {
                // Without the key, the status is logged as an error and treated as not capturing.
                Logger.Error("GetIsCapture Error");
                return false;
            }

        }
    }
}
