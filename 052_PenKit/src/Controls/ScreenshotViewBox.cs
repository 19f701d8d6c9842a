using System.Windows.Controls;

namespace PenKit.Controls
{
    /// <summary>
    /// Scales the selection frame of the screenshot panel.
    /// </summary>
    public class ScreenshotViewBox : Viewbox
    {
    }

    /// <summary>
    /// How a screenshot is dragged out to another application.
    /// </summary>
    public enum DragAndDropWay
    {
        LongPress
    }
}
