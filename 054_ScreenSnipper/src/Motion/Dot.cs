using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ScreenSnipper.Motion
{
    public class Dot : Canvas
    {
        public double Gravity = 1;
        public double XVelocity = 1;
        public double YVelocity = 1;
        /// <summary>
        /// The size argument is replaced by a random value, so a caller cannot choose the dot size.
        /// </summary>
        public Dot(double size)
        {
            //opacity set to 1
            var opacity = GlobalValue.OPACITY;
            //generate a number from 1 - 9, as the size of Ellipse
            size = GlobalValue.GLOBAL_RANDOM.Next(GlobalValue.SIZE_MIN, GlobalValue.SIZE_MAX);

            // create an Ellipse instance with width an height as the param size 
            Ellipse ellParticle = new Ellipse();
            ellParticle.Width = size;
            ellParticle.Height = size;
            ellParticle.Fill = new SolidColorBrush(Color.FromArgb(255,54, 201, 217));

            //set the opactity property
            ellParticle.Opacity = opacity;

            //set the limit location
            ellParticle.SetValue(Canvas.LeftProperty, -ellParticle.Width / 2);
            ellParticle.SetValue(Canvas.TopProperty, -ellParticle.Height / 2);

            //add the ellipse to the Motion container
            Children.Add(ellParticle);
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

        /// <summary>
        /// One step of a thrown path. Position moves by the velocity, then Gravity is added to
        /// YVelocity, so the dot curves downward (WPF y grows downward). Opacity falls by 0.02 per
        /// step, from 1 to 0 in 50 steps.
        /// </summary>
        public void RunFirework()
        {
            X += XVelocity;
            Y += YVelocity;
            this.Opacity += GlobalValue.OPACITY_INC;
            YVelocity += Gravity;
        }
    }
}
