/*
 * Provides a digits-only text box with a popup list of section codes. A click on the toggle button
 * opens or closes the popup. A click on a list item copies its text into the box and closes the
 * popup. A mouse release counts as a click only if it follows the press within 200 ms. The first
 * toggle click hooks PreviewMouseDown on the topmost visual ancestor, so a press anywhere closes
 * the popup unless m_mouseIn shows the pointer is over the control or the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace NS_CardExpress
{
    /// <summary>
    /// SectionCodeComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class SectionCodeComboBox : Border
    {
        private SettingPageViewModel _viewModel;
        /// <summary>
        /// Set on the first toggle click so the root handler is attached only once.
        /// </summary>
        private bool init = false;
        private DateTime m_downTime = DateTime.Now;
        private DateTime m_downInList = DateTime.Now;
        /// <summary>
        /// Kept true by the enter/leave handlers of both the control and the popup; closePopup
        /// leaves the popup open while it is true.
        /// </summary>
        private bool m_mouseIn = false;

        public SectionCodeComboBox()
        {
            InitializeComponent();

            _viewModel = SettingPageViewModel.CreatInstance();
            this.DataContext = _viewModel;

            ui_textBox.IsEnabled = true;
        }

        public void addItem(string str)
        {
            ListViewItem item = new ListViewItem();
            item.Content = str;
            ui_list.Items.Add(item);
        }

        private void Ui_toggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_downTime = DateTime.Now;
        }

        private void Ui_toggleButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!init)
            {
                init = true;

                // Walks up the visual tree; p ends as the last non-null ancestor, the root.
                DependencyObject d = this;
                DependencyObject p = null;
                while (d!=null)
                {
                    p = d;
                    d = VisualTreeHelper.GetParent(d);
                }

                UIElement e1 = p as UIElement;
                if (e1!=null)
                {
                    e1.PreviewMouseDown += onTopControlPrevMouseDown;
                }
            }

            //点击过快，先MouseDown,在 popup.lostfocus时，又设置了IsOpen属性。
            //直接不处理MouseDown
            var span = DateTime.Now - m_downTime;
            // A release 150 ms after the press toggles the popup; one after 300 ms does nothing,
            // because the press is then treated as part of a focus-driven close.
            if (span.TotalMilliseconds <= 200)
            {
                ui_pp.IsOpen = !ui_pp.IsOpen;

                if (ui_pp.IsOpen)
                {
                    ui_textBox.Focus();
                    // Puts the caret after the existing text so typing appends to it.
                    ui_textBox.CaretIndex = ui_textBox.Text.Length;
                }
            }
        }

        private void onTopControlPrevMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.closePopup();
        }

        private void ScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_downInList = DateTime.Now;
        }

        public void setEditable(bool s)
        {
            ui_textBox.IsEnabled = s;
        }

        private void ScrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var span = DateTime.Now - m_downInList;
            if (span.TotalMilliseconds <= 200)
            {
                // With no selection the popup stays open.
                if (ui_list.SelectedItem != null)
                {
                    var listItem = ui_list.SelectedItem as ListViewItem;
                    // Items added by addItem are ListViewItems, so their Content is used; any
                    // other item falls back to ToString.
                    ui_textBox.Text = listItem != null ? Convert.ToString(listItem.Content) : ui_list.SelectedItem.ToString();
                    ui_pp.IsOpen = false;
                }
            }
        }

        private void Ui_pp_LostFocus(object sender, RoutedEventArgs e)
        {
            //点击过快，先打开，再关闭
            ui_pp.IsOpen = false;
        }

        private void Ui_this_MouseEnter(object sender, MouseEventArgs e)
        {
            m_mouseIn = true;
        }

        private void Ui_this_MouseLeave(object sender, MouseEventArgs e)
        {
            m_mouseIn = false;
        }

        private void Ui_pp_MouseEnter(object sender, MouseEventArgs e)
        {
            m_mouseIn = true;
        }

        private void Ui_pp_MouseLeave(object sender, MouseEventArgs e)
        {
            m_mouseIn = false;
        }

        public void closePopup()
        {
            // While the pointer is inside, a press on the root must not close the popup.
            if (m_mouseIn)
            {

            }
            else
            {
                ui_pp.IsOpen = false;
            }
        }

        private void Ui_textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Applies the same digits-only filter as the verification-code box.
            e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
        }
    }
}
