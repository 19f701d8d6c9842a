/*
 * Builds the bottom button strip for one message. It copies the shared text direction, creates a
 * view model from the message and the layout view model, and forwards later message updates to
 * that view model.
 */
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.BottomButton;
using MessageTips.ViewModels;
using MessageTips.Views;

namespace MessageTips.UIControl.BottomButton
{
    /// <summary>
    /// BottomButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class BottomButtonView : UserControl
    {
        public BottomButtonView(Message tip, TipsLayoutViewModel tipsLayout)
        {
            InitializeComponent();
            // Copies the static direction once, at construction, so later changes to that field do
            // not reach this control.
            this.FlowDirection = DllMessageView.flowDirection;
            viewModel = new BottomButtonViewModel(tip, tipsLayout);
            
            this.DataContext = viewModel;
        }

        BottomButtonViewModel viewModel;

        public void UpdateContext(Message tips)
        {
            // Every update passes true as the second argument.
            viewModel?.UpdateContext(tips, true);
        }
    }
}
