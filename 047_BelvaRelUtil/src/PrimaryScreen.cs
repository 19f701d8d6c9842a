namespace BelvaRel
{
    /// <summary>
    /// Screen scale and DPI, read through ThumbnailWnd.PrimaryScreen.
    /// </summary>
    public class PrimaryScreen
    {
        public static int DpiX
        {
            get { return ThumbnailWnd.PrimaryScreen.DpiX; }
        }

        public static float ScaleX
        {
            get { return ThumbnailWnd.PrimaryScreen.ScaleX; }
        }
    }
}
