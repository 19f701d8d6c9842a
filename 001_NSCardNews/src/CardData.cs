/*
 * Keeps one shared NewsWindow, created on first request, and the news logger.
 */
namespace NS_CardNews
{
    public class CardData
    {
        static object g_newsWindow = null;
        public static log4net.ILog sm_log = NS_CardTools.Log.getLog("logger_news");
        public CardData()
        {
        }
        
        public static NewsWindow G_Window()
        {
            if( g_newsWindow == null) 
            {
                g_newsWindow = new NewsWindow();
            }

            return g_newsWindow as NewsWindow;
        }

        /// <summary>
        /// Only clears the reference, so the next G_Window call builds a new window.
        /// </summary>
        public static void Dispose()
        {
            g_newsWindow = null;
        }
    }
}
