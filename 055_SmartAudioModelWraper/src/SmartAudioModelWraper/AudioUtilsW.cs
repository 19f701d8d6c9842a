/*
 * Declares a public class with no members, state or behaviour.
 */
using std;
using msclr.interop;

namespace SmartAudioModelWraper
{
    public class AudioUtilsW
    {
    }
}
