using System.Windows.Controls;

namespace ZalneLio.Views
{
    /// <summary>
    /// Host of one tool bar region; Position is the tool's place in the bar.
    /// </summary>
    public class RegionControl : ContentControl
    {
        public int Position { get; set; }
    }
}
