using DFSSearchPluginCommonModle;
using System.Windows.Media;

namespace DFSSearchWebPlugin
{
    /// <summary>
    /// One web result. SnCode and SnPos identify it in usage reports; Engine is the official
    /// engine of a forward link.
    /// </summary>
    public class WebFileInfo : BaseFileInfo
    {
        public string ForwardLink { get; set; }

        public string IcoPath { get; set; }

        public ImageSource ImageIcon { get; set; }

        public string SnCode { get; set; }

        public int SnPos { get; set; }

        public string Identity { get; set; }

        public string Engine { get; set; }
    }
}
