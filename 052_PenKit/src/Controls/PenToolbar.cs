using System.Windows.Controls;

namespace PenKit.Controls
{
    /// <summary>
    /// Holds the buttons above a pinned picture.
    /// </summary>
    public class PenToolbar : ContentControl
    {
    }
}
