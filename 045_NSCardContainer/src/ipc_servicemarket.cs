using NS_CardTools;
using System.Runtime.InteropServices;
using System.Text;
namespace NS_CardContainer
{
    /// <summary>
    /// Native entry points in HiboardMsgHandle.dll. Each one fills the caller's StringBuilder up to
    /// resLen characters and returns a bool, so the caller must size the builder and pass its
    /// capacity.
    /// </summary>
    public class IPC_ServiceMarket
    {
        [DllImport("HiboardMsgHandle.dll", EntryPoint = "QuerySMTCategories")]
        public static extern bool QuerySMTCategories(StringBuilder res, int resLen);
        [DllImport("HiboardMsgHandle.dll", EntryPoint = "GetSMTOperationalServices")]
        public static extern bool GetSMTOperationalServices(string plateID, string categoryID, int limit, int start, StringBuilder res, int resLen);
        [DllImport("HiboardMsgHandle.dll", EntryPoint = "QueryAbilitySettingDetail")]
        public static extern bool QueryAbilitySettingDetail(string abilityID, int cardType, StringBuilder res, int resLen);
    }

    /// <summary>
    /// Top-level reply of the category query. code is a string, so success is compared with "0000",
    /// not with a number.
    /// </summary>
    public class ResCategoryConf
    {
        /// <summary>
        /// 	接口调用结果：
        ///0000表示成功；
        ///1001表示地址、端口不正确；
        ///1002表示sslToken过期/失效/sslToken为空；
        ///1003表示deviceId错误/deviceId为空；
        ///1004表示终端设备未入住
        ///2001~2999表示业务码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 	接口调用结果描述
        /// </summary>
        public string desc { get; set; }
        /// <summary>
        /// 	扩展字段
        /// </summary>
        public string ext { get; set; }
        /// <summary>
        /// 	返回数据
        /// </summary>
        public CategoryConfData data { get; set; }
    }

    public class CategoryConfData
    {
        /// <summary>
        /// 所有可添加的能力列表，里面包括menu需要的数据
        /// </summary>
        public SMTCategory[] serviceCategories { get; set; }
        /// <summary>
        /// 所有版块信息
        /// </summary>
        public SMTPlate[] plateSet { get; set; }
        /// <summary>
        /// 所有模块信息
        /// </summary>
        public SMTModule[] moduleSet { get; set; }
    }

    public class SMTCategory
    {
        /// <summary>
        ///	能力专区id
        /// </summary>
        public string categoryId { get; set; }
        /// <summary>
        ///	能力专区名字
        /// </summary>
        public CatName[] categoryNameList { get; set; }
    }

    public class CatName
    {
        /// <summary>
        ///	语言
        /// </summary>
        public string lang { get; set; }
        /// <summary>
        ///	言语文本
        /// </summary>
        public string text { get; set; }
    }

    public class SMTPlate
    {
        /// <summary>
        ///	版块Id
        /// </summary>
        public string plateId { get; set; }
        /// <summary>
        ///	版块名称
        /// </summary>
        public CatName[] plateNameList { get; set; }
        /// <summary>
        ///	版块Icon链接
        /// </summary>
        public string iconUrl { get; set; }
    }

    public class SMTModule
    {
        /// <summary>
        ///	模块Id
        /// </summary>
        public string moduleId { get; set; }
        /// <summary>
        ///	模块名称
        /// </summary>
        public CatName[] moduleNameList { get; set; }
        /// <summary>
        ///	模块Icon链接
        /// </summary>
        public string iconUrl { get; set; }
        /// <summary>
        ///	模块样式
        /// </summary>
        public string style { get; set; }
    }

    /// <summary>
    /// Reply of the service list query. It uses the same code values as ResCategoryConf.
    /// </summary>
    public class ResServiceList
    {
        /// <summary>
        ///	接口调用结果：
        ///0000表示成功；
        ///1001表示地址、端口不正确；
        ///1002表示sslToken过期/失效/sslToken为空；
        ///1003表示deviceId错误/deviceId为空；
        ///1004表示终端设备未入住
        ///2001~2999表示业务码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 	接口调用结果描述
        /// </summary>
        public string desc { get; set; }
        /// <summary>
        /// 	扩展字段
        /// </summary>
        public string ext { get; set; }
        /// <summary>
        /// 	返回数据
        /// </summary>
        public ServiceListData data { get; set; }
    }

    public class ServiceListData
    {
        /// <summary>
        /// 分页标记，用于“加载更多”功能，如果值为空字符串，则表示最后一页
        /// </summary>
        public ServicePage pagination { get; set; }
        /// <summary>
        /// 全量能力列表数据
        /// </summary>
        public CommonService[] commonServices { get; set; }
    }

    /// <summary>
    /// next and total are strings. Per the comment on pagination, an empty next marks the last
    /// page.
    /// </summary>
    public class ServicePage
    {
        public string next { get; set; }
        public string total { get; set; }
    }

    /// <summary>
    /// One entry of the list. Either smtService or customizedService carries the details, depending
    /// on the source.
    /// </summary>
    public class CommonService
    {
        /// <summary>
        /// 能力来源类型
        ///1：能力加载，adapter提供的能力
        ///2：智慧生活场景（原SceneCard）
        /// </summary>
        public string abilityType { get; set; }
        /// <summary>
        /// 能力ID
        /// </summary>
        public string abilityId { get; set; }
        /// <summary>
        /// smt下发能力
        /// </summary>
        public SMTService smtService { get; set; }
        /// <summary>
        /// 定制化能力
        /// </summary>
        public CustomizedService customizedService { get; set; }
        /// <summary>
        /// 语言是否有效，1表示有效，0表示无效
        /// </summary>
        public string isSmtCustomService { get; set; }
    }

