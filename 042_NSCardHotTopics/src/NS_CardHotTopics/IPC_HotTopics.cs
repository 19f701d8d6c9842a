/*
 * Sends two kinds of query to Hiboard over the shared IPC_Base channel, each aimed at its own
 * fixed service path held in a static field. Both methods follow the same two steps: build a
 * HiboardMessageInfo and serialize it with ToJson, then pass the path and JSON to
 * IPC_Base.QureInfoFromHiboard. That call writes the reply into the caller's StringBuilder and
 * sets requestId. Each method reports success only by comparing the returned code with
 * IPC_Base.CURL_OK.
 */
using System.Windows;
using System.Windows.Controls;
using NS_CardTools;
using System.Text;

namespace NS_CardHotTopics
{
    /// <summary>
    /// 此文件用来实现热门话题的进程间通信函数，使用Curl工具发起http
    /// 包括核心方法如下：
    /// 1.QryHotSearch：进程通讯向Hiboard发起热搜查询请求
    /// 2. QryRTHotSearch：进程通讯向Hiboard发起RT热门查询请求
    /// </summary>
    /// <summary>
    /// IPC（进程间通信）热门话题
    /// </summary>
    class IPC_HotTopics

    {
        /*链接地址*/
        /// <summary>
        /// @brief 热搜服务
        /// </summary>
        private static string strQryHotSearchPath = "/hiboard/channel/hotsearch/topwords.do?nsp_svc=Galvorio.hiboard.channel.v2.topwords";

        /// <summary>
        /// @brief RT热门服务
        /// </summary>
        private static string strQryRTHotSearchPath = "/hiboard/channel/news/queryCardList.do?nsp_svc=Galvorio.hiboard.channel.news.v2.getCardList";

        /// <summary>
        /// 进程通讯向Hiboard发起热搜查询请求
        /// </summary>
        /// <param name="buf">接收卡片一系列数据的空间</param>
        /// <param name="language">语言类型，包括简体中文，繁体中文，英文等</param>
        /// <returns>返回访问状态，Curl返回成功时为true，否则为false</returns>
        public static bool QryHotSearch(string language, StringBuilder buf, out string requestId)
        {
            /*1.将消息打包成json字符串*/
            HiboardMessageInfo requestMsg = new HiboardMessageInfo("82","3");
            // The JSON string is the request body. The path alone picks the service, so this body
            // and the path must belong together.
            string requestJson = requestMsg.ToJson();

            /*2.通过Curl工具发起请求*/
            int ret = IPC_Base.QureInfoFromHiboard(strQryHotSearchPath, requestJson, buf, out requestId);
            // Any return code other than IPC_Base.CURL_OK gives false. requestId is still
            // assigned, because an out parameter must be set before the callee returns.
            return (IPC_Base.CURL_OK == ret);
        }

        /// <summary>
        /// 进程通讯向Hiboard发起RT热门查询请求
        /// </summary>
        /// <param name="buf">接收卡片一系列数据的空间</param>
        /// <param name="language">语言类型，包括简体中文，繁体中文，英文等</param>
        /// <returns>返回访问状态，Curl返回成功时为true，否则为false</returns>
        public static bool QryRTHotSearch(string language, StringBuilder buf, out string requestId)
        {
            /*1.将消息打包成json字符串*/
            HiboardMessageInfo requestMsg = new HiboardMessageInfo(null, null);
            // Unlike the hot search request, both constructor arguments here are null. The
            // serialized body therefore differs from the one sent to the hot search path.
            string requestJson = requestMsg.ToJson();


            /*2.通过Curl工具发起请求*/
            int ret = IPC_Base.QureInfoFromHiboard(strQryRTHotSearchPath, requestJson, buf, out requestId);
            return (IPC_Base.CURL_OK == ret);
        }
    }
}
