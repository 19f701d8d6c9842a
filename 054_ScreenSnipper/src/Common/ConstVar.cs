/*
 * Holds shared string constants: a format template for a capture file path with one {0} slot, a
 * key path under Software, and three first-use flag names.
 */
namespace ScreenSnipper.Common
{
    public class ConstVar
    {
        public const string tempPicPath = "C:\\ProgramData\\Comms\\PCManager\\capture_{0}.bmp";
        public const string MessageTipItem = "\\Software\\PCManager\\MessageTips";
        public const string FirstMouseSniperTouch = "FirstMouseSniperTouch";
        public const string FirstTouchSniper = "FirstTouchSniper";
        public const string FirstMouseSniperUnTouch = "FirstMouseSniperUnTouch";
    }
}
