/*
 * Defines the record types that go into and come out of the search engine, and a facade,
 * IndexManager, that forwards each call to an IndexExecutorManager built from a cache path.
 * Callers pass lists of DocFileInfo to update or delete documents, and they get SearchDocResult
 * objects back from searches. The package name is passed straight through to the executor for the
 * update, delete and single-search calls. Only the cachePath constructor creates the executor, so
 * every other IndexManager member needs an instance built that way.
 */
using System.Collections.Generic;
using LibSearchEngine.analyzer;
using LibSearchEngine.searchengine.manager.util;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Search.Grouping;
using Lucene.Net.Util;
namespace LibSearchEngine
{
    /// <summary>
    /// Holds the fields of one indexed file as plain settable properties; nothing here checks or
    /// normalises their values.
    /// </summary>
    public class DocFileInfo
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 文件所在的磁盘标志
        /// </summary>
        public string DiskName { get; set; }

        /// <summary>
        /// 文件父ID
        /// </summary>
        public string Pid { get; set; }

        /// <summary>
        /// 文件内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        public float Score { get; set; }

    }
    public class SearchDocResult
    {
        public SearchDocResult()
        {
        }

        private int hitNum;

        public int HitNum
        {
            get { return hitNum; }
            set { hitNum = value; }
        }

        private List<DocFileInfo> docList;

        public List<DocFileInfo> DocList
        {
            get { return docList; }
            set { docList = value; }
        }

        private int queryType;

        public int QueryType
        {
            get { return queryType; }
            set { queryType = value; }
        }

    }
    public class IndexManager
    {
        /// <summary>
        /// Kept alongside the executor, which receives the same path; no member shown here reads
        /// it.
        /// </summary>
        private string cachePath;
        private LibSearchEngine.searchengine.manager.indexManager.IndexExecutorManager indexExecutorManager;

        public IndexManager()
        {
        }
        /// <summary>
        /// Creates the executor that owns the index state for the given cache path; Init is called
        /// separately.
        /// </summary>
        public IndexManager(string cachePath)
        {
            this.cachePath = cachePath;
            this.indexExecutorManager = new LibSearchEngine.searchengine.manager.indexManager.IndexExecutorManager(cachePath);
        }


        public bool CheckIndex()
        {

            return this.indexExecutorManager.CheckIndex();

        }

        public bool Init()
        {

            return this.indexExecutorManager.Init();

        }

        public void Uninit()
        {
            this.indexExecutorManager.Uninit();
        }

        /// <summary>
        /// Passes the executor's shard update result straight back to the caller as a bool.
        /// </summary>
        public bool Update(string pkgName, List<DocFileInfo> fileList)
        {
            return this.indexExecutorManager.ShardUpdateAsync(pkgName, fileList);
        }

        public bool Delete(string pkgName, List<DocFileInfo> fileList)
        {
            return this.indexExecutorManager.ShardDeleteAsync(pkgName, fileList);
        }

        /// <summary>
        /// Removes documents matching any of the given Lucene queries within the named package, as
        /// decided by the executor.
        /// </summary>
        public bool DeleteByQuery(string pkgName, Query[] queries)
        {

            return this.indexExecutorManager.ShardDeleteByQueryAsync(pkgName, queries);

        }

        /// <summary>
        /// The filter, result count and package name go unchanged to the executor; hit count and
        /// document list come back in one SearchDocResult.
        /// </summary>
        public SearchDocResult Search(Query query, Filter filter, int size, string pkgName)
        {
            return this.indexExecutorManager.SearchAsync(query, filter, size, pkgName);
        }

        /// <summary>
        /// Unlike Search, this takes no package name or filter and returns a list of results.
        /// </summary>
        public List<SearchDocResult> GroupSearch(Query query, int size)
        {
            return this.indexExecutorManager.GroupSearchAsync(query, size);
        }

        public bool Commit()
        {
            return this.indexExecutorManager.Commit();
        }

        /// <summary>
        /// Makes the same Uninit call as the public Uninit method, so calling both runs the
        /// executor's Uninit twice.
        /// </summary>
        protected virtual void Dispose()
        {
            this.indexExecutorManager.Uninit();
        }

    }



}
