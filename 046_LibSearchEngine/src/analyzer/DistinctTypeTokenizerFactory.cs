/*
 * Creates DistinctTypeTokenizer instances for analysis chains built from factories; it takes no
 * parameters.
 */
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;
using System;
using System.Collections.Generic;
using J2N.Text;

namespace LibSearchEngine.analyzer
{
    public class DistinctTypeTokenizerFactory : TokenizerFactory
    {
        public DistinctTypeTokenizerFactory(IDictionary<string, string> arguments) : 
            base(arguments)
        {
            // Any argument left after the base class has consumed its own is rejected as unknown.
            if (arguments.Count > 0)
            {
                throw new System.ArgumentException(string.Format(J2N.Text.StringFormatter.CurrentCulture, "Unknown parameters: {0}", arguments));
            }
        }

        public override Tokenizer Create(AttributeSource.AttributeFactory factory, System.IO.TextReader reader)
        {
            return new DistinctTypeTokenizer(factory, reader);
        }
    }
}
