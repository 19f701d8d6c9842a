using DalleDex.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalleDex.Items
{
    /// <summary>
    /// TransferView.xaml 的交互逻辑
    /// </summary>
    public partial class TransferView : UserControl
    {
        /// <summary>
        /// Set on left-button press and checked on release, so a release without a matching press
        /// does nothing.
        /// </summary>
        private bool isBtnDown = false;
        private bool isKnowBtnDown = false;
        public TransferModel transferModel;

        public TransferView(TransferState transferState, string deviceName, string allFilseSize, int filesNum = 0)
        {
            InitializeComponent();
            Init(transferState, deviceName, allFilseSize, filesNum);
        }

        /// <summary>
        /// Replaces the DataContext with a new TransferModel, so the view can be rebound to another
        /// transfer after construction.
        /// </summary>
        public void Init(TransferState transferState, string deviceName, string allFilseSize, int filesNum = 0)
        {
            transferModel = new TransferModel(transferState, deviceName, allFilseSize, filesNum);
            this.DataContext = transferModel;
            this.Visibility = Visibility.Visible;
            UICommonTools.SetTextBlockFontSize(mainText, new List<double> { 12, 11, 10 });
            TipsKnow.Text = UITools.GetResourceValue("TRANSFERSTATION_TIPS_I_KNOW_IT").ToString().ToUpper();
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // ARGB brushes: #0D000000 is a faint black hover shade, #1A000000 a darker pressed
            // shade, and #00000000 fully transparent.
            closeBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D000000"));
            closeBorder.Visibility = Visibility.Visible;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            closeBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D000000"));
            closeBorder.Visibility = Visibility.Visible;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            closeBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A000000"));
            closeBorder.Visibility = Visibility.Visible;
            // Marking the press handled keeps it from bubbling to parent elements.
            e.Handled = true;
            isBtnDown = true;
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            closeBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D000000"));
            closeBorder.Visibility = Visibility.Visible;
            // Closing hides the transfer panel, tells the other process the transfer is finished,
            // and removes this view from TransferItem.
            if (isBtnDown)
            {
                MainControl.Instance().TransferVisibility = Visibility.Collapsed;
                IPCHelper.GetInstance().SendFinishTransferMessage();
                MainControl.Instance().TransferItem.Remove(this);
            }
            isBtnDown = false;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            closeBorder.Visibility = Visibility.Collapsed;
        }

        private void KnowGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isKnowBtnDown = true;
            knowBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A000000"));
        }

        private void KnowGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Dismisses like close but sends no IPC message.
            if (isKnowBtnDown)
            {
                MainControl.Instance().TransferVisibility = Visibility.Collapsed;
                MainControl.Instance().TransferItem.Remove(this);
            }
            isKnowBtnDown = false;
        }

        private void KnowGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving cancels the pending press, so releasing outside the button does not dismiss
            // it.
            isKnowBtnDown = false;
            knowBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00000000"));
        }

        private void KnowGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            knowBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D000000"));
        }
    }
}
