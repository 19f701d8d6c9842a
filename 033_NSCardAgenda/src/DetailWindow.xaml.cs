/*
 * Popup that shows one agenda entry's title, description, time text and the day it is shown for.
 * show fills the fields and then displays the window, choosing the time text from the code that
 * AgendaItem.GetTimeShownType returns for that entry and day. Losing focus or the mouse leaving
 * only hides the window, so one instance can be shown again.
 */
using System;
using System.Windows;
using System.Windows.Input;

using NS_CardTools;

namespace NS_CardAgenda
{
    /// <summary>
    /// Interaction logic for DetailWindow.xaml
    /// </summary>
    public partial class DetailWindow : Window
    {
        /// <summary>
        /// Loaded once for the type; "{0}" in each string is replaced by a short time.
        /// </summary>
        private static string sm_startTime = GlobalTools.GetResourceValue("IDS_Agenda_Start") as string;
        private static string sm_endTime = GlobalTools.GetResourceValue("IDS_Agenda_End") as string;

        public DetailWindow()
        {
            InitializeComponent();
            // Makes date and time formatting in the two text fields follow the app's current
            // language.
            System.Windows.Markup.XmlLanguage language = System.Windows.Markup.XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
            ui_time.Language = language;
            ui_date.Language = language;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.Hide();
        }

        public void show( AgendaDetail data, DateTime dt)
        {
            if ( data == null ) return;

            ui_title.Text = data.title;
            ui_desc.Text = data.description;
            DateTime dtStart = data.GetStartTime();
            DateTime dtEnd = data.GetEndTime();
            
            string time = "";

            bool multiDays = false;
            int todayConsume = 0;
            // The mapping below is: 0 all-day text, 1 start-end, 2 end only, 3 start only, 4 the
            // whole day, 5 from start to midnight. Any other code leaves the time text empty.
            int showType = AgendaItem.GetTimeShownType(data, dt, ref todayConsume, ref multiDays);

            if (showType == 0) {
                time = AgendaItem.sm_allDay;
            } else if (showType == 2) {
                time = DetailWindow.sm_endTime.Replace("{0}", dtEnd.ToString("t"));
            } else if (showType == 3) {
                time = DetailWindow.sm_startTime.Replace("{0}", dtStart.ToString("t"));
            } else if (showType == 4) {
                time = "00:00-24:00";
            } else if (showType == 5) {
                time = dtStart.ToString("t") + "-24:00";
            } else  if (showType == 1) {
                time = dtStart.ToString("t") + "-" + dtEnd.ToString("t");
            } 
            ui_time.Text = time;

            // Month-day pattern plus the weekday name of the shown day, both from the current
            // culture.
            string date = dt.ToString("m", System.Globalization.CultureInfo.CurrentCulture) + " " +
                   System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dt.DayOfWeek);
            ui_date.Text = date;

            this.Show();
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Hide();
        }
    }
}
