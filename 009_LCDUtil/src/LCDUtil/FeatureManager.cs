/*
 * Loads a per-device feature configuration from an XML resource embedded in this assembly, keeps
 * it in static fields, and answers feature and color-setting queries from it. InitDeviceInfo runs
 * once under lockObj: it seeds featureDict with seven feature entries, fills parseXmlDict with
 * handlers keyed by element name, finds the device element matching BasicApi.DeviceType and hands
 * each child element to its handler, which sets support flags and parses that feature's extra
 * data. Most public IsSupport and Get accessors trigger this load lazily, SetFeatureInfo forwards
 * the result to the native layer, and Reset clears the guards so the next accessor parses again.
 * User-designed color modes are read from the registry, validated, renumbered to a 1-based
 * SerialNum sequence written back through ConfigApi, and capped at maxUsrDesignCount. An ICC
 * update flag is lazily read from, and written to, a standalone XML file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using LCDUtil.CSharpAdapter;
using Microsoft.Win32;
using LCDUtil;

namespace LCDUtil
{
    public class FeatureManager
    {
        /// <summary>
        /// Cdecl imports from the native library. SetFeatureInfo calls SetFrameWorkType,
        /// SetFeatureSupport, SetMultiUser and SetDisplayerCheck, passing each boolean flag as
        /// SupportType.SUPPORT_TRUE or SUPPORT_FALSE.
        /// </summary>
        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern CSharpAdapter.ResultT SetFrameWorkType(FrameWorkType type);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern CSharpAdapter.ResultT SetFeatureSupport(FeatureType feature, SupportType type);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern CSharpAdapter.ResultT SetMultiUser(FeatureType feature, SupportType type);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern CSharpAdapter.ResultT SetDisplayerCheck(FeatureType feature, SupportType type);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern CSharpAdapter.ResultT SetFirstUseState(FeatureType feature, SupportType type);

        [DllImport("OneControlApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern SupportType IsFirstUse(FeatureType feature);

        /// <summary>
        /// Manifest resource name that InitDeviceInfo loads. It must match the embedded resource
        /// name exactly; otherwise nothing is parsed and every feature keeps its initial flags.
        /// </summary>
        static string deviceXml = "LCDUtil.FeatureManager.config.devices.xml";
        /// <summary>
        /// XML file holding the isIccFileUpdated element. InitIccUpdateFlag reads it lazily and
        /// UpdateIccFlag rewrites it.
        /// </summary>
        static string iccUpdateXml = @"C:\ProgramData\Comms\RenveDex\IccFileUpdate.xml";
        /// <summary>
        /// Set once InitDeviceInfo has run, even when loading failed, so a broken configuration is
        /// not reparsed on every query. Only Reset clears it.
        /// </summary>
        static bool isInitDeviceInfo = false;
        /// <summary>
        /// One-shot guard for reading the ICC flag file, cleared by Reset.
        /// </summary>
        static bool isIccUpdateFlagInit = false;
        /// <summary>
        /// Default ICC destination folder, replaced by the iccDestPath element of deviceCollection
        /// when that element is present.
        /// </summary>
        static string iccDestPath = @"C:\Windows\System32\spool\drivers\color\";
        /// <summary>
        /// Cached isIccFileUpdated value. It stays at its initial 0 when the file is missing or the
        /// element is absent or malformed.
        /// </summary>
        static int iccFileUpdatedFalg = 0;
        /// <summary>
        /// Raised when an eye-protect item without a vendor attribute carries PSR2="true". Nothing
        /// in this class sets it back to false, Reset included.
        /// </summary>
        public static bool isSetPSR = false;
        /// <summary>
        /// One EyeProtectInfo is appended for each protectEye element parsed. Reset empties it.
        /// </summary>
        static List<EyeProtectInfo> eyeProtectList = new List<EyeProtectInfo>();
        /// <summary>
        /// Trimmed goldenData attribute of the whitePoint element, filled only when that feature is
        /// supported.
        /// </summary>
        static string whitePointGoldenData = "";
        static ColorFieldInfo colorFieldInfo = new ColorFieldInfo();
        /// <summary>
        /// User-designed color modes loaded from the registry and kept sorted by SerialNum.
        /// GetUsrDesignModeList loads it only while it is empty.
        /// </summary>
        static List<UsrDesignInfoAll> usrDesignModeList = new List<UsrDesignInfoAll>();
        /// <summary>
        /// Upper bound on modes kept by the registry load. With seven valid entries, only the five
        /// with the lowest serial numbers are copied.
        /// </summary>
        static readonly int maxUsrDesignCount = 5;
        static NatureColorInfo naturalColorInfo = new NatureColorInfo();

        /// <summary>
        /// Maps an element name under the device node to the handler that parses it. Child elements
        /// whose names have no entry are skipped.
        /// </summary>
        private delegate void ParseXmlNode(XmlNode node);
        static Dictionary<string, ParseXmlNode> parseXmlDict = new Dictionary<string, ParseXmlNode>();
        static bool isParseXmlDircInit = false;
        /// <summary>
        /// Stays FRAMEWORK_TYPE_OLD unless the matched device element has
        /// framework="FRAMEWORK_NEW".
        /// </summary>
        static FrameWorkType frameWorkType = FrameWorkType.FRAMEWORK_TYPE_OLD;
        /// <summary>
        /// Support flags per feature. IsSupportFeature and the other flag queries answer false for
        /// any type missing from this dictionary.
        /// </summary>
        static Dictionary<FeatureType, FeatureSupportInfo> featureDict = new Dictionary<FeatureType, FeatureSupportInfo>();
        /// <summary>
        /// First three characters of the vendor string, cached after the first successful read.
        /// </summary>
        static string currentVendor = "";
        /// <summary>
        /// Fallback vendor key, used when no item or algoInfo element matches the current vendor.
        /// </summary>
        static string defaultVendor = "DEF";
        /// <summary>
        /// Subkey, relative to the boot key chosen by GetRegistryBootKey. Each child subkey holds
        /// one user-designed mode and is named by the mode's id.
        /// </summary>
        static string regPath = @"SOFTWARE\Galvorio\LCDEnhancement\ColorField\UserDesign";
        /// <summary>
        /// Accepted ranges for a registry mode, bounds included: x in [0.292, 0.345], y in [0.309,
        /// 0.359] and gamma in [1.8, 2.6]. IsUsrRegValueValid applies them.
        /// </summary>
        static readonly double whiteXUpLimit = 0.345;
        static readonly double whiteXDowLimit = 0.292;
        static readonly double whiteYUpLimit = 0.359;
        static readonly double whiteYDowLimit = 0.309;
        static readonly double gammaUpLimit = 2.6;
        static readonly double gammaDowLimit = 1.8;
        /// <summary>
        /// Serial number marking an entry whose position must be reassigned. It is also the default
        /// when the SerialNum value is absent.
        /// </summary>
        static readonly double markSerialNum = -1;
        /// <summary>
        /// Guards the one-time device load in InitDeviceInfo.
        /// </summary>
        static object lockObj = new object();

        /// <summary>
        /// Registers one handler per known element name. Clear comes first because Dictionary.Add
        /// throws on a duplicate key. The ready flag is set even after an exception, so a partial
        /// table is not rebuilt until Reset.
        /// </summary>
        private static void InitParseXmlDictImpl()
        {
            try
            {
                parseXmlDict.Clear();
                parseXmlDict.Add("protectEye", ParseEyeProtectInfo);
                parseXmlDict.Add("whitePoint", ParseWhitePointInfo);
                parseXmlDict.Add("colorField", ParseColorFieldInfo);
                parseXmlDict.Add("dpInOut", ParseDpInOutInfo);
                parseXmlDict.Add("naturalColor", ParseNaturalColorInfo);
                parseXmlDict.Add("colorTemperature", ParseColorTemperature);
                parseXmlDict.Add("esd", ParseEsdInfo);
            }
            catch(Exception e)
            {
                Logger.LoggerError("InitParseXmlDictImpl Exception:" + e.Message);
            }
            isParseXmlDircInit = true;
        }

        /// <summary>
        /// Loads the device XML first, so the flags sent reflect it rather than the empty defaults.
        /// It then sends the framework type, followed by the support, multi-user and display-check
        /// flags of each featureDict entry.
        /// </summary>
        public static void SetFeatureInfo()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }

            FeatureManager.SetFrameWorkType(frameWorkType);

            foreach (var item in featureDict)
            {
                FeatureManager.SetFeatureSupport(item.Key, item.Value.isSupport ? SupportType.SUPPORT_TRUE : SupportType.SUPPORT_FALSE);
                FeatureManager.SetMultiUser(item.Key, item.Value.isMultiUser ? SupportType.SUPPORT_TRUE : SupportType.SUPPORT_FALSE);
                FeatureManager.SetDisplayerCheck(item.Key, item.Value.isCheckDisplayerChange ? SupportType.SUPPORT_TRUE : SupportType.SUPPORT_FALSE);
            }
            Logger.LoggerInfo("SetFeatureInfo!");
        }

        /// <summary>
        /// Builds the handler table only once. Reset clears isParseXmlDircInit, so the next load
        /// rebuilds the table.
        /// </summary>
        private static void InitParseXmlDict()
        {
            if (isParseXmlDircInit)
            {
                return;
            }
            
            InitParseXmlDictImpl();
        }

        /// <summary>
        /// Creates the seven feature entries that the XML handlers update. Only the temperature
        /// entry uses the three-argument constructor; the others start from the parameterless one.
        /// Clear precedes the Adds because adding the same key twice would throw.
        /// </summary>
        private static void InitFeatureDict()
        {
            try
            {
                featureDict.Clear();
                featureDict.Add(FeatureType.FEATURE_TYPE_WHITEPOINT, new FeatureSupportInfo());
                featureDict.Add(FeatureType.FEATURE_TYPE_EYE_PROTECT, new FeatureSupportInfo());
                featureDict.Add(FeatureType.FEATURE_TYPE_TEMPERATURE, new FeatureSupportInfo(true, false, false));
                featureDict.Add(FeatureType.FEATURE_TYPE_COLOR_FIELD, new FeatureSupportInfo());
                featureDict.Add(FeatureType.FEATURE_TYPE_NATURAL_COLOR, new FeatureSupportInfo());
                featureDict.Add(FeatureType.FEATURE_TYPE_DP_IN_OUT, new FeatureSupportInfo());
                featureDict.Add(FeatureType.FEATURE_TYPE_ESD, new FeatureSupportInfo());
            }
            catch (Exception ex)
            {
                Logger.LoggerError("featureDict Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Clears the load guards, featureDict, the handler table and the eye-protect list, so the
        /// next lazy accessor reparses the device XML. Until then, IsSupportFeature, IsMultiUser
        /// and IsCheckDisplayerChange answer false, since they do not load anything themselves. The
        /// color-field, natural-color, white-point, vendor and user-design fields keep their
        /// contents.
        /// </summary>
        public static void Reset()
        {
            isIccUpdateFlagInit = false;
            isInitDeviceInfo = false;
            eyeProtectList.Clear();
            parseXmlDict.Clear();
            isParseXmlDircInit = false;
            featureDict.Clear();
        }

        /// <summary>
        /// Loads the device XML first, because the configuration may override the default folder.
        /// </summary>
        public static string GetIccDestPath()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }
            return iccDestPath;
        }

        /// <summary>
        /// Reads the flag file at most once until Reset clears the guard. Later calls return the
        /// cached value, which UpdateIccFlag keeps current after each successful save.
        /// </summary>
        public static int GetIccUpdateFlag()
        {
            if (!isIccUpdateFlagInit)
            {
                InitIccUpdateFlag(iccUpdateXml);
            }
            return iccFileUpdatedFalg;
        }

        public static FrameWorkType GetFrameWorkType()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }

            return frameWorkType;
        }

        /// <summary>
        /// A missing file, a missing element or a parse error leaves the cached flag unchanged and
        /// still marks it as loaded, so the file is not read again.
        /// </summary>
        private static void InitIccUpdateFlag(string filePath)
        {
            if (isIccUpdateFlagInit)
            {
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();

            if (!File.Exists(iccUpdateXml))
            {
                Logger.LoggerError("config file:" + filePath + " is not exist!");
                isIccUpdateFlagInit = true;
                return;
            }

            try
            {
                xmlDoc.Load(filePath);

                // The .// path finds isIccFileUpdated at any depth in the document.
                XmlNode node = xmlDoc.SelectSingleNode(".//isIccFileUpdated");
                if (node == null)
                {
                    Logger.LoggerError("isIccFileUpdated is not defined in config file:" + filePath);
                }
                else
                {
                    // int.Parse uses the current culture. Non-numeric text throws, and the catch
                    // below logs it, keeping the previous flag.
                    iccFileUpdatedFalg = int.Parse(node.InnerText.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("InitIccUpdateFlag Exception:" + e.Message);
            }
            isIccUpdateFlagInit = true;
        }

        /// <summary>
        /// Writes a new flag value and updates the cache only after Save succeeds. Example: with a
        /// cached 0 and a request for 1, the element text becomes "1", the file is saved and the
        /// cache becomes 1; a second request for 1 then returns true without touching the file. The
        /// comparison uses the cached value, which is still the field's initial 0 if
        /// GetIccUpdateFlag has not read the file yet.
        /// </summary>
        public static bool UpdateIccFlag(int iccUpdateFlag)
        {
            if (iccFileUpdatedFalg == iccUpdateFlag)
            {
                return true;
            }

            XmlDocument xmlDoc = new XmlDocument();

            if (!File.Exists(iccUpdateXml))
            {
                Logger.LoggerError("config file:" + iccUpdateXml + " is not exist!");
                return false;
            }

            try
            {
                xmlDoc.Load(iccUpdateXml);

                XmlNode node = xmlDoc.SelectSingleNode(".//isIccFileUpdated");
                // An existing element is updated in place; otherwise a new isIccFileUpdated
                // element is created and appended to the document node.
                if (node != null)
                {
                    node.InnerText = iccUpdateFlag.ToString();
                }
                else
                {
                    XmlElement createNode = xmlDoc.CreateElement("isIccFileUpdated");
                    createNode.InnerText = iccUpdateFlag.ToString();
                    xmlDoc.AppendChild(createNode);
                }
                xmlDoc.Save(iccUpdateXml);
                // The cache is set only after Save returns, so a failed write leaves the in-memory
                // value matching what was last saved.
                iccFileUpdatedFalg = iccUpdateFlag;
            }
            catch (Exception e)
            {
                Logger.LoggerError("UpdateIccFlag Exception:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the support flag without triggering a load; callers such as IsSupportEyeProtect
        /// load first. Exceptions are logged and reported as false.
        /// </summary>
        public static bool IsSupportFeature(FeatureType featureType)
        { 
            try
            {
                if (!featureDict.ContainsKey(featureType))
                {
                    Logger.LoggerError("featureDict does not contain key:" + featureType.ToString());
                    return false;
                }
                return featureDict[featureType].isSupport;
            }
            catch (Exception e)
            {
                Logger.LoggerError("IsSupportFeature Exception:" + e.Message);
                return false;
            } 
        }

        /// <summary>
        /// Same lookup as IsSupportFeature, returning the multi-user flag. It also does not load
        /// the device XML.
        /// </summary>
        public static bool IsMultiUser(FeatureType featureType)
        {
            try
            {
                if (!featureDict.ContainsKey(featureType))
                {
                    Logger.LoggerError("featureDict does not contain key:" + featureType.ToString());
                    return false;
                }
                return featureDict[featureType].isMultiUser;
            }
            catch (Exception e)
            {
                Logger.LoggerError("IsMultiUser Exception:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Same lookup as IsSupportFeature, returning the display-change flag. It also does not
        /// load the device XML.
        /// </summary>
        public static bool IsCheckDisplayerChange(FeatureType featureType)
        {
            try
            {
                if (!featureDict.ContainsKey(featureType))
                {
                    Logger.LoggerError("featureDict does not contain key:" + featureType.ToString());
                    return false;
                }
                return featureDict[featureType].isCheckDisplayerChange;
            }
            catch (Exception e)
            {
                Logger.LoggerError("IsCheckDisplayerChange Exception:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Unlike the three flag queries above, this one loads the device XML itself before reading
        /// isSupportControlCenter.
        /// </summary>
        public static bool IsSupportControlCenter(FeatureType featureType)
        {
            try
            {
                if (!isInitDeviceInfo)
                {
                    FeatureManager.InitDeviceInfo();
                }
                if (!featureDict.ContainsKey(featureType))
                {
                    Logger.LoggerError("featureDict does not contain key:" + featureType.ToString());
                    return false;
                }
                return featureDict[featureType].isSupportControlCenter;
            }
            catch (Exception e)
            {
                Logger.LoggerError("IsSupportControlCenter Exception:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Each IsSupport wrapper makes sure the device XML is loaded, then defers to
        /// IsSupportFeature with its own FeatureType.
        /// </summary>
        public static bool IsSupportEyeProtect()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }

            return IsSupportFeature(FeatureType.FEATURE_TYPE_EYE_PROTECT); 
        }

        /// <summary>
        /// Gives the caller the shared eyeProtectList object itself, since List&lt;T&gt; is a
        /// reference type. Additions or removals made by the caller therefore change what later
        /// calls return. On false, the ref argument is left untouched.
        /// </summary>
        public static bool GetProtectInfo(ref List<EyeProtectInfo> eyeProtect)
        {
            if (!IsSupportEyeProtect())
            {
                return false;
            }
            eyeProtect = eyeProtectList;
            return true;
        }


        public static bool IsSupportWhitePoint()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }
            return IsSupportFeature(FeatureType.FEATURE_TYPE_WHITEPOINT);
        }

        public static bool IsSupportColorField()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }
            return IsSupportFeature(FeatureType.FEATURE_TYPE_COLOR_FIELD);
        }
        
        /// <summary>
        /// On false, the ref argument keeps its value; on true, it receives colorFieldInfo.
        /// </summary>
        public static bool GetColorFieldInfo(ref ColorFieldInfo colorField)
        {
            if(!IsSupportColorField())
            {
                return false;
            }
            colorField = colorFieldInfo;
            return true;
        }

        /// <summary>
        /// Gated by the usrDesignMode attribute of the colorField element. This method does not
        /// load the device XML, so it reads whatever colorFieldInfo holds at the time. The registry
        /// is read only while the list is empty. After that, the same shared list, kept current by
        /// Add, Edit and Delete, is returned.
        /// </summary>
        public static bool GetUsrDesignModeList(ref List<UsrDesignInfoAll> usrDesignMode)
        {
            if (!colorFieldInfo.usrDesignMode)
            {
                Logger.LoggerWarn("not support usrDesignMode");
                return false;
            }

            if (usrDesignModeList.Count == 0)
            {
                ParseUsrDesignModeByReg();
            }

            usrDesignMode = usrDesignModeList;

            return true;
        }

        /// <summary>
        /// Opens regPath read-only under the boot key chosen by GetRegistryBootKey. An exception
        /// from OpenSubKey is logged and ends in the same false result as a missing key. On true,
        /// the caller owns the returned key and closes it.
        /// </summary>
        public static bool GetUsrDesignKey(ref RegistryKey userModeInfoKey)
        {
            RegistryKey registryKey = null;
            if (!GetRegistryBootKey(ref registryKey))
            {
                Logger.LoggerError("InitUsrDesignModeList get register key failed");
                return false;
            }

            try
            {
                userModeInfoKey = registryKey.OpenSubKey(regPath);
            }
            catch (Exception e)
            {
                Logger.LoggerError("Open UserDesign key exception, msg: "+e);
            }

            if (userModeInfoKey == null)
            {
                Logger.LoggerWarn("not find userdesign register path, reg path: " + regPath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies one mode's values from a subkey into userModeInfo. Strings default to empty,
        /// enums to their default members, and WhitePointX, WhitePointY and Gamma to "0", which
        /// then fails the ranges in IsUsrRegValueValid. SerialNum defaults to "-1", the marker that
        /// moves the mode to the end of the order. Numbers are parsed in the invariant culture with
        /// only a sign and a decimal point allowed: "2.2" parses, while "2,2" or " 2.2" throws
        /// FormatException.
        /// </summary>
        private static bool GetUsrDesignRegValue(ref RegistryKey userModeInfoNode, ref UsrDesignInfoAll userModeInfo)
        {
            try
            {
                userModeInfo.description = (string)userModeInfoNode.GetValue("Description", "");
                userModeInfo.iccFilePath = (string)userModeInfoNode.GetValue("IccPath", "");
                userModeInfo.threeDLUTFilePath = (string)userModeInfoNode.GetValue("ThreeDLutPath", "");
                userModeInfo.gammaLUTFilePath = (string)userModeInfoNode.GetValue("GammaPath", "");
                userModeInfo.modeName = (string)userModeInfoNode.GetValue("ModeName", "");
                userModeInfo.id = (string)userModeInfoNode.GetValue("Id", "");
                
                userModeInfo.gamut = (GamutMode)userModeInfoNode.GetValue("Gammut", GamutMode.GAMUT_DEFAULT);
                userModeInfo.whitePointMode = (WhitePointMode)userModeInfoNode.GetValue("WhitePointMode", WhitePointMode.WHITEPOINT_DEFAULT);
                userModeInfo.mode = (ColorFieldMode)userModeInfoNode.GetValue("Mode", ColorFieldMode.USRDESIGN_MODE);

                userModeInfo.whitePoint.x = double.Parse((string)userModeInfoNode.GetValue("WhitePointX", "0"), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                userModeInfo.whitePoint.y = double.Parse((string)userModeInfoNode.GetValue("WhitePointY", "0"), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);

                userModeInfo.gamma = double.Parse((string)userModeInfoNode.GetValue("Gamma", "0"), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                userModeInfo.SerialNum = double.Parse((string)userModeInfoNode.GetValue("SerialNum", "-1"), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                userModeInfo.gammaMode = (GammaMode)userModeInfoNode.GetValue("GammaMode", GammaMode.GAMMA_PURE);

                userModeInfo.gammaStr = (string)userModeInfoNode.GetValue("GammaStr", "");
                userModeInfo.whitePointXStr = (string)userModeInfoNode.GetValue("WhitePointXStr", "");
                userModeInfo.whitePointYStr = (string)userModeInfoNode.GetValue("WhitePointYStr", "");
            }
            catch (FormatException e)
            {
                Logger.LoggerError("Reg value format error, id: " + userModeInfo.id + ", msg:" + e);
                userModeInfo.SerialNum = -1;
                EditUserSerialNumReg(userModeInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Bulk load. Each subkey is read and validated, and unreadable or invalid subkeys get
        /// serial -1 written back and are dropped. The survivors are sorted, marker entries are
        /// moved after the highest serial, and serials are made 1..n, with changed values
        /// persisted. At most maxUsrDesignCount modes are then appended to usrDesignModeList.
        /// </summary>
        private static void ParseUsrDesignModeByReg()
        {
            RegistryKey registryKey = null;

            if (!GetUsrDesignKey(ref registryKey))
            {
                return;
            }

            string[] subKeyNames = registryKey.GetSubKeyNames();
            if (subKeyNames.Length == 0)
            {
                Logger.LoggerInfo("userdesign register data is null");
                return;
            }

            List<UsrDesignInfoAll> modeList = new List<UsrDesignInfoAll>();
           
            for (int i = 0; i < subKeyNames.Length; ++i)
            {
                RegistryKey rk = registryKey.OpenSubKey(subKeyNames[i]);
                UsrDesignInfoAll tempData =new UsrDesignInfoAll();
                if (!GetUsrDesignRegValue(ref rk, ref tempData))
                {
                    rk.Close();
                    continue;
                }

                // A mode that reads cleanly but falls outside the accepted ranges is also given
                // serial -1 in the registry and left out of the list.
                if (!IsUsrRegValueValid(tempData))
                {
                    tempData.SerialNum = -1;
                    EditUserSerialNumReg(tempData);
                    rk.Close();
                    continue;
                }

                modeList.Add(tempData);
                Logger.LoggerInfo("mode name is " + tempData.id + ", gamut: " + tempData.gamut + ", SerialNum :" + tempData.SerialNum + " add to list");
                rk.Close();
            }

            // Sorting ascending comes first so ListMarkSerialNumSort can take the last element as
            // the current maximum. Example: [-1, 2, 5] stays in that order; the -1 entry becomes
            // 6, giving [2, 5, 6]; ListSerialNumCheck then rewrites these to [1, 2, 3].
            modeList.Sort((x, y) => x.SerialNum.CompareTo(y.SerialNum));
            ListMarkSerialNumSort(ref modeList);
            ListSerialNumCheck(ref modeList);
            // Takes the first five entries after renumbering; with three modes, copyCount is 3.
            // AddRange appends to whatever the list holds, and GetUsrDesignModeList calls this
            // only when the list is empty.
            int copyCount = modeList.Count < maxUsrDesignCount ? modeList.Count : maxUsrDesignCount;
            usrDesignModeList.AddRange(modeList.GetRange(0, copyCount));

            registryKey.Close();
        }

        /// <summary>
        /// Rejects a gamut outside GAMUT_P3..GAMUT_USER in enum order, a white point or gamma
        /// outside the static limits, or an id equal to the empty string, which is also what a
        /// missing Id value yields. Example: x 0.31, y 0.33 and gamma 2.2, with an in-range gamut
        /// and a set id, passes; gamma 0 from a missing Gamma value fails.
        /// </summary>
        private static bool IsUsrRegValueValid(UsrDesignInfoAll userModeInfo)
        {
            if (userModeInfo.gamut > GamutMode.GAMUT_USER || userModeInfo.gamut < GamutMode.GAMUT_P3)
            {
                Logger.LoggerError("reg gamut mode is not valid, value: " + userModeInfo.gamut);
                return false;
            }

            if (userModeInfo.whitePoint.x < whiteXDowLimit
                || userModeInfo.whitePoint.x > whiteXUpLimit
                || userModeInfo.whitePoint.y < whiteYDowLimit
                || userModeInfo.whitePoint.y > whiteYUpLimit)
            {
                Logger.LoggerError("reg whitepoint value is not valid, x: " + userModeInfo.whitePoint.x + ", y: " + userModeInfo.whitePoint.y);
                return false;
            }

            if (userModeInfo.gamma < gammaDowLimit || userModeInfo.gamma > gammaUpLimit)
            {
                Logger.LoggerError("reg gamma value is not valid, gamma: " + userModeInfo.gamma);
                return false;
            }

            if (userModeInfo.id.Equals(""))
            {
                Logger.LoggerError("reg Id value is not valid, id: " + userModeInfo.id);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps ConfigApi.GetUserRegHkey to CurrentUser, Users or LocalMachine. Any other value is
        /// logged and returns false, leaving the ref argument unchanged.
        /// </summary>
        private static bool GetRegistryBootKey(ref RegistryKey registryKey)
        {
            bool retValue = false;
            switch (ConfigApi.GetUserRegHkey())
            {
                case HkeyType.CURRENT_USER:
                    registryKey = Registry.CurrentUser;
                    retValue = true;
                    break;
                case HkeyType.USERS:
                    registryKey = Registry.Users;
                    retValue = true;
                    break;
                case HkeyType.LOCAL_MACHINE:
                    registryKey = Registry.LocalMachine;
                    retValue = true;
                    break;
                default:
                    Logger.LoggerError("HkeyType is invalid, get registry boot key fail");
                    break;
            }

            return retValue;
        }

        /// <summary>
        /// Reads a single mode from regPath\id and inserts it in SerialNum order. This path does
        /// not apply IsUsrRegValueValid or the five-mode cap used by the bulk load. If the values
        /// cannot be read, GetUsrDesignRegValue marks the mode -1 in the registry and the list
        /// stays unchanged.
        /// </summary>
        private static bool UpdateUsrDesignList(string id)
        {
            RegistryKey registryKey = null;
            if(!GetRegistryBootKey(ref registryKey))
            {
                Logger.LoggerError("get register boot key failed");
                return false;
            }

            string tempRegPath = regPath + "\\" + id;
            RegistryKey userModeInfoKey = null;
            try
            {
                userModeInfoKey = registryKey.OpenSubKey(tempRegPath);
            }
            catch (Exception e)
            {
                Logger.LoggerError("Open userdesign key exception, msg: "+e);
            }

            if (userModeInfoKey == null)
            {
                Logger.LoggerError("not get user mode register key, reg path: " + tempRegPath);
                return false;
            }

            UsrDesignInfoAll userModeInfo = new UsrDesignInfoAll();
            if (!GetUsrDesignRegValue(ref userModeInfoKey, ref userModeInfo))
            {
                Logger.LoggerError("not find register data, reg path: " + tempRegPath);
                userModeInfoKey.Close();
                return false;
            }

            usrDesignModeList.Add(userModeInfo);
            usrDesignModeList.Sort((x, y) => x.SerialNum.CompareTo(y.SerialNum));
            userModeInfoKey.Close();
            return true;
        }

        /// <summary>
        /// The registry must already contain the mode's subkey. Only the id is taken from the
        /// argument; every other value is re-read from the registry.
        /// </summary>
        public static bool AddUsrDesignMode(UsrDesignInfoAll userDesignInfoAll)
        {
            bool retValue = UpdateUsrDesignList(userDesignInfoAll.id);
            if (!retValue)
            {
                Logger.LoggerError("AddUsrDesignMode failed, List not update");
            }

            return retValue;
        }

        /// <summary>
        /// Deletes one mode through ConfigApi and closes the gap in the numbering. The loop passes
        /// over earlier entries, deletes the entry at index, then decrements and persists the
        /// serial of each later entry. If the native delete fails, the method returns before any
        /// later entry has been touched. Example: with serials [1, 2, 3, 4] and index 1 deleted,
        /// the entries with 3 and 4 become 2 and 3, index 1 is removed, and the result is [1, 2,
        /// 3].
        /// </summary>
        public static ResultT DeleteUsrDesignModeReg(string id)
        {
            ResultT retValue = ResultT.RET_FALSE;

            // With no match there is nothing to delete or renumber: the failure value is returned.
            int index = usrDesignModeList.FindIndex(x => x.id.Equals(id));
            if (index < 0)
            {
                return retValue;
            }

            // Find uses the same predicate as FindIndex, so it returns the element at index.
            UsrDesignInfoAll currentMode = usrDesignModeList.Find(x => x.id.Equals(id));
            UsrDesignInfoAll tempMode = new UsrDesignInfoAll();

            for (int i = 0;i < usrDesignModeList.Count;i++)
            {
                if (i == index)
                {
                    UsrDesignAttributeInfo usrDesignAttributeInfo = new UsrDesignAttributeInfo(currentMode);
                    // Copies the attribute structure into freshly allocated unmanaged memory for
                    // the native call and frees it right after the call. StructureToPtr is passed
                    // false because the block holds no earlier structure.
                    IntPtr infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(UsrDesignAttributeInfo)));
                    Marshal.StructureToPtr(usrDesignAttributeInfo, infoPtr, false);
                    retValue = ConfigApi.DeleteUserDesignReg(infoPtr);
                    Marshal.FreeHGlobal(infoPtr);

                    if (retValue != ResultT.RET_SUCCESS)
                    {
                        Logger.LoggerError("DeleteUsrDesignMode reg value failed, id: " + id);
                        return retValue;
                    }
                }

                if (i > index)
                {
                    tempMode = usrDesignModeList[i];
                    tempMode.SerialNum = tempMode.SerialNum - 1;
                    usrDesignModeList[i] = tempMode;
                    EditUserSerialNumReg(tempMode);
                }
            }

            usrDesignModeList.RemoveAt(index);
            usrDesignModeList.Sort((x, y) => x.SerialNum.CompareTo(y.SerialNum));
            return retValue;
        }

        /// <summary>
        /// Persists the mode's current SerialNum through ConfigApi, using the same unmanaged-copy
        /// pattern. Callers change SerialNum first and then call this method.
        /// </summary>
        private static void EditUserSerialNumReg(UsrDesignInfoAll usrDesignInfoAll)
        {
            UsrDesignAttributeInfo usrDesignAttributeInfo = new UsrDesignAttributeInfo(usrDesignInfoAll);
            IntPtr infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(UsrDesignAttributeInfo)));
            Marshal.StructureToPtr(usrDesignAttributeInfo, infoPtr, false);

            ConfigApi.EditUserSerialNumReg(infoPtr);

            Marshal.FreeHGlobal(infoPtr);
        }

        /// <summary>
        /// Moves each entry whose serial equals markSerialNum after the current highest serial, one
        /// slot each in list order, persists each new value and re-sorts. The list must be sorted
        /// ascending so that the last element holds the maximum. Example: [-1, -1, 4] gives 5 and
        /// 6, ending as [4, 5, 6]. If every entry is -1, the maximum is -1 and the entries become
        /// 0, 1 and so on; ListSerialNumCheck later turns these into 1, 2 and so on.
        /// </summary>
        private static void ListMarkSerialNumSort(ref List<UsrDesignInfoAll> userDesignList)
        {
            if (userDesignList.Count == 0)
            {
                return;
            }

            double SerialNumMaxTemp = userDesignList[userDesignList.Count - 1].SerialNum;

            for (int i = 0; i < userDesignList.Count; i++)
            {
                if (userDesignList[i].SerialNum == markSerialNum)
                {
                    UsrDesignInfoAll temp = new UsrDesignInfoAll();
                    temp = userDesignList[i];
                    temp.SerialNum = SerialNumMaxTemp + 1;
                    userDesignList[i] = temp;
                    EditUserSerialNumReg(temp);
                    SerialNumMaxTemp++;
                }
            }

            userDesignList.Sort((x, y) => x.SerialNum.CompareTo(y.SerialNum));
        }

        /// <summary>
        /// Renumbers a sorted list to 1, 2, ..., n in place and writes only the entries that
        /// change. Example: [1, 3, 4] rewrites the second and third entries to 2 and 3, while [1,
        /// 2, 3] writes nothing.
        /// </summary>
        private static void ListSerialNumCheck(ref List<UsrDesignInfoAll> userDesignList)
        {
            for (int i = 0; i < userDesignList.Count; i++)
            {
                if (userDesignList[i].SerialNum != i+1)
                {
                    UsrDesignInfoAll temp = new UsrDesignInfoAll();
                    temp = userDesignList[i];
                    temp.SerialNum = i+1;
                    userDesignList[i] = temp;
                    EditUserSerialNumReg(temp);
                }
            }
        }

        /// <summary>
        /// Drops the first in-memory entry whose id matches, then re-reads a mode from the registry
        /// by usrDesignInfoAll.id. The break right after Remove matters because continuing a
        /// foreach over a modified List&lt;T&gt; throws. Only the id of usrDesignInfoAll is used,
        /// so the registry must already hold the edited values.
        /// </summary>
        public static void EditUserColorField(UsrDesignInfoAll usrDesignInfoAll, string id)
        {
            foreach (var mode in usrDesignModeList)
            {
                if (mode.id.Equals(id))
                {
                    usrDesignModeList.Remove(mode);
                    break;
                }
            }

            FeatureManager.AddUsrDesignMode(usrDesignInfoAll);
        }

        /// <summary>
        /// On true, the ref argument receives the goldenData text. It keeps the field's initial
        /// value when the attribute was absent.
        /// </summary>
        public static bool GetWhitePointGoldenData(ref string goldenData)
        {
            if (!IsSupportWhitePoint())
            {
                return false;
            }

            goldenData = whitePointGoldenData;

            return true;
        }

        public static bool IsSupportDpInOut()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }
            return IsSupportFeature(FeatureType.FEATURE_TYPE_DP_IN_OUT);
        }

        public static bool IsSupportNaturalColor()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }
            return IsSupportFeature(FeatureType.FEATURE_TYPE_NATURAL_COLOR);
        }

        /// <summary>
        /// On false, info keeps its value; on true, it receives naturalColorInfo.
        /// </summary>
        public static bool GetNaturalColorInfo(ref NatureColorInfo info)
        {
            if (!IsSupportNaturalColor())
            {
                return false;
            }

            info = naturalColorInfo;

            return true;
        }

        public static bool IsSupportEsd()
        {
            if (!isInitDeviceInfo)
            {
                FeatureManager.InitDeviceInfo();
            }
            return IsSupportFeature(FeatureType.FEATURE_TYPE_ESD);
        }

        /// <summary>
        /// Asks FunctionApi for the vendor into a 1024-character buffer and caches the first three
        /// characters. Example: a reply of "ABCD1" caches and returns "ABC". A reply shorter than
        /// three characters returns String.Empty without caching, so the native call is repeated on
        /// the next request.
        /// </summary>
        public static string GetVendor()
        {
            if (!string.IsNullOrEmpty(currentVendor))
            {
                return currentVendor;
            }

            StringBuilder vendor = new StringBuilder(1024);

            FunctionApi.GetVendor(vendor, 1024);

            Logger.LoggerInfo("get vendor value is " + vendor);

            string vendorValue = vendor.ToString();

            if (!string.IsNullOrEmpty(vendorValue) && vendorValue.Length >= 3)
            {
                currentVendor = vendorValue.Substring(0, 3);
                return currentVendor;
            }

            Logger.LoggerInfo("get vendor failed");
            return String.Empty;
        }

        /// <summary>
        /// Turns support, multiuser and checkDisplayerChange on only when the trimmed text is
        /// exactly "true"; other text, including "True", or a missing attribute leaves the flag as
        /// it was. controlCenter uses bool.TryParse instead, which ignores case and surrounding
        /// white space and yields false for a missing or unparsable attribute. A type missing from
        /// featureDict is logged and skipped.
        /// </summary>
        private static void ParseFeatureSupportInfo(XmlNode xmlNode, FeatureType featureType)
        {
            try
            {
                if (!featureDict.ContainsKey(featureType))
                {
                    Logger.LoggerError("featureDict does not contain key:" + featureType.ToString());
                    return;
                }

                FeatureSupportInfo featureInfo = featureDict[featureType];

                XmlAttribute attr = xmlNode.Attributes["support"];
                if (attr != null && attr.InnerText.Trim().Equals("true"))
                {
                    featureInfo.isSupport = true;
                }

                attr = xmlNode.Attributes["multiuser"];
                if (attr != null && attr.InnerText.Trim().Equals("true"))
                {
                    featureInfo.isMultiUser = true;
                }

                attr = xmlNode.Attributes["checkDisplayerChange"];
                if (attr != null && attr.InnerText.Trim().Equals("true"))
                {
                    featureInfo.isCheckDisplayerChange = true;
                }

                bool.TryParse(xmlNode.Attributes["controlCenter"]?.Value, out featureInfo.isSupportControlCenter);
            }
            catch (Exception e)
            {
                Logger.LoggerError("ParseFeatureSupportInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Sets the eye-protect flags, then builds one EyeProtectInfo from the item children and
        /// appends it to eyeProtectList. Each protectEye element parsed therefore adds one entry.
        /// </summary>
        private static void ParseEyeProtectInfo(XmlNode eyeProtectNode)
        {
            ParseFeatureSupportInfo(eyeProtectNode, FeatureType.FEATURE_TYPE_EYE_PROTECT);
            try
            {
                XmlNodeList nodeItemList = eyeProtectNode.SelectNodes("item");
                if (nodeItemList == null)
                {
                    Logger.LoggerError("eyeProtectNode has no node:item!");
                    return;
                }
                EyeProtectInfo info = ParseEyeProtectParamInfo(nodeItemList);
                eyeProtectList.Add(info);
            }
            catch (Exception e)
            {
                Logger.LoggerError("ParseEyeProtectInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Chooses the vendor first, then walks every item. Items with a vendor attribute
        /// contribute param rows only when that attribute matches the chosen vendor, ignoring case.
        /// Items without one set the rhine type, the priority flag, the PSR flag and protectValue,
        /// with the last parsable value winning. Collected rows are sorted by temperatureValue.
        /// </summary>
        private static EyeProtectInfo ParseEyeProtectParamInfo(XmlNodeList nodeList)
        {
            EyeProtectInfo eyeProtectInfo = new EyeProtectInfo();
            eyeProtectInfo.eyeProtectParamInfos = new List<EyeProtectParamInfo>();

            string vendor = GetEyeProtectVendor(nodeList);
            eyeProtectInfo.vendor = vendor;

            for (int i = 0; i < nodeList.Count; ++i)
            {
                if (nodeList[i].Attributes["vendor"] != null)
                {
                    if (nodeList[i].Attributes["vendor"].InnerText.Trim().Equals(vendor, StringComparison.OrdinalIgnoreCase))
                    {
                        ParseEyeProtectVendorParaInfo(nodeList[i], eyeProtectInfo);
                    }
                }
                else
                {
                    if (nodeList[i].Attributes["type"] != null && nodeList[i].Attributes["type"].InnerText.Trim().Equals("rhine"))
                    {
                        eyeProtectInfo.type = EyeProtectType.TYPE_RHINE;
                    }

                    if (nodeList[i].Attributes["priority"] != null && nodeList[i].Attributes["priority"].InnerText.Trim().Equals("true"))
                    {
                        eyeProtectInfo.isPriority = true;
                    }

                    if (nodeList[i].Attributes["PSR2"] != null && nodeList[i].Attributes["PSR2"].InnerText.Trim().Equals("true"))
                    {
                        isSetPSR = true;
                    }

                    try
                    {
                        // protectValue accepts only digits and a decimal point in the invariant
                        // culture. A sign or malformed text is logged, and the previous value is
                        // kept.
                        eyeProtectInfo.protectValue = double.Parse(nodeList[i].InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        Logger.LoggerError("ParseEyeProtectInfo Exception:" + ex.Message);
                    }
                }
            }
            // At least one param row selects EyeProtectHandleType.NEW. No rows selects OLD; this
            // also happens when neither the current vendor nor the fallback vendor has an item.
            if (eyeProtectInfo.eyeProtectParamInfos.Any())
            {
                eyeProtectInfo.eyeProtectParamInfos = eyeProtectInfo.eyeProtectParamInfos.OrderBy(c => c.temperatureValue).ToList();
                ConfigApi.SetEyeProtectHandleType(EyeProtectHandleType.NEW);
            }
            else
            {
                ConfigApi.SetEyeProtectHandleType(EyeProtectHandleType.OLD);
            }

            return eyeProtectInfo;
        }

        /// <summary>
        /// Returns the current vendor when some item's vendor attribute equals it, ignoring case;
        /// otherwise returns defaultVendor. Example: vendor "ABC" with items for "abc" and "DEF"
        /// keeps "ABC", while items for "DEF" only give "DEF". The fallback is returned even when
        /// no item carries it.
        /// </summary>
        private static string GetEyeProtectVendor( XmlNodeList nodeList)
        {
            string vendor = FeatureManager.GetVendor();
            bool isVendorExist = false;

            for (int i = 0; i < nodeList.Count; ++i)
            {
                if (nodeList[i].Attributes["vendor"] != null)
                {
                    string tempVendor = nodeList[i].Attributes["vendor"].InnerText.Trim();
                    if (vendor.Equals(tempVendor, StringComparison.OrdinalIgnoreCase))
                    {
                        isVendorExist = true;
                    }
                }
            }

            if (!isVendorExist)
            {
                vendor = defaultVendor;
            }

            return vendor;
        }

        /// <summary>
        /// Adds one EyeProtectParamInfo per param child. r, g and b are set only when present and
        /// parsable as unsigned decimals in the invariant culture; otherwise they keep their
        /// initial values. The element text becomes temperatureValue through double.TryParse with
        /// the current culture and default styles. A row is added even when every parse fails.
        /// </summary>
        private static void ParseEyeProtectVendorParaInfo(XmlNode node, EyeProtectInfo eyeProtectInfo)
        {
            XmlNodeList nodeList = node.SelectNodes("param");
            for (int i = 0; i < nodeList.Count; ++i)
            {
                EyeProtectParamInfo paramInfo = new EyeProtectParamInfo();
                if (nodeList[i].Attributes["r"] != null && double.TryParse(nodeList[i].Attributes["r"].InnerText.Trim(), 
                    NumberStyles.AllowDecimalPoint,NumberFormatInfo.InvariantInfo, out double rValue))
                {
                    paramInfo.r = rValue;
                }

                if (nodeList[i].Attributes["g"] != null && double.TryParse(nodeList[i].Attributes["g"].InnerText.Trim(),
                    NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out double gValue))
                {
                    paramInfo.g = gValue;
                }

                if (nodeList[i].Attributes["b"] != null && double.TryParse(nodeList[i].Attributes["b"].InnerText.Trim(),
                    NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out double bValue))
                {
                    paramInfo.b = bValue;
                }

                if (double.TryParse(nodeList[i].InnerText, out double protectValue))
                {
                    paramInfo.temperatureValue = protectValue;
                }

                eyeProtectInfo.eyeProtectParamInfos.Add(paramInfo);
            }
        }

        /// <summary>
        /// Reads goldenData only after the support flag has been set. For an unsupported
        /// whitePoint, whitePointGoldenData stays unchanged.
        /// </summary>
        private static void ParseWhitePointInfo(XmlNode whitePointNode)
        {
            ParseFeatureSupportInfo(whitePointNode, FeatureType.FEATURE_TYPE_WHITEPOINT);

            try
            {
                if (!featureDict[FeatureType.FEATURE_TYPE_WHITEPOINT].isSupport)
                {
                    return;
                }

                XmlAttribute whitePointInfoNode = whitePointNode.Attributes["goldenData"];
                if (whitePointInfoNode != null)
                {
                    whitePointGoldenData = whitePointInfoNode.InnerText.Trim();
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("ParseWhitePointInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match of a mode name; anything else, such as "srgb", maps to
        /// DEFAULT_MODE. Used for defaultMode, resetMode, each colorFieldMode and its gamut
        /// attribute.
        /// </summary>
        private static ColorFieldMode GetColorFiledModeByName(string modeName)
        {
            if(modeName.Equals("sRGB"))
            {
                return ColorFieldMode.SRGB_MODE;
            }
            else if(modeName.Equals("P3"))
            {
                return ColorFieldMode.P3_MODE;
            }
            else if(modeName.Equals("Web"))
            {
                return ColorFieldMode.WEB_MODE;
            }
            else if(modeName.Equals("Digital"))
            {
                return ColorFieldMode.DIGITAL_MODE;
            }
            else if(modeName.Equals("Photo"))
            {
                return ColorFieldMode.PHOTO_MODE;
            }
            else if(modeName.Equals("Design"))
            {
                return ColorFieldMode.DESIGN_MODE;
            }
            else if (modeName.Equals("EBook"))
            {
                return ColorFieldMode.EBOOK_MODE;
            }
            else if (modeName.Equals("HDTV"))
            {
                return ColorFieldMode.HDTV_MODE;
            }
            else if (modeName.Equals("DigitalD65"))
            {
                return ColorFieldMode.DIGITAL_D65_MODE;
            }
            else if (modeName.Equals("Adobe"))
            {
                return ColorFieldMode.ADOBE_MODE;
            }
            else
            {
                return ColorFieldMode.DEFAULT_MODE;
            }
        }

        /// <summary>
        /// Case-sensitive mapping of the setType attribute. An unknown string yields SET_TYPE_BUTT.
        /// </summary>
        private static ColorFieldSetType GetSetType(string setType)
        {
            if(setType.Equals("ddcci"))
            {
                return ColorFieldSetType.SET_TYPE_DDCCI;
            }
            else if(setType.Equals("3dLut"))
            {
                return ColorFieldSetType.SET_TYPE_3DLUT;
            }
            else if(setType.Equals("pcc"))
            {
                return ColorFieldSetType.SET_TYPE_PCC;
            }
            else if(setType.Equals("3dLut_gamma"))
            {
                return ColorFieldSetType.SET_TYPE_3DLUT_GAMMA;
            }
            else
            {
                return ColorFieldSetType.SET_TYPE_BUTT;
            }
        }

        /// <summary>
        /// Fills colorFieldInfo only for a supported colorField element. setType is read before
        /// ParseColorFieldModeInfo runs, because that method uses it to decide whether the gamma
        /// attributes are required.
        /// </summary>
        private static void ParseColorFieldInfo(XmlNode colorFieldNode)
        {
            ParseFeatureSupportInfo(colorFieldNode, FeatureType.FEATURE_TYPE_COLOR_FIELD);

            try
            {
                if(!featureDict[FeatureType.FEATURE_TYPE_COLOR_FIELD].isSupport)
                {
                    return;
                }

                // Only the exact text "true" turns usrDesignMode on. Without it,
                // GetUsrDesignModeList does not read the registry.
                XmlAttribute attr = colorFieldNode.Attributes["usrDesignMode"];
                if (attr != null && attr.InnerText.Trim().Equals("true"))
                {
                    colorFieldInfo.usrDesignMode = true;
                }

                attr = colorFieldNode.Attributes["setType"];
                if (attr != null)
                {
                    colorFieldInfo.colorFieldSetType = GetSetType(attr.InnerText.Trim());
                }

                attr = colorFieldNode.Attributes["defaultMode"];
                if (attr != null)
                {
                    string modeChar = attr.InnerText.Trim();
                    colorFieldInfo.colorFieldDefaultMode = GetColorFiledModeByName(modeChar);
                }

                // resetMode starts from whatever defaultMode produced, so omitting resetMode
                // resets to the default mode.
                colorFieldInfo.colorFieldResetMode = colorFieldInfo.colorFieldDefaultMode;
                attr = colorFieldNode.Attributes["resetMode"];
                if (attr != null)
                {
                    string resetChar = attr.InnerText.Trim();
                    colorFieldInfo.colorFieldResetMode = GetColorFiledModeByName(resetChar);
                }

                attr = colorFieldNode.Attributes["iccCheckFile"];
                if (attr != null)
                {
                    colorFieldInfo.iccCheckFilePath = attr.InnerText.Trim();
                }
                
                attr = colorFieldNode.Attributes["goldenFile"];
                if (attr != null)
                {
                    colorFieldInfo.goldenFilePath = attr.InnerText.Trim();
                }

                ParseColorFieldModeInfo(colorFieldNode);
            }
            catch (Exception e)
            {
                Logger.LoggerError("ParseColorFieldInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Replaces colorFieldModeInfoList and adds one entry per colorFieldMode child. A missing
        /// mode attribute throws. Under SET_TYPE_3DLUT_GAMMA, a missing or malformed gamma, gamut,
        /// r, g or b also throws. The catch then ends the loop, keeping the modes parsed before the
        /// failure.
        /// </summary>
        private static void ParseColorFieldModeInfo(XmlNode colorFieldNode)
        {
            try
            {
                XmlNodeList nodeColorFieldModeList = colorFieldNode.SelectNodes("colorFieldMode");
                colorFieldInfo.colorFieldModeInfoList = new List<ColorFieldModeInfo>();
                for (int i = 0; i < nodeColorFieldModeList.Count; i++)
                {
                    ColorFieldModeInfo info = new ColorFieldModeInfo();
                    string modeChar = nodeColorFieldModeList[i].Attributes["mode"].InnerText.Trim();
                    info.mode = GetColorFiledModeByName(modeChar);
                    // bool.TryParse leaves controlCenter and menuShow false when the attribute is
                    // absent or not a boolean.
                    bool.TryParse(nodeColorFieldModeList[i].Attributes["controlCenter"]?.Value, out info.controlCenter);
                    bool.TryParse(nodeColorFieldModeList[i].Attributes["menuShow"]?.Value, out info.menuShow);
                    info.iccFile = nodeColorFieldModeList[i].InnerText.Trim();
                    // Missing matrix attributes keep the values of a newly constructed
                    // ColorFieldPccMatrix.
                    info.pccMatrix = GetColorFieldPccMatrix(nodeColorFieldModeList[i]);

                    // Only the 3dLut_gamma set type requires these attributes. Unlike the matrix
                    // values, gamma and r, g, b accept no sign.
                    if (colorFieldInfo.colorFieldSetType == ColorFieldSetType.SET_TYPE_3DLUT_GAMMA)
                    {
                        info.gamma = double.Parse(nodeColorFieldModeList[i].Attributes["gamma"].InnerText.Trim(),
                            NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                        info.gamut = GetColorFiledModeByName(nodeColorFieldModeList[i].Attributes["gamut"].InnerText.Trim());
                        info.temper_r = double.Parse(nodeColorFieldModeList[i].Attributes["r"].InnerText.Trim(), 
                            NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                        info.temper_g = double.Parse(nodeColorFieldModeList[i].Attributes["g"].InnerText.Trim(),
                            NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                        info.temper_b = double.Parse(nodeColorFieldModeList[i].Attributes["b"].InnerText.Trim(),
                            NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    }

                    colorFieldInfo.colorFieldModeInfoList.Add(info);

                    Logger.LoggerDebug("[colorFieldMode] mode " + info.mode.ToString() + info.pccMatrix.GetDescription());            
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("ParseColorFieldInfo Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Builds the nine-element matrix x11..x33, taking each value from its attribute or from
        /// the constructed default.
        /// </summary>
        private static ColorFieldPccMatrix GetColorFieldPccMatrix( XmlNode colorFieldModeNode)
        {
            ColorFieldPccMatrix tempPccMatrix = new ColorFieldPccMatrix();
            tempPccMatrix.x11 = GetAttributeValue(colorFieldModeNode, "x11", tempPccMatrix.x11);
            tempPccMatrix.x12 = GetAttributeValue(colorFieldModeNode, "x12", tempPccMatrix.x12);
            tempPccMatrix.x13 = GetAttributeValue(colorFieldModeNode, "x13", tempPccMatrix.x13);
            tempPccMatrix.x21 = GetAttributeValue(colorFieldModeNode, "x21", tempPccMatrix.x21);
            tempPccMatrix.x22 = GetAttributeValue(colorFieldModeNode, "x22", tempPccMatrix.x22);
            tempPccMatrix.x23 = GetAttributeValue(colorFieldModeNode, "x23", tempPccMatrix.x23);
            tempPccMatrix.x31 = GetAttributeValue(colorFieldModeNode, "x31", tempPccMatrix.x31);
            tempPccMatrix.x32 = GetAttributeValue(colorFieldModeNode, "x32", tempPccMatrix.x32);
            tempPccMatrix.x33 = GetAttributeValue(colorFieldModeNode, "x33", tempPccMatrix.x33);
            return tempPccMatrix;
        }

        /// <summary>
        /// A missing attribute returns attrDefaultValue. A present one must be a signed decimal in
        /// the invariant culture: "-0.05" parses, while "1e-3" throws FormatException to the
        /// caller.
        /// </summary>
        private static double GetAttributeValue(XmlNode colorFieldModeNode,string attrName, double attrDefaultValue)
        {
            double value = attrDefaultValue;
            XmlAttribute attr = colorFieldModeNode.Attributes[attrName];
            if (attr != null)
            {
                value = double.Parse(attr.InnerText.Trim(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            }

            return value;
        }

        /// <summary>
        /// dpInOut, esd and colorTemperature carry only the shared support attributes, so their
        /// handlers do nothing else.
        /// </summary>
        private static void ParseDpInOutInfo(XmlNode dpInOutNode)
        {
            ParseFeatureSupportInfo(dpInOutNode, FeatureType.FEATURE_TYPE_DP_IN_OUT);
        }

        /// <summary>
        /// For a supported naturalColor element, maps monitorType and executionType with exact,
        /// case-sensitive matching; other values leave these fields unchanged. It then selects one
        /// algoInfo element and parses its required attributes and item rows.
        /// </summary>
        private static void ParseNaturalColorInfo(XmlNode naturalColorNode)
        {
            ParseFeatureSupportInfo(naturalColorNode, FeatureType.FEATURE_TYPE_NATURAL_COLOR);
            try
            {
                if (!featureDict[FeatureType.FEATURE_TYPE_NATURAL_COLOR].isSupport)
                {
                    return;
                }

                XmlAttribute attr = naturalColorNode.Attributes["monitorType"];
                if (attr != null)
                {
                    if (attr.InnerText.Trim().Equals("Sensor"))
                    {
                        naturalColorInfo.MonitorType = NATURECOLOR_MONITOR_TYPE.MONITOR_TYPE_SENSOR;
                    }
                    else if (attr.InnerText.Trim().Equals("Wmi"))
                    {
                        naturalColorInfo.MonitorType = NATURECOLOR_MONITOR_TYPE.MONITOR_TYPE_WMI;
                    }
                }

                attr = naturalColorNode.Attributes["executionType"];
                if (attr != null)
                {
                    if (attr.InnerText.Trim().Equals("lcdassistant"))
                    {
                        naturalColorInfo.executionType = NATURECOLOR_EXECUTION_TYPE.EXECUTION_TYPE_LCDASSISTANT;
                    }
                    else if (attr.InnerText.Trim().Equals("platform"))
                    {
                        naturalColorInfo.executionType = NATURECOLOR_EXECUTION_TYPE.EXECUTION_TYPE_PLATFORM;
                    }
                }

                XmlNode algoInfoNode = ParseNaturalColorAlgoInfoInfo(naturalColorNode);
                if(algoInfoNode == null)
                {
                    Logger.LoggerInfo("naturalColor feature is defined but not define algo params info");
                    return;
                }

                // The parameter list is replaced before the scalars are parsed, so a failure
                // partway through leaves an empty or partial list. frameCount, frameTime and
                // methodVersion use int.Parse with the current culture. The thresholds and luma
                // values use the invariant culture with no sign allowed.
                naturalColorInfo.algParamList = new List<AlgoParamInfo>();

                naturalColorInfo.frameCount = int.Parse(algoInfoNode.Attributes["frameCount"].InnerText.Trim());
                naturalColorInfo.frameTime = int.Parse(algoInfoNode.Attributes["frameTime"].InnerText.Trim());
                naturalColorInfo.methodVersion = int.Parse(algoInfoNode.Attributes["methodVersion"].InnerText.Trim());
                naturalColorInfo.dimmingThreshold = float.Parse(algoInfoNode.Attributes["dimmingThreshold"].InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                naturalColorInfo.minLuma = float.Parse(algoInfoNode.Attributes["minLuma"].InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                naturalColorInfo.luminanceThreshold = float.Parse(algoInfoNode.Attributes["luminanceThreshold"].InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                
                XmlNodeList nodeItemList = algoInfoNode.SelectNodes("item");
                if (nodeItemList == null)
                {
                    Logger.LoggerInfo("naturalColor feature is defined but not define algo params info");
                    return;
                }

                // Each item needs r, g and b attributes and a luma value as its text. The first
                // missing or malformed value ends parsing, keeping the rows added before it.
                foreach (XmlNode node in nodeItemList)
                {
                    AlgoParamInfo info = new AlgoParamInfo();
                    info.r = double.Parse(node.Attributes["r"].InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    info.g = double.Parse(node.Attributes["g"].InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    info.b = double.Parse(node.Attributes["b"].InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    info.lumaValue = float.Parse(node.InnerText.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                    naturalColorInfo.algParamList.Add(info);
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("ParseNaturalColorInfo Exception:" + e.Message);
            }
        }


        /// <summary>
        /// Picks the algoInfo element. None gives null, and a single one is used whatever its
        /// vendor. Several are matched first against the current vendor, ignoring case, then
        /// against defaultVendor, in document order. Example: with vendor "ABC" and elements for
        /// "XYZ" and "DEF", the "DEF" one is selected; with only "XYZ" and "QRS", the result is
        /// null.
        /// </summary>
        private static XmlNode ParseNaturalColorAlgoInfoInfo(XmlNode naturalColorNode)
        {
            XmlNode nodeRet = null;
           
            XmlNodeList algoInfoNodeList = naturalColorNode.SelectNodes("algoInfo");
            if (algoInfoNodeList == null || algoInfoNodeList.Count == 0)
            {
                return null;
            }

            if (algoInfoNodeList.Count == 1)
            {
                nodeRet = algoInfoNodeList[0];
                return nodeRet;
            }

            string vendor = FeatureManager.GetVendor();

            for (int i = 0; i < algoInfoNodeList.Count; ++i)
            {
                if (algoInfoNodeList[i].Attributes["vendor"] != null
                    && algoInfoNodeList[i].Attributes["vendor"].InnerText.Trim().Equals(vendor, StringComparison.OrdinalIgnoreCase))
                {
                    nodeRet = algoInfoNodeList[i];
                    break;
                }
            }

            if (nodeRet == null)
            {
                for (int i = 0; i < algoInfoNodeList.Count; ++i)
                {
                    if (algoInfoNodeList[i].Attributes["vendor"] != null
                        && algoInfoNodeList[i].Attributes["vendor"].InnerText.Trim().Equals(defaultVendor, StringComparison.OrdinalIgnoreCase))
                    {
                        nodeRet = algoInfoNodeList[i];
                        break;
                    }
                }
            }

            return nodeRet;
        }

        /// <summary>
        /// Only the shared support attributes are read for esd.
        /// </summary>
        private static void ParseEsdInfo(XmlNode esdNode)
        {
            ParseFeatureSupportInfo(esdNode, FeatureType.FEATURE_TYPE_ESD);
            
        }

        /// <summary>
        /// Only the shared support attributes are read for colorTemperature.
        /// </summary>
        private static void ParseColorTemperature(XmlNode colorNode)
        {
            ParseFeatureSupportInfo(colorNode, FeatureType.FEATURE_TYPE_TEMPERATURE);
        }

        /// <summary>
        /// Stores the LUT folder with "currentGamma.bin" appended under the LocalMachine platform
        /// key, creating the key if it is absent. Plain concatenation adds no separator, so the
        /// configured path must end with a backslash: C:\x\ becomes C:\x\currentGamma.bin.
        /// </summary>
        static void regSetCurrentGammaPath(string currentGammaPath)
        {
            RegistryKey registryKeyLocalMachine = Registry.LocalMachine;

            RegistryKey registryKey = registryKeyLocalMachine.OpenSubKey(@"SOFTWARE\Galvorio\LCDEnhancement\Platform", true);

            if (registryKey == null)
                registryKey = registryKeyLocalMachine.CreateSubKey(@"SOFTWARE\Galvorio\LCDEnhancement\Platform");

            // current gamma bin file path
            registryKey.SetValue("currentGammaPath", currentGammaPath + "currentGamma.bin");

            registryKeyLocalMachine.Close();
            registryKey.Close();
        }


        /// <summary>
        /// Applies the global settings from deviceCollection, then finds the device element whose
        /// type attribute equals the trimmed BasicApi.DeviceType and passes each child element by
        /// name to parseXmlDict. With no matching device, only iccDestPath and the LUT path are
        /// applied, and every feature keeps its initial flags. Any exception is logged and ends the
        /// walk, keeping what earlier handlers stored.
        /// </summary>
        private static void InitDeviceInfoImpl(ref XmlDocument doc)
        {
            try
            {
                XmlNode nodeCollection = doc.SelectSingleNode("//deviceCollection");
                if (nodeCollection == null)
                {
                    Logger.LoggerError("deviceCollection is not defined in file:" + deviceXml);
                    return;
                }
                // Optional element; without it, the default folder stays.
                XmlNode tempNode = nodeCollection.SelectSingleNode(".//iccDestPath");
                if (tempNode != null)
                {
                    iccDestPath = tempNode.InnerText.Trim();
                }

                tempNode = nodeCollection.SelectSingleNode(".//threeLutBinFilePath");
                if (tempNode != null)
                {
                    colorFieldInfo.threeLutBinFilePath = tempNode.InnerText.Trim();
                    // Loading the device XML therefore also writes the LUT path to the registry.
                    regSetCurrentGammaPath(colorFieldInfo.threeLutBinFilePath);
                }

                string deviceType = BasicApi.DeviceType;
                
                Logger.LoggerDebug("Get Device Type:" + deviceType.ToString().Trim());
                XmlNode deviceNode = nodeCollection.SelectSingleNode(".//device[@type='" + deviceType.ToString().Trim() + "']");

                if (deviceNode != null)
                {
                    XmlAttribute framework = deviceNode.Attributes["framework"];
                    if(framework != null && framework.InnerText.Trim().Equals("FRAMEWORK_NEW"))
                    {
                        frameWorkType = FrameWorkType.FRAMEWORK_TYPE_NEW;
                    }

                    // Children are handled in document order. A repeated element runs its handler
                    // again; for protectEye, this adds a second list entry.
                    foreach (XmlNode node in deviceNode.ChildNodes)
                    {
                        string name = node.Name.Trim();
                        if (parseXmlDict.ContainsKey(name))
                        {
                            parseXmlDict[name](node);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Logger.LoggerError("InitDeviceInfoImpl Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Double-checked lock: the unlocked test skips the lock once loading has finished, and the
        /// second test stops a thread that waited on the lock from loading again. featureDict and
        /// parseXmlDict must be ready before the XML is walked, hence their order. The guard is set
        /// after the try, so a failed load is not retried until Reset.
        /// </summary>
        static void InitDeviceInfo()
        {
            if (isInitDeviceInfo)
            {
                return;
            }

            lock (lockObj)
            {
                if (isInitDeviceInfo)
                {
                    return;
                }
                InitFeatureDict();
                InitParseXmlDict();
                XmlDocument doc = new XmlDocument();
                try
                {
                    // The configuration is an embedded resource of this assembly named by
                    // deviceXml, not a file on disk.
                    var reader = new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(deviceXml));
                    doc.Load(reader);

                    InitDeviceInfoImpl(ref doc);
                    Logger.LoggerInfo("use device xml:" + deviceXml);
                }
                catch (Exception e)
                {
                    Logger.LoggerError("InitDeviceInfo Exception:" + e.Message);
                }
                isInitDeviceInfo = true;
            }
        }
    }
}
