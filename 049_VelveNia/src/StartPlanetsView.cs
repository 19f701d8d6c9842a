/*
 * A void delegate with one bool that stays false when the caller omits it.
 */
namespace VelveNia
{
    public delegate void StartPlanetsView(bool openFromTaskbar = false);
}
