using System;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using NS_CardTools;
using log4net;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace NS_CardContainer
{
    /**
     * 与IPC进程进行通信：全屋 磁贴
     * 全屋 磁贴提供筛选 置顶 调序相关的提示选项
     */
    class IPC_Public
    {
        /// <summary>
        /// Ten-zero code the native side returns in a response's code field on success; compare
        /// with string equality.
        /// </summary>
        public static string SUCCESS_CODE = "0000000000";
        /// <summary>
        /// Buffer sizes in characters for StringBuilder responses; 1048576 chars is about 2 MB as
        /// UTF-16, sized for a full service list.
        /// </summary>
        public static int MINIBUFFERSIZE = 512;
        public static int BUFFERSIZE = 1048576;

        private const string EID_NewsCardDuration = "PC021";

        /**
   * access token是 账戶回调前端后，需要前端传给IPC的，用于身份认证，需要在access token失效或者再次登录时重新调用传入最新的access token
  */
        [DllImport("HiboardMsgHandle.dll")]
        public static extern bool Init(bool flag, string userID = null, string accessToken = null);

        /**
        *反注册IPCClient，在离开业务主界面的时候需要调用反注册IPCClient
        */
        [DllImport("HiboardMsgHandle.dll")]
        public static extern bool UnInit();

        /**
          *电脑首页存活检测等方法
          */
        [DllImport("HiboardMsgHandle.dll")]
        public static extern bool UpdateSystemStatus(Int32 status);

        /**
           *获取用户的服务列表
           */
        [DllImport("HiboardMsgHandle.dll", CharSet = CharSet.Unicode)]
        public static extern bool QueryUserServicesList(System.Text.StringBuilder strResponse, Int32 len);
        /**
       *上传用户的服务列表位置坐标，保存用户已经编排好的服务列表
       */
        [DllImport("HiboardMsgHandle.dll", CharSet = CharSet.Unicode)]
        public static extern bool UploadUserServicesList(string strData, System.Text.StringBuilder strResponse, Int32 len);
        /**
       *订阅/去订阅服务
       */
        [DllImport("HiboardMsgHandle.dll", CharSet = CharSet.Unicode)]
        public static extern bool ModifySubscription(string strData, System.Text.StringBuilder strResponse, Int32 len);

        /**
         *删除全部个人信息数据，如指纹登录账号信息
         */
        [DllImport("HiboardMsgHandle.dll", CharSet = CharSet.Unicode)]
        public static extern bool DelPersonalData(System.Text.StringBuilder strResponse, Int32 len);
        /**
           * Req: url post请求url
             strParams 查询请求参数（json格式字符串）
          maplength post请求参数key/value对个数
            keyArray/valueArray post请求参数key/vale数组
            len 用于存储Res的buffer长度
         * Res: strResponse 返回的json数据
        * Return：0表示成功，-2表示没有网络，其他返回失败
        */
        [DllImport("HiboardMsgHandle.dll")]
        public static extern int PostCurl(string url, string strParams, int maplength, string[] keyArray, string[] valueArray,
            System.Text.StringBuilder strResponse, Int32 len);

        /// <summary>
        /// Builds one JSON member by concatenation with no escaping, so a key or value containing a
        /// quote or backslash yields invalid JSON.
        /// </summary>
        private static string PackStr(string key, string value)
        {
            return "\"" + key + "\":\"" + value + "\"";
        }
    }

    /// <summary>
    /// Response and request classes below are JSON contracts with the native helper; field names
    /// must match the wire keys exactly, so renaming a field breaks parsing.
    /// </summary>
    public class DelPersonalDataResponse//2.0 upload schema
    {
        public String code;//IPC错误码
        public String desc;//IPC错误描述
    }
    public class QueryUserServicesListResponse//2.0 query schema
    {
        public String code;
        public String desc;
        public String ext;
        public QueryUserServicesListResponseData data;
    }

    public class QueryUserServicesListResponseData
    {
        public ServiceStrategyParam serviceStrategyParam;
        public ServiceFlow serviceFlow;
        public String timeStamp;
    }

    public class ServiceStrategyParam
    {
        /// <summary>
        /// Version tag of the card layout; an upload must echo the latest value received or the
        /// helper may reject or overwrite it.
        /// </summary>
        public String coordinateVersion;        //编排版本，IPC登录从服务端先取一次，置顶或者排序后变更后回传，(服务卡会轮询
        public String localServiceCardPos;      //本地服卡区域卡片数量, 9996 4*4 9999*9999
        public String layoutSaveStatus;         //是否需要保存IPC排序 0有改变 1在2中基础上添加删除
        public String isSecondColdTouch;        //加入2热推，0、无能力 1触发 2不触发
        public String posRule;                  //IPC端幕后运营策略位置
    }
    public class ServiceFlow
    {
        public FlowService[] userServiceList;           //当前服务  可以置顶的
        public FlowService[] sellServiceList;           //推荐商卡 卖量？
        public FlowService[] recServiceList;            //商品卡  卖量？
        public string noKanbanServiceList;              //新功能推荐
    }
    public class FlowService
    {
        public String abilityId;                //必填 能力ID
        /// <summary>
        /// Position travels as a string, not a number, so sorting must parse it first.
        /// </summary>
        public String position;                 //必填 坐标 "x":"1/2/3",//卡片行高：1/1/1（801*841   分4档：370\450\530\610）
        public String originalPosition;         //当前服务原始坐标默认直接返回下发的position
        public String secTouchPosition;         //能力二触坐标
        public String abilityType;              //层级B C E   C8推荐商卡  C9精选  C10活动卡
        public String abilityFrom;              //1厂商 2生态
        public String subType;                  //L连续型 N非连续型 ABILITY-POS-CORUSE-L
        public String taskId;                   //互融互通ID
        public String name;                     //能力名称，必填
        public String brief;                    //能力简介，必填
        public String iconUrl;                  //卡片图标
        public String isSupportRemove;          //是否支持下架
        public String status;                   //能力状态  1placed/0remove//curr operate
        /// <summary>
        /// Plain int rather than String, so a JSON null or non-numeric value for this key will fail
        /// or default to 0 depending on the serializer.
        /// </summary>
        public int needAuthorize;               //能力授权状态 1 授权/0未授权<此处参考官方文档，已拉齐>
        public int authorized;                  //能力授权状态 1 授权/0未授权<此处参考官方文档，已拉齐>
        public object faBasicObjDefInfo;       //editCard里面编辑卡片里的集分卡 mergeCard，保留字段
        public object[] favorPos;              //收藏卡片集分卡 favorCard 服务卡片FA.P体验卡？
        public String[] specs;                  //当前服务，支持spec过滤推荐，请求非首页服务列表也需要带上该字段
        public object[] specSnapShots;          //某个spec的服务快照信息
        public String intentCategoryId;         //推荐商品卡使用，使用语言方式
        public object[] childCustomCards;       //工具卡统一自定义类型展示在这
        public String isSmtCustomService;       //用户是否发布商业卡资源包
        public String tag;                      //引导提示，当前服务不需要下发，保留
        public object[] serviceBanners;         //生态强运营卡片精选服务片 bizcarousel 经验/推荐精选 & curr
        public object eventInfo;                //浮窗类事件服务 2 C5&goods 8 C10&next
        public String kindId;                   //套件id
        public String spec;                     //下发能力对应的spec
        public String recFaAddType;             //miniLauncher功能与服务中，集分卡体验分处理 1体验分 2非体验分
        public String fillAdContent;            //填充没置顶，小精灵触达，作为1:1卡片填充，并声明小精灵行为Schema
    }

    /************************************2.0接口**********************************************/
    /**
         *编辑开关，排序增改删接口
         */
    public class UploadUserServicesListRequeset
    {
        //新增UI按钮数据（全屋U2.0）
        public string operate;//操作类型 0初始化 1进入编辑态 2退出编辑态 3服务列表保存 (新增UI编辑态通路数据)
        /// <summary>
        /// Must carry the coordinateVersion last received from a query or upload response.
        /// </summary>
        public String coordinateVersion;        //编排版本，IPC登录从服务端先取一次，置顶或者排序后变更后回传，(服务卡会轮询)
        public ServiceFlowCoordinate serviceFlowCoordinate;//需要上传的服务数据  编辑态挪动数据 or 小卡添加删除通路数据
    }
    public class ServiceFlowCoordinate
    {
        /// <summary>
        /// Only this list is required on upload; the other lists may be left null.
        /// </summary>
        public FlowServiceCoordinate[] userServiceCoordinateList;      //当前服务，必传，选填第二个，（经会议讨论，其余字段看似产品需求用不到）
        public FlowServiceCoordinate[] sellServiceCoordinateList; //推荐商卡 卖量？
        public FlowServiceCoordinate[] recServiceCoordinateList;       //商品卡  卖量？
        public string noKanbanServiceCoordinateList;            //新功能推荐
    }
    public class FlowServiceCoordinate
    {
        public string abilityId;                    //必填 能力ID
        public string position;                     //必填 坐标 "x":"1/2/3",//卡片行高：1/1/1（801*841   分4档：370\450\530\610）
        public string originalPosition;             //当前服务原始坐标默认直接返回下发的position
        public string secTouchPosition;             //能力二触坐标
        public string abilityType;                  //层级B C E   C8推荐商卡  C9精选  C10活动卡
        public string abilityFrom;                  //1厂商 2生态
        public string subType;                      //L连续型 N非连续型 ABILITY-POS-CORUSE-L
        public string taskId;                       //互融互通ID
    }

    public class UploadUserServicesListResponse
    {
        public String code;
        public String desc;
        public String ext;
        public UploadUserServicesListResponseData data;
    }
    public class UploadUserServicesListResponseData
    {
        public String coordinateVersion;
        public ServiceFlowCoordinate serviceFlowCoordinate;
    }

    public class ModifySubscriptionRequeset //multiTaskId ABILITY-POS-BATCH-0120-V001
    {
        /// <summary>
        /// Kept as object[] so any device-type shape serializes unchanged.
        /// </summary>
        public object[] syncDeviceTypes;
        public NativeAbility[] nativeAbilities;
    }
    public class NativeAbility
    {
        public String abilityId;
        public String operate;          //0:去订阅 1:订阅
        public String spec;             //capkg://sampleformethod/modules/test?capability/time/now 能力唯一CAID
        public String coordinate;       //推荐商品卡首页上下展示位置：  C8-PC-MODIFYSUB-COORDINATE
        public String subType;          //最终完成订阅后，服务流类型： 非连续型 ABILITY-POS-CORUSE-N
        public String taskId;           //[必填] taskId多任务互融互通使用 upload生成 get下载
        public String action;           //编辑能力携带的后续动作信息: 全屋U订阅后隐藏小卡:modify-subscription-action-hide
    }

    /// <summary>
    /// A success code does not guarantee every item succeeded; data can list per-ability failures.
    /// </summary>
    public class ModifySubscriptionResponse //"code":"0000000000" 成功  多任务订阅时似乎会返回10 ErrorOperation
    {
        public String code;
        public String desc;
        public String ext;//0:去订阅 1:订阅
        public ErrorOperation[] data;

    }
    public class ErrorOperation
    {
        /// <summary>
        /// These fields are private with no accessors, so callers cannot read them after
        /// deserialization.
        /// </summary>
        Operation operation;
        Result result;
    }
    public class Operation
    {
        public String type;
        public String abilityId;
    }
    public class Result
    {
        public String code;
        public String desc;
    }

}
