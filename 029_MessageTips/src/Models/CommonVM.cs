namespace MessageTips.Models
{
    public class CommonVM
    {
        private static CommonVM instance;

        public static CommonVM GetInstance()
        {
            if (instance == null)
            {
                instance = new CommonVM();
            }
            return instance;
        }

        /// <summary>
        /// MessageVM is made first so its handlers are on IPCHelper before any message can arrive.
        /// </summary>
        public void StartIPCMonitor()
        {
            MessageVM.GetInstance();
            IPCHelper.GetInstance().StartMonitor();
        }
    }
}
