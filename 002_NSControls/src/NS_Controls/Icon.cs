/*
 * Defines an icon control whose IsActivated property follows its nearest enclosing Button,
 * ListBoxItem or TabItem. When it is placed in the tree, it searches upward and binds IsActivated
 * to that control's IsPressed or IsSelected. Data, Fill, ActivatedFill and Stretch are attached
 * properties that only store a geometry, brushes and a stretch mode. No code here draws them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;


namespace NS_Controls
{
    public class Icon : ContentControl
    {
        /// <summary>
        /// Runs each time the icon gets a new visual parent. The walk starts at the logical Parent,
        /// or at the visual parent when there is no logical Parent, and then climbs the visual tree.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            DependencyObject d = this.Parent ?? VisualTreeHelper.GetParent(this);
            while (d != null)
            {
                // Types are compared exactly, so a class derived from Button, ListBoxItem or
                // TabItem does not match and the walk passes over it. The first match ends the
                // walk, so the nearest of these ancestors wins. If there is none, the walk ends at
                // the root and IsActivated keeps its earlier value or binding.
                if (d.GetType() == typeof(Button))
                {
                    Button bt = d as Button;

                    // The binding copies the button's IsPressed one way, so IsActivated is true
                    // only while the button is held pressed.
                    Binding b = new Binding("IsPressed");
                    b.Source= bt;
                    b.NotifyOnSourceUpdated = true;
                    // SetBinding replaces any binding made at an earlier parent change, so moving
                    // the icon rebinds it to the nearest matching ancestor in its new place.
                    this.SetBinding(Icon.IsActivatedProperty, b);
                    break;
                }
                else if (d.GetType() == typeof(ListBoxItem))
                {
                    ListBoxItem lb = d as ListBoxItem;

                    Binding b = new Binding("IsSelected");
                    b.Source = lb;
                    this.SetBinding(Icon.IsActivatedProperty, b);
                    break;
                }
                else if (d.GetType() == typeof(TabItem))
                {
                    TabItem tab = d as TabItem;

                    Binding b = new Binding("IsSelected");
                    b.Source= tab;
                    this.SetBinding(Icon.IsActivatedProperty, b);
                    break;
                }
                else
                {
                    d = VisualTreeHelper.GetParent(d);
                    continue;
                }
            }
        }

        /// <summary>
        /// This is registered as an ordinary property of Icon with a default of false.
        /// GetIsActivated and SetIsActivated below are static accessors over it.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty=DependencyProperty.Register("IsActivated", typeof(bool), typeof(Icon), new PropertyMetadata(false, OnIsActivatedChanged));
        public static bool GetIsActivated(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsActivatedProperty);
        }

        public static void SetIsActivated(DependencyObject obj,bool value)
        {
            obj.SetValue(IsActivatedProperty, value);
        }

        private static void OnIsActivatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }



        public static readonly DependencyProperty DataProperty = DependencyProperty.RegisterAttached("Data", typeof(Geometry), typeof(Icon));

        public static Geometry GetData(DependencyObject obj)
        {
            return (Geometry)obj.GetValue(DataProperty);
        }

        public static void SetData(DependencyObject obj, Geometry value)
        {
            obj.SetValue(DataProperty, value);
        }

        /// <summary>
        /// Fill defaults to black. ActivatedFill and Data are registered without metadata, so they
        /// default to null, and Stretch defaults to Stretch.None.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.RegisterAttached("Fill", typeof(Brush), typeof(Icon), new PropertyMetadata(Brushes.Black));

        public static Brush GetFill(DependencyObject obj)
        {
            return (Brush)obj.GetValue(FillProperty);
        }

        public static void SetFill(DependencyObject obj, Brush value)
        {
            obj.SetValue(FillProperty, value);
        }

        public static readonly DependencyProperty ActivatedFillProperty = DependencyProperty.RegisterAttached("ActivatedFill", typeof(Brush), typeof(Icon));

        public static Brush GetActivatedFill(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ActivatedFillProperty);
        }

        public static void SetActivatedFill(DependencyObject obj, Brush value)
        {
            obj.SetValue(ActivatedFillProperty, value);
        }

        public static readonly DependencyProperty StretchProperty = DependencyProperty.RegisterAttached("Stretch", typeof(Stretch), typeof(Icon));

        public static Stretch GetStretch(DependencyObject obj)
        {
            return (Stretch)obj.GetValue(StretchProperty);
        }

        public static void SetStretch(DependencyObject obj, Stretch value)
        {
            obj.SetValue(StretchProperty, value);
        }
    }
}
