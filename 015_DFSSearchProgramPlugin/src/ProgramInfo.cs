using System;
using System.Windows.Media;
using DFSSearchPluginCommonModle;
using FenlaNor.Infrastructure.Helper;
using FenlaNor.Infrastructure.Image;

namespace DFSSearchProgramPlugin
{
    /// <summary>
    /// One program result. ExePath is the file the program runs (a shortcut's target); LogoPath is
    /// a UWP app's logo.
    /// </summary>
    public class ProgramInfo : BaseFileInfo
    {
        public string ExePath { get; set; }

        public string LogoPath { get; set; }

        public Lazy<ImageSource> ImageIcon { get; set; }

        public ImageSource Icon()
        {
            return ImageLoader.Load(LogoPath);
        }

        /// <summary>
        /// The icon of the file at path, or the error image when it cannot be loaded.
        /// </summary>
        public ImageSource SetImage(string path)
        {
            try
            {
                return ImageLoader.Load(path);
            }
            catch (Exception e)
            {
                Logger.Error("Load program icon failed: " + e.Message);
                return ImageLoader.GetErrorImage();
            }
        }
    }
}
