/*
 * Carries a device identifier string paired with an AnimationType value.
 */
namespace EltaVel.Common
{
    public struct AnimationChangeInfo
    {
        public string devId;
        public AnimationType animationType;
    }
}
