/*
 * Drives two quick-button dropdowns on a user control: a screenshot-type chooser and a
 * multi-screen device menu. The chosen screenshot type is kept in the registry value
 * "snipperSelection". SetSnipperSelectedColor reads that value back to highlight the matching
 * option and label the main button, with all labels taken from the "Lan" XML resource. Picking an
 * option closes the popup, clears every highlight, stores the new type, relabels the button and
 * then runs btnSnipper's command. The multi-screen popup opens only when its pulldown is enabled
 * and multiScButton's Tag is not "none", and the phone, pad and tv entries are shown or hidden
 * from that Tag before it opens.
 */
using VelveNia.Utils;
using VelveNia.Views.ToolControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;

namespace VelveNia.Views.DeviceControls
{
    /// <summary>
    /// Interaction logic for QuickButtonPage.xaml
    /// </summary>
    public partial class QuickButtonPage : System.Windows.Controls.UserControl
    {
        public QuickButtonPage()
        {
            // InitializeComponent must run first because the snipper options and gridSnipper it
            // uses are created from the XAML.
            InitializeComponent();
            // Labels the button from the stored selection at construction, before any menu has
            // been opened.
            SetSnipperSelectedColor();
        }

        #region 快捷按钮
        #region 截屏
        public void SnipperSelect(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Logger.Debug("Show Snipper Menu", "SnipperSelect");
            ShowSnipperTypeMenu();
        }
        private void ShowSnipperTypeMenu()
        {
            // Takes the widest option so all four entries get one width and line up; e.g. widths
            // 80, 120, 95 and 100 give 120 for each.
            double maxOption = Math.Max(Math.Max(Math.Max(snipperRect.GetOptionWidth(), snipperWnd.GetOptionWidth()), snipperScreen.GetOptionWidth()), snipperArbitary.GetOptionWidth());
            snipperRect.Width = maxOption;
            snipperWnd.Width = maxOption;
            snipperScreen.Width = maxOption;
            snipperArbitary.Width = maxOption;
            popupSnipper.PlacementTarget = gridSnipper;
            popupSnipper.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            popupSnipper.VerticalOffset = 0;
            popupSnipper.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
            popupSnipper.IsOpen = true;
            // With StaysOpen false, a click outside the popup closes it.
            popupSnipper.StaysOpen = false;  
            // Each time the menu opens, the option labels are reread from the current "Lan"
            // resource and the stored type is highlighted again.
            SetSnipperSelectedColor();
        }

