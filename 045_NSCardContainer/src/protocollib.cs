/*
 * Models and calls an agreement-signing web service for two agreement types, terms and privacy.
 * The data classes mirror the JSON request and response bodies, and ProtocolTMS builds requests,
 * posts them and reads the replies. Each call resolves the endpoint through GetTMSUri, serializes
 * the request to JSON and posts it through IPC_Public.PostCurl. Sign, query and revoke calls send
 * a form body with a service name, URL-encoded access token and URL-encoded JSON, while the
 * version query posts raw JSON without a token. Init must run before getSetSiginRequest so the
 * shared device info is not null. Failed posts yield an empty string, and callers return false
 * when the parsed response is null.
 */
namespace NS_CardContainer
{
    using log4net;//This is reference DLL
    using NS_CardTools;
    using NS_Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// //协议数据类
    /// </summary>
    ///
    public class AgreementInfo
    {      //协议内容标识
        //1:Privacy
        //10:Terms
        //11:ExService
        //13:DataCollect
        public int agrType;
        public string country;
        public int branchId;
        //灰度支持
        public List<string> greyKeyWordList;
    }
    /// <summary>
    /// Adds fromVersion to AgreementInfo. getCheckProtocolVersionReauest fills only agrType,
    /// country and branchId, so fromVersion stays null there.
    /// </summary>
    public class AgreementVersionRequestWithResignJudgement : AgreementInfo
    {
        public string fromVersion;
    }
    /// <summary>
    /// One entry of CheckSiginResponse.signInfo. CheckResult reads only agrType and isAgree, and
    /// only from the first entry whose agrType equals privacyId.
    /// </summary>
    public class UserSignatureStatus
    {
        //服务端返回的信息中，如果type为10的市场会把type去掉，因此需要客户端判断是否存在该信息
        public int agrType;        //协议信息
        public string country;      //协议租户
        public string language;     //协议语言
        public long version;        //协议版本号
        public int branchId;        //协议子版本
        public long signTime;       //签署最后的时间
        public bool isAgree;        //true为已签署，false为为签署
        public long latestVersion;    //type为Privacy时才有的内容在服务端判断版本会直接返回给客户端
        public long newestVersion;    //type为Privacy时才有的内容，协议的最新发文版本
        public bool needSign;       //type为Privacy时才有的内容
        public string contentTag;   //表示客户化版本产生的协议内容变更
    }
    //hiapp客户端使用新接口，客户端填入租户，语言，
    public class VersionInfo
    {
        //协议信息:10:Terms, 11:ExService, 13:DataCollect,可组合
        public int agrType;
        //协议租户
        public string country;
        //协议语言
        public string language;
        //版本记录
        public long version;
        //covers子版本
        public int branchId;
        //最近的版本，无论用户是否签署
        public long latestVersion;
        //最新的版本，hs获取最新协议之后的
        public long newestVersion;
        //匹配的版本号，和上面的4个字段无关。匹配的版本是：包括租户、语言集、灰度等各种逻辑形成的一个版本
        public long matchedVersion;
    }
    /// <summary>
    /// Element type of CheckProtocolVersionlResponse.versionInfo. CheckProtocolVersionAsync reads
    /// agrType and matchedVersion from it.
    /// </summary>
    public class VersionInformationWithResignJudgement : VersionInfo
    {
        public bool needSign;
    }
    /// <summary>
    /// One signature sent in SetSignRequest. getSetSiginRequest fills all fields except
    /// greyKeyWordList and contentTag, which stay null.
    /// </summary>
    public class SignatureInfo
    {
        public int agrType;
        public string country;
        public string language;
        public long version;
        public int branchId;
        public bool isAgree;
        public List<string> greyKeyWordList;
        public string contentTag;
    }
    /// <summary>
    /// The instance actually sent lives in ProtocolTMS.LocaldeviceInfo. Init sets only deviceType,
    /// leaving deviceId, idType and deviceModel at their defaults.
    /// </summary>
    public class IdPlaintextDeviceInformation
    {
        //智慧屏设备序列号SN
        public string deviceId;
        //区分不同IOT类型so
        public int idType;
        //区分不同ios/Hiboard  1:htv;2:ios;3:hi pc恒;4:hi pc智;
        public int deviceType;
        //上报手机设备的型号
        public string deviceModel;
    }
    /// <summary>
    /// Element of RevokeAllRequest.revokeInfo. No builder in ProtocolTMS creates it, so callers of
    /// revokeAllTMSSignAsync fill it themselves.
    /// </summary>
    public class ConsumerAgreementRevokeInformation
    {
        // 协议内容标识
        public int agrType;
        // 协议租户信息
        public string country;
        // 协议语言信息
        public string language;
        //具体的协议content的标识
        public string contentTag;
    }
    public class AgreementInformationResponse
    {        //协议内容标识
             //1:Privacy
             //10:Terms
             //11:ExService
             //13:DataCollect
        int agrType;
        //协议租户
        string country;
        //子版本号
        int latestBranchId;
    }
    /// <summary>
    /// //写协议数据类
    /// </summary>
    ///
    public class CheckSignRequest
    {
        // 协议签署信息
        public List<AgreementInfo> agrInfo;
        /// <summary>
        /// getCheckSignRequest sets neither obtainVersion nor clientVersion, so they stay false and
        /// null in the requests it builds.
        /// </summary>
        public bool obtainVersion;
        public string clientVersion;
    }
    /// <summary>
    /// //读回应数据类
    /// </summary>
    public class CheckSiginResponse
    {
        /// <summary>
        /// checkTMSSignAsync and CheckResult both key on errorCode 0. An empty signInfo means never
        /// signed, and a non-empty one is searched for the privacy entry.
        /// </summary>
        public int errorCode;
        public string errorMessage;
        public List<UserSignatureStatus> signInfo;
        public List<VersionInfo> versionInfo;
    }
    /// <summary>
    /// //写请求数据类
    /// </summary>
    ///
    public class SetSignRequest
    {
        //用户覆盖范围内— 消费者协议签署信息
        public List<SignatureInfo> signInfo;
        //服务器用来唯一确认用户的用户标识 AAID	Account login id 帐号登陆账号Id
        public string aaid;
        // 终端设备 /用户 标识
        public IdPlaintextDeviceInformation deviceInfo;
        /// <summary>
        /// getSetSiginRequest does not set clientVersion, so it stays null in the sign request.
        /// </summary>
        public string clientVersion;
    }
    /// <summary>
    /// //写回复数据
    /// </summary>
    public class SetSignResponse
    {
        //返回错误码
        public int errorCode = -1;
        //返回错误描述
        public string errorMessage;
    }
    /// <summary>
    /// Body for the "as.user.revokeAll" call. It carries the same aaid and deviceInfo shape as
    /// SetSignRequest, but lists revokeInfo entries instead of signatures.
    /// </summary>
    public class RevokeAllRequest
    {
        //用户覆盖范围内 — sgcc网关消费者协议签署信息
        public List<ConsumerAgreementRevokeInformation> revokeInfo;
        //服务器用来唯一确认用户的用户标识 AAID	Account login id 帐号登陆账号Id
        public string aaid;
        // 终端设备 /用户 标识
        public IdPlaintextDeviceInformation deviceInfo;
    }
    public class RevokeAllResponse
    {
        public int errorCode;
        public string errorMessage;
    }
    /***********PC客户端独立调用的SAMPLE，不能复用**************/
    public class CheckProtocolVersionlRequest
    {
        //待查询的协议列表
        public List<AgreementVersionRequestWithResignJudgement> agrInfo;
        /// <summary>
        /// Set by getCheckProtocolVersionReauest to a fixed prefix followed by the version from
        /// IPC_Base.GetHiboardVersion().
        /// </summary>
        public string clientVersion;
    }
    public class CheckProtocolVersionlResponse
    {
        //返回错误码
        public int errorCode = -1;
        //返回错误描述
        public string errorMessage;
        //签署信息
        public List<VersionInformationWithResignJudgement> versionInfo;
    }
    /// <summary>
    /// Stateless helpers, apart from LocaldeviceInfo, that build the three request shapes and
    /// perform the sign, query, revoke and version calls synchronously, returning bool results.
    /// </summary>
    public class ProtocolTMS
    {

