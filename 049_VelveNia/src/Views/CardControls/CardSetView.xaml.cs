/*
 * Code-behind for a card set user control; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using VelveNia.Common;
using VelveNia.Utils;
using VelveNia.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace VelveNia.Views.CardControls
{
    /// <summary>
    /// CardSetView.xaml 的交互逻辑
    /// </summary>
    public partial class CardSetView : UserControl
    {
        public CardSetView()
        {
            InitializeComponent();
        }
  
    }
}
