using System;
using System.Windows;
using PenUtils;

namespace PenKit.Utils
{
    /// <summary>
    /// Where a picture can be dragged out; each point names its telemetry event.
    /// </summary>
    public enum TelemetryPoint
    {
        None,
        [TelemetryDragDrop("SnippetDragDrop")]
        Snippet,
        [TelemetryDragDrop("ToppingDragDrop")]
        Topping
    }

    /// <summary>
    /// The attached property Point marks the element a drag starts from.
    /// </summary>
    public static class Telemetry
    {
        public static readonly DependencyProperty PointProperty =
            DependencyProperty.RegisterAttached("Point", typeof(TelemetryPoint), typeof(Telemetry), new PropertyMetadata(TelemetryPoint.None));

        public static TelemetryPoint GetPoint(DependencyObject element)
        {
            return (TelemetryPoint)element.GetValue(PointProperty);
        }

        public static void SetPoint(DependencyObject element, TelemetryPoint value)
        {
            element.SetValue(PointProperty, value);
        }
    }

    /// <summary>
    /// Records a drop into another application. There is no telemetry service here: the record
    /// goes to the log.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TelemetryDragDropAttribute : Attribute
    {
        public string EventName { get; }

        public TelemetryDragDropAttribute(string eventName)
        {
            EventName = eventName;
        }

        public void PutTelemetryData(string targetProcessName)
        {
            Logger.LoggerInfo($"Telemetry {EventName}: target={targetProcessName}");
        }
    }
}
