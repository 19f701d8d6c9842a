using System.Windows;
using System.Windows.Media.Animation;
using NS_CardTools;

namespace NS_CardExpress
{
    /// <summary>
    /// CardExpress.xaml 的交互逻辑
    /// </summary>
    public partial class CardExpress
    {
    }
}
