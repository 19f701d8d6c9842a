/*
 * Shows one event as a compact row with a title, a time text and a coloured stick, judged against
 * the current moment. GetTimeShownType classifies an event for a given day into one of the
 * ShowType codes and writes full-day and multi-day flags through its ref parameters; AgendaEntry
 * calls it for any day. SetInfo copies the event, classifies it against today, fills the time text
 * from resource templates, and then calls refreshStick to colour an ongoing event. Clicking the
 * row walks up the visual tree to the enclosing CardAgenda and asks it to show today's window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NS_CardAgenda
{
    public partial class AgendaItem : Border, IDisposable
    {

        /// <summary>
        /// A faint dark hover fill with alpha 13, shared by all rows.
        /// </summary>
        static SolidColorBrush sm_hoverBackground = new SolidColorBrush(Color.FromArgb(13, 0, 0, 0));


        /// <summary>
        /// Orange marks an event in progress. The semi-transparent black is the default, and
        /// AgendaEntry uses it too.
        /// </summary>
        public static SolidColorBrush sm_currentStickColor = new SolidColorBrush(Color.FromRgb(237, 111, 33));
        public static SolidColorBrush sm_defaultStickColor = new SolidColorBrush(Color.FromArgb(154, 0, 0, 0));

        public static string sm_allDay = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_AllDay") as string;

        /// <summary>
        /// m_isMultiDays and m_isFullDay are both filled through GetTimeShownType's ref parameters
        /// in SetInfo; a full-day value of 0 means not full day.
        /// </summary>
        bool m_isMultiDays = false;

        /// <summary>
        /// Set by refreshStick once the event is in progress; nothing in this class resets it to
        /// false.
        /// </summary>
        public bool m_isNow = false;

        private int m_isFullDay = 0;


        public System.DateTime m_start;
        public System.DateTime m_end;


        /// <summary>
        /// These codes are what GetTimeShownType returns; it returns -1 only for null data.
        /// </summary>
        public const int ShowType_FullDay = 0;
        public const int ShowType_Normal = 1;
        public const int ShowType_EndToday = 2;
        public const int ShowType_StartToday = 3;
        public const int ShowType_0024 = 4;
        public const int ShowType_End24 = 5;


        /// <summary>
        /// Detaches the three mouse handlers and releases nothing else.
        /// </summary>
        public void Dispose()
        {
            this.MouseEnter -= Border_MouseEnter;
            this.MouseLeave -= Border_MouseLeave;
            this.MouseLeftButtonDown -= Border_MouseLeftButtonDown;
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            Background = sm_hoverBackground;
            this.Cursor = Cursors.Hand;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// An event is in progress when it started strictly before now and ends at or after now.
        /// Multi-day events and events whose full-day flag is exactly 1 keep the default stick.
        /// </summary>
        public void refreshStick()
        {
            DateTime now = DateTime.Now;
            if (m_start.CompareTo(now) < 0 && m_end.CompareTo(now) >= 0)
            {
                m_isNow = true;
            }

            if (m_isMultiDays || 1 == m_isFullDay)
            {
                return;
            }

            if (m_isNow)
            {
                ui_stick.Background = sm_currentStickColor;
            } 
        }

        private bool m_isLoopEvent = false;
        public bool IsFullDay()
        {
           return 0 != m_isFullDay;
        }
        public bool IsLoopEvent()
        {
            return m_isLoopEvent;
        }

        /// <summary>
        /// Null data returns -1 and leaves the ref outputs untouched. Otherwise multiDay comes from
        /// the stored flag for loop events, or from comparing the calendar days of start and end
        /// for other events. fullDay starts as the event's own flag.
        /// </summary>
        public static int GetTimeShownType(AgendaDetail data, DateTime target ,ref int fullDay ,ref bool multiDay)
        {
            if (null == data)
                return -1;

            DateTime mStart = data.GetStartTime();
            DateTime mEnd = data.GetEndTime();

            if (data.type == CardAgenda.Type_Loop)
            {
                multiDay = data.m_multiDays;
            }
            else
            { 
                multiDay = !AgendaLoop.sameDay(mStart, mEnd);
            }
            fullDay = data.isFullDay;

            if (0 != data.isFullDay)
            {
                return ShowType_FullDay;
            }

            // The target is cut to its midnight. mClipEnd is 23:59:59 of that day and mClipEnd2 is
            // the next midnight.
            DateTime mClipStart = new DateTime(target.Year, target.Month, target.Day, 0, 0, 0);
            DateTime mClipEnd = mClipStart.AddMilliseconds(1000 * 86399);
            DateTime mClipEnd2 = mClipStart.AddMilliseconds(1000 * 86400);

            // Because && binds tighter than ||, m_isTail alone forces EndToday and m_isHead alone
            // forces StartToday. Examples for target 5 March: 4th 22:00 to 5th 08:00 is EndToday;
            // 5th 18:00 to 6th 09:00 is StartToday; 5th 09:00 to 10:00 is Normal.
            if (mStart < mClipStart && mEnd > mClipStart && mEnd <= mClipEnd || data.m_isTail)
            {
                #region endtoday
                return ShowType_EndToday;
                #endregion
            }
            else if (mStart >= mClipStart && mStart <= mClipEnd && mEnd >= mClipEnd || data.m_isHead)
            {
                // An event that exactly fills the day, ending at 23:59:59 or the next midnight, is
                // 0024, such as 5th 00:00 to 6th 00:00. One that starts later that day and ends at
                // the same boundary is End24, such as 5th 18:00 to 6th 00:00. Both are no longer
                // counted as multi-day.
                if (mStart == mClipStart && (mEnd == mClipEnd2 || mEnd == mClipEnd) && !data.m_isHead)
                {
                    multiDay = false;
                    return ShowType_0024;
                }
                else if ((mEnd == mClipEnd2 || mEnd == mClipEnd) && !data.m_isHead)
                {
                    multiDay = false;
                    return ShowType_End24;
                }

                #region starttoday
                return ShowType_StartToday;
                #endregion
            }
            else if (mStart < mClipStart && mEnd > mClipEnd || data.type == CardAgenda.Type_Loop && data.m_multiDays)
            {
                #region always
                // The event covers the whole target day, such as 4th to 6th, or is a multi-day
                // loop event. It is shown as all day, and fullDay is raised to 1 even when the
                // stored flag is 0.
                fullDay = 1;
                return ShowType_FullDay;
                #endregion
            }
            else
            {
                #region normal
                // Everything else lands here, including an event lying wholly inside the day and
                // an event on some other day.
                return ShowType_Normal;
                #endregion
            }
        }

        /// <summary>
        /// Classification uses DateTime.Now, so the row describes the event from today's point of
        /// view. The ref outputs go into the fields that refreshStick reads.
        /// </summary>
        public void SetInfo(AgendaDetail para_data )
        {
            if (null == para_data)
                return;

            AgendaDetail data = para_data.copy();

            ui_title.Text = data.title;
            
            
            DateTime mStart = data.GetStartTime();
            DateTime mEnd = data.GetEndTime();

            m_start = mStart;
            m_end = mEnd;

            // A type value of 2 sets the loop flag that IsLoopEvent reports.
            if (2 == data.type)
            {
                m_isLoopEvent = true;
            }
            else
            {
                m_isLoopEvent = false;
            }



            int code = GetTimeShownType(data, DateTime.Now, ref m_isFullDay, ref m_isMultiDays);

            if (code == ShowType_FullDay)
            {
                #region fullday
                ui_time.Text = sm_allDay;
                #endregion
            }
            else if (code == ShowType_EndToday)
            {
                #region endtoday
                // The End and Start templates carry a {0} placeholder that receives the short
                // time.
                string thisString = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_End") as string;
                thisString = thisString.Replace("{0}", mEnd.ToShortTimeString());
                ui_time.Text = thisString;
                #endregion
            }
            else if (code == ShowType_StartToday)
            {
                #region starttoday
                string thisString = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_Start") as string;
                thisString = thisString.Replace("{0}", mStart.ToShortTimeString());
                ui_time.Text = thisString;

                #endregion
            }
            else if( code == ShowType_0024)
            {
                //00:00-24:00
                ui_time.Text = "00:00-24:00";
            }
            else if (code == ShowType_End24)
            {

                //xx:xx-24:00
                ui_time.Text = mStart.ToShortTimeString() + "-24:00";
            }
            else if (code == ShowType_Normal)
            {
                #region normal
                ui_time.Text = mStart.ToShortTimeString() + "-" + mEnd.ToShortTimeString();
                #endregion
            }

            refreshStick();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CardAgenda thisAgenda = null;

            // Walks up one parent at a time until a CardAgenda is found or the parent of the root
            // comes back null.
            DependencyObject mCurrentView = this;
            while (mCurrentView != null)
            {
                mCurrentView = VisualTreeHelper.GetParent(mCurrentView);
                thisAgenda = mCurrentView as CardAgenda;
                if (thisAgenda != null)
                {
                    break;
                }
            }
            if (thisAgenda != null)
            {
                thisAgenda.ShowSubWindowToday();
            }
        }

        public AgendaItem()
        {
            InitializeComponent();
            
            // Rows start with the default stick until refreshStick finds the event in progress.
            ui_stick.Background = sm_defaultStickColor;
            System.Windows.Markup.XmlLanguage language = System.Windows.Markup.XmlLanguage.GetLanguage(NS_CardTools.GlobalTools.g_currentLanguage);
            ui_time.Language = language;
        }
    }
}
