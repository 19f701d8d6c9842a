/*
 * Runs the color-field startup between FunctionApi.Init and FunctionApi.Fini; a failed Init skips
 * everything, and an exception from InitColorField bypasses Fini and reaches the catch in Main.
 */
using LCDUtil;
using LCDUtil.CSharpAdapter;

namespace MonitorManageStart
{
    public class MonitorStart
    {
        static public void Start(string[] args)
        {
            ResultT ret = FunctionApi.Init();
            if (ret != ResultT.RET_OK)
            {
                Logger.LoggerError("FunctionApi Init Failed, ret is " + ret);
                return;
            }

            /* color field deal */
            ColorFieldStartHandler.InitColorField();
            /* color field deal */

            ret = FunctionApi.Fini();
            if (ret != ResultT.RET_OK)
            {
                Logger.LoggerError("FunctionApi Fini Failed, ret is " + ret);
                return;
            }
        }
    }
}
