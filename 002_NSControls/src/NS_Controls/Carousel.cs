/*
 * An ItemsControl that stacks all item containers in one Grid and shows only the container whose
 * index equals PageIndex, collapsing the others. Visibility is set in two places: when a container
 * is prepared, and when PageIndex changes. Both are needed because containers may not exist yet
 * when the index is set. The mouse wheel steps the index, and shrinking the item list pulls it
 * back into range. Every change raises PageCanged with the new index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NS_Controls
{
    /// <summary>
    /// Shows one of its items at a time, the one at PageIndex; the wheel turns the pages.
    /// </summary>
    public class Carousel : ItemsControl
    {
        public event EventHandler<int> PageCanged;

        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(Carousel), new PropertyMetadata(-1, OnPageIndexChanged));

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public Carousel()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CarouselItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CarouselItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            UIElement container = element as UIElement;
            if (container != null)
            {
                container.Visibility = ItemContainerGenerator.IndexFromContainer(element) == PageIndex ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (PageIndex >= Items.Count)
            {
                // Clamps to the last index; e.g. five items at index 4 with two removed gives
                // index 2. With no items this gives -1, which hides everything.
                PageIndex = Items.Count - 1;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Items.Count == 0)
            {
                return;
            }
            // Wheel down (negative Delta) goes to the next page and wheel up to the previous one.
            // At either end the index stays put and the event is left unhandled, so it keeps
            // routing.
            int index = PageIndex + (e.Delta < 0 ? 1 : -1);
            if (index >= 0 && index < Items.Count)
            {
                PageIndex = index;
                e.Handled = true;
            }
        }

        private static void OnPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Carousel carousel = d as Carousel;
            if (carousel == null)
            {
                return;
            }
            for (int i = 0; i < carousel.Items.Count; i++)
            {
                // ContainerFromIndex gives null for containers not generated yet; those get their
                // visibility later in PrepareContainerForItemOverride.
                UIElement container = carousel.ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                if (container != null)
                {
                    container.Visibility = (i == (int)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            // This also fires when the new value is -1.
            carousel.PageCanged?.Invoke(carousel, (int)e.NewValue);
        }
    }
}
