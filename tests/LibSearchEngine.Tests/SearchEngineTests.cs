/*
 * Gives each test its own Lucene index in a unique temp folder: the constructor indexes five
 * documents and commits them, and Dispose shuts the index down and deletes the folder. Tests query
 * it through PublicQueryBuilder, GroupSearch, Delete and the QueryHelper phrase and boost helpers,
 * and compare the ids that come back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibSearchEngine;
using LibSearchEngine.analyzer;
using LibSearchEngine.service;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;
using Xunit;
using Xunit.Abstractions;

namespace LibSearchEngine.Tests
{
    public class SearchEngineTests : IDisposable
    {
        private readonly ITestOutputHelper output;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder and index.
        /// </summary>
        private readonly string cachePath = Path.Combine(Path.GetTempPath(), "LibSearchEngine.Tests-" + Guid.NewGuid().ToString("N"));
        private readonly IndexManager indexManager;

        public SearchEngineTests(ITestOutputHelper output)
        {
            this.output = output;
            indexManager = new IndexManager(cachePath);
            // Init comes before Update, and every test searches only after the Commit below.
            Assert.True(indexManager.Init());
            // Names mix Latin and Chinese text for the name n-grams; categories 1 and 2 drive the
            // grouping test; docs 4 and 5 put win10 and 系统 close together and far apart for the
            // phrase test.
            Assert.True(indexManager.Update(Constant.SEARCH_FILE_INDEX, new List<DocFileInfo>
            {
                Doc("1", "Report2024.docx", "1", "quarterly budget report"),
                Doc("2", "项目计划书.docx", "1", "升级计划"),
                Doc("3", "holiday.jpg", "2", "budget photo of the beach"),
                Doc("4", "notes.txt", "1", "win10 的系统 setup notes"),
                Doc("5", "later.txt", "1", "win10 setup notes mention 系统 much later"),
            }));
            Assert.True(indexManager.Commit());
        }

        public void Dispose()
        {
            // Uninit runs first so the index releases its files before the folder is deleted.
            indexManager.Uninit();
            Directory.Delete(cachePath, true);
        }

        private static DocFileInfo Doc(string id, string name, string category, string content)
        {
            return new DocFileInfo { Id = id, Name = name, Category = category, DiskName = "C", Pid = "0", Content = content };
        }

        private string[] SearchIds(Query query)
        {
            SearchDocResult result = indexManager.Search(query, null, 10, Constant.SEARCH_FILE_INDEX);
            foreach (DocFileInfo hit in result.DocList)
            {
                output.WriteLine("{0}  id={1}  name={2}  score={3:0.00}", query, hit.Id, hit.Name, hit.Score);
            }
            // Ids come back in hit order; callers that check only the set sort them first.
            return result.DocList.Select(hit => hit.Id).ToArray();
        }

        /// <summary>
        /// "rep" matches only the start of Report2024; 计划 matches only 项目计划书; "docx" matches both
        /// .docx names; "content:budget" searches content only, giving docs 1 and 3.
        /// </summary>
        [Theory]
        [InlineData("rep", new[] { "1" })]
        [InlineData("计划", new[] { "2" })]
        [InlineData("docx", new[] { "1", "2" })]
        [InlineData("content:budget", new[] { "1", "3" })]
        public void Search_MatchesNameGramsAndContent_ReadsBackIds(string keyword, string[] ids)
        {
            Assert.Equal(ids, SearchIds(PublicQueryBuilder.prapareQuery(keyword)).OrderBy(id => id));
        }

        [Fact]
        public void GroupSearch_GroupsHitsByCategory()
        {
            // Groups are keyed by QueryType, which here carries the Category: category 1 collects
            // docs 1 and 2, category 2 collects doc 3.
            List<SearchDocResult> groups = indexManager.GroupSearch(PublicQueryBuilder.prapareQuery("content:budget OR docx"), 10);

            Assert.Equal(new[] { "1:1,2", "2:3" },
                groups.Select(group => group.QueryType + ":" + string.Join(",", group.DocList.Select(hit => hit.Id).OrderBy(id => id))).OrderBy(s => s));
        }

        [Fact]
        public void CheckIndex_CommittedShardsAreClean()
        {
            Assert.True(indexManager.CheckIndex());
        }

        [Fact]
        public void Delete_RemovesTheDocumentFromHits()
        {
            // The record passed has the same id and name but empty content, and no Commit comes
            // between the delete and the search.
            Assert.True(indexManager.Delete(Constant.SEARCH_FILE_INDEX, new List<DocFileInfo> { Doc("1", "Report2024.docx", "1", "") }));

            Assert.Empty(SearchIds(PublicQueryBuilder.prapareQuery("rep")));
        }

        [Fact]
        public void PhraseAndBoostHelpers_MatchWordsWithinSlopAndWeighFields()
        {
            // Names are analysed into 1-to-3-character grams and content with the standard
            // analyzer, which splits Chinese into single characters.
            QueryParser nameParser = new QueryParser(LuceneVersion.LUCENE_48, "name", new NGramAnalyzer(LuceneVersion.LUCENE_48, 1, 3));
            QueryParser contentParser = new QueryParser(LuceneVersion.LUCENE_48, "content", new StandardAnalyzer(LuceneVersion.LUCENE_48));
            IDictionary<string, float> boosts = new Dictionary<string, float> { { "content", 4f } };
            BooleanQuery query = new BooleanQuery();

            // The phrase 项目 计划 matches doc 2 by name. win10系统 matches doc 4, where only 的 comes
            // between the words, but not doc 5, where three words come between.
            QueryHelper.AddBoostedQuery(query, QueryHelper.BuildPhraseQuery("项目 计划", "name", nameParser), boosts, "name");
            QueryHelper.AddBoostedQuery(query, QueryHelper.BuildPhraseQuery("win10系统", "content", contentParser), boosts, "content");

            // Doc 4 ranking above doc 2 fits the content boost of 4, the only boost given.
            Assert.Equal(new[] { "4", "2" }, SearchIds(query));
        }
    }
}
