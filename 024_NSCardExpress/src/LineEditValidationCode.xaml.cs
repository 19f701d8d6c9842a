/*
 * Provides a digits-only verification-code box with a 59-second resend countdown. startTimer
 * writes 59 into ui_timerLabel and disables the get-code button and, through m_settingPage, the
 * phone number and section code inputs. The DispatcherTimer then takes one second off the label on
 * each tick. On the tick that reaches zero it calls stopTimer and re-enables everything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace NS_CardExpress
{
    /// <summary>
    /// LineEditValidationCode.xaml 的交互逻辑
    /// </summary>
    public partial class LineEditValidationCode : Border
    {
        private SettingPageViewModel _viewModel;

        public LineEditValidationCode()
        {
            InitializeComponent();

            _viewModel = SettingPageViewModel.CreatInstance();
            this.DataContext = _viewModel;

            // One tick per second, so the label value counts seconds.
            m_timer.Interval = new TimeSpan(0, 0, 1);
            m_timer.Tick += onTimeout;
        }


        private void onTimeout(object sender, EventArgs e)
        {
            // The label is the only store of the remaining time: 59 becomes 58 on the first tick,
            // and the tick that computes 0 stops the timer instead of displaying 0.
            var v = int.Parse(ui_timerLabel.Text) - 1;
            if (v<=0)
            {
                this.stopTimer();

                // stopTimer leaves the button disabled, so it is re-enabled here only when the
                // countdown runs out; an outside call to stopTimer keeps it disabled.
                this.setGetCodeEnable(true);
                this.setEditPhoneNumberEnable(true);

            }
            else
            {
                ui_timerLabel.Text = v.ToString();
            }
        }

        private DispatcherTimer m_timer = new DispatcherTimer();

        /// <summary>
        /// Must be set by the owning page; while it is null, the phone number and section code
        /// inputs are never toggled.
        /// </summary>
        public SettingPage m_settingPage = null;

        public void setGetCodeEnable(bool s)
        {
            ui_getCode.IsEnabled = s;

            if (s)
            {
                ui_getCode.Opacity = 1;
            }
            else
            {
                ui_getCode.Opacity = 0.6;
            }
        }

        public void setEditPhoneNumberEnable(bool isEnabled )
        {
            if (m_settingPage==null)
            {
                return;
            }

            m_settingPage.ui_lineEditPhoneNumber.IsEnabled = isEnabled;
            m_settingPage.ui_sectionCodeList.IsEnabled = isEnabled;
            // Lets the settings page recheck its input after the enabled state of its fields
            // changes.
            m_settingPage.checkInput();
        }


        public string text()
        { 
            return ui_lineEidt.Text;
        }

        public bool timerIsRunning()
        {
            if (m_timer.IsEnabled)
            {
                return true;
            }
            return false;
        }

        public void stopTimer()
        {
            m_timer.Stop();

            ui_timerLabel.Text = "";
            ui_leftBracket.Text = "";
            ui_rightBracket.Text = "";

            setGetCodeEnable(false);

            setEditPhoneNumberEnable(true);
        }

        public void startTimer()
        {
            m_timer.Start();
            // The countdown always restarts from 59, overwriting any value left from an earlier
            // run.
            ui_timerLabel.Text = "59";
            ui_leftBracket.Text = "(";
            ui_rightBracket.Text = ")";

            setGetCodeEnable(false);
            setEditPhoneNumberEnable(false);

        }


        public void UpdateGetCodeTxt(bool isNewPhone)
        {
            // Chooses between two localized caption resources.
            if (isNewPhone)
                ui_getCodeBtn.SetResourceReference(TextBlock.TextProperty, "IDS_Express_GetCode");
            else
                ui_getCodeBtn.SetResourceReference(TextBlock.TextProperty, "IDS_Express_Reget");
        }

        private void onValidationCodeChanged(object sender, TextChangedEventArgs e)
        {
            // Hides the tip as soon as the code text changes.
            if (ui_tip.Visibility != Visibility.Collapsed)
                ui_tip.Visibility = Visibility.Collapsed;

        }

        private void Ui_lineEidt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any input chunk containing a non-digit is rejected whole, so "12a" inserts nothing.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }

        private void Ui_lineEidt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is also blocked at the key level, not only by the digit filter.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void onLineEditPrevExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Blocking paste stops pasted text from getting past the per-keystroke digit filter.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
    }
}
