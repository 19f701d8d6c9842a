/*
 * Data shapes for the JSON traffic of a parcel-tracking card service; the classes hold no
 * behaviour of their own. Each call has a request class and a response class. A request repeats
 * one envelope of device, user, command and timestamp strings, and puts the call's own fields in a
 * nested data object that starts with abilityId. A response carries code and desc, and most also
 * carry ext and a data object. Member names are lowercase and carry no attributes, so a serializer
 * that maps by member name uses them as they stand for the JSON keys.
 */
namespace NS_CardExpress
{
    /// <summary>
    /// Envelope for the verification-code call; its data names the one phone number involved. Every
    /// envelope field is a string, so the caller formats version, ts and similar values as text
    /// before sending.
    /// </summary>
    public class ReqValidationCode
    {
        public string version { get; set; }
        public string deviceId { get; set; }
        public string userId { get; set; }
        //不参与调用鉴权，若无特殊场景无需填充
        public string accessToken { get; set; }
        public string region { get; set; }
        public string language { get; set; }
        public string phoneType { get; set; }
        public string net { get; set; }
        public string sysVer { get; set; }
        public string channelId { get; set; }
        //默认值为：humanization.card.express.handlecode
        public string cmdId { get; set; }
        //与服务器端开发人员口头约定
        public string cmdVer { get; set; }
        public string ts { get; set; }
        public string appPackage { get; set; }
        public string deviceType { get; set; }
        /// <summary>
        /// Holds the call-specific part; only abilityId and phoneNo are sent here.
        /// </summary>
        public ValidationCodeAppendInfo data { get; set; }
    }

    public class ValidationCodeAppendInfo
    {
        //建议值为appPackage
        public string abilityId { get; set; }
        public string phoneNo { get; set; }
    }

    //发送验证码
    public class ResValidationCode
    {
        public string code { get; set; }
        public string desc { get; set; }
    }

    /// <summary>
    /// Same envelope as the verification-code request; one class serves both directions, and the
    /// nested operateType chooses bind or unbind.
    /// </summary>
    public class ReqBindUnbind
    {
        public string version { get; set; }
        public string deviceId { get; set; }
        public string userId { get; set; }
        //不参与调用鉴权，若无特殊场景无需填充
        public string accessToken { get; set; }
        public string region { get; set; }
        public string language { get; set; }
        public string phoneType { get; set; }
        public string net { get; set; }
        public string sysVer { get; set; }
        public string channelId { get; set; }
        //humanization.card.express.bindtrackingnumber 提交快件
        public string cmdId { get; set; }
        public string cmdVer { get; set; }
        public string ts { get; set; }
        public string appPackage { get; set; }
        public string deviceType { get; set; }
        public BindUnbindAppendInfo data { get; set; }
    }

    /// <summary>
    /// One request can cover several numbers and parcels at once, because both lists are arrays.
    /// </summary>
    public class BindUnbindAppendInfo
    {
        public string abilityId { get; set; }
        //1:绑定 2：解绑
        public int operateType { get; set; }
        /// <summary>
        /// Each entry pairs a number with its verifyCode and sectionCode, the three fields the
        /// phone-list methods of ICommTool pass around as PhoneNo.
        /// </summary>
        public PhoneNo[] phoneNoList { get; set; }
        /// <summary>
        /// Each entry ties a tracking number and vendor to a phone number, so a parcel is bound per
        /// number and not per user alone.
        /// </summary>
        public TrackingNo[] trackingNoList { get; set; }
    }

    public class PhoneNo
    {
        public string phoneNo { get; set; }
        public string verifyCode { get; set; }
        public string sectionCode { get; set; }
    }

    public class TrackingNo
    {
        public string trackingNo { get; set; }
        public string vendor { get; set; }
        public string phoneNo { get; set; }
    }

    public class ResBindUnbind
    {
        public string code { get; set; }
        public string desc { get; set; }
    }

    //
    //批量查绑定手机信息（220）
    //
    public class ReqBindNoQuery
    {
        /// <summary>
        /// Unlike the other request envelopes, this one has no region field.
        /// </summary>
        public string version { get; set; }
        public string deviceId { get; set; }
        public string userId { get; set; }
        //不参与调用鉴权，若无特殊场景无需填充
        public string accessToken { get; set; }
        //不会区分境内外调用，请勿传送
        public string language { get; set; }
        public string phoneType { get; set; }
        public string net { get; set; }
        public string sysVer { get; set; }
        public string channelId { get; set; }
        public string cmdId { get; set; }
        public string cmdVer { get; set; }
        public string ts { get; set; }
        public string appPackage { get; set; }
        public string deviceType { get; set; }
        public BindNoQueryAppendInfo data { get; set; }
    }

    public class BindNoQueryAppendInfo
    {
        /// <summary>
        /// Being public, this property is visible to serializers that only read public members,
        /// so BindNoQueryAppendInfo goes out with its abilityId.
        /// </summary>
        public string abilityId { get; set; }
    }

