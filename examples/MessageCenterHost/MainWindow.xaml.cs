/*
 * Code-behind of the message centre's shell window; it only loads its XAML.
 */
using System.Windows;

namespace MessageCenterHost
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
