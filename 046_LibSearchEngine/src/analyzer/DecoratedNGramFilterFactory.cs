/*
 * Builds DecoratedNGramFilter instances from factory arguments, using the optional headerGramSize
 * and tailGramSize with the filter's defaults of 1 and 2.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;
using System;
using System.Collections.Generic;
using J2N.Text;

namespace LibSearchEngine.analyzer
{
    public class DecoratedNGramFilterFactory : TokenFilterFactory
    {
        private int tailGramSize;
        private int headerGramSize;

        public DecoratedNGramFilterFactory(IDictionary<string, string> arguments) 
            : base(arguments)
        {
            // GetInt32 removes the keys it reads from arguments, which is why any entry left over
            // afterwards counts as unknown.
            this.headerGramSize = GetInt32(arguments, "headerGramSize", DecoratedNGramFilter.HEAD_NGRAM_SIZE);
            this.tailGramSize = GetInt32(arguments, "tailGramSize", DecoratedNGramFilter.TAIL_NGRAM_SIZE);

            // A misspelled or extra parameter fails here instead of being silently ignored.
            if (arguments.Count > 0)
            {
                throw new System.ArgumentException(string.Format(J2N.Text.StringFormatter.CurrentCulture, "Unknown parameters: {0}", arguments));
            }
        }

        public override TokenStream Create(TokenStream token)
        {
            return new DecoratedNGramFilter(m_luceneMatchVersion, token, this.headerGramSize, this.tailGramSize);
        }

    }
}
