/*
 * A two-state selection control whose state is held in the SelectStatus dependency property. A
 * click switches TRUE to FALSE and FALSE to TRUE. Clicks leave the default NONE unchanged, so the
 * button only toggles once a caller has set a starting state. Every change, whether it comes from
 * a click or from a binding, goes through the change callback. That callback collapses both
 * indicator rectangles and then shows the one that matches the new value, or neither when the
 * value is NONE.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MessageTips.Views
{
    /// <summary>
    /// SelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class SelectButton : UserControl
    {
        #region 选中状态依赖属性
        //选中属性
        public static readonly DependencyProperty SelectStatusProperty = DependencyProperty.Register("SelectStatus", typeof(ConstDefine.SELECT_STATUS), typeof(SelectButton), new PropertyMetadata(ConstDefine.SELECT_STATUS.SELECT_STATUS_NONE, OnSelectStatusChangedCallback));

        public ConstDefine.SELECT_STATUS SelectStatus
        {
            get { return (ConstDefine.SELECT_STATUS)GetValue(SelectStatusProperty); }
            set { SetValue(SelectStatusProperty, value); }
        }

        /// <summary>
        /// Property metadata needs a static callback, so this one passes the new value on to the
        /// instance whose property changed.
        /// </summary>
        private static void OnSelectStatusChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SelectButton).OnSelectStatusChanged((ConstDefine.SELECT_STATUS)e.NewValue);
        }

        private void OnSelectStatusChanged(ConstDefine.SELECT_STATUS select_status)
        {
            // Collapsing both rectangles first keeps the previous state's rectangle from staying
            // visible, so at most one is shown.
            HideAll();
            switch (select_status)
            {
                case ConstDefine.SELECT_STATUS.SELECT_STATUS_TRUE:
                    rectSelectTrue.Visibility = Visibility.Visible;
                    break;
                case ConstDefine.SELECT_STATUS.SELECT_STATUS_FALSE:
                    rectSelectFalse.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void HideAll()
        {
            rectSelectFalse.Visibility = Visibility.Collapsed;
            rectSelectTrue.Visibility = Visibility.Collapsed;
        }
        #endregion


        public SelectButton()
        {
            InitializeComponent();
        }

        //按钮左键鼠标按下
        private void ButtonMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Assigning SelectStatus below raises the change callback, which updates the
            // rectangles.
            switch (SelectStatus)
            {
                case ConstDefine.SELECT_STATUS.SELECT_STATUS_TRUE:
                    {
                        SelectStatus = ConstDefine.SELECT_STATUS.SELECT_STATUS_FALSE;
                        break;
                    }
                case ConstDefine.SELECT_STATUS.SELECT_STATUS_FALSE:
                    {
                        SelectStatus = ConstDefine.SELECT_STATUS.SELECT_STATUS_TRUE;
                        break;
                    }
                default:
                    break;
            }
        }
    }
}
