/*
 * Shows a month grid that slides sideways between months, puts a dot on days that have agenda
 * entries, and reports the picked day through m_dayChecked. Two WrapPanels of 42 CalendarButton
 * cells take turns. Each move fills the hidden page with setDays, places it one page-width beside
 * the shown page and animates ui_box's Canvas.Left. onAnimationOver then makes the hidden page
 * current. m_curMonth, m_selectedDay and m_anchor are shared by every path, and m_animationOver
 * blocks a new move until the running slide ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using log4net;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Policy;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Ink;
using System.Runtime;

namespace NS_CardAgenda
{
    /// <summary>
    /// Interaction logic for AnimCalendar.xaml
    /// </summary>
	public partial class AnimCalendar : Border
    {
		public delegate void p_func_dateTime( DateTime dt );
		/// <summary>
		/// Horizontal distance, in device-independent units relative to this control, that a touch
		/// must travel before a swipe changes the month.
		/// </summary>
		const double sensitivity = 16;

		DateTime m_selectedDay = DateTime.Now;
		/// <summary>
		/// Set just before setDays checks a cell itself, so that onDayButtonChecked ignores that
		/// one Checked event instead of treating it as a user pick.
		/// </summary>
		bool m_selectedDayAutoChecked = false;

		/// <summary>
		/// Called with the chosen day after each accepted pick, including picks raised by
		/// checkToday; may stay null.
		/// </summary>
		public p_func_dateTime m_dayChecked = null;

		WrapPanel m_curPage = null;

		string[] m_weekArr_sunday = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
		string[] m_weekArr_monday = new string[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };

		/// <summary>
		/// Repeating entries, tested per day through AgendaLoop.FindLoopEvent.
		/// </summary>
		public List<AgendaDetail> m_singleDayLoopList = null;
		/// <summary>
		/// Non-repeating entries, filled by saveNormalAgendaList with Type_Normal items only.
		/// </summary>
		public List<AgendaDetail> m_normalList = null;
		
        /// <summary>
        /// 构造函数
        /// </summary>
        public AnimCalendar()
        {
            InitializeComponent();

            // 42 cells hold six weeks of seven days, which fits any month: at most 7 leading cells
            // plus 31 days is 38.
            for ( int i = 0; i < 42; i++ )
			{
				CalendarButton cb = new CalendarButton();
				cb.Checked += onDayButtonChecked;
				ui_page1.Children.Add( cb );
			}
			for ( int i = 0; i < 42; i++ )
			{
				CalendarButton cb = new CalendarButton();
				cb.Checked += onDayButtonChecked;
				ui_page2.Children.Add( cb );
			}

			// m_curMonth is already DateTime.Now here because field initializers run before the
			// constructor body.
			updateHeadline();
			DateTime now = m_curMonth;
			m_selectedDay = now;
			setDays( ui_page1, now );
			// Page 2 starts with next month, but setDays refills it before any slide shows it.
			setDays( ui_page2, now.AddMonths( 1 ) );
			m_curPage = ui_page1;
			
			TimeSpan animDuration = new TimeSpan( 0, 0, 0, 0, 300 );
			// The To value set here is overwritten before every slide; with no From, each slide
			// starts at ui_box's current left.
			m_animation = new DoubleAnimation( 0, animDuration );
			m_animation.Completed += onAnimationOver;


			// Starts hidden because the view opens on the current month with today selected.
			ui_todayButton.Visibility = Visibility.Collapsed;

			// For languages other than Chinese, the seven headers are rewritten with en-US
			// abbreviated names of seven consecutive days, starting at the fixed date below.
			if ( !NS_CardTools.GlobalTools.g_currentLanguage.Contains( "zh-" ) )
			{
				IFormatProvider za = System.Globalization.CultureInfo.CreateSpecificCulture( "en-US" );
				DateTime now2 = new DateTime( 2021, 11, 21, 0, 0, 0 );
				DateTime dt = now2.AddDays( 1 );
				DateTime dt2 = now2.AddDays( 2 );
				DateTime dt3 = now2.AddDays( 3 );
				DateTime dt4 = now2.AddDays( 4 );
				DateTime dt5 = now2.AddDays( 5 );
				DateTime dt6 = now2.AddDays( 6 );

				ui_weekday0.Text = now2.ToString( "ddd", za );
				ui_weekday1.Text = dt.ToString( "ddd", za );
				ui_weekday2.Text = dt2.ToString( "ddd", za );
				ui_weekday3.Text = dt3.ToString( "ddd", za );
				ui_weekday4.Text = dt4.ToString( "ddd", za );
				ui_weekday5.Text = dt5.ToString( "ddd", za );
				ui_weekday6.Text = dt6.ToString( "ddd", za );
			}

			System.Windows.Markup.XmlLanguage lang = System.Windows.Markup.XmlLanguage.GetLanguage( NS_CardTools.GlobalTools.g_currentLanguage );
			ui_headline.Language = lang;
        }

		void updateHeadline()
        {
			DateTime cur = this.m_curMonth;
			// Chinese uses the culture's year-month pattern, and other languages get the year
			// followed by the short month name; both use CurrentCulture, not g_currentLanguage.
			if ( NS_CardTools.GlobalTools.g_currentLanguage.StartsWith( "zh-" ) )
			{
				ui_headline.Text = cur.ToString( "Y", System.Globalization.CultureInfo.CurrentCulture );
			}
			else
			{
				ui_headline.Text = cur.ToString( "yyyy MMM", System.Globalization.CultureInfo.CurrentCulture );
			}
		}

		private void showPrevMonth()
        {
			onPrevClicked( null, null );
        }

		private void showNextMonth()
        {
			onNextClicked( null, null );
		}

		/// <summary>
		/// Handles every Checked event from both pages. A click on a dimmed cell from the previous
		/// or next month also slides there, and m_selectedDay is set first so that setDays on the
		/// incoming page checks that same day again.
		/// </summary>
		void onDayButtonChecked(object sender, RoutedEventArgs e)
        {
			if ( m_selectedDayAutoChecked )
            {
				m_selectedDayAutoChecked = false;
				return;
			}

			CalendarButton cb = sender as CalendarButton;
			if ( cb == null ) return;

			m_selectedDay = cb.m_date;

			if ( cb.IsLastMonth() )
			{
				showPrevMonth();
			}
			else if ( cb.IsNextMonth() )
            {
				showNextMonth();
            }

			if ( m_dayChecked != null )
            {
				m_dayChecked( m_selectedDay );
            }

			updateTodayButton();
		}

		WrapPanel cur()
        {
			return m_curPage;
		}

		/// <summary>
		/// The page not shown; each slide fills it and moves it into view.
		/// </summary>
		WrapPanel other()
        {
			if ( ui_page1 == m_curPage ) return ui_page2;
			return ui_page1;
        }

		/// <summary>
		/// Maps an English DayOfWeek name to its Sunday-first position (Sunday 0 through Saturday
		/// 6); a null, empty or unknown name also gives 0.
		/// </summary>
		int GetWeekIndex( string week )
        {
			if ( week == null || !(week.Length > 0) ) return 0;
			for ( int i = 0; i < m_weekArr_sunday.Count(); i++ )
			{
				if ( week == m_weekArr_sunday[i] )
				{
					return i;
				}
			}

			return 0;
		}

		/// <summary>
		/// Fills all 42 cells of wp for the month that contains cur, then restores the selection
		/// and the dots. Example: a 31-day month starting on Wednesday gets begin index 3, so cells
		/// 0–2 show the previous month's last three days, cells 3–33 show days 1–31, and cells
		/// 34–41 show next month's days 1–8.
		/// </summary>
		void setDays( WrapPanel wp, DateTime cur )
        {
			if ( wp == null ) return;
			DateTime thisMonth = new DateTime( cur.Year, cur.Month, 1, 0, 0, 1 );
			string week = thisMonth.DayOfWeek.ToString();
			int thisMonthBeginIndex = GetWeekIndex( week );
			// A month starting on Sunday would have no leading cells; using 7 fills the whole
			// first row with the previous month instead.
			if ( thisMonthBeginIndex == 0 ) thisMonthBeginIndex = 7;

			DateTime nextMonth = cur.AddMonths( 1 );
			DateTime nextMonth2 = new DateTime( nextMonth.Year, nextMonth.Month, 1, 0, 0, 1 );
			DateTime thisMonthEndDay = nextMonth2.AddDays( -1 );

			int isThisMonthCount = thisMonthEndDay.Day;
			int index = 0;
			while ( index < isThisMonthCount )
            {
				var child = wp.Children[index + thisMonthBeginIndex] as CalendarButton;
				if ( child == null )
                {
					index++;
					continue;
                }

				DateTime day = new DateTime( cur.Year, cur.Month, index + 1, 0, 0, 0 );
				child.setThisMonthText( day );

				index++;
            }

			int preMonthNecessaryCount = thisMonthBeginIndex;
			// Walks backwards: cell begin-1 gets the previous month's last day, and cell 0 gets
			// the earliest.
			for ( int i = 0; i < preMonthNecessaryCount; i++ )
            {
				DateTime day = thisMonth.AddDays( -1 * (i + 1) );

				var child = wp.Children[preMonthNecessaryCount - 1 - i] as CalendarButton;
				if ( child == null )
                {
					continue;
                }
				child.setLastMonthText( day );
			}
			// Now the index of the first cell after this month's last day.
			isThisMonthCount += thisMonthBeginIndex;

			for ( int i = 0; i < 42 - isThisMonthCount; i++ )
            {
				var child = wp.Children[isThisMonthCount + i] as CalendarButton;
				if ( child == null )
                {
					continue;
                }

				DateTime nextMonthDay = new DateTime( nextMonth2.Year, nextMonth2.Month, i + 1, 0, 0, 0 );
				child.setNextMonthText( nextMonthDay );
			}
			


			// Clearing every check first matters. If the target cell were already checked, setting
			// IsChecked to true again would raise no Checked event, and the auto-check flag would
			// stay set and swallow the next real click.
			for ( int i = 0; i < wp.Children.Count; i++ )
			{
				var child = wp.Children[i] as CalendarButton;
				if ( child == null )
                {
					continue;
                }
				if ( child.IsChecked == true )
				{
					child.IsChecked = false;
				}
			}
			
			for ( int i = 0; i < wp.Children.Count; i++ )
			{
				var child = wp.Children[i] as CalendarButton;
				if ( child == null )
                {
					continue;
                }

				// Only the first cell that matches m_selectedDay is checked; if the selected day
				// is not on this page, no cell is checked and the flag stays clear.
				if ( AgendaLoop.sameDay( child.m_date, m_selectedDay ) )
				{
					m_selectedDayAutoChecked = true;
					child.IsChecked = true;
					break;
				}
			}

			showAgendaDots( wp );
		}


		/// <summary>
		/// True if any normal entry covers dt, or if any repeating entry falls on dt.
		/// </summary>
		public bool HasAgenda(DateTime dt)
        {
			if ( m_normalList != null )
            {
				foreach ( var agenda in m_normalList )
                {
					if ( agenda == null ) continue;
					if ( AgendaLoop.HasNormalAgenda( dt, agenda ) )
						return true;
				}
			}

			if ( m_singleDayLoopList != null )
            {
				// The list passed by ref is a new list, so whatever FindLoopEvent leaves in it
				// does not reshape m_singleDayLoopList; a non-empty result counts as an agenda on
				// dt.
				List<AgendaDetail> loopList = this.GetLoopList();
				AgendaLoop.FindLoopEvent( ref loopList, dt );
				if ( loopList != null && loopList.Count > 0 )
                {
					return true;
                }
            }

			return false;
        }

		/// <summary>
		/// Returns copies of the non-null normal entries.
		/// </summary>
		public List<AgendaDetail> GetNormalList()
		{
			List<AgendaDetail> li = new List<AgendaDetail>();
			foreach ( var agenda in this.m_normalList )
            {
				if ( agenda == null ) continue;
				var agenda2 = agenda.copy();
				li.Add( agenda2 );
			}
			return li;
		}

		public List<AgendaDetail> GetLoopList()
        {
			if ( m_singleDayLoopList == null ) return null;

			List<AgendaDetail> li = new List<AgendaDetail>();
			foreach ( var agenda in this.m_singleDayLoopList )
			{
				if ( agenda == null ) continue;
				var agenda2 = agenda.copy();
				li.Add( agenda2 );
			}
			return li;
		}

		/// <summary>
		/// Repaints only the current page.
		/// </summary>
		public void showAgendaDots()
        {
			showAgendaDots( cur() );
        }

		/// <summary>
		/// Shows or hides the dot on each cell, calling HasAgenda once per cell.
		/// </summary>
		void showAgendaDots( WrapPanel wp )
        {
			if ( wp == null ) return;
			for ( int i = 0; i < wp.Children.Count; i++ )
			{
				var child = wp.Children[i] as CalendarButton;
				if ( child == null ) continue;

				var date = child.m_date;
				if ( HasAgenda( date ) )
                {
					child.showDot();
                }
				else
                {
					child.hideDot();
				}
			}
		}

		/// <summary>
		/// Replaces the normal list with copies of the Type_Normal entries in res. Neither save
		/// method repaints, so showAgendaDots() must be called afterwards before the dots change.
		/// </summary>
		public void saveNormalAgendaList( AgendaRes res )
        {
			if ( m_normalList == null )
            {
				m_normalList = new List<AgendaDetail>();
			}
			else
            {
				this.m_normalList.Clear();
            }

			// Any exception while reading res is swallowed, so the list keeps only what was copied
			// before the failure.
			try
			{
				int agendaCount = res.data.agendaDetails.Count;
				for ( int i = 0; i < agendaCount; i++ )
				{
					var model = res.data.agendaDetails[i];
					if ( model == null )
						continue;
					if ( model.type != CardAgenda.Type_Normal ) continue;

					this.m_normalList.Add( model.copy() );
				}
			}
			catch { }
        }

		/// <summary>
		/// A null loopList leaves the stored repeating entries unchanged; otherwise they are
		/// replaced by copies of the non-null items.
		/// </summary>
		public void saveLoopAgendaList( ref List<AgendaDetail> loopList )
        {
			if ( loopList == null ) return;

			if ( this.m_singleDayLoopList != null )
            {
				this.m_singleDayLoopList.Clear();
            }
			else
            {
				this.m_singleDayLoopList = new List<AgendaDetail>();
			}

			for ( int i =0; i < loopList.Count; i++ )
            {
				if ( loopList[i] == null )
					continue;

				AgendaDetail model = loopList[i].copy();
				this.m_singleDayLoopList.Add( model );
			}
			
        }

		/// <summary>
		/// Holds a full date and time; setDays and the headline use only its year and month.
		/// </summary>
		DateTime m_curMonth = DateTime.Now;

		DoubleAnimation m_animation = null;
		bool m_animationOver = true;
		/// <summary>
		/// Runs when a slide ends. Only at this point does the incoming page become cur(), so work
		/// that searches cur() has to wait until here.
		/// </summary>
		void onAnimationOver(object sender, EventArgs e)
        {
			m_animationOver = true;
			m_curPage = other();

			updateHeadline();

			updateTodayButton();

			// A Today jump checks today's cell only after the switch, because checkToday searches
			// cur().
			if ( m_todayJustClicked )
            {
				m_todayJustClicked = false;
				checkToday();
			}
        }

		bool sameMonth( DateTime dt1, DateTime dt2 )
        {
			if ( dt1.Year == dt2.Year && dt1.Month == dt2.Month ) return true;
			return false;
        }

		/// <summary>
		/// The Today button is hidden only while the current month is shown and today is the
		/// selected day.
		/// </summary>
		void updateTodayButton()
        {
			if ( AgendaLoop.sameMonth( DateTime.Now, this.m_curMonth ) && AgendaLoop.sameDay(DateTime.Now, this.m_selectedDay) )
            {
				ui_todayButton.Visibility = Visibility.Collapsed;
			}
			else
            {
				ui_todayButton.Visibility = Visibility.Visible;
            }
        }
		
		/// <summary>
		/// m_anchor counts pages moved from the start. The incoming page is placed at anchor ×
		/// width, and ui_box slides to −anchor × width so that page lands at the visible origin.
		/// Example: from anchor 0, Next places the other page at +width and slides to −width; a
		/// later Prev brings anchor back to 0 and puts that page at 0.
		/// </summary>
		void onPrevClicked(object sender, RoutedEventArgs e)
        {
			// Clicks made during a running slide are dropped.
			if ( m_animationOver == false ) return;

			m_animationOver = false;

			m_anchor--;
			m_curMonth = m_curMonth.AddMonths( -1 );

			var wp = other();
			setDays( wp, m_curMonth );
			double width = ui_page1.Width;
			wp.SetValue( Canvas.LeftProperty, width * m_anchor );

			m_animation.To = width * m_anchor * -1;
			ui_box.BeginAnimation( Canvas.LeftProperty, m_animation );
		}

		void onNextClicked( object sender, RoutedEventArgs e)
        {
			if ( m_animationOver == false ) return;

			m_animationOver = false;
			m_anchor++;
			m_curMonth = m_curMonth.AddMonths( 1 );

			var wp = other();
			setDays( wp, m_curMonth );
			double width = ui_page1.Width;
			wp.SetValue( Canvas.LeftProperty, width * m_anchor );

			m_animation.To = width * m_anchor * -1;
			ui_box.BeginAnimation( Canvas.LeftProperty, m_animation );
		}

		/// <summary>
		/// Checks today's cell on the current page. The resulting Checked event lets
		/// onDayButtonChecked select today and call m_dayChecked.
		/// </summary>
		void checkToday()
        {
			int count = cur().Children.Count;
			for ( int i = 0; i < count; i++ )
            {
				var child = cur().Children[i] as CalendarButton;
				if ( child == null ) continue;
				if ( AgendaLoop.sameDay( DateTime.Now, child.m_date ) )
                {
					child.IsChecked = true;
					return;
				}
            }
        }

		int m_anchor = 0;
		bool m_todayJustClicked = false;
		/// <summary>
		/// Inside the shown month, this only checks today's cell. Otherwise it makes a single slide
		/// toward today, however many months away it is: Prev-style if the shown month is later,
		/// Next-style if earlier. The incoming page is filled with the current month.
		/// </summary>
		public void onTodayClicked(object sender, RoutedEventArgs e)
		{
			if ( m_animationOver == false ) return;

			if ( AgendaLoop.sameMonth( DateTime.Now, m_curMonth ) )
			{
				checkToday();
				return;
			}

			m_animationOver = false;

			m_todayJustClicked = true;


			if ( m_curMonth > DateTime.Now )
			{
				m_anchor--;
			}
			else
            {
				m_anchor++;
			}
			m_curMonth = DateTime.Now;

			double width = ui_page1.Width;
			var wp = other();
			setDays( wp, m_curMonth );
			wp.SetValue( Canvas.LeftProperty, m_anchor * width );

			m_animation.To = width * m_anchor * -1;
			ui_box.BeginAnimation( Canvas.LeftProperty, m_animation );
		}

		System.Windows.Input.TouchPoint m_touchDownPoint = null;	//最后一次按下时的坐标

		/// <summary>
		/// Once the finger has moved more than sensitivity from the touch-down point, a right swipe
		/// goes to the previous month and a left swipe to the next. The point is then cleared, so
		/// one swipe slides at most once, even when a running animation refuses the slide.
		/// </summary>
		void onCanvasTouchMove(object sender, TouchEventArgs e)
		{
			var tp2 = e.GetTouchPoint( this );
			if ( m_touchDownPoint == null )
			{
				return;
			}
			double gapX = tp2.Position.X - m_touchDownPoint.Position.X;
			if ( gapX > sensitivity )
			{
				onPrevClicked( null, null );
				m_touchDownPoint = null;
			}
			else if ( gapX < -sensitivity )
			{
				onNextClicked( null, null );
				m_touchDownPoint = null;
			}
		}

		private void Ui_box_PreviewTouchDown( object sender, TouchEventArgs e )
		{
			// Uses the preview stage, so the start point is recorded before any child button
			// handles the touch.
			m_touchDownPoint = e.GetTouchPoint( this );
		}
	}
}
