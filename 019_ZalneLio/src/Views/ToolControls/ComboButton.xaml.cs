/*
 * A user control that shows one text option in a tinted, optionally rounded box and can report how
 * wide that option needs to be. Setting OptionContent copies the text into txtContent, and setting
 * BorderCornerRadius rounds gridBK and gridSelectedBK alike. Each property does this through a
 * static change callback that forwards to an instance method. The mouse handlers give gridBK a
 * translucent black tint that deepens on press, lightens on release and clears on leave.
 * GetOptionWidth measures the current text so a caller can size the control to fit it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalneLio.Views.ToolControls
{
    /// <summary>
    /// ComboButton.xaml 的交互逻辑
    /// </summary>
    public partial class ComboButton : UserControl
    {
        //水平边距总和 占位用
        private const int horizontalMarginLength = 24;

        // ComboButton组件对应的选择框内素材
        public static readonly DependencyProperty OptionContentProperty = DependencyProperty.Register(
            "OptionContent", typeof(string), typeof(ComboButton),
            new PropertyMetadata("content", OnOptionContentChangedCallback));

        /// <summary>
        /// WPF calls the change callback only when the value actually changes, so this code never
        /// copies the default "content" into txtContent.
        /// </summary>
        public string OptionContent
        {
            get => (string)GetValue(OptionContentProperty);
            set => SetValue(OptionContentProperty, value);
        }

        /// <summary>
        /// The value is applied as the same radius on all four corners; while it stays at the
        /// default 0 the callback never runs and the grids are left alone.
        /// </summary>
        public static readonly DependencyProperty BorderCornerRadiusProperty = DependencyProperty.Register(
            "BorderCornerRadius", typeof(int), typeof(ComboButton),
            new PropertyMetadata(0, OnBorderCornerRadiusChangedCallback));

        public int BorderCornerRadius
        {
            get => (int)GetValue(BorderCornerRadiusProperty);
            set => SetValue(BorderCornerRadiusProperty, value);
        }

        public ComboButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PropertyMetadata needs a static callback; the as-cast turns a call for any other type
        /// into a no-op.
        /// </summary>
        private static void OnOptionContentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ComboButton)?.OnOptionContentChanged((string)e.NewValue);
        }

        private void OnOptionContentChanged(string optionContent)
        {
            txtContent.Text = optionContent;
        }

        private static void OnBorderCornerRadiusChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ComboButton)?.OnBorderCornerRadiusChanged((int)e.NewValue);
        }

        /// <summary>
        /// Both grids get the same radius so the normal and selected backgrounds keep matching
        /// outlines.
        /// </summary>
        private void OnBorderCornerRadiusChanged(int borderCornerRadius)
        {
            gridBK.CornerRadius = new CornerRadius(borderCornerRadius);
            gridSelectedBK.CornerRadius = new CornerRadius(borderCornerRadius);
        }

        /// <summary>
        ///     note:
        ///     获得选项文字与按钮左右边距的总和
        /// </summary>
        public double GetOptionWidth()
        {
            // Passes OptionContent together with txtContent to the measuring helper, then adds the
            // fixed margin: a measured width of 60 gives 84.
            var textWidthNum = UIControl.Common.UITools.GetNormalStringSize(OptionContent, txtContent, 9999);
            return textWidthNum.Width + horizontalMarginLength;
        }

        /// <summary>
        /// Hover tint is black at alpha 12 of 255. Every handler resets the foreground to the same
        /// near-opaque black, so the text colour never differs between states.
        /// </summary>
        private void GridBKMouseEnter(object sender, MouseEventArgs e)
        {
            gridBK.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(12, 0, 0, 0));
            txtContent.Foreground = new System.Windows.Media.SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
        }

        /// <summary>
        /// Leaving clears the tint entirely.
        /// </summary>
        private void GridBKMouseLeave(object sender, MouseEventArgs e)
        {
            gridBK.Background = new System.Windows.Media.SolidColorBrush(Colors.Transparent);
            txtContent.Foreground = new System.Windows.Media.SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
        }

        /// <summary>
        /// Pressing deepens the tint to alpha 25.
        /// </summary>
        private void GridBKMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridBK.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(25, 0, 0, 0));
            txtContent.Foreground = new System.Windows.Media.SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
        }

        /// <summary>
        /// Release goes back to the hover tint of alpha 12, as the pointer is still over the grid.
        /// </summary>
        private void GridBKMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridBK.Background = new System.Windows.Media.SolidColorBrush(Color.FromArgb(12, 0, 0, 0));
            txtContent.Foreground = new System.Windows.Media.SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
        }
    }
}
