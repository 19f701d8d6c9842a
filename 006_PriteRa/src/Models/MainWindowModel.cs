/*
 * Holds the main window's bindable state: the displayed picture, the hosted content element, the
 * title, the tab font size and which of the three tabs is checked. Setters store the value and
 * pass the property name to DoNotify. CurTabMode raises no notification itself but drives the
 * three tab flags, which do notify.
 */
using System.Windows;
using System.Windows.Media;

using PriteRa.Common;

namespace PriteRa.Models
{
    class MainWindowModel: NotifyBase
    {
        // 界面显示图片
        private ImageSource pictureSource;

        // 界面主体
        private FrameworkElement mainContent;

        // 界面标题
        private string titleStr;

        // tab字体大小
        private double tabFontSize;

        #region 界面UI变量
        /// <summary>
        /// Any ImageSource, including null, is accepted without checks.
        /// </summary>
        public ImageSource PictureSource
        {
            get => pictureSource;
            set
            {
                pictureSource = value;
                DoNotify("PictureSource");
            }
        }

        public FrameworkElement MainContent
        {
            get => mainContent;
            set
            {
                mainContent = value;
                DoNotify("MainContent");
            }
        }

        public string TitleStr
        {
            get => titleStr;
            set
            {
                titleStr = value;
                DoNotify("TitleStr");
            }
        }

        public double TabFontSize
        {
            get => tabFontSize;
            set
            {
                tabFontSize = value;
                DoNotify("TabFontSize");
            }
        }

        // TabMode
        private TabMode tabMode = TabMode.SPEAKER;
        /// <summary>
        /// Each assignment recomputes all three flags: SPEAKER, HEADPHONE and MICROPHONE each check
        /// their own tab, while DEFAULT leaves all three unchecked. For example, assigning
        /// HEADPHONE gives Speaker false, Headphone true and Microphone false.
        /// </summary>
        public TabMode CurTabMode
        {
            get => tabMode;
            set
            {
                tabMode = value;
                SpeakerIsChecked = CurTabMode == TabMode.SPEAKER;
                HeadphoneIsChecked = CurTabMode == TabMode.HEADPHONE;
                MicrophoneIsChecked = CurTabMode == TabMode.MICROPHONE;
            }
        }

        // Tab状态
        private bool speakerIsChecked = true;
        /// <summary>
        /// Starts true to agree with the initial SPEAKER tab mode, because the initializer of
        /// tabMode does not run the CurTabMode setter.
        /// </summary>
        public bool SpeakerIsChecked
        {
            get => speakerIsChecked;
            set
            {
                speakerIsChecked = value;
                DoNotify("SpeakerIsChecked");
            }
        }

        private bool microphoneIsChecked;
        public bool MicrophoneIsChecked
        {
            get => microphoneIsChecked;
            set
            {
                microphoneIsChecked = value;
                DoNotify("MicrophoneIsChecked");
            }
        }

        private bool headphoneIsChecked;
        public bool HeadphoneIsChecked
        {
            get => headphoneIsChecked;
            set
            {
                headphoneIsChecked = value;
                DoNotify("HeadphoneIsChecked");
            }
        }

        // Tab模式定义
        public enum TabMode
        {
            DEFAULT,
            SPEAKER,
            HEADPHONE,
            MICROPHONE
        }
        #endregion
    }
}
