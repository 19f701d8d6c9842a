/*
 * Tests AgendaLoop.FindLoopEvent, which takes a list of repeating agenda entries by ref and leaves
 * only those whose RRULE-style cycleRule falls on the asked day. Each case builds one loop entry
 * lasting an hour and checks whether it survives. In the last two cases, with calendarType "1",
 * the rule's month and day are not read as Gregorian dates: neither tested day is August 15. One
 * further test covers an occurrence that crosses midnight.
 */
using System;
using System.Collections.Generic;
using NS_CardAgenda;
using Xunit;

namespace Cards2.Tests
{
    /// <summary>
    /// The repeat rules (cycleRule) of the agenda, as the card and the calendar window ask for one day's entries.
    /// </summary>
    public class AgendaLoopTests
    {
        /// <summary>
        /// Builds a one-entry list of type Type_Loop; the list is passed by ref, so the returned
        /// list is whatever FindLoopEvent left in the variable.
        /// </summary>
        private static List<AgendaDetail> LoopEventsOn(string rule, string calendarType, string start, string end, DateTime day)
        {
            List<AgendaDetail> list = new List<AgendaDetail>
            {
                new AgendaDetail { title = "t", type = CardAgenda.Type_Loop, cycleRule = rule, calendarType = calendarType, startTime = start, endTime = end }
            };
            AgendaLoop.FindLoopEvent(ref list, day);
            return list;
        }

        [Theory]
        [InlineData("FREQ=DAILY;INTERVAL=2", "0", "20240101T100000", "2024-01-05", true)]
        [InlineData("FREQ=DAILY;INTERVAL=2", "0", "20240101T100000", "2024-01-04", false)]
        [InlineData("FREQ=DAILY;INTERVAL=2;COUNT=3", "0", "20240101T100000", "2024-01-05", true)]
        [InlineData("FREQ=DAILY;INTERVAL=2;COUNT=3", "0", "20240101T100000", "2024-01-07", false)]
        [InlineData("FREQ=DAILY;UNTIL=20240103T000000Z", "0", "20240101T100000", "2024-01-02", true)]
        [InlineData("FREQ=DAILY;UNTIL=20240103T000000Z", "0", "20240101T100000", "2024-01-04", false)]
        [InlineData("FREQ=WEEKLY;BYDAY=MO,WE", "0", "20240101T100000", "2024-01-03", true)]
        [InlineData("FREQ=WEEKLY;BYDAY=MO,WE", "0", "20240101T100000", "2024-01-04", false)]
        [InlineData("FREQ=WEEKLY;INTERVAL=2;BYDAY=MO", "0", "20240101T100000", "2024-01-08", false)]
        [InlineData("FREQ=MONTHLY", "0", "20240115T100000", "2024-03-15", true)]
        [InlineData("FREQ=MONTHLY;BYDAY=2TU", "0", "20240109T100000", "2024-02-13", true)]
        [InlineData("FREQ=MONTHLY;BYDAY=-1FR", "0", "20240126T100000", "2024-02-23", true)]
        [InlineData("FREQ=MONTHLY;BYDAY=-1FR", "0", "20240126T100000", "2024-02-16", false)]
        [InlineData("FREQ=YEARLY", "0", "20200210T100000", "2024-02-10", true)]
        [InlineData("FREQ=YEARLY;BYMONTH=8;BYMONTHDAY=15", "1", "20230929T100000", "2024-09-17", true)]
        [InlineData("FREQ=YEARLY;BYMONTH=8;BYMONTHDAY=15", "1", "20230929T100000", "2024-09-16", false)]
        public void FindLoopEvent_KeepsTheEntryOnlyOnDaysItsRuleHits(string rule, string calendarType, string start, string day, bool hit)
        {
            // Substring(0, 9) keeps "YYYYMMDDT", so "20240101T100000" gets the end
            // "20240101T110000", one hour later on the same day.
            string end = start.Substring(0, 9) + "110000";

            // Examples: INTERVAL=2 from Jan 1 hits Jan 1, 3 and 5, so Jan 5 hits and Jan 4 does
            // not; with COUNT=3, Jan 7 would be a fourth hit. Jan 1 2024 is a Monday, so the
            // biweekly Monday rule skips Jan 8. The last Friday of Feb 2024 is the 23rd, not the
            // 16th.
            List<AgendaDetail> found = LoopEventsOn(rule, calendarType, start, end, DateTime.Parse(day));

            Assert.Equal(hit ? 1 : 0, found.Count);
        }

        [Fact]
        public void FindLoopEvent_CutsAnOccurrenceRunningPastMidnightToTheDayAsked()
        {
            // Every third day from Jan 1 22:00 to Jan 2 02:00 gives occurrences starting Jan 1,
            // Jan 4 and Jan 7; Jan 5 is touched only by the Jan 4 occurrence's part after
            // midnight.
            List<AgendaDetail> found = LoopEventsOn("FREQ=DAILY;INTERVAL=3", "0", "20240101T220000", "20240102T020000", new DateTime(2024, 1, 5));

            AgendaDetail part = Assert.Single(found);
            // The returned piece is expected to be the tail part, and not also the head.
            Assert.True(part.m_isTail);
            Assert.False(part.m_isHead);
            // The piece's start is compared with the asked day's midnight converted by
            // ToUniversalTime.
            Assert.True(AgendaLoop.sameDay(part.GetStartTime(), new DateTime(2024, 1, 5).ToUniversalTime()));
        }
    }
}
