/*
 * A Colorful subclass that starts nothing when built; DestroyBubble only passes a position on to
 * the inherited AddBigBubble.
 */
using ScreenSnipper.Common;

namespace ScreenSnipper.Motion
{
    public class ColorfulFollowFinger : Colorful
    {
        public ColorfulFollowFinger()
        {

        }
        public void DestroyBubble(double x, double y)
        {
            AddBigBubble(x, y);
        }
    }
}
