/*
 * Bindable state of the main window: a picture, the element shown as main content, a title and the
 * tab font size. Each setter stores the value and then calls DoNotify with the property name on
 * every assignment, without comparing old and new values.
 */
using PriteRa.Common;
using System.Windows;
using System.Windows.Media;

namespace PriteRa.Model
{
    /// <summary>
    /// [主界面] Model类
    /// </summary>
    class MainWindowModel : NotifyBase
    {
        private ImageSource pictureSource;       // 图片地址
        /// <summary>
        /// 图片地址
        /// </summary>
        public ImageSource PictureSource
        {
            get => pictureSource;
            set
            {
                pictureSource = value;
                DoNotify(nameof(PictureSource));
            }
        }
        private FrameworkElement mainContent;
        /// <summary>
        /// Holds a UI element instance rather than plain data.
        /// </summary>
        public FrameworkElement MainContent
        {
            get => mainContent;
            set
            {
                mainContent = value;
                DoNotify(nameof(MainContent));
            }
        }
        private string titleStr;                        // 款式名称
        public string TitleStr
        {
            get => titleStr;
            set
            {
                titleStr = value;
                DoNotify(nameof(TitleStr));
            }
        }
        private double tabFontSize;                     // tab的字体大小
        /// <summary>
        /// A double, so it can feed a FontSize binding directly.
        /// </summary>
        public double TabFontSize
        {
            get => tabFontSize;
            set
            {
                tabFontSize = value;
                DoNotify(nameof(TabFontSize));
            }
        }
    }
}
