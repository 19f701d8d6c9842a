/*
 * Three drag message kinds with explicit values 0, 1 and 2.
 */
namespace VelveNia.Views.PlanetsControls
{
    public enum DragSynergyStatus
    {
        DRAG_NORMAL = 0,     //正常消息，将其他卫星图标拖到中间,会弹出卫星开关二级界面的提示
        DRAG_PREEMPTION = 1, //换位消息，第一个拿到中间位置的卫星图标会再次拿到中间，为了区分于正常消息，会显示换位抢占消息
        NONE = 2,  
    }
}
