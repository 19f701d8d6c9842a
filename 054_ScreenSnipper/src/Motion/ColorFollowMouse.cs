/*
 * A Colorful subclass that calls the inherited Start as soon as it is constructed.
 */
using ScreenSnipper.Common;

namespace ScreenSnipper.Motion
{
    public class ColorFollowMouse : Colorful
    {
        public ColorFollowMouse()
        {
            Start();
        }
    }
}
