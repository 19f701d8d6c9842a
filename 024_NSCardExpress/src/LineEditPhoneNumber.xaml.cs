/*
 * Phone number input that only lets digits in, at most 11 of them, by filtering typed text,
 * rejecting pastes and blocking the space key; txt mirrors the box's text after every change.
 */
using NS_CardTools;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
namespace NS_CardExpress
{
    /// <summary>
    /// LineEditPhoneNumber.xaml 的交互逻辑
    /// </summary>
    public partial class LineEditPhoneNumber : Border
    {
        #region Properties

        private string txt = "";
        private SettingPageViewModel _viewModel;
        #endregion


        #region ctor 
        public LineEditPhoneNumber()
        {
            InitializeComponent();
            this._viewModel = SettingPageViewModel.CreatInstance();
            this.DataContext = this._viewModel;
            this.ui_lineEidt.TextChanged += Ui_lineEidt_TextChanged;
        }

        private void Ui_lineEidt_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt = this.ui_lineEidt.Text;
        }

        private void Ui_lineEidt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any input with a non-digit is rejected as a whole; if that same text already sits in
            // the box, every occurrence of it is removed and the caret moves to the end.
            if (System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"[^0-9]+"))
            {
                e.Handled = true;

                //避免在连续输入下产生非法字符,双重保险
                string str = ui_lineEidt.Text;
                if (str != null && str.Contains(e.Text))
                {
                    ui_lineEidt.Text = str.Replace(e.Text, "");
                    ui_lineEidt.CaretIndex = ui_lineEidt.Text.Length;
                }

            }
            //限制11位
            if (ui_lineEidt.Text.Length >= 11 && ui_lineEidt.SelectedText.Length <= 0)
            {
                // The length is checked before the new character is added, so ten digits still
                // accept one more; with a selection, typing replaces it and is allowed.
                e.Handled = true;
                return;
            }
        }

        private void onLineEditPrevExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            // Pastes are cancelled outright, since pasted text does not pass through the digit and
            // length checks in PreviewTextInput.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
                return;
            }
        }


        #endregion
        private void Ui_lineEidt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)//去掉空格
            {
                e.Handled = true;
                return;
            }
        }
    }
}
