/*
 * List row showing a stored phone number in masked form; hovering tints the background, and a left
 * click passes the row to whatever callback the owner set in m_clickContactItem.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace NS_CardExpress
{
    /// <summary>
    /// ContactListItem.xaml 的交互逻辑
    /// </summary>
    public partial class ContactListItem : Border
    {
        public delegate void p_clickListItem(ContactListItem item);
        public ContactListItem.p_clickListItem m_clickContactItem;

        public PhoneNo m_data;
        public ContactListItem()
        {
            InitializeComponent();
        }
        public void SetData(PhoneNo p)
        {
            m_data = p;
            // m_data is kept even when the number is null, so Phone can then return null while the
            // label keeps its previous text.
            if (p == null || p.phoneNo == null) return;

            // Digits 4 to 7 are hidden: 13812345678 becomes 138****5678, and a seven-digit 1234567
            // becomes 123****.
            if (p.phoneNo.Length >= 7)
            {
                ui_label.Text =(p.phoneNo.Substring(0, 3) + "****" + p.phoneNo.Substring(7));
            }
            else
            {
                ui_label.Text = p.phoneNo;
            }
        }

        public string SectionPhone()
        {
            if (m_data != null)
            {
                // The section code goes first; a null part adds nothing to the concatenation.
                return m_data.sectionCode + m_data.phoneNo;

            }
            return "";

        }
        public string Phone()
        {
            if (m_data != null)
            {

                return m_data.phoneNo;
            }
            return "";

        }

        private void onMouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colour is black at 5% opacity, a light grey over the white restored when the
            // mouse leaves.
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
            brush.Opacity = 0.05;
            this.Background = brush;
        }

        private void onMouseLeave(object sender, MouseEventArgs e)
        {
            this.Background = System.Windows.Media.Brushes.White;
        }

        private void onMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.m_clickContactItem != null)
            {
                this.m_clickContactItem(this);
            }
        }
    }
}
