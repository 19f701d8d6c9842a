/*
 * Defines the constants, enums and packed structs that carry tip and message records between this
 * managed code and native code through interop marshaling. Each struct uses sequential layout with
 * Pack = 1, so field order and each MarshalAs type make up a byte layout the other side must read
 * identically. Strings travel as pointers to null-terminated wide (LPWStr) or narrow (LPStr) text,
 * and enum fields as their underlying 32-bit int. Lists are fixed-size inline IntPtr arrays paired
 * with a separate count. The three message structs open with the same sequence of header fields,
 * and several enums reserve -1 for an empty value.
 */
using System;

namespace MessageTips
{
    /// <summary>
    /// Serves only as a container: every member is static or a nested type, so an instance carries
    /// no state.
    /// </summary>
    public class ConstDefine
    {
        public ConstDefine() { }

        /// <summary>
        /// Static readonly rather than const, so referencing assemblies read the value at run time
        /// instead of compiling in a copy; changing it does not require rebuilding them.
        /// </summary>
        public static readonly uint MODULEID = 0x00;
        /// <summary>
        /// A minimum width for close options; nothing in this file reads it or states its unit.
        /// </summary>
        public static readonly int CLOSE_OPTION_MIN_WIDTH = 150;
        public static readonly String NOTITION = "628000006";

        /// <summary>
        /// -1 is the empty value and 0 is a real action, so default(ACTION_AFTER_CLICK), which is
        /// what an unassigned struct field holds, is ACTION_AFTER_CLICK_CLOSE_MAINWND rather than
        /// ACTION_AFTER_CLICK_NONE.
        /// </summary>
        public enum ACTION_AFTER_CLICK
        {
            ACTION_AFTER_CLICK_NONE = -1,
            ACTION_AFTER_CLICK_CLOSE_MAINWND = 0,
        }

        /// <summary>
        /// As with the click actions, default(FOLD_STATUS) is 0, which is FOLD_STATUS_FOLD, not
        /// FOLD_STATUS_NONE.
        /// </summary>
        public enum FOLD_STATUS
        {
            FOLD_STATUS_NONE = -1,
            FOLD_STATUS_FOLD = 0,
            FOLD_STATUS_UNFOLD = 1,
        }

        /// <summary>
        /// Sequential layout with Pack = 1 places fields in declaration order with no padding, so
        /// inserting, removing or reordering a field, or changing its MarshalAs type, shifts every
        /// later offset the native reader expects.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ITEM_DATA
        {
            /// <summary>
            /// LPWStr marshals the string as a pointer to null-terminated UTF-16 text; the struct
            /// itself holds only the pointer, and a null string becomes a null pointer.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Name;
            /// <summary>
            /// An enum field with no MarshalAs is marshaled as its underlying int, taking four
            /// bytes.
            /// </summary>
            public ConstDefine.TIPS_LEVEL IconBK;
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string IconPath;
            public ConstDefine.TIPS_LEVEL LabelLevel;
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string LabelTxt;
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string LabelRemark;
            /// <summary>
            /// SELECT_STATUS gives 0 to SELECT_STATUS_TRUE, so an unassigned field reads as
            /// selected.
            /// </summary>
            public ConstDefine.SELECT_STATUS SelectStatus;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ITEM_DATA_TXT
        {
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Title;
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Description;
            /// <summary>
            /// I1 marshals the bool as a single byte; without it a bool field in a struct defaults
            /// to the four-byte Win32 BOOL, which would change the size and every later offset.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool Selected;
        }

        /// <summary>
        /// Unlike the other message structs it has no ID, Guid or timestamp header; IsRead leads as
        /// a one-byte flag, followed by four string pointers.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct MessageNewFunc_IPC
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool IsRead;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Key;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Title;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Content;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string BkImage;
        }

        /// <summary>
        /// Holds a single value, 0, which equals REPLY_EVENT_CLICK_ITEM numerically, so the integer
        /// alone does not say which of the two enums it came from.
        /// </summary>
        public enum NEW_FUNC_REPLY_EVENT
        {
            NEW_FUNC_REPLY_EVENT_CLICK = 0,
        }

