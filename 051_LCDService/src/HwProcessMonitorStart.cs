/*
 * Runs CheckPalletIsRun.PalletIsRun once on a timer thread, ten seconds after TimerImplement is
 * called, and catches any exception it throws.
 */
using System;

namespace LCD_Service
{
    public class HwProcessMonitorStart
    {
        private static System.Threading.Timer autoEvent;

        public static void TimerImplement()
        {
            // A period of -1 makes the timer fire only once, and the static field keeps it
            // referenced until then.
            autoEvent = new System.Threading.Timer(OnBlueScreenCheck, null, 10000, -1);
        }

        public static void OnBlueScreenCheck(object state)
        {
            try
            {
                CheckPalletIsRun.PalletIsRun();
            }
            catch (Exception EX)
            {
                string c = EX.Message;
            }
        }
    }
}
