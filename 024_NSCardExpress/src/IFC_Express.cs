/*
 * Defines the JSON payloads for the express service and the static calls that send them. Each
 * IPC_Express method builds a path with HiboardMessageInfo.GetQurePath and puts a payload in the
 * message's data field. It serializes the message with ToJson and passes it to
 * IPC_Base.QureInfoFromHiboard along with the caller's StringBuilder and requestId. ExpressData
 * holds module-wide state shared by the card: limits, operation codes, logistics state strings,
 * the logger, the tool globals and the package-check timer. The CPSource classes model the reply
 * to queryDataSourceList.
 */
using NS_CardTools;
using System;
using System.Text;
using System.Net.NetworkInformation;
using System.Timers;
using System.Windows;
using log4net;

namespace NS_CardExpress
{
    /// <summary>
    /// 接口数据结构定义
    /// </summary>
    #region 本接口任意命令--- 公用基类 data-json
    public class ExpressDataBase
    {
        /// <summary>
        /// Every payload inherits this initializer, so subclasses carry the module's ability id
        /// even when a caller does not set it.
        /// </summary>
        public string abilityId = IPC_Express.ABILITYID; //能力ID，智能终端填写“BUILTIN_LOGISTICS”
    }
    #endregion

    #region ABLITIYID_Express.SendVerifyCode data-json
    public class ExpressSendVerifyCodeData:ExpressDataBase
    {
        public string phoneNo;   //发送验证码或验证手机号码
    }
    #endregion

    #region ABLITIYID_Express.BindPhoneNo data-json
    public class BindPhoneNoData:ExpressDataBase
    {
        /// <summary>
        /// The values line up with ExpressData.OP_BIND_PHONE through OP_UNBIND_PACKAGE (1 to 4).
        /// </summary>
        public int operateType;        //操作类型：1:绑定手机号2：绑定快递单号3：解绑手机号4：解绑快递单号
        public PhoneNo[] phoneNoList;  //手机号列表
        public TrackingNo[] trackingNoList;    //快递单号列表
    };

    #endregion

    #region ABLITIYID_Express.QueryPackageInfo data-json
    public class PackageInfoData:ExpressDataBase
    {
        public TrackingNo[] trackingNoList;  //快递单号列表
        public PhoneNo[] phoneNoList;       //手机号列表
        /// <summary>
        /// These are the strings "1" and "0", not booleans. Both default to "1", so a fresh payload
        /// asks for concerns and details unless the caller changes them.
        /// </summary>
        public string includeConcerns = "1";   // 是否需要返回关注信息，0-否；1-是
        public string containDetails = "1";   // 是否包含物流详情，0-否；1-是
    };
    #endregion

    #region ABLITIYID_Express.QueryDataSource data-json
    /// <summary>
    /// This does not derive from ExpressDataBase. The ability id travels inside each array entry
    /// rather than at the top level.
    /// </summary>
    public class QueryDataSourceListData
    {
        public ExpressDataBase[] abilities;
    }

    #endregion

    #region ABLITIYID_Express.SignLogisticsInfo data-json
    public class SignLogisticsInfoData:ExpressDataBase
    {
        public string trackingNo;
        public string vendor;
    };

    #endregion

    /// <summary>
    /// Every method here is synchronous. Each returns true only when the transport status equals
    /// IPC_Base.CURL_OK, so any service-level result has to be read from res by the caller.
    /// </summary>
    public class IPC_Express
    {
        /// <summary>
        /// Same value as the cardId export metadata and GetCardId in GetCards.
        /// </summary>
        public static readonly string ABILITYID = "BUILTIN_LOGISTICS";

        #region  "account","sendVerifyCode" 输入：SendVerifyCodeParam 输出：GenericResp
        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public static bool SendVerifyCode(string phoneNumber, 
            StringBuilder res,
            out string requestId)
        {
            string url = HiboardMessageInfo.GetQurePath("account", "sendVerifyCode");
            HiboardMessageInfo hminfo = new HiboardMessageInfo("1", "14");

            // abilityId is set explicitly even though the base initializer already supplies the
            // same value.
            ExpressSendVerifyCodeData data = new ExpressSendVerifyCodeData
            {
                abilityId = ABILITYID,
                phoneNo = phoneNumber
            };

            hminfo.data = data;
            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(url, hminfo.ToJson(), res, out requestId);
        }
        #endregion

        #region  "account","bindPhoneNo"  输入：BindPhoneNoParam 输出：GenericResp
        public static bool BindUnbindPhonePackage(BindPhoneNoData data,
            StringBuilder res, out string requestId)
        {
            // The data object is sent as given. The caller must fill operateType and the list that
            // matches it, for example phoneNoList for OP_BIND_PHONE.
            string url = HiboardMessageInfo.GetQurePath("account", "bindPhoneNo");
            HiboardMessageInfo hminfo = new HiboardMessageInfo("1", "14");
            hminfo.data = data;
            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(url, hminfo.ToJson(), res, out requestId);
        }
        #endregion

