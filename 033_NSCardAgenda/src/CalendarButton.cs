/*
 * A radio-style day cell that shows one date's day number and colors it by month role, by whether
 * it is today and by whether it is checked; it also carries a dot for agenda days. The set*Text
 * methods assign the date and the role, and the Checked, Unchecked and mouse handlers repaint the
 * circle and the text from that state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using log4net;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace NS_CardAgenda
{
	/// <summary>
	/// Interaction logic for CalendarButton.xaml
	/// </summary>
	public partial class CalendarButton : RadioButton
	{
		/// <summary>
		/// Static brushes shared by every cell; this blue fills both the checked circle and the
		/// agenda dot.
		/// </summary>
		static SolidColorBrush sm_checkedBackground = new SolidColorBrush( Color.FromRgb( 0x0A, 0x59, 0xF7 ) );
		/// <summary>
		/// Alpha 230 of 255 for numbers in the shown month, and 102 for the previous or next month.
		/// </summary>
		static SolidColorBrush sm_textColorThisMonth = new SolidColorBrush( Color.FromArgb( 230, 0, 0, 0 ) );
		static SolidColorBrush sm_textColorNotThisMonth = new SolidColorBrush( Color.FromArgb( 102, 0, 0, 0 ) );
		static SolidColorBrush sm_textColorToday = new SolidColorBrush( Color.FromRgb( 0x0A, 0x59, 0xF7 ) );

		public DateTime m_date = DateTime.Now;

		/// <summary>
		/// The set* methods keep exactly one of these three true.
		/// </summary>
		bool m_isThisMonth = true;
		bool m_isLastMonth = false;
		bool m_isNextMonth = false;

		public CalendarButton()
		{
			InitializeComponent();
			System.Windows.Markup.XmlLanguage lang = System.Windows.Markup.XmlLanguage.GetLanguage( NS_CardTools.GlobalTools.g_currentLanguage );
			ui_txt.Language = lang;
		}

		bool isToday()
		{
			DateTime now = DateTime.Now;
			if ( m_date.Year == now.Year
				&& m_date.Month == now.Month
				&& m_date.Day == now.Day )
				return true;
			return false;
		}

		/// <summary>
		/// Today's checked cell gets a solid circle with white text; any other checked day gets the
		/// same blue at 20% opacity with black text.
		/// </summary>
		private void RadioButton_Checked( object sender, RoutedEventArgs e )
		{
			if ( isToday() )
			{
				ui_circle.Opacity = 1;
				ui_circle.Fill = sm_checkedBackground;
				ui_txt.Foreground = Brushes.White;
			}
			else
			{
				ui_circle.Opacity = 0.2;
				ui_circle.Fill = sm_checkedBackground;
				ui_txt.Foreground = Brushes.Black;
			}

			ui_circle.Fill = sm_checkedBackground;
		}

		/// <summary>
		/// The text returns to today's blue, or to the darker or lighter gray depending on the
		/// month role.
		/// </summary>
		private void RadioButton_Unchecked( object sender, RoutedEventArgs e )
		{
			ui_circle.Fill = Brushes.Transparent;


			if ( isToday() == false )
			{
				if ( IsThisMonth() )
				{
					ui_txt.Foreground = sm_textColorThisMonth;
				}
				else
				{
					ui_txt.Foreground = sm_textColorNotThisMonth;
				}
			}else
            {
				ui_txt.Foreground = sm_textColorToday;
            }
		}

		void setThisMonth()
		{
			m_isThisMonth = true;
			m_isLastMonth = false;
			m_isNextMonth = false;
		}

		void setLastMonth()
		{
			m_isLastMonth = true;
			m_isThisMonth = false;
			m_isNextMonth = false;
		}

		void setNextMonth()
		{
			m_isNextMonth = true;
			m_isThisMonth = false;
			m_isLastMonth = false;
		}

		public void setLastMonthText( DateTime dt )
		{
			setLastMonth();
			m_date = dt;
			// Today's number turns blue only while the cell is unchecked; otherwise it takes the
			// gray for its role.
			if ( isToday() && isChecked() == false )
			{
				ui_txt.Foreground = sm_textColorToday;
			}
			else
			{
				ui_txt.Foreground = sm_textColorNotThisMonth;
			}


			ui_txt.Text = dt.Day.ToString();
		}

		public void setThisMonthText( DateTime dt )
		{
			setThisMonth();
			m_date = dt;
			if ( isToday() && isChecked() == false )
			{
				ui_txt.Foreground = sm_textColorToday;
			}
			else
			{
				ui_txt.Foreground = sm_textColorThisMonth;
			}


			ui_txt.Text = dt.Day.ToString();
		}

		public void setNextMonthText( DateTime dt )
		{
			setNextMonth();
			m_date = dt;
			if ( isToday() && isChecked() == false )
			{
				ui_txt.Foreground = sm_textColorToday;
			}
			else
			{
				ui_txt.Foreground = sm_textColorNotThisMonth;
			}


			ui_txt.Text = dt.Day.ToString();
		}

		bool isChecked()
		{
			return this.IsChecked.Value;
		}

		public bool IsLastMonth()
		{
			return m_isLastMonth;
		}

		public bool IsThisMonth()
		{
			return m_isThisMonth;
		}

		public bool IsNextMonth()
		{
			return m_isNextMonth;
		}

		private void RadioButton_MouseEnter( object sender, MouseEventArgs e )
		{
			// Hover shows a faint gray circle and hides the dot until MouseLeave restores both.
			ui_circle.Fill = new SolidColorBrush( Color.FromArgb( 13, 0, 0, 0 ) );
			ui_circle.Opacity = 1;
			ui_dot.Visibility = Visibility.Hidden;
			ui_txt.Foreground = Brushes.Black;
		}

		private void RadioButton_MouseLeave( object sender, MouseEventArgs e )
		{
			ui_dot.Visibility = Visibility.Visible;

			// Restores the circle and the text for the current today and checked state.
			if ( isToday() )
			{
				if ( isChecked() )
				{
					ui_circle.Fill = sm_checkedBackground;
					ui_circle.Opacity = 1;
				}
				else
				{
					ui_circle.Fill = Brushes.Transparent;
				}
			}
			else
			{
				if ( isChecked() )
				{
					ui_circle.Fill = sm_checkedBackground;
					ui_circle.Opacity = 0.2;
				}
				else
				{
					ui_circle.Fill = Brushes.Transparent;
				}
			}

			if ( isToday() )
			{
				if ( isChecked() )
				{
					ui_txt.Foreground = Brushes.White;
				}
				else
				{
					ui_txt.Foreground = sm_textColorToday;
				}
			}
			else
			{
				if ( IsThisMonth() )
				{
					ui_txt.Foreground = Brushes.Black;
				}
				else
				{
					ui_txt.Foreground = sm_textColorNotThisMonth;
				}
			}
		}

		/// <summary>
		/// Only the fill changes, so the dot keeps its space; hover hides it separately through
		/// Visibility.
		/// </summary>
		public void showDot()
        {
			ui_dot.Fill = sm_checkedBackground;
		}

		public void hideDot()
        {
			ui_dot.Fill = Brushes.Transparent;
		}
	}
}
