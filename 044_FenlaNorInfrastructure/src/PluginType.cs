/*
 * Two plugin kinds: by declaration order, Web is 0 and LocalApp is 1.
 */
namespace FenlaNor.Infrastructure
{
    public enum PluginType
    {
        Web,
        LocalApp
    }
}
