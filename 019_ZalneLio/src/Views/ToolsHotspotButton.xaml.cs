/*
 * Code-behind for a WPF user control with no behavior beyond its markup.
 */
using System.Windows.Controls;

namespace ZalneLio.Views
{
    public partial class ToolsHotspotButton : UserControl
    {
        public ToolsHotspotButton()
        {
            // Builds the visual tree that the XAML file defines.
            InitializeComponent();
        }
    }
}
