/*
 * Holds a planet's status, which defaults to NONE, and a PlantsInfo reference.
 */
namespace VelveNia.Views.PlanetsControls
{
    public class BasePlantsStatus
    {
        // 行星的状态
        public PlanetsStatus planetsStatus = PlanetsStatus.NONE;

        // 基础类的的变换，可以给派生类使用
        public PlantsInfo baseTransPlanetsChange;
    }
}
