namespace DalleDex.Common
{
    public class MainApp
    {
        /// <summary>
        /// False while the station itself runs a drag, so shaking then does not open the drop target.
        /// </summary>
        public static bool IsAllowShake = true;
    }
}
