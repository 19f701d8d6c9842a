/*
 * Shared constants: usage-report event IDs, the phone connection and authorization enums, and the
 * fixed-layout structs that native callbacks pass by value into IPCHelper, which copies them into
 * the model classes.
 */
using System.Runtime.InteropServices;

namespace QuickAccess.Common
{
    public class ConstDefine
    {
        public static readonly string DATA_REPORT_SNIPPER = "619006002";

        public static readonly string DATA_REPORT_OPEN_NOTEPAD = "619006004";

        /// <summary>
        /// Sequential with Pack = 1 so the layout matches the native message byte for byte; the
        /// enum field marshals as its underlying int.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhoneStatusMessage_IPC
        {
            public PHONE_STATUS Status;
        }

        /// <summary>
        /// CommonVM compares these to detect a change from Connected (2) to any other value.
        /// </summary>
        public enum PHONE_STATUS
        {
            UnPaired = 0,
            Disconnected,
            Connected,
        }

        /// <summary>
        /// CommonVM closes the tip on 6 or 7 and shows it only for 1.
        /// </summary>
        public enum PHONE_AUTHORIZE_STATUS
        {
            AUTHORIZE_STATUS_NONE = 0,
            AUTHORIZE_STATUS_START = 1,
            AUTHORIZE_STATUS_SHOW_INFO = 2,  //不使用
            AUTHORIZE_STATUS_WAITING = 3,  //不使用
            AUTHORIZE_STATUS_FAIL = 4,
            AUTHORIZE_STATUS_FAIL_COMPLETE = 5,
            AUTHORIZE_STATUS_SUCCESS = 6,
            AUTHORIZE_STATUS_SUCCESS_COMPLETE = 7,
        }

        public enum PHONE_AUTHORIZE_TYPE
        {
            PHONE_AUTHORIZE_TYPE_DOC = 0,
            PHONE_AUTHORIZE_TYPE_CLIPBOARD = 1,
        }

        [System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhoneAuthorizeResult_IPC
        {
            public PHONE_AUTHORIZE_TYPE SyncType;
            public PHONE_AUTHORIZE_STATUS SyncStatus;
        }
    }
}
