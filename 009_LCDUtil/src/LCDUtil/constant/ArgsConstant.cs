/*
 * Compile-time string constants, inlined into any code that references them.
 */
namespace LCDUtil.constant
{
    public class ArgsConstant
    { 
        public const string MonitorMode = "lcd_monitor_mode#0";
        public const string syncColorField = "syncColorField";

    }
}
