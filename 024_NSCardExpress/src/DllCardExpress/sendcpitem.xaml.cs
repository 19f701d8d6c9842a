/*
 * Shows one clickable list entry with a name, a short description and a logo, as a WPF Border
 * bound to a Prism view model. The code-behind mouse handlers switch the cursor and forward each
 * event to the view model. Hovering tints the background and leaving clears it. Releasing the left
 * button opens m_url in a browser when it is non-empty, then reports the click. The logo is loaded
 * through AsyncImageLoaderModel from a URL passed to SetLogo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DllCardExpress;
using NS_CardExpress;
using NS_Controls;
using Prism.Mvvm;
using Prism.Commands;
using NS_CardTools;

namespace DllCardExpress
{
    public class SendCPItemViewModel : BindableBase
    {
        /// <summary>
        /// Formatted with "D2" in the click report, so index 7 becomes "04_07".
        /// </summary>
        public int m_index;
        private string _cpName;
        private string _cpBrief;
        /// <summary>
        /// Left empty, a click opens nothing but is still reported.
        /// </summary>
        public string m_url = "";
        public string m_cpCode = "";
        private Brush _sendCPBackground = Brushes.Transparent;
        private AsyncImageLoaderModel _asyncImageModel = new AsyncImageLoaderModel();
        private double _opacity = 1;

        public SendCPItemViewModel()
        {
            
        }

        public Brush SendCPBackground
        {
            get { return _sendCPBackground; }
            set { _sendCPBackground = value; RaisePropertyChanged("SendCPBackground"); }
        }

        public AsyncImageLoaderModel AsyncImageModel
        {
            get { return _asyncImageModel; }
            set { _asyncImageModel = value; RaisePropertyChanged("AsyncImageModel"); }
        }

        public double Opacity
        {
            get { return _opacity; }
            set { _opacity = value; RaisePropertyChanged("Opacity"); }
        }

        public String CpName
        {
            get { return _cpName; }
            set { _cpName = value; RaisePropertyChanged("CpName"); }
        }
        public String CpBrief
        {
            get { return _cpBrief; }
            set { _cpBrief = value; RaisePropertyChanged("CpBrief"); }
        }

        public void MouseEnter()
        {
            // Black at 0.05 opacity gives a faint grey hover shade over the item.
            var brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            brush.Opacity = 0.05;

            SendCPBackground = brush;
        }
        public void MouseLeftButtonUp()
        {
            if(m_url.Length > 0)
            {
                GlobalTools.browse(m_url, false);
            }
            // Runs whether or not a URL was opened, so every release on the item is logged.
            IPC_Base.report("A001", "18", "04", "04_" + m_index.ToString("D2" ), m_cpCode, "", "", "", "cp in sendPage clicked", "");
        }
        public void MouseLeave()
        {
            Opacity = 1;

            SendCPBackground = Brushes.Transparent;
        }

        public void SetLogo(string url)
        {
            // An exception thrown here is logged and swallowed, so a bad URL does not reach the
            // caller.
            try
            {
                AsyncImageModel.LoadImageAsync(url);
            }catch
            {
                ExpressData.sm_log.Error("SendCPItem setLogo error.");
            }
        }
    }

    public partial class SendCPItem : Border
    {
        /// <summary>
        /// Holds the same object as DataContext, which the mouse handlers cast back.
        /// </summary>
        public SendCPItemViewModel _viewModel;
        public SendCPItem()
        {
            InitializeComponent();

            _viewModel = new SendCPItemViewModel();

            // The handlers rely on DataContext staying a SendCPItemViewModel; with another type
            // the cast yields null and they throw.
            DataContext = _viewModel;
        }

        private void onMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as SendCPItemViewModel).MouseLeftButtonUp();
        }

        private void onMouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
            (this.DataContext as SendCPItemViewModel).MouseEnter();
        }

        private void onMouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            (this.DataContext as SendCPItemViewModel).MouseLeave();
        }
    }
}
