/*
 * A user control for the no-network state. Its refresh button's visibility is exposed as a
 * property, and clicks on the button are passed on through the RefreshClick event.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace NS_Controls
{
    /// <summary>
    /// NoNetworkControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoNetworkControl : UserControl
    {
        public NoNetworkControl()
        {
            InitializeComponent();
        }

        public Visibility ReFreshButtonVisibity
        {
            get
            {
                return ui_refreshButton.Visibility;
            }
            set
            {
                ui_refreshButton.Visibility = value;
            }
        }

        private void EMUI_Button_Click(object sender, RoutedEventArgs e)
        {
            // The button is passed on as the sender, and nothing is raised if no handler is
            // attached.
            RefreshClick?.Invoke(sender,e);
        }

        [Category("Behavior")]
        public event RoutedEventHandler RefreshClick;
    }
}
