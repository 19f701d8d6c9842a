/*
 * Holds one calendar entry as it comes from the service, with its times kept as compact
 * "yyyyMMddTHHmmssZ" strings, and converts them to and from DateTime. SetStartTime and SetEndTime
 * write that form from a UTC-converted value, and GetStartTime and GetEndTime parse it back with
 * fallbacks when parsing fails. value turns the start into epoch milliseconds. CompareTo uses
 * FullDayIncludeMultiDays, which reads m_refDay, so m_refDay must be set before a list is sorted.
 */
using System;

namespace NS_CardAgenda
{
    public class AgendaDetail : IComparable<AgendaDetail>
    {
        /// <summary>
        /// 标题
        /// </summary>
        public String title { get; set; }
        /// <summary>
        /// 是否是全天事件
        /// </summary>
        public int isFullDay { get; set; }
        /// <summary>
        /// 日程类型：普通类、节假日类
        /// </summary>
        public String calendarType { get; set; }
        /// <summary>
        /// 开始时间，UTC格式
        /// </summary>
        public String startTime { get; set; }
        /// <summary>
        /// 结束时间，UTC格式
        /// </summary>
        public String endTime { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public String description { get; set; }
        /// <summary>
        /// 地点 => 无需展示
        /// </summary>
        public String location { get; set; }
        /// <summary>
        /// 日程类型：普通、下午、倒数...= （没有地方使用不填也可以）--> 无需展示
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 重复规则
        /// </summary>
        public String cycleRule { get; set; }
        // 是否是多日事件(当天事件不算)
        public bool m_multiDays{ get; set; }
        // 多日事件的第一天， 用于显示倒计时
        public bool m_isHead { get; set; }
        // 多日事件的第一天， 用于无倒计时显示
        public bool m_isTail { get; set; }
        // 如果多天事件出现在更新通知里，则显示参考日
        public DateTime m_refDay { get; set; }

        public string text()
        {
            // Builds a one-line debug dump; calendarType must be non-null here, since ToString is
            // called on it.
            string text = "isFullDay:" + isFullDay.ToString() + "calendarType:" +
                          calendarType.ToString() + " ; startTime:" + startTime + " ; endTime:" +
                          endTime + " ; type:" + type.ToString() + " ; cycleRule:" + cycleRule + "\r\n";
            return text;
        }

        public void SetStartTime(DateTime start)
        {
            start = start.ToUniversalTime();
            startTime = start.ToString("yyyyMMddTHHmmssZ");
        }

        public void SetEndTime(DateTime end)
        {
            end = end.ToUniversalTime();
            endTime = end.ToString("yyyyMMddTHHmmssZ"); 
        }

        public DateTime GetStartTime()
        {
            try
            {
                // Appends the missing "Z" to the stored field itself, so later reads see the
                // corrected string.
                if (!startTime.EndsWith("Z"))
                {
                    startTime += "Z";
                }
                return DateTime.ParseExact(startTime, "yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {
                // A null or malformed startTime lands here, and the entry then sorts as the
                // earliest possible start.
                return new DateTime(1970, 1, 1, 0, 0, 0);
            }
        }

        public DateTime GetEndTime()
        {
            try
            {
                if (!endTime.EndsWith("Z"))
                {
                    endTime += "Z";
                }
                DateTime et = DateTime.ParseExact(endTime, "yyyyMMddTHHmmssZ", System.Globalization.CultureInfo.CurrentCulture);
                // 如果结束时刻是0点，另外改为前一天的23点59分59秒
                if ( et.Hour == 0 && et.Minute == 0 && et.Second == 0 && et.Millisecond == 0 ) {
                    et = et.AddSeconds(-1);
                }
                return et;
            }
            catch
            {
                // With no usable end, the end is taken as one second before the start plus one
                // day. If the start is also unreadable, this gives 23:59:59 on the fallback start
                // day.
                DateTime startTime = GetStartTime();
                return startTime.AddDays(1).AddSeconds(-1);
            }
        }

        public AgendaDetail()
        {
            m_multiDays = false;
            m_isHead = false;
            m_isTail = false;
        }

        public AgendaDetail copy()
        {
            // m_refDay is not carried over, so the copy holds the default DateTime until a caller
            // sets it.
            AgendaDetail item = new AgendaDetail();
            item.title = title;
            item.isFullDay = isFullDay;
            item.calendarType = calendarType;
            item.startTime = startTime;
            item.endTime = endTime;
            item.description = description;
            item.location = location;
            item.type = type;
            item.cycleRule = cycleRule;
            item.m_multiDays = m_multiDays;
            item.m_isTail = m_isTail;
            item.m_isHead = m_isHead;
            return item;
        }

        // 主要用于排序
        public static double msecs(ref DateTime dt)
        {
            // The ref argument is only read. The value is converted to UTC and measured in
            // milliseconds from the Unix epoch, so one second past it gives 1000.
            return dt.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public double value()
        {
            DateTime dt = GetStartTime();
            return AgendaDetail.msecs(ref dt);
        }

        /// <summary>
        /// 判断本日程，是否为全天事件或跨天事件
        /// </summary>
        /// <returns></returns>
        public bool FullDayIncludeMultiDays()
        {
            // Any nonzero isFullDay counts as all-day without looking at the times.
            if (isFullDay != 0) return true;

            DateTime startTime = GetStartTime();
            DateTime endTime = GetEndTime();

            // A timed entry counts only on its middle days: m_refDay must fall strictly between
            // start and end and be on a different day from both, as judged by AgendaLoop.sameDay.
            // On the first or last day it returns false.
            if (!AgendaLoop.sameDay(startTime, m_refDay) && !AgendaLoop.sameDay(endTime, m_refDay) && startTime < m_refDay && m_refDay < endTime)
                return true;
            return false;
        }

        /// <summary>
        /// 按 全天事件、多天事件的顺序排名；必须先排名，根据显示方法
        /// </summary>
        /// <param name="that"></param>
        /// <returns></returns>
        public int CompareTo(AgendaDetail that)
        {
            // A null argument sorts before any entry.
            if ( that == null ) {
                return 1;
            }

            bool thisFD = FullDayIncludeMultiDays();
            bool thatFD = that.FullDayIncludeMultiDays();
            // All-day and middle-of-span entries come first whatever their start, and ties inside
            // each group fall back to start time. For example, an all-day entry sorts ahead of an
            // 08:00 meeting even if its start is later.
            if ( thisFD && !thatFD ) return -1;
            else if ( !thisFD &&  thatFD ) return 1;
            else return value().CompareTo(that.value());
        }
    }
}
