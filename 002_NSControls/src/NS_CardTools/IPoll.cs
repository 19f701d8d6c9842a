/*
 * Contract for a callback that receives the current login state as a bool.
 */
namespace NS_CardTools
{
    public interface IPoll
    {
        void onLoginStateChanged(bool currentState);
    }
}
