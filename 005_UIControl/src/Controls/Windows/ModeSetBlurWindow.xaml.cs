/*
 * Provides one shared blur window, created on first request through GetInstance, since the
 * constructor is private.
 */
using System.Windows;

namespace UIControl.Controls.Windows
{
    /// <summary>
    /// ModeSetBlurWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ModeSetBlurWindow : Window
    {
        private static ModeSetBlurWindow instance = null;
        public static ModeSetBlurWindow GetInstance()
        {
            if(instance == null)
            {
                instance = new ModeSetBlurWindow();
            }
            return instance;
        }
        private ModeSetBlurWindow()
        {
            InitializeComponent();
        }

    }
}
