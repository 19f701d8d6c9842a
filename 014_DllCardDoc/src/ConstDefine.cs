/*
 * Gathers the shared constants, the int-backed enums and the interop structs that carry data
 * between this managed code and native code through P/Invoke marshaling. Only ChartInfo's
 * constructor runs any logic. Every struct is sequential with Pack = 1, so the marshaler lays
 * fields out back to back with no padding, and the native declarations must use the same 1-byte
 * packing and field order. Enum members cross the boundary as their 4-byte integer values, so
 * declaration order is part of the data format. Seven message structs open with the same run of
 * header fields, and four update structs open with the same five fields, so those leading bytes
 * line up across each group.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace DllCardDoc
{
    /// <summary>
    /// Serves as a container, so nested types are named as ConstDefine.X. The static readonly
    /// fields are set once by the type initializer on first use. They are not compile-time
    /// constants: they cannot be case labels in a switch or attribute arguments, and other
    /// assemblies read the current value at run time instead of copying it in when they are
    /// compiled.
    /// </summary>
    public class ConstDefine
    {
        public static readonly int WND_WIDTH = 352;
        public static readonly int CLOSE_OPTION_MIN_WIDTH = 150;
        /// <summary>
        /// 260 equals the Win32 MAX_PATH limit, which counts the terminating null character, so a
        /// path that fits holds at most 259 characters.
        /// </summary>
        public static readonly int MAX_PATH_LENGTH = 260; 
        public static readonly int MODE_SET_BLUR_HEIGHT_TRIM = 290;
        /// <summary>
        /// Declared uint rather than int, so passing it where an int is expected needs an explicit
        /// cast.
        /// </summary>
        public static readonly uint MODULEID = 1;
        /// <summary>
        /// These IDs are stored as text rather than numbers, so any comparison against them is a
        /// string comparison, and the digits must match exactly, including any leading characters.
        /// Every value in this group is distinct from the others.
        /// </summary>
        public static readonly string DATA_REPORT_MAIN_UI_SHOW = "619006001";
        public static readonly string DATA_REPORT_SNIPPER = "619006002";
        public static readonly string DATA_REPORT_OPEN_CALC = "619006003";
        public static readonly string DATA_REPORT_OPEN_NOTEPAD = "619006004";
        public static readonly string DATA_REPORT_CLICK_PHONE= "619006005";
        public static readonly string DATA_REPORT_CLICK_RECORD = "619006007";
        public static readonly string OPEN_PATH_DOC = "619008007";
        public static readonly string IGNORE_RECENT_DOC = "619008008";
        public static readonly string REFRESH_DOC = "619008009";
        public static readonly string COPY_CLIPBOARD = "619008010";
        public static readonly string IGNORE_CLIPBOARD = "619008011";
        /// <summary>
        /// The same line also declares the SHOW_* ints, numbered 1 to 5. Because they start at 1,
        /// an int field left at its default of 0 matches none of them. For example, a
        /// zero-initialised state value equals neither SHOW_LOCK (1) nor SHOW_DIFF_ACCOUNT (5).
        /// </summary>
        public static readonly string CLEAR_CLIPBOARD = "619008012";public static readonly int SHOW_LOCK = 1;public static readonly int SHOW_SYNC = 2;public static readonly int SHOW_EMPTY = 3;public static readonly int SHOW_LOGIN = 4;public static readonly int SHOW_DIFF_ACCOUNT = 5;

/// <summary>
/// A second group of text IDs with a different leading run of digits. Like the group above, they
/// are compared as strings and are all distinct.
/// </summary>
public static readonly string DATA_REPORT_CLICK_SCREEN_PAD = "606011412";
public static readonly string DRADATIA_SWITCH = "606011504";
public static readonly string AUDIO_SWITCH_SCREEN_PAD = "606011416";
public static readonly string MODE_SWITCH_SCREEN_PAD = "606011402";
public static readonly string CLICK_DISCONNECT_SCREEN_PAD = "606011417";

        public static readonly string CARDDOC = "628000007";

        /// <summary>
        /// These four values are text keys rather than digit strings. Any lookup that uses them
        /// needs the exact spelling, including letter case.
        /// </summary>
        public static readonly string RECENT_DOC_KEY = "ShowRecDocTip";

        public static readonly string RECENT_CLIPBOARD_KEY = "ShowRecClipboardTip";

        public static readonly string DRADATIA_KEY = "DradatiaSwitchValue";

        /// <summary>
        /// Differs from DRADATIA_KEY only by its "Current" prefix, so the two name separate entries
        /// and are never interchangeable.
        /// </summary>
        public static readonly string CURRENT_DRADATIA_SWITCH_KEY = "CurrentDradatiaSwitchValue";

        /// <summary>
        /// Members number upward from 0 in declaration order, so REPLY_EVENT_CLICK_CHECKBOX is 11.
        /// Inserting a member in the middle shifts every later value and changes what an integer
        /// passed across the boundary means.
        /// </summary>
        public enum REPLY_EVENT : int
        {
            REPLY_EVENT_CLICK_ITEM = 0,
            REPLY_EVENT_CLICK_MAIN_BTN,
            REPLY_EVENT_CLICK_SUB_BTN,
            REPLY_EVENT_CLICK_CLOSE_BTN,
            REPLY_EVENT_CLICK_FOLD_BTN,
            REPLY_EVENT_CLICK_CONTENT_LINK,
            REPLY_EVENT_TIPS_CREATE,
            REPLY_EVENT_TIPS_SHOW,
            REPLY_EVENT_TIPS_CLOSE,
            REPLY_EVENT_CLICK_POPUP_BTN,
            REPLY_EVENT_CLICK_DROPLIST_BTN,
            REPLY_EVENT_CLICK_CHECKBOX
        };

        /// <summary>
        /// Numbered 0 to 5 by position; TOOLS_REPLY_EVENT_DFS_SEARCH_CLICK is 5.
        /// </summary>
        public enum TOOLS_REPLY_EVENT : int
        {
            
            TOOLS_REPLY_EVENT_RECORD_CLICK = 0,
            TOOLS_REPLY_EVENT_PERFORMANCE_QUERY,
            TOOLS_REPLY_EVENT_PERFORMANCE_SET,
            TOOLS_REPLY_EVENT_SMART_AUDIO_CLICK,
            TOOLS_REPLY_EVENT_SMART_AUDIO_QUICK_CLICK,
            TOOLS_REPLY_EVENT_DFS_SEARCH_CLICK
        };

        /// <summary>
        /// Numbered 0 to 9 by position, so DOC_REPLY_EVENT_REFRESH is 9. The trailing comma is
        /// legal and adds no member.
        /// </summary>
        public enum DOC_REPLY_EVENT : int
        {
            DOC_REPLY_EVENT_OPEN = 0,
            DOC_REPLY_EVENT_REMOVE,
            DOC_REPLY_EVENT_CLEAR,
            DOC_REPLY_EVENT_DOWNLOAD,
            DOC_REPLY_EVENT_IGNORE,
            DOC_REPLY_EVENT_OPEN_PATH,
            DOC_REPLY_EVENT_DOC_SYNC,
            DOC_REPLY_EVENT_DISCONNECT,
            DOC_REPLY_EVENT_UI_SHOW,
            DOC_REPLY_EVENT_REFRESH,
        };

        /// <summary>
        /// Numbered 0 to 3 by position; CLIPBOARD_REPLY_EVENT_REFRESH is 3.
        /// </summary>
        public enum CLIPBOARD_REPLY_EVENT : int
        {
            CLIPBOARD_REPLY_EVENT_CHOOSE = 0,
            CLIPBOARD_REPLY_EVENT_REMOVE,
            CLIPBOARD_REPLY_EVENT_CLEAR,
            CLIPBOARD_REPLY_EVENT_REFRESH,
        };

        public enum PHONE_REPLY_EVENT: int
        {
            PHONE_REPLY_EVENT_DOC_AUTHORIZE = 0,
            PHONE_REPLY_EVENT_CLIPBOARD_AUTHORIZE,

        };

        /// <summary>
        /// Add is 0 and Refresh is 1, so default(RECORDINGMODE) is Add.
        /// </summary>
        public enum RECORDINGMODE : int
        {
            Add = 0,
            Refresh,

        };

        public enum NEW_FUNC_REPLY_EVENT : int
        {
            NEW_FUNC_REPLY_EVENT_CLICK = 0
        };

        /// <summary>
        /// TIPS_TYPE_NONE is -1, and the remaining members count up from 0. That makes
        /// TIPS_TYPE_PROCESS 2 and TIPS_TYPE_POPUP_WND_TYPE_PROCESS 13, which are distinct, and
        /// TIPS_TYPE_POPUP_WND_TYPE_CHAT 14. A Type field in a zero-filled struct reads as
        /// TIPS_TYPE_NORMAL, not NONE.
        /// </summary>
        public enum TIPS_TYPE : int
        {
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
            TIPS_TYPE_POPUP_WND_TYPE_CHAT
        };

        /// <summary>
        /// As with TIPS_TYPE, zero is TIPS_LEVEL_NORMAL. A level field that is never assigned
        /// therefore reads as NORMAL rather than TIPS_LEVEL_NONE (-1).
        /// </summary>
        public enum TIPS_LEVEL : int
        {
            TIPS_LEVEL_NONE = -1,
            TIPS_LEVEL_NORMAL = 0,
            TIPS_LEVEL_PIN_ON_TOP
        };

        public enum TIPS_MODE : int
        {
            TIPS_MODE_CONCURRENCY = 0,
            TIPS_MODE_MONOPOLY
        };

        /// <summary>
        /// Zero is ACTION_AFTER_CLICK_CLOSE_MAINWND, not NONE. A message struct whose action fields
        /// are left at their default therefore carries the close-main-window value. Set
        /// ACTION_AFTER_CLICK_NONE (-1) explicitly when no action is wanted.
        /// </summary>
        public enum ACTION_AFTER_CLICK : int
        {
            ACTION_AFTER_CLICK_NONE = -1,
            ACTION_AFTER_CLICK_CLOSE_MAINWND = 0
        };

        /// <summary>
        /// Numbered 0 to 2; SHOW_MODE_CREATE_AND_UPDATE is 2.
        /// </summary>
        public enum SHOW_MODE : int
        {
            SHOW_MODE_CREATE = 0,
            SHOW_MODE_UPDATE,
            SHOW_MODE_CREATE_AND_UPDATE
        };

        /// <summary>
        /// The numbers run against the bool convention: SELECT_STATUS_TRUE is 0 and
        /// SELECT_STATUS_FALSE is 1. Casting a bool-derived integer therefore inverts it. For
        /// example, (SELECT_STATUS)Convert.ToInt32(true) gives SELECT_STATUS_FALSE.
        /// </summary>
        public enum SELECT_STATUS : int
        {
            SELECT_STATUS_NONE = -1,
            SELECT_STATUS_TRUE = 0,
            SELECT_STATUS_FALSE,
        };

        /// <summary>
        /// Zero is FOLD_STATUS_FOLD, so a FoldStatus left at its default reads as folded, not
        /// FOLD_STATUS_NONE.
        /// </summary>
        public enum FOLD_STATUS : int
        {
            FOLD_STATUS_NONE = -1,
            FOLD_STATUS_FOLD = 0,
            FOLD_STATUS_UNFOLD
        };

        public enum CLIPBOARD_ITEM_TYPE : int
        {
            CLIPBOARD_ITEM_TYPE_TXT_ONLY = 0,
            CLIPBOARD_ITEM_TYPE_TXT_AND_IMAGE,
        };

        /// <summary>
        /// On 64-bit this struct is 17 bytes: two string pointers followed by one byte for
        /// Selected.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ITEM_DATA_TXT
        {
            /// <summary>
            /// LPWStr passes a pointer to a null-terminated UTF-16 copy of the string. A null
            /// string goes across as a null pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Title;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Description;
            /// <summary>
            /// I1 makes the bool a single byte. Without it, a bool inside a marshaled struct
            /// defaults to a 4-byte Win32 BOOL and every later offset would move.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool Selected;
        };

        /// <summary>
        /// On 64-bit the layout totals 44 bytes: four 8-byte string pointers plus three 4-byte enum
        /// fields, interleaved in declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ITEM_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;
            /// <summary>
            /// Typed as TIPS_LEVEL, so this field carries that enum's integer values (-1, 0 or 1)
            /// as 4 bytes.
            /// </summary>
            public TIPS_LEVEL IconBK;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string IconPath;
            public TIPS_LEVEL LabelLevel;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string LabelTxt;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string LabelRemark;
            public SELECT_STATUS SelectStatus;
        };

        /// <summary>
        /// The three menu structs are embedded inline, not referenced by pointer. The whole struct
        /// is 6 bytes: bytes 0–1 hold MenuMessage, 2–3 MenuDoc and 4–5 MenuClipboard. Reordering
        /// the fields swaps which menu the native side reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UILayoutStatus_IPC
        {
            public UIMenuStatus_IPC MenuMessage;
            public UIMenuStatus_IPC MenuDoc;
            public UIMenuStatus_IPC MenuClipboard;
        };

        /// <summary>
        /// Two 1-byte flags, so this struct is 2 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UIMenuStatus_IPC
        {
            [MarshalAs(UnmanagedType.I1)]
            public bool IsChoose;
            [MarshalAs(UnmanagedType.I1)] 
            public bool IsNew;
        };

        /// <summary>
        /// UPDATE_TYPE_NONE is -1, and the rest count from 0, giving POWER_CHARTER 0 through TOOLS
        /// 6; UPDATE_TYPE_DOCUMENT is 5. Each *Update_IPC and result struct carries one of these in
        /// its UpdateType field.
        /// </summary>
        public enum UPDATE_TYPE : int
        {
            UPDATE_TYPE_NONE = -1,
            UPDATE_TYPE_POWER_CHARTER = 0,
            UPDATE_TYPE_TIPS_CLOSE,
            UPDATE_TYPE_ACCOUNT_STATUS,
			UPDATE_TYPE_PHONE_STATUS,
			UPDATE_TYPE_CLIPBOARD,
            UPDATE_TYPE_DOCUMENT,
            UPDATE_TYPE_TOOLS

        };
        /// <summary>
        /// 手机键鼠连接状态
        /// </summary>
        public enum PHONE_STATUS : int
        {
            /// <summary>
            /// UnPaired is 0, Disconnected 1 and Connected 2, so a zeroed value reads as UnPaired.
            /// </summary>
            UnPaired,
            Disconnected,
            Connected,
        }
        /// <summary>
        /// Numbered 0 to 8 by position. INIT_STATE is 0 and RECONNECT_SUCCESS is 8.
        /// </summary>
        public enum PadStatus : int
        {
            INIT_STATE,
            START_CHANGE_MODE,
            CHANGE_MODE_SUC,
            CHANGE_MODE_FAILED,
            WIFI_DISABLE,
            DISCONNECTED,
            RECONNECT_START,
            RECONNECT_FAIL,
            RECONNECT_SUCCESS,
        }
        /// <summary>
        /// With Pack = 1 on 64-bit, the offsets are: PhoneStatus 0, RecordStatus 4, DocAuthorize 5,
        /// ClipboardAuthorize 9, DocSync 13, LayoutStatus 21. The pointers therefore sit at
        /// unaligned offsets, and the total size is 43 bytes. The native struct must be packed the
        /// same way or every field after RecordStatus is misread.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UISyncStatus_IPC
        {
           [MarshalAs(UnmanagedType.I4)]
            public int PhoneStatus;

            [MarshalAs(UnmanagedType.I1)]
            public bool RecordStatus;

            public PHONE_AUTHORIZE_STATUS DocAuthorize;

            public PHONE_AUTHORIZE_STATUS ClipboardAuthorize;

            /// <summary>
            /// Only the address is copied. The data behind DocSync and LayoutStatus is not
            /// marshaled automatically and must be read separately, for example with
            /// Marshal.PtrToStructure. The marshaler neither allocates nor frees that memory.
            /// </summary>
            public IntPtr DocSync;

            public IntPtr LayoutStatus;

            [MarshalAs(UnmanagedType.I4)]
            public int NotifyAbility;
            [MarshalAs(UnmanagedType.I1)]
            public bool MultiDeviceSync;
            [MarshalAs(UnmanagedType.I4)]
            public int PhoneLocked;
            [MarshalAs(UnmanagedType.I1)]
            public bool PhoneClickEnable;
            /// <summary>
            /// PadState is a plain int rather than an enum, so comparing it with enum members needs
            /// a cast.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int PadState;
        };

        /// <summary>
        /// Each of the three inline arrays holds 1024 pointers, which is 8192 bytes on 64-bit. With
        /// the three counts and PowerItem, the struct is 24596 bytes on 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UISyncMessage_IPC
        {
            /// <summary>
            /// ByValArray embeds the array inside the struct. When the struct is marshaled to
            /// native memory, the managed array must have exactly SizeConst elements, or marshaling
            /// throws ArgumentException. When it is read back, the marshaler allocates an array of
            /// that size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] NormalItems;

            /// <summary>
            /// The number of slots in use travels separately from the fixed 1024-slot array. The
            /// array's length alone does not tell how many entries are filled.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int NormalItemsLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] PopupItems;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupItemsLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] ProgressItems;

            [MarshalAs(UnmanagedType.I4)]
            public int ProgressItemsLength;

            public IntPtr PowerItem;
        };

        /// <summary>
        /// One inline 1024-pointer array plus its count: 8196 bytes on 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UISyncDoc_IPC
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] DocItems;

            [MarshalAs(UnmanagedType.I4)]
            public int DocItemsLength;
        };

        /// <summary>
        /// Same shape as UISyncDoc_IPC: a fixed 1024-slot pointer array followed by a 4-byte count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UISyncClipboard_IPC
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] ClipboardItems;

            [MarshalAs(UnmanagedType.I4)]
            public int ClipboardItemsLength;
        };

        /// <summary>
        /// The first 22 fields, ID through HisButtonName, repeat in the same order and with the
        /// same marshaling in six other message structs. With Pack = 1 this header is 192 bytes on
        /// 64-bit and 124 bytes on 32-bit, so the type-specific fields always begin at that offset.
        /// Changing the header in one struct breaks that match.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ClipboardMessage_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            /// <summary>
            /// Timestamp is a signed 64-bit value, while MonopolyTimeout and CloseDelay are
            /// unsigned. In an unchecked context a negative long cast to ulong wraps: (ulong)(-1L)
            /// is 18446744073709551615.
            /// </summary>
            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public TIPS_MODE Mode;

            [MarshalAs(UnmanagedType.U8)]
            public ulong MonopolyTimeout;

            public TIPS_LEVEL Level;

            public TIPS_TYPE Type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;

            public SHOW_MODE ShowMode;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoClose;

            [MarshalAs(UnmanagedType.I1)]
            public bool HideClose;

            [MarshalAs(UnmanagedType.U8)]
            public ulong CloseDelay;

            /// <summary>
            /// CloseOption holds only 10 inline pointer slots, far fewer than the 1024-slot arrays.
            /// CloseOptionLength carries how many of those slots are in use.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            [MarshalAs(UnmanagedType.I4)]
            public int CloseOptionLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleIcon;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool TitleShowhtml;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupId;

            /// <summary>
            /// LastButtonName and HisButtonName use LPStr, which converts to a null-terminated ANSI
            /// string in the system code page. Unlike the LPWStr fields around them, the native
            /// side must read these two as 8-bit char strings.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string LastButtonName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HisButtonName;

            public CLIPBOARD_ITEM_TYPE ItemType;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Date;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Body;
        };

        /// <summary>
        /// Starts with the same five fields (ID, Guid, Timestamp, TimestampDescription, UpdateType)
        /// as DocUpdateIPC, TipsCloseUpdate_IPC and DocSyncResult_IPC.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ClipboardUpdate_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public UPDATE_TYPE UpdateType;

            [MarshalAs(UnmanagedType.I1)]
            public bool IsAdd;

            public CLIPBOARD_ITEM_TYPE ItemType;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Date;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Body;
        };

        /// <summary>
        /// ListClipboardMessage_IPC and ListClipboardUpdate_IPC have identical layouts: 1024 inline
        /// pointers followed by a count. Only the type name tells them apart.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ListClipboardMessage_IPC
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] Items;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsLength;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ListClipboardUpdate_IPC
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] Items;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsLength;
        };

        /// <summary>
        /// After the shared header come the content fields and two 1024-slot pointer arrays. On
        /// 64-bit that totals 16645 bytes: 192 header, 45 for the text fields, flag and DesLevel,
        /// 8196 for each array with its count, and 16 for the three action fields and FoldStatus.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct NormalMessage_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public TIPS_MODE Mode;

            [MarshalAs(UnmanagedType.U8)]
            public ulong MonopolyTimeout;

            public TIPS_LEVEL Level;

            public TIPS_TYPE Type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;

            public SHOW_MODE ShowMode;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoClose;

            [MarshalAs(UnmanagedType.I1)]
            public bool HideClose;

            [MarshalAs(UnmanagedType.U8)]
            public ulong CloseDelay;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            [MarshalAs(UnmanagedType.I4)]
            public int CloseOptionLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleIcon;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool TitleShowhtml;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string LastButtonName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HisButtonName;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ContentTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool ContentShowhtml;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string BottomTxt;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string BtnTxt;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string BtnSubTxt;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Des;

            /// <summary>
            /// DesLevel reuses TIPS_LEVEL, so a zeroed struct reports TIPS_LEVEL_NORMAL here.
            /// </summary>
            public TIPS_LEVEL DesLevel;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] Items;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] ItemsTxt;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsTxtLength;

            /// <summary>
            /// All three action fields default to ACTION_AFTER_CLICK_CLOSE_MAINWND (0) unless set.
            /// </summary>
            public ACTION_AFTER_CLICK ActionBtnMain;

            public ACTION_AFTER_CLICK ActionBtnSub;

            public ACTION_AFTER_CLICK ActionItem;

            public FOLD_STATUS FoldStatus;
        };

		/// <summary>
		/// Shares the 22-field header with the other message structs, followed by phone-specific
		/// text, icon and message fields.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhoneMessage_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public TIPS_MODE Mode;

            [MarshalAs(UnmanagedType.U8)]
            public ulong MonopolyTimeout;

            public TIPS_LEVEL Level;

            public TIPS_TYPE Type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;

            public SHOW_MODE ShowMode;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoClose;

            [MarshalAs(UnmanagedType.I1)]
            public bool HideClose;

            [MarshalAs(UnmanagedType.U8)]
            public ulong CloseDelay;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            [MarshalAs(UnmanagedType.I4)]
            public int CloseOptionLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleIcon;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool TitleShowhtml;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string LastButtonName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HisButtonName;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string MsgAppName;

            /// <summary>
            /// LargeIconPath and MsgIconPath are raw pointers, not marshaled strings, so no text is
            /// copied automatically. Each has its own separate size field, and code reading them
            /// must copy the data itself.
            /// </summary>
            public IntPtr LargeIconPath;

            [MarshalAs(UnmanagedType.I4)]
            public int LargeIconPathSize;

            public IntPtr MsgIconPath;

            [MarshalAs(UnmanagedType.I4)]
            public int MsgIconPathSize;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string MsgContentTitle;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string MsgContent;

            [MarshalAs(UnmanagedType.I4)]
            public int MsgId;

            [MarshalAs(UnmanagedType.I4)]
            public int MsgType;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string MsgKey;

            /// <summary>
            /// MsgPostTime is signed 64-bit, the same width as the header Timestamp.
            /// </summary>
            [MarshalAs(UnmanagedType.I8)]
            public Int64 MsgPostTime;

            [MarshalAs(UnmanagedType.I4)]
            public int MsgAppLock;
        };

        /// <summary>
        /// Same inline 1024-slot shape as the clipboard lists. Compare ListDocUpdate_IPC, which
        /// uses a single pointer instead.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ListDocMessage_IPC
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] Items;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsLength;
        };

        /// <summary>
        /// Shares the 22-field header and adds document fields. Progress through OriginIcon appear
        /// in the same order in DocUpdateIPC.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DocMessageIPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public TIPS_MODE Mode;

            [MarshalAs(UnmanagedType.U8)]
            public ulong MonopolyTimeout;

            public TIPS_LEVEL Level;

            public TIPS_TYPE Type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;

            public SHOW_MODE ShowMode;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoClose;

            [MarshalAs(UnmanagedType.I1)]
            public bool HideClose;

            [MarshalAs(UnmanagedType.U8)]
            public ulong CloseDelay;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            [MarshalAs(UnmanagedType.I4)]
            public int CloseOptionLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleIcon;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool TitleShowhtml;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string LastButtonName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HisButtonName;

            /// <summary>
            /// Progress is one unsigned byte, range 0–255. Storing a larger int needs a cast that
            /// wraps in an unchecked context: (byte)300 is 44.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public byte Progress;

            [MarshalAs(UnmanagedType.I4)]
            public int Index;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 DocTimestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ImagePath;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string FilePath;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Origin;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string OriginIcon;
        };

        /// <summary>
        /// Unlike ListDocMessage_IPC, Items is a single pointer, so the item storage lives outside
        /// the struct and the struct is only 12 bytes on 64-bit. The marshaler neither copies nor
        /// frees what Items points to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ListDocUpdate_IPC
        {
            public IntPtr Items;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsLength;
        };

        /// <summary>
        /// Adds DocUpdateType after the five shared update fields. The remaining fields, from
        /// Progress on, mirror the tail of DocMessageIPC in order and type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DocUpdateIPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public UPDATE_TYPE UpdateType;

            public DOC_UPDATE_TYPE DocUpdateType;

            [MarshalAs(UnmanagedType.U1)]
            public byte Progress;

            [MarshalAs(UnmanagedType.I4)]
            public int Index;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 DocTimestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ImagePath;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string FilePath;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Origin;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string OriginIcon;
        };

        /// <summary>
        /// The five shared update fields plus GuidDes, on its own.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TipsCloseUpdate_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public UPDATE_TYPE UpdateType;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;
        };

        /// <summary>
        /// The explicit I4 on the enum matches the default 4-byte width of an int enum. On 64-bit
        /// the struct is 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DeviceNameMessage_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public DEVICE_NAME_ID deviceId;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string deviceName;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct DocSyncResult_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public UPDATE_TYPE UpdateType;

            /// <summary>
            /// Status uses DOC_SYNC_STATUS, where zero is DOC_SYNC_STATUS_NONE.
            /// </summary>
            public DOC_SYNC_STATUS Status;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Para;
        };

        /// <summary>
        /// Enabled is an int rather than a bool. It crosses as 4 bytes, and its type does not limit
        /// it to 0 and 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct UpdateButtonInfo
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ButtonName;

            [MarshalAs(UnmanagedType.I4)]
            public int Enabled;
        }

        /// <summary>
        /// isOpen has no MarshalAs, so it marshals as a 4-byte Win32 BOOL, not the 1-byte I1 used
        /// by most bools here. The struct is 4 bytes, and the native field must be 4 bytes wide.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AutoReocrdResult_IPC
        {
            public bool isOpen;
        };

        /// <summary>
        /// Shares the 22-field header, then a 1024-slot Items array with its count and a closing
        /// ButtonContent string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PowerMessage_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public TIPS_MODE Mode;

            [MarshalAs(UnmanagedType.U8)]
            public ulong MonopolyTimeout;

            public TIPS_LEVEL Level;

            public TIPS_TYPE Type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;

            public SHOW_MODE ShowMode;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoClose;

            [MarshalAs(UnmanagedType.I1)]
            public bool HideClose;

            [MarshalAs(UnmanagedType.U8)]
            public ulong CloseDelay;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            [MarshalAs(UnmanagedType.I4)]
            public int CloseOptionLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleIcon;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool TitleShowhtml;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string LastButtonName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HisButtonName;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] Items;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ButtonContent;

        };

        /// <summary>
        /// Shares the 22-field header. Its progress value, Process, is an unsigned 32-bit field,
        /// unlike the byte-sized Progress in the document structs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ProgressMessage_IPC
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public TIPS_MODE Mode;

            [MarshalAs(UnmanagedType.U8)]
            public ulong MonopolyTimeout;

            public TIPS_LEVEL Level;

            public TIPS_TYPE Type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;

            public SHOW_MODE ShowMode;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoClose;

            [MarshalAs(UnmanagedType.I1)]
            public bool HideClose;

            [MarshalAs(UnmanagedType.U8)]
            public ulong CloseDelay;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            [MarshalAs(UnmanagedType.I4)]
            public int CloseOptionLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleIcon;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool TitleShowhtml;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string LastButtonName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HisButtonName;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ContentTxt;

            [MarshalAs(UnmanagedType.U4)]
            public uint Process;

            public ACTION_AFTER_CLICK ActionItem;
        };

        /// <summary>
        /// 弹窗信息
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PopupStyle1Message
        {
            /// <summary>
            /// Shares the 22-field header, then text and button fields, three 10-slot drop-list
            /// arrays and a 1024-slot ItemsTxt array, each followed by its own count.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int ID;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Guid;

            [MarshalAs(UnmanagedType.I8)]
            public Int64 Timestamp;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public TIPS_MODE Mode;

            [MarshalAs(UnmanagedType.U8)]
            public ulong MonopolyTimeout;

            public TIPS_LEVEL Level;

            public TIPS_TYPE Type;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string GuidDes;

            public SHOW_MODE ShowMode;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoClose;

            [MarshalAs(UnmanagedType.I1)]
            public bool HideClose;

            [MarshalAs(UnmanagedType.U8)]
            public ulong CloseDelay;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            [MarshalAs(UnmanagedType.I4)]
            public int CloseOptionLength;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleIcon;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TitleTxt;

            [MarshalAs(UnmanagedType.I1)]
            public bool TitleShowhtml;

            [MarshalAs(UnmanagedType.I1)]
            public bool AutoCloseToNotificationCenter;

            [MarshalAs(UnmanagedType.I4)]
            public int PopupId;

            [MarshalAs(UnmanagedType.LPStr)]
            public string LastButtonName;

            [MarshalAs(UnmanagedType.LPStr)]
            public string HisButtonName;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ContentTitle;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Content;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string TotalText;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string FirstBtnText;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string SecondBtnText;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ThirdBtnText;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ProgressDescription;

            /// <summary>
            /// ProgressValue is a signed 4-byte int. Each progress field in this file has its own
            /// width (byte, uint, int), and each native counterpart must match its own.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int ProgressValue;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string ImagePath;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string HyperlinkContent;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string CheckboxText;

            [MarshalAs(UnmanagedType.I1)]
            public bool IsChecked;

            /// <summary>
            /// Each drop-list array is embedded inline with exactly 10 slots, so the managed array
            /// must have 10 elements when marshaled to native.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] DropListOption;

            [MarshalAs(UnmanagedType.I4)]
            public int DropListOptionLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] SecondDropListOption;

            [MarshalAs(UnmanagedType.I4)]
            public int SecondDropListOptionLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] ThirdDropListOption;

            [MarshalAs(UnmanagedType.I4)]
            public int ThirdDropListOptionLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] ItemsTxt;

            [MarshalAs(UnmanagedType.I4)]
            public int ItemsTxtLength;

            [MarshalAs(UnmanagedType.I1)]
            public bool IsCheckboxListEnabled;

            public FOLD_STATUS FoldStatus;
        };

        /// <summary>
        /// 消息中心信息同步到新功能提示
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MessageNewFunc_IPC
        {
            /// <summary>
            /// One flag byte followed by four UTF-16 string pointers: 33 bytes on 64-bit.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool IsRead;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Key;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Title;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Content;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string BkImage;
        };

        /// <summary>
        /// Four 4-byte ints, two 4-byte floats and a 1-byte flag make 25 bytes with Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ChartInfo
        {
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Width;

            [MarshalAs(UnmanagedType.I4)]
            public Int32 Height;

            [MarshalAs(UnmanagedType.I4)]
            public Int32 IntervalX;

            [MarshalAs(UnmanagedType.I4)]
            public Int32 IntervalY;

            [MarshalAs(UnmanagedType.R4)]
            public float Min;

            [MarshalAs(UnmanagedType.R4)]
            public float Max;

            [MarshalAs(UnmanagedType.I1)]
            public Boolean DrawLine;

            /// <summary>
            /// Assigns all seven fields exactly as passed. There is no check that min ≤ max or that
            /// the sizes are positive.
            /// </summary>
            public ChartInfo(Int32 width,Int32 height,Int32 intervalX,Int32 intervalY,float min, float max, Boolean drawLine)
            {
                this.Width = width;
                this.Height = height;
                this.IntervalX = intervalX;
                this.IntervalY = intervalY;
                this.Min = min;
                this.Max = max;
                this.DrawLine = drawLine;
            }
        }

        /// <summary>
        /// CHART_TYPE_POWER is 0 and CHART_TYPE_CPU_USAGE is 1.
        /// </summary>
        public enum CHART_TYPE : int
        {
            CHART_TYPE_POWER = 0,
            CHART_TYPE_CPU_USAGE
        };

        /// <summary>
        /// One 4-byte enum and three 4-byte floats: 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ChartMessage_IPC
        {
            public CHART_TYPE ChartType;

            [MarshalAs(UnmanagedType.R4)]
            public float ValueMin;

            [MarshalAs(UnmanagedType.R4)]
            public float ValueMax;

            [MarshalAs(UnmanagedType.R4)]
            public float ValueCur;
        };

        /// <summary>
        /// TOOLS_NONE is -1, so a zeroed value reads as TOOLS_BALANCE rather than NONE.
        /// </summary>
        public enum TOOLS_PERFORMANCE_TYPE : int
        {
            TOOLS_NONE = -1,
            TOOLS_BALANCE,
            TOOLS_PERFORMANCE,
            TOOLS_ENERGY
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PerformanceStatus_IPC
        {
            public TOOLS_PERFORMANCE_TYPE status;
        };

        /// <summary>
        /// A single 1-byte flag, so this struct is 1 byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RecordStatusMessage_IPC
        {
            [MarshalAs(UnmanagedType.I1)]
            public bool IsRecording;
        };

        /// <summary>
        /// Here the NONE member is 0, unlike the enums where NONE is -1, so a zeroed value does
        /// mean AUTHORIZE_STATUS_NONE. AUTHORIZE_STATUS_SUCCESS_COMPLETE is 7.
        /// </summary>
        public enum PHONE_AUTHORIZE_STATUS : int
        {
            AUTHORIZE_STATUS_NONE = 0,
            AUTHORIZE_STATUS_START,
            AUTHORIZE_STATUS_SHOW_INFO,
            AUTHORIZE_STATUS_WAITING,
            AUTHORIZE_STATUS_FAIL,
            AUTHORIZE_STATUS_FAIL_COMPLETE,
            AUTHORIZE_STATUS_SUCCESS,
            AUTHORIZE_STATUS_SUCCESS_COMPLETE
        }

        public enum PHONE_AUTHORIZE_TYPE : int
        {
            PHONE_AUTHORIZE_TYPE_DOC = 0,
            PHONE_AUTHORIZE_TYPE_CLIPBOARD
        }
        /// <summary>
        /// Two 4-byte enums: 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhoneAuthorizeResult_IPC
        {
            public PHONE_AUTHORIZE_TYPE SyncType;
            public PHONE_AUTHORIZE_STATUS SyncStatus;
        }

        /// <summary>
        /// Numbered 0 to 5; DOC_SYNC_STATUS_RESTART is 5.
        /// </summary>
        public enum DOC_SYNC_STATUS : int
        {
            DOC_SYNC_STATUS_NONE = 0,
            DOC_SYNC_STATUS_SUCCESS,
            DOC_SYNC_STATUS_FAIL,
            DOC_SYNC_STATUS_FAIL_CANCEL,
            DOC_SYNC_STATUS_UNSUPPORT,
            DOC_SYNC_STATUS_RESTART
        }

        public enum DOC_UPDATE_TYPE : int
        {
            DOC_UPDATE_TYPE_ADD = 0,
            DOC_UPDATE_TYPE_REMOVE,
            DOC_UPDATE_TYPE_UPDATE_PROGRESS
        }

        /// <summary>
        /// NONE_DEVICE is -1, then PHONE_DEVICE 0, PC_DEVICE 1 and PAD_DEVICE 2.
        /// </summary>
        public enum DeviceTypes : int
        {
            NONE_DEVICE = -1,
            PHONE_DEVICE,
            PC_DEVICE,
            PAD_DEVICE,
        }

        /// <summary>
        /// PAD is 1 here but PAD_DEVICE is 2 in DeviceTypes. Converting between the two enums by
        /// integer cast maps to the wrong member, so convert member by member.
        /// </summary>
        public enum DEVICE_NAME_ID:int 
        {
            PHONE = 0,
            PAD,
        }
        
        public enum USER_ACCOUNT_STATUS : int
        {
            UnLogin = 0,
            Login,
        }

        /// <summary>
        /// 同步手机账号状态到邻近卡片
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AccountStatus_IPC
        {
            /// <summary>
            /// A single 4-byte enum; a zeroed struct reports UnLogin.
            /// </summary>
            public USER_ACCOUNT_STATUS UserAccountStatus;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhoneStatusMessage_IPC
        {
            public PHONE_STATUS Status;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PadStatusIPCMessage
        {
            public PadStatus Status;
        }

        /// <summary>
        /// Two 4-byte ints: 8 bytes. Device is forced to I4, which matches the enum's int width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AudioPlayDeviceIPCMessage
        {
            [MarshalAs(UnmanagedType.I4)]
            public int ErrCode;
            [MarshalAs(UnmanagedType.I4)]
            public AudioPlayDevice Device;
        }

        /// <summary>
        /// 显示音频播放设备
        /// </summary>
        public enum AudioPlayDevice : int
        {
            /// <summary>
            /// The values run -2 to 2: AUDIO_QUERY -2, AUDIO_MUTE -1, AUDIO_PLAY_PC 0,
            /// AUDIO_PLAY_PAD 1, AUDIO_AUTO 2. A zeroed value therefore reads as AUDIO_PLAY_PC.
            /// </summary>
            AUDIO_QUERY = -2,
            /// <summary>
            /// 静音
            /// </summary>
            AUDIO_MUTE = -1,
            /// <summary>
            /// 电脑
            /// </summary>
            AUDIO_PLAY_PC = 0,
            /// <summary>
            /// 平板
            /// </summary>
            AUDIO_PLAY_PAD,
            /// <summary>
            /// 自动
            /// </summary>
            AUDIO_AUTO,
        };

        /// <summary>
        /// With no MarshalAs, this bool marshals as a 4-byte Win32 BOOL.
        /// UISyncStatus_IPC.PhoneClickEnable, by contrast, is a 1-byte I1 field, so the two are not
        /// interchangeable at the native level.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PhoneCLickEnable_IPC
        {
            public bool PhoneCLickEnable;
        }
    }
}