        /// <summary>
        /// The first 22 fields, from ID through HisButtonName, match PopupStyle1Message and
        /// ProgressMessage_IPC in order and marshaling, so that leading block has the same offsets
        /// in all three; a change to it in one struct leaves the others with a different layout.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct NormalMessage_IPC
        {
            /// <summary>
            /// I4 pins ID to a signed 32-bit int, the same marshaling an int gets without the
            /// attribute.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ID;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Guid;

            /// <summary>
            /// I8 keeps the timestamp a signed 64-bit value; its unit is not stated here, and
            /// TimestampDescription carries a separate text form.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I8)]
            public Int64 Timestamp;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public ConstDefine.TIPS_MODE Mode;

            /// <summary>
            /// U8 makes this an unsigned 64-bit value; it follows Mode, whose two values are
            /// TIPS_MODE_CONCURRENCY and TIPS_MODE_MONOPOLY.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 MonopolyTimeout;

            public ConstDefine.TIPS_LEVEL Level;

            public ConstDefine.TIPS_TYPE Type;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string GuidDes;

            /// <summary>
            /// SHOW_MODE has no empty value, so an unassigned field is SHOW_MODE_CREATE.
            /// </summary>
            public ConstDefine.SHOW_MODE ShowMode;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool AutoClose;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool HideClose;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 CloseDelay;

            /// <summary>
            /// ByValArray with SizeConst = 10 embeds exactly ten pointer-sized slots in the struct,
            /// 80 bytes on a 64-bit process, instead of a pointer to a separate array. The slots
            /// are raw IntPtr values copied as they are, so whatever memory they point to must be
            /// allocated, kept alive and freed by the caller.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

            /// <summary>
            /// The inline array carries no count, so this field tells the reader how many leading
            /// slots of CloseOption are in use; the slots allow at most 10.
            /// </summary>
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
            /// LPStr marshals this name as narrow ANSI text, unlike the wide strings around it, so
            /// characters outside the system code page do not survive the trip unchanged.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string LastButtonName;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string HisButtonName;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ContentTxt;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool ContentShowhtml;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string BottomTxt;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string BtnTxt;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string BtnSubTxt;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Des;

            public ConstDefine.TIPS_LEVEL DesLevel;

            /// <summary>
            /// 1024 inline slots take 8192 bytes on a 64-bit process; together with ItemsTxt the
            /// struct carries two such arrays, over 16 KB of inline storage.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] Items;

            /// <summary>
            /// Counts the leading used slots of Items, up to 1024; ItemsTxtLength does the same for
            /// ItemsTxt.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ItemsLength;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] ItemsTxt;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ItemsTxtLength;

            /// <summary>
            /// An unassigned action field holds 0, which is ACTION_AFTER_CLICK_CLOSE_MAINWND, so
            /// ACTION_AFTER_CLICK_NONE has to be set explicitly for no action.
            /// </summary>
            public ConstDefine.ACTION_AFTER_CLICK ActionBtnMain;

            public ConstDefine.ACTION_AFTER_CLICK ActionBtnSub;

            public ConstDefine.ACTION_AFTER_CLICK ActionItem;

            public ConstDefine.FOLD_STATUS FoldStatus;
        }

