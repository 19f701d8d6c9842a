using NS_CardTools;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using Controls = System.Windows.Controls;
using NS_Controls;

namespace NS_CardContainer
{
    #region FALink

    /// <summary>
    /// Plain data holder. The sha256 and fileSize values are kept as strings, so any numeric or
    /// hash comparison must parse them first.
    /// </summary>
    public class FALink
    {
        /// <summary>
        /// 包名
        /// </summary>
        public string packageName { set; get; }

        /// <summary>
        /// Ability包名
        /// </summary>
        public string moduleName { set; get; }

        /// <summary>
        /// Ability类名
        /// </summary>
        public string serviceName { set; get; }

        /// <summary>
        /// 互联服务HAP下载链接
        /// </summary>
        public string packageUrl { set; get; }

        /// <summary>
        /// HAP的sha256值
        /// </summary>
        public string sha256 { set; get; }

        /// <summary>
        /// 互联服务HAP大小
        /// </summary>
        public string fileSize { set; get; }
    }
    #endregion

    /// <summary>
    /// SnapShot
    /// </summary>
    public class SpecSnapShot
    {
        public string spec { set; get; }
        public string picUrl { set; get; }
    }

    /// <summary>
    /// 远程服务详情
    /// </summary>
    public class ResServiceDetail
    {
        /// <summary>
        /// Envelope around the detail. data stays null when the source gives none, so check it
        /// before use.
        /// </summary>
        public string code { set; get; }
        public string desc { set; get; }
        public string ext { set; get; }
        public ServiceDetail data { set; get; }
    }

    /// <summary>
    /// 服务主题LOGO
    /// </summary>
    public class Logo
    {
        /// <summary>
        /// Each size is optional. An absent size stays null, so callers must check before reading
        /// url.
        /// </summary>
        public LogoSize      small { set; get; }
        public LogoSize       medium { set; get; }
        public LogoSize large  { set; get; }
    }

    public class LogoSize
    {
        public string url { set; get; }
        /// <summary>
        /// Pixel dimensions are plain ints. Zero is what an absent value leaves.
        /// </summary>
        public int   widthPixels  { set; get; }
        public int heightPixels  { set; get; }
    }

    public class ServiceDetail
    {
        /// <summary>
        /// 对应onCreate的abilityId
        /// </summary>
        public string abilityId { set; get; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string abilityType { set; get; }
        /// <summary>
        /// 设备在HiLink生态注册的名称
        /// </summary>
        public string abilityName { set; get; }

        /// <summary>
        /// 互联服务ID
        /// </summary>
        public string appId { set; get; }

        /// <summary>
        /// Despite its name, this is a Logo object holding up to three sized images, each with its
        /// own url, not a single address string.
        /// </summary>
        public Logo logoUrl { set; get; }
        /// <summary>
        /// 设备主题简要描述
        /// </summary>
        public string brief { set; get; }

        /// <summary>
        /// 设备主题详细说明
        /// </summary>
        public string desc { set; get; }
        /// <summary>
        /// 设备主题细分类
        /// </summary>
        public string  category { set; get; }
        /// <summary>
        /// 设备主题大分类
        /// </summary>
        public string  smtCategory { set; get; }


        /// <summary>
        /// Each snapshot is a full Logo, so a snapshot also comes in up to three sizes.
        /// </summary>
        public Logo[] snapshots { set; get; }

        /// <summary>
        /// 开发者名称
        /// </summary>
        public string developerName { set; get; }
        /// <summary>
        /// 关联账号配置。
        ///需要卡片展示至少一个快应用或H5服务。
        ///主账号关联后立即在服务所在应用内创建启动点，以及在My_HOme内置的内置的西林小服务消息通知中区分主账号的url。
        ///同时允许在卡片上触发关联服务。如果对应这个卡片已经关联了服务，则跳转到服务详情页面，允许用户操作修改子账号或取消关联。
        ///这个字段造型为尾缀匹配，例如：
        ///1.1 路径匹配，例如添加
        /// /overview.html可以同时
        ///包含
        /// /overview.html/html01,
        ////overview.html?route=news/
        ///detail
        ///1.2 路径匹配到结束，需要添加#
        /// 例如内置测试活动是#
        /// ?action=becomeOwner#这种只能精确匹配这个活动路径
        /// 如果差异太大，则运营端需要开新的主题来做类似支持。
        /// </summary>
        public string supportAccountLink { set; get; }

        /// <summary>
        /// 关联账号配置。
        /// 支持主账号关联时把URL强制替换为本字段对应的url。暂时只支持请与同学勿用！
        /// 这个字段引导为完整的URL匹配
        /// </summary>
        public string forceAccountLink { set; get; }

        /// <summary>
        /// 账号关联模式：VOLUNTARY：自主关联 IMPOSED：强制关联
        /// </summary>
        public string accountLinkMode { set; get; }

        /// <summary>
        /// 本服务是否需要用户鉴权才能使用
        /// </summary>
        public int needAuthorize { set; get; }

        /// <summary>
        /// 未鉴权时，点击卡片上鉴权按钮的跳转链接
        /// </summary>
        public string authorizeUrl { set; get; }

        /// <summary>
        /// 如果此服务有快应用并且已装，则显示服务按钮
        /// </summary>
        public string serviceLinkButtonName { set; get; }


        /// <summary>
        /// 微服务卡片跳转服务详情按钮数据链接
        /// </summary>
        public ServiceLink serviceLink { set; get; }

        /// <summary>
        /// 用户关注状态：0：未关注; 1：关注;
        /// </summary>
        public UserSubscription userSubscription { set; get; }
        /// <summary>
        /// 用户鉴权状态：0：未鉴权; 1：已鉴权;
        /// </summary>
        public UserAuthorization userAuthorization { set; get; }
        /// <summary>
        /// 账号关联状态
        /// </summary>
        public AccountLinkInfo accountLinkInfo { set; get; }
        /// <summary>
        /// 投放路由信息，包括logo缩略图，弹窗logo图， 媒体卡片缩略图
        /// </summary>
        public FavorPos[] favorPos { set; get; }
        /// <summary>
        /// 原始数据集插卡，包含敏感数据
        /// </summary>
        public FaBasicObjDefInfo faBasicObjDefInfo { set; get; }
        /// <summary>
        /// City License Available Countries
        /// </summary>
        public string[] specs { set; get; }
        /// <summary>
        /// CityServiceSnapShots
        /// </summary>
        public SpecSnapShot[] specSnapShots { set; get; }
    }
    public class UserSubscription
    {
        //0：未订阅; 1：订阅;
        public int isSubscribed { set; get; }
    }
    public class UserAuthorization
    {
        //0：未鉴权; 1：已鉴权;
        public int authorized { set; get; }
    }

