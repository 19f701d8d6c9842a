/*
 * Implements an image-based on/off toggle whose state lives in the IsChecked dependency property.
 * Any change to IsChecked, whether from a click, SetIsCheckedState or another assignment, goes
 * through the static change callback to the instance handler, which raises Open or Close and shows
 * the normal image for the new state. The mouse and touch overrides only swap between normal,
 * hover and pressed images for the current state, except left-button release, which flips the
 * state. All images are loaded from files under the application's base directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WebViewer
{
    /// <summary>
    /// UserSwitch.xaml 的交互逻辑
    /// </summary>
    public partial class UserSwitch : UserControl
    {
        public UserSwitch()
        {
            InitializeComponent();
        }

       
        //off
        private static readonly String uriSwitchOffNormal = "res\\drawable\\WebViewer\\switch\\lightoff-normal@2x.png";
        /// <summary>
        /// These paths are relative and are prefixed with AppDomain.CurrentDomain.BaseDirectory at
        /// each use, which gives an absolute file URI.
        /// </summary>
        private static readonly String uriSwitchOffHover = "res\\drawable\\WebViewer\\switch\\lightoff-hover@2x.png";
        private static readonly String uriSwitchOffPress = "res\\drawable\\WebViewer\\switch\\lightoff-press@2x.png";

        //on
        private static readonly String uriSwitchOnNormal = "res\\drawable\\WebViewer\\switch\\on-normal@2x.png";
        private static readonly String uriSwitchOnHover = "res\\drawable\\WebViewer\\switch\\on-hover@2x.png";
        private static readonly String uriSwitchOnPress = "res\\drawable\\WebViewer\\switch\\on-press@2x.png";




        /// <summary>
        /// The default is false, and WPF calls OnIsCheckedChanged only when the value actually
        /// differs, so assigning the current value raises neither Open nor Close.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(UserSwitch),
                                        new PropertyMetadata(false, OnIsCheckedChanged));



        public event RoutedEventHandler Open;
        public event RoutedEventHandler Close;

        public bool IsChecked
        {
            set { SetValue(IsCheckedProperty, value); }
            get { return (bool)GetValue(IsCheckedProperty); }
        }


        
        /// <summary>
        /// PropertyMetadata requires a static callback, so this one forwards to the instance
        /// overload for the switch whose value changed.
        /// </summary>
        static void OnIsCheckedChanged(DependencyObject obj,
                                       DependencyPropertyChangedEventArgs args)
        {
            (obj as UserSwitch).OnIsCheckedChanged(args);
        }
       

        /// <summary>
        /// Behaves the same as setting IsChecked directly, so it raises Open or Close only when the
        /// state changes.
        /// </summary>
        public void SetIsCheckedState(bool ischange)
        {
            IsChecked = ischange;
        }

        /// <summary>
        /// IsChecked already holds the new value here. The event is raised before the image is
        /// swapped, so handlers see the new state while the old picture is still shown.
        /// </summary>
        void OnIsCheckedChanged(DependencyPropertyChangedEventArgs args)
        {
           
            if (IsChecked)
            {
                if (Open != null)
                {
                    this.Open(this, new RoutedEventArgs());
                }
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnNormal, UriKind.RelativeOrAbsolute));
            }
            else
            {
                if (Close != null)
                {
                    this.Close(this, new RoutedEventArgs());
                }
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffNormal, UriKind.RelativeOrAbsolute));
            }
       }

        /// <summary>
        /// Shows the hover image for the current state; OnMouseLeave, OnTouchUp and OnTouchLeave
        /// return to the normal image.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            
            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnHover, UriKind.RelativeOrAbsolute));
            }
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffHover, UriKind.RelativeOrAbsolute));
            }
            
                    
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnNormal, UriKind.RelativeOrAbsolute));
            }
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffNormal, UriKind.RelativeOrAbsolute));
            }

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Shows the pressed image for the current state; the state itself changes only on release.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnPress, UriKind.RelativeOrAbsolute));
            }
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffPress, UriKind.RelativeOrAbsolute));
            }
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// A touch press mirrors OnMouseLeftButtonDown, showing the pressed image without changing
        /// the state.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnPress, UriKind.RelativeOrAbsolute));
            }
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffPress, UriKind.RelativeOrAbsolute));
            }
            base.OnTouchDown(e);
        }

        /// <summary>
        /// This override only restores the normal image and does not itself change IsChecked.
        /// </summary>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            
            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnNormal, UriKind.RelativeOrAbsolute));
            }
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffNormal, UriKind.RelativeOrAbsolute));
            }
            base.OnTouchUp(e);
        }
        protected override void OnTouchEnter(TouchEventArgs e)
        {

            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnHover, UriKind.RelativeOrAbsolute));
            }
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffHover, UriKind.RelativeOrAbsolute));
            }
            base.OnTouchEnter(e);
        }
        protected override void OnTouchLeave(TouchEventArgs e)
        {
            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnNormal, UriKind.RelativeOrAbsolute));
            }
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffNormal, UriKind.RelativeOrAbsolute));
            }
            base.OnTouchLeave(e);
        }
        /// <summary>
        /// Marks the event handled, then flips IsChecked, which runs OnIsCheckedChanged
        /// synchronously: it raises Open or Close and sets the normal image. The hover image set
        /// next overwrites that, since the pointer is still over the control. For example,
        /// releasing while off fires Open, then shows on-hover.
        /// </summary>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs args)
        {
            args.Handled = true;
            IsChecked = !IsChecked;
            if (IsChecked)
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOnHover, UriKind.RelativeOrAbsolute));
            }  
            else
            {
                imgSwitch.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + uriSwitchOffHover, UriKind.RelativeOrAbsolute));
            }
            base.OnMouseLeftButtonUp(args);
        }
    }
}
