/*
 * Forwards user-click and mode-switch or audition reports to the native DataReporterWraper. Every
 * call is serialized through one static lock, and the numeric mode and audition values are sent as
 * decimal strings.
 */
namespace PriteRa.Common
{
    class DataReporter
    {
        private static readonly object locker = new object();

        public static void ReportUserClickOperation(string action)
        {
            lock (locker)
            {
                BridaFenClientW.DataReporterWraper.ReportUserClickOperation(action);
                return;
            }
        }

        public static void ReportModeSwitchOrAudition(string type, int mode, int isAudition)
        {
            lock (locker)
            {
                string strMode = mode.ToString();
                string strAudition = isAudition.ToString();
                BridaFenClientW.DataReporterWraper.ReportModeSwitchOrAudition(type, strMode, strAudition);
            }
        }
    }
}
