using BelvaRel.Util;
using System;

namespace SmartSound.Common
{
    /// <summary>
    /// Sends usage statistics events through DataReport. The event IDs, keys and values below are
    /// fixed strings that go out as they stand.
    /// </summary>
    class DataReporter
    {
        private static readonly object locker = new object();

        /// <summary>
        /// The event ID for open BridaFen.
        /// </summary>
        private const string SMART_SOUND_OPEN_BRIDAFEN = "624000052";

        /// <summary>
        /// The key for ID OPEN_BRIDAFEN
        /// </summary>
        private const string SMART_SOUND_OPEN_BRIDAFEN_KEY = "Sourse";

        /// <summary>
        /// The value for key Source.
        /// </summary>
        private const string SMART_SOUND_OPEN_BRIDAFEN_KEY_VALUE = "SmartSound";

        /// <summary>
        /// The event ID for microphone.
        /// </summary>
        private const string SMART_SOUND_MICRO_PHONE_MODE = "624000051";

        /// <summary>
        /// The name of Type key
        /// </summary>
        private const string SMART_SOUND_MICRO_PHONE_MODE_TYPE = "Type";

        /// <summary>
        /// The name of Type value
        /// </summary>
        private const string SMART_SOUND_MICRO_PHONE_MODE_TYPE_VALUE = "Microphone";

        /// <summary>
        /// The name of Mode key
        /// </summary>
        private const string SMART_SOUND_MICRO_PHONE_MODE_MODE = "Mode";

        /// <summary>
        /// The name of Audition key
        /// </summary>
        private const string SMART_SOUND_MICRO_PHONE_MODE_AUDITION = "Audition";

        /// <summary>
        /// The value of audition.
        /// </summary>
        private const string SMART_SOUND_MICRO_PHONE_MODE_AUDITION_VALUE = "0";
        /// <summary>
        /// Report "BridaFen is Open" event
        /// </summary>
        public static void OpenBridaFen()
        {
            // The shared lock lets only one report run at a time across both methods.
            lock (locker)
            {
                DataReport.ReportMsg(SMART_SOUND_OPEN_BRIDAFEN, SMART_SOUND_OPEN_BRIDAFEN_KEY, SMART_SOUND_OPEN_BRIDAFEN_KEY_VALUE);
            }
        }

        /// <summary>
        /// Report "MicroPhone mode" event
        /// </summary>
        /// <param name="value"></param>
        public static void MicroPhoneMode(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsgThreeValues(
                    SMART_SOUND_MICRO_PHONE_MODE, SMART_SOUND_MICRO_PHONE_MODE_TYPE,
                    SMART_SOUND_MICRO_PHONE_MODE_TYPE_VALUE, SMART_SOUND_MICRO_PHONE_MODE_MODE,
                    value, SMART_SOUND_MICRO_PHONE_MODE_AUDITION,
                    SMART_SOUND_MICRO_PHONE_MODE_AUDITION_VALUE);
            }
        }
    }
}
