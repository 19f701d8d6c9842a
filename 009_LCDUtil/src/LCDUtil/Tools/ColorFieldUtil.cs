/*
 * Answers three questions about a ColorFieldMode from FeatureManager's colour-field configuration:
 * which ICC file goes at the destination path, whether the mode supports the control centre, and
 * whether its mode-switch menu is shown. Each call fetches the configuration afresh and scans its
 * mode list for the first entry with that mode.
 */
using System;
using System.IO;

namespace LCDUtil.Tools
{
    public class ColorFieldUtil
    {
        public static string GetFullDestIccFileName(ColorFieldMode mode)
        {
            // Stays empty when no mode matches. Path.GetFileName of "" is "", so the result is
            // then the bare destination path.
            var iccFileName = "";

            var colorInfo = new ColorFieldInfo();
            if (!FeatureManager.GetColorFieldInfo(ref colorInfo))
            {
                Logger.LoggerError("GetColorFieldInfo Failed!");
                return "";
            }
            foreach (var colorFieldModeInfo in colorInfo.colorFieldModeInfoList)
            {
                if (colorFieldModeInfo.mode == mode)
                {
                    iccFileName = colorFieldModeInfo.iccFile;
                    break;
                }
            }

            // Only the file-name part of iccFile is kept. It is joined to GetIccDestPath by plain
            // concatenation, so that path must supply any separator.
            return FeatureManager.GetIccDestPath() + Path.GetFileName(iccFileName);
        }

        /// <summary>
        ///     专家模式 是否支持控制中心
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool IsSupportControlCenter(ColorFieldMode mode)
        {
            // A failed fetch, no matching mode and any exception all give false.
            try
            {
                var colorFieldInfoList = new ColorFieldInfo();
                if (!FeatureManager.GetColorFieldInfo(ref colorFieldInfoList))
                {
                    Logger.LoggerError("GetControlCenter Failed!");
                    return false;
                }

                foreach (var colorFieldModeInfo in colorFieldInfoList.colorFieldModeInfoList)
                {
                    if (colorFieldModeInfo.mode == mode)
                    {
                        return colorFieldModeInfo.controlCenter;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("GetControlCenter Failed,msg is " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// 专家模式是否显示模式切换菜单
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool IsMenuShow(ColorFieldMode mode)
        {
            // Same scan as IsSupportControlCenter, but returns menuShow. A failed fetch, no match
            // or an exception gives false.
            try
            {
                var colorFieldInfoList = new ColorFieldInfo();
                if (!FeatureManager.GetColorFieldInfo(ref colorFieldInfoList))
                {
                    Logger.LoggerError("GetMenuShow Failed!");
                    return false;
                }
                foreach (var colorFieldModeInfo in colorFieldInfoList.colorFieldModeInfoList)
                {
                    if (colorFieldModeInfo.mode == mode)
                    {
                        return colorFieldModeInfo.menuShow;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("GetMenuShow Failed,msg is " + e.Message);
            }

            return false;
        }
    }
}
