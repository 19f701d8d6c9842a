/*
 * Peer device states; PEER_WORKING is the enum's default value, since it is zero.
 */
namespace VelveNia.Views.PlanetsControls
{
    public enum PlanetsPeerStatus
    {
        PEER_WORKING,       //正常工作
        PEER_UNABLE,        //不在线
        PEER_FAIL           //故障
    };
}
