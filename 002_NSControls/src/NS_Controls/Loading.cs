/*
 * Templated WPF control that exposes an IsRunning switch and internal Minimum, Maximum and Value
 * dependency properties. The class only registers and stores them; it neither clamps Value nor
 * reacts to IsRunning.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NS_Controls
{
    public class Loading : Control
    {
        public static readonly DependencyProperty IsRunningProperty;

        internal static readonly DependencyProperty MinimumProperty;

        internal static readonly DependencyProperty MaximumProperty;

        internal static readonly DependencyProperty ValueProperty;

        public bool IsRunning
        {
            get
            {
                return (bool)GetValue(IsRunningProperty);
            }
            set
            {
                SetValue(IsRunningProperty, value);
            }
        }

        internal double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        internal double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        internal double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        static Loading()
        {
            // Registered without metadata, so IsRunning defaults to false.
            IsRunningProperty = DependencyProperty.Register("IsRunning", typeof(bool), typeof(Loading));
            // The range defaults to 0 to 100, with Value starting at 0.
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(Loading), new PropertyMetadata(0.0));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(Loading), new PropertyMetadata(100.0));
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Loading), new PropertyMetadata(0.0));

            // Overriding the default style key makes WPF look up the theme style keyed by the
            // Loading type instead of the one for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Loading), new FrameworkPropertyMetadata(typeof(Loading)));
        }
    }
}
