/*
 * Wraps Lucene.Net indexing and searching for one index group, using the writer that
 * IndexWriterService.Instance keeps under groupId once OpenWriter succeeds. Update turns
 * DocFileInfo items into Lucene documents with stored fields, and Search and GroupSearch read
 * those fields back into new DocFileInfo objects. Searching needs OpenReader first, which puts a
 * reader opened on the group's writer into the indexSearcher field; CloseIndexSearcher disposes
 * that reader afterwards. Failures are caught, logged through LoggerUtil.Error and turned into
 * false or null results.
 */
using System;
using System.Collections.Generic;
using Lucene.Net.Search;
using Lucene.Net.Search.Grouping;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using Lucene.Net.Util;
using LibSearchEngine.logger;

namespace LibSearchEngine.searchengine.manager.indexManager
{
    class IndexService
    {
        //indexWriter indexSearcher
        private IndexWriter indexWriter = null;
        private IndexSearcher indexSearcher = null;
        /// <summary>
        /// Passed as the group count to GroupingSearch.Search, so one GroupSearch call returns at
        /// most 11 categories.
        /// </summary>
        private const int SEARCH_TAG_SIZE_MAX = 11;

        public IndexWriter IndexWriter
        {
            get
            {
                return indexWriter;
            }

            set
            {
                indexWriter = value;
            }
        }

        public IndexSearcher IndexSearcher
        {
            get
            {
                return indexSearcher;
            }

            set
            {
                indexSearcher = value;
            }
        }

        /**
        * 创建索引
        */
        public bool Update(string cachePath, string pkgName, string groupId, List<DocFileInfo> dataList)
        {
            // The && short-circuits: if OpenWriter fails, no writer is fetched and false is
            // returned. Nothing here commits, but readers opened from the same writer, as
            // OpenReader does, still see the changes.
            return IndexWriterService.Instance.OpenWriter(cachePath, pkgName, groupId) &&
                   Update(IndexWriterService.Instance.GetIndexWriter(groupId), dataList);
        }

