using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using ScreenSnipper.Motion;

namespace ScreenSnipper.Common
{
    /// <summary>
    /// Particles that follow the pointer: each move throws a few dots from the point, and once
    /// Start has run a timer moves the dots and removes whatever has faded out.
    /// </summary>
    public class Colorful : Canvas
    {
        private const int IntervalTime = 20;
        private DispatcherTimer _timer;

        public void Start()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(IntervalTime);
            _timer.Tick += LoopTimerTick;
            _timer.Start();
        }

        public void MoveWithFinger(double x, double y)
        {
            for (int i = 0; i < GlobalValue.FIREWORK_NUM; i++)
            {
                AddDot(x, y);
            }
        }

        public void AddBigBubble(double x, double y)
        {
            BigBubble bubble = new BigBubble(x, y);
            bubble.X = x;
            bubble.Y = y;
            Children.Add(bubble);
            for (int i = 0; i < GlobalValue.BUBBLE_CHILD_NUM; i++)
            {
                AddDot(x, y);
            }
        }

        /// <summary>
        /// A dot thrown from (x, y) in a random direction, at most X_VELOCITY / Y_VELOCITY a step.
        /// </summary>
        private void AddDot(double x, double y)
        {
            Dot dot = new Dot(GlobalValue.SIZE_MAX);
            dot.X = x;
            dot.Y = y;
            dot.Gravity = GlobalValue.GRAVITY;
            dot.XVelocity = (GlobalValue.GLOBAL_RANDOM.NextDouble() * 2 - 1) * GlobalValue.X_VELOCITY;
            dot.YVelocity = (GlobalValue.GLOBAL_RANDOM.NextDouble() * 2 - 1) * GlobalValue.Y_VELOCITY;
            Children.Add(dot);
        }

        private void LoopTimerTick(object sender, EventArgs e)
        {
            foreach (Dot dot in Children.OfType<Dot>())
            {
                dot.RunFirework();
            }
            foreach (Canvas faded in Children.OfType<Canvas>().Where(c => c.Opacity <= 0).ToList())
            {
                Children.Remove(faded);
            }
        }
    }
}
