/*
 * WPF page whose layout comes from its XAML; the code-behind only loads the components in its
 * constructor and holds a navigation handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
namespace NS_CardExpress
{
    /// <summary>
    /// ShoppingPage.xaml 的交互逻辑
    /// </summary>
    public partial class ShoppingPage : Page
    {
        public ShoppingPage()
        {
            InitializeComponent();
        }



        private void W_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
          
        }
    }
}
