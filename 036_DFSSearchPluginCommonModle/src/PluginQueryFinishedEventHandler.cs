/*
 * Handler signature for a finished query: plugin instance plus int seqId.
 */
namespace DFSSearchPluginCommonModle
{
    public delegate void PluginQueryFinishedEventHandler(IPluginView plugin, int seqId);
}
