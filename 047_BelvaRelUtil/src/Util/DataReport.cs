/*
 * Turns each call into one native usage event: the public overloads pack their key/value arguments
 * into pairs and pass them with a numeric event id to Report. Report creates the event, adds every
 * pair, sends it and destroys it, in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BelvaRel.Util
{
    /// <summary>
    /// Usage statistics: each report becomes one event of the native hievent API, its key/value
    /// pairs added as strings in the order given.
    /// </summary>
    public class DataReport
    {
        [DllImport("hievent.dll", EntryPoint = "HiEventCreate")]
        private static extern IntPtr HiEventCreate(uint eventid);

        [DllImport("hievent.dll", EntryPoint = "HiEventPutString", CharSet = CharSet.Ansi)]
        private static extern int HiEventPutString(IntPtr hievent, string key, string value);

        [DllImport("hievent.dll", EntryPoint = "HiEventReport")]
        private static extern IntPtr HiEventReport(IntPtr hievent);

        [DllImport("hievent.dll", EntryPoint = "HiEventDestroy")]
        private static extern IntPtr HiEventDestroy(IntPtr hievent);

        public static void ReportMsg(string id, string key, string value)
        {
            // uint.Parse throws FormatException for a non-numeric id and OverflowException for a
            // value outside 0..4294967295, before any native call is made.
            Report(uint.Parse(id), new KeyValuePair<string, string>(key, value));
        }

        public static void ReportMsgTwoValues(string id, string key1, string value1, string key2, string value2)
        {
            Report(uint.Parse(id), new KeyValuePair<string, string>(key1, value1),
                new KeyValuePair<string, string>(key2, value2));
        }

        public static void ReportMsgThreeValues(string id, string key1, string value1, string key2, string value2,
            string key3, string value3)
        {
            Report(uint.Parse(id), new KeyValuePair<string, string>(key1, value1),
                new KeyValuePair<string, string>(key2, value2), new KeyValuePair<string, string>(key3, value3));
        }

        public static void ReportMsgMultipleValuesByHiview(ulong id, Dictionary<string, string> keyValues)
        {
            // The pairs follow the dictionary's enumeration order. In the default unchecked
            // context the cast keeps only the low 32 bits, so an id of 4294967297 is reported as
            // 1.
            Report((uint)id, new List<KeyValuePair<string, string>>(keyValues).ToArray());
        }

        private static void Report(uint id, params KeyValuePair<string, string>[] keyValues)
        {
            IntPtr hievent = HiEventCreate(id);
            foreach (KeyValuePair<string, string> pair in keyValues)
            {
                HiEventPutString(hievent, pair.Key, pair.Value);
            }
            // The event is sent only after every string has been put, and destroyed last; the
            // status values the native calls return are not looked at.
            HiEventReport(hievent);
            HiEventDestroy(hievent);
        }
    }
}
