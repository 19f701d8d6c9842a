/*
 * Publishes one application-wide BrowserCommand instance through a static field.
 */
using System.Windows.Input;

namespace NS_Command
{
    public class GlobalCommands
    {
        // 全局命令
        public static ICommand BrowserCommand = new BrowserCommand();
    }
}