        #region "account","queryBindedPhoneNo" 输入：QueryBindedPhoneNoParam，输出：QueryBindedPhoneNoResp

        public static bool QueryBindedPhoneNo(StringBuilder res, out string requestId)
        {
            string url = HiboardMessageInfo.GetQurePath("account", "queryBindedPhoneNo");

            HiboardMessageInfo hminfo = new HiboardMessageInfo("1", "14");

            ExpressDataBase data = new ExpressDataBase
            {
                abilityId = ABILITYID
            };

            hminfo.data = data;

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(url, hminfo.ToJson(), res, out requestId);
        }

        #endregion

        #region "logistics","queryPackageInfo"  输入：ReqPackageInfo 输出:RespPackageInfo

        public static bool QueryPackageInfo(PackageInfoData packageInfo, StringBuilder res, out string requestId)
        {
            // The path sent is "logistics"/"queryLogisticsInfo". The flags in packageInfo are
            // serialized with whatever values the caller left in them.
            string url = HiboardMessageInfo.GetQurePath("logistics", "queryLogisticsInfo");

            HiboardMessageInfo hminfo = new HiboardMessageInfo("1", "14");

            hminfo.data = packageInfo;

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(url, hminfo.ToJson(), res, out requestId);
        }
        #endregion

        public static bool QueryCpInfo(StringBuilder res, out string requestId)
        {
            string url = HiboardMessageInfo.GetQurePath("logistics", "queryLogisticsCpInfo");

            // This message is built with "37" as its first constructor argument, where most calls
            // in this class pass "1".
            HiboardMessageInfo hminfo = new HiboardMessageInfo("37", "14");

            ExpressDataBase data = new ExpressDataBase
            {
                abilityId = ABILITYID
            };

            hminfo.data = data;

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(url, hminfo.ToJson(), res, out requestId);
        }

        public static bool QryCPSourceList(string language, StringBuilder res, out string requestId)
        {
            string url = HiboardMessageInfo.GetQurePath(null, "queryDataSourceList");

            HiboardMessageInfo hminfo = new HiboardMessageInfo("1", "14");

            QueryDataSourceListData data = new QueryDataSourceListData();

            // The request lists exactly one ability entry, carrying this module's id.
            data.abilities = new ExpressDataBase[1];
            data.abilities[0] = new ExpressDataBase();
            data.abilities[0].abilityId = ABILITYID;

            hminfo.data = data;

            string requestData = hminfo.ToJson();

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(url, requestData, res, out requestId);
        }

        public static bool SignLogisticsInfoDo(string trackingNo, string vendorCode, StringBuilder res, out string requestId)
        {
            string url = HiboardMessageInfo.GetQurePath("logistics", "signLogisticsInfo");

            HiboardMessageInfo hminfo = new HiboardMessageInfo("38", "14");

            // vendorCode travels in the payload's vendor field, next to the tracking number it
            // applies to.
            SignLogisticsInfoData signInfo = new SignLogisticsInfoData {
                abilityId = ABILITYID, 
                trackingNo = trackingNo, 
                vendor = vendorCode };

            hminfo.data = signInfo;

            return IPC_Base.CURL_OK == IPC_Base.QureInfoFromHiboard(url, hminfo.ToJson(), res, out requestId);
        }
    }

    /// <summary>
    /// 数据结构
    /// </summary>
    
    //快递软件包全局定义
    public class ExpressData
    {
        // 操作类型：1:绑定手机号2：绑定快递单号3：解绑手机号4：解绑快递单号
        public const int OP_BIND_PHONE = 1;
        public const int OP_BIND_PACKAGE = 2;
        public const int OP_UNBIND_PHONE = 3;
        public const int OP_UNBIND_PACKAGE = 4;

        /// <summary>
        /// Phone-length bounds. SettingPage.checkInput tests the same lower bound of 7 characters
        /// with a literal.
        /// </summary>
        public const int MinLen_Phone = 7;
        public const int MaxLen_Phone = 11;
        /// <summary>
        /// Shared timer, null until it is assigned. onCheckPackageTimeout has the ElapsedEventArgs
        /// signature that matches it.
        /// </summary>
        public static System.Timers.Timer sm_checkPackageTimer = null;

