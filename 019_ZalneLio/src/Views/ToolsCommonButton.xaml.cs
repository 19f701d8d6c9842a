/*
 * Code-behind for a WPF user control that adds no logic of its own.
 */
using System.Windows.Controls;

namespace ZalneLio.Views
{
    public partial class ToolsCommonButton : UserControl
    {
        public ToolsCommonButton()
        {
            // Loads the content declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
