/*
 * Analyzes text with DistinctTypeTokenizer, then lower-cases it, splits it into n-grams of
 * headGram to tailGram code points, and finally removes stop words. The stop set is applied to
 * each gram, not to the original tokens. The default stop set is loaded once from stopwords.txt, a
 * path relative to the working directory; any failure gives emptiedStopWords instead.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;
using System;
using System.IO;

namespace LibSearchEngine.analyzer
{
    public class NGramAnalyzer : StopwordAnalyzerBase
    {
        public const string STOPWORD_FILE = "stopwords.txt";

        public LuceneVersion MatchVersion { get; }

        /// <summary>
        /// Both public constructors end in the four-argument one, so these field initializers are
        /// always overwritten.
        /// </summary>
        public NGramAnalyzer(LuceneVersion matchVersion, int headGram, int tailGram) : this(matchVersion, headGram, tailGram, StopWordsSetHolder.DEFAULT_STOP_WORDS)
        {
        }

        private int headGram = 1;
        private int tailGram = 3;

        private class StopWordsSetHolder
        {
            /// <summary>
            /// Any exception, such as a missing file, is caught and replaced by the fallback set,
            /// so construction never fails over stop words.
            /// </summary>
            static CharArraySet DefaultStopSet()
            {
                try
                {
                    return LoadStopwordSet(new FileInfo(NGramAnalyzer.STOPWORD_FILE), LuceneVersion.LUCENE_48);
                }
                catch (Exception)
                {
                    return emptiedStopWords;
                }
            }
            internal static CharArraySet DEFAULT_STOP_WORDS = DefaultStopSet();
        }

        public static readonly CharArraySet emptiedStopWords;

        public NGramAnalyzer(LuceneVersion matchVersion, int headGram, int tailGram, CharArraySet stopwords) : base(matchVersion, stopwords)
        {
            this.headGram = headGram;
            this.tailGram = tailGram;
            this.MatchVersion = matchVersion;
        }


        /// <summary>
        /// 分词器实现重写
        /// </summary>
        protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
        {
            Tokenizer tokenizer = new DistinctTypeTokenizer(reader);
            TokenStream result = new LowerCaseFilter(m_matchVersion, tokenizer);    //大小写转换
            // The n-gram filter is fixed to 4.8 behaviour, so position attributes are real
            // whatever matchVersion is.
            result = new DecoratedNGramFilter(LuceneVersion.LUCENE_48, result, headGram, tailGram);
            return new TokenStreamComponents(tokenizer, new StopFilter(m_matchVersion, result, m_stopwords));
        }

    }
}
