/*
 * Builds the common header sent with a hiboard channel request, and maps a request type to its
 * server path. The constructor fills the header in one pass from IPC_Base device, account and
 * fixed-info calls, the current language, a timestamp and the local UTC offset, then applies
 * defaults through CheckParameters. GetQurePath is static and needs no instance. ToJson hands the
 * whole object to JsonSerialization, so it serializes whatever the fields hold at that moment,
 * including data and location, which the constructor leaves null.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Serialization;
using Newtonsoft.Json;
using NS_Controls;

namespace NS_CardTools
{
    public class HiboardMessageInfo
    {
        // version
        public string version;                                 // 消息头协议版本
        // 手机型号
        public string deviceIdType;                            // 设备类型
        // 设备id
        public string deviceId;                                // 设备id
        // 用户userId
        public string userId;                                  // 用户userId
        // 用户userAccessToken
        public string accessToken;                             // 用户accesstoken
        // 语言
        public string language;                                // 语言
        // 地区
        public string region;                                  // 地域
                                                               // 手机系统版本
        public string sysVer;                                  // 系统版本
                                                               // 手机型号
        public string phoneType;                               // 手机型号
                                                               // 时间戳
        public string ts;                                      // 时间戳
                                                               // 定位信息
        public object location;                                // 定位
                                                               // 时区
        public string timeZone;                                // 时区
                                                               // 通道ID
        public string channelId;                               // 通道ID
                                                               // 请求类型
        public string cmdId;                                   // 请求类型
                                                               // 网络状态
        public string net = "1";                               // 1:连接  0:无网络
                                                               // 请求版本
        public string cmdVer;                                  // 请求版本
                                                               // 包名
        public string appPackage;                              // 应用包名
                                                               // 设备类型
        public string deviceType;                              // 设备类型
                                                               // 请求json数据体
        public object data;                                    // 请求json数据体

        /// <summary>
        /// 获取host请求URL
        /// </summary>
        /// <param name="strType">物料类型</param>
        /// <param name="strReqMsg">请求类型</param>
        /// <returns></returns>
        public static string GetQurePath(string strType, string strReqMsg)
        {
            // Builds the path and service name for a request. The name is the request type, except
            // that queryCardList maps to getCardList. Example: strType "news" with
            // "queryCardListv3" gives
            // "/hiboard/channel/news/queryCardListv3.do?nsp_svc=galvorio.hiboard.channel.news.v3.queryCardListv3".
            string strRequestPath = "";
            // strCmdName feeds only the nsp_svc part of the result; the path segment always keeps
            // strReqMsg exactly as given.
            string strCmdName = strReqMsg;

            // Only an exact, case-sensitive match is renamed, so "queryCardListv3" or
            // "QueryCardList" pass through unchanged.
            if ("queryCardList" == strReqMsg)
            {
                strCmdName = "getCardList";
            }
            if (string.IsNullOrEmpty(strType))
            {
                // With no material type the path has no type segment and the service is always v2,
                // even for queryCardListv3. Example: strType null with "queryCardList" gives
                // "/hiboard/channel/queryCardList.do?nsp_svc=galvorio.hiboard.channel.v2.getCardList".
                strRequestPath = string.Format("/hiboard/channel/{0}.do?nsp_svc=galvorio.hiboard.channel.v2.{1}", strReqMsg, strCmdName);
            }
            else
            {
                // 查询物料列表请求可能有v3版本的, path有变化，其他的先不变
                if ("queryCardListv3" == strReqMsg)
                {
                    strRequestPath = string.Format("/hiboard/channel/{0}/{1}.do?nsp_svc=galvorio.hiboard.channel.{2}.v3.{3}", strType, strReqMsg, strType, strCmdName);
                }
                else
                {
                    // Any other typed request uses v2. Example: strType "news" with
                    // "queryCardList" gives
                    // "/hiboard/channel/news/queryCardList.do?nsp_svc=galvorio.hiboard.channel.news.v2.getCardList".
                    strRequestPath = string.Format("/hiboard/channel/{0}/{1}.do?nsp_svc=galvorio.hiboard.channel.{2}.v2.{3}", strType, strReqMsg, strType, strCmdName);
                }
            }

            return strRequestPath;
        }

        /// <summary>
        /// An empty cmdId leaves both cmdId and cmdVer null. channelId defaults to "14", but an
        /// explicit null or empty value leaves channelId null instead of falling back to "14".
        /// </summary>
        public HiboardMessageInfo(string cmdId, string channelId = "14")
        {
            version = IPC_Base.GetHiboardVersion();
            // 获取设备id和设备类型
            StringBuilder sDeviceId = new StringBuilder(BufSize.BufSize_1K);
            // Each buffer's own Capacity is passed as its size, so changing a buffer's size here
            // keeps the limit given to GetDeviceIdAndType in step; the strings are read only after
            // the call returns.
            StringBuilder sDeviceType = new StringBuilder(BufSize.BufSize_512B);
            IPC_Base.GetDeviceIdAndType(sDeviceId, sDeviceId.Capacity, sDeviceType, sDeviceType.Capacity);
            this.deviceIdType = sDeviceType.ToString();
            this.deviceId = sDeviceId.ToString();
            // 获取用户信息
            UserAccountInfo userinfo = IPC_Base.GetUserAccountInfo();
            // Region is taken from the account record, not from system settings. Language is taken
            // from GlobalTools with '-' turned into '_', so "zh-CN" becomes "zh_CN".
            this.userId = userinfo.userId;
            this.accessToken = userinfo.accessToken;
            this.region = userinfo.region;
            // 获取语言信息 去掉- ， 改为_
            this.language = GlobalTools.g_currentLanguage.Replace("-", "_");
            // 获取系统信息
            HiboardFixedInfo fixedinfo = IPC_Base.GetHiboardFixedInfo();
            this.sysVer = fixedinfo.sysVer;
            this.phoneType = fixedinfo.phoneType;
            // 应用包名
            this.appPackage = fixedinfo.appPackage;
            this.deviceType = fixedinfo.deviceType;
            // 时间撮
            this.ts = GlobalTools.GetTimeStamp().ToString();
            // 时区
            TimeSpan utcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // The sign comes from the whole offset, and Hours and Minutes are made positive. Hours
            // are not padded; minutes are padded to two digits. Example: +08:00 gives "GMT+8:00",
            // while -03:30 has Hours -3 and Minutes -30 and gives "GMT-3:30". The offset is taken
            // for DateTime.Now, so it reflects daylight saving at construction time.
            this.timeZone = string.Format("GMT{0}{1}:{2:00}", utcOffset < TimeSpan.Zero ? "-" : "+", Math.Abs(utcOffset.Hours), Math.Abs(utcOffset.Minutes));
            // cmdVer is set only together with cmdId, so a header without a request type has
            // neither value.
            if (false == string.IsNullOrEmpty(cmdId))
            {
                this.cmdId = cmdId;
                this.cmdVer = "2.0";
            }
            if (false == string.IsNullOrEmpty(channelId))
            {
                this.channelId = channelId;
            }
            // Runs last so it sees the phoneType already copied from the fixed info.
            CheckParameters();
        }

        /// <summary>
        /// 检查请求数据完整性
        /// </summary>
        private void CheckParameters()
        {
            // A null or empty phone type becomes "Default"; no other field gets a fallback here.
            if (string.IsNullOrEmpty(this.phoneType))
            {
                this.phoneType = "Default";
            }
        }

        public string ToJson()
        {
            // Nothing is cached, so each call serializes the fields as they are at that moment.
            return JsonSerialization.NJObjectToJson<HiboardMessageInfo>(this, true);
        }
    }
}
