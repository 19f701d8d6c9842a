/*
 * Shows a small draggable window for one clipboard entry, with copy and delete actions.
 * GetInstance creates the window on first use. Window_Closed clears the static reference so the
 * next call builds a new window, while Hide keeps the current one for reuse. Callers pass the
 * entry in through SetDataContext. The copy and delete clicks send a reply for that entry to
 * ClipboardVM and log data reports, and the mouse handlers tint the two action areas on hover and
 * press.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using RecentClipboard.Common;
using RecentClipboard.Model;
using RecentClipboard.ViewModel;

namespace RecentClipboard
{
    public partial class ClipSmallWindow : Window
    {
        private static ClipSmallWindow instance;
        private ClipboardMessage clipBoardContext;

        /// <summary>
        /// Overlay tints for the action areas: black at alpha 26 of 255 (about 10 percent) while
        /// pressed, and alpha 13 (about 5 percent) on hover.
        /// </summary>
        private Color grayPress = Color.FromArgb(26, 0, 0, 0);
        private Color gray = Color.FromArgb(13, 0, 0, 0);

        public static ClipSmallWindow GetInstance()
        {
            if (instance == null)
            {
                instance = new ClipSmallWindow();
            }
            return instance;
        }

        private ClipSmallWindow()
        {
            InitializeComponent();
            RefreshUiDirection();
        }

        public void RefreshUiDirection()
        {
            // Underscores become hyphens, so a value such as "ar_EG" becomes the culture name
            // "ar-EG"; the CultureInfo constructor throws for a name it does not recognize.
            string language = CommonTools.GetCurrentLanguage().Replace('_', '-');
            CultureInfo culture = new CultureInfo(language, false);
            if (culture.TextInfo.IsRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }
            // The labels are upper-cased with this culture's casing rules, not the current
            // thread's.
            textCopy.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CLIPBOARD_COPY").ToString().ToUpper(new CultureInfo(language, false));
            textClear.Text = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_CLIPDLL_DELETE").ToString().ToUpper(new CultureInfo(language, false));
        }

        public void SetDataContext(ClipboardMessage clipboardMessage)
        {
            clipBoardContext = clipboardMessage;
            // A null message is still stored, which turns copy and clear into no-ops, but the body
            // text shown before stays on screen.
            if (clipBoardContext == null)
            {
                return;
            }
            stackpanelContent.Text = clipBoardContext.Body;
            this.DataContext = clipboardMessage;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Hide();
        }

        private void copy()
        {
            if (clipBoardContext == null)
            {
                return;
            }
            // The view model receives only the entry's Date string to identify it.
            ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CHOOSE, clipBoardContext.Date);
            CommonTools.DataReport(ConstDefine.COPY_CLIPBOARD, "");
        }

        private void clear()
        {
            if (clipBoardContext == null)
            {
                return;
            }
            ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_REMOVE, clipBoardContext.Date);
            CommonTools.DataReport(ConstDefine.IGNORE_CLIPBOARD, "");
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string name = string.Empty;
            // Despite the handler name, only a Grid sender named gridCopy or gridClear does
            // anything; any other sender leaves name empty and nothing runs.
            Grid grid = sender as Grid;
            if (grid != null)
            {
                name = grid.Name;
            }

            if (name == "gridCopy")
            {
                // Copy keeps the window open and plays the CopyInfoShow storyboard. This path
                // sends two reports: COPY_CLIPBOARD from copy(), then CLIPBOARD with option 4.
                copy();
                ((Storyboard)this.Resources["CopyInfoShow"]).Begin();
                // The pointer is still over the area after release, so the pressed tint reverts to
                // the hover tint.
                boardCopyAdd.Background = new SolidColorBrush(gray);
                string copyReport = "{\"option\":\"4\"}";
                CommonTools.DataReport(ConstDefine.CLIPBOARD, copyReport);
            }
            else if (name == "gridClear")
            {
                clear();
                // Delete hides the window rather than closing it, so the singleton instance
                // survives.
                Hide();
                boardClearAdd.Background = new SolidColorBrush(gray);
                string clearReport = "{\"option\":\"5\"}";
                CommonTools.DataReport(ConstDefine.CLIPBOARD, clearReport);
            }
        }

        private void BoardCopy_MouseEnter(object sender, MouseEventArgs e)
        {
            boardCopyAdd.Background = new SolidColorBrush(gray);
        }

        private void BoardCopy_MouseLeave(object sender, MouseEventArgs e)
        {
            boardCopyAdd.Background = null;
        }

        private void BoardClear_MouseEnter(object sender, MouseEventArgs e)
        {
            boardClearAdd.Background = new SolidColorBrush(gray);
        }

        private void BoardClear_MouseLeave(object sender, MouseEventArgs e)
        {
            boardClearAdd.Background = null;
        }

        private void BoardCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            boardCopyAdd.Background = new SolidColorBrush(grayPress);
        }

        private void BoardClear_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            boardClearAdd.Background = new SolidColorBrush(grayPress);
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so the button state is checked
            // first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // A closed WPF window cannot be shown again, so dropping the reference makes
            // GetInstance build a new one.
            instance = null;
        }
    }
}
