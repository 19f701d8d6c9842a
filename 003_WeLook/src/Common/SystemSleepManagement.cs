/*
 * Wraps SetThreadExecutionState. PreventSleep sets a continuous requirement that keeps the system,
 * and optionally the display, awake until ResotreSleep clears it by passing ES_CONTINUOUS alone.
 */
using System.Runtime.InteropServices;

namespace WeLook.Common
{
    /// <summary>
    /// Keeps the machine (and optionally the display) awake while recording.
    /// </summary>
    class SystemSleepManagement
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        /// <summary>
        /// The execution state belongs to the calling thread, so the restore has to run on the
        /// thread that prevented sleep.
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint flags);

        public static void PreventSleep(bool includeDisplay)
        {
            if (includeDisplay)
                SetThreadExecutionState(ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED | ES_CONTINUOUS);
            else
                SetThreadExecutionState(ES_SYSTEM_REQUIRED | ES_CONTINUOUS);
        }

        public static void ResotreSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS);
        }
    }
}
