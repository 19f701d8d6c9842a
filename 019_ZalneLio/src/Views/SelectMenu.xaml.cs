/*
 * Builds and clears the menu's buttons from ToolActionEvent. The constructor subscribes three
 * filtered handlers, so every SelectMenu instance receives every tool's menu actions, and IsMine
 * drops those meant for other tools. Each handler runs on the UI thread through Dispatcher.Invoke.
 * An item button carries its MenuItemInfo in Tag, and ItemClick passes that item's ToolId and
 * Index to ToolDataExchange and closes the menu.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using BelvaRel.Util;
using VelveNia.Core;
using ZalneLio.Common;
using ZalneLio.ViewModels;
using ZalneLio.Views.ToolControls;

namespace ZalneLio.Views
{
    /// <summary>
    /// The pull-down menu of one tool. It sits in that tool's menu region and so shares the tool
    /// button's view model, whose ToolId picks the items meant for it. A click on an item clicks
    /// the tool with the item's index.
    /// </summary>
    public partial class SelectMenu : UserControl
    {
        public SelectMenu()
        {
            InitializeComponent();
            // The Value test in this filter is what makes the cast in AddItem hold; an ADD_ITEM
            // with any other value never reaches it.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                AddItem, info => info.Type == ActionType.ADD_ITEM && info.Value is MenuItemInfo);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                ClearItems, info => info.Type == ActionType.CLEAR_ITEMS);
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Subscribe(
                ResetItemWidth, info => info.Type == ActionType.RESET_ITEM_WIDTH);
        }

        private bool IsMine(string toolId)
        {
            // False before a ToolButtonViewModel is set as DataContext, so actions that arrive
            // earlier are dropped, not queued.
            return DataContext is ToolButtonViewModel vm && vm.ToolId == toolId;
        }

        private void AddItem(ToolActionInfo info)
        {
            // Invoke is synchronous: the publishing thread waits until the button is added.
            Dispatcher.Invoke(() =>
            {
                if (!IsMine(info.ToolId))
                {
                    return;
                }
                MenuItemInfo item = (MenuItemInfo)info.Value;
                ComboButton button = new ComboButton() { OptionContent = item.Content, Tag = item };
                button.MouseLeftButtonUp += ItemClick;
                menuItems.Children.Add(button);
            });
        }

        private void ClearItems(ToolActionInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                if (IsMine(info.ToolId))
                {
                    menuItems.Children.Clear();
                }
            });
        }

        /// <summary>
        /// Every item gets the width of the widest one.
        /// </summary>
        private void ResetItemWidth(ToolActionInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                // Max throws on an empty sequence, hence the count check.
                if (!IsMine(info.ToolId) || menuItems.Children.Count == 0)
                {
                    return;
                }
                var buttons = menuItems.Children.OfType<ComboButton>().ToList();
                double width = buttons.Max(b => b.GetOptionWidth());
                buttons.ForEach(b => b.Width = width);
            });
        }

        private void ItemClick(object sender, MouseButtonEventArgs e)
        {
            MenuItemInfo item = (MenuItemInfo)((ComboButton)sender).Tag;
            // The item's Index is sent, not -1, which ToolClick keeps for the button itself.
            Singleton<ToolDataExchange>.GetInstance.ToolClick(item.ToolId, item.Index);
            if (DataContext is ToolButtonViewModel vm)
            {
                vm.MenuOpen = false;
            }
        }
    }
}
