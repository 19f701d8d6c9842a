/*
 * Sends news requests and analytics events through IPC_Base. The v2 and v3 methods build a
 * HiboardMessageInfo subclass, serialize it with ToJson and pass it with a path to
 * QureInfoFromHiboard. They return true only when that call yields CURL_OK, with the response
 * written into the caller's StringBuilder and the request id returned through the out parameter.
 * The HighUsage methods instead assemble a JSON object by string concatenation and hand it to
 * topic_report with one of the fixed event ids below. Two native exports from HiboardMsgHandle.dll
 * save and query news channels directly.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NS_CardNews
{
    public class IPC_CardNews
    {
		#region -- HighUsage event id
		/// <summary>
		/// Event ids passed as the first argument of topic_report; each Report method uses exactly
		/// one of them.
		/// </summary>
		private const string EID_MainPageRefresh = "PCD019";
        private const string EID_EnterSubWin = "PCD024";
        private const string EID_SubWindowDuration = "PCD025";
        private const string EID_TopBarShow = "PC043";
        private const string EID_NewsFlash = "PC045";
        private const string EID_NewsRequest = "PC046";
		#endregion

		#region -- IPC for v2

		/// <summary>
		/// Native call; the StringBuilder is marshaled as a writable character buffer whose
		/// capacity the caller passes in len.
		/// </summary>
		[DllImport("HiboardMsgHandle.dll")]
        public static extern bool SaveNewsChannels(int[] iarray, int szLen, int[] iarry2, int len2, StringBuilder result, int len);
        [DllImport("HiboardMsgHandle.dll")]
        public static extern bool QueryNewsChannels(StringBuilder result, int len);
        public static string getNewsViewPath = "/hiboard/manage/v2/news/view-style?";
        /// <summary>
        /// Sends the template type as a decimal string inside QurNewsViewStyleData, e.g. 2 becomes
        /// "2".
        /// </summary>
        public static bool GetNewsViewStyle(int iTemplateType, StringBuilder result, out string requestId)
        {
            QurNewsViewStyleInfo info = new QurNewsViewStyleInfo();
            info.data = new QurNewsViewStyleData { templateType = iTemplateType.ToString() };
            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(getNewsViewPath, info.ToJson(), result, out requestId);
        }
        #endregion


        #region -- IPC for v3
        public static bool NewsQueryCardList(NewsQueryInfo stParam, StringBuilder result, out string requestId)
        {
            // When IsInChina returns false, the device id is cut to its first 36 characters before
            // serialization; this changes the caller's object.
            if (!IPC_Base.IsInChina())
            {
                stParam.deviceId = stParam.deviceId.Substring(0, 36);
            }
            string path = HiboardMessageInfo.GetQurePath("news","queryCardList");
            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(path, stParam.ToJson(), result, out requestId);
        }
        public static bool NewsQueryCardListV3(NewsQueryInfo stParam, StringBuilder result, out string requestId)
        {
            string path = HiboardMessageInfo.GetQurePath("news", "queryCardListv3");
            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(path, stParam.ToJson(), result, out requestId);
        }
        public static bool FeedBackReport(FeedBackAction data, StringBuilder result, out string requestId)
        {
            string path = HiboardMessageInfo.GetQurePath("news", "feedback");
            // Feedback goes out as a NewsQueryInfo with command id "2" whose data wraps the single
            // action in a one-element actionList.
            NewsQueryInfo stParam = new NewsQueryInfo("2");
            stParam.userGrant = "111";
            FeedBackReportData reportData = new FeedBackReportData() { actionList = new FeedBackAction[] { data } };
            stParam.data = reportData;
            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(path, stParam.ToJson(), result, out requestId);
        }
        #endregion

        #region -- IPC send to HighUsage
        /// <summary>
        /// Builds one JSON member with both key and value quoted, e.g. PackStr("id", "7") gives
        /// "id":"7".
        /// </summary>
        private static string PackStr(string key, string value)
        {
            return "\"" + key + "\"" + ":" + "\"" + value + "\"";
        }
        public static void ReportMainPageRefresh(bool ok, string code, int msecs)
        {
            // type is "0" on success and "1" on failure, and every value, including the
            // millisecond count, is sent as a string, e.g.
            // {"type":"0","errorCode":"x","costTime":"120"}.
            string strEvent = "{"
                + "\"type\":\"" + (ok ? "0" : "1" ) +"\""
                + ",\"errorCode\":\"" + code + "\""
                + ",\"costTime\":\"" + msecs.ToString() + "\""
                + "}";
            IPC_Base.topic_report(EID_MainPageRefresh, strEvent, "", "");
        }
        public static void ReportEnterSubWin(string newsID)
        {
            string strEvent = "{"
                + PackStr("clickHomePageNewsid", newsID)
                + "}";
            IPC_Base.topic_report(EID_EnterSubWin, strEvent, "", "");
        }
        public static void ReportSubWinDuration(string cpId, string id, int secs, string type)
        {
            string strEvent = "{"
                + PackStr("cpId", cpId) + ","
                + PackStr("id", id) + ","
                + PackStr("duration", secs.ToString()) + ","
                + PackStr("type", type)
                + "}";
            IPC_Base.topic_report(EID_SubWindowDuration, strEvent, "", "");
        }

        public class NewsFlash
        {
            public string cpID;
            public string ID;
            public string type;
            public string pos;
        };
        /// <summary>
        /// Does nothing for a null or empty list; the list is only read, even though it is passed
        /// by ref.
        /// </summary>
        public static void ReportNewsFlash(string page, ref List<NewsFlash> list)
        {
            if (list == null || !(list.Count >= 1))
                return;
            string strEvent = "{"
                + PackStr("page", page) + "," + "\"news\":" + "[";
            for (int i = 0; i < list.Count(); i++)
            {
                // A null entry is skipped together with the comma that would follow it.
                if (list[i] == null)
                    continue;
                strEvent += "{"
                    + PackStr("cpId", list[i].cpID) + ","
                    + PackStr("id", list[i].ID) + ","
                    + PackStr("type", list[i].type) + ","
                    + PackStr("pos", list[i].pos)
                    + "}";
                // Appends a comma after every index except the last: for three items, indices 0
                // and 1 get one and index 2 does not.
                if (i <= list.Count() - 2)
                {
                    strEvent += ",";
                }
            }
            // Closes the news array and the outer object, giving {"page":"…","news":[{…},{…}]}.
            strEvent += "]" + "}";

            IPC_Base.topic_report(EID_NewsFlash, strEvent, "", "");
        }
        public static void ReportNewsRequest(string page)
        {
            string strEvent = "{"
                + PackStr("page", page)
                + "}";
            IPC_Base.topic_report(EID_NewsRequest, strEvent, "", "");
        }
        #endregion

    }

}