        /// <summary>
        /// Until g_comTool is set, every timer tick is skipped.
        /// </summary>
        public static ICommTool g_comTool = null;
        public static IWindowTool g_window = null;
#region logistics state query. ----------------------
//        退回标识:RETURN
//        取件标识:ACCEPT
//        在途标识:TRANSPORT
//        开始配送:DELIVERING
//        破损标识:CHECKAGENT
//        退回标识:RETURN
//        代收标识:AGENT
//        关闭标识:CLOSE
//        派送前标识:FINISH
//        已揽件标识:FINISH
//        运单退回:REJECT
//        签收:FINISH
//        拒签:REJECT
//        揽件失败:FAILED
//        物流单已出:CONSIGN
public const string STATE_CONSIGN = "CONSIGN";
public const string STATE_ACCEPT = "ACCEPT";
public const string STATE_TRANSPORT = "TRANSPORT";
public const string STATE_DELIVERING = "DELIVERING";
public const string STATE_CHECKAGENT = "CHECKAGENT";
public const string STATE_AGENT = "AGENT";
public const string STATE_FINISH = "FINISH";
public const string STATE_REJECT = "REJECT";
public const string STATE_FAILED = "FAILED";
public const string STATE_RETURN = "RETURN";
public const string STATE_CLOSE = "CLOSE";
#endregion logistics state query. ----------------------

public static bool NetAvailable()
{
    // Delegates to GlobalTools so callers in this module share one network check.
    return GlobalTools.NetAvailable();
}

        // 应该由接受的人做判断，绑定的手机号是否有变化，有变化，则要删除保存的快递单的物流状态
        public static void onCheckPackageTimeout(Object sender, ElapsedEventArgs e)
        {
            // All three conditions must hold: a tool is registered, some window is open, and the
            // user is logged in. Otherwise the tick does nothing.
            if(g_comTool != null && !GlobalTools.AllWinClosed() && GlobalTools.IsLogin())
            {
                ParaCheckPackage pcp = new ParaCheckPackage();
                pcp.data = new PackageInfoData();
                // Only the phone list is filled. trackingNoList stays null, and includeConcerns
                // and containDetails keep their "1" defaults.
                pcp.data.phoneNoList = g_comTool.GetPhoneArray();

                sm_log.Info("timeout,check package info");
                // System.Timers.Timer raises Elapsed on a thread-pool thread unless a
                // SynchronizingObject is set, so the check is marshalled synchronously onto the
                // WPF dispatcher. When Application.Current is null, the call is skipped.
                Application.Current?.Dispatcher.Invoke(() => g_comTool.run_checkPackageInfo(pcp));
            }
        }

        public static ILog sm_log = Log.getLog("logger_express");

        /// <summary>
        /// Maps a service state string to a localized resource key. The comparison ignores case, so
        /// "transport" becomes "TRANSPORT" and then "IDS_Express_STATE_TRANSPORT".
        /// </summary>
        public static String StateID(string state)
        {
            state = state.ToUpper();
            if (state == ExpressData.STATE_CONSIGN)
                return "IDS_Express_STATE_CONSIGN";
            if (state == ExpressData.STATE_ACCEPT)
                return "IDS_Express_STATE_ACCEPT";
            if (state == ExpressData.STATE_TRANSPORT)
                return "IDS_Express_STATE_TRANSPORT";
            if (state == ExpressData.STATE_DELIVERING)
                return "IDS_Express_STATE_DELIVERING";
            if (state == ExpressData.STATE_CHECKAGENT)
                return "IDS_Express_STATE_CHECKAGENT";
            if (state == ExpressData.STATE_AGENT)
                return "IDS_Express_STATE_AGENT";
            if (state == ExpressData.STATE_FINISH)
                return "IDS_Express_STATE_FINISH";
            if (state == ExpressData.STATE_REJECT)
                return "IDS_Express_STATE_REJECT";
            if (state == ExpressData.STATE_FAILED)
                return "IDS_Express_STATE_FAILED";
            if (state == ExpressData.STATE_RETURN)
                return "IDS_Express_STATE_RETURN";
            if (state == ExpressData.STATE_CLOSE)
                return "IDS_Express_STATE_CLOSE";
            // Any state not listed falls back to the FAILED key. For example, "PENDING" and the
            // empty string both yield "IDS_Express_STATE_FAILED".
            return "IDS_Express_STATE_FAILED";
        }
    }

    //显示物流数据的类型
    #region "qryCPSourceInfo.JSON" returns data
    public class CPSourceRes
    {
        /// <summary>
        /// The reply is read as data.abilities[i].dataSource[j], and each entry gives a source
        /// name, its ability id and a logo URL.
        /// </summary>
        public string code { get; set; }
        public string desc { get; set; }
        public CPSourceData data { get; set; }
    }

    public class CPSourceData
    {
        public CPSourceDataAbility[] abilities { get; set; }
    }

    public class CPSourceDataAbility
    {
        public AbilityDataSource[] dataSource { get; set; }
    }

    public class AbilityDataSource
    {
        public string name { get; set; }
        public string abilityId { get; set; }
        public string logoUrl { get; set; }
    }

    #endregion
}
