/*
 * Shared constants for output subfolders, file extensions and a registry path, plus the size and
 * text direction used for top windows.
 */
using PenUtils;
using System.Windows;

namespace PenKit.Utils
{
    public class Consts
    {
        public const string PenKitPictureSubDirectory = "GALVORIOPenPictures";
        public const string PenKitPdfSubDirectory = "GALVORIOPenDocuments";
        public const string PenKitPictureExtension = "jpg";
        public const string PenKitPdfExtension = "pdf";
        public const double TopWindowScale = 0.25;
        public const string PenKitRootRegistryKey = @"Software\Galvorio\PenKit";

        /// <summary>
        /// A quarter of the primary screen, read again on each access: a 1920 by 1080 screen gives
        /// 480 by 270.
        /// </summary>
        public static double TopWindowHeight => SystemParameters.PrimaryScreenHeight * TopWindowScale;

        public static double TopWindowWidth => SystemParameters.PrimaryScreenWidth * TopWindowScale;

        /// <summary>
        /// Right to left only when LanguageManager.IsArLanguage is true for the current language.
        /// </summary>
        public static FlowDirection DefaultFlowDirection => LanguageManager.IsArLanguage(LanguageManager.GetCurrentLanguage()) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
    }
}
