/*
 * For each of the two packages, the constructor builds a fixed array of PublicIndexManager shards
 * whose group ids also name their index directories. Writing goes through Init (one writer per
 * shard), then the Shard* methods, then Commit, and Uninit closes every writer that
 * IndexWriterService holds. Each public method blocks until every shard task has finished, then
 * returns a combined result: true only if every shard succeeded, or the merged hits for searches.
 * An unknown package name gives false or null, except in GroupSearchAsync, which always uses the
 * file package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LibSearchEngine.logger;
using LibSearchEngine.searchengine.manager.util;
using LibSearchEngine.service;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;

namespace LibSearchEngine.searchengine.manager.indexManager
{
    /// <summary>
    /// Spreads each package's documents over SHARD_NUM groups by id and runs every operation on the
    /// shards in parallel; searches merge the shards' hits by score.
    /// </summary>
    class IndexExecutorManager
    {
        /// <summary>
        /// The shard chosen for an id is computed from this count, so indexes already on disk were
        /// split using whatever value was in force when they were written.
        /// </summary>
        private const int SHARD_NUM = 2;
        /// <summary>
        /// Upper limit on how many category groups GroupSearchAsync returns.
        /// </summary>
        private const int SEARCH_TAG_SIZE_MAX = 11;
        /// <summary>
        /// Only these packages get shards, so any other pkgName makes the shard methods return
        /// early.
        /// </summary>
        private static readonly string[] PKG_NAMES = { Constant.SEARCH_FILE_INDEX, Constant.SEARCH_GALLERY_INDEX };

        private string cachePath;
        /// <summary>
        /// Maps a package name to its SHARD_NUM managers. It is filled once in the constructor and
        /// only read afterwards, and each array element doubles as the lock object in RunOnShards.
        /// </summary>
        private Dictionary<string, PublicIndexManager[]> shardManagers = new Dictionary<string, PublicIndexManager[]>();

        public IndexExecutorManager(string cachePath)
        {
            this.cachePath = cachePath;
            foreach (string pkgName in PKG_NAMES)
            {
                PublicIndexManager[] shards = new PublicIndexManager[SHARD_NUM];
                for (int i = 0; i < SHARD_NUM; i++)
                {
                    // The group id "pkg_i" serves both as the writer key in IndexWriterService and
                    // as the last directory of the index path.
                    shards[i] = new PublicIndexManager(cachePath, pkgName, GetGroupId(pkgName, i));
                }
                shardManagers[pkgName] = shards;
            }
        }

        private static string GetGroupId(string pkgName, int shard)
        {
            return pkgName + "_" + shard;
        }

        /// <summary>
        /// Only shards whose index already exists on disk are checked, so a missing index counts as
        /// fine. Any exception during the check reports false.
        /// </summary>
        public bool CheckIndex()
        {
            try
            {
                foreach (string pkgName in PKG_NAMES)
                {
                    for (int i = 0; i < SHARD_NUM; i++)
                    {
                        using (Directory dir = FSDirectory.Open(IndexWriterService.GetIndexPath(cachePath, pkgName, GetGroupId(pkgName, i))))
                        {
                            // Returns false at the first shard whose check is not clean, and the
                            // shards after it are not checked.
                            if (DirectoryReader.IndexExists(dir) && !new Lucene.Net.Index.CheckIndex(dir).DoCheckIndex().Clean)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                LoggerUtil.Error("[LibSearchEngineCom] check index failed");
                return false;
            }
        }

        /// <summary>
        /// Every shard is tried even after one fails, so the writers that did open stay open. The
        /// result is false if any open failed, and OpenWriter reuses writers that are already open.
        /// </summary>
        public bool Init()
        {
            bool opened = true;
            foreach (string pkgName in PKG_NAMES)
            {
                for (int i = 0; i < SHARD_NUM; i++)
                {
                    // &= keeps a single false from being overwritten by later successes.
                    opened &= IndexWriterService.Instance.OpenWriter(cachePath, pkgName, GetGroupId(pkgName, i));
                }
            }
            return opened;
        }

        /// <summary>
        /// Closes every writer in the shared service, not only the shards of this manager.
        /// </summary>
        public void Uninit()
        {
            IndexWriterService.Instance.CloseWriters();
        }

        /// <summary>
        /// Splits fileList by id hash and runs the update on each non-empty part in parallel.
        /// </summary>
        public bool ShardUpdateAsync(string pkgName, List<DocFileInfo> fileList)
        {
            return RunByShard(pkgName, fileList, (shard, shardList) => shard.Update(shardList));
        }

        public bool ShardDeleteAsync(string pkgName, List<DocFileInfo> fileList)
        {
            return RunByShard(pkgName, fileList, (shard, shardList) => shard.Delete(shardList));
        }

        public bool ShardDeleteByQueryAsync(string pkgName, Query[] queries)
        {
            PublicIndexManager[] shards;
            if (!shardManagers.TryGetValue(pkgName, out shards))
            {
                return false;
            }
            // A query cannot be routed to a shard by id, so every shard runs it, and all of them
            // must succeed.
            return RunOnShards(shards, i => shards[i].DeleteByQuery(queries)).All(done => done);
        }

        public SearchDocResult SearchAsync(Query query, Filter filter, int size, string pkgName)
        {
            PublicIndexManager[] shards;
            if (!shardManagers.TryGetValue(pkgName, out shards))
            {
                return null;
            }
            // Shards that return null are ignored; if all of them do, the whole search returns
            // null.
            SearchDocResult[] results = RunOnShards(shards, i => shards[i].Search(query, filter, size)).Where(result => result != null).ToArray();
            if (results.Length == 0)
            {
                return null;
            }
            SearchDocResult resultContainer = new SearchDocResult();
            // HitNum sums the shard totals, while DocList keeps only the best size hits by score
            // across shards. Example: with size 10 and 10 hits from each shard, the 20 merged docs
            // are sorted by score and cut to 10.
            resultContainer.HitNum = results.Sum(result => result.HitNum);
            resultContainer.DocList = results.SelectMany(result => result.DocList).OrderByDescending(doc => doc.Score).Take(size).ToList();
            return resultContainer;
        }

        /// <summary>
        /// Groups the file index by category; a category found in several shards becomes one group.
        /// </summary>
        public List<SearchDocResult> GroupSearchAsync(Query query, int size)
        {
            // Uses the indexer, not TryGetValue, which is safe here because the file package is
            // always in PKG_NAMES.
            PublicIndexManager[] shards = shardManagers[Constant.SEARCH_FILE_INDEX];
            List<SearchDocResult>[] results = RunOnShards(shards, i => shards[i].GroupSearch(query, size));
            if (results.All(result => result == null))
            {
                return null;
            }
            // Groups with the same QueryType from different shards merge, with summed hit counts
            // and their docs re-ranked to the top size. Groups are then ordered by their best doc
            // score (an empty group ranks as 0), and only the first SEARCH_TAG_SIZE_MAX are kept.
            return results.Where(result => result != null).SelectMany(result => result)
                .GroupBy(group => group.QueryType)
                .Select(groups => new SearchDocResult
                {
                    QueryType = groups.Key,
                    HitNum = groups.Sum(group => group.HitNum),
                    DocList = groups.SelectMany(group => group.DocList).OrderByDescending(doc => doc.Score).Take(size).ToList()
                })
                .OrderByDescending(group => group.DocList.Count > 0 ? group.DocList[0].Score : 0f)
                .Take(SEARCH_TAG_SIZE_MAX)
                .ToList();
        }

        /// <summary>
        /// Commits every writer the shared service holds; a commit is not scoped to one package.
        /// </summary>
        public bool Commit()
        {
            return IndexWriterService.Instance.Commit();
        }

        private bool RunByShard(string pkgName, List<DocFileInfo> fileList, Func<PublicIndexManager, List<DocFileInfo>, bool> action)
        {
            PublicIndexManager[] shards;
            if (!shardManagers.TryGetValue(pkgName, out shards))
            {
                return false;
            }
            // All buckets are built before any shard runs, so a failure while hashing ids aborts
            // the call before anything is written.
            List<DocFileInfo>[] shardLists = new List<DocFileInfo>[SHARD_NUM];
            try
            {
                for (int i = 0; i < SHARD_NUM; i++)
                {
                    shardLists[i] = new List<DocFileInfo>();
                }
                foreach (DocFileInfo fileInfo in fileList)
                {
                    // The hash of the id picks the bucket, so the same id always goes to the same
                    // shard for a given SHARD_NUM.
                    shardLists[IdUtil.GetMD5WithString(fileInfo.Id, SHARD_NUM)].Add(fileInfo);
                }
            }
            catch (Exception)
            {
                LoggerUtil.Error("[LibSearchEngineCom] shard files failed");
                return false;
            }
            // An empty bucket counts as success without calling its shard.
            return RunOnShards(shards, i => shardLists[i].Count == 0 || action(shards[i], shardLists[i])).All(done => done);
        }

        // a shard's IndexService holds the searcher of the call in progress, so one call per shard at a time
        private static T[] RunOnShards<T>(PublicIndexManager[] shards, Func<int, T> action)
        {
            // One task is started per shard. The lock makes a second call on the same shard wait
            // for the first to finish, while different shards still run concurrently.
            Task<T>[] tasks = Enumerable.Range(0, shards.Length).Select(i => Task.Run(() =>
            {
                lock (shards[i])
                {
                    return action(i);
                }
            })).ToArray();
            // An exception thrown inside a shard action surfaces here wrapped in an
            // AggregateException.
            Task.WaitAll(tasks);
            return tasks.Select(task => task.Result).ToArray();
        }
    }
}
