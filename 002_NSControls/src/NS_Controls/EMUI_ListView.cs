/*
 * Extends the WPF ListView with attached properties for per-item look: corner radius, right-side
 * content, height, padding, underline visibility and hover, pressed and selected background
 * brushes. None of them registers a default or a changed callback, so setting one only stores a
 * value for a style or template to bind to, and an unset one reads as its type's default. The
 * ScrollViewer property exposes the template part named PART_SCROLLVIEWER so outside code can read
 * or drive scrolling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NS_Controls
{
    /// <summary>
    /// 通用样式列表
    /// </summary>
    public class EMUI_ListView : ListView
    {
        #region 自定义属性

        /// <summary>
        /// 项圆角
        /// </summary>
        public static readonly DependencyProperty ItemCornerRadiusProperty =
            DependencyProperty.RegisterAttached("ItemCornerRadius",
                typeof(CornerRadius),
                typeof(EMUI_ListView));
        /// <summary>
        /// Unset, this reads as a CornerRadius of 0 on all corners; like the other accessors here
        /// it takes any DependencyObject, so values can be set on items or other elements, not only
        /// on the list.
        /// </summary>
        public static CornerRadius GetItemCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(ItemCornerRadiusProperty);
        }

        public static void SetItemCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(ItemCornerRadiusProperty, value);
        }


        /// <summary>
        /// 项右侧的自定义内容
        /// </summary>
        public static readonly DependencyProperty ItemRightContentProperty =
            DependencyProperty.RegisterAttached("ItemRightContent",
                typeof(object),
                typeof(EMUI_ListView));
        /// <summary>
        /// Can hold any object, such as a control or a string, and reads as null when unset.
        /// </summary>
        public static object GetItemRightContent(DependencyObject obj)
        {
            return (object)obj.GetValue(ItemRightContentProperty);
        }

        public static void SetItemRightContent(DependencyObject obj, object value)
        {
            obj.SetValue(ItemRightContentProperty, value);
        }
        /// <summary>
        /// 项高度
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.RegisterAttached("ItemHeight",
                typeof(double),
                typeof(EMUI_ListView));
        /// <summary>
        /// Unset, this reads as 0.0, not the NaN that WPF uses for automatic height.
        /// </summary>
        public static double GetItemHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ItemHeightProperty);
        }

        public static void SetItemHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ItemHeightProperty, value);
        }

        /// <summary>
        /// 底部线条是否显示
        /// </summary>
        public static readonly DependencyProperty UnderLineVisibilityProperty =
            DependencyProperty.RegisterAttached("UnderLineVisibility",
                typeof(Visibility),
                typeof(EMUI_ListView));
        /// <summary>
        /// Unset, this reads as Visibility.Visible, the enum's zero value, so a binding sees
        /// Visible until another value is set.
        /// </summary>
        public static Visibility GetUnderLineVisibility(DependencyObject obj)
        {
            return (Visibility)obj.GetValue(UnderLineVisibilityProperty);
        }

        public static void SetUnderLineVisibility(DependencyObject obj, Visibility value)
        {
            obj.SetValue(UnderLineVisibilityProperty, value);
        }


        /// <summary>
        /// 项悬停背景刷
        /// </summary>
        public static readonly DependencyProperty ItemHoverBrushProperty =
            DependencyProperty.RegisterAttached("ItemHoverBrush",
                typeof(Brush),
                typeof(EMUI_ListView));
        /// <summary>
        /// The hover, pressed and selected item brushes all read as null when unset.
        /// </summary>
        public static Brush GetItemHoverBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ItemHoverBrushProperty);
        }

        public static void SetItemHoverBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ItemHoverBrushProperty, value);
        }
        /// <summary>
        /// 项点击背景刷
        /// </summary>
        public static readonly DependencyProperty ItemPressedBrushProperty =
            DependencyProperty.RegisterAttached("ItemPressedBrush",
                typeof(Brush),
                typeof(EMUI_ListView));
        public static Brush GetItemPressedBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ItemPressedBrushProperty);
        }

        public static void SetItemPressedBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ItemPressedBrushProperty, value);
        }
        /// <summary>
        /// 项选中背景刷
        /// </summary>
        public static readonly DependencyProperty ItemSelectedBrushProperty =
            DependencyProperty.RegisterAttached("ItemSelectedBrush",
                typeof(Brush),
                typeof(EMUI_ListView));
        public static Brush GetItemSelectedBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ItemSelectedBrushProperty);
        }

        public static void SetItemSelectedBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ItemSelectedBrushProperty, value);
        }

        /// <summary>
        /// 项内部间距
        /// </summary>
        public static readonly DependencyProperty ItemPaddingProperty =
            DependencyProperty.RegisterAttached("ItemPadding",
                typeof(Thickness),
                typeof(EMUI_ListView));
        /// <summary>
        /// Unset, this is a Thickness of 0 on all sides.
        /// </summary>
        public static Thickness GetItemPadding(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(ItemPaddingProperty);
        }

        public static void SetItemPadding(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ItemPaddingProperty, value);
        }
        #endregion


        #region 自定义事件
        /// <summary>
        /// 项鼠标左键按下事件
        /// </summary>
        public event MouseButtonEventHandler Item_MouseLeftButtonDown;
        #endregion


        #region 属性
        /// <summary>
        /// ScrollViewer
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            // GetTemplateChild only finds parts after the template has been applied; before that,
            // or if the template has no element of that name, or that element is not a
            // ScrollViewer, this returns null.
            get
            {
                // The lookup runs on each get and its result is not cached.
                ScrollViewer scrollView = this.GetTemplateChild("PART_SCROLLVIEWER") as ScrollViewer;
                if (scrollView != null)
                {
                    return scrollView;
                }

                return null;
            }
        }
        #endregion
    }
}
