/*
 * Page for sending packages that uses SendPackagePageViewModel as data context and measures how
 * long it stays visible.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
namespace NS_CardExpress
{
    /// <summary>
    /// SendPackagePage.xaml 的交互逻辑
    /// </summary>
    public partial class SendPackagePage
    {
        public SendPackagePageViewModel pageViewModel;
        public SendPackagePage()
        {
            InitializeComponent();
            pageViewModel = new SendPackagePageViewModel(this);
            this.DataContext = pageViewModel;
           
        }
        //统计页面显式的时间
        DateTime m_thisVisibleStart = DateTime.UtcNow;
        private void onThisVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool bShow = (bool)e.NewValue;
            if (bShow)
            {
                // Each show restarts the clock.
                m_thisVisibleStart = DateTime.UtcNow;
            }
            else
            {
                // Elapsed whole milliseconds since the last show, or since construction if never
                // shown; 2.5 s visible reports 2500 under E100.
                long d = (long)(DateTime.UtcNow- m_thisVisibleStart).TotalMilliseconds;
                NS_CardTools.IPC_Base.reportExpressDuration("E100", "18", d.ToString(), "", "sendPageDuration");
            }
        }
    }

}
