/*
 * Renders one day of the agenda list: a heading that reads today, tomorrow or a culture-formatted
 * month and day, a line with the Chinese lunar date, and the day's events as sorted AgendaEntry
 * rows or a no-data tip. showData takes the lunar date from the shared ChineseLunisolarCalendar.
 * For Chinese UI languages it spells the month and day with the static name tables. For other
 * languages it borrows Gregorian month-name formatting. The caller's list is changed in place:
 * each item is stamped with the shown day and the list is sorted before rows are built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace NS_CardAgenda
{
    public partial class AgendaDay : Border
    {
        /// <summary>
        /// Any earlier rows are replaced only when the list is non-empty. With a null or empty
        /// list, only the no-data tip becomes visible, and the collapsed grid keeps its old
        /// children.
        /// </summary>
        public void showData(List<AgendaDetail> aList,DateTime dt)
        {
            if(AgendaLoop.sameDay(DateTime.Now,dt))
            {
                string thisString = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_Today") as string;
                if(null != thisString)
                    ui_date.Text = thisString;
            }
            else if(AgendaLoop.sameDay(DateTime.Now , dt.AddDays(-1)))
            {
                // dt minus one day equal to today means dt is the day after today. If the resource
                // string is missing, the label keeps whatever text it had before.
                string thisString = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_Tomorrow") as string;
                if (null != thisString)
                    ui_date.Text = thisString;                
            }
            else
            {
                // Chinese languages use the culture's month-day pattern. Others get an abbreviated
                // month name and day, such as Mar 5 in an English culture.
                if (NS_CardTools.GlobalTools.g_currentLanguage.StartsWith("zh-"))
                {
                    ui_date.Text = dt.ToString("m", System.Globalization.CultureInfo.CurrentCulture);
                }
                else
                {
                    ui_date.Text = dt.ToString("MMM d", System.Globalization.CultureInfo.CurrentCulture);
                }
            }

            string lunarDate = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_LunarCalendar") as string;

            int leapMonth = -1;
            bool mIsLeapMonth = false;

            // In a lunar year with a leap month, GetMonth counts 1 to 13 and GetLeapMonth gives
            // the leap month's position (0 when there is none). Months at or after that position
            // shift down by one to get their traditional number, and the month at the position
            // itself is the leap repeat. Example: leap position 7 and GetMonth 7 give lmonth 6
            // with mIsLeapMonth set; GetMonth 8 gives plain month 7.
            int y = sm_lunarCalendar.GetYear(dt);
            leapMonth = sm_lunarCalendar.GetLeapMonth(y);
            int lmonth = sm_lunarCalendar.GetMonth(dt);

            if ( leapMonth > 0 && lmonth >= leapMonth )
            {
                if (leapMonth == lmonth)
                {
                    mIsLeapMonth = true;
                }
                lmonth--;
            }
            int lday = sm_lunarCalendar.GetDayOfMonth(dt);
            // Chinese spells the month and day from the name tables below, and a leap month gets
            // its marker placed before the month name.
            if (NS_CardTools.GlobalTools.g_currentLanguage.Contains("zh-"))
            {
                if (mIsLeapMonth)
                {
                    lunarDate = lunarDate + " 闰" + GetLunarMonth(lmonth) + GetLunarDay(lday);
                }
                else
                {
                    lunarDate = lunarDate + " " + GetLunarMonth(lmonth) + GetLunarDay(lday);
                }
            }
            else
            {
                // Other languages show the lunar month and day as if they were a Gregorian month
                // and day in dt's year, so lunar month 3 day 5 prints as the culture's
                // abbreviation for March followed by 5.
                try
                {
                    lunarDate = lunarDate + " ";
                    DateTime xDate;
                    // February can have fewer days than a lunar month. For day 29 or 30, a date
                    // three days earlier is built only to get the month name, and the real day is
                    // appended as text: lday 30 builds day 27 and prints 30.
                    if (2 == lmonth && lday > 28)
                    {
                        xDate = new DateTime(dt.Year, lmonth, lday - 3, 0, 0, 0);

                        lunarDate = lunarDate + xDate.ToString("MMM", CultureInfo.CurrentCulture) + " " + (xDate.Day + 3).ToString();
                    }
                    else
                    {
                        xDate = new DateTime(dt.Year, lmonth, lday, 0, 0, 0);

                        lunarDate = lunarDate + xDate.ToString("MMM d", CultureInfo.CurrentCulture);
                    }
                        
                    
                }
                catch(Exception )
                {
                    // When a DateTime cannot be built, the rest of showData runs here with the
                    // label text gathered so far. A log line is then written and the method
                    // returns before the code below.
                    ui_lunarDate.Text = lunarDate;

                    if (null == aList || aList.Count <= 0)
                    {
                        ui_noDataTip.Visibility = Visibility.Visible;
                        ui_listGrid.Visibility = Visibility.Collapsed;
                        return;
                    }

                    for(int ii = 0 ;ii <aList.Count;ii++)
                    {
                        if (null != aList[ii])
                            aList[ii].m_refDay = dt;
                    }

                    aList.Sort();

                    ui_noDataTip.Visibility = Visibility.Collapsed;
                    ui_listGrid.Visibility = Visibility.Visible;
                    ui_agendaList.Children.Clear();

                    for (int jj = 0; jj < aList.Count; jj++)
                    {
                        AgendaDetail iData = aList[jj];
                        if (null == iData)
                            continue;

                        AgendaEntry thisEntry = new AgendaEntry();
                        thisEntry.setInfo(iData,dt);
                        ui_agendaList.Children.Add(thisEntry);

                    }
                    CardAgenda.sm_log.Info("set lunar date error!");
                    return;
                }
            }

            
            ui_lunarDate.Text = lunarDate;


            if (null == aList || aList.Count <= 0)
            {
                ui_noDataTip.Visibility = Visibility.Visible;
                ui_listGrid.Visibility = Visibility.Collapsed;
                return;
            }

            // Each non-null item receives the shown day before Sort runs, and the sort uses
            // AgendaDetail's own ordering. Null items stay in the list and are skipped when rows
            // are built.
            for(int ii = 0 ;ii <aList.Count;ii++)
            {
                if (null != aList[ii])
                    aList[ii].m_refDay = dt;
            }
            aList.Sort();

            ui_noDataTip.Visibility = Visibility.Collapsed;
            ui_listGrid.Visibility = Visibility.Visible;
            ui_agendaList.Children.Clear();

            for (int ii = 0; ii < aList.Count; ii++)
            {
                AgendaDetail iData = aList[ii];
                if (null == iData)
                    continue;

                AgendaEntry thisEntry = new AgendaEntry();
                // Each row gets the item and the day; AgendaEntry.setInfo keeps its own copy of
                // the item.
                thisEntry.setInfo(iData,dt);
                ui_agendaList.Children.Add(thisEntry);

            }

        }

        /// <summary>
        /// Month names are indexed by lunar month minus one.
        /// </summary>
        static private string[] sm_monthArray = new string[] {"正月" ,"二月" ,"三月" ,"四月" ,"五月" ,"六月" ,
                                                              "七月" ,"八月" ,"九月" ,"十月" ,"十一月","腊月"};
        static private string[] sm_dayArray = new string[] {"初一","初二","初三","初四","初五",
                                                            "初六","初七","初八","初九","初十",
                                                            "十一","十二","十三","十四","十五",
                                                            "十六","十七","十八","十九","二十",
                                                            "廿一","廿二","廿三","廿四","廿五",
                                                            "廿六","廿七","廿八","廿九","三十"
        };
        /// <summary>
        /// A single calendar instance is shared by every AgendaDay panel.
        /// </summary>
        static private ChineseLunisolarCalendar sm_lunarCalendar = new ChineseLunisolarCalendar();

        /// <summary>
        /// Out-of-range numbers are clamped to the first or last name, so 0 yields the first month
        /// and 13 the twelfth.
        /// </summary>
        static private string GetLunarMonth(int m)
        {
            if (m <= 1)
                return sm_monthArray[0];
            if (m >= 12)
                return sm_monthArray[11];

            return sm_monthArray[m-1];
        }
        /// <summary>
        /// Days use the same clamping over 1 to 30; day 15 maps to index 14.
        /// </summary>
        static private string GetLunarDay(int d)
        {
            if (d <= 1)
                return sm_dayArray[0];
            if (d >= 30)
                return sm_dayArray[29];

            return sm_dayArray[d-1];
        }
        public AgendaDay()
        {
            InitializeComponent();

            // Both date lines get the app's language tag, so WPF formats and picks fonts for them
            // in that language.
            System.Windows.Markup.XmlLanguage language = System.Windows.Markup.XmlLanguage.GetLanguage(NS_CardTools.GlobalTools.g_currentLanguage);
            ui_date.Language = language;
            ui_lunarDate.Language = language;
        }
    }
}
