using Logger = BelvaRel.Util.Logger;

namespace OobeMain.Common
{
    /// <summary>
    /// Usage statistics of the first-run pages, written to the log.
    /// </summary>
    internal class DataReport
    {
        public static void ReportButtonClickMsg(string buttonName)
        {
            Logger.Warn("[DataReport] button click: " + buttonName);
        }

        public static void ReportShortcutMsg(int count, string appNames)
        {
            Logger.Warn(string.Format("[DataReport] shortcuts created: {0}, {1}", count, appNames));
        }
    }
}
