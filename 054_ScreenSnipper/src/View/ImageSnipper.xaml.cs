/*
 * Acts as a clickable capture control: releasing either the left or the right mouse button raises
 * CaptureEvent with the control itself as sender. Nothing happens when no handler is attached.
 */
using ScreenSnipper.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScreenSnipper.Properties;


namespace ScreenSnipper.View
{
    /// <summary>
    /// ImageSnipper.xaml 的交互逻辑
    /// </summary>
    ///

    public partial class ImageSnipper : UserControl
    {
        public delegate void CaptureEventHandler(object sender);
        public event CaptureEventHandler CaptureEvent;
        private string txt_Content = "";
        public ImageSnipper()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Setting stores the text and shows it in txtContent; the getter returns the stored copy,
        /// not whatever txtContent currently displays.
        /// </summary>
        public string Txt_Content
        {
            get { return txt_Content; }
            set { txt_Content = value; txtContent.Text = value; }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.CaptureEvent != null)
            {
                this.CaptureEvent(this);
            }
        }

        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.CaptureEvent != null)
            {
                this.CaptureEvent(this);
            }
        }
    }
}
