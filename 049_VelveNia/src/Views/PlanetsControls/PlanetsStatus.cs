/*
 * Three explicit values: add is 0, delete is 1 and NONE is 2.
 */
namespace VelveNia.Views.PlanetsControls
{
    public enum PlanetsStatus
    {
        Add_PLANETS = 0,
        DELETE_PLANETS = 1,
        NONE = 2,
    }
}
