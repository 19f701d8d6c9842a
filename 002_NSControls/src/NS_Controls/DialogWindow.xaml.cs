/*
 * Declares IArrangeWindow, the contract a window offers for default size and orientation.
 */
using System.Windows;

namespace NS_Controls
{
    public interface IArrangeWindow
    {
        void ShowMaximizedBtn(bool isShow);
        bool Horizontal { get; set; }
        Size GetDefaultSize();
        void FreshWindow();
    }
}
