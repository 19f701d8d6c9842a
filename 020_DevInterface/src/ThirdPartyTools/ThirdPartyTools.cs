/*
 * Holds helpers for three jobs. EnumTool reads DescriptionAttribute text from enum members,
 * falling back to member names in most methods and parsing descriptions as binary numbers in
 * GetEnumDescription_Bit. StringTool turns text into a hex string of its UTF-16 little-endian
 * bytes and back. INI_Tool wraps the kernel32 private-profile functions around one file path and
 * holds no open handle, so each read or write goes straight to the file. The Unicode read/write
 * methods use StringTool, so text is stored as hex and read back as the original string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ThirdPartyTools
{
    //Class-- EnumTool
    public static class EnumTool
    {
        /// <summary>
        /// Parses a binary string after upper-casing it and deleting every 'B'; for example "b101"
        /// becomes "101" and returns 5. Null or empty gives 0, and any character other than 0/1
        /// makes Convert.ToInt32 throw.
        /// </summary>
        public static int BitToInt(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                input = "0";
            }
            input = input.ToUpper();
            if (input.Contains("B"))
            {
                input = input.Replace("B", "");
            }
            return Convert.ToInt32(input, 2);
        }

        public static string GetEnumDescription(Enum value)
        {
            // Looks up the field named by the value; a value with no matching member name (such as
            // a combined flags value) has no field to read attributes from.
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attribute = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attribute.Length > 0)
            {
                return attribute[0].Description;
            }
            return value.ToString();
        }

        /// <summary>
        /// ReturnType is used only for its runtime type: pass any int to get the description parsed
        /// by BitToInt, any bool to get true only when it parses to exactly 1 ("10" gives 2, so
        /// false), or anything else to get the raw description or "".
        /// </summary>
        public static object GetEnumDescription_Bit(Enum value, object ReturnType)
        {
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attribute = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (ReturnType is int) //int type
            {
                int myret = 0;
                if (attribute.Length > 0)
                {
                    myret = BitToInt(attribute[0].Description);
                }
                return myret;
            }
            else if (ReturnType is bool) //bool type
            {
                bool myret = false;
                if (attribute.Length > 0)
                {
                    myret = (BitToInt(attribute[0].Description) == 1) ? true : false;
                }
                return myret;
            }
            else //default return string
            {
                if (attribute.Length > 0)
                {
                    return attribute[0].Description;
                }
                return "";
            }
        }

        //T must be of type System.Enum
        public static IEnumerable<T> EnumToList<T>()
        {
            // T cannot be constrained to an enum here, so the base type is checked at run time;
            // Cast<int> then requires an int underlying type.
            Type enumType = typeof(T);

            // Can't use generic type constraints on value types,
            // so have to do check like this
            if (enumType.BaseType != typeof(System.Enum))
                throw new ArgumentException("T must be of type System.Enum");

            Array enumValArray = Enum.GetValues(enumType);

            List<T> enumValList = new List<T>(enumValArray.Length);
            // Converts each value to its invariant-culture number and parses it back into T,
            // giving the values in the order Enum.GetValues returns them (sorted by value).
            enumValList.AddRange(from int val in enumValArray.Cast<int>() select (T)Enum.Parse(enumType, val.ToString(CultureInfo.InvariantCulture)));

            return enumValList;
        }

        /// <summary>
        /// inIndex is a position in the sorted value list, not the enum value; for members A=5 and
        /// B=10, index 1 gives B. An index past the end throws from the list indexer.
        /// </summary>
        public static string GetEnumDescription<T>(int inIndex)
        {
            Type enumType = typeof(T);
            if (enumType.BaseType != typeof(System.Enum))
                throw new ArgumentException("T must be of type System.Enum");
            Array enumValArray = Enum.GetValues(enumType);

            List<T> enumValList = new List<T>(enumValArray.Length);
            enumValList.AddRange(from int val in enumValArray.Cast<int>() select (T)Enum.Parse(enumType, val.ToString(CultureInfo.InvariantCulture)));

            T value = enumValList[inIndex];
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attribute = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attribute.Length > 0)
            {
                return attribute[0].Description;
            }
            return value.ToString();
        }

        /// <summary>
        /// Only members that carry a DescriptionAttribute add text, so the result can be shorter
        /// than the member list; members without one are skipped rather than replaced by their
        /// names.
        /// </summary>
        public static IEnumerable<string> GetDescriptions(Type type)
        {
            List<string> descriptions = new List<string>();
            //獲得所有欄位名稱 
            var fields = Enum.GetNames(type);
            foreach (var field in fields)
            {
                System.Reflection.FieldInfo fd = type.GetField(field);
                //使用反射獲得特性 
                object[] objs = fd.GetCustomAttributes(typeof(DescriptionAttribute), true);
                foreach (DescriptionAttribute attr in objs)
                {
                    descriptions.Add(attr.Description);
                }
            }
            return descriptions;
        }

        /// <summary>
        /// Returns every DescriptionAttribute on the member named by value, or an empty list if it
        /// has none.
        /// </summary>
        public static IEnumerable<string> GetDescriptions(Enum value)
        {
            var descriptions = new List<string>();
            var type = value.GetType();
            var name = Enum.GetName(type, value);

            var fd = type.GetField(name);
            //使用反射獲得特性 
            var attributes = fd.GetCustomAttributes(typeof(DescriptionAttribute), true);
            foreach (DescriptionAttribute attr in attributes)
            {
                descriptions.Add(attr.Description);
            }
            return descriptions;
        }

        /// <summary>
        /// Unlike GetDescriptions(Type), this adds the member name when there is no description, so
        /// the list always has one entry per value.
        /// </summary>
        public static List<string> GetDescriptions<T>()
        {
            Type enumType = typeof(T);
            // Can't use generic type constraints on value types,
            // so have to do check like this
            if (enumType.BaseType != typeof(System.Enum))
                throw new ArgumentException("T must be of type System.Enum");
            Array enumValArray = Enum.GetValues(enumType);

            List<T> enumValList = new List<T>(enumValArray.Length);
            enumValList.AddRange(from val in enumValArray.Cast<object>() select (T)Enum.Parse(enumType, val.ToString()));
            List<string> descriptions = new List<string>();
            foreach (T value in enumValList)
            {
                System.Reflection.FieldInfo fd = value.GetType().GetField(value.ToString());
                DescriptionAttribute[] attribute = (DescriptionAttribute[])fd.GetCustomAttributes(typeof(DescriptionAttribute), false);
                descriptions.Add(attribute.Length > 0 ? attribute[0].Description : value.ToString());
            }
            return descriptions;
        }
    }
    //Class-- StringTool
    public static class StringTool
    {
        /// <summary>
        /// Each UTF-16 little-endian byte becomes two hex digits; "A" gives "4100".
        /// </summary>
        public static string Str_To_Unicode(string inStr)
        {
            Byte[] _Encodebytes = System.Text.Encoding.Unicode.GetBytes(inStr);
            string myStr = string.Empty;

            for (int i = 0; i < _Encodebytes.Length; i++)
            {
                myStr += _Encodebytes[i].ToString("X2");
            }
            return myStr;
        }

        /// <summary>
        /// Reverses Str_To_Unicode: each pair of hex digits becomes one byte, so "4100" gives "A";
        /// an odd trailing character is ignored by the integer division.
        /// </summary>
        public static string Unicode_To_Str(string inStr)
        {
            string RetStr = string.Empty;

            int x = 0;
            byte[] iByte = new byte[inStr.Length / 2];

            for (int i = 0; i < inStr.Length / 2; i++)
            {
                iByte[i] = byte.Parse(inStr.Substring(x, 2), System.Globalization.NumberStyles.HexNumber);
                x += 2;
            }

            RetStr = System.Text.Encoding.Unicode.GetString(iByte);

            return RetStr;
        }
    }
    //Class-- INI_Tool
    public class INI_Tool
    {
        private string _FilePath = string.Empty;
        /// <summary>
        /// Character capacity for single-value reads; longer values come back cut to fit.
        /// </summary>
        private int iSize = 1024;
        /// <summary>
        /// Starting capacity in characters for section reads; IniReadAllContains doubles it when a
        /// section does not fit, and the larger value is kept for later calls.
        /// </summary>
        private int inCapacity = 4096;
        private bool bDisposed;

        /// <summary>
        /// Sections and section-name lists contain embedded null separators, which is why those
        /// reads use a raw pointer or a char[] instead of a StringBuilder.
        /// </summary>
        private class NativeMethods
        {
            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileSection(string section, nint keyValue
                , int size, string filePath);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileString(
                string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileString(
                string section, string key, string def, [MarshalAs(UnmanagedType.LPArray)] byte[] retVal, int size, string filePath);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            public static extern int GetPrivateProfileString(
                string section, string key, string defaultValue, [In, Out] char[] value, int size, string filePath);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            public static extern int WritePrivateProfileString(
                string section, string key, string val, string filePath);

            [DllImport("kernel32", CharSet = CharSet.Unicode)]
            public static extern uint WritePrivateProfileSection(
                string section, string lpString, string filePath);

        }


        #region [function]
        //get InputData Path + Intialize
        public INI_Tool(string path)
        {
            _FilePath = path;
        }
        /// <summary>
        /// Checks only that the file exists at the current path; the Win32 read calls do not need
        /// it to exist and return the default values instead.
        /// </summary>
        public bool IniFiles_exist()
        {
            FileInfo myINIFile = new FileInfo(_FilePath);
            if (myINIFile.Exists == false)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        //~function
        ~INI_Tool()
        {
            // The finalizer only reaches the flag-setting Dispose; the class holds no unmanaged
            // resource between calls.
            Dispose(false);
        }
        /// <summary>
        /// [*.ini]的路径
        /// </summary>
        public string FilePath
        {
            get
            {
                // Reports a null path as empty so callers never see null.
                if (_FilePath == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _FilePath;
                }
            }
            set
            {
                if (_FilePath != value)
                {
                    _FilePath = value;
                }
            }
        }


        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 读取Ini文件
        /// </summary>
        /// <param name="Section">节点名称[如[TypeName]]</param>
        /// <param name="Key">键</param>
        /// <returns>如果未找到指定的键，则返回默认值DefaultValue,否则返回字符串</returns>
        public string IniReadValue(string Section, string Key, string DefaultValue)
        {
            //每次从ini中读取多少字节
            System.Text.StringBuilder sb = new System.Text.StringBuilder(iSize);

            //在ini文件中读取
            NativeMethods.GetPrivateProfileString(Section, Key, "", sb, iSize, _FilePath);

            // The API is given "" as its own default, so an empty buffer means the key is missing
            // or has an empty value, and both cases return DefaultValue.
            if (sb.Length <= 0)
            {
                return DefaultValue;
            }
            else
            {
                return sb.ToString();
            }
        }

        /// <summary>
        /// Pairs with IniWriteValue_Unicode: the stored text is the hex form of the UTF-16 bytes
        /// and is decoded back here.
        /// </summary>
        public string IniReadValue_Unicode(string Section, string Key, string DefaultValue)
        {
            //每次从ini中读取多少字节
            System.Text.StringBuilder sb = new System.Text.StringBuilder(iSize);

            //在ini文件中读取
            NativeMethods.GetPrivateProfileString(Section, Key, "", sb, iSize, _FilePath);

            if (sb.Length <= 0)
            {
                return DefaultValue;
            }
            else
            {
                return StringTool.Unicode_To_Str(sb.ToString());
            }
        }

        /// <summary>
        /// Passing null section and key makes the API return all section names, null-separated. A
        /// return of bufferSize-2 means the list was cut, so the buffer doubles (1024, 2048, ...)
        /// and the read repeats until the list fits or nothing is returned.
        /// </summary>
        public void ReadAllSections(ref StringCollection SectionList)
        {
            int bufferSize = 1024;
            for (; ; )
            {
                char[] buffer = new char[bufferSize];
                int len = NativeMethods.GetPrivateProfileString(null, null, "", buffer, bufferSize, _FilePath);
                if (len == 0)
                {
                    break;
                }
                else if (len < bufferSize - 2)
                {
                    // Empty entries from the trailing null terminators are dropped, so only real
                    // section names are added to the caller's collection.
                    string sections = new string(buffer, 0, len);
                    string[] sectionArr = sections.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    SectionList.AddRange(sectionArr);
                    break;
                }
                bufferSize *= 2;
            }
        }

        /// <summary>
        /// Returns null for a missing or empty section. Entries whose key part contains '#' are
        /// left out, and each remaining entry gives the text before its first '='.
        /// </summary>
        public List<string> IniReadAllKeys(string section)
        {
            List<string> keylist = new List<string>();
            List<string> ContainsList = IniReadAllContains(section);

            if (ContainsList == null)
            {
                return null;
            }

            string[] ContainsList_Output = ContainsList.ToArray();
            keylist.AddRange(ContainsList_Output
                    .Where(s => s.Split('=')[0].IndexOf("#") == -1)
                    .Select(x => x.Split('=')[0])
                    .ToArray());
            return keylist;
        }

        /// <summary>
        /// Uses the same '#' filter as IniReadAllKeys, so keys and values stay aligned by position;
        /// each value is the text between the first and second '='.
        /// </summary>
        public List<string> IniReadAllValues(string section)
        {
            List<string> Valueslist = new List<string>();
            List<string> AllContains = IniReadAllContains(section);
            if (AllContains == null)
            {
                return null;
            }
            string[] ContainsList = AllContains.ToArray();

            Valueslist.AddRange(ContainsList
                .Where(s => s.Split('=')[0].IndexOf("#") == -1)
                .Select(x => x.Split('=')[1])
                .ToArray());
            return Valueslist;
        }

        /// <summary>
        /// Reads the whole section as null-separated key=value entries. A return of capacity-2
        /// means truncation, so the buffer is freed, doubled and the read retried. A return of 0
        /// yields null.
        /// </summary>
        public List<string> IniReadAllContains(string section)
        {
            while (true)
            {
                // Capacity is counted in characters and the Unicode API writes two bytes per
                // character, so twice as many bytes are allocated.
                IntPtr pRetChar = Marshal.AllocCoTaskMem(inCapacity * 2);
                int iReturnBytes = NativeMethods.GetPrivateProfileSection(section, pRetChar, inCapacity, _FilePath);
                if (iReturnBytes == 0)
                {
                    Marshal.FreeCoTaskMem(pRetChar);
                    return null;
                }
                else if (iReturnBytes >= (inCapacity - 2))
                {
                    Marshal.FreeCoTaskMem(pRetChar);
                    inCapacity *= 2;
                }
                else
                {
                    // Length iReturnBytes-1 drops the final null before splitting, so only a
                    // trailing empty string from the end is avoided; the buffer is freed before
                    // returning.
                    string ansResult = Marshal.PtrToStringAuto(pRetChar, iReturnBytes - 1);
                    Marshal.FreeCoTaskMem(pRetChar);
                    return ansResult.Split('\0').ToList(); ;
                }
            }
        }

        /// <summary>
        /// 读取布尔类型数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="bDefault"></param>
        /// <returns></returns>
        public bool IniReadBool(string section, string key, bool bDefault)
        {
            //每次从ini中读取多少字节
            System.Text.StringBuilder sb = new System.Text.StringBuilder(iSize);

            //在ini文件中读取
            NativeMethods.GetPrivateProfileString(section, key, "", sb, iSize, _FilePath);
            // The pattern also matches an empty string, so a missing key reaches the default
            // branch here; a digit string is read as a number and any non-zero value gives true
            // ("0" false, "2" true).
            if (Regex.IsMatch(sb.ToString(), @"^[0-9]*$")) //要尝试转的是数值
            {
                if (sb.Length <= 0)
                {
                    //如果指定的键为空，则返回默认值
                    return bDefault;
                }
                else
                {
                    return Convert.ToBoolean(Convert.ToUInt16(sb.ToString()));
                }
            }
            else //要尝试转的是字符串
            {
                if (sb.Length <= 0)
                {
                    return bDefault;
                }
                else
                {
                    // Non-numeric text must be "True" or "False" (any case) for Convert.ToBoolean;
                    // other text throws.
                    return Convert.ToBoolean(sb.ToString());
                }
            }
        }
        /// <summary>
        /// 读取浮点类型数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public double IniReadDouble(string section, string key, double defValue)
        {
            //每次从ini中读取多少字节
            System.Text.StringBuilder sb = new System.Text.StringBuilder(iSize);

            //在ini文件中读取
            NativeMethods.GetPrivateProfileString(section, key, "", sb, iSize, _FilePath);
            if (sb.Length <= 0)
            {
                //如果指定的键为空，则返回默认值
                return defValue;
            }
            else
            {
                return Convert.ToDouble(sb.ToString());
            }
        }
        /// <summary>
        /// 读取整型数
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public int IniReadInt(string section, string key, int defValue)
        {
            //每次从ini中读取多少字节
            System.Text.StringBuilder sb = new System.Text.StringBuilder(iSize);

            //在ini文件中读取
            NativeMethods.GetPrivateProfileString(section, key, "", sb, iSize, _FilePath);
            if (sb.Length <= 0)
            {
                //如果指定的键为空，则返回默认值
                return defValue;
            }
            else
            {
                // A missing or empty key gives defValue; text that is not an Int32 throws.
                return Convert.ToInt32(sb.ToString());
            }
        }

        /// <summary>
        /// 写入INI 程式区段,包含多个Key
        /// </summary>
        /// <param name="IN_Section"></param>
        /// <param name="IN_Value"></param>
        public void IniWriteAllSector(string IN_Section, StringBuilder IN_Value)
        {
            // The API reads the text as key=value entries separated by null characters and
            // replaces the section's contents with them.
            NativeMethods.WritePrivateProfileSection(IN_Section, IN_Value.ToString(), _FilePath);
        }
        /// <summary>
        /// 写入Ini文件
        /// </summary>
        /// <param name="IN_Section">节点名称[如[TypeName]]</param>
        /// <param name="IN_Key">键</param>
        /// <param name="IN_Value">值</param>
        /// <returns></returns>
        public void IniWriteValue(string IN_Section, string IN_Key, string IN_Value)
        {
            NativeMethods.WritePrivateProfileString(IN_Section, IN_Key, IN_Value, _FilePath);
        }

        /// <summary>
        /// Stores the value as the hex of its UTF-16 bytes, so it must be read back with
        /// IniReadValue_Unicode to get the original text.
        /// </summary>
        public void IniWriteValue_Unicode(string IN_Section, string IN_Key, string IN_Value)
        {
            NativeMethods.WritePrivateProfileString(IN_Section
                         , IN_Key, StringTool.Str_To_Unicode(IN_Value), _FilePath);
        }

        /// <summary>
        /// 清除某个Section
        /// </summary>
        /// <param name="section"></param>
        public void ClearSector(string section)
        {
            // Passes null in place of the section's key=value block.
            NativeMethods.WritePrivateProfileSection(section, null, _FilePath);
        }
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="IsDisposing"></param>
        protected virtual void Dispose(bool IsDisposing)
        {
            // Only records that disposal happened; there is nothing else to release, and a second
            // call does nothing.
            if (!bDisposed)
            {
                bDisposed = true;
            }
        }

        #endregion
    }
}