        private void SetSnipperSelectedColor()
        {
            // Because the registry value is passed as an out argument, ReadReg replaces this
            // initial value.
            String selectedSnipperType = "0";
            CommonTools.ReadReg("VelveNia", "snipperSelection", "snipperSelection", out selectedSnipperType);
            Logger.Debug("SetSnipperSelectedColor " + selectedSnipperType, "SetSnipperSelectedColor");
            System.Windows.Data.XmlDataProvider currentLan = System.Windows.Application.Current.TryFindResource("Lan") as System.Windows.Data.XmlDataProvider;
            snipperRect.OptionContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_RECT']").InnerText;
            snipperWnd.OptionContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_WND']").InnerText;
            snipperScreen.OptionContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_SCREEN']").InnerText;
            snipperArbitary.OptionContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_ARBITARY']").InnerText;
            // Only these four exact strings are recognised; any other value, including null or
            // empty, goes to the default branch.
            switch (selectedSnipperType)
            {
                case "SNIPPER_TYPE_RECT":
                    // The highlight is a blue tint with alpha 25 of 255, about 10% opacity, over
                    // the option background.
                    snipperRect.gridSelectedBK.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(25, 10, 89, 247));
                    gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_RECT']").InnerText;
                    break;
                case "SNIPPER_TYPE_WND":
                    snipperWnd.gridSelectedBK.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(25, 10, 89, 247));
                    gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_WND']").InnerText;
                    break;
                case "SNIPPER_TYPE_SCREEN":
                    snipperScreen.gridSelectedBK.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(25, 10, 89, 247));
                    gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_SCREEN']").InnerText;
                    break;
                case "SNIPPER_TYPE_ARBITARY":
                    snipperArbitary.gridSelectedBK.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(25, 10, 89, 247));
                    gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_ARBITARY']").InnerText;
                    break;
                default:
                    Logger.Debug("selectedSnipperType is null. set the default snipper type as SNIPPER_TYPE_RECT", "SetSnipperSelectedColor");
                    // Writes the rectangle type back so the stored value matches a known case on
                    // the next read.
                    CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_RECT");
                    snipperRect.gridSelectedBK.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(25, 10, 89, 247));
                    gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_RECT']").InnerText;
                    break;
            }
        }
        /// <summary>
        /// Only this method removes highlights, since SetSnipperSelectedColor adds a highlight for
        /// the stored type without clearing the others.
        /// </summary>
        private void ClearSnipperSelectedColor()
        {
            // One transparent brush is shared by both background layers of all four options.
            SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            snipperRect.gridSelectedBK.Background = brush;
            snipperWnd.gridSelectedBK.Background = brush;
            snipperScreen.gridSelectedBK.Background = brush;
            snipperArbitary.gridSelectedBK.Background = brush;
            snipperRect.gridBK.Background = brush;
            snipperWnd.gridBK.Background = brush;
            snipperScreen.gridBK.Background = brush;
            snipperArbitary.gridBK.Background = brush;
        }
        private void SnipperMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            popupSnipper.IsOpen = false;
            ClearSnipperSelectedColor();
            System.Windows.Data.XmlDataProvider currentLan = System.Windows.Application.Current.TryFindResource("Lan") as System.Windows.Data.XmlDataProvider;
            // The option is identified by the sender's XAML Name, so renaming an option in the
            // markup sends it to the final else branch.
            String name = (sender as ZalneLio.Views.ToolControls.ComboButton).Name;
            if (name == "snipperRect")
            {
               CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_RECT");
               gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_RECT']").InnerText;
               }
           else if (name == "snipperWnd")
              {
                CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_WND");
                gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_WND']").InnerText;
              }
            else if (name == "snipperScreen")
              {
                CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_SCREEN");
                gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_SCREEN']").InnerText;
              }
            else if (name == "snipperArbitary")
              {
                CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_ARBITARY");
                gridSnipper.ButtonContent = currentLan.Document.SelectSingleNode("resources/string[@name='IDS_MCU_TIPS_SNIPER_ARBITARY']").InnerText;
              }
            else
              {
                // An unrecognised sender leaves early, so the popup is already closed and the
                // highlights cleared, but nothing is stored and no command runs.
                return;
              }
            // Runs the button's bound command with its parameter only after the registry write, so
            // the new type is already stored when the command starts.
            btnSnipper.Command.Execute(btnSnipper.CommandParameter);
        }
        #endregion
        #region 多屏
        public void MultiScSelect(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // 获取 PullDownMenu 的按钮启用状态
            bool isButtonEnabled = (sender as ZalneLio.Views.ToolControls.PullDownMenu).ButtonIsEnabled;

            // A disabled pulldown ignores the click, so neither the visibility update nor the
            // popup happens.
            if (!isButtonEnabled)
            {
                return; // 如果按钮被禁用，直接返回
            }
            Logger.Debug("Show MultiSc Menu", "MultiScSelect");
            // Entry visibility is settled before the popup opens, so it never shows stale device
            // entries.
            DevTypeChangeShowAble();
            CommonTools.SetAlignment();
            // A Tag of "none" falls to the default branch of DevTypeChangeShowAble, which disables
            // gridMultiSc, and the popup is not opened.
            if (multiScButton.Tag.ToString() != "none")
            {
                this.popupMultiSc.PlacementTarget = this.gridMultiSc;
                this.popupMultiSc.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                // The popup sits below gridMultiSc, moved 12 units up and 80 units left from that
                // position.
                this.popupMultiSc.VerticalOffset = -12;
                this.popupMultiSc.HorizontalOffset = -80;
                this.popupMultiSc.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
                this.popupMultiSc.IsOpen = true;
                this.popupMultiSc.StaysOpen = false;
            }
        }
        private void MultiScMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any left-button release inside the popup's items closes it.
            popupMultiSc.IsOpen = false;
        }
        /// <summary>
        /// Tag "phone" hides all three entries. "pad" shows only the pad entry, and hides even that
        /// when GetPadType reports HMW_PAD. "tv" shows only the tv entry. Any other Tag disables
        /// gridMultiSc.
        /// </summary>
        private void DevTypeChangeShowAble()
        {
            string devType = multiScButton.Tag.ToString();
            switch (devType)
            {
                case "phone":
                    this.pad.Visibility = Visibility.Collapsed;
                    this.tv.Visibility = Visibility.Collapsed;
                    this.phone.Visibility = Visibility.Collapsed;
                        break;
                case "pad":
                this.phone.Visibility = Visibility.Collapsed;
                this.tv.Visibility = Visibility.Collapsed;
                if (CommonTools.GetPadType() == CommonTools.PadType.HMW_PAD)
                    {
                        this.pad.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.pad.Visibility = Visibility.Visible;
                        // The name passed to the visible entry comes from popupMultiSc's Tag, not
                        // from multiScButton's Tag.
                        this.pad.SetOppossiteDeviceName(popupMultiSc.Tag.ToString());
                    }
                break;
                case "tv":
                    this.phone.Visibility = Visibility.Collapsed;
                    this.pad.Visibility = Visibility.Collapsed;
                    this.tv.Visibility = Visibility.Visible;
                    this.tv.SetOppossiteDeviceName(popupMultiSc.Tag.ToString());
                    break;
                default:
                    // This branch leaves the entries' visibility as it was and only disables the
                    // grid that hosts the menu.
                    this.gridMultiSc.IsEnabled = false;
                    break;
            }
        }
        #endregion
        #endregion
    }
}
