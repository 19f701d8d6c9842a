/*
 * Control whose refresh button asks the window returned by CardData.G_Window to reload via
 * ReloadTpoic.
 */
using NS_CardNews;
using System.Windows;
using System.Windows.Controls;

namespace NS_CardNews
{
    public partial class TopicRefresh : UserControl
    {
        public TopicRefresh()
        {
            InitializeComponent();
        }

        private void onRefreshNewsClicked(object sender, RoutedEventArgs e)
        {
            CardData.G_Window().ReloadTpoic();
        }

    }
}