        /// <summary>
        /// Shares the 22-field header with NormalMessage_IPC, then carries content and total text,
        /// three button labels, progress, image, hyperlink and checkbox fields, and three drop-list
        /// option arrays.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct PopupStyle1Message
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ID;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Guid;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I8)]
            public Int64 Timestamp;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public ConstDefine.TIPS_MODE Mode;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 MonopolyTimeout;

            public ConstDefine.TIPS_LEVEL Level;

            public ConstDefine.TIPS_TYPE Type;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string GuidDes;

            public ConstDefine.SHOW_MODE ShowMode;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool AutoClose;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool HideClose;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 CloseDelay;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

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

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string LastButtonName;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string HisButtonName;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ContentTitle;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Content;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TotalText;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string FirstBtnText;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string SecondBtnText;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ThirdBtnText;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ProgressDescription;

            /// <summary>
            /// A plain signed 32-bit value; no range is enforced here.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ProgressValue;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ImagePath;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ImageText;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string HyperlinkContent;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string CheckboxText;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool IsChecked;

            /// <summary>
            /// Each of the three drop lists has its own ten inline slots and its own count field,
            /// which counts only its own array.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] DropListOption;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int DropListOptionLength;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] SecondDropListOption;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int SecondDropListOptionLength;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] ThirdDropListOption;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ThirdDropListOptionLength;

            /// <summary>
            /// Same 1024-slot, count-paired layout as ItemsTxt in NormalMessage_IPC, but at a
            /// different offset, since the fields before it differ.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] ItemsTxt;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ItemsTxtLength;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool IsCheckboxListEnabled;

            /// <summary>
            /// Defaults to 0, which is FOLD_STATUS_FOLD, when unassigned.
            /// </summary>
            public ConstDefine.FOLD_STATUS FoldStatus;
        }

        
        /// <summary>
        /// Shares the 22-field header, then adds ContentTxt, a Process value and a single click
        /// action; it has no button or item arrays.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct ProgressMessage_IPC
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ID;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Guid;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I8)]
            public Int64 Timestamp;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string TimestampDescription;

            public ConstDefine.TIPS_MODE Mode;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 MonopolyTimeout;

            public ConstDefine.TIPS_LEVEL Level;

            public ConstDefine.TIPS_TYPE Type;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string GuidDes;

            public ConstDefine.SHOW_MODE ShowMode;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool AutoClose;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool HideClose;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U8)]
            public UInt64 CloseDelay;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 10)]
            public IntPtr[] CloseOption;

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

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string LastButtonName;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            public string HisButtonName;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ContentTxt;

            /// <summary>
            /// U4 marshals Process as an unsigned 32-bit value, so it cannot be negative; its upper
            /// range is not checked here.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
            public uint Process;

            public ConstDefine.ACTION_AFTER_CLICK ActionItem;
        }

        /// <summary>
        /// Values run without gaps from 0 to 11 and cross the boundary as ints, so renumbering or
        /// inserting a member changes what the other side decodes.
        /// </summary>
        public enum REPLY_EVENT
        {
            REPLY_EVENT_CLICK_ITEM = 0,
            REPLY_EVENT_CLICK_MAIN_BTN = 1,
            REPLY_EVENT_CLICK_SUB_BTN = 2,

            REPLY_EVENT_CLICK_CLOSE_BTN = 3,
            REPLY_EVENT_CLICK_FOLD_BTN = 4,
            REPLY_EVENT_CLICK_CONTENT_LINK = 5,
            REPLY_EVENT_TIPS_CREATE = 6,
            REPLY_EVENT_TIPS_SHOW = 7,
            REPLY_EVENT_TIPS_CLOSE = 8,
            REPLY_EVENT_CLICK_POPUP_BTN = 9,
            REPLY_EVENT_CLICK_DROPLIST_BTN = 10,
            REPLY_EVENT_CLICK_CHECKBOX = 11,
        }

        /// <summary>
        /// SELECT_STATUS_TRUE is 0 and SELECT_STATUS_FALSE is 1, the reverse of reading 1 as true.
        /// </summary>
        public enum SELECT_STATUS
        {
            SELECT_STATUS_NONE = -1,
            SELECT_STATUS_TRUE = 0,
            SELECT_STATUS_FALSE = 1,
        }

        public enum SHOW_MODE
        {
            SHOW_MODE_CREATE = 0,
            SHOW_MODE_UPDATE = 1,
            SHOW_MODE_CREATE_AND_UPDATE = 2,
        }

        /// <summary>
        /// Used for the Level fields and for IconBK, LabelLevel and DesLevel; -1 is the empty
        /// value, so default(TIPS_LEVEL) is TIPS_LEVEL_NORMAL.
        /// </summary>
        public enum TIPS_LEVEL
        {
            TIPS_LEVEL_NONE = -1,
            TIPS_LEVEL_NORMAL = 0,
            TIPS_LEVEL_PIN_ON_TOP = 1,
        }

        /// <summary>
        /// Two values and no empty one, so default(TIPS_MODE) is TIPS_MODE_CONCURRENCY.
        /// </summary>
        public enum TIPS_MODE
        {
            TIPS_MODE_CONCURRENCY = 0,
            TIPS_MODE_MONOPOLY = 1,
        }

        /// <summary>
        /// Values run without gaps from -1 to 14; the struct Type fields marshal them as ints, so
        /// the numbers, not the names, are what the other side sees.
        /// </summary>
        public enum TIPS_TYPE
        {
            TIPS_TYPE_NONE = -1,
            TIPS_TYPE_NORMAL = 0,
            TIPS_TYPE_POWER = 1,
            TIPS_TYPE_PROCESS = 2,
            TIPS_TYPE_DEFAULT = 3,
            TIPS_TYPE_DOCUMENT = 4,
            TIPS_TYPE_CLIPBOARD = 5,
            TIPS_TYPE_HICAST = 6,
            TIPS_TYPE_PHONE = 7,
            TIPS_TYPE_NEW_FUNC = 8,
            TIPS_TYPE_POPUP_WND_TYPE_COMMON = 9,
            TIPS_TYPE_POPUP_WND_TYPE_PICTURE = 10,
            TIPS_TYPE_POPUP_WND_TYPE_DROPLIST = 11,
            TIPS_TYPE_POPUP_WND_TYPE_LIST = 12,
            TIPS_TYPE_POPUP_WND_TYPE_PROCESS = 13,
            TIPS_TYPE_POPUP_WND_TYPE_CHAT = 14,
        }

        /// <summary>
        /// Begins with the same ID, Guid, Timestamp and TimestampDescription fields as the message
        /// structs, then names the update kind and a GuidDes string.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct TipsCloseUpdate_IPC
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

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string GuidDes;
        }

        /// <summary>
        /// Has no -1 value, so default(TipsType) is ADD.
        /// </summary>
        public enum TipsType
        {
            ADD = 0,
            REMOVE = 1,
            UPDATE = 2,
        }

        /// <summary>
        /// Three 1024-slot pointer arrays with their counts plus one pointer: with Pack = 1 that is
        /// 3 × 8192 + 3 × 4 + 8 = 24596 bytes on a 64-bit process and 3 × 4096 + 12 + 4 = 12304
        /// bytes on a 32-bit one.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(
            System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct UISyncMessage_IPC
        {

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] NormalItems;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int NormalItemsLength;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] PopupItems;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int PopupItemsLength;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1024)]
            public IntPtr[] ProgressItems;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int ProgressItemsLength;

            /// <summary>
            /// A single pointer rather than an array, so it has no count field.
            /// </summary>
            public IntPtr PowerItem;
        };

        /// <summary>
        /// -1 is the empty value and 0 through 6 run without gaps, so default(UPDATE_TYPE) is
        /// UPDATE_TYPE_POWER_CHARTER.
        /// </summary>
        public enum UPDATE_TYPE
        {
            UPDATE_TYPE_NONE = -1,
            UPDATE_TYPE_POWER_CHARTER = 0,
            UPDATE_TYPE_TIPS_CLOSE = 1,
            UPDATE_TYPE_ACCOUNT_STATUS = 2,
            UPDATE_TYPE_PHONE_STATUS = 3,
            UPDATE_TYPE_CLIPBOARD = 4,
            UPDATE_TYPE_DOCUMENT = 5,
            UPDATE_TYPE_TOOLS = 6,
        }

        /// <summary>
        /// Enabled is a four-byte integer, not a one-byte bool like the flags in the other structs,
        /// so it adds four bytes to this layout.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct UpdateButtonInfo
        {
            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string Guid;

            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string ButtonName;

            [System.Runtime.InteropServices.MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.I4)]
            public int Enabled;
        }
    }
}
