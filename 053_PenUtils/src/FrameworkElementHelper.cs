using System.Linq;
using System.Windows;

namespace PenUtils
{
    public static class FrameworkElementHelper
    {
        /// <summary>
        /// The first open window of type T, or null.
        /// </summary>
        public static T GetWindow<T>(Application app) where T : Window
        {
            return app?.Windows.OfType<T>().FirstOrDefault();
        }

        public static Window GetActiveWindow(Application app)
        {
            return app?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
        }

        /// <summary>
        /// The window that holds the element.
        /// </summary>
        public static Window RetrieveCurrentWindow(DependencyObject element)
        {
            return Window.GetWindow(element);
        }
    }
}
