/*
 * Plain settable properties describing a plug-in's directory, executable file name and icon path,
 * with no logic of their own.
 */
namespace FenlaNor.Plugin
{
    public class PluginMetadata
    {
        public string ExecuteFileName { get; set; }

        /// <summary>
        /// Relative to PluginDirectory.
        /// </summary>
        public string IcoPath { get; set; }

        public string PluginDirectory { get; set; }
    }
}
