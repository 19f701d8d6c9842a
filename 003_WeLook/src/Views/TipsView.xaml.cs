/*
 * Shows a tip message in a single reusable window. GetInstance creates the shared window on first
 * use. SetTipText fills in the message and title and records the tip state in application
 * properties. A click on the close control then either shuts down the application or only hides
 * the window, as chosen by SetTipText. Mouse handlers let the user drag the window and recolor the
 * OK button on hover, press and leave.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WeLook.Common;
using static WeLook.ConstDefine;

namespace WeLook.Views
{
    /// <summary>
    /// TipsView.xaml 的交互逻辑
    /// </summary>
    public partial class TipsView : Window
    {
        /// <summary>
        /// The shared window is never reset to null, so a hidden window is reused for the next tip.
        /// </summary>
        private static TipsView instance = null;
        private const double tipsMaxWidth = 350;//提示窗口的最大宽度，350为根据文本字符数来换行
        private const double tipsLineHeight = 24;//提示窗口文本行高，24为根据一行文本高度来换行
        const int WELOOK_STOP_IMMEDIATELY = 2;
        /// <summary>
        /// Set by SetTipText and read when the close control is clicked.
        /// </summary>
        private bool isCloseStatus = false;

        public TipsView()
        {
            this.InitializeComponent();
            InitLanguage();
            // The caption is uppercased with the culture of the current UI language, so that
            // language's case rules apply.
            btnOkText.Text = LanguageTools.GetResourceValue("IDS_WELOOK_CONFIRM").ToString().ToUpper(new CultureInfo(LanguageTools.GetLanguage(), false)); 
        }

        public static TipsView GetInstance()
        {
            if (instance == null)
                instance = new TipsView();
            return instance;
        }

        private void InitLanguage()
        {
            // This cast throws if the "Text_Direction" property is missing or is not a bool.
            this.FlowDirection = (bool)Application.Current.Properties["Text_Direction"] ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
        }

        public void SetTipText(string tipText, bool isClose = false)
        {
            isCloseStatus = isClose;
            // 使用换行空格保证全小写单词也能换行
            tipsText.Text = LanguageTools.GetUnicodeSpace(tipText);
            //设置标题
            if (BasicTools.IsSupportSmartQuickRecord())
            {
                this.tipsTitle.Text = LanguageTools.GetResourceValue("IDS_WELOOK_QUICKRECORD").ToString();
            }
            else
            {
                this.tipsTitle.Text = LanguageTools.GetResourceValue("IDS_WELOOK_RECORD").ToString();
            }
            // Marks the tip window as the current record status in shared application state.
            Application.Current.Properties["recordstatus"] = RecordStatus.TIP_VIEW_WND;
        }

        private void CloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isCloseStatus)
            {
                LogTools.LOGGER_WARN("CloseMouseLeftButtonUp Close");
                Application.Current.Shutdown();
            }
            else
            {
                LogTools.LOGGER_WARN("CloseMouseLeftButtonUp Hide");
                // Hiding instead of closing keeps the shared instance usable for later tips.
                this.Hide();
            }

        }

        private void DragMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove only works while the left button is held down, and it throws otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void MouseEnterButton(object sender, MouseEventArgs e)
        {
            this.btnOk.Background = new SolidColorBrush(Color.FromArgb(255, 9, 84, 234));
        }

        private void MouseLeftButton(object sender, MouseButtonEventArgs e)
        {
            // The pressed color is darker than the hover color, and MouseLeaveButton restores the
            // base color.
            this.btnOk.Background = new SolidColorBrush(Color.FromArgb(255, 8, 79, 221));
        }

        private void MouseLeaveButton(object sender, MouseEventArgs e)
        {
            this.btnOk.Background = new SolidColorBrush(Color.FromArgb(255, 10, 89, 247));
        }
    }
}
