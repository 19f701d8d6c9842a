/*
 * A void delegate whose single bool argument is named animationSwitch.
 */
namespace VelveNia.Views.PlanetsControls
{
    public delegate void SyncUpdateRightText(bool animationSwitch);
}