    public class CustomizedService
    {
        /// <summary>
        /// 卡片标识
        /// </summary>
        public string tmpCardId { get; set; }
        /// <summary>
        /// 能力类型
        ///基础能力：1
        ///智慧生活能力（或者SceneCard）：2
        ///定制化基础能力：3
        ///城市定制化能力：4
        ///HMS功能：5
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 能力名称
        /// </summary>
        public string cardName { get; set; }
        /// <summary>
        /// 能力标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 能力描述
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 卡片icon
        /// </summary>
        public string cardIcon { get; set; }
        /// <summary>
        /// 卡片规格
        /// </summary>
        public string[] specs { get; set; }
        /// <summary>
        /// 关联跳转HTML5页面
        /// </summary>
        public string cardImageURL { get; set; }
        /// <summary>
        /// 卡片视频介绍URL
        /// </summary>
        public string cardIVideoURL { get; set; }
        /// <summary>
        /// 卡片跳转详情页
        /// </summary>
        public InteractionEX jumpUrl { get; set; }
    }

    public class InteractionEX
    {
        /// <summary>
        /// H5
        /// </summary>
        public string webUrl { get; set; }
        /// <summary>
        /// 深度链接
        /// </summary>
        public DeepLink deepLink { get; set; }
        /// <summary>
        /// 快应用
        /// </summary>
        public QuickApp quickApp { get; set; }
        /// <summary>
        /// App Intent
        /// </summary>
        public AppShortcut appIntent { get; set; }
        /// <summary>
        /// App shortcuts
        /// </summary>
        public AppShortcut appShortcut { get; set; }
        /// <summary>
        /// channelPackage
        /// </summary>
        public ChannelPackage channelPackage { get; set; }
    }

    public class ChannelPackage
    {
        /// <summary>
        /// APP名称
        /// </summary>
        public string appName { get; set; }
        /// <summary>
        /// APP备注 ？
        /// </summary>
        public string appBrief { get; set; }
        /// <summary>
        /// 预览页图标Uri
        /// </summary>
        public string iconUrl { get; set; }
        /// <summary>
        /// APP包名
        /// </summary>
        public string packageName { get; set; }
        /// <summary>
        /// 渠道包id
        /// </summary>
        public string channelPackageId { get; set; }
        /// <summary>
        /// H5卡片是否需要下载
        /// </summary>
        public string isH5Download { get; set; }
    }

    public class SMTService
    {
        /// <summary>
        /// 能力ID
        /// </summary>
        public string abilityId { get; set; }
        /// <summary>
        /// 子能力ID对应的父能力ID
        /// </summary>
        public string abilityFrom { get; set; }
        /// <summary>
        /// 能力类型
        /// </summary>
        public string abilityType { get; set; }
        /// <summary>
        /// 能力名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 能力简介
        /// </summary>
        public string brief { get; set; }
        /// <summary>
        /// 卡片icon
        /// </summary>
        public string iconUrl { get; set; }
        /// <summary>
        /// 参数标识是否支持移除 0：移除 1：新增
        /// </summary>
        public string isSupportRemove { get; set; }
        /// <summary>
        /// 状态 0：未添加 1：新添加 2：已添加
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 子能力对应父能力及相关联的展示位置
        /// </summary>
        public FavorPos[] favorPos { get; set; }
        /// <summary>
        /// 是否需要权限授权0不需要1需要
        /// </summary>
        public int needAuthorize { get; set; }
        /// <summary>
        /// 权限授权状态0未授权1已授权
        /// </summary>
        public int authorized { get; set; }
        /// <summary>
        /// 应用卡片基本信息
        /// </summary>
        public FaBasicObjDefInfo faBasicObjDefInfo { get; set; }
        /// <summary>
        /// 卡片规格
        /// </summary>
        public string[] specs { get; set; }
        /// <summary>
        /// 卡片snapshotUrl
        /// </summary>
        public SpecSnapShot[] specSnapShots { get; set; }
        /// <summary>
        /// 能力outerCategory信息
        /// </summary>
        public string intentCategoryId { get; set; }
        /// <summary>
        /// 标识该语言下有无smt能力，（ current，fallBack， other）
        /// </summary>
        public string isSmtCustomService { get; set; }
    }

    public class FavorPos
    {
        /// <summary>
        /// 操作类型： ADD：新增；UPDATE：更新；DELETE：删除
        /// </summary>
        public string operation { get; set; }
        /// <summary>
        /// 服务卡版块名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 卡片展示维度标识，只有子能力会配置该参数
        /// </summary>
        public string dimension { get; set; }
        /// <summary>
        /// Card instance id, with no other use shown for it.
        /// </summary>
        public string cardInstId { get; set; }
        /// <summary>
        /// version2.0新增字段，最近新增卡片的位置
        /// </summary>
        public string[] position { get; set; }
        /// <summary>
        /// version2.0新增字段，最近新增卡片的时间
        /// </summary>
        public string time { get; set; }
    }

    public class FaBasicObjDefInfo
    {
        /// <summary>
        /// 卡片支持的表面服务类型
        /// </summary>
        public string[] supportDevices { get; set; }
        /// <summary>
        /// 卡片支持的规格
        /// </summary>
        public OhosAbilityForm[] abilityForms { get; set; }
        /// <summary>
        /// faLink联动信息
        /// </summary>
        public FALink faLink { get; set; }
    }

    public class OhosAbilityForm
    {
        /// <summary>
        /// 卡片规格
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 卡片规格介绍
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 卡片展示维度标识
        /// </summary>
        public string dimension { get; set; }
        /// <summary>
        /// 卡片效果图
        /// </summary>
        public string snapshotUrl { get; set; }
    }
}
