/*
 * Four shared routed commands that controls can raise and hosts can handle through command
 * bindings, each named and owned by this class.
 */
using System.Windows.Input;

namespace AlteVik_Interactivity
{
    public static class ControlCommands
    {
        /// <summary>
        /// Get-only statics keep one instance per command, which bindings match against.
        /// </summary>
        public static RoutedCommand Selected { get; } = new RoutedCommand("Selected", typeof(ControlCommands));
        public static RoutedCommand Prev { get; } = new RoutedCommand("Prev", typeof(ControlCommands));
        public static RoutedCommand Next { get; } = new RoutedCommand("Next", typeof(ControlCommands));
        public static RoutedCommand LeftButtonClick { get; } = new RoutedCommand("LeftButtonClick", typeof(ControlCommands));
    }
}
