/*
 * Works out which repeating agendas occur on a given day and turns them into that day's entries.
 * FindLoopEvent reads each agenda's cycleRule, a semicolon-separated list of KEY=value parts
 * (FREQ, BYDAY, BYMONTH, BYMONTHDAY, INTERVAL, COUNT, UNTIL), and decides per frequency whether
 * the day is an occurrence. A single-day agenda is kept as the same object. For a multi-day
 * agenda, the RoundStart helpers list candidate start days in the window ending on the day, the
 * interval filters them, and the Get...EventCount helpers check COUNT. Each survivor becomes a
 * copy cut down to that day by setTime. days and weeks give the calendar-day and Sunday-based week
 * differences all of this relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NS_Common;

namespace NS_CardAgenda
{
    /// <summary>
    /// Day arithmetic and the repeat rules (cycleRule) of the agenda, used by CardAgenda and the calendar window.
    /// </summary>
    public static class AgendaLoop
    {
        /// <summary>
        /// isFirstDayOfWeek compares this case-insensitively with DayOfWeek names, so weeks, and
        /// every weekly interval test, run Sunday to Saturday.
        /// </summary>
        private static string sm_firstDayOfWeek = "Sunday";

        #region normal function
        /// <summary>
        /// True when the agenda touches dt's calendar day. A single-day agenda matches only its own
        /// date. A longer one matches if it starts within the day, ends after that midnight and no
        /// later than the next, or runs across the whole day. Example: 22:00 Monday to 02:00
        /// Wednesday matches Tuesday through the third test. An end exactly at dt's midnight does
        /// not count for dt.
        /// </summary>
        public static bool HasNormalAgenda(DateTime dt, AgendaDetail a)
        {
            DateTime start = a.GetStartTime();
            DateTime end = a.GetEndTime();

            if (sameDay(start, end))
            {
                return sameDay(start, dt);
            }

            DateTime today = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
            DateTime tomorrow = today.AddDays(1);
            bool found = false;
            if (start >= today && start < tomorrow)
            {
                found = true;
            }
            else if (end > today && end <= tomorrow)
            {
                found = true;
            }
            else if (start < today && end > tomorrow)
            {
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Keeps only non-null Type_Loop entries, in order, and sets m_multiDays on those whose
        /// start and end fall on different dates; this method never clears the flag. The caller's
        /// variable is pointed at a new list, and the list passed in keeps its contents.
        /// </summary>
        public static void filterLoopList(ref List<AgendaDetail> loopList)
        {
            List<AgendaDetail> dest = new List<AgendaDetail>();

            for (int i = 0; i < loopList.Count; i++)
            {
                AgendaDetail detail = loopList[i];
                if (detail == null || detail.type != CardAgenda.Type_Loop)
                    continue;
                DateTime start = detail.GetStartTime();
                DateTime end = detail.GetEndTime();
                if (!sameDay(start, end))
                    detail.m_multiDays = true;
                dest.Add(detail);
            }
            loopList = dest;
        }

        /// <summary>
        /// Whole calendar days from early to later, ignoring the time of day: 23:59 Monday to 00:01
        /// Tuesday gives 1. Swapped arguments give the negative value through the recursion, so
        /// days(Tuesday, Monday) is -1.
        /// </summary>
        public static int days(DateTime early, DateTime later)
        {
            if (early > later)
                return -1 * days(later, early);

            DateTime dt1 = new DateTime(early.Year, early.Month, early.Day, 0, 0, 0);
            DateTime dt2 = new DateTime(later.Year, later.Month, later.Day, 0, 0, 0);

            return (int)((dt2 - dt1).TotalDays);
        }

        /// <summary>
        /// Gives the 7-day block of the month that dt falls in: days 1-7 give 1, 8-14 give 2, up to
        /// 22-28 giving 4, and days 29-31 give -1. For a weekday this is its ordinal in the month,
        /// e.g. a Monday on the 16th is the third. dt is passed by ref but not changed.
        /// </summary>
        public static int GetWeekdayIndexInMonth(ref DateTime dt)
        {
            int day = dt.Day;
            if (day <= 7)
                return 1;
            else if (day <= 14)
                return 2;
            else if (day <= 21)
                return 3;
            else if (day <= 28)
                return 4;
            return -1;
        }

        public static bool sameDay(DateTime day1, DateTime day2)
        {
            if (day1.Year == day2.Year && day1.Month == day2.Month && day1.Day == day2.Day)
                return true;
            return false;
        }

        public static bool sameMonth(DateTime mon1, DateTime mon2)
        {
            if (mon1.Year == mon2.Year && mon1.Month == mon2.Month)
                return true;
            return false;
        }

        /// <summary>
        /// Splits a monthly BYDAY value into an ordinal and a two-letter weekday. A three-character
        /// value like "3MO" gives 3 and "MO", and one whose first character is not a digit fails
        /// int.Parse and returns false. Otherwise a value containing "-1", like "-1FR", gives -1
        /// and the two characters after the sign. Anything else, such as "MO" or "MO,WE", returns
        /// false and leaves idx and weekday untouched.
        /// </summary>
        private static bool parseByDayMonthly(string byday, ref int idx, ref string weekday)
        {
            if (byday.Length == 3)
            {
                try
                {
                    idx = int.Parse(byday.Substring(0, 1));
                }
                catch
                {
                    return false;
                }
                weekday = byday.Substring(1, 2).ToUpper();
                return true;
            }
            else if (byday.Contains("-1"))
            {
                idx = -1;
                weekday = byday.Substring(2, 2).ToUpper();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shapes a copy of a multi-day agenda into its slice for today; offset says which day of
        /// the span this is, counted from 1. Day 1 runs from the original start time to 23:59:59
        /// and is marked head. Day span runs from midnight to the original end time and is marked
        /// tail. Any day between becomes a full day from midnight to 23:59:59, so span 3 with
        /// offset 2 gives a full day. Because offset 1 is tested first, a span of 1 would be
        /// treated as a head.
        /// </summary>
        private static void setTime(int offset, int span, DateTime today, DateTime start, DateTime end, ref AgendaDetail ag)
        {
            DateTime dayBegin = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);
            DateTime dayEnd = dayBegin.AddSeconds(24 * 3600 - 1);

            if (offset == 1)
            {
                ag.SetStartTime(new DateTime(dayBegin.Year, dayBegin.Month, dayBegin.Day, start.Hour, start.Minute, start.Second));
                ag.SetEndTime(dayEnd);
                ag.m_isHead = true;
            }
            else if (offset == span)
            {
                ag.SetStartTime(dayBegin);
                ag.SetEndTime(new DateTime(dayBegin.Year, dayBegin.Month, dayBegin.Day, end.Hour, end.Minute, end.Second));
                ag.m_isTail = true;
            }
            else
            {
                ag.isFullDay = 1;
                ag.SetStartTime(dayBegin);
                ag.SetEndTime(dayEnd);
            }
        }

        public static void FindLoopEvent(ref List<AgendaDetail> loopList, DateTime now)
        {
            if (loopList == null)
                return;

            // Holds loopList indexes of single-day agendas that occur today; those original
            // objects are appended to the result after the loop, while multi-day matches go into
            // originalLoop as copies.
            List<int> remove = new List<int>(); //add one and remove one , finally it will be the same size with before
            DateTime today = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            DateTime todayEnd = today.AddSeconds(24 * 3600 - 1);
            // Two-letter upper-case weekday code in the form used by BYDAY, e.g. Wednesday gives
            // "WE".
            string todayStr = now.DayOfWeek.ToString().ToUpper().Substring(0, 2);
            // Compared as a string with startDay, and neither side carries a leading zero.
            string targetDay = now.Day.ToString();
            // Receives the per-day copies of multi-day agendas and, at the end, the matched
            // single-day originals. It becomes the returned list, so every agenda that does not
            // occur today is dropped.
            List<AgendaDetail> originalLoop = new List<AgendaDetail>();
            for (int i = 0; i < loopList.Count; i++)
            {
                AgendaDetail detail = loopList[i];
                if (detail == null || detail.type != CardAgenda.Type_Loop)
                    continue;

                string rule = detail.cycleRule.ToUpper();
                DateTime tmpStart = detail.GetStartTime();
                DateTime tmpEnd = detail.GetEndTime();

                DateTime start = new DateTime(tmpStart.Year, tmpStart.Month, tmpStart.Day, 0, 0, 0);

                // Number of calendar dates the agenda touches: 22:00 Monday to 01:00 Wednesday
                // gives days 2, so span 3, and a same-day agenda gives 1. A span of 1 or less
                // selects the single-day path in each frequency branch below.
                int span = days(tmpStart, tmpEnd) + 1; // how much days between start data and end date

                string startDay = tmpStart.Day.ToString();
                string startWk = tmpStart.DayOfWeek.ToString().ToUpper().Substring(0, 2);

                string[] arrRule = rule.Split(';');

                if (arrRule == null || arrRule.Count() <= 0)
                    continue;

                // Only the year is compared here; an agenda starting later in the current year
                // passes and is stopped by the day, week, month or year offsets below.
                if (now.Year < tmpStart.Year)
                    continue;

                string byday = "";
                string bymonth = "";
                string bymonthday = "";
                string interval = "";
                string count = "";
                string until = "";
                // Each part is recognised only by its prefix, and a repeated key keeps its last
                // value. FREQ is not taken here: the branches below search the whole rule for it
                // with Contains.
                foreach (string s in arrRule)
                {
                    if (s == null)
                    {
                        continue;
                    }
                    if (s.StartsWith("BYDAY="))
                    {
                        byday = s.Substring("BYDAY=".Length);
                        continue;
                    }
                    if (s.StartsWith("BYMONTH="))
                    {
                        bymonth = s.Substring("BYMONTH=".Length);
                        continue;
                    }
                    if (s.StartsWith("BYMONTHDAY="))
                    {
                        bymonthday = s.Substring("BYMONTHDAY=".Length);
                        continue;
                    }
                    if (s.StartsWith("INTERVAL="))
                    {
                        interval = s.Substring("INTERVAL=".Length);
                        continue;
                    }
                    if (s.StartsWith("COUNT="))
                    {
                        count = s.Substring("COUNT=".Length);
                        continue;
                    }
                    if (s.StartsWith("UNTIL="))
                    {
                        until = s.Substring("UNTIL=".Length);
                        continue;
                    }
                }

                // -1 means no COUNT limit, and a COUNT that does not parse is treated the same
                // way.
                int intCount = -1;
                if (count.Length > 0)
                {
                    try
                    {
                        intCount = int.Parse(count);
                    }
                    catch
                    {
                        intCount = -1;
                    }
                }

                // This fallback is used when UNTIL is missing or does not parse. The branches
                // below test until.Length, not whether parsing worked, so an unparsable UNTIL
                // still selects the UNTIL checks and compares later days against this fallback.
                DateTime intUntil = new DateTime(1970, 1, 1);
                if (until.Length > 0)
                {
                    try
                    {
                        // A trailing Z is added when absent, so the text matches the format's
                        // final Z either way.
                        if (!until.EndsWith("Z"))
                        {
                            until = until + "Z";
                        }
                        intUntil = DateTime.ParseExact(until, "yyyyMMddTHHmmssZ",
                         System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch
                    {
                        intUntil = new DateTime(1970, 1, 1);
                    }
                }

                int intInterval = 1;
                if (interval.Length > 0)
                {
                    try
                    {
                        intInterval = int.Parse(interval);
                    }
                    catch
                    {
                        intInterval = 1;
                    }
                }
                // INTERVAL is forced to at least 1, so the modulo tests below never divide by zero
                // and the Get...EventCount loops always advance.
                if (intInterval <= 0)
                    intInterval = 1;

                if (rule.Contains("FREQ=DAILY")) // each day
                {
                    if (span <= 1)
                    {
                        // For a single-day daily rule, today occurs when it is on or after the
                        // start date and a multiple of INTERVAL days from it. Example: INTERVAL=3
                        // from a Monday gives Monday, Thursday, Sunday, and Thursday's offset of 3
                        // matches.
                        int offset = days(tmpStart, today);

                        if (offset < 0)
                            continue;

                        if (offset % intInterval == 0)
                        {
                            // GetDailyEventCount counts occurrences before today, so with COUNT=2
                            // the first occurrence (0 earlier) and the second (1 earlier) pass and
                            // the third (2 earlier) does not. With both COUNT and UNTIL, today
                            // must also be strictly before UNTIL. With UNTIL alone, the UNTIL day
                            // itself still passes.
                            if (intCount > 0 && until.Length > 0)
                            {
                                int cnt = GetDailyEventCount(tmpStart, today, intInterval);
                                if (cnt < intCount && today < intUntil)
                                {
                                    remove.Add(i);
                                }
                            }
                            else if (intCount > 0)
                            {
                                int cnt = GetDailyEventCount(tmpStart, today, intInterval);
                                if (cnt < intCount)
                                {
                                    remove.Add(i);
                                }
                            }
                            else if (until.Length > 0)
                            {
                                if (intUntil >= today)
                                {
                                    remove.Add(i);
                                }
                            }
                            else
                                remove.Add(i);
                        }
                    }
                    else
                    {
                        List<DateTime> roundlist = new List<DateTime>();
                        // For a multi-day daily rule, an occurrence covering today must have
                        // started within the last span days, so the candidates are the span dates
                        // ending today. Each is kept only if it lies on or after the start date
                        // and a multiple of INTERVAL days from it. Example: span 2 with INTERVAL=1
                        // keeps yesterday and today, so today gets two copies: the tail of
                        // yesterday's occurrence and the head of today's.
                        bool start1 = RoundStartDaily(today, span, ref roundlist);
                        if (!start1)
                            continue;
                        List<int> badDisRoundlist = new List<int>();
                        for (int count1 = 0; count1 < roundlist.Count(); count1++)
                        {
                            int offset = days(tmpStart, roundlist[count1]);
                            if (offset < 0 || (offset % intInterval != 0))
                                badDisRoundlist.Add(count1);
                        }

                        // Removal runs from the highest index down, so the indexes still to be
                        // removed stay valid.
                        for (int count2 = badDisRoundlist.Count() - 1; count2 >= 0; count2--)
                        {
                            roundlist.RemoveAt(badDisRoundlist[count2]);
                        }

                        if (intCount > 0)
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                // COUNT is checked per candidate: an occurrence starting on dt is
                                // included only while fewer than COUNT occurrences started before
                                // dt.
                                int cnt = GetDailyEventCount(tmpStart, dt, intInterval);
                                if (cnt >= intCount)
                                    continue;
                                // Turns the candidate start into today's day number within that
                                // occurrence. A start today gives 1 (head), and a start span-1
                                // days ago gives span (tail); span 3 starting two days ago gives
                                // 3.
                                int offsetDay = days(dt, today) + 1;
                                AgendaDetail detail1 = detail.copy();
                                setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail1);
                                originalLoop.Add(detail1);
                            }
                        }
                        else if (until.Length > 0)
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                // The occurrence's start day, not today, is compared with UNTIL,
                                // so an occurrence starting on or before UNTIL appears on all of
                                // its days.
                                if (dt <= intUntil)
                                {
                                    int offsetDay = days(dt, today) + 1;
                                    AgendaDetail detail1 = detail.copy();
                                    setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail1);
                                    originalLoop.Add(detail1);
                                }
                            }
                        }
                        else
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                int offsetDay = days(dt, today) + 1;
                                AgendaDetail detail1 = detail.copy();
                                setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail1);
                                originalLoop.Add(detail1);
                            }
                        }

                    }
                }
                else if (rule.Contains("FREQ=WEEKLY")) //weekly
                {
                    if (span <= 1)
                    {
                        // For a single-day weekly rule, today must be on or after the start, in a
                        // week whose Sunday-based distance from the start's week is a multiple of
                        // INTERVAL. Its two-letter code must also appear in BYDAY, matched as a
                        // substring. Example: BYDAY=MO,WE with INTERVAL=2 matches Wednesday two
                        // weeks after the start week but not one week after.
                        int offsetWk = weeks(tmpStart, today);
                        int offsetDay = days(tmpStart, today);
                        if (offsetDay < 0 || offsetWk % intInterval != 0)
                            continue;

                        if (!byday.Contains(todayStr))
                            continue;

                        // GetWeeklyEventCount counts matching days from the start up to but not
                        // including today, so today shows while that count is below COUNT. When
                        // COUNT is present, UNTIL is not consulted.
                        if (intCount > 0)
                        {
                            int cnt = GetWeeklyEventCount(today, tmpStart, byday, intInterval);
                            if (cnt < intCount)
                            {
                                remove.Add(i);
                            }
                        }
                        else if (until.Length > 0)
                        {
                            if (intUntil >= today)
                            {
                                remove.Add(i);
                            }
                        }
                        else
                            remove.Add(i);
                    }
                    else
                    {
                        List<DateTime> roundlist = new List<DateTime>();
                        // For a multi-day weekly rule, the candidates are dates in the span-long
                        // window ending today whose weekday is in BYDAY. Those before the start
                        // date or in a week off the INTERVAL are dropped, and each survivor is cut
                        // to today as in the daily branch.
                        bool start1 = RoundStartWeekly(byday, today, span, ref roundlist);
                        if (!start1)
                            continue;
                        List<int> badDisRoundlist = new List<int>();
                        for (int count2 = 0; count2 < roundlist.Count(); count2++)
                        {
                            int offsetWk = weeks(tmpStart, roundlist[count2]);
                            if (roundlist[count2] < start || offsetWk % intInterval != 0)
                                badDisRoundlist.Add(count2);
                        }

                        for (int count3 = badDisRoundlist.Count() - 1; count3 >= 0; count3--)
                        {
                            roundlist.RemoveAt(badDisRoundlist[count3]);
                        }

                        if (intCount > 0)
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                // Counts occurrences before the candidate start dt, so the
                                // candidate is kept only while it is among the first COUNT.
                                int cnt = GetWeeklyEventCount(dt, tmpStart, byday, intInterval);
                                if (cnt >= intCount)
                                    continue;
                                int offsetDay = days(dt, today) + 1;
                                AgendaDetail detail2 = detail.copy();
                                setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                originalLoop.Add(detail2);
                            }
                        }
                        else if (until.Length > 0)
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                if (dt <= intUntil)
                                {
                                    int offsetDay = days(dt, today) + 1;
                                    AgendaDetail detail2 = detail.copy();
                                    setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                    originalLoop.Add(detail2);
                                }
                            }
                        }
                        else
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                int offsetDay = days(dt, today) + 1;
                                AgendaDetail detail2 = detail.copy();
                                setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                originalLoop.Add(detail2);
                            }
                        }
                    }
                }
                else if (rule.Contains("FREQ=MONTHLY"))//monthly
                {
                    // BYMONTHDAY mode applies when BYMONTHDAY is present or when neither
                    // BYMONTHDAY nor BYDAY is. In this branch the BYMONTHDAY value itself is never
                    // read, only its length.
                    Boolean BYMONTHDAY = false;

                    if ((bymonthday.Length <= 0) && (byday.Length <= 0))
                    {
                        BYMONTHDAY = true;

                    }
                    else if (bymonthday.Length > 0)
                    {
                        BYMONTHDAY = true;
                    }
                    // Months from the start month to now's month: February of the year after a
                    // November start gives 12 + 2 - 11 = 3, which passes an INTERVAL of 3 or 1.
                    int offsetYear = now.Year * 12 + now.Month - (tmpStart.Year * 12 + tmpStart.Month);
                    int dayIndex = 0;
                    string dayWeek = "";
                    // BYDAY is parsed in every case but is only consulted when BYMONTHDAY mode is
                    // off.
                    bool BYDAY = parseByDayMonthly(byday, ref dayIndex, ref dayWeek);
                    if (span <= 1)
                    {
                        if (BYMONTHDAY)//2016.12.26修复部分安卓工具客户端写入的月循环忽略BYMONTHDAY的问题，若无BYMONTHDAY则按开始日期的dd执行月循环
                        {
                            // b starts as blocking and is cleared when COUNT or UNTIL allows the
                            // day, or when neither is set. GetMonthlyEventCountByMonthDay includes
                            // now's own day, hence cnt <= COUNT. Example: COUNT=3 monthly from the
                            // 10th counts 3 in the third month, which still shows, and 4 in the
                            // fourth, which is blocked. UNTIL must be strictly after today.
                            bool b = true;

                            if (intCount > 0)
                            {
                                int cnt = GetMonthlyEventCountByMonthDay(now, tmpStart, intInterval);
                                if (cnt <= intCount)
                                    b = false;
                            }
                            else if (until.Length > 0)
                            {
                                if (intUntil > today)
                                    b = false;
                            }
                            else
                                b = false;

                            // The day of month must equal the start's, compared as strings, in a
                            // month offset that is a non-negative multiple of INTERVAL; a start on
                            // the 31st therefore never matches in shorter months.
                            if ((startDay == targetDay) && (offsetYear >= 0) && (offsetYear % intInterval == 0) && !b)
                            {
                                remove.Add(i);
                            }
                        }
                        else if (BYDAY)
                        {
                            // For a negative ordinal, the day qualifies when a week later falls in
                            // the next month, i.e. it is among the month's last seven days;
                            // otherwise its 7-day block must equal the ordinal. The weekday
                            // compared is the start date's, not the one parsed from BYDAY.
                            // Example: "-1FR" matches a Friday on the 26th of a 30-day month.
                            int weekIndex = GetWeekdayIndexInMonth(ref now);
                            bool estate = false;
                            if (dayIndex < 0)
                            {
                                if (!now.AddDays(7).Month.Equals(now.Month))
                                    estate = true;
                                else
                                    estate = false;
                            }
                            else
                            {
                                estate = (weekIndex == dayIndex);
                            }
                            if ((offsetYear >= 0) && (offsetYear % intInterval == 0) &&
                                (startWk == todayStr) && estate)
                            {
                                bool b = true;

                                if (intCount > 0)
                                {
                                    // Today shows while the count from GetMonthlyEventCountByDay
                                    // is below COUNT; how that count treats negative and positive
                                    // ordinals is set out in the method.
                                    int cnt = GetMonthlyEventCountByDay(tmpStart, now, dayIndex, intInterval);
                                    if (cnt < intCount)
                                        b = false;
                                }
                                else if (until.Length > 0)
                                {
                                    if (intUntil > today)
                                        b = false;
                                }
                                else
                                    b = false;

                                if (!b)
                                    remove.Add(i);
                            }
                        }
                    }
                    else
                    {
                        if (BYMONTHDAY)
                        {
                            List<DateTime> roundlist = new List<DateTime>();
                            // For a multi-day rule by month day, the candidates are dates in the
                            // window ending today that fall on the start's day of month. Those
                            // before the start month, off the month INTERVAL, or before the start
                            // date are dropped.
                            bool start1 = RoundStartMonthlyByMonthDay(tmpStart.Day, span, today, ref roundlist);
                            if (!start1)
                                continue;
                            List<int> badDisRoundlist = new List<int>();
                            for (int count2 = 0; count2 < roundlist.Count(); count2++)
                            {
                                int loopmon = roundlist[count2].Year * 12 + roundlist[count2].Month - (tmpStart.Year * 12 + tmpStart.Month);
                                if (loopmon < 0)
                                    badDisRoundlist.Add(count2);
                                else if (loopmon % intInterval != 0)
                                    badDisRoundlist.Add(count2);
                                else if (roundlist[count2] < start)
                                    badDisRoundlist.Add(count2);
                            }

                            for (int count3 = badDisRoundlist.Count() - 1; count3 >= 0; count3--)
                            {
                                roundlist.RemoveAt(badDisRoundlist[count3]);
                            }

                            if (intCount > 0)
                            {
                                // COUNT is checked once for the whole window, using today instead
                                // of each candidate, and a count equal to COUNT still passes, as
                                // in the single-day <= test.
                                int cnt = GetMonthlyEventCountByMonthDay(today, tmpStart, intInterval);
                                if (cnt > intCount)
                                    continue;

                                foreach (DateTime dt in roundlist)
                                {
                                    int offsetDay = days(dt, today) + 1;
                                    AgendaDetail detail2 = detail.copy();
                                    setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                    originalLoop.Add(detail2);
                                }
                            }
                            else if (until.Length > 0)
                            {
                                foreach (DateTime dt in roundlist)
                                {
                                    if (dt <= intUntil)
                                    {
                                        int offsetDay = days(dt, today) + 1;
                                        AgendaDetail detail2 = detail.copy();
                                        setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                        originalLoop.Add(detail2);
                                    }
                                }
                            }
                            else
                            {
                                foreach (DateTime dt in roundlist)
                                {
                                    int offsetDay = days(dt, today) + 1;
                                    AgendaDetail detail2 = detail.copy();
                                    setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                    originalLoop.Add(detail2);
                                }
                            }
                        }
                        else if (BYDAY)
                        {
                            // recalul start
                            List<DateTime> roundlist = new List<DateTime>();
                            // Candidates are dates in the window ending today with the parsed
                            // BYDAY weekday and ordinal. This helper returns true even when none
                            // is found, which leaves the loops below with nothing to add.
                            bool start1 = RoundStartMonthlyByDay(dayWeek, dayIndex, span, today, ref roundlist);
                            if (!start1)
                                continue;
                            List<int> badDisRoundlist = new List<int>();
                            for (int count2 = 0; count2 < roundlist.Count(); count2++)
                            {
                                int loopmon = roundlist[count2].Year * 12 + roundlist[count2].Month - (tmpStart.Year * 12 + tmpStart.Month);
                                if (loopmon < 0)
                                    badDisRoundlist.Add(count2);
                                else if (loopmon % intInterval != 0)
                                    badDisRoundlist.Add(count2);
                                else if (roundlist[count2] < start)
                                    badDisRoundlist.Add(count2);
                            }

                            for (int count3 = badDisRoundlist.Count() - 1; count3 >= 0; count3--)
                            {
                                roundlist.RemoveAt(badDisRoundlist[count3]);
                            }

                            if (intCount > 0)
                            {
                                // Checked once for the whole window using today; only a count
                                // below COUNT lets the candidates through.
                                int cnt = GetMonthlyEventCountByDay(tmpStart, today, dayIndex, intInterval);
                                if (cnt < intCount)
                                {
                                    foreach (DateTime dt in roundlist)
                                    {
                                        int offsetDay = days(dt, today) + 1;
                                        AgendaDetail detail2 = detail.copy();
                                        setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                        originalLoop.Add(detail2);
                                    }
                                }
                            }
                            else if (until.Length > 0)
                            {
                                foreach (DateTime dt in roundlist)
                                {
                                    if (dt <= intUntil)
                                    {
                                        int offsetDay = days(dt, today) + 1;
                                        AgendaDetail detail2 = detail.copy();
                                        setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                        originalLoop.Add(detail2);
                                    }
                                }
                            }
                            else
                            {
                                foreach (DateTime dt in roundlist)
                                {
                                    int offsetDay = days(dt, today) + 1;
                                    AgendaDetail detail2 = detail.copy();
                                    setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail2);
                                    originalLoop.Add(detail2);
                                }
                            }
                        }
                    }
                }
                else if (rule.Contains("FREQ=YEARLY")) // yearly
                {
                    try
                    {
                        if (detail.calendarType == "1")//农历
                        {
                            // For a lunar rule, today's date is converted and the returned text is
                            // split on '-', with its second and third parts read as month and day.
                            // Their numbers, written without leading zeros, must equal BYMONTH and
                            // BYMONTHDAY exactly, so BYMONTHDAY=5 matches and 05 does not.
                            // INTERVAL, COUNT, UNTIL and span are not applied, and the continue
                            // skips the solar logic.
                            string date = CalendarUtils.SolarConvertToLunar(now);
                            int mouth = int.Parse(date.Split('-')[1]);
                            int day = int.Parse(date.Split('-')[2]);

                            if (bymonth.Equals(mouth.ToString()) && bymonthday.Equals(day.ToString()))
                            {
                                remove.Add(i);
                            }
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the conversion or parsing leaves FindLoopEvent as a plain
                        // Exception that keeps only the message, not the original type or stack
                        // trace, and the remaining agendas are not processed.
                        throw new Exception(ex.Message);
                    }

                    int offsetYears = now.Year - tmpStart.Year;
                    if (span <= 1)
                    {
                        // For a single-day solar yearly rule, the month and day of month must
                        // equal the start's and the year offset must be a non-negative multiple of
                        // INTERVAL. So a start on the 29th of February matches only in leap years
                        // that fit the interval.
                        if ((offsetYears >= 0) &&
                           (offsetYears % intInterval == 0) &&
                           (targetDay == startDay) && (now.Month == tmpStart.Month))
                        {
                            if (intCount > 0)
                            {
                                // GetYearlyEventCount counts yearly steps before today, so the day
                                // shows while that count is below COUNT. COUNT takes precedence
                                // over UNTIL, and UNTIL alone lets the UNTIL day itself through.
                                int cnt = GetYearlyEventCount(tmpStart, today, intInterval, span);
                                if (cnt < intCount)
                                {
                                    remove.Add(i);
                                }
                            }
                            else if (until.Length > 0)
                            {
                                if (intUntil >= today)
                                {
                                    remove.Add(i);
                                }
                            }
                            else
                                remove.Add(i);
                        }
                    }
                    else
                    {
                        List<DateTime> roundlist = new List<DateTime>();
                        // For a multi-day yearly rule, the candidates are dates in the window
                        // ending today with the start's month and day. They are filtered by year
                        // offset, INTERVAL and start date as in the other branches.
                        bool start1 = RoundStartYearly(tmpStart, today, span, ref roundlist);
                        if (!start1)
                            continue;
                        List<int> badDisRoundlist = new List<int>();
                        for (int count1 = 0; count1 < roundlist.Count(); count1++)
                        {
                            int loopyear = roundlist[count1].Year - tmpStart.Year;
                            if (loopyear < 0)
                                badDisRoundlist.Add(count1);
                            else if (loopyear % intInterval != 0)
                                badDisRoundlist.Add(count1);
                            else if (roundlist[count1] < start)
                                badDisRoundlist.Add(count1);
                        }

                        for (int count2 = badDisRoundlist.Count() - 1; count2 >= 0; count2--)
                        {
                            roundlist.RemoveAt(badDisRoundlist[count2]);
                        }

                        if (intCount > 0)
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                // Counted per candidate up to dt, and here a count equal to COUNT
                                // still passes.
                                int cnt = GetYearlyEventCount(tmpStart, dt, intInterval, span);
                                if (cnt > intCount)
                                    continue;

                                int offsetDay = days(dt, today) + 1;
                                AgendaDetail detail1 = detail.copy();
                                setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail1);
                                originalLoop.Add(detail1);
                            }
                        }
                        else if (until.Length > 0)
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                if (dt <= intUntil)
                                {
                                    int offsetDay = days(dt, today) + 1;
                                    AgendaDetail detail1 = detail.copy();
                                    setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail1);
                                    originalLoop.Add(detail1);
                                }
                            }
                        }
                        else
                        {
                            foreach (DateTime dt in roundlist)
                            {
                                int offsetDay = days(dt, today) + 1;
                                AgendaDetail detail1 = detail.copy();
                                setTime(offsetDay, span, today, tmpStart, tmpEnd, ref detail1);
                                originalLoop.Add(detail1);
                            }
                        }
                    }
                }
            }

            int cnt0 = remove.Count;
            remove = remove.Distinct().ToList<int>();
            int cnt1 = remove.Count;

            // The single-day originals go after all multi-day copies, in loopList order.
            for (int i = 0; i < remove.Count; i++)
                originalLoop.Add(loopList[remove[i]]);

            loopList = originalLoop;

            // Every entry, copy or original, gets its start and end strings rebuilt on now's date
            // with its own time of day, converted with ToUniversalTime and written as
            // yyyyMMddTHHmmssZ. The originals are objects from the caller's list, so they change
            // in place. Example: a tail copy ending at 18:00 gets 18:00 today, local time,
            // expressed in UTC.
            for (int i = 0; i < loopList.Count; i++)
            {
                AgendaDetail loop = loopList[i];

                DateTime start2 = loop.GetStartTime(); //startTime after mix
                DateTime utcStart = new DateTime(now.Year, now.Month, now.Day, start2.Hour, start2.Minute, start2.Second);
                utcStart = utcStart.ToUniversalTime();

                DateTime end2 = loop.GetEndTime();//endTime after mix
                DateTime utcEnd = new DateTime(now.Year, now.Month, now.Day, end2.Hour, end2.Minute, end2.Second);
                utcEnd = utcEnd.ToUniversalTime();
                loop.startTime = utcStart.ToString("yyyyMMddTHHmmssZ");
                loop.endTime = utcEnd.ToString("yyyyMMddTHHmmssZ");
            }

        }

        /// <summary>
        /// Fills startList, cleared first, with the span midnights ending on start: span 3 on a
        /// Wednesday gives Monday, Tuesday and Wednesday. It returns false only for a null list or
        /// a span of 0 or less.
        /// </summary>
        private static bool RoundStartDaily(DateTime start, int span, ref List<DateTime> startList)
        {
            if (startList == null)
                return false;

            if (span <= 0)
                return false;

            startList.Clear();
            // round from 
            DateTime from = start.AddDays(-1 * (span - 1));
            from = new DateTime(from.Year, from.Month, from.Day, 0, 0, 0);
            for (int i = 1; i <= span; i++)
            {
                startList.Add(new DateTime(from.Year, from.Month, from.Day, 0, 0, 0));
                from = from.AddDays(1);
            }

            if (startList.Count() < 0)
                return false;

            return true;
        }

        /// <summary>
        /// Uses the same window as RoundStartDaily, ending on target, but keeps only dates with
        /// start's month and day. It returns false when none falls in the window, which makes the
        /// caller skip the agenda.
        /// </summary>
        private static bool RoundStartYearly(DateTime start, DateTime target, int span, ref List<DateTime> startList)
        {
            if (startList == null)
                return false;

            if (span <= 0)
                return false;

            startList.Clear();

            // round from 
            DateTime from = target.AddDays(-1 * (span - 1));
            from = new DateTime(from.Year, from.Month, from.Day, 0, 0, 0);
            for (int i = 1; i <= span; i++)
            {
                if (from.Month == start.Month && from.Day == start.Day)
                {
                    startList.Add(new DateTime(from.Year, from.Month, from.Day, 0, 0, 0));
                }

                from = from.AddDays(1);
            }

            if (startList.Count() <= 0)
                return false;
            return true;
        }

        /*
         * loop list by weekday , like every third Monday
         * index is th weekday of the month
         */
        private static bool RoundStartMonthlyByDay(string byday, int index, int span, DateTime target, ref List<DateTime> startList)
        {
            if (startList == null)
                return false;

            if (span <= 0)
                return false;

            startList.Clear();
            DateTime from = target.AddDays(-1 * (span - 1));
            byday = byday.ToUpper();
            for (int i = 1; i <= span; i++)
            {
                if (from.DayOfWeek.ToString().ToUpper().Substring(0, 2) == byday)
                {
                    int thWeekDay = GetWeekdayIndexInMonth(ref from);
                    if (index <= 0)
                    {
                        if (!from.AddDays(7).Month.Equals(from.Month))
                        {
                            startList.Add(new DateTime(from.Year, from.Month, from.Day, 0, 0, 0));
                        }
                    }
                    else
                    {
                        if (thWeekDay == index)
                            startList.Add(new DateTime(from.Year, from.Month, from.Day, 0, 0, 0));
                    }
                }
                from = from.AddDays(1);
            }

            return true;
        }

        /*
       * loop list by month day , like 15 of each month
       */
        private static bool RoundStartMonthlyByMonthDay(int day, int span, DateTime target, ref List<DateTime> startList)
        {
            if (startList == null)
                return false;

            if (span <= 0)
                return false;

            startList.Clear();
            DateTime from = target.AddDays(-1 * (span - 1));
            for (int i = 1; i <= span; i++)
            {
                if (from.Day == day)
                    startList.Add(new DateTime(from.Year, from.Month, from.Day, 0, 0, 0));

                from = from.AddDays(1);
            }

            if (startList.Count() <= 0)
                return false;

            return true;
        }

        private static void reset(ref DateTime dt)
        {
            dt = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        }

        /// <summary>
        /// Takes the window of span midnights ending on target and keeps those whose weekday code
        /// occurs in byday. Example: span 3 ending on a Wednesday with "MO,FR" keeps only Monday.
        /// Returns false when none match.
        /// </summary>
        private static bool RoundStartWeekly(string byday, DateTime target, int span, ref List<DateTime> startList)
        {
            if (span <= 0 || startList == null)
                return false;

            startList.Clear();
            DateTime from = target;
            from = from.AddDays(1 - span);
            reset(ref from);
            byday = byday.ToUpper();
            for (int i = 1; i <= span; i++)
            {
                if (byday.Contains(from.DayOfWeek.ToString().ToUpper().Substring(0, 2)))
                {
                    startList.Add(from);
                }
                from = from.AddDays(1);
            }

            if (startList.Count() <= 0)
                return false;

            return true;
        }

        public static bool isFirstDayOfWeek(DateTime dt)
        {
            if (dt.DayOfWeek.ToString().ToUpper() ==
               sm_firstDayOfWeek.ToUpper())
                return true;
            return false;
        }
        /// <summary>
        /// Walks back at most six days from target's midnight to the nearest Sunday, which is
        /// target itself when it is one.
        /// </summary>
        private static DateTime RoundStartWeekDay(DateTime target)
        {
            DateTime ret = new DateTime(target.Year, target.Month, target.Day, 0, 0, 0);
            for (int i = 0; i < 7; i++)
            {
                if (isFirstDayOfWeek(ret))
                    return ret;
                ret = ret.AddDays(-1);
            }
            return ret;
        }

        /// <summary>
        /// Whole weeks between the Sundays that start each date's week: a Saturday to the next day,
        /// a Sunday, gives 1, and a Sunday to the following Saturday gives 0. Reversed arguments
        /// give a negative result.
        /// </summary>
        public static int weeks(DateTime early, DateTime later)
        {
            if (later < early)
            {
                return weeks(later, early) * -1;
            }
            DateTime sm_firstDay = RoundStartWeekDay(early);
            DateTime dt1 = RoundStartWeekDay(later);
            int day = days(sm_firstDay, dt1);
            return day / 7;
        }

        /*
         * get how many events for every monthly(eg 15 of month) loop event after start 
         * the returned value should be lower then count  
         
         * now should be the date when app has been really started
         * eg: we create a event named test, end date is 2017/07/01 , start date is 2017/06/30 , monthly , by monthday(30)
         *     then we event is ok for 2017/06/30 , but when we start the app at 2017/07/01 we should got 0(=7(now)-6(start) => the event cannot be got) .
         * last start from 2017/06/30 , but state is error , we should care the day has no max day.
         */
        public static int GetMonthlyEventCountByMonthDay(DateTime now, DateTime start, int interval)
        {
            DateTime dayNow = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            DateTime dayStart = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
            int cnt = 0;
            while (true)
            {
                if (dayStart.CompareTo(dayNow) > 0)
                    break;

                DateTime temp = GetLastDayInMonth(dayStart);
                if (temp.Day >= start.Day)
                    cnt++;
                dayStart = dayStart.AddMonths(interval);

            }
            return cnt;
        }


        /// <summary>
        /// Returns 23:59:59 on the last day of dt's month; any day of a 30-day month gives the 30th
        /// at 23:59:59.
        /// </summary>
        private static DateTime GetLastDayInMonth(DateTime dt)
        {
            DateTime next = dt.AddMonths(1);
            next = new DateTime(next.Year, next.Month, 1, 0, 0, 0);
            next = next.AddSeconds(-1);
            return next;
        }

        /// <summary>
        /// Counts occurrences every interval days from start's date that fall strictly before
        /// target's date. Example: start on a Monday with interval 2 and target the next Monday
        /// gives Monday, Wednesday, Friday and Sunday, so 4. A start later than target gives 0, and
        /// the loop needs interval of at least 1 to advance, which FindLoopEvent ensures.
        /// </summary>
        public static int GetDailyEventCount(DateTime start, DateTime target, int interval)
        {
            if (start > target)
                return 0;

            target = new DateTime(target.Year, target.Month, target.Day, 0, 0, 0);
            DateTime start1 = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
            int ret = 0;
            while (true)
            {
                if (start1 < target)
                    ret++;
                else
                    break;
                start1 = start1.AddDays(interval);
            }

            return ret;
        }

        /// <summary>
        /// Works like GetDailyEventCount with steps of interval years, counting occurrences on
        /// start's month and day strictly before target's date.
        /// </summary>
        public static int GetYearlyEventCount(DateTime start, DateTime target, int interval, int span)
        {
            if (start > target)
                return 0;

            target = new DateTime(target.Year, target.Month, target.Day, 0, 0, 0);
            DateTime start1 = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
            int ret = 0;
            while (true)
            {
                if (start1 < target)
                    ret++;
                else
                    break;
                start1 = start1.AddYears(interval);
            }

            return ret;
        }

        /*
         * when numOfWeekday < 0 ,example , every last Monday
         */
        public static int GetMonthlyEventCountByDay(DateTime start, DateTime target, int numOfWeekday, int interval)
        {
            if (start > target)
                return 0;


            // For a last-weekday rule the count comes from the month difference. It is 1 in the
            // start month; otherwise it is diffMonth / interval, plus one when target is not on an
            // interval month. On an interval month it adds one only once target is past that
            // month's last day with start's weekday. Example: interval 1, three months on, on that
            // day gives 3, and the next day gives 4.
            if (numOfWeekday < 0)
            {
                int diffMonth = target.Year * 12 + target.Month - start.Year * 12 - start.Month;
                if (diffMonth == 0)
                {
                    return 1;
                }
                else
                {
                    int value = diffMonth / interval;
                    if (diffMonth == value * interval)
                    {
                        // case: 2017-01-30 monthly , event index 0, value = 0
                        // when todday is 2017-02-28 , value ++ = 1
                        DateTime temp = GetLastDayInMonth(target);
                        string startDayWk = start.DayOfWeek.ToString();
                        for (int i = 1; i <= 7; i++)
                        {
                            if (temp.DayOfWeek.ToString() == startDayWk)
                            {
                                break;
                            }
                            temp = temp.AddDays(-1);
                        }


                        if (temp.Day < target.Day)
                            value++;
                    }
                    else
                    {
                        value++;
                    }

                    return value;
                }
            }

            // For a positive ordinal the count starts at start itself. Each pass counts one, then
            // moves interval months on to the first date on or after day 1 + (ordinal-1)*7 with
            // start's weekday, retrying later months when that date leaves the month. Counting
            // stops one second before target's midnight, so only dates before target's date count.
            string todayStr = start.DayOfWeek.ToString().ToUpper().Substring(0, 2);
            DateTime tomorrow = new DateTime(target.Year, target.Month, target.Day, 0, 0, 0);
            tomorrow = tomorrow.AddSeconds(-1);
            DateTime curr = start;

            int cnt = 0;
            while (true)
            {
                if (curr.CompareTo(tomorrow) > 0)
                    break;
                cnt++;
                while (true)
                {
                    curr = curr.AddMonths(interval);
                    DateTime dt = new DateTime(curr.Year, curr.Month, 1, 0, 0, 0);
                    dt = dt.AddDays((numOfWeekday - 1) * 7);
                    for (int i = 0; i < 7; i++)
                    {
                        string temp = dt.DayOfWeek.ToString().ToUpper().Substring(0, 2);
                        if (temp == todayStr)
                        {
                            break;
                        }
                        dt = dt.AddDays(1);
                    }

                    if (dt.Month == curr.Month)
                    {
                        curr = dt;
                        break;
                    }

                    if (curr.CompareTo(tomorrow) > 0)
                    {
                        break;
                    }
                }

            }


            return cnt;
        }

        /// <summary>
        /// Counts days from start's date up to but not including target's date whose weekday code
        /// is in str_byday and whose Sunday-based week offset from start is a multiple of interval.
        /// Example: "MO,WE", interval 1, start on a Monday and target the next Monday gives 2. A
        /// null or empty str_byday gives 0; note target comes first in the arguments.
        /// </summary>
        public static int GetWeeklyEventCount(DateTime target, DateTime start, string str_byday, int interval)
        {
            if (str_byday == null || str_byday.Length <= 0)
                return 0;

            if (interval <= 0)
                interval = 1;
            DateTime dtNow = new DateTime(target.Year, target.Month, target.Day, 0, 0, 0);
            DateTime dtStart = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0, 0);
            int week = 0;
            string bydayNow = "";

            while (true)
            {
                if (dtStart >= dtNow)
                    break;

                bydayNow = dtStart.DayOfWeek.ToString().ToUpper().Substring(0, 2);

                int loopweek = weeks(start, dtStart);

                if ((loopweek % interval == 0) && (str_byday.Contains(bydayNow)))
                {
                    week += 1;
                }

                dtStart = dtStart.AddDays(1);
            }
            return week;
        }
        #endregion
    }
}