    public class AccountLinkInfo
    {
        /// <summary>
        /// 账号关联状态，终端会根据鉴权网站上的账号状态按如下规则维护主账号添加时返回的值
        /// UNLINK：账号取消关联（默认）
        ///SPO_AUTH_INCOMPLETE：SP已经收到业务系统返回的请求的服务授权码code和state，并且转交给业务平台交换请求的服务授权码自身状态码AccessToken和写他状态码RefreshToken，但是还没有此后等待SP发送反向通知消息，尚未将服务授权码返回给终端
        ///LINKED：终端收到AuthorizeAccessCompleteSkill语音扩展或者指代号语音意图SuggesteQuery1通知消息，针对同主账号同子账号重复授权指定应用的语音状态，返回的服务授权码当前状态峰面，返回的服务授权码满足验证要求，获取到取题，并保存了相应服务授权码，服务授权码未过期
        ///EXPIRING：授权码即将到期，AccessToken快要过期但还没过期，需要刷新的状态
        ///EXPIRED：授权码已经到期，需要刷新的状态
        ///REFRESH_INCOMPLETE：SP已经收到业务系统返回的刷新服务授权码后的AccessToken，并且转交给业务平台刷新业务系是帮助支到刷新后AccessToken正在等待刷新结果的状态，等待SP发送反向通知消息，尚未把新的AccessToken返回给终端
        ///FAILED：重新获取access_token根据这个状态，终端需要清除данные
        ///INVLIDD_TOKEN：AccessToken已经被标记为失效的状态，终端需要对通知服务提示（下发音可以分类）
        ///ALREADY_AUTHORIZED：SP监测到终端返回的AccessToken已经失效，与业务平台交换获取服务授权码后已经和身份证者了登录账号一致，根据这个状态，终端需要清除数据
        /// </summary>
        public string accountLinkStatus { set; get; }
    }

    /// <summary>
    /// Holds the web, quick app and deep link forms side by side. Any of them may be null, and
    /// nothing in this class chooses between them.
    /// </summary>
    public class ServiceLink
    {
        public string webUrl { set; get; }

        /// <summary>
        /// H5卡片使用QuickApp字段
        /// </summary>
        public QuickApp quickApp { set; get; }

        /// <summary>
        /// H5卡片使用DeepLink字段
        /// </summary>
        public DeepLink deepLink { set; get; }
    }

}
