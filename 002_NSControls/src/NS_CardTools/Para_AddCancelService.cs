/*
 * Plain data carriers for ability and device-type records, with string fields marked for
 * fixed-size, in-place marshaling so each struct has a native-compatible layout.
 * Para_AddCancelService groups four arrays of these records, and each array has its own count
 * field beside it. ST_HagAbilities nests an array of ST_FavorFaForm entries and carries iFavaorLen
 * beside it. None of these types contains code that keeps a count equal to its array's length, so
 * whoever fills them must set both.
 */
using System.Runtime.InteropServices;

namespace NS_CardTools
{
    public class Para_AddCancelService
    {
        /// <summary>
        /// The array and devCnt are set separately; code that reads them decides which one to trust
        /// when they differ.
        /// </summary>
        public ST_SyncDeviceTypes[] devList;
        public int devCnt;

        public ST_HagAbilities[] hagList;
        public int hagCnt;

        public ST_NativeAbilities[] nativeList;
        public int nativeCnt;

        public ST_TmpAbilities[] tmpList;
        public int tmpCnt;
    }
    public struct ST_FavorFaForm{
        /// <summary>
        /// ByValTStr stores the string inline in a buffer of SizeConst characters that includes the
        /// terminator, so szOperator holds at most 31 characters and longer values are cut off when
        /// marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szOperator;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szDimension;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCardInstId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szPosition;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szTime;
    };
    /// <summary>
    /// HagAbilities_FavaForm设备属性集合
    /// </summary>
    public struct ST_HagAbilities
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szAbilityId;
        public int iOperator;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szSpec;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szCoordinate;
        /// <summary>
        /// This is the only array field in these structs without a MarshalAs attribute; iFavaorLen
        /// is its companion count.
        /// </summary>
        public ST_FavorFaForm[] stFavorFaForm;
        public int iFavaorLen;
        public int iSubType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szTaskID;
    };
    /// <summary>
    /// 本地能力数据结构
    /// </summary>
    public struct ST_NativeAbilities
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szAbilityId;
        public int iOperator;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szSpec;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szCoordinate;
        public int iSubType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szTaskID;
    };
    /// <summary>
    /// 同步设备类型属性集合
    /// </summary>
    public struct ST_SyncDeviceTypes
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szdeviceType;//批注同步设备类型
    }
    /// <summary>
    /// 临时能力数据结构
    /// </summary>
    public struct ST_TmpAbilities
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szAbilityId;
        public int iOperator;
        public int iSubType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szTaskID;
        public int isSmtCustomService;
    };
}
