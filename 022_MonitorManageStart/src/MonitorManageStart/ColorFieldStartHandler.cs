/*
 * Prepares color-field support for the CSHARP framework path run from MonitorStart. InitColorField
 * copies the ICC files once and asks FunctionApi to initialize color field and sync the current
 * mode's ICC file. Only after both succeed does it apply the default mode on first use.
 * UpdateIccFile takes each destination from ColorFieldUtil.GetFullDestIccFileName, and it logs a
 * failed per-mode copy and moves on instead of aborting. The persisted ICC update flag and the
 * first-use state make the one-time steps repeat on each start until they succeed.
 */
using System;
using System.Linq;
using System.IO;
using LCDUtil;
using LCDUtil.CSharpAdapter;
using LCDUtil.Tools;
using LCDUtil.TriggerTask;


namespace MonitorManageStart
{
    class ColorFieldStartHandler
    {
        
        static private void UpdateIccFile()
        {
            try
            {
                if (FeatureManager.GetIccUpdateFlag() == 1)
                {
                    Logger.LoggerInfo("Icc File Already Updated.");
                    return;
                }
                ColorFieldInfo colorFieldInfo = new ColorFieldInfo();
                if (!FeatureManager.GetColorFieldInfo(ref colorFieldInfo))
                {
                    Logger.LoggerError("GetColorFileInfo Failed!");
                    return;
                }
                // An empty mode list is treated as a failure, so the update flag stays unset.
                if (colorFieldInfo.colorFieldModeInfoList.Count <= 0)
                {
                    Logger.LoggerError("ColorFileInfo Empty!");
                    return;
                }
                string filePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                string filename = System.IO.Path.GetFileName(filePath);
                string workDirectory = filePath.Substring(0, filePath.Length - filename.Length - 1);
                Logger.LoggerDebug("Get work directory:" + workDirectory);
                string fullDestIccFileName = "";
                foreach (ColorFieldModeInfo element in colorFieldInfo.colorFieldModeInfoList)
                {
                    fullDestIccFileName = ColorFieldUtil.GetFullDestIccFileName(element.mode);
                    if (fullDestIccFileName.Equals(""))
                    {
                        Logger.LoggerError("fullDestIccFileName Error," + "mode:" + element.mode.ToString());
                        continue;
                    }
                    Logger.LoggerDebug("fullDestIccFileName:" + fullDestIccFileName);
                    Logger.LoggerDebug("sourceDestIccFileName:" + workDirectory + element.iccFile);
                    // A per-mode copy failure only logs, so the check file is still copied and the
                    // update flag can still be set to 1; that mode's file is then not retried on
                    // later starts.
                    try
                    {
                        File.Copy(workDirectory + element.iccFile, fullDestIccFileName, true);
                    }
                    catch (Exception)
                    {
                        Logger.LoggerDebug("icc file copy failed:" + fullDestIccFileName);
                    }
                }
                string iccCheckFileName = FeatureManager.GetIccDestPath() + Path.GetFileName(colorFieldInfo.iccCheckFilePath);
                Logger.LoggerDebug("fullDestIccCheckFileName:" + iccCheckFileName);
                // Unlike the per-mode copies, a failure here reaches the outer catch and leaves
                // the flag unset, so the next start repeats every copy.
                File.Copy(workDirectory + colorFieldInfo.iccCheckFilePath, iccCheckFileName, true);
                FeatureManager.UpdateIccFlag(1);
            }
            catch (Exception ex)
            {
                Logger.LoggerError("UpdateIccFile Exception:" + ex.Message);
            }
        }

        static private void FirstInstallHandle()
        {
            Logger.LoggerInfo("FirstInstallHandle!");
            ColorFieldInfo colorFieldInfo = new ColorFieldInfo();
            if (!FeatureManager.GetColorFieldInfo(ref colorFieldInfo))
            {
                Logger.LoggerError("GetColorFieldInfo Failed!");
                return;
            }
            // Returning here keeps the first-use state at TYPE_YES, so the default mode is applied
            // again on the next start.
            if (FunctionApi.SetColorField(colorFieldInfo.colorFieldDefaultMode) != ResultT.RET_OK)
            {
                Logger.LoggerError("SetColorField failed, mode is " + colorFieldInfo.colorFieldDefaultMode);
                return;
            }
            if (ConfigApi.SetColorFieldCurrentMode(colorFieldInfo.colorFieldDefaultMode) != ResultT.RET_OK)
            {
                Logger.LoggerError("SetColorFieldCurrentMode failed, mode is " + colorFieldInfo.colorFieldDefaultMode);
            }
            // Reached even when storing the current mode failed, so first use is cleared once the
            // mode itself was applied.
            if (FeatureManager.SetFirstUseState(FeatureType.TYPE_COLOR_FIELD, SupportType.TYPE_NO) != ResultT.RET_OK)
            {
                Logger.LoggerError("SetFirstUseState is TYPE_NO failed");
            }
        }

        static public void InitColorField()
        {
            if (!FeatureManager.IsSupportColorField())
            {
                return;
            }

            UpdateIccFile();
            // Each failure returns before first-use handling, so the default mode is applied only
            // after init and the ICC sync both succeed.
            if (FunctionApi.InitColorField() != ResultT.RET_OK)
            {
                Logger.LoggerError("InitColorField failed");
                return;
            }
            if (!FunctionApi.SyncCurrentModeIccFile())
            {
                Logger.LoggerError("SyncCurrentModeIccFile failed");
                return;
            }
            if (FeatureManager.IsFirstUse(FeatureType.TYPE_COLOR_FIELD) == SupportType.TYPE_YES)
            {
                FirstInstallHandle();
            }
        }
    }
}
