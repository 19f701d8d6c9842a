/*
 * Hosts the message bar that is wired to an event aggregator. The constructor builds the view
 * model, publishes the model's current direction in a static field that child views copy when they
 * are created, and applies that direction to itself. A release on the fold image or the fold text
 * runs the fold command. Unloading cancels the view model's subscriptions, and hovering a border
 * tints the fold background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DataStruct;
using MessageTips.Messages;
using MessageTips.ViewModels;
using MessageTips.UIControl.Content;
using Prism.Events;

namespace MessageTips.Views
{
    /// <summary>
    /// DLL方式消息栏
    /// </summary>
    public partial class DllMessageView : UserControl
    {
        /// <summary>
        /// Static, so one value is shared by every instance in the process.
        /// </summary>
        public static string messageLanguage = "zh-CN";
        public static FlowDirection flowDirection = FlowDirection.LeftToRight;//阿拉伯语flow是RLT


        public DllMessageView(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            ViewModel = new DllMessageViewModel(this, eventAggregator);
            // Each construction overwrites this static field, so the most recently built
            // DllMessageView sets the direction for views created after it.
            flowDirection = ViewModel.Model.CurrentDirection;

            FlowDirection = ViewModel.Model.CurrentDirection;

            this.DataContext = ViewModel;
        }

        DllMessageViewModel ViewModel { get; set; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The match is by element name, so renaming imgTextFold or textFold in the XAML stops
            // these clicks from folding.
            if ((e.OriginalSource is Image && (e.OriginalSource as Image).Name == "imgTextFold")
                || (e.OriginalSource is TextBlock && (e.OriginalSource as TextBlock).Name == "textFold"))
            {
                ViewModel.ExecuteBtnFoldCommand();

                e.Handled = true;
            }
        }
        /// <summary>
		/// 主控件或主面板解除事件订阅
		/// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.CancelSubscription();
            }
            
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // An alpha of 13 out of 255 gives about 5% black over the fold area while hovered.
            ViewModel.Model.BorFoldBackground = new SolidColorBrush(Color.FromArgb(13, 0, 0, 0));
        }


        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // Alpha 0 restores a fully transparent background when the pointer leaves.
            ViewModel.Model.BorFoldBackground = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        }
    }
}
