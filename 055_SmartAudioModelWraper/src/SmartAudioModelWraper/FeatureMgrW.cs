/*
 * Two static feature checks, each returning the boolean from a Module1 routine unchanged.
 */
namespace SmartAudioModelWraper
{
    public class FeatureMgrW
    {
        public static bool IsSupportSmartAudio()
        {
            return Module1.ckl();
        }

        public static bool IsUnSupportAIMinutes()
        {
            return Module1.ckk();
        }
    }
}