    /// <summary>
    /// Keeps the shared code and desc and adds ext and data.
    /// </summary>
    public class ResBindNoQuery
    {
        public string code { get; set; }
        public string desc { get; set; }
        public string ext { get; set; }
        public ResBindNoQueryData data { get; set; }
    }

    public class ResBindNoQueryData
    {
        /// <summary>
        /// Entries hold phoneNo and sectionCode only; PhoneNumber has no verifyCode, unlike
        /// PhoneNo.
        /// </summary>
        public PhoneNumber[] phoneNos { get; set; }
    }

    public class PhoneNumber
    {
        public string phoneNo { get; set; }
        public string sectionCode { get; set; }
    }

    //
    //批量查物流详情
    //

    public class ReqDetail
    {
        public string version { get; set; }
        public string deviceId { get; set; }
        public string userId { get; set; }
        //不参与调用鉴权，若无特殊场景无需填充
        public string accessToken { get; set; }
        public string region { get; set; }
        //默认不填充、不传送
        public string language { get; set; }
        public string phoneType { get; set; }
        public string net { get; set; }
        public string sysVer { get; set; }
        public string channelId { get; set; }
        //humanization.card.express.queryexpressdetail
        public string cmdId { get; set; }
        public string cmdVer { get; set; }
        public string ts { get; set; }
        public string appPackage { get; set; }
        public string deviceType { get; set; }
        /// <summary>
        /// Carries the filters and paging for the detail query.
        /// </summary>
        public DetailAppendInfo data { get; set; }
    }

    public class DetailAppendInfo
    {
        public string abilityId { get; set; }
        /// <summary>
        /// TrackNumber is TrackingNo without the phoneNo, so parcels here are named by number and
        /// vendor only.
        /// </summary>
        public TrackNumber[] trackingNoList { get; set; }
        /// <summary>
        /// Each number is wrapped in its own object, so the JSON is an array of objects with a
        /// phoneNo key and not an array of bare strings.
        /// </summary>
        public PhoneNumberString[] phoneNoList { get; set; }
        /// <summary>
        /// Also wrapped, so each excluded state goes out as an object with a state key.
        /// </summary>
        public ExcludeState[] excludeStates { get; set; }
        //1 包含物流详情 2 不包含物流详情
        public int includeConcerns { get; set; }
        //从0开始
        public int pageNo { get; set; }
        //设置为0
        public int limit { get; set; }
        //与includeConcerns同样设置，冗余字段
        public int containDetails { get; set; }
    }

    public class TrackNumber
    {
        public string trackingNo { get; set; }
        public string vendor { get; set; }
    }

    public class PhoneNumberString
    {
        public string phoneNo { get; set; }
    }

    //state：定义为1/2:代表查询包含/不含状态的物流
    public class ExcludeState
    {
        public string state { get; set; }
    }

    //用来进行包裹详情解析
    public class ResDetail
    {
        public string code { get; set; }
        public string desc { get; set; }
        public string ext { get; set; }
        public ResDetailData data { get; set; }
    }

    /// <summary>
    /// Results of the detail query. serviceCode is an int set inside data, apart from the outer
    /// string code of ResDetail.
    /// </summary>
    public class ResDetailData
    {
        //220 获取服务成功 221 记录不存在
        public int serviceCode { get; set; }
        /// <summary>
        /// total, inTransitTotal and inactiveTotal are separate counters from the server; none is
        /// worked out from the array lengths here.
        /// </summary>
        public int total { get; set; }
        public int inTransitTotal { get; set; }
        public int inactiveTotal { get; set; }
        public PackageInfo[] packageInfoList { get; set; }
        /// <summary>
        /// Each entry repeats an inactiveTotal for its own number, next to the overall
        /// inactiveTotal above.
        /// </summary>
        public InactivePhone[] inactivePhoneNoList { get; set; }
    }

    /// <summary>
    /// One parcel. It names two parties, cp and vendor, and each has its own code, name and Logo.
    /// The cabinet fields describe a parcel locker when there is one.
    /// </summary>
    public class PackageInfo
    {
        public string trackingNo { get; set; }
        public string phoneNo { get; set; }
        public string sendCode { get; set; }
        public string cp { get; set; }
        public string cpName { get; set; }
        public Logo cpLogo { get; set; }
        public string vendor { get; set; }
        public string vendorName { get; set; }
        public Logo vendorLogo { get; set; }
        public string packageDescription { get; set; }
        //快件状态，见常量state
        public string state { get; set; }
        public string signFlag { get; set; }
        public string operateDescription { get; set; }
        public string operateMessage { get; set; }
        public string operateName { get; set; }
        public string operateTime { get; set; }
        public TrackDetail[] trackingDetails { get; set; }
        public string additionalInfo { get; set; }
        public int isTracking { get; set; }
        //快递柜特有
        public string getcode { get; set; }
        public string address { get; set; }
        public string onboxtime { get; set; }
        public CabinetLocation cabinetLocation { get; set; }
        /// <summary>
        /// A single link beside the cpLinkList array below; both use the same Link shape.
        /// </summary>
        public Link cpLink { get; set; }
        public string cabinet { get; set; }
        public string cabinetName { get; set; }
        public Logo cabinetLogo { get; set; }
        public Link cabinetLink { get; set; }
        public string role { get; set; }
        //0 否 1 是
        public int trackingFlag { get; set; }
        //快递公司物流链接列表
        public Link[] cpLinkList { get; set; }
    }

