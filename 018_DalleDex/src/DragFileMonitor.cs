/*
 * Watches files and folders registered through AddFileMonitor and forwards their changes and
 * deletions to one ItemViewCollection. Each registration adds a FileSystemWatcher to watcherList
 * and its path to fullPathList at the same index, and its parent folder to dirPath. Events are
 * filtered against those lists, then handled one at a time under locker. ReleaseFileMonitor
 * disposes every watcher and drops the collection, after which ChangeFile and DeleteFile do
 * nothing.
 */
using DalleDex.Common;
using DalleDex.Items;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace DalleDex
{
    public class DragFileMonitor
    {
        public ItemViewCollection itemViewCollection;
        List<FileSystemWatcher> watcherList = new List<FileSystemWatcher>();
        /// <summary>
        /// The values are milliseconds. Delete and rename handlers poll every 20, so at most 200 /
        /// 20 = 10 checks; the change handler sleeps the full 200 under the lock.
        /// </summary>
        const int WAIT_TOTAL_TIME = 200;
        const int WAIT_SLEEP_TIME = 20;
        object locker = new object();
        /// <summary>
        /// Distinct parent folders of registered paths, e.g. C:\docs for C:\docs\a.txt, and C:\ for
        /// C:\docs.
        /// </summary>
        List<string> dirPath = new List<string>(); 
        /// <summary>
        /// Registered paths in watcherList order, so index i in one list matches index i in the
        /// other.
        /// </summary>
        List<string> fullPathList = new List<string>();
                
        public DragFileMonitor(ItemViewCollection collection)
        {
            itemViewCollection = collection;
        }

        // 文件改变
        private void ChangeFile(string filePath)
        {
            // A null collection means ReleaseFileMonitor already ran; events still waiting on the
            // lock stop here.
            if (itemViewCollection == null || !itemViewCollection.isWork)
            {
                return;
            }
            Logger.Debug("[TransferStation] proc been changed file: " + filePath);

            itemViewCollection.ProcChangedFile(filePath);
        }

        private void DeleteFile(string filePath)
        {
            if (itemViewCollection == null || !itemViewCollection.isWork)
            {
                return;
            }
            Logger.Debug("[TransferStation] proc been deleted file " + filePath);

            // The returned indices are used as positions in watcherList, so they must follow
            // AddFileMonitor's registration order.
            List<int> childrenIdx = itemViewCollection.ProcDeletedFile(filePath);

            for (int i = 0; i < childrenIdx.Count; i++)
            {
                Logger.Debug("[TransferStation] deleted file idx is " + childrenIdx[i].ToString());
                // 删除监控
                watcherList[childrenIdx[i]].EnableRaisingEvents = false;
            } 

            // The selection count is refreshed, and any checked collection left with exactly two
            // items gets its first item checked.
            MainControl.Instance().SelectNum = MainControl.Instance().DicCheckedInfoCollection.Count;
            foreach (CommonFileInfo info in MainControl.Instance().DicCheckedInfoCollection.Keys)
            {
                ItemViewCollection collection;
                MainControl.Instance().DicCheckedInfoCollection.TryGetValue(info, out collection);
                if (collection.itemViewCollectionModel.ListItem.Count == 2)
                {
                    collection.itemViewCollectionModel.ListItem[0].itemViewModel.ItemChecked = true;
                }
            }
        }

        /// <summary>
        /// 实时检查路径是否依然存在
        /// </summary>
        /// <returns></returns>
        public bool CheckItemViewCollectionStatus()
        {
            // Returns isWork only while at least one recorded folder exists. Otherwise, including
            // when dirPath is empty, isWork is set false.
            bool isExistsDir = false;
            foreach(var item in dirPath)
            {
                if(Directory.Exists(item))
                {
                    isExistsDir = true;
                }
            }
            if(isExistsDir)
            {
                return itemViewCollection.isWork;
            }
            else
            {
                itemViewCollection.isWork = false;
                return itemViewCollection.isWork;
            }
        }

        private string GetMonitorPath(string eventPath)
        {
            // Matching is by substring in registration order, so the first contained registered
            // path wins; e.g. C:\docs matches C:\docs\sub\b.txt. An empty result makes callers
            // ignore the event.
            for (int i = 0; i < fullPathList.Count; i++)
            {
                if (eventPath.Contains(fullPathList[i]))
                {
                    return fullPathList[i];
                }
            }

            return string.Empty;
        }

        private void ProcChangedFile(object source, FileSystemEventArgs e)
        {
            bool isMonitor = false;
            foreach (var item in dirPath)
            {
                if(e.FullPath.Contains(item))
                {
                    isMonitor = true;
                    break;
                }
            }
            if(!isMonitor)
            {
                return;
            }

            string monitorPath = GetMonitorPath(e.FullPath);
            if (string.IsNullOrEmpty(monitorPath))
            {
                return;
            }

            // 对于多个线程的处理需要控制，不然对象不能及时释放,临时方案
            lock (locker)
            {
                // The registered path is passed, not e.FullPath, so a change inside a watched
                // folder is reported as that folder. Sleeping inside the lock delays the next
                // event by 200 ms.
                ChangeFile(monitorPath);
                System.Threading.Thread.Sleep(WAIT_TOTAL_TIME);
            }
        }

        private void ProcRenamedFile(object source, RenamedEventArgs e)
        {
            bool isMonitor = false;
            foreach (var item in dirPath)
            {
                if (e.OldFullPath.Contains(item))
                {
                    isMonitor = true;
                    break;
                }
            }
            if (!isMonitor)
            {
                return;
            }
            if (string.IsNullOrEmpty(GetMonitorPath(e.OldFullPath)))
            {
                return;
            }
            // 对于多个线程的处理需要控制，不然对象不能及时释放,临时方案
            lock (locker)
            {
                // 重命名 可能是删除造成的
                for (int waitTime = 0; waitTime < WAIT_TOTAL_TIME; waitTime += WAIT_SLEEP_TIME)
                {
                    // If OldFullPath exists again within the wait, the rename counts as a change;
                    // otherwise it counts as a deletion.
                    if (File.Exists(e.OldFullPath))
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(WAIT_SLEEP_TIME);
                }

                if (File.Exists(e.OldFullPath))
                {
                    ChangeFile(e.OldFullPath);
                }
                else
                {
                    DeleteFile(e.OldFullPath);
                }
            }
        }

        private void ProcDeletedFile(object source, FileSystemEventArgs e)
        {
            bool isMonitor = false;
            foreach (var item in dirPath)
            {
                if (e.FullPath.Contains(item))
                {
                    isMonitor = true;
                    break;
                }
            }
            if (!isMonitor)
            {
                return;
            }
            if (string.IsNullOrEmpty(GetMonitorPath(e.FullPath)))
            {
                return;
            }
            // 对于多个线程的处理需要控制，不然对象不能及时释放,临时方案
            lock (locker)
            {
                // A delete followed by the file reappearing within 200 ms is handled as a change
                // rather than a removal.
                for (int waitTime = 0; waitTime < WAIT_TOTAL_TIME; waitTime += WAIT_SLEEP_TIME)
                {
                    if (File.Exists(e.FullPath))
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(WAIT_SLEEP_TIME);
                }

                if (File.Exists(e.FullPath))
                {
                    Logger.Debug("[TransferStation] delete file while save");
                    ChangeFile(e.FullPath);
                }
                else
                {
                    DeleteFile(e.FullPath);
                }
            }
        }

        public int AddFileMonitor(string filePath)
        {
            if (watcherList == null || fullPathList == null)
            {
                Logger.Error("[TransferStation] file monitor init failed");
            }

            FileSystemWatcher watcher = new FileSystemWatcher();
            if (watcher == null)
            {
                return -1;
            }

            bool isDirHandle = Directory.Exists(filePath);
            // The path is everything up to and including the first backslash, e.g. C:\ for
            // C:\docs\a.txt, so the drive is watched and the handlers' filtering selects events.
            watcher.Path = filePath.Substring(0, filePath.IndexOf('\\') + 1);
            if (!isDirHandle)
            {
                if (!File.Exists(filePath))
                {
                    return -1;
                }

                // With subdirectories included, a same-named file elsewhere under the root also
                // fires, and GetMonitorPath rejects it.
                watcher.Filter = Path.GetFileName(filePath);
            }

            watcher.NotifyFilter |= NotifyFilters.Size; // is depend on client's software
            watcher.Changed += ProcChangedFile;
            watcher.Deleted += ProcDeletedFile;
            watcher.Renamed += ProcRenamedFile;
            watcher.EnableRaisingEvents = true;
            watcher.IncludeSubdirectories = true;
            watcherList.Add(watcher);

            string dirName = string.Empty;
            // GetDirectoryName returns null for a root such as C:\, so the path itself is
            // recorded.
            if (Path.GetDirectoryName(filePath) != null)
            {
                dirName = Path.GetDirectoryName(filePath);
            }
            else
            {
                dirName = filePath;
            }

            if (!dirPath.Contains(dirName))
            {
                dirPath.Add(dirName);
            }
            // This is added alongside watcherList, keeping the indices aligned. A return of 0
            // means success, and -1 means the path was neither an existing folder nor an existing
            // file.
            fullPathList.Add(filePath);
            return 0;
        }

        public void ReleaseFileMonitor()
        {
            lock (locker)
            {
                int i = 0;
                foreach (FileSystemWatcher watcher in watcherList)
                {
                    // Watchers already disabled by DeleteFile are skipped. If no recorded folder
                    // still exists, the collection drops the path at the same index i.
                    if (watcher.EnableRaisingEvents)
                    {
                        bool isNeedDelete = false;
                        foreach(var item in dirPath)
                        {
                            if(Directory.Exists(item))
                            {
                                isNeedDelete = true;
                                break;
                            }
                        }

                        // 删除该模块
                        if (!isNeedDelete)
                        {
                            itemViewCollection.ProcDeletedFile(fullPathList[i]);
                        }
                    }

                    watcher.EnableRaisingEvents = false;
                    watcher.Dispose();
                    i++;
                }

                watcherList.Clear();
                // Later event handlers see null and return early.
                itemViewCollection = null;
            }
        }
    }
}
