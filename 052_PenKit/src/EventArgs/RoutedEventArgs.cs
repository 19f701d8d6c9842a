/*
 * Argument types and handler delegates for the routed events of the screenshot controls. Each args
 * class passes the routed event and source on to RoutedEventArgs and keeps its own data in a
 * get-only property set once in the constructor, so no handler along the route can change what the
 * handlers after it see.
 */
using System.Windows;

namespace PenKit.EventArgs
{
    /// <summary>
    /// Handlers of the stroke-end event read the selection from e.Rect and must handle Rect.Empty
    /// for a stroke that was too small.
    /// </summary>
    public delegate void PenEndRoutedEventHandler(object sender, PenEndRoutedEventArgs e);

    public delegate void RectChangedEventHandler(object sender, RectChangedRoutedEventArgs e);

    public delegate void DragStartRoutedEventHandler(object sender, DragStartRountedEventArgs e);

    public delegate void DragEndRoutedEventHandler(object sender, DragEndRoutedEventArgs e);

    /// <summary>
    /// The selection a stroke made; Rect.Empty when the stroke was too small.
    /// </summary>
    public class PenEndRoutedEventArgs : RoutedEventArgs
    {
        public PenEndRoutedEventArgs(RoutedEvent routedEvent, object source, Rect rect)
            : base(routedEvent, source)
        {
            Rect = rect;
        }

        public Rect Rect { get; }
    }

    /// <summary>
    /// Rect holds the bounds as they stand after the change, not the bounds before it.
    /// </summary>
    public class RectChangedRoutedEventArgs : RoutedEventArgs
    {
        public RectChangedRoutedEventArgs(RoutedEvent routedEvent, object source, Rect rect)
            : base(routedEvent, source)
        {
            Rect = rect;
        }

        public Rect Rect { get; }
    }

    /// <summary>
    /// Carries the data being dragged and the effects offered for it, both fixed when the drag
    /// starts.
    /// </summary>
    public class DragStartRountedEventArgs : RoutedEventArgs
    {
        public DragStartRountedEventArgs(RoutedEvent routedEvent, object source, IDataObject dataObject, DragDropEffects effects)
            : base(routedEvent, source)
        {
            DataObject = dataObject;
            Effects = effects;
        }

        public IDataObject DataObject { get; }

        public DragDropEffects Effects { get; }
    }

    /// <summary>
    /// How the drop ended (None when no target took it) and the process that owns the window
    /// under the pointer.
    /// </summary>
    public class DragEndRoutedEventArgs : RoutedEventArgs
    {
        public DragEndRoutedEventArgs(RoutedEvent routedEvent, object source, DragDropEffects actualEffects, string targetProcessName)
            : base(routedEvent, source)
        {
            ActualEffects = actualEffects;
            TargetProcessName = targetProcessName;
        }

        /// <summary>
        /// None means no target took the drop, even though TargetProcessName is still passed in.
        /// </summary>
        public DragDropEffects ActualEffects { get; }

        public string TargetProcessName { get; }
    }
}
