/*
 * Shows a short-lived fading circle: a Canvas holding one filled ellipse 50 units across, offset
 * by half its size so that the Canvas position set through X and Y is the circle's centre.
 * Construction starts the fade timer right away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace ScreenSnipper.Motion
{
    public class BigBubble :Canvas
    {
        private DispatcherTimer _timer;
        private const double size = 50;
        private const int IntervalTime = 20;
        /// <summary>
        /// Each 20 ms tick removes 0.05 opacity from the whole Canvas, so a bubble fades from 1 to
        /// 0 in about 20 ticks, roughly 400 ms.
        /// </summary>
        private const double opacDec = 0.05;
        public BigBubble(double x, double y)
        {
            Ellipse ellParticle = new Ellipse();
            ellParticle.Width = size;
            ellParticle.Height = size;
            ellParticle.Fill = new SolidColorBrush(Color.FromArgb(255,54, 201, 217));
            ellParticle.Opacity = 1;
            ellParticle.SetValue(Canvas.LeftProperty, -ellParticle.Width / 2);
            ellParticle.SetValue(Canvas.TopProperty, -ellParticle.Height / 2);
            Children.Add(
            ellParticle);
            Start();
        }

        public double X
        {
            get { return (double)GetValue(Canvas.LeftProperty); }
            set { SetValue(Canvas.LeftProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(Canvas.TopProperty); }
            set { SetValue(Canvas.TopProperty, value); }
        }

        private void Start()
        {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(IntervalTime);
            _timer.Tick += LoopTimerTick;
            _timer.Start();
            
        }
       
        
        private void LoopTimerTick(object sender, EventArgs e)
        {
            Opacity -= opacDec;
            // Once the Canvas is invisible the timer stops and the handler is detached; the Canvas
            // stays in whatever parent holds it.
            if (Opacity <= 0)
            {
                _timer.Stop();
                _timer.Tick -= LoopTimerTick;
            }
           
        }
    }
}
