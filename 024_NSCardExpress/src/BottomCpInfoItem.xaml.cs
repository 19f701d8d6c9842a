/*
 * Border that shows a logo loaded asynchronously through its own AsyncImageLoaderModel data
 * context; SetLogo hands a URL to that model.
 */
using NS_CardTools;
using System.Windows;
using System.Windows.Controls;
namespace NS_CardExpress
{
    /// <summary>
    /// BottomCpInfoItem.xaml 的交互逻辑
    /// </summary>
    public partial class BottomCpInfoItem : Border
    {
        public BottomCpInfoItem()
        {
            InitializeComponent();
            DataContext = new AsyncImageLoaderModel();
        }

        public void SetLogo(string url)
        {
            // Exceptions thrown while starting the load are caught and dropped.
            try
            {
                (DataContext as AsyncImageLoaderModel).LoadImageAsync(url);
            }catch
            {

            }
        }
         
    }
}
