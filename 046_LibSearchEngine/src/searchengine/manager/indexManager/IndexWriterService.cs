/*
 * A process-wide singleton maps each group id to an open Lucene IndexWriter, which is created by
 * the first OpenWriter for that group and fetched by GetIndexWriter. Every access to the map locks
 * on the dictionary itself. Commit and CloseWriters act on all writers at once. CloseWriters
 * empties the map, so OpenWriter must be called again before GetIndexWriter can return a writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LibSearchEngine.analyzer;
using LibSearchEngine.logger;
using LibSearchEngine.service;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Index;
using Lucene.Net.Store;
using Lucene.Net.Util;

namespace LibSearchEngine.searchengine.manager.indexManager
{
    /// <summary>
    /// Keeps one open IndexWriter per group, shared by every IndexService of that group; the name
    /// field is analysed with the same n-grams PublicQueryBuilder queries it with.
    /// </summary>
    class IndexWriterService
    {
        private static readonly IndexWriterService instance = new IndexWriterService();
        private readonly Dictionary<string, IndexWriter> indexWriters = new Dictionary<string, IndexWriter>();

        public static IndexWriterService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The layout is cachePath\pkgName\defaultGroup\groupId. IndexExecutorManager.CheckIndex
        /// uses this to reach the same directory the writer opens.
        /// </summary>
        public static string GetIndexPath(string cachePath, string pkgName, string groupId)
        {
            return Path.Combine(cachePath, pkgName, "defaultGroup", groupId);
        }

        public bool OpenWriter(string cachePath, string pkgName, string groupId)
        {
            lock (indexWriters)
            {
                // The map is keyed by group id alone, so a later call for the same group with a
                // different cachePath or package gets back the existing writer.
                if (indexWriters.ContainsKey(groupId))
                {
                    return true;
                }
                try
                {
                    Analyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
                    IDictionary<string, Analyzer> mapping = new Dictionary<string, Analyzer>();
                    // Only the name field is analysed into 1- to 3-character n-grams; every other
                    // field uses the standard analyzer.
                    mapping[Constant.SDK_SEARCH_FIELD_NAME] = new NGramAnalyzer(LuceneVersion.LUCENE_48, 1, 3);
                    IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, new PerFieldAnalyzerWrapper(analyzer, mapping));
                    // Creates a new index when the directory holds none and appends otherwise, so
                    // existing documents survive a restart.
                    config.OpenMode = OpenMode.CREATE_OR_APPEND;
                    config.RAMBufferSizeMB = Constant.DEFAULT_MAX_RAM_BUFFER;
                    config.MaxBufferedDocs = Constant.DEFAULT_MAX_DOC_BUFFER;
                    // If the IndexWriter constructor throws, for example because another writer
                    // holds the directory's write lock, nothing is stored and false is returned.
                    indexWriters[groupId] = new IndexWriter(FSDirectory.Open(GetIndexPath(cachePath, pkgName, groupId)), config);
                    return true;
                }
                catch (Exception)
                {
                    LoggerUtil.Error("[LibSearchEngineCom] open IndexWriter failed");
                    return false;
                }
            }
        }

        public IndexWriter GetIndexWriter(string groupId)
        {
            lock (indexWriters)
            {
                IndexWriter indexWriter;
                indexWriters.TryGetValue(groupId, out indexWriter);
                // Null when the group was never opened or after CloseWriters.
                return indexWriter;
            }
        }

        public bool Commit()
        {
            lock (indexWriters)
            {
                try
                {
                    foreach (IndexWriter indexWriter in indexWriters.Values)
                    {
                        // A commit that fails ends the loop, so the writers after it stay
                        // uncommitted and false is returned.
                        indexWriter.Commit();
                    }
                    return true;
                }
                catch (Exception)
                {
                    LoggerUtil.Error("[LibSearchEngineCom] commit index failed");
                    return false;
                }
            }
        }

        public void CloseWriters()
        {
            lock (indexWriters)
            {
                foreach (IndexWriter indexWriter in indexWriters.Values)
                {
                    try
                    {
                        // Each writer is disposed in its own try, so one failure does not keep the
                        // others open.
                        indexWriter.Dispose();
                    }
                    catch (Exception)
                    {
                        LoggerUtil.Error("[LibSearchEngineCom] closed indexWriter failed");
                    }
                }
                // The map is cleared even if some disposals failed.
                indexWriters.Clear();
            }
        }
    }
}
