/*
 * Acts as a TextBox but reports only a plain FrameworkElementAutomationPeer, so UI Automation no
 * longer exposes it as an editable text control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

/****************************************
 * 关闭TextBox添加Ctrl+V后，自动调用系统面板的问题
 * （Tablet刚升级Win8.1时有该问题发生）
 * 使用{TextBoxNoAutoKeyBoard}
 * xaml:xmlns:opt="clr-namespace:NS_CardExpress"
 * ****************************************/
namespace NS_CardExpress
{
    public class TextBoxNoAutoKeyBoard : TextBox
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }
    }
}
