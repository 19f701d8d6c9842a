/*
 * Wraps the exports of the native HiboardMsgHandle.dll for cloud queries, event reports, and
 * account, site and device details. Native output comes back in StringBuilder buffers, which the
 * wrappers turn into strings, and JSON results are turned into objects. The private externs get
 * managed wrappers that size each buffer, pass its Capacity as the length limit, and log or
 * swallow failures; other code calls the public externs directly. Report methods build a compact
 * JSON object and hand it to one native call tagged with a kind. HideSensitiveUserInfo masks
 * personal values in JSON text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NS_Controls;

namespace NS_CardTools
{
    /// <summary>
    /// Filled field by field by GetUserIdAtAndRegion; a field is an empty string when the native
    /// call wrote nothing into its buffer.
    /// </summary>
    public class UserAccountInfo
    {
        public string userId;
        public string region;
        public string accessToken;
    }

    /// <summary>
    /// Deserialised from the service's JSON; Json.NET matches these field names regardless of case
    /// and leaves missing ones null.
    /// </summary>
    public class HiboardFixedInfo
    {
        public string sysVer;
        public string phoneType;
        public string deviceType;
        public string appPackage;
    }

    /// <summary>
    /// Values are compared with the integer GetCurrentSite returns, as IsInChina does with China.
    /// </summary>
    public enum enumEMUISite
    {
        invalid = 0,
        China = 1,
        EU = 2,
        AALA = 3,
        Russia = 4
    }

    /// <summary>
    /// The cards' side of the Hiboard service: every call goes through HiboardMsgHandle.dll, which
    /// holds the account, the site and the connection to the cloud.
    /// </summary>
    public class IPC_Base
    {
        public const int CURL_OK = 0;
        public static bool g_isLogin = false;

        private const string DllName = "HiboardMsgHandle.dll";

        #region native
        /// <summary>
        /// CharSet.Unicode marshals strings and StringBuilders as UTF-16, and each len argument
        /// tells the native side how many characters its buffer holds.
        /// </summary>
        [DllImport(DllName, EntryPoint = "QureInfoFromHiboard", CharSet = CharSet.Unicode)]
        private static extern int NativeQureInfoFromHiboard(string path, string json, StringBuilder result, int len, StringBuilder requestId, int idLen, string extra);
        [DllImport(DllName, EntryPoint = "ReportEvent", CharSet = CharSet.Unicode)]
        private static extern bool NativeReportEvent(string kind, string eventId, string content);
        /// <summary>
        /// Externs with no CharSet take only numbers and booleans, so string marshalling does not
        /// apply; bool results are marshalled as 4-byte Win32 BOOLs.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetCurrentSite")]
        private static extern int NativeGetCurrentSite();
        [DllImport(DllName, EntryPoint = "GetCurrentUserId", CharSet = CharSet.Unicode)]
        private static extern bool NativeGetCurrentUserId(StringBuilder userId, int len);
        [DllImport(DllName, EntryPoint = "UpdateCurrentUserId", CharSet = CharSet.Unicode)]
        private static extern bool NativeUpdateCurrentUserId(string userId);
        [DllImport(DllName, EntryPoint = "GetUserIdAtAndRegion", CharSet = CharSet.Unicode)]
        private static extern bool NativeGetUserIdAtAndRegion(StringBuilder userId, int idLen, StringBuilder accessToken, int atLen, StringBuilder region, int regionLen, bool refresh);
        [DllImport(DllName, EntryPoint = "GetHiboardFixedInfo", CharSet = CharSet.Unicode)]
        private static extern bool NativeGetHiboardFixedInfo(StringBuilder json, int len);
        [DllImport(DllName, EntryPoint = "GetHiboardVersion", CharSet = CharSet.Unicode)]
        private static extern bool NativeGetHiboardVersion(StringBuilder version, int len);
        [DllImport(DllName, EntryPoint = "ClientModel", CharSet = CharSet.Unicode)]
        private static extern bool NativeClientModel(StringBuilder model, int len);
        [DllImport(DllName, EntryPoint = "LoginStatus")]
        private static extern int NativeLoginStatus();
        [DllImport(DllName, EntryPoint = "SetLoginStatus")]
        private static extern bool NativeSetLoginStatus(int status);
        [DllImport(DllName, EntryPoint = "UpdateLanguage", CharSet = CharSet.Unicode)]
        private static extern bool NativeUpdateLanguage(string language);

        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool GetRegion(StringBuilder region, int len);
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool GetDeviceIdAndType(StringBuilder deviceId, int idLen, StringBuilder deviceType, int typeLen);
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool QueryRegionAndLang(StringBuilder region, int regionLen, StringBuilder lang, int langLen);
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool GetAgreementDomain(StringBuilder domain, int len);
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool GetAgreementContentDomain(StringBuilder domain, int len);
        [DllImport(DllName, CharSet = CharSet.Unicode)]
        public static extern bool CheckQueryServiceParam(string key, StringBuilder value, int len);
        [DllImport(DllName)]
        public static extern bool FreezeMsgCenter(bool freeze);
        [DllImport(DllName)]
        public static extern bool ShowPCManager();
        [DllImport(DllName)]
        public static extern bool SetClipboardCardStatus(bool open);
        [DllImport(DllName)]
        public static extern bool SetFixedRegionVisible(bool visible);
        [DllImport(DllName)]
        public static extern bool OpenLoginWindow();
        [DllImport(DllName)]
        public static extern bool UpdateGRSUrl();
        [DllImport(DllName)]
        public static extern bool IsITBook();
        [DllImport(DllName)]
        public static extern bool GetIsWhiteLogoMachineType();
        [DllImport(DllName)]
        public static extern bool GetIsSupportMinilauncher();
        [DllImport(DllName)]
        public static extern bool GetIsDFSSearchServiceDefaultOff();
        [DllImport(DllName)]
        public static extern bool GetAgreeClause();
        #endregion

        #region query
        /// <summary>
        /// For callers that need the request id but have no extra data; extra goes down as null.
        /// </summary>
        public static int QureInfoFromHiboard(string path, string json, StringBuilder result, out string requestId)
        {
            return QureInfoFromHiboard(path, json, result, out requestId, null);
        }

        /// <summary>
        /// Discards the request id.
        /// </summary>
        public static int QureInfoFromHiboard(string path, string json, StringBuilder result, string extra)
        {
            string requestId;
            return QureInfoFromHiboard(path, json, result, out requestId, extra);
        }

        /// <summary>
        /// Sends json to the cloud path through the service; result gets the reply body up to its
        /// capacity and requestId the id the service gave the request.
        /// </summary>
        public static int QureInfoFromHiboard(string path, string json, StringBuilder result, out string requestId, string extra)
        {
            // The caller sizes result, and its Capacity caps how much of the reply the native side
            // may write; the request-id buffer is sized here. The native return code is passed
            // back unchanged.
            StringBuilder id = new StringBuilder(BufSize.BufSize_512B);
            int ret = NativeQureInfoFromHiboard(path, json, result, result.Capacity, id, id.Capacity, extra);
            requestId = id.ToString();
            return ret;
        }
        #endregion

        #region report
        public static void report(string eventId, string pageId, string moduleId, string positionId, string cardId,
            string param1, string param2, string param3, string description, string param4 = "")
        {
            // All nine fields are always written, empty or not; param4 defaults to an empty
            // string.
            JObject content = new JObject
            {
                ["pageId"] = pageId,
                ["moduleId"] = moduleId,
                ["positionId"] = positionId,
                ["cardId"] = cardId,
                ["param1"] = param1,
                ["param2"] = param2,
                ["param3"] = param3,
                ["param4"] = param4,
                ["description"] = description
            };
            // The first argument names the payload shape: report, duration, expressDuration or
            // topic, one for each public method.
            Report("report", eventId, content);
        }

        public static void reportDuration(string eventId, string pageId, string duration, string param1, string param2, string description)
        {
            JObject content = new JObject
            {
                ["pageId"] = pageId,
                ["duration"] = duration,
                ["param1"] = param1,
                ["param2"] = param2,
                ["description"] = description
            };
            Report("duration", eventId, content);
        }

        public static void reportExpressDuration(string eventId, string pageId, string duration, string signStatus, string description)
        {
            JObject content = new JObject
            {
                ["pageId"] = pageId,
                ["duration"] = duration,
                ["signStatus"] = signStatus,
                ["description"] = description
            };
            Report("expressDuration", eventId, content);
        }

        public static void topic_report(string eventId, string eventMsg, string topic, string param)
        {
            JObject content = new JObject
            {
                ["event"] = eventMsg,
                ["topic"] = topic,
                ["param"] = param
            };
            Report("topic", eventId, content);
        }

        private static void Report(string kind, string eventId, JObject content)
        {
            try
            {
                // Compact JSON with no whitespace. The native success flag is ignored, and any
                // exception, such as a missing DLL or entry point, is only logged, so reporting
                // failures do not reach the caller.
                NativeReportEvent(kind, eventId, content.ToString(Formatting.None));
            }
            catch (Exception ex)
            {
                Log.sm_log.Error("report " + eventId + " failed: " + ex.Message);
            }
        }
        #endregion

        #region user and site
        public static int GetCurrentSite()
        {
            return NativeGetCurrentSite();
        }

        /// <summary>
        /// True only when the native site code equals China; invalid and every other site give
        /// false.
        /// </summary>
        public static bool IsInChina()
        {
            return GetCurrentSite() == (int)enumEMUISite.China;
        }

        public static string GetCurrentUserId()
        {
            StringBuilder userId = new StringBuilder(BufSize.BufSize_512B);
            // A failed native call yields an empty string, which DataBaseHelper then uses as the
            // user id for its entries.
            if (!NativeGetCurrentUserId(userId, userId.Capacity))
            {
                return "";
            }
            return userId.ToString();
        }

        public static bool UpdateCurrentUserId(string userId)
        {
            return NativeUpdateCurrentUserId(userId);
        }

        public static bool GetUserIdAtAndRegion(out string userId, out string accessToken, out string region, bool refresh)
        {
            StringBuilder id = new StringBuilder(BufSize.BufSize_512B);
            // The access token gets the larger 10K buffer; the id and region get 512B.
            StringBuilder at = new StringBuilder(BufSize.BufSize_10K);
            StringBuilder rg = new StringBuilder(BufSize.BufSize_512B);
            bool ret = NativeGetUserIdAtAndRegion(id, id.Capacity, at, at.Capacity, rg, rg.Capacity, refresh);
            // The out values are set from the buffers whether or not the call succeeded, so on
            // failure they hold whatever the native side wrote, possibly nothing.
            userId = id.ToString();
            accessToken = at.ToString();
            region = rg.ToString();
            return ret;
        }

        public static UserAccountInfo GetUserAccountInfo()
        {
            UserAccountInfo info = new UserAccountInfo();
            // The success flag is dropped, so a failed call shows only as empty fields.
            GetUserIdAtAndRegion(out info.userId, out info.accessToken, out info.region, false);
            return info;
        }

        public static HiboardFixedInfo GetHiboardFixedInfo()
        {
            StringBuilder json = new StringBuilder(BufSize.BufSize_10K);
            // A non-null object comes back in every case: a failed call, unparsable JSON or a JSON
            // null all give an empty HiboardFixedInfo with null fields.
            if (NativeGetHiboardFixedInfo(json, json.Capacity))
            {
                try
                {
                    HiboardFixedInfo info = JsonConvert.DeserializeObject<HiboardFixedInfo>(json.ToString());
                    if (info != null)
                    {
                        return info;
                    }
                }
                catch (Exception ex)
                {
                    Log.sm_log.Error("GetHiboardFixedInfo parse failed: " + ex.Message);
                }
            }
            return new HiboardFixedInfo();
        }

        public static string GetHiboardVersion()
        {
            StringBuilder version = new StringBuilder(BufSize.BufSize_512B);
            // The success flag is ignored; a failed call returns whatever the buffer holds, an
            // empty string if nothing was written.
            NativeGetHiboardVersion(version, version.Capacity);
            return version.ToString();
        }

        public static string ClientModel()
        {
            StringBuilder model = new StringBuilder(BufSize.BufSize_512B);
            NativeClientModel(model, model.Capacity);
            return model.ToString();
        }

        /// <summary>
        /// The status is a plain integer passed through both ways; its values are defined on the
        /// native side.
        /// </summary>
        public static int LoginStatus()
        {
            return NativeLoginStatus();
        }

        public static bool SetLoginStatus(int status)
        {
            return NativeSetLoginStatus(status);
        }

        public static bool UpdateLanguage(string language)
        {
            return NativeUpdateLanguage(language);
        }

        /// <summary>
        /// Matches one of the listed keys in quotes, regardless of case, then a colon and a quoted
        /// string value. Numbers and other non-string values are left as they are, and a key that
        /// only contains a listed name, such as "userIdx", does not match.
        /// </summary>
        private static readonly Regex sm_sensitive = new Regex("\"(userId|accessToken|deviceId|uid|phoneNo|address|lon|lat|location|ip)\"\\s*:\\s*\"[^\"]*\"", RegexOptions.IgnoreCase);

        /// <summary>
        /// Masks the values of account, device and position fields in a JSON text before it is
        /// logged.
        /// </summary>
        public static string HideSensitiveUserInfo(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // Keeps the key as it was written and drops spaces around the colon: {"userId" :
            // "abc","n":1} becomes {"userId":"***","n":1}.
            return sm_sensitive.Replace(text, m => "\"" + m.Groups[1].Value + "\":\"***\"");
        }
        #endregion
    }
}
