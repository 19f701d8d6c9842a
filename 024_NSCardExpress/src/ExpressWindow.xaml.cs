/*
 * Main express window, which hides instead of closing until dispose is called and keeps its child
 * pages' flow direction in step with its own. The constructor builds the view model, makes it the
 * data context and subscribes FlowDirectionChnaged to the window's FlowDirection changes. dispose
 * undoes that subscription and the tab handler, sets m_realQuit, disposes pages and only then
 * calls Close, which OnClosing then lets through.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Tracing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using NS_CardTools;
using DllCardExpress;
using NS_Controls;
namespace NS_CardExpress
{
    /// <summary>
    /// ExpressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExpressWindow : EMUI_GlassWindow
    {
        public ExpressWindowViewModel _viewModel;

        /// <summary>
        /// Any of the four pages may be null, so each is checked before its FlowDirection is
        /// copied.
        /// </summary>
        protected void FlowDirectionChnaged(object sender, EventArgs e)
        {
            if (null != _viewModel.m_settingPage)
            {
                _viewModel.m_settingPage.FlowDirection = this.FlowDirection;
            }
            if (null != _viewModel.m_quiryPage)
            {
                _viewModel.m_quiryPage.FlowDirection = this.FlowDirection;
            }
            if (null != _viewModel.m_sendPackage)
            {
                _viewModel.m_sendPackage.FlowDirection = this.FlowDirection;
            }
            if(null != _viewModel.m_shoppingPage)
            {
                _viewModel.m_shoppingPage.FlowDirection = this.FlowDirection;
            }
        }
        public ExpressWindow()
        {
            InitializeComponent();
            this._viewModel = new ExpressWindowViewModel(this);
            this.DataContext = _viewModel;
            DependencyPropertyDescriptor.FromProperty(FlowDirectionProperty, typeof(ExpressWindow)).AddValueChanged(this, FlowDirectionChnaged);


        }

        private bool m_realQuit = false;
        private void onThisVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // GlobalTools.WinClosed_Express tracks the hidden state; on hide,
            // IPC_Base.ShowPCManager is called and a full garbage collection with pending
            // finalizers is forced.
            bool bShow = (bool)e.NewValue;
            GlobalTools.WinClosed_Express = !bShow;
            if (!bShow)
            {
                IPC_Base.ShowPCManager();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        private void Ui_tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selections in controls nested inside tabs also reach
            // here; only the tab control's own change is passed on.
            if (e.OriginalSource != ui_tabControl) return;
            this._viewModel.OnTabItemChanged();
        }
        public void dispose()
        {
            DependencyPropertyDescriptor.FromProperty(FlowDirectionProperty, typeof(ExpressWindow)).RemoveValueChanged(this, FlowDirectionChnaged);
            this.ui_tabControl.SelectionChanged -= Ui_tabControl_SelectionChanged;
            ExpressData.g_window = null;
            // This must be set before Close below, or OnClosing would cancel the close and just
            // hide again.
            m_realQuit = true;
            if (_viewModel.m_settingPage != null)
            {
                this._viewModel.m_settingPage.dispose();
                this._viewModel.m_settingPage.dispose();
            }
            if (_viewModel.m_sendPackage != null)
            {
                this._viewModel.m_sendPackage.pageViewModel.Dispose();
            }
            Close();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            //点x号只是隐藏掉
            if (!m_realQuit)
            {
                e.Cancel = true;
                this.Hide();//设置关闭即隐藏
            }
            // Runs on both paths: the window is restored from minimized or maximized and resized
            // for the current screen and DPI.
            WindowState = WindowState.Normal;
            Double dpi = GetCurrentDpiScale();
            Size s = EMUI_GlassWindow.GetCurScreenSize(this);
            ChangeSizeByScreenSize(s, dpi);
        }
    }
}
