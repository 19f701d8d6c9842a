/*
 * Manages user-defined color profiles: creating, editing, deleting and activating them. Switching,
 * editing and deleting first turn the mode name into a stored id through GetIdByModeName, which
 * scans the list FeatureManager returns. They then call the native layer, persist USRDESIGN as the
 * current color-field mode and send data reports. Save and edit fill in a serial number and a
 * fresh random id, copy the record into unmanaged memory with StructPoint, pass that pointer to
 * the native call and free it before each return. Delete removes the profile's LUT and ICC files
 * before its registry entry and native record.
 */
using LCDUtil.CSharpAdapter;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace LCDUtil
{
    public class UserDesign
    {
        private static UserDesign instance = null;

        /// <summary>
        /// CreateUniqueId draws maxRandomNum letters, each taken from the letterCount character
        /// codes that start at ascllofA, which gives 'A' to 'Z'.
        /// </summary>
        private static readonly int maxRandomNum = 6;
        private static readonly int ascllofA = 65;
        private static readonly int letterCount = 26;

        /// <summary>
        /// Lazily creates the one shared instance, which WhitePointFineTue also holds through a
        /// static field.
        /// </summary>
        public static UserDesign Instance()
        {
            if (instance == null)
            {
                instance = new UserDesign();
            }

            return instance;
        }

        /// <summary>
        /// get the pointer of struct
        /// </summary>
        /// <param name="userDesignInfoAll">struct userDesignInfoAll</param>
        /// <returns>pointer of struct</returns>
        private IntPtr StructPoint(UsrDesignInfoAll userDesignInfoAll)
        {
            // The managed record is first converted into the UsrDesignAttributeInfo layout, whose
            // marshaled size decides how much memory is allocated.
            UsrDesignAttributeInfo userDesignStruct = new UsrDesignAttributeInfo(userDesignInfoAll);
            IntPtr userDesignPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(UsrDesignAttributeInfo)));
            // The caller owns the returned block and must free it with Marshal.FreeHGlobal.
            // fDeleteOld is false because the newly allocated memory holds no earlier structure to
            // release.
            Marshal.StructureToPtr(userDesignStruct, userDesignPtr, false);
            return userDesignPtr;
        }

        /// <summary>
        /// switch user design
        /// </summary>
        /// <param name="modeName">mode name of usr design</param>
        /// <returns>ResultT</returns>
        public ResultT ColorFieldSwitch(string modeName)
        {
            // An unknown name yields an empty id, which is still passed to the native call, and
            // only that call's result decides whether anything else happens. ColorField's cached
            // mode is not updated here.
            ResultT ret = FunctionApi.SetUserColorField(GetIdByModeName(modeName));
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] ColorFieldSwitch failed");
                return ret;
            }

            DataReportHelper.DataReportColorFieldMode(ColorFieldMode.USRDESIGN_MODE);

            // Persisting the mode is best effort: a failure is logged and the method still returns
            // success.
            if (ConfigApi.SetColorFieldCurrentMode(ColorFieldMode.USRDESIGN_MODE) != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] set register  ColorField CurrentMode failed");
            }

            DataReportHelper.WhitePointEnableReport();
            return ret;
        }

        /// <summary>
        /// save the profile of user design mode
        /// </summary>
        /// <param name="usrDesignInfoAll">struct which information of iccs have</param>
        /// <returns>ResultT</returns>
        public ResultT SaveUserColorField(UsrDesignInfoAll usrDesignInfoAll)
        {
            // The serial number and id must be set before StructPoint copies the record, otherwise
            // the native copy would not contain them.
            CreateUsrModeSerialNum(ref usrDesignInfoAll);
            CreateUniqueId(ref usrDesignInfoAll);
            IntPtr userDesignPtr = StructPoint(usrDesignInfoAll);

            ResultT ret = FunctionApi.SaveUserSelfColor(userDesignPtr);
            // If the native save fails, the pointer is freed and nothing is reported or persisted.
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] SaveUserColorFieldFile error, ret is " + ret);
                Marshal.FreeHGlobal(userDesignPtr);
                return ret;
            }

            DataReportHelper.DataReportColorFieldMode(ColorFieldMode.USRDESIGN_MODE);

            if (ConfigApi.SetColorFieldCurrentMode(ColorFieldMode.USRDESIGN_MODE) != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] set register  ColorField CurrentMode failed");
            }

            // The native save has already succeeded at this point. A failure to add the mode to
            // the list returns RET_FALSE, and nothing here undoes the native save.
            if (!FeatureManager.AddUsrDesignMode(usrDesignInfoAll))
            {
                Logger.LoggerError("[UserDesign] SaveUserColorField add fail, mode name = " + usrDesignInfoAll.modeName);
                Marshal.FreeHGlobal(userDesignPtr);
                return ResultT.RET_FALSE;
            }

            Marshal.FreeHGlobal(userDesignPtr);
            return ret;
        }

        /// <summary>
        /// delete the configurations of usr design
        /// </summary>
        /// <param name="modeName">mode name of usr design</param>
        /// <returns>ResultT</returns>
        public ResultT DeleteUserDesignInfo(string modeName)
        {
            string id = GetIdByModeName(modeName);
            // Files are removed first, using the paths stored for this id. If the registry delete
            // below fails, the method returns before the native record is deleted.
            DeleteUsrDesignFiles(id);

            DataReportHelper.DataReportColorFieldMode(ColorFieldMode.USRDESIGN_MODE);

            ResultT ret = FeatureManager.DeleteUsrDesignModeReg(id);
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] delete reg value failed, id = " + id);
                return ret;
            }

            // A native delete failure is only logged. The result comes from the registry deletion.
            if (FunctionApi.DeleteUserSelfColor(id) != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] delete value failed, id = " + id);
            }

            return ret;
        }

        /// <summary>
        /// edit the structure
        /// </summary>
        /// <param name="usrDesignInfoAll">struct which information of iccs have</param>
        /// <param name="modeName">name of user design mode</param>
        /// <returns>ResultT</returns>
        public ResultT EditUserColorField(UsrDesignInfoAll usrDesignInfoAll, string modeName)
        {
            string id = GetIdByModeName(modeName);

            // A new random id is made on every edit, while the serial number is copied from the
            // existing entry. The native edit receives the old id, and the struct it gets carries
            // the new id.
            CreateUniqueId(ref usrDesignInfoAll);
            SetUsrModeSerialNum(ref usrDesignInfoAll, id);

            IntPtr userDesignPtr = StructPoint(usrDesignInfoAll);
            ResultT ret = FunctionApi.EditUserColorField(userDesignPtr, id);
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] EditUserColorField Failed, id = " + usrDesignInfoAll.id);
                Marshal.FreeHGlobal(userDesignPtr);
                return ret;
            }

            DataReportHelper.DataReportColorFieldMode(ColorFieldMode.USRDESIGN_MODE);

            if (ConfigApi.SetColorFieldCurrentMode(ColorFieldMode.USRDESIGN_MODE) != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("[UserDesign] set register ColorField CurrentMode failed");
            }

            // The result of this call is not checked, so the method returns the native edit
            // result.
            FeatureManager.EditUserColorField(usrDesignInfoAll, id);

            Marshal.FreeHGlobal(userDesignPtr);
            return ret;
        }

        /// <summary>
        /// get the current user design mode name from registery
        /// </summary>
        /// <returns>User design mode name </returns>
        public string GetCurrentUsrMode()
        {
            RegistryKey key = null;
            string modeName = "";

            if (FeatureManager.GetUsrDesignKey(ref key))
            {
                // Reads the CurrentUsrMode value. The result stays "" when the key cannot be
                // opened or the value is absent.
                modeName = (string)key.GetValue("CurrentUsrMode", "");
            }

            Logger.LoggerInfo("[UserDesign] GetCurrentUsrMode modeName = " + modeName);
            // key is closed whenever it was opened.
            key?.Close();
            return modeName;
        }

        /// <summary>
        /// Get usrmode serial number
        /// </summary>
        /// <param name="usrDesignInfoAll">Struct which information of iccs have</param>
        private void CreateUsrModeSerialNum(ref UsrDesignInfoAll usrDesignInfoAll)
        {
            List<UsrDesignInfoAll> infoList = new List<UsrDesignInfoAll>();
            FeatureManager.GetUsrDesignModeList(ref infoList);

            int infoListCount = infoList.Count;
            if (infoListCount == 0)
            {
                usrDesignInfoAll.SerialNum = 1;
                return;
            }

            // Uses the serial of the last list entry plus one, not the largest serial. For serials
            // 1, 2, 5 in that order the new serial is 6, and for 3, 1 it is 2. An empty list
            // starts at 1.
            usrDesignInfoAll.SerialNum = infoList[infoListCount - 1].SerialNum + 1;
        }

        private void SetUsrModeSerialNum(ref UsrDesignInfoAll usrDesignInfoAll, string id)
        {
            List<UsrDesignInfoAll> infoList = new List<UsrDesignInfoAll>();
            FeatureManager.GetUsrDesignModeList(ref infoList);

            foreach (UsrDesignInfoAll item in infoList)
            {
                // SerialNum is left unchanged when no entry has this id, for example the empty id
                // that an unknown name produces.
                if (item.id.Equals(id))
                {
                    usrDesignInfoAll.SerialNum = item.SerialNum;
                    return;
                }
            }
        }

        private void DeleteUsrDesignFiles(string id)
        {
            List<UsrDesignInfoAll> infoList = new List<UsrDesignInfoAll>();
            FeatureManager.GetUsrDesignModeList(ref infoList);

            // If no entry matches, the paths of a freshly constructed record are used instead.
            UsrDesignInfoAll userDesignInfoAll = new UsrDesignInfoAll();
            foreach (UsrDesignInfoAll item in infoList)
            {
                if (item.id.Equals(id))
                {
                    userDesignInfoAll = item;
                    break;
                }
            }

            // Files are deleted one at a time. An UnauthorizedAccessException stops the remaining
            // deletions and is logged, while other exceptions reach the caller.
            try
            {
                if (File.Exists(userDesignInfoAll.threeDLUTFilePath))
                {
                    File.Delete(userDesignInfoAll.threeDLUTFilePath);
                }

                if (File.Exists(userDesignInfoAll.gammaLUTFilePath))
                {
                    File.Delete(userDesignInfoAll.gammaLUTFilePath);
                }

                if (File.Exists(userDesignInfoAll.iccFilePath))
                {
                    File.Delete(userDesignInfoAll.iccFilePath);
                }
            }
            catch (System.UnauthorizedAccessException ex)
            {
                Logger.LoggerError("[UserDesign] DeleteUserDesignInfo delete fail, not have access to delete" + ex.Message);
            }
        }

        private void CreateUniqueId(ref UsrDesignInfoAll usrDesignInfoAll)
        {
            StringBuilder stringBuilder = new StringBuilder();
            {
                char ch;
                for (int i = 0; i < maxRandomNum; i++)
                {
                    // A new Random is seeded from a fresh GUID's hash code for each letter.
                    Random random = new Random(Guid.NewGuid().GetHashCode());
                    // NextDouble lies in [0, 1), so 26 * r + 65 lies in [65, 91) and floors to 65
                    // to 90, which is 'A' to 'Z'. For example, r = 0.5 gives 78, which is 'N'.
                    ch = Convert.ToChar(Convert.ToInt32(Math.Floor(letterCount * random.NextDouble() + ascllofA)));
                    stringBuilder.Append(ch);
                }
            }

            // The id is the mode name, a '%' and the six letters, for example "Movie%QKZBAT".
            usrDesignInfoAll.id = usrDesignInfoAll.modeName + "%" + stringBuilder.ToString();
        }

        public string GetIdByModeName(string modeName)
        {
            string id = "";
            List<UsrDesignInfoAll> infoList = new List<UsrDesignInfoAll>();
            FeatureManager.GetUsrDesignModeList(ref infoList);

            foreach (UsrDesignInfoAll item in infoList)
            {
                // Returns the first entry whose name matches exactly (case-sensitive), or "" when
                // none matches. The callers in this class pass that empty id on unchanged.
                if (item.modeName.Equals(modeName))
                {
                    id = item.id;
                    break;
                }
            }

            return id;
        }
    }
}
