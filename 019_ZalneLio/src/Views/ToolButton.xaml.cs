using System.Windows.Controls;
using System.Windows.Input;
using BelvaRel.Util;
using VelveNia.Core;
using ZalneLio.Common;
using ZalneLio.ViewModels;

namespace ZalneLio.Views
{
    /// <summary>
    /// One tool bar button; its view model is ToolButtonViewModel. A click asks the view model to
    /// show the menu, or to click the tool when it has none.
    /// </summary>
    public partial class ToolButton : UserControl
    {
        public ToolButton()
        {
            InitializeComponent();
        }

        private void ToolClick(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is ToolButtonViewModel vm)
            {
                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Publish(
                    new ToolActionInfo(vm.ToolId, ActionType.SHOW_MENU));
            }
        }
    }
}
