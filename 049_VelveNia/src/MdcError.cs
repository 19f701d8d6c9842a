/*
 * Numeric result codes grouped into ranges: 0 for success, and common failures from 1; the 1000s
 * for core, the 2000s shared by client SDK, server and IPC failures, the 3000s for the device SDK,
 * the 4000s for Synergy business failures, and the 10000s for app failures. The enum has no access
 * modifier, so it is internal to its assembly. Converting between an integer code and a member
 * needs an explicit cast.
 */
namespace VelveNia
{
    /// <summary>
    /// 错误码
    /// </summary>
    enum MdcError
    {
        //CommonComponentErr
        MDC_OK = 0,
        /// <summary>
        /// This shares the value 0 with MDC_OK, so a cast of 0 equals both names and ToString may
        /// show either one; test for success by value.
        /// </summary>
        MDC_COMMON_ERR_BASE = 0,                                      /* 通用错误码基址 */
        MDC_COMMON_ERR_INPUT_NULL = 1,                                /* 指针入参为空 */
        MDC_COMMON_ERR_OBJ_ALREADY_EXIST = 2,                         /* 注册对象实例时无可用的存储空间 */
        MDC_COMMON_ERR_OBJ_NOT_EXIST = 3,                             /* 指针未指向一个有效的对象实例 */
        MDC_COMMON_ERR_CONTAINER_EMPTY = 4,                           /*容器为空*/
        MDC_COMMON_ERR_CREATE_OBJ_FAILED = 5,                          /*创建对象失败*/


        //CoreErr
        MDC_CORE_ERR_BASE = 1000,                                     /* Core错误码基址 */
        /// <summary>
        /// Each core code has an explicit value, so reordering these lines leaves their numbers
        /// unchanged.
        /// </summary>
        MDC_CORE_ERR_OPQ_NULL = 1001,                                 /* opaque参数为空，通常发生在客户端SDK */
        MDC_CORE_NOT_SUPPORT_FEATURE = 1002,                          /* 设备不支持某类型Feature */
        MDC_CORE_NOT_SUPPORT_OPERATION = 1003,                        /* 设备不支持某种操作 */

        /* ClientSDKErr -- 服务端中没有该错误码 */
        MDC_CLIENT_SDK_ERR_IPC_NULL = 2000,                           /* 错误码使ClientIpc对象为空 */
        /// <summary>
        /// The 2000 range has no sub-base: client SDK codes end at 2001 and server codes continue
        /// at 2002, so the number alone doesn't show which side raised it.
        /// </summary>
        MDC_CLIENT_SDK_ERR_CLIENT_NULL = 2001,                        /* ClientBase对象为空 */

        /* ServerErr */
        MDC_SERVER_CREATE_PROVIDER_FAILED = 2002,                     /* 服务端创建Provider对象失败 */
        MDC_SERVER_COM_DEV_MGR_NULL = 2003,                           /* 服务端DevMsgMgr对象为空 */
        MDC_SERVER_COM_TOOL_MGR_NULL = 2004,                          /* 服务端ToolMgr对象为空 */
        MDC_SERVER_IPC_INS_NULL = 2005,                               /* 服务端Ipc对象为空 */
        MDC_SERVER_CREATE_DEVMGR_LISTENER_FAILED = 2006,              /* 服务端创建DevMgr监听对象失败 */

        /* IpcErr */
        MDC_IPC_SYNC_MSG_SEND_FAILED = 2007,                            /* Ipc发送消息时返回失败 */
        MDC_IPC_SYNC_MSG_OUT_OF_BOUNDS = 2008,                          /* 分配的msg消息结构体外溢 */
        MDC_IPC_SYNC_MSG_REPLY_EMPTY = 2009,                            /* Ipc接收到消息，但是没有基于服务端实际的回复 */

        /* DevSDKErr -- 客户端中没有该错误码 */
        MDC_DEV_SDK_ERR_IPC_NULL = 3000,                            /* IpcInstance为空 */
        MDC_DEV_SDK_ERR_PROXY_INS_NULL = 3001,                      /* ProxyInstance为空 */
        MDC_DEV_SDK_ERR_PROXY_REFERENC_COUNT_NOT_ZERO = 3002,       /* ProxyInstance引用不为0 */

