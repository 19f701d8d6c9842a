/*
 * Builds one event row inside a day panel: the title, a single-line location, start and end texts
 * chosen from the event's time-shown type for that day, and dimming or a highlighted stick
 * depending on the current time. The static constructor turns resource templates into short start
 * and end labels, which setInfo puts into the time columns for events that cross midnight. All
 * rows share one static DetailWindow. Entering a row places that window beside it and fills it
 * with the row's copied data. Leaving the row hides the window unless the pointer moved
 * horizontally into it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;



namespace NS_CardAgenda
{
    public partial class AgendaEntry : Border
    {

        /// <summary>
        /// Shared by every row, so only one detail popup exists and each hover moves and refills
        /// it.
        /// </summary>
        public static DetailWindow sm_hoverWindow = new DetailWindow();


        /// <summary>
        /// Filled by the static constructor; these labels replace a time when an event began before
        /// the shown day or runs past it.
        /// </summary>
        private static string sm_startText = "";
        private static string sm_endText = "";

        /// <summary>
        /// Returns early on null data and leaves the row untouched. The copy kept in m_data is what
        /// the hover window shows later.
        /// </summary>
        public void setInfo(AgendaDetail data,DateTime dt)
        {
            if (null == data)
                return;
            m_day = dt;
            m_data = data.copy();


            ui_title.Text = data.title;
            string loc = data.location;
            // CRLF is replaced before lone LF, so a Windows line break becomes one space rather
            // than two.
            loc = loc.Replace("\r\n", "\n");
            loc = loc.Replace("\n", " ");
            ui_location.Text = loc;

            DateTime sTime = data.GetStartTime();
            DateTime eTime = data.GetEndTime();

            string startString = sTime.ToString("t");
            string endString = eTime.ToString("t");

            int fullday = 0;
            bool multiday = false;

            // Codes follow AgendaItem's ShowType constants. fullday is not used here, but multiday
            // feeds the stick colour choice below.
            int typeCode = AgendaItem.GetTimeShownType(data, dt, ref fullday, ref multiday);
            if (0 == typeCode)
            {
                ui_allDay.Visibility = Visibility.Visible;
                ui_startEnd.Visibility = Visibility.Collapsed;
            }
            else
            {
                ui_allDay.Visibility = Visibility.Collapsed;
                ui_startEnd.Visibility = Visibility.Visible;

                // The event ends on the shown day after starting earlier, so the start column
                // shows the end label and the end column shows the real end time.
                if (2 == typeCode)
                {
                    startString = sm_endText;
                }
                else if(3 == typeCode)
                {
                    // The event starts on the shown day and runs past it, so the end column shows
                    // the start label.
                    endString = sm_startText;
                }
                else if(4 == typeCode)
                {
                    // The event fills the shown day from midnight to midnight.
                    startString = "00:00";
                    endString = "24:00";
                }
                else if( 5 == typeCode)
                {
                    // The event starts on the shown day and ends at its midnight.
                    endString = "24:00";
                }
                else if( 1 == typeCode)
                {

                }
            }

            // Short time strings such as 9:30 are padded to 09:30; the label texts are left as
            // they are.
            if( startString != sm_endText && startString.Length < 5 )
                startString = "0" + startString;
            if( endString != sm_startText && endString.Length < 5 )
                endString = "0" + endString;

            ui_startTime.Text = startString;
            ui_endTime.Text = endString;

            // This is the last second of the shown day. If that moment has already passed, every
            // event on the day is over and the row is dimmed.
            DateTime curr24h = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);

            DateTime now = DateTime.Now;

            if ( curr24h <= now )
            {
                ui_content.Opacity = 0.6;
                ui_stick.Background = AgendaItem.sm_defaultStickColor;

            }
            else 
            {
                // On a current or future day, a finished event is dimmed, and the return skips the
                // stick colour choice.
                if( eTime <= now )
                {
                    ui_content.Opacity = 0.6;
                    ui_stick.Background = AgendaItem.sm_defaultStickColor;
                    return;
                }
                ui_content.Opacity = 1;

                // The current-event colour goes only to a timed single-day event that has started
                // and not yet ended.
                if( sTime < now && 0 == data.isFullDay && !multiday)
                {
                    ui_stick.Background = AgendaItem.sm_currentStickColor;
                }
                else
                {
                    ui_stick.Background = AgendaItem.sm_defaultStickColor;
                }
            }
            

        }

        AgendaDetail m_data = null;
        DateTime m_day = DateTime.Now;


        private void onThisMouseEnter(object sender, MouseEventArgs e)
        {
            // Alpha 13 out of 255 gives a faint dark overlay while the row is hovered.
            SolidColorBrush mTmpBrush = new SolidColorBrush(
                            Color.FromArgb(
                                            13,
                                            0,
                                            0,
                                            0)
                                            );
            ui_fakeBorder.Background = mTmpBrush;

            if (null == sm_hoverWindow)
            {
                CardAgenda.sm_log.Error("hover window is null,quit");
                return;
            }

            if (null == m_data)
            {
                CardAgenda.sm_log.Error("agenda data is null , hover window not shown, quit");
                return;
            }


            // The row's top-left corner is converted to screen pixels and then divided by the
            // scale factor before being used as window coordinates.
            Point aPoint = this.PointToScreen(new Point(0, 0));
            double fScale = NS_CardTools.GlobalTools.scale(this);

            // In right-to-left layout, the half-width offset is applied in the opposite direction.
            int flow = 1;
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                flow = -1;
            }

            sm_hoverWindow.Left = aPoint.X/ fScale + (this.ActualWidth / 2) * flow;
            sm_hoverWindow.Top = aPoint.Y/fScale + (this.ActualHeight / 2) - 40;

            sm_hoverWindow.show(m_data,m_day);

        }

        private void onThisMouseLeave(object sender, MouseEventArgs e)
        {
            ui_fakeBorder.Background = Brushes.Transparent;

            // If the pointer leaves toward the popup, meaning its screen x lies inside the popup's
            // horizontal span, the popup stays open so the pointer can enter it.
            Point bPoint = e.GetPosition(this);

            // PointToScreen throws when the element is not connected to a presentation source, so
            // any failure here simply hides the popup.
            try
            {
                if (this.IsVisible)
                {
                    Point aPoint = this.PointToScreen(bPoint);
                    double fScale = NS_CardTools.GlobalTools.scale(this);

                    double xPoint = aPoint.X / fScale;
                    if (xPoint > sm_hoverWindow.Left && xPoint < sm_hoverWindow.Left + sm_hoverWindow.ActualWidth )
                    {
                        return;
                    }
                    sm_hoverWindow.Hide();
                }
                else
                {
                    sm_hoverWindow.Hide();
                }
            }catch
            {
                sm_hoverWindow.Hide();
            }
        }

        public AgendaEntry()
        {
            InitializeComponent();

            // The time columns use the app's language tag.
            System.Windows.Markup.XmlLanguage language = System.Windows.Markup.XmlLanguage.GetLanguage(NS_CardTools.GlobalTools.g_currentLanguage);
            ui_startTime.Language = language;
            ui_endTime.Language = language;
        }

        /// <summary>
        /// Removes the {0} placeholder, doubled spaces, surrounding whitespace and one trailing
        /// colon, so a template such as Start: {0} becomes Start. A missing resource leaves the
        /// field null.
        /// </summary>
        static AgendaEntry()
        {
            sm_startText = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_Start") as string;
            if (null != sm_startText)
            {
                sm_startText = sm_startText.Replace("{0}", "");
                sm_startText = sm_startText.Replace("  ", " ");
                sm_startText = sm_startText.Trim();

                if (sm_startText.EndsWith(":"))
                {
                    sm_startText = sm_startText.Substring(0, sm_startText.Length - 1);
                }
            }

            sm_endText = NS_CardTools.GlobalTools.GetResourceValue("IDS_Agenda_End") as string;
            if (null != sm_endText)
            {
                sm_endText = sm_endText.Replace("{0}", "");
                sm_endText = sm_endText.Replace("  ", " ");
                sm_endText = sm_endText.Trim();

                if (sm_endText.EndsWith(":"))
                {
                    sm_endText = sm_endText.Substring(0, sm_endText.Length - 1);
                }
            }
        }
    }
}