        /// <summary>
        /// These agreement type ids are placed in every request built here. CheckResult and
        /// CheckProtocolVersionAsync pick the privacy entry out of replies by comparing against
        /// privacyId.
        /// </summary>
        const int termsId = 485;
        const int privacyId = 10243;
        /// <summary>
        /// Static and shared by every sign request built afterwards. It stays null until some
        /// instance calls Init, and each Init call replaces it with a fresh object.
        /// </summary>
        public static IdPlaintextDeviceInformation LocaldeviceInfo;
        public void Init()
        {
            LocaldeviceInfo = new IdPlaintextDeviceInformation();
            LocaldeviceInfo.deviceType = 3;
        }

        /// <summary>
        /// The address comes from IPC_Base.GetAgreementDomain when that call succeeds and returns
        /// text starting with "http", which also covers "https". Otherwise it falls back to a
        /// per-site address from g_jsonDataForSafeScan. Any exception, including a malformed or
        /// empty address, is logged and yields null, which makes both PostAsync overloads return an
        /// empty string.
        /// </summary>
        public static Uri GetTMSUri()
        {
            GlobalTools.ReadFixedConf();

            // 如果已经从GRS获取到地址,则直接先使用获取的地址
            // 如获取失败,再使用旧方式获取
            Uri uri = null;

            try
            {
                // The builder's capacity is passed as the buffer length, so the native call is
                // told it may write up to BufSize_1K characters.
                StringBuilder str = new StringBuilder(BufSize.BufSize_1K);
                bool b = IPC_Base.GetAgreementDomain(str, str.Capacity);
                String szUri = "";
                if (b)
                {
                    szUri = str.ToString();
                    if (szUri.StartsWith("http"))
                    {
                        uri = new Uri(szUri);
                        return uri;
                    }
                }

                //失败，使用旧方式
                CardContainer.sm_log.Info("GetTMSUri from GRS failed");

                // Fallback path, reached both when the native call fails and when it returns text
                // without an http prefix.
                switch (IPC_Base.GetCurrentSite())
                {
                    // With no site, szUri is empty, so new Uri("") below throws UriFormatException
                    // and the catch returns null.
                    case 0:
                        szUri = "";
                        CardContainer.sm_log.Error("GetCurrentSite is 0");
                        break;
                    //CHN
                    case 1:
                        szUri = GlobalTools.g_jsonDataForSafeScan.m_TMSCNUri;
                        break;
                    //AAL
                    case 3:
                        szUri = GlobalTools.g_jsonDataForSafeScan.m_TMSAALAUri;
                        break;
                    //EU
                    case 2:
                        szUri = GlobalTools.g_jsonDataForSafeScan.m_TMSEUUri;
                        break;
                    //RU
                    case 4:
                        szUri = GlobalTools.g_jsonDataForSafeScan.m_TMSRUUri;
                        break;
                }

                // A site value with no case leaves szUri as it was: empty, or the non-http text
                // from the native call. Either case throws here and ends in null.
                uri = new Uri(szUri);
            }
            catch
            {
                CardContainer.sm_log.Error("GetTMSUri failed");
                uri = null;
            }

            return uri;
        }
        /// <summary>
        /// Builds one signature for terms and one for privacy, sharing country, language, agreement
        /// choice and branchId 0. deviceInfo refers to the shared LocaldeviceInfo object rather
        /// than a copy, so Init must have run first.
        /// </summary>
        public static SetSignRequest getSetSiginRequest(string country, string lan, bool isAgree)
        {
            return new SetSignRequest()
            {
                signInfo = new List<SignatureInfo>(){
                    new SignatureInfo(){agrType = termsId, country = country, language = lan, branchId = 0, isAgree = isAgree},
                    new SignatureInfo(){agrType = privacyId, country = country, language = lan, branchId = 0, isAgree = isAgree},
                },
                aaid = "",
                deviceInfo = LocaldeviceInfo,
            };
        }
        /// <summary>
        /// Asks the service for the user's signing status on the same two agreement types, both
        /// with branchId 0.
        /// </summary>
        public static CheckSignRequest getCheckSignRequest(string country)
        {
            return new CheckSignRequest()
            {
                agrInfo = new List<AgreementInfo>(){
                    new AgreementInfo(){agrType = termsId, country = country, branchId = 0},
                    new AgreementInfo(){agrType = privacyId, country = country, branchId = 0},
                }
            };
        }
        /// <summary>
        /// Builds the version query for terms and privacy. CheckProtocolVersionAsync relies on both
        /// entries being present when it expects exactly two replies.
        /// </summary>
        public static CheckProtocolVersionlRequest getCheckProtocolVersionReauest(string country)
        {
            return new CheckProtocolVersionlRequest()
            {
                agrInfo = new List<AgreementVersionRequestWithResignJudgement>(){
                    new AgreementVersionRequestWithResignJudgement(){agrType = termsId, country = country, branchId = 0},
                    new AgreementVersionRequestWithResignJudgement(){agrType = privacyId, country = country, branchId = 0},
                },
                clientVersion = "hwintelligent_pc " + IPC_Base.GetHiboardVersion()
            };
        }
        /// <summary>
        /// Records the user's agreement choice with service "as.user.sign". It returns true only
        /// when the reply parses and errorCode is 0. A null parse and a non-zero code both log and
        /// return false.
        /// </summary>
        public static bool SetTMSSignAsync(string token, SetSignRequest requset)
        {
            string bodyJson = JsonSerialization.ObjectToJson(requset);
            List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("nsp_svc","as.user.sign"),
                new KeyValuePair<string, string>("access_token", WebUtility.UrlEncode(token)),
                new KeyValuePair<string, string>("request", WebUtility.UrlEncode(bodyJson)),
            };
            // When PostAsync gets no URI, a curl error or an exception, it returns an empty
            // string, which is passed to JsonToObject like any other reply.
            string ret = PostAsync(GetTMSUri(), keyValues);
            SetSignResponse response = JsonSerialization.JsonToObject<SetSignResponse>(ret);
            if (response == null)
            {
                CardContainer.sm_log.Error("SetTMSSigin response is null " + ret);
                return false;
            }
            if (response.errorCode == 0)
            {
                CardContainer.sm_log.Info("sigin success");
                return true;
            }
            else
            {
                CardContainer.sm_log.Info("sigin failed :" + response.errorMessage);
                return false;
            }
        }
        /// <summary>
        /// 设置成功后，确认状态
        /// </summary>
        /// <param name="token"></param>
        /// <param name="requset"></param>
        /// <param name="respose"></param>
        /// <returns></returns>
        public static bool checkTMSSignAsync(string token, CheckSignRequest requset, out CheckSiginResponse respose)
        {

            // Queries signing status with service "as.user.query" and hands the parsed reply back
            // through respose for CheckResult to interpret.
            string bodyJson = JsonSerialization.ObjectToJson(requset);
            List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("nsp_svc","as.user.query"),
                new KeyValuePair<string, string>("access_token", WebUtility.UrlEncode(token)),
                new KeyValuePair<string, string>("request", WebUtility.UrlEncode(bodyJson)),
            };
            string ret = PostAsync(GetTMSUri(), keyValues);
            // Assigned before any check, so the caller receives the parsed object, or null, on
            // every return path.
            respose = JsonSerialization.JsonToObject<CheckSiginResponse>(ret);
            if (respose == null)
            {
                CardContainer.sm_log.Error("checkTMSSigIn response is null " + ret);
                return false;
            }
            //errorCode获取协议状态失败 或者 signInfo为空（这两个条件都满足，直接显示弹框）
            else if (respose.errorCode == 0 && respose.signInfo != null && respose.signInfo.Count == 0)
            {
                CardContainer.sm_log.Info("never sigin");
                return false;
            }
            else
            {
                // Every other parsed reply returns true, including a non-zero errorCode or a null
                // signInfo. CheckResult then maps those cases to NeedUpdate.
                return true;
            }
        }
        /// <summary>
        /// Revokes signatures with service "as.user.revokeAll". It returns true only for a parsed
        /// reply with errorCode 0.
        /// </summary>
        public static bool revokeAllTMSSignAsync(string token, RevokeAllRequest requset)
        {
            string bodyJson = JsonSerialization.ObjectToJson(requset);
            List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("nsp_svc","as.user.revokeAll"),
                new KeyValuePair<string, string>("access_token", WebUtility.UrlEncode(token)),
                new KeyValuePair<string, string>("request", WebUtility.UrlEncode(bodyJson)),
            };
            string ret = PostAsync(GetTMSUri(), keyValues);
            RevokeAllResponse response = JsonSerialization.JsonToObject<RevokeAllResponse>(ret);
            if (response == null)
            {
                CardContainer.sm_log.Error(" revokeAll response is null " + ret);
                return false;
            }
            if (response.errorCode == 0)
            {
                CardContainer.sm_log.Info(" revokeAll success");
                return true;
            }
            else
            {
                CardContainer.sm_log.Info(" revokeAll failed");
                return false;
            }
        }
        /***********PC客户端独立调用的SAMPLE**************/
        public static bool CheckProtocolVersionAsync(CheckProtocolVersionlRequest requset, ref string outVersion)
        {
            // The version query needs no login, so it posts the bare JSON to a path derived from
            // the signing endpoint instead of a form with a token.
            string bodyJson = JsonSerialization.ObjectToJson(requset);
            //查询版本号，不需要token，因为可以不用登录查询版本号
            Uri uri = GetTMSUri();
            if (uri != null)
            {
                string szUri = uri.AbsoluteUri;
                szUri = szUri.Replace("/user", "/common/user/getVersion");
                try
                {
                    uri = new Uri(szUri);
                }
                catch
                {
                    // A null URI makes PostAsync return an empty string, so this failure follows
                    // the same path as a failed post.
                    uri = null;
                    CardContainer.sm_log.Error("CheckProtocolVersionAsync url failed");
                }
            }

            // Uses the raw-body overload, which sends the JSON with the "text / plain" header
            // value and no URL encoding.
            string ret = PostAsync(uri, bodyJson);
            CheckProtocolVersionlResponse response = JsonSerialization.JsonToObject<CheckProtocolVersionlResponse>(ret);
            if (response == null)
            {
                CardContainer.sm_log.Error("CheckProtocolVersionl response is null " + ret);
                return false;
            }
            if (response.errorCode == 0)
            {
                // outVersion changes only when exactly two entries come back and one of them has
                // agrType privacyId. Otherwise it keeps the caller's value, yet the method still
                // returns true.
                if (response.versionInfo.Count == 2)
                {
                    foreach (VersionInformationWithResignJudgement version in response.versionInfo)
                    {
                        if (version.agrType == privacyId)
                            outVersion = version.matchedVersion.ToString();
                    }
                }
                CardContainer.sm_log.Info("CheckProtocolVersionl success");
                return true;
            }
            else
            {
                CardContainer.sm_log.Info("CheckProtocolVersionl failed");
                return false;
            }
        }

        /// <summary>
        /// Joins the pairs into a "key=value&amp;key=value" form body. Keys are not encoded, while
        /// callers encode the values beforehand. It returns the response text, or an empty string
        /// on a null URI, a non-zero curl code or any exception.
        /// </summary>
        static private string PostAsync(Uri uri, List<KeyValuePair<string, string>> body)
        {
            if (uri == null)
            {
                return "";
            }
            try
            {
                // form类型的body体构造
                StringBuilder stringbuilder = new StringBuilder();
                // index counts pairs from 1, so "&" goes after every pair except the last. For
                // example, three pairs give "a=1&b=2&c=3".
                int index = 1;
                foreach (KeyValuePair<string, string> keyValue in body)
                {
                    stringbuilder.Append(string.Format("{0}={1}", keyValue.Key, keyValue.Value));
                    if (index != body.Count)
                    {
                        stringbuilder.Append("&");
                    }
                    index++;
                }
                // Replies are read into a buffer of BufSize_50K characters, and its capacity is
                // passed as the allowed length.
                StringBuilder outputBuilder = new StringBuilder(BufSize.BufSize_50K);
                var nCode = IPC_Public.PostCurl(uri.ToString(), stringbuilder.ToString(), 1,
                        new string[] { "Content - Type" }, new string[] { "application/x-www-form-urlencoded" },
                        outputBuilder, outputBuilder.Capacity);

                // Any non-zero return from PostCurl counts as failure. It is logged and turned
                // into an empty string, so callers see the same result as a missing URI.
                if (0 != nCode)
                {
                    CardContainer.sm_log.Info("post failed : curlCode：" + nCode);
                    return "";
                }

                return outputBuilder.ToString();
            }
            catch
            {
                CardContainer.sm_log.Info("post failed");
                return "";
            }
        }
        /// <summary>
        /// Posts strbody unchanged, with no encoding or joining. Failure handling is the same as
        /// the form overload: empty string on a null URI, a non-zero code or an exception.
        /// </summary>
        static private string PostAsync(Uri uri, string strbody)
        {
            if (uri == null)
            {
                return "";
            }
            try
            {
                StringBuilder outputBuilder = new StringBuilder(BufSize.BufSize_50K);
                var nCode = IPC_Public.PostCurl(uri.ToString(), strbody, 1,
                        new string[] { "Content - Type" }, new string[] { "text / plain" },
                        outputBuilder, outputBuilder.Capacity);

                if (0 != nCode)
                {
                    CardContainer.sm_log.Info("post failed : curlCode：" + nCode);
                    return "";
                }

                return outputBuilder.ToString();
            }
            catch
            {
                CardContainer.sm_log.Info("post failed");
                return "";
            }
        }
        /// <summary>
        /// Maps a status reply to Agree or Reject from the privacy entry's isAgree, and copies that
        /// entry into info. The terms entry is ignored.
        /// </summary>
        public static ProtocolStatus CheckResult(CheckSiginResponse response, ref UserSignatureStatus info)
        {
            if (response.errorCode == 0 && response.signInfo != null && response.signInfo.Count != 0)
            {
                // Stays NeedUpdate when signInfo has entries but none matches privacyId. In that
                // case info is left as the caller passed it.
                ProtocolStatus signLevel = ProtocolStatus.NeedUpdate;
                foreach (UserSignatureStatus signInfo in response.signInfo)
                {
                    if (signInfo.agrType == privacyId)
                    {
                        if (signInfo.isAgree)
                        {
                            signLevel = ProtocolStatus.Agree;
                        }
                        else
                        {
                            signLevel = ProtocolStatus.Reject;
                        }
                        info = signInfo;
                        // Stops at the first privacy entry, so a later duplicate with a different
                        // isAgree has no effect.
                        break;
                    }
                }
                return signLevel;
            }
            else
            {
                // A non-zero errorCode, a null signInfo or an empty signInfo all land here, and
                // info is left unchanged.
                return ProtocolStatus.NeedUpdate;
            }
        }
    }
}
