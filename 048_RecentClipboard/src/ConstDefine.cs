/*
 * Holds this module's shared constants: data-report event IDs passed to CommonTools.DataReport, a
 * module ID, and the enums and structs that describe clipboard messages exchanged over IPC. Every
 * struct uses sequential layout with Pack = 1, so fields sit back to back with no padding and the
 * byte layout follows field order exactly. Strings marshal as pointers (LPWStr as UTF-16, LPStr as
 * ANSI), bool fields marked I1 take one byte, and enum fields without attributes marshal as
 * four-byte ints.
 */
using System;

namespace RecentClipboard
{
    public class ConstDefine
    {
        public ConstDefine()
        {
        }
        /// <summary>
        /// These event IDs are static readonly strings. ClipSmallWindow reports COPY_CLIPBOARD on
        /// copy and IGNORE_CLIPBOARD on delete, and for both it also reports CLIPBOARD with a JSON
        /// option payload.
        /// </summary>
        public static readonly string COPY_CLIPBOARD = "619008010";
        public static readonly string IGNORE_CLIPBOARD = "619008011";
        public static readonly string CLEAR_CLIPBOARD = "619008012";

        public static readonly string CLIPBOARD = "628000008";

        public static readonly uint MODULEID = 2;

        /// <summary>
        /// Pack = 1 moves later fields off their natural alignment. ID takes bytes 0 to 3 and the
        /// Guid pointer starts at 4, so Timestamp starts at 8 in a 32-bit process or at 12 in a
        /// 64-bit one. Reordering or retyping any field shifts every offset after it.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ClipboardMessage_IPC
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ID;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Guid;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I8)]
            public Int64 Timestamp;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TimestampDescription;

            /// <summary>
            /// With no MarshalAs, this enum field marshals as its underlying int, so the numeric
            /// value crosses the boundary, not the name.
            /// </summary>
            public ConstDefine.TIPS_MODE Mode;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 MonopolyTimeout;

            public ConstDefine.TIPS_LEVEL Level;

            public ConstDefine.TIPS_TYPE Type;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string GuidDes;

            public ConstDefine.SHOW_MODE ShowMode;
            /// <summary>
            /// I1 forces a one-byte bool; the default bool marshaling uses a four-byte BOOL and
            /// would move every later offset by three bytes.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool AutoClose;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool HideClose;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 CloseDelay;
            /// <summary>
            /// ByValArray embeds exactly 10 pointer slots inline instead of a pointer to an array,
            /// and the marshaler rejects a managed array shorter than SizeConst. The count is held
            /// separately in CloseOptionLength.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public System.IntPtr[] CloseOption;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int CloseOptionLength;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TitleIcon;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TitleTxt;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool TitleShowhtml;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int PopupId;
            /// <summary>
            /// These two fields are LPStr, so they marshal as ANSI strings, unlike the UTF-16
            /// strings elsewhere in the struct.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string LastButtonName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string HisButtonName;

            public ConstDefine.CLIPBOARD_ITEM_TYPE ItemType;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Date;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Body;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ClipboardUpdate_IPC
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ID;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Guid;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I8)]
            public Int64 Timestamp;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public ConstDefine.UPDATE_TYPE UpdateType;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool IsAdd;

            public ConstDefine.CLIPBOARD_ITEM_TYPE ItemType;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Date;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Body;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct UISyncClipboard_IPC
        {
            /// <summary>
            /// The 1024 pointer slots are embedded inline whatever the length field holds: 1024 × 8
            /// + 4 = 8196 bytes in a 64-bit process, or 1024 × 4 + 4 = 4100 bytes in a 32-bit one.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public System.IntPtr[] ClipboardItems;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ClipboardItemsLength;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ListClipboardMessage_IPC
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public System.IntPtr[] Items;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ItemsLength;
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ListClipboardUpdate_IPC
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public System.IntPtr[] Items;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ItemsLength;
        }

        public enum SHOW_MODE
        {
            /// <summary>
            /// With no explicit values, these are 0, 1 and 2 in declaration order.
            /// </summary>
            SHOW_MODE_CREATE,
            SHOW_MODE_UPDATE,
            SHOW_MODE_CREATE_AND_UPDATE
        };

        public enum UPDATE_TYPE
        {
            /// <summary>
            /// NONE is -1 and the rest count up from 0, so UPDATE_TYPE_CLIPBOARD is 4 and
            /// UPDATE_TYPE_TOOLS is 6.
            /// </summary>
            UPDATE_TYPE_NONE = -1,
            UPDATE_TYPE_POWER_CHARTER = 0,
            UPDATE_TYPE_TIPS_CLOSE,
            UPDATE_TYPE_ACCOUNT_STATUS,
            UPDATE_TYPE_PHONE_STATUS,
            UPDATE_TYPE_CLIPBOARD,
            UPDATE_TYPE_DOCUMENT,
            UPDATE_TYPE_TOOLS,
        };

        public enum CLIPBOARD_ITEM_TYPE
        {
            CLIPBOARD_ITEM_TYPE_TXT_ONLY = 0,
            CLIPBOARD_ITEM_TYPE_TXT_AND_IMAGE,
        };

        public enum TIPS_LEVEL
        {
            TIPS_LEVEL_NONE = -1,
            TIPS_LEVEL_NORMAL = 0,
            TIPS_LEVEL_PIN_ON_TOP
        };

        public enum TIPS_MODE
        {
            TIPS_MODE_CONCURRENCY,
            TIPS_MODE_MONOPOLY
        };

        public enum TIPS_TYPE
        {
            /// <summary>
            /// Values run from NONE = -1 through NORMAL = 0 to POPUP_WND_TYPE_CHAT = 14, and
            /// TIPS_TYPE_CLIPBOARD is 5; inserting a member renumbers every member after it.
            /// </summary>
            TIPS_TYPE_NONE = -1,
            TIPS_TYPE_NORMAL = 0,
            TIPS_TYPE_POWER,
            TIPS_TYPE_PROCESS,
            TIPS_TYPE_DEFAULT,
            TIPS_TYPE_DOCUMENT,
            TIPS_TYPE_CLIPBOARD,
            TIPS_TYPE_HICAST,
            TIPS_TYPE_PHONE,
            TIPS_TYPE_NEW_FUNC,

            TIPS_TYPE_POPUP_WND_TYPE_COMMON,
            TIPS_TYPE_POPUP_WND_TYPE_PICTURE,
            TIPS_TYPE_POPUP_WND_TYPE_DROPLIST,
            TIPS_TYPE_POPUP_WND_TYPE_LIST,
            TIPS_TYPE_POPUP_WND_TYPE_PROCESS,
            TIPS_TYPE_POPUP_WND_TYPE_CHAT,
        };

        public enum CLIPBOARD_REPLY_EVENT
        {
            /// <summary>
            /// ClipSmallWindow sends CHOOSE (0) for copy and REMOVE (1) for delete; CLEAR is 2 and
            /// REFRESH is 3.
            /// </summary>
            CLIPBOARD_REPLY_EVENT_CHOOSE = 0,
            CLIPBOARD_REPLY_EVENT_REMOVE,
            CLIPBOARD_REPLY_EVENT_CLEAR,
            CLIPBOARD_REPLY_EVENT_REFRESH
        } 
    }
}
