/*
 * Keeps no state; each method forwards its argument to a Module1 routine and returns what that
 * routine gives.
 */
namespace SmartAudioModelWraper
{
    public class AudioRecNonRealTimeW
    {
        public long GetTransTime(long audioDuration)
        {
            return Module1.cke(audioDuration);
        }

        public void CancleMidieTrans(long id)
        {
            Module1.ckc((int)id);
        }
    }
}
