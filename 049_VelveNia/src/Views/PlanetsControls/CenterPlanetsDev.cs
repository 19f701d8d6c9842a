/*
 * Holds the selected device id, a preemption flag and a feature state.
 */
namespace VelveNia.Views.PlanetsControls
{
    public class CenterPlanetsDev
    {
        public string curDevId; // 当前选中的设备
        public bool preemptionStatus; // 当前抢占状态
        public HwMdcClientW.FeatureStateW featureState; // 当前应用状态
    }
}
