namespace DalleDex.Common
{
    public class GlobalStateManager
    {
        private static GlobalStateManager instance;

        public static GlobalStateManager GetInstance()
        {
            if (instance == null)
            {
                instance = new GlobalStateManager();
            }
            return instance;
        }

        /// <summary>
        /// True while an item is being dragged out of the station, so the drag is not taken back in.
        /// </summary>
        public bool IsFileDraggingOut { get; set; }
    }
}
