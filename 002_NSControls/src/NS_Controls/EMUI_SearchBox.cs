/*
 * Gives a TextBox a set of attached properties that a control template or style can read: brushes
 * for selection, focus border and background, a corner radius, watermark text, an icon, and
 * visibility for clear and back buttons. Only TextBoxHook has a change callback, so the others
 * take effect only through bindings in that template. When TextBoxHook's value changes, a bubbling
 * Button.Click handler is attached to the TextBox. That handler empties Text when the clicked
 * button is named PART_BtnClear.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace NS_Controls
{
    /// <summary>
    /// SearchBox 控件
    /// </summary>
    public class EMUI_SearchBox :TextBox
    {
        public EMUI_SearchBox()
        {
           SelectionChanged += SelectionForegroundChanged;
        }

        /// <summary>
        /// 选中的文字的刷子
        /// </summary>
        public static readonly DependencyProperty SelectionForegroundBrushProperty =
            DependencyProperty.RegisterAttached("SelectionForegroundBrush", typeof(Brush), typeof(EMUI_SearchBox));


        /// <summary>
        /// 选中的文字的刷子
        /// </summary>
        public static Brush GetSelectionForegroundBrush(DependencyObject obj)
        {
            // Returns null unless a style or setter supplies a brush, since the property is
            // registered without metadata.
            return (Brush)obj.GetValue(SelectionForegroundBrushProperty);
        }

        /// <summary>
        /// 选中的文字的刷子
        /// </summary>
        public static void SetSelectionForegroundBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(SelectionForegroundBrushProperty, value);
        }

        private void SelectionForegroundChanged(object sender, RoutedEventArgs e)
        {
            TextBox _searchBox = sender as TextBox;

            if (_searchBox == null)
            {
                return;
            }

            TextBlock textBlock = new TextBlock();
            textBlock.FontSize = _searchBox.FontSize;


        }

        /// <summary>
        /// 设置控件边框刷
        /// </summary>
        public static readonly DependencyProperty FocusedBorderBrushProperty =
            DependencyProperty.RegisterAttached("FocusedBorderBrush", typeof(Brush), typeof(EMUI_SearchBox));

        /// <summary>
        /// 设置控件边框刷
        /// </summary>
        public static Brush GetFocusedBorderBrush(DependencyObject obj)
        {
            // Nothing in this class reads the value; it only has an effect where a template binds
            // to it.
            return (Brush)obj.GetValue(FocusedBorderBrushProperty);
        }

        /// <summary>
        /// 设置控件边框刷
        /// </summary>
        public static void SetFocusedBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(FocusedBorderBrushProperty, value);
        }

        /// <summary>
        /// Default null. This property is separate from the TextBox's own Background, so setting
        /// one leaves the other unchanged.
        /// </summary>
        public static readonly DependencyProperty TextBoxBackgroundProperty =
           DependencyProperty.RegisterAttached("TextBoxBackground", typeof(Brush), typeof(EMUI_SearchBox));

        public static Brush GetTextBoxBackground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(TextBoxBackgroundProperty);
        }

        public static void SetTextBoxBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(TextBoxBackgroundProperty, value);
        }

        /// <summary>
        /// 圆角半径
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(EMUI_SearchBox));

        /// <summary>
        /// Defaults to a CornerRadius of all zeros, which gives square corners where a template
        /// binds to it. It does not clash with EMUI_Tost's CornerRadius, because each is registered
        /// with its own owner type.
        /// </summary>
        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// 设置控件内提示文字
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(EMUI_SearchBox));

        /// <summary>
        /// 设置控件内提示文字
        /// </summary>
        public static string GetWatermark(DependencyObject obj)
        {
            // Default null. The property only holds the prompt text; whatever template binds to it
            // decides whether the text shows when Text is empty.
            return (string)obj.GetValue(WatermarkProperty);
        }

        /// <summary>
        /// 设置控件内提示文字
        /// </summary>
        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// 图标
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.RegisterAttached("Icon", typeof(object), typeof(EMUI_SearchBox));

        /// <summary>
        /// 图标
        /// </summary>
        public static object GetIcon(DependencyObject obj)
        {
            // Typed as object, so any content, such as a geometry or an image element, can be
            // supplied.
            return (object)obj.GetValue(IconProperty);
        }

        /// <summary>
        /// 图标
        /// </summary>
        public static void SetIcon(DependencyObject obj, object value)
        {
            obj.SetValue(IconProperty, value);
        }

        /// <summary>
        /// 控件获得焦点的背景刷
        /// </summary>
        public static readonly DependencyProperty FocusedBackgroundProperty =
            DependencyProperty.RegisterAttached("FocusedBackground", typeof(Brush), typeof(EMUI_SearchBox));

        /// <summary>
        /// 控件获得焦点的背景刷
        /// </summary>
        public static Brush GetFocusedBackground(DependencyObject obj)
        {
            // Like FocusedBorderBrush, the value is only stored; no code here swaps the background
            // on focus.
            return (Brush)obj.GetValue(FocusedBackgroundProperty);
        }

        /// <summary>
        /// 控件获得焦点的背景刷
        /// </summary>
        public static void SetFocusedBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(FocusedBackgroundProperty, value);
        }


        /// <summary>
        /// 清除按钮的可见性
        /// </summary>
        public static readonly DependencyProperty IsClearButtonVisibleProperty =
        DependencyProperty.RegisterAttached("ClearButtonVisible", typeof(Visibility), typeof(EMUI_SearchBox));

        /// <summary>
        /// 清除按钮的可见性
        /// </summary>
        public static Visibility GetIsClearButtonVisible(DependencyObject obj)
        {
            // The property is registered as ClearButtonVisible, which is also the setter's name,
            // so XAML writes it as ClearButtonVisible. Without metadata the default is
            // Visibility.Visible, the enum's zero value, so a bound button shows unless a style
            // sets otherwise.
            return (Visibility)obj.GetValue(IsClearButtonVisibleProperty);
        }

        /// <summary>
        /// 清除按钮的可见性
        /// </summary>
        public static void SetClearButtonVisible(DependencyObject obj, Visibility value)
        {
            obj.SetValue(IsClearButtonVisibleProperty, value);
        }

        /// <summary>
        /// 返回按钮的可见性
        /// </summary>
        public static readonly DependencyProperty IsBackButtonVisibleProperty =
        DependencyProperty.RegisterAttached("BackButtonVisible", typeof(Visibility), typeof(EMUI_SearchBox));

        /// <summary>
        /// 返回按钮的可见性
        /// </summary>
        public static Visibility GetIsBackButtonVisible(DependencyObject obj)
        {
            // Follows the same pattern as the clear button: XAML name BackButtonVisible, default
            // Visible. ClearButtonClicked ignores this button's clicks by name.
            return (Visibility)obj.GetValue(IsBackButtonVisibleProperty);
        }

        /// <summary>
        /// 返回按钮的可见性
        /// </summary>
        public static void SetBackButtonVisible(DependencyObject obj, Visibility value)
        {
            obj.SetValue(IsBackButtonVisibleProperty, value);
        }


        /// <summary>
        /// Its callback checks no value, so setting it to true or to false alike attaches the clear
        /// handler.
        /// </summary>
        internal static readonly DependencyProperty TextBoxHookProperty =
           DependencyProperty.RegisterAttached("TextBoxHook", typeof(bool), typeof(EMUI_SearchBox), new PropertyMetadata(OnTextBoxHookChanged));

        internal static bool GetTextBoxHook(DependencyObject obj)
        {
            return (bool)obj.GetValue(TextBoxHookProperty);
        }

        internal static void SetTextBoxHook(DependencyObject obj, bool value)
        {
            obj.SetValue(TextBoxHookProperty, value);
        }

        /// <summary>
        /// Removing before adding keeps a single ClearButtonClicked handler however often the value
        /// changes; removing a handler that was never added does nothing. The target must be a
        /// TextBox, since the cast result is used without a null check.
        /// </summary>
        private static void OnTextBoxHookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TextBox).RemoveHandler(Button.ClickEvent, new RoutedEventHandler(ClearButtonClicked));

            (d as TextBox).AddHandler(Button.ClickEvent, new RoutedEventHandler(ClearButtonClicked));
        }

        /// <summary>
        /// Button.Click bubbles from buttons inside the template up to the TextBox, so sender is
        /// the TextBox the handler was added to and OriginalSource is the clicked button. Clicks
        /// from other sources are ignored, and the event is not marked handled, so it keeps
        /// bubbling.
        /// </summary>
        private static void ClearButtonClicked(object sender,RoutedEventArgs e)
        {
           Button button = e.OriginalSource as Button;
            if (button == null || button.Name != "PART_BtnClear")
            {
                return;
            }
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            // Assigning an empty string raises TextChanged, just as a user edit would.
            textBox.Text = "";
        }

    }
}
