/*
 * Code-behind for a three-state selection control. A click flips SelectStatus between true and
 * false. Each change of that dependency property is passed to the SelectButtonViewModel that the
 * constructor sets as DataContext. A click leaves the none state as it is.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace MessageTips.UIControl.BottomButton
{
    /// <summary>
    /// SelectButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectButtonView : UserControl
    {
        #region DLLProperty
        public static readonly DependencyProperty SelectStatusProperty =
            DependencyProperty.Register("SelectStatus", typeof(ConstDefine.SELECT_STATUS), 
                typeof(SelectButtonView), 
                new PropertyMetadata(ConstDefine.SELECT_STATUS.SELECT_STATUS_NONE, OnSelectStatusChangedCallback));

        public ConstDefine.SELECT_STATUS SelectStatus
        {
            get { return (ConstDefine.SELECT_STATUS)GetValue(SelectStatusProperty); }
            set { SetValue(SelectStatusProperty, value); }
        }
        #endregion

        public SelectButtonView()
        {
            InitializeComponent();
            // The status callback casts DataContext to this view model, so it must be set here
            // before SelectStatus changes.
            DataContext = new ViewModels.BottomButton.SelectButtonViewModel();
        }

        private static void OnSelectStatusChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var vModel = (d as SelectButtonView).DataContext as 
                ViewModels.BottomButton.SelectButtonViewModel;

            vModel.SelectStatusChanged((ConstDefine.SELECT_STATUS)e.NewValue);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only presses whose original source is a UserControl count; a press on an inner
            // element such as a text block skips this block and keeps bubbling, unhandled.
            if (e.OriginalSource is UserControl)
            {
                switch (SelectStatus)
                {
                    // For example, TRUE becomes FALSE here, and this assignment fires the change
                    // callback, which passes FALSE on to the view model.
                    case ConstDefine.SELECT_STATUS.SELECT_STATUS_TRUE:
                        SelectStatus = ConstDefine.SELECT_STATUS.SELECT_STATUS_FALSE;
                        break;
                    case ConstDefine.SELECT_STATUS.SELECT_STATUS_FALSE:
                        SelectStatus = ConstDefine.SELECT_STATUS.SELECT_STATUS_TRUE;
                        break;
                    case ConstDefine.SELECT_STATUS.SELECT_STATUS_NONE:
                        break;
                    default:
                        break;
                }

                e.Handled = true;
            }
        }
    }
}
