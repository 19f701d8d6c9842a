/*
 * Declares a ContentControl subclass for carousel items that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;



namespace NS_Controls
{
    public class CarouselItem : ContentControl
    {
        public CarouselItem() : base()
        {

        }

    }
}
