/*
 * Parses a keyword string into a Lucene query whose default field is name. The name field is
 * analyzed with NGramAnalyzer using 1–3 code point grams; content and every other field use
 * StandardAnalyzer. Terms are combined with AND, so every term in the keyword must match.
 */
using LibSearchEngine.analyzer;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using System.Collections.Generic;

namespace LibSearchEngine.service
{
    class PublicQueryBuilder
    {

        public static Query prapareQuery(string keword)
        {
            Analyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);

            IDictionary<string, Analyzer> mapping = new Dictionary<string, Analyzer>();
            mapping["name"] = new NGramAnalyzer(LuceneVersion.LUCENE_48, 1, 3);    //设置Name字段使用N元分词器
            mapping["content"] = analyzer;     //设置Content字段使用标准分词器

            // StandardAnalyzer is the fallback for any field not in the mapping.
            PerFieldAnalyzerWrapper perFieldAnalyzer = new PerFieldAnalyzerWrapper(analyzer, mapping);

            IndexWriterConfig indexWriterConfig = new IndexWriterConfig(LuceneVersion.LUCENE_48, perFieldAnalyzer);

            QueryParser qp = new QueryParser(LuceneVersion.LUCENE_48, "name", perFieldAnalyzer);

            // AND means "foo bar" requires both terms, instead of the parser's default OR.
            qp.DefaultOperator = Operator.AND;

            return qp.Parse(keword);
        }

    }
}
