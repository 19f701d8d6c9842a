/*
 * A parameterless void delegate; invoking a null instance throws NullReferenceException.
 */
namespace VelveNia.Views.PlanetsControls
{
    public delegate void SyncFeaturetFailMsgTime();
}
