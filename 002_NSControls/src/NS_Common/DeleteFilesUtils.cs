/*
 * Deletes a list of files from disk and builds a per-user data directory path from the current
 * user id.
 */
using System.Collections.Generic;
using System.IO;
using NS_CardTools;

namespace NS_Common
{
    public class DeleteFilesUtils
    {
        public static void DeleteCatcheData(string cardId, List<string> fileList)
        {
            if (fileList.Count <= 0)
                return;

            GetOldDataDir();

            foreach (string data in fileList)
            {
                FileInfo myFile = new FileInfo(data);
                // Paths that do not exist are skipped rather than treated as errors.
                if (myFile != null && myFile.Exists)
                {
                    myFile.Delete();
                }
            }
        }

        public static string GetOldDataDir()
        {
            string userId = IPC_Base.GetCurrentUserId();

            // A null or empty user id falls back to the fixed folder name useridEmpty; otherwise
            // the id is passed through CryptoUtil.GenAnonymous before use.
            if (userId == null || userId.Length <= 0)
            {
                userId = "useridEmpty";
            }
            else
            {
                userId = CryptoUtil.GenAnonymous(userId);
            }

            return GlobalTools.GetRootDir() + userId;
        }

    }
}
