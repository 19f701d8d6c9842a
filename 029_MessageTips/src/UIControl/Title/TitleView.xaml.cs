/*
 * Shows a message's title bar in the shared text direction. Outside code can refresh the view
 * model, and a left button release on a Rectangle runs its fold command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using MessageTips.Messages;
using MessageTips.ViewModels.Title;
using MessageTips.Views;

namespace MessageTips.UIControl.Title
{
    /// <summary>
    /// TitleView.xaml 的交互逻辑
    /// </summary>
    public partial class TitleView : UserControl
    {
        public TitleView(Message tips)
        {
            InitializeComponent();
            // Takes the static direction DllMessageView holds at the moment this control is built.
            this.FlowDirection = DllMessageView.flowDirection;

            ViewModel = new TitleViewModel(tips);
            this.DataContext = ViewModel;
        }

        private TitleViewModel ViewModel;
        public void UpdateContext()
        {
            ViewModel?.UpdateContext();
        }
        //处理Rectangle鼠标左键弹起事件
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Rectangle)
            {
                // Runs the command with a null parameter and does not check CanExecute first.
                ViewModel.BtnFoldCommand.Execute(null);

                e.Handled = true;
            }
        }
    }
}
