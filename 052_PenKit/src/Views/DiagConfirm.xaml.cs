/*
 * WPF user control code-behind that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PenKit.Views
{
    public partial class DiagConfirm : UserControl
    {
        public DiagConfirm()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }

}
