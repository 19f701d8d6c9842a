using System.Windows.Controls;

namespace FenlaNor.Controls
{
    /// <summary>
    /// Header button above a plug-in's top results; a click asks the host to show all of them.
    /// </summary>
    public class FileTypeHeaderButton : Button
    {
    }
}
