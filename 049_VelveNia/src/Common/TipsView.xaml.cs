/*
 * A draggable tips window shared through one lazily created instance. It is laid out right-to-left
 * when the current language's culture reads that way. Its close control hides the window rather
 * than closing it, so GetInstance can keep returning the same object. The OK button's background
 * switches among three fixed colors on hover, press and leave.
 */
using VelveNia.Common.SimpleControls;
using BelvaRel.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelveNia.ViewModels;
using System.Globalization;

namespace VelveNia.Common
{
    /// <summary>
    /// TipsView.xaml 的交互逻辑
    /// </summary>
    public partial class TipsView : Window
    {
        private static TipsView instance = null;

        private bool isCloseStatus = false;

        public TipsView()
        {
            this.InitializeComponent();

            btnOkText.Text = this.btnOkText.Text.ToUpper();
            RefreshUiDirection();
        }

        public void RefreshUiDirection()
        {
            // Underscores become hyphens, so a code such as "ar_SA" becomes "ar-SA", the form
            // CultureInfo accepts.
            var language = BelvaRel.Util.CommonTools.GetCurrentLanguage().Replace('_', '-');
            var cultureInfo = new CultureInfo(language, false);
            if (cultureInfo.TextInfo.IsRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// The window is created on the first call only. Later calls return that same window
        /// whether it is shown or hidden.
        /// </summary>
        public static TipsView GetInstance()
        {
            if (instance == null)
            {
                instance = new TipsView();
            }
            return instance;
        }

        private void CloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("CloseMouseLeftButtonUp Hide", "CloseMouseLeftButtonUp");
            this.Hide();
        }

        private void DragMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, so moves without it are
            // ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void MouseEnterButton(object sender, MouseEventArgs e)
        {
            this.btnOk.Background = new SolidColorBrush(Color.FromArgb(255, 9, 84, 234));

        }

        private void MouseLeftButton(object sender, MouseButtonEventArgs e)
        {
            this.btnOk.Background = new SolidColorBrush(Color.FromArgb(255, 8, 79, 221));
        }

        private void MouseLeaveButton(object sender, MouseEventArgs e)
        {
            this.btnOk.Background = new SolidColorBrush(Color.FromArgb(255, 10, 89, 247));
        }
    }
}
