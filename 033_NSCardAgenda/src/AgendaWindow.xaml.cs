/*
 * Hosts a calendar and a scrollable column of seven AgendaDay panels created once in the
 * constructor. When the calendar reports a checked day, onDayChecked fills panel n with the events
 * of that day plus n days. Normal events are kept if they pass AgendaLoop.HasNormalAgenda, and
 * recurring ones come from AgendaLoop.FindLoopEvent. Visibility changes are mirrored into
 * GlobalTools.WinClosed_Agenda, and closing fires the m_closeEvent callback once.
 */
using NS_CardTools;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;

namespace NS_CardAgenda
{
    public partial class AgendaWindow : MinilauncherWindowBase
    {
        public delegate void CloseSubWindowEvent();

        /// <summary>
        /// Invoked at most once, from the Closing handler, which then clears it.
        /// </summary>
        public AgendaWindow.CloseSubWindowEvent m_closeEvent;


        public AgendaWindow()
        {
            InitializeComponent();

            ui_calendar.m_dayChecked += new AnimCalendar.p_func_dateTime(this.onDayChecked);

            // Seven panels, one for each consecutive day starting at the checked day.
            for (int ii = 0; ii < 7; ii++)
            {
                AgendaDay thisDay = new AgendaDay();

                ui_list.Children.Add(thisDay);

            }

            // for arabic
            // 将整个Layout RTL 反向排列
            if (GlobalTools.g_currentLanguage.Contains("ar-"))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }

            CardAgenda.sm_log.Info("creating agenda window");
        }

        /// <summary>
        /// Panels are matched to days by their position in ui_list. A child that is not an
        /// AgendaDay is skipped but still uses up its day offset.
        /// </summary>
        public   void onDayChecked(DateTime dt)
        {
            List<AgendaDetail> list = ui_calendar.GetNormalList();



            int length = ui_list.Children.Count;

            for (int ii = 0; ii < length; ii++)
            {
                AgendaDay thisDay = ui_list.Children[ii] as AgendaDay;
                if( null == thisDay )
                {
                    continue;
                }

                // Each day gets a fresh list, because showData stamps and sorts the list it
                // receives.
                List<AgendaDetail> subList = new List<AgendaDetail>();
                DateTime mDt = dt.AddDays(ii);
                #region dayloop
                foreach (AgendaDetail iData in list)
                {
                    if (null == iData)
                        continue;

                    if (AgendaLoop.HasNormalAgenda(mDt, iData))
                    {
                        subList.Add(iData);
                    }
                }
                #endregion

                // The loop list is fetched again for every day and passed by ref to FindLoopEvent
                // for mDt. Whatever list it leaves behind is appended after the normal events.
                List<AgendaDetail> loopList = ui_calendar.GetLoopList();
                AgendaLoop.FindLoopEvent(ref loopList, mDt);

                if (null != loopList && loopList.Count > 0)
                {
                    #region set up looper events
                    foreach (AgendaDetail iData in loopList)
                    {
                        subList.Add(iData);
                    }
                    #endregion
                }

                thisDay.showData(subList, mDt);
            }

            // New data always starts at the top of the scroll view.
            ui_scrollview.ScrollToTop();
        }

        // events

        private void onCloseClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void onCloseButtonMouseEnter(object sender, MouseEventArgs e)
        {
            // Resource references keep the icon fill in step with theme brush changes.
            closepath.SetResourceReference(Shape.FillProperty, "brushTextPrimaryInverse");
        }
        private void onCloseButtonMouseLeave(object sender, MouseEventArgs e)
        {
            closepath.SetResourceReference(Shape.FillProperty, "brushTextPrimary");
        }

        private void onThisMouseDown(object sender, MouseButtonEventArgs e)
        {

            // Pressing the left button anywhere on the window lets the user drag it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        private void onThisVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsVisible value, and hiding the window also calls
            // IPC_Base.ShowPCManager.
            bool isSubOpen = (bool)e.NewValue;
            GlobalTools.WinClosed_Agenda = !isSubOpen;


            if (false == isSubOpen)
            {
                NS_CardTools.IPC_Base.ShowPCManager();
            }
        }

        private void Ui_this_Closing(object sender, CancelEventArgs e)
        {
            // The callback is cleared after it runs, so a second Closing does not fire it again.
            if (null != m_closeEvent)
            {
                m_closeEvent();

                m_closeEvent = null;
            }

            CardAgenda.sm_log.Info("sub window is closing");
        }


        
    }
}