    /// <summary>
    /// A web address plus one app-style target. The class can hold both deepLink and quickApp, so
    /// keeping to one of them is up to whoever fills it.
    /// </summary>
    public class Link
    {
        public string webUrl { get; set; }
        //与quickApp字段二选一
        public DeepLink deepLink { get; set; }
        //与deepLink字段二选一
        public QuickApp quickApp { get; set; }
    }

    public class DeepLink
    {
        public string url { get; set; }
        public string appName { get; set; }
        public string appPackage { get; set; }
        /// <summary>
        /// The version limits are longs, not strings, unlike most values in these classes.
        /// </summary>
        public long minVersion { get; set; }
        public long minAndroidApiLevel { get; set; }
    }

    public class QuickApp
    {
        public string url { get; set; }
        public long minPlatformVersion { get; set; }
        public long minVersion { get; set; }
    }

    /// <summary>
    /// Three sizes of the same image; each LogoSize gives its own url and pixel dimensions.
    /// </summary>
    public class Logo
    {
        public LogoSize small { get; set; }
        public LogoSize medium { get; set; }
        public LogoSize large { get; set; }
    }

    public class LogoSize
    {
        public string url { get; set; }
        public int widthPixels { get; set; }
        public int heightPixels { get; set; }
    }

    public class TrackDetail
    {
        public string time { get; set; }
        public string context { get; set; }
        //见签名状态
        public string state { get; set; }
    }

    /// <summary>
    /// Latitude and longitude are strings, and locationSystem names the coordinate system they use;
    /// code that needs numbers must parse them.
    /// </summary>
    public class CabinetLocation
    {
        public string locationSystem { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string poiId { get; set; }
    }

    //未绑定的号码
    public class InactivePhone
    {
        public string phoneNo { get; set; }
        /// <summary>
        /// Per-number count, matching the overall inactiveTotal in ResDetailData.
        /// </summary>
        public int inactiveTotal { get; set; }
    }

    //
    //查询快递公司信息列表
    //

    public class ReqCpQuery
    {
        /// <summary>
        /// Compared with the other envelopes, this one adds deviceIdType and timeZone.
        /// </summary>
        public string version { get; set; }
        public string deviceId { get; set; }
        public string deviceIdType { get; set; }
        public string userId { get; set; }
        public string timeZone { get; set; }
        //不参与调用鉴权，若无特殊场景无需填充
        public string accessToken { get; set; }
        public string region { get; set; }
        public string language { get; set; }
        public string phoneType { get; set; }
        public string net { get; set; }
        public string sysVer { get; set; }
        public string channelId { get; set; }
        public string cmdId { get; set; }
        public string cmdVer { get; set; }
        public string ts { get; set; }
        public string appPackage { get; set; }
        public string deviceType { get; set; }
        public CpQueryAppendInfo data { get; set; }
    }

    public class CpQueryAppendInfo
    {
        public string abilityId { get; set; }
    }

    public class ResCpQuery
    {
        public string code { get; set; }
        public string desc { get; set; }
        public string ext { get; set; }
        public ResCpQueryData data { get; set; }
    }

    /// <summary>
    /// Two lists of couriers: cpList has full CP entries, and customLinkList has lighter entries
    /// with only a name, a code and one web link.
    /// </summary>
    public class ResCpQueryData
    {

        public CP[] cpList { get; set; }

        //轮询数量为3个数组
        public CustomList[] customLinkList { get; set; }
    }

    /// <summary>
    /// A lighter courier entry. It has no logo and no app links, only a JumpUrl that holds a plain
    /// webUrl.
    /// </summary>
    public class CustomList
    {
        //圆通速递
        public string cpName { get; set; }
        //YTO
        public string cpCode { get; set; }

        //webUrl形式直接赋值一个链接
        public JumpUrl jumpUrl { get; set; }
    }

    public class JumpUrl
    {
        //http://www.yto.net.cn/
        public string webUrl { get; set; }
    }

    /// <summary>
    /// Full courier entry. queryLink and deliveryLink reuse the same Link shape as parcel links, so
    /// each can carry a web, deep-link or quick-app target.
    /// </summary>
    public class CP
    {
        public string cpName { get; set; }
        public string cpCode { get; set; }
        public Logo cpLogo { get; set; }
        public string brief { get; set; }
        public Link queryLink { get; set; }
        public Link deliveryLink { get; set; }
    }

    /// <summary>
    /// Has no data object; the result is only code, desc and ext.
    /// </summary>
    public class ResSign
    {
        public string code { get; set; }
        public string desc { get; set; }
        public string ext { get; set; }
    }

}
