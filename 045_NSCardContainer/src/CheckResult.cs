/*
 * Holds two result values: an integer switch defaulting to -1 and a boolean flag.
 */
namespace NS_CardContainer
{
    public class CheckResult
    {
        public int CheckInfoSwitch = -1;
        public bool win10UpdateWebview2 = false;
    };
}
