/*
 * Binds one cache path, package name and groupId to an IndexService, so callers pass only
 * documents or queries. Update, Delete and DeleteByQuery forward directly. Search and GroupSearch
 * open a fresh reader, run the query and dispose the reader before returning, so each search sees
 * the writer's current contents, uncommitted changes included.
 */
using System;
using System.Collections.Generic;
using Lucene.Net.Search;

namespace LibSearchEngine.searchengine.manager.indexManager
{
    class PublicIndexManager
    {
        private string pkgName;
        private string groupId;
        private string cachePath;

        IndexService indexService = new IndexService();

        public PublicIndexManager(string cachePath, string pkgName, string groupId)
        {
            this.pkgName = pkgName;
            this.groupId = groupId;
            this.cachePath = cachePath;
        }

        internal bool Update(List<DocFileInfo> dataList)
        {
            return indexService.Update(cachePath, pkgName, groupId, dataList);
        }

        internal bool Delete(List<DocFileInfo> dataList)
        {
            return indexService.Delete(cachePath, pkgName, groupId, dataList);
        }

        internal bool DeleteByQuery(Query[] queries)
        {
            return indexService.DeleteByQuery(cachePath, pkgName, groupId, queries);
        }

        internal SearchDocResult Search(Query query, Filter filter, int size)
        {
            DateTime start = DateTime.UtcNow;
            if (indexService.OpenReader(cachePath, pkgName, groupId))
            {
                SearchDocResult resultContainer = indexService.Search(query, filter, size);
                indexService.CloseIndexSearcher();
                return resultContainer;
            }
            // Null here means the writer or reader could not be opened; IndexService.Search also
            // returns null when the search itself fails.
            return null;
        }

        internal List<SearchDocResult> GroupSearch(Query query, int size)
        {
            if (indexService.OpenReader(cachePath, pkgName, groupId))
            {
                List<SearchDocResult> resultContainers = indexService.GroupSearch(query, size);
                indexService.CloseIndexSearcher();
                return resultContainers;
            }
            // Null means the reader could not be opened, whereas an open reader with no matches
            // gives an empty list.
            return null;
        }

    }
}
