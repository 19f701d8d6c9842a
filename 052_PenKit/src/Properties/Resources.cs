using System.IO;

namespace PenKit.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// The sound played when a picture is saved.
        /// </summary>
        internal static Stream screenshot => typeof(Resources).Assembly.GetManifestResourceStream("PenKit.Properties.screenshot.wav");
    }
}
