/*
 * Code-behind for a toolbar control with two pull-down popups. The snipper popup lists four
 * capture types. The chosen type is kept as a setting read and written through CommonTools.ReadReg
 * and WriteReg. The stored choice decides which option is highlighted and what caption gridSnipper
 * shows, both at construction and each time the popup opens. Picking an option clears the
 * highlights, stores the new type, updates the caption and then runs btn's command. The
 * multi-screen popup shows or hides its phone, pad and tv entries according to btn.Tag, and opens
 * only when that tag is not "none".
 */
using ZalneLio.Views.ToolControls;
using BelvaRel;
using BelvaRel.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalneLio.Views
{
    public partial class ToolsPullDownButton : UserControl
    {
        /// <summary>
        /// Passed with each resource key to LanguageHelper.GetNodeName to fetch the localized
        /// caption for gridSnipper.
        /// </summary>
        private static string dllName = "ZalneLio";

        public ToolsPullDownButton()
        {
            InitializeComponent();

            SetSnipperSelectedColor();
        }
        #region Snipper
        private void SnipperSelect(object sender, MouseButtonEventArgs e)
        {
            Logger.Debug("Show Snipper Menu", "SnipperSelect");
            ShowSnipperTypeMenu();
        }
        private void ShowSnipperTypeMenu()
        {
            // Takes the widest of the four options' widths and gives it to all of them, so every
            // entry in the menu has the same width.
            double optionWidth = Math.Max(Math.Max(Math.Max(snipperRect.GetOptionWidth(), snipperWnd.GetOptionWidth()), snipperScreen.GetOptionWidth()), snipperArbitary.GetOptionWidth());
            snipperRect.Width = optionWidth;
            snipperWnd.Width = optionWidth;
            snipperScreen.Width = optionWidth;
            snipperArbitary.Width = optionWidth;

            popupSnipper.PlacementTarget = gridSnipper;
            popupSnipper.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            popupSnipper.VerticalOffset = 0;
            popupSnipper.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
            popupSnipper.IsOpen = true;
            // With StaysOpen false the popup closes again on a click outside it.
            popupSnipper.StaysOpen = false;
            // Runs again on each opening so the stored type is highlighted, since picking an
            // option clears every highlight.
            SetSnipperSelectedColor();
        }

        private void SetSnipperSelectedColor()
        {
            string selectSnipper = "0";
            // The out argument always replaces the "0" initializer, so the switch sees whatever
            // ReadReg yields.
            CommonTools.ReadReg("VelveNia", "snipperSelection", "snipperSelection", out selectSnipper);
            Logger.Debug("SetSnipperSelectedColor " + selectSnipper, "SetSnipperSelectedColor");
            switch (selectSnipper)
            {
                case "SNIPPER_TYPE_RECT":
                    // 128 / 5 is integer division, giving alpha 25 of 255, so this is a faint blue
                    // highlight at about 10% opacity.
                    snipperRect.gridSelectedBK.Background =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(128 / 5, 10, 89, 247));

                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_RECT");
                    break;
                case "SNIPPER_TYPE_WND":
                    snipperWnd.gridSelectedBK.Background =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(128 / 5, 10, 89, 247));
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_WND");
                    break;
                case "SNIPPER_TYPE_SCREEN":
                    snipperScreen.gridSelectedBK.Background =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(128 / 5, 10, 89, 247));
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_SCREEN");
                    break;
                case "SNIPPER_TYPE_ARBITARY":
                    snipperArbitary.gridSelectedBK.Background =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(128 / 5, 10, 89, 247));
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_ARBITARY");
                    break;
                // Any value other than the four type names, null included, lands here; the default
                // is then written back so later reads find SNIPPER_TYPE_RECT.
                default:
                    Logger.Debug("selectedSnipperType is null. set the default snipper type as SNIPPER_TYPE_RECT", "SetSnipperSelectedColor");
                    CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_RECT");
                    snipperRect.gridSelectedBK.Background =
                        new SolidColorBrush(System.Windows.Media.Color.FromArgb(128 / 5, 10, 89, 247));
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_RECT");
                    break;
            }
        }

        private void SnipperMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            popupSnipper.IsOpen = false;

            ClearSnipperSelectedColor();
            // Each case maps the clicked option's element name to its stored type name and caption
            // key; these strings must match the names read in SetSnipperSelectedColor.
            switch ((sender as ComboButton).Name)
            {
                case "snipperRect":
                    CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_RECT");
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_RECT");
                    break;
                case "snipperWnd":
                    CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_WND");
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_WND");
                    break;
                case "snipperScreen":
                    CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_SCREEN");
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_SCREEN");
                    break;
                case "snipperArbitary":
                    CommonTools.WriteReg("VelveNia", "snipperSelection", "snipperSelection", "SNIPPER_TYPE_ARBITARY");
                    gridSnipper.ButtonContent = LanguageHelper.GetNodeName(dllName, "IDS_MCU_TIPS_SNIPER_ARBITARY");
                    break;
                default:
                    // An unknown sender returns here with the popup already closed and all
                    // highlights cleared, and btn's command does not run.
                    return;
            }
            // Runs only after the new type has been written, so the setting holds the new choice
            // when the command executes.
            btn.Command.Execute(btn.CommandParameter);
        }
        private void ClearSnipperSelectedColor()
        {
            // One transparent brush is shared by all eight backgrounds, clearing both the
            // selection layer and the gridBK layer of each option.
            SolidColorBrush transparent = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            snipperRect.gridSelectedBK.Background = transparent;
            snipperWnd.gridSelectedBK.Background = transparent;
            snipperScreen.gridSelectedBK.Background = transparent;
            snipperArbitary.gridSelectedBK.Background = transparent;

            snipperRect.gridBK.Background = transparent;
            snipperWnd.gridBK.Background = transparent;
            snipperScreen.gridBK.Background = transparent;
            snipperArbitary.gridBK.Background = transparent;
        }
        #endregion

        #region MultiScreen
        private void MultiScSelect(object sender, MouseButtonEventArgs e)
        {
            // A press on a disabled pull-down does nothing, so no menu refresh and no popup.
            if (!(sender as PullDownMenu).ButtonIsEnabled)
            {
                return;
            }
            Logger.Debug("Show MultiSc Menu", "MultiScSelect");
            // Entry visibility is set before the popup opens, so it reflects the current btn.Tag.
            DevTypeChangeShowAble();

            CommonTools.SetAlignment();
            // A "none" tag has already hit the default branch of DevTypeChangeShowAble and
            // disabled gridMultiSc; in that case the popup is not opened.
            if (btn.Tag.ToString() != "none")
            {
                popupMultiSc.PlacementTarget = gridMultiSc;
                popupMultiSc.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                // The negative offsets move the popup 12 units up and 80 to the left from the
                // bottom edge of gridMultiSc.
                popupMultiSc.VerticalOffset = -12;
                popupMultiSc.HorizontalOffset = -80;
                popupMultiSc.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
                popupMultiSc.IsOpen = true;
                popupMultiSc.StaysOpen = false;
            }
        }

        private void DevTypeChangeShowAble()
        {
            switch (btn.Tag.ToString())
            {
                // With a "phone" tag all three device entries are collapsed.
                case "phone":
                    pad.Visibility = Visibility.Collapsed;
                    tv.Visibility = Visibility.Collapsed;
                    phone.Visibility = Visibility.Collapsed;
                    break;
                case "pad":
                    phone.Visibility = Visibility.Collapsed;
                    tv.Visibility = Visibility.Collapsed;
                    var padType=CommonTools.GetPadType();
                    // A pad-type tag shows the pad entry only when CommonTools reports a pad type
                    // other than Desktop.
                    if (padType==CommonTools.PadType.Desktop)
                    {
                        pad.Visibility = Visibility.Collapsed;
                        break;
                    }
                    else
                    {
                        pad.Visibility = Visibility.Visible;
                        // popupMultiSc.Tag supplies the name shown for the other device, so it
                        // must be set before the popup is used.
                        pad.SetOppossiteDeviceName(popupMultiSc.Tag.ToString());
                        break;
                    }

                case "tv":
                    phone.Visibility = Visibility.Collapsed;
                    pad.Visibility = Visibility.Collapsed;
                    tv.Visibility = Visibility.Visible;
                    tv.SetOppossiteDeviceName(popupMultiSc.Tag.ToString());
                    break;
                default:
                    // Any other tag, "none" included, disables the whole multi-screen grid.
                    gridMultiSc.IsEnabled = false;
                    break;
            }
        }

        private void MultiScMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the mouse over the popup closes it.
            popupMultiSc.IsOpen = false;
        }
        #endregion
    }
}
