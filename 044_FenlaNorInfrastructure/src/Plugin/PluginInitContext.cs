/*
 * Carries the metadata of the plug-in being initialized.
 */
namespace FenlaNor.Plugin
{
    public class PluginInitContext
    {
        public PluginMetadata CurrentPluginMetadata { get; set; }
    }
}
