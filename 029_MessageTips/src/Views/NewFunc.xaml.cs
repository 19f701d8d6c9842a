/*
 * Shows a MessageNewFunc through data binding and runs the ShowAction storyboard once the media
 * element has opened, not when Show is called. Show only sets the DataContext, and Hide runs the
 * HideAction storyboard. A left click reports the bound message's Key to the shared MessageVM
 * instance.
 */
using MessageTips.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MessageTips.Views
{
    /// <summary>
    /// NewFunc.xaml 的交互逻辑
    /// </summary>
    public partial class NewFunc : UserControl
    {
        public NewFunc()
        {
            InitializeComponent();
        }

        public void DataBinding(MessageNewFunc message)
        {
            DataContext = message;
        }

        public void Show(MessageNewFunc message)
        {
            DataBinding(message);
        }

        public void Hide()
        {
            Storyboard sb = (Storyboard)Resources["HideAction"];
            sb.Begin();
        }

        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // After playback ends, this moves the position back to 1 ms so the media can play
            // again from near its start.
            mediaElement.Position = TimeSpan.FromMilliseconds(1);
        }

        private void mediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            Storyboard sb = (Storyboard)this.Resources["ShowAction"];
            sb.Begin();
        }

        private void userControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If no message has been bound yet, there is no Key to report, so the click is
            // ignored.
            if (DataContext != null)
            {
                MessageVM.GetInstance().SetNewFuncReply(ConstDefine.NEW_FUNC_REPLY_EVENT.NEW_FUNC_REPLY_EVENT_CLICK, (DataContext as MessageNewFunc).Key);
            }
        }
    }
}