        /* Synergy业务错误码基址  */
        MDC_SYNERGY_BUSSINESS_ERR_BASE = 4000,     /* Synergy错误码基址 */
        /// <summary>
        /// From here the values are implicit, each one more than the previous: this line is 4001
        /// and the last Synergy member is 4028. Inserting, removing or reordering any line shifts
        /// every later code and breaks any comparison made by number.
        /// </summary>
        MDC_SYNERGY_BUSSINESS_ERR_DEV_NOT_PAIRED,              /* 设备没有配对 */
        MDC_SYNERGY_BUSSINESS_ERR_DEV_NOT_CONNECT,             /* 设备没有连接 */
        MDC_SYNERGY_BUSSINESS_ERR_USER_REJECT,                 /* 用户拒绝 */
        MDC_SYNERGY_BUSSINESS_ERR_MIRROR_RUN_FAILED,           /* 启动镜像失败 */
        MDC_SYNERGY_BUSSINESS_ERR_CMD_NOT_SUPPORT,             /* 不支持当前操作命令 */
        MDC_SYNERGY_BUSSINESS_ERR_HOTSPOT_RUN_FAILED,          /* 启动热点失败 */
        MDC_SYNERGY_BUSSINESS_ERR_PEER_DEVICE_BUSY,            /* 对端手机忙碌 */
        MDC_SYNERGY_BUSSINESS_ERR_CONENCT_PHONE_FAILED,        /* 连接终端进行业务准备失败 */
        MDC_SYNERGY_BUSSINESS_ERR_CONENCT_PAD_FAILED,          /* 连接终端进行业务准备失败 */
        MDC_SYNERGY_BUSSINESS_ERR_PHONE_RESPONSE_ERROR,        /* 手机回应参数错误 */
        MDC_SYNERGY_BUSSINESS_ERR_REPEAT_CALL,                 /* 重复调用 */
        MDC_SYNERGY_BUSSINESS_ERR_NO_TRUESTED_DEVICE,          /* 无可信设备 */
        MDC_SYNERGY_BUSSINESS_ERR_TURN_ON_BT_FAILED,           /* 开蓝牙失败 */
        MDC_SYNERGY_BUSSINESS_ERR_GET_RESPONSE_ERROR,          /* 获取对端设备回应失败 */
        MDC_SYNERGY_BUSSINESS_ERR_WIFI_DRIVER_ERROR,           /* 无线驱动异常 */
        MDC_SYNERGY_BUSSINESS_ERR_ALREADY_RUNNING,             /* 已处于运行中 */
        MDC_SYNERGY_BUSSINESS_ERR_USER_CANCEL,                 /* 用户取消操作 */
        /// <summary>
        /// Counting from 4001, this generic value is 4018; it is not a fixed sentinel and moves if
        /// earlier lines change.
        /// </summary>
        MDC_SYNERGY_BUSSINESS_ERR_UNKOWN_ERR,                  /* 未知错误 */
        MDC_SYNERGY_BUSSINESS_ERR_PEER_DEVICE_CONNCET_OTHRE_DEVICE, /* 对端设备已经和其他设备连接 */
        MDC_SYNERGY_BUSSINESS_ERR_CONENCT_TIMEOUT,             /* 鉴权超时 */
        MDC_SYNERGY_BUSSINESS_ERR_WLAN_CLOSED,                 /* WLAN被关闭 */
        MDC_SYNERGY_BUSSINESS_ERR_PC_MODE_CLOSED,              /* 上网模式被关闭 */
        MDC_SYNERGY_BUSSINESS_ERR_CANT_CONNECT,                /* 不能连接 */
        MDC_SYNERGY_BUSSINESS_ERR_BLUETOOTH_CLOSED,            /*蓝牙关闭*/
        MDC_SYNERGY_BUSSINESS_ERR_CONNECT_FAIL,                /*连接失败*/
        MDC_SYNERGY_BUSSINESS_ERR_FEATURE_ENABLE_FAIL,         /*Feature enable 失败*/
        MDC_SYNERGY_BUSSINESS_ERR_CONNECT_BUSY,                /*手机侧服务在忙*/
        MDC_SYNERGY_BUSSINESS_ERR_BEFORE_LAUNCH_CHECK_FAIL,    /*打开手机前检查失败*/


        /* App错误码基址 */
        MDC_APP_ERR_BASE = 10000,                                   /* App错误码基址 */
        /// <summary>
        /// App codes are explicit again and start one past their 10000 base; the values between
        /// 4028 and 10000 are unused.
        /// </summary>
        MDC_APP_ERR_OPERATION_FAILED = 10001,
        MDC_APP_ERR_SLEEP_OR_LOCKED = 10002
    }
}
