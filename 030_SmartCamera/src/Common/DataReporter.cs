/*
 * Sends feature-usage events for the camera card and its settings. Five methods pass a fixed event
 * ID, a key ("Source" or "Option") and a text value to DataReport.ReportMsg. BeautyPerson instead
 * goes through the native event API: it creates an event, attaches a STATUS integer, reports it
 * and destroys it, in that order. Every method holds the same static lock while reporting, so
 * reports made from different threads run one at a time.
 */
using BelvaRel;
using BelvaRel.Util;
using System;
using System.Runtime.InteropServices;

namespace SmartCamera.Common
{
    internal class DataReporter
    {
        /// <summary>
        /// Shared by every report method in the class, so only one report is in progress at any
        /// moment.
        /// </summary>
        private static readonly object locker = new object();
        private const string CUSTOM_BACKGROUND_ID = "631770007";
        private const string FOCUS_PERSON_ID = "631770008";
        private const string CORRECT_SIGHT_ID = "631770009";
        private const string OPEN_CAMERA_UI_ID = "631770010";
        private const string OPEN_SECOND_PAGE_ID = "631770011";
        /// <summary>
        /// Unlike the string IDs above, this one is numeric because it is passed to the native
        /// HiEventCreate rather than to DataReport.
        /// </summary>
        private const uint BEAUTY_PERSON_ID = 992612800;

        private const string SOURCE_KEY = "Source";
        private const string OPTION_KEY = "Option";

        [DllImport("hievent.dll", EntryPoint = "HiEventCreate")]
        public static extern IntPtr HiEventCreate(uint eventid);

        [DllImport("hievent.dll", EntryPoint = "HiEventReport")]
        public static extern IntPtr HiEventReport(IntPtr hievent);

        [DllImport("hievent.dll", EntryPoint = "HiEventDestroy")]
        public static extern IntPtr HiEventDestroy(IntPtr hievent);

        [DllImport("hievent.dll", EntryPoint = "HiEventPutInteger", CharSet = CharSet.Ansi)]
        public static extern int HiEventPutInteger(IntPtr hievent, string key, UInt64 value);

        public static void OpenCameraUI()
        {
            lock (locker)
            {
                DataReport.ReportMsg(OPEN_CAMERA_UI_ID, SOURCE_KEY, "SmartCamera");
            }
        }

        public static void OpenSecondPage()
        {
            lock (locker)
            {
                DataReport.ReportMsg(OPEN_SECOND_PAGE_ID, SOURCE_KEY, "SmartCamera");
            }
        }

        public static void CorrectSight(bool isOpen)
        {
            // The toggle state is reported as the text "open" or "close" under the Option key.
            string option = isOpen ? "open" : "close";
            lock (locker)
            {
                DataReport.ReportMsg(CORRECT_SIGHT_ID, OPTION_KEY, option);
            }
        }

        public static void BeautyPerson(bool isOpen)
        {
            // The native event carries the state as an integer: 1 when turned on, 0 when turned
            // off.
            UInt64 option = 0;
            if (isOpen)
            {
                option = 1;
            }

            lock (locker)
            {
                // The handle from HiEventCreate is used by the put and report calls and then
                // released by HiEventDestroy; all four calls sit inside the lock, so no other
                // report can run between them.
                IntPtr pEvent = HiEventCreate(BEAUTY_PERSON_ID);
                HiEventPutInteger(pEvent, "STATUS", option);
                HiEventReport(pEvent);
                HiEventDestroy(pEvent);
            }
        }

        public static void FocusPerson(bool isOpen)
        {
            string option = isOpen ? "open" : "close";
            lock (locker)
            {
                DataReport.ReportMsg(FOCUS_PERSON_ID, OPTION_KEY, option);
            }
        }

        public static void CustomBackground(int mode)
        {
            lock (locker)
            {
                // The mode number is sent as its decimal text; for example, mode 2 becomes "2".
                DataReport.ReportMsg(CUSTOM_BACKGROUND_ID, OPTION_KEY, mode.ToString());
            }
        }
    }
}
