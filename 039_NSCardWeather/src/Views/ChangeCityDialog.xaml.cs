/*
 * Runs the city picker window. Callers reuse one instance from GetInstance, which is bound to a
 * ChangeCityDialogVM registered under "CityChanged". ShowCityDialog freezes the message center,
 * sizes and places the city list by client model and screen orientation, initializes the view
 * model with the location, and shows the window modally. A city can be chosen from the list, with
 * the Enter key or with a popular-city button. The Enter key and the buttons end in the private
 * Close, which hides the window, unfreezes the message center and clears the large card's blur. A
 * real window close is cancelled and turned into a hide unless the view model's m_realQuit is set.
 */
using System;
using NS_CardWeather.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NS_CardTools;
using NS_Controls;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace NS_CardWeather.Views
{
    /// <summary>
    /// ChangeCityDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeCityDialog : Window
    {
        /// <summary>
        /// Set only by GetInstance. The constructor is public, so this field does not enforce a
        /// single instance.
        /// </summary>
        public static ChangeCityDialog g_changeCityDialog = null;

        ChangeCityDialogVM changeCityDialogVM;

        //横屏指示值
        private bool m_landscape = true;

        /// <summary>
        /// Lower-cased once, so the later Contains("dirac") check matches any casing.
        /// </summary>
        private string m_clientModel = IPC_Base.ClientModel().ToLower();

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Resolves to this class's private Close, so losing focus hides the window rather than
            // closing it.
            Close();
        }

        /// <summary>
        /// 获取单例，其他类使用时一定不要new一个，调该方法得到
        /// </summary>
        /// <returns></returns>
        public static ChangeCityDialog GetInstance()
        {
            if (g_changeCityDialog == null)
            {
                g_changeCityDialog = new ChangeCityDialog();            
            }
            return g_changeCityDialog;
        }

        public ChangeCityDialog()
        {
            InitializeComponent();

            changeCityDialogVM = new ChangeCityDialogVM();
            DataContext = changeCityDialogVM;
            // Registers the view model under the "CityChanged" key.
            ViewModelManager.Add("CityChanged", changeCityDialogVM);

            Closing += onThisClosing;//根据实现，如果点击右上角关闭按钮，不会进来
            ui_lineEditCity.TextChanged += onSearchBoxTxtChanged;
            WeatherData.sm_log.Info("client model = " + m_clientModel);
            // Keeps the orientation flag current; the handler is removed only when the window
            // really quits.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            // Arabic language codes switch the dialog to right-to-left layout.
            if (NS_CardTools.GlobalTools.g_currentLanguage!=null
                && NS_CardTools.GlobalTools.g_currentLanguage.StartsWith("ar"))
            {
                FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            double ScreenHeight = SystemParameters.FullPrimaryScreenHeight;
            double ScreenWidth = SystemParameters.FullPrimaryScreenWidth;

            //将横屏指示值修改
            m_landscape = ScreenWidth > ScreenHeight;
        }

        private void onThisClosing(object sender, CancelEventArgs e)
        {
            // Unfreezes the message center before deciding whether to hide the window or let it
            // close.
            IPC_Base.FreezeMsgCenter(false);
            ChangeCityDialogVM vm = this.DataContext as ChangeCityDialogVM;
            if (!vm.m_realQuit)
            {
                // Without m_realQuit, the close is cancelled and the window is only hidden, so the
                // instance stays usable.
                e.Cancel = true;
                this.Hide();
                return;
            }
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public void ShowCityDialog(string location)
        {
            IPC_Base.FreezeMsgCenter(true);

            if (m_clientModel.Contains("dirac"))
		{//平移
                double ScreenHeight = SystemParameters.FullPrimaryScreenHeight;
                if (m_landscape)
                {
                    // 检索框和列表的实际高度比屏高的1/2大小还小
                    try
                    {
                        // In landscape the list is limited to a quarter of the screen height, and
                        // Top is half of that limit. For example, a height of 1080 gives 270 and
                        // Top 135.
                        ui_listViewCityScrollview.MaxHeight = ScreenHeight / 4;
                        Top = ui_listViewCityScrollview.MaxHeight / 2;
                    }
                    catch
                    {
                        //出现极低概率得到为非数值的global解决方法。
                        //Fixed value.
                        ui_listViewCityScrollview.MaxHeight = 200;
                        // The fallback height of 200 gives Top 100.
                        Top = ui_listViewCityScrollview.MaxHeight / 2;
                    }
                }
                else
                {
                    try
                    {
                        ui_listViewCityScrollview.MaxHeight = ScreenHeight / 4;
                    }
                    catch
                    {
                        // In portrait the fallback list height is 320, and Top is set outside the
                        // try, so it applies in both paths.
                        ui_listViewCityScrollview.MaxHeight = 320;
                    }
                    // Places the window 150 above the vertical middle; a height of 1920 gives Top
                    // 810.
                    Top = ScreenHeight / 2 - 150;

                }
            }
            else
            {
                double ScreenHeight = SystemParameters.FullPrimaryScreenHeight;
                double search_box_height = 420;
                // Space left below a 420-high search box; a negative value means the box would run
                // off the screen.
                double bias = ScreenHeight - (Top + search_box_height);
                if (bias<0.0)
                {
                    // Moves the window up by the overflow. For example, height 1080 with Top 800
                    // gives bias -140, so Top becomes 660 and no extra list height is added.
                    Top = Top + bias;
                    bias = 0.0;
                }
                // The list may grow past the popular-city area by any space left below.
                ui_listViewCityScrollview.MaxHeight = ui_popularCityRect.MaxHeight + bias;
            }
          
            var vm = this.DataContext as ChangeCityDialogVM;

            // The view model must be initialized before ShowDialog, which blocks until the window
            // is hidden or closed.
            vm.InitChangeCityDialog(location);

            ShowDialog();
        }

        //添加textBox输入监听事件以监控用户输入文本的变化
        #region searchBox event handler

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void Close()
        {
            this.Hide();
            IPC_Base.FreezeMsgCenter(false);
            // Expects the large card to exist already, since it is reached through its static
            // instance.
            CardWeatherLarge.g_cardWeatherLarge.CloseBlurEffect();
        }

        private void onCityListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CityListItemCity curItem = ui_listViewCity.SelectedItem as CityListItemCity;
            // Selections that are not a CityListItemCity, or that were cleared, are ignored.
            if (curItem == null)
                return;

            ChangeCityDialogVM vm = this.DataContext as ChangeCityDialogVM;
            vm.CityListSelectChanged(curItem, ui_listViewCity.SelectedIndex);
        }

        /// <summary>
        /// 响应enter键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onSearchBoxPrevKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marked handled so the text box does not process the Enter key.
                e.Handled = true;

                ChangeCityDialogVM vm = this.DataContext as ChangeCityDialogVM;

                // Passes index 0 to ChangeCity when Enter is pressed.
                vm.ChangeCity(0);
                Close();
            }
        }

        /// <summary>
        /// 用户输入文本变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onSearchBoxTxtChanged(object sender, TextChangedEventArgs e)
        {
            // The text is trimmed before the view model sees it.
            string search_text = ui_lineEditCity.Text.Trim();
            ChangeCityDialogVM vm = this.DataContext as ChangeCityDialogVM;
            vm.SearchBoxTextChanged(search_text);
        }
        #endregion

        private void PopularCityBtn_Clicked(object sender, RoutedEventArgs e)
        {
            // The Click bubbles up, so OriginalSource is the CityButton that was pressed.
            CityButton button = e.OriginalSource as CityButton;

            if (button == null)
                return;

            string item_city = button.City;
            // Buttons with no city are ignored.
            if (item_city == null || item_city.Length <= 0)
                return;

            // Picking a city turns off automatic positioning and saves the config before the view
            // model is told.
            RegeditConfigData.getInstance().AutoPosit = false;
            GlobalTools.SaveConfigData();

            Address address = new Address();
            address.city = item_city;
            address.province = button.Province;

            var vm = this.DataContext as ChangeCityDialogVM;
            vm.OnCityChanged(new CityChangedEventArgs(address));

            Close();
        }
    }

    /// <summary>
    /// A button that carries a city and its province as dependency properties, so XAML can bind
    /// them and the click handler can read them.
    /// </summary>
    public class CityButton : Button
    {
        //省份
        public string Province
        {
            get
            {
                return (string)GetValue(ProvinceProperty);
            }
            set
            {
                SetValue(ProvinceProperty, value);
            }
        }
        //城市前面的省份
        public static DependencyProperty ProvinceProperty = DependencyProperty.Register("Province", typeof(string), typeof(CityButton));

        
        
        //城市名称
        public string City
        {
            get
            {
                return (string)GetValue(CityProperty);
            }
            set
            {
                SetValue(CityProperty, value);
            }
        }
        //载入的城市名称
        public static DependencyProperty CityProperty = DependencyProperty.Register("City", typeof(string), typeof(CityButton));
    }
}
