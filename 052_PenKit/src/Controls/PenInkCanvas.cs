using System.Windows.Controls;

namespace PenKit.Controls
{
    /// <summary>
    /// The ink canvas of the annotate and editor windows.
    /// </summary>
    public class PenInkCanvas : InkCanvas
    {
    }
}
