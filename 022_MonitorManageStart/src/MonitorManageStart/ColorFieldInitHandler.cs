/*
 * Copies the color-field ICC files out of the executable's folder and applies the default
 * color-field mode once, on the path Main takes when the framework type is not CSHARP.
 * InitColorField returns early unless the feature is supported and its info loads. It then copies
 * the ICC files, stores the set type and reset mode, and finally switches to the default mode. Two
 * persisted flags make each one-time step repeat on later starts until it succeeds: the ICC update
 * flag and the first-default-adjust flag.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using LCDUtil;
using LCDUtil.CSharpAdapter;
using LCDUtil.Tools;
using LCDUtil.TriggerTask;


namespace MonitorManageStart
{
    class ColorFieldInitHandler
    {
        /// <summary>
        /// Native mode switch; the ICC and check-file paths go in as StringBuilders, and a return
        /// equal to (int)ResultT.RET_OK means success.
        /// </summary>
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetColorFieldMode(int mode, StringBuilder pIccFilePath,  StringBuilder pIccCheckFilePath);

        static private void UpdateIccFile(ColorFieldInfo colorFieldInfo)
        {
            try
            {
                // Flag 1 means an earlier run finished every copy; it is set only at the end of
                // the try, so an exception in any copy leaves it unset and the whole copy runs
                // again on the next start.
                if (FeatureManager.GetIccUpdateFlag() == 1)
                {
                    Logger.LoggerInfo("Icc File Already Updated.");
                    return ;
                }
                if (colorFieldInfo.colorFieldModeInfoList.Count <= 0)
                {
                    Logger.LoggerError("ColorFileInfo Empty!");
                    return ;
                }
                string filePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                string filename = System.IO.Path.GetFileName(filePath);
                // Strips the file name and its separator, e.g. C:\App\Start.exe gives C:\App;
                // element.iccFile is appended to this as it stands.
                string workDirectory = filePath.Substring(0, filePath.Length - filename.Length - 1);
                Logger.LoggerDebug("Get work directory:" + workDirectory);

                string fullDestIccFileName = "";
                foreach (ColorFieldModeInfo  element in colorFieldInfo.colorFieldModeInfoList)
                {
                    fullDestIccFileName = FeatureManager.GetIccDestPath() + Path.GetFileName(element.iccFile);
                    if (fullDestIccFileName.Equals(""))
                    {
                        Logger.LoggerError("fullDestIccFileName Error,mode:" + element.mode.ToString());
                        continue;
                    }
                    File.Copy(workDirectory + element.iccFile, fullDestIccFileName, true);
                }
                string iccCheckFileName = FeatureManager.GetIccDestPath() + Path.GetFileName(colorFieldInfo.iccCheckFilePath);
                File.Copy(workDirectory + colorFieldInfo.iccCheckFilePath, iccCheckFileName, true);
                FeatureManager.UpdateIccFlag(1);
            }
            catch (Exception ex)
            {
                Logger.LoggerError("UpdateIccFile Exception:" + ex.Message);
            }
        }
        static private void HandleFirstInstall(ColorFieldInfo colorFieldInfo)
        {
            if (ColorConfig.GetIsColorFieldFirstDefaultAdjust(1) == 0)
            {
                return;
            }
            StringBuilder builder = new StringBuilder(ColorFieldUtil.GetFullDestIccFileName(colorFieldInfo.colorFieldDefaultMode));
            StringBuilder builderCheck = new StringBuilder(FeatureManager.GetIccDestPath() + Path.GetFileName(colorFieldInfo.iccCheckFilePath));

            // The first-adjust flag is cleared only on RET_OK, so a failed switch is retried on
            // the next start.
            if (SetColorFieldMode((int)colorFieldInfo.colorFieldDefaultMode, builder, builderCheck) == (int)ResultT.RET_OK)
            {
                ColorConfig.SetGetCurrentColorFieldMode((int)colorFieldInfo.colorFieldDefaultMode);
                ColorConfig.SetIsColorFieldFirstDefaultAdjust(0);
            }
        }
        static public void InitColorField()
        {
            if (!FeatureManager.IsSupportColorField())
            {
                return;
            }
            ColorFieldInfo colorFieldInfo = new ColorFieldInfo();
            if (!FeatureManager.GetColorFieldInfo(ref colorFieldInfo))
            {
                Logger.LoggerError("GetColorFieldInfo Failed!");
                return;
            }

            UpdateIccFile(colorFieldInfo);
            ColorConfig.SetColorFieldSetType((int)colorFieldInfo.colorFieldSetType);
            ColorConfig.SetResetColorFieldMode((int)colorFieldInfo.colorFieldResetMode);
            HandleFirstInstall(colorFieldInfo);
        }
    }
}
