/*
 * An Image whose ImgPath property sets Source to a bitmap from res/drawable/hwmdc/ under the
 * application's site of origin. The empty default loads nothing, since the callback runs only when
 * the value changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace VelveNia.Views.ToolControls
{
    internal class CustomImage : Image
    {
        public static readonly DependencyProperty ImgPathProperty = DependencyProperty.Register(
            "ImgPath", typeof(string), typeof(CustomImage), new PropertyMetadata("", ImgPathChanged));

        public string ImgPath
        {
            get => (string)GetValue(ImgPathProperty);
            set => SetValue(ImgPathProperty, value);
        }

        private static void ImgPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var vd = e.NewValue.ToString();
            ((Image)d).Source = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/res/drawable/hwmdc/" + vd));
        }
    }
}
