/*
 * A single COM-visible object whose public methods can be called by script. It forwards those
 * calls to the card window, to DataReportModule, to the system shell and to the shared CardNews
 * instance. Instance creates the object on first access, and the private constructor keeps callers
 * from making others.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using NS_CardTools;

namespace NS_CardNews
{
    [ClassInterface(ClassInterfaceType.AutoDual),ComVisible(true)]
    public class JsObject
    {
        //单例实例
        static JsObject _Instance = null;
        JsObject()
        {
        }
        //单例成员
        public static JsObject Instance { get
            {
                // There is no locking, so the object is created by the first thread that reads
                // Instance.
                if (_Instance == null)
                {
                    _Instance = new JsObject();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 结束专题页
        /// </summary>
        public void CloseTopic()
        {
            CardData.G_Window().CloseTopic();
        }

        public void reportPoint(int eventId, string eventMsg, int reportRegion)
        {
            // The numeric id is turned into its decimal string, so reportPoint(5, ...) reports the
            // same id as reportPointStrId("5", ...).
            DataReportModule.ReportTopic(eventId.ToString(), eventMsg);
        }

        public void reportPointStrId(string eventId, string eventMsg, int reportRegion)
        {
            DataReportModule.ReportTopic(eventId, eventMsg);
        }

        /// <summary>
        /// 搜索引擎替换处理
        /// </summary>
        /// <param name="Keyword"></param>
        public void SearchKeyword(string Keyword)
        {
            string curUrl;
            Uri linkUri;
            //客户端搜索处理
            //如果是链接直接打开url，否则进入搜索
            if (Keyword.StartsWith("http")
                && Uri.TryCreate(Keyword, UriKind.Absolute, out linkUri)
                && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
            {
                //直接打开相应链接
                curUrl = linkUri.AbsoluteUri;
            }
            else
            {
                //打开百度搜索对应关键词
                curUrl = NS_CardTools.GlobalTools.g_jsonDataForSafeScan.m_BaiduUri + "?wd=" + UrlEncode(Keyword);
            }
            try
            {
                // Process.Start passes the URL to the shell's default handler, and any failure is
                // swallowed, so the script gets no error back.
                Process.Start(curUrl);//打开传递的链接
            }
            catch { }
            
        }
        private string UrlEncode(string str)
        {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(str);

            for (int i = 0; i < bytes.Length; i++)
            {
                // Every UTF-8 byte is percent-encoded, letters and digits included, in lowercase
                // hex; "A" (0x41) becomes "%41".
                builder.Append("%" + Convert.ToString(bytes[i], 16));
            }
            return builder.ToString();
        }

        public void Setui_epidemicHeight(double Height)
        {
            // Convert.ToInt32 rounds to the nearest whole number, halves going to even, so 1234.5
            // becomes 1234 and 1235.5 becomes 1236.
            CardNews.g_cardNews.ui_epidemic.Height = Convert.ToInt32(Height);
            if (Height < 2500)
            {
                // Below 2500 the page is asked for its scroll height again, and that reply can
                // lead to this method being called again.
                CardNews.g_cardNews.InvokeJsGetScrollHeight();
            }
        }
    }
}
