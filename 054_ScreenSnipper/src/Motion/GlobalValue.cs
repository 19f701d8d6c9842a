/*
 * Holds a shared Random seeded from the clock's ticks, plus particle tuning constants. Dot passes
 * SIZE_MIN and SIZE_MAX to Random.Next, whose upper bound is exclusive, so sizes run from 1 to 9.
 */
using System;

namespace ScreenSnipper.Motion
{
    class GlobalValue
    {
        public GlobalValue()
        {
            ;
        }
        public static Random GLOBAL_RANDOM = new Random((int)DateTime.Now.Ticks);

        public const double OPACITY = 1;

        public const double FIREWORK_NUM = 3;

        public const double BUBBLE_CHILD_NUM = 3;

        public const double GRAVITY = 0.1;

        public const double X_VELOCITY = 5;


        public const double Y_VELOCITY = 5;

        public const int SIZE_MIN = 1;
        public const int SIZE_MAX = 10;

        public const double OPACITY_INC = -0.02; 
    }
}