        public bool Update(IndexWriter idxWriter, List<DocFileInfo> dataList)
        {
            try
            {
                // A null writer gives false before dataList is touched; a null dataList throws
                // inside the try and is logged as a failure.
                if (idxWriter == null)
                {
                    return false;
                }

                // Documents are written one at a time, so if one throws, those before it stay in
                // the writer while the method returns false.
                foreach (DocFileInfo fileInfo in dataList)
                {
                    var doc = new Lucene.Net.Documents.Document();
                    // Stored, so DocToFileInfo can read them back from a hit.
                    doc.Add(new StringField("id", fileInfo.Id, Lucene.Net.Documents.Field.Store.YES));
                    doc.Add(new StringField("pid", fileInfo.Pid, Lucene.Net.Documents.Field.Store.YES));
                    doc.Add(new StringField("category", fileInfo.Category, Lucene.Net.Documents.Field.Store.YES));
                    // name is analyzed into words, while full_name keeps the whole lowercased name
                    // as one term, e.g. "Report.PDF" becomes the single term "report.pdf".
                    doc.Add(new TextField("name", fileInfo.Name, Lucene.Net.Documents.Field.Store.YES));
                    string curName = fileInfo.Name.ToLower();
                    doc.Add(new StringField("full_name", curName, Lucene.Net.Documents.Field.Store.YES));
                    // The reversed copy, e.g. "report.pdf" becomes "fdp.troper", lets a match on
                    // the end of a name be written as a prefix match on revfull_name.
                    string revName = Reserver(curName);
                    doc.Add(new StringField("revfull_name", revName, Lucene.Net.Documents.Field.Store.YES));
                    doc.Add(new StringField("diskname", fileInfo.DiskName, Lucene.Net.Documents.Field.Store.YES));
                    doc.Add(new TextField("content", fileInfo.Content, Lucene.Net.Documents.Field.Store.YES));

                    // has id, Add or Update;
                    // hasn't id, Add.
                    idxWriter.UpdateDocument(new Term("id", fileInfo.Id), doc);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.Error("[LibSearchEngineCom] Update index failed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the characters of s in reverse order; an empty string gives an empty string.
        /// </summary>
        private String Reserver(String s)
        {
            char[] arr = s.ToCharArray();
            Array.Reverse(arr);
            return new String(arr);
        }

        /// <summary>
        /// Deletes each listed item by its id term, and ids that match nothing are ignored. Unlike
        /// DeleteByQuery, this makes no commit, and a failed OpenWriter returns false without
        /// logging.
        /// </summary>
        public bool Delete(string cachePath, string pkgName, string groupId, List<DocFileInfo> dataList)
        {
            try
            {
                if (IndexWriterService.Instance.OpenWriter(cachePath, pkgName, groupId))
                {
                    foreach (DocFileInfo fileInfo in dataList)
                    {
                        Term term = new Term("id", fileInfo.Id);
                        IndexWriterService.Instance.GetIndexWriter(groupId).DeleteDocuments(term);
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                LoggerUtil.Error("[LibSearchEngineCom] Delete index failed");
            }
            return false;
        }

        // delete by Query
        public bool DeleteByQuery(string cachePath, string pkgName, string groupId, Query[] queries)
        {
            try
            {
                if (IndexWriterService.Instance.OpenWriter(cachePath, pkgName, groupId))
                {
                    // A document matching any one of the queries is deleted, and Commit then makes
                    // the deletion durable in the index directory.
                    IndexWriterService.Instance.GetIndexWriter(groupId).DeleteDocuments(queries);
                    IndexWriterService.Instance.GetIndexWriter(groupId).Commit();
                    return true;
                }
            }
            catch (Exception)
            {
                LoggerUtil.Error("[LibSearchEngineCom] Delete index by Query failed");
            }
            return false;
        }

        /// <summary>
        /// Fills the target from the document's stored fields.
        /// </summary>
        public void DocToFileInfo(Document doc, DocFileInfo contentIdxInfo)
        {
            // A field missing from the document leaves null in the target. Score is set by the
            // caller, and content is stored but not copied, so result entries carry these five
            // fields plus Score.
            contentIdxInfo.Id = doc.Get("id");
            contentIdxInfo.Pid = doc.Get("pid");
            contentIdxInfo.Category = doc.Get("category");
            contentIdxInfo.Name = doc.Get("name");
            contentIdxInfo.DiskName = doc.Get("diskname");
        }

        /// <summary>
        /// Returns null both when no reader is open and when the search throws. A query that
        /// matches nothing gives a result with HitNum 0 and an empty DocList.
        /// </summary>
        public SearchDocResult Search(Query query, Filter filter, int size)
        {
            SearchDocResult resultContainer = new SearchDocResult();
            List<DocFileInfo> returnDatas = new List<DocFileInfo>();
            try
            {
                if (indexSearcher != null)
                {
                    TopDocs topDocs = indexSearcher.Search(query, filter, size);
                    // TotalHits counts every match, not only the collected ones. For example, 250
                    // matches with size 20 give HitNum 250 and 20 DocList entries, while 5 matches
                    // give 5 of each.
                    int hitNum = topDocs.TotalHits;
                    resultContainer.HitNum = hitNum;
                    int hits = Math.Min(size, hitNum);
                    ScoreDoc[] scoreDocs = topDocs.ScoreDocs;

                    for (int i = 0; i < hits; i++)
                    {
                        // Loads the hit's stored fields by its internal document number.
                        Document doc = indexSearcher.Doc(scoreDocs[i].Doc);
                        DocFileInfo fileInfo = new DocFileInfo();
                        fileInfo.Score = scoreDocs[i].Score;
                        DocToFileInfo(doc, fileInfo);
                        returnDatas.Add(fileInfo);
                    }

                    resultContainer.DocList = returnDatas;
                    return resultContainer;
                }
            }
            catch (Exception)
            {
                LoggerUtil.Error("[LibSearchEngineCom] Type search failed");
            }
            return null;
        }

        public List<SearchDocResult> GroupSearch(Query query, int size)
        {
            List<SearchDocResult> resultContainers = new List<SearchDocResult>();
            try
            {
                if (indexSearcher != null)
                {
                    // With relevance sorting, groups are ordered by their best-scoring hit and
                    // each group keeps its top size documents.
                    Sort sort = Sort.RELEVANCE;

                    GroupingSearch groupingSearch = new GroupingSearch("category");
                    groupingSearch.SetGroupSort(sort);
                    groupingSearch.SetGroupDocsLimit(size);
                    // Caches up to 48 MB of the first pass, scores included, so the second pass
                    // can replay it instead of searching the index again.
                    groupingSearch.SetCachingInMB(48, true);
                    ITopGroups<Object> topGroups = groupingSearch.Search(indexSearcher, query, 0, SEARCH_TAG_SIZE_MAX);
                    int totalHits = topGroups.TotalHitCount;
                    for (int i = 0; i < topGroups.Groups.Length; i++)
                    {
                        SearchDocResult resuleContainer = new SearchDocResult();

                        // Grouping on a string field yields BytesRef group values, which is why
                        // this cast holds for category.
                        IGroupDocs<BytesRef> groupDocs = (IGroupDocs<BytesRef>) topGroups.Groups[i];
                        string chTag = groupDocs.GroupValue.Utf8ToString();
                        // The category text must parse as an integer, e.g. "3" gives QueryType 3;
                        // any other text throws, and the whole call returns null.
                        resuleContainer.QueryType = Int32.Parse(chTag);


                        ScoreDoc[] scoreDocs = groupDocs.ScoreDocs;
                        resuleContainer.HitNum = groupDocs.TotalHits;
                        // process scoreDocs to FileDocs.
                        int hits = Math.Min(size, resuleContainer.HitNum);

                        List<DocFileInfo> returnDatas = new List<DocFileInfo>();
                        for (int j = 0; j < hits; j++)
                        {
                            Document doc = indexSearcher.Doc(scoreDocs[j].Doc);
                            DocFileInfo fileInfo = new DocFileInfo();
                            fileInfo.Score = scoreDocs[j].Score;
                            DocToFileInfo(doc, fileInfo);
                            returnDatas.Add(fileInfo);
                        }
                        resuleContainer.DocList = returnDatas;
                        resultContainers.Add(resuleContainer);
                    }
                }
                // With no open reader this returns an empty list, not null as Search does.
                return resultContainers;
            }
            catch (Exception)
            {
                LoggerUtil.Error("[LibSearchEngineCom] GroupSearch failed");
                return null;
            }
        }

        public void CloseIndexWriter()
        {
            if (indexWriter != null)
            {
                try
                {
                    indexWriter.Dispose();
                }                
                catch (Exception)
                {
                    LoggerUtil.Error("[LibSearchEngineCom] closed indexWriter failed");
                }
                finally
                {
                    // Clearing the field in finally means that even after a failed Dispose, a
                    // second call finds no writer to close.
                    indexWriter = null;
                }
            }
        }

        /// <summary>
        /// Opens the reader on the writer with applyAllDeletes true, so it sees uncommitted adds
        /// and deletes. Each call replaces indexSearcher with a new searcher, so callers pair it
        /// with CloseIndexSearcher, as PublicIndexManager does.
        /// </summary>
        public bool OpenReader(string cachePath, string pkgName, string groupId)
        {
            try
            {
                if (IndexWriterService.Instance.OpenWriter(cachePath, pkgName, groupId))
                {
                    DirectoryReader ireader = DirectoryReader.Open(IndexWriterService.Instance.GetIndexWriter(groupId), true);
                    IndexSearcher isearcher = new IndexSearcher(ireader);
                    indexSearcher = isearcher;
                    return true;
                }
                else
                {
                    LoggerUtil.Error("[LibSearchEngineCom] open IndexReader failed for Open Writer failed");
                    return false;
                }
            }
            catch (Exception)
            {
                LoggerUtil.Error("[LibSearchEngineCom] open IndexReader failed");
                return false;
            }
        }

        /// <summary>
        /// Only the reader behind the searcher is disposed and the reference is kept, so OpenReader
        /// has to run again before the next search.
        /// </summary>
        public void CloseIndexSearcher()
        {
            if (indexSearcher != null)
            {
                indexSearcher.IndexReader.Dispose();
                
            }
        }

    }

}
