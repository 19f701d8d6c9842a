/*
 * Builds Lucene queries from an already-cleaned query string for one field at a time.
 * BuildPhraseQuery checks for Unicode "other letter" characters: text without them becomes a
 * single phrase query with slop 5, while text with them is split on whitespace so each word is a
 * separate required phrase. AddBoostedQuery then applies a per-field boost and adds each field's
 * query as an optional clause of a shared BooleanQuery.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lucene.Net.Search;
using Lucene.Net.QueryParsers.Classic;

namespace LibSearchEngine
{
    static partial class QueryHelper
    {
        // true when the query holds at least one "other letter" character (e.g. CJK)
        internal static bool ContainsOtherLetter(string query)
        {
            // Stops at the first match, so an empty string returns false.
            for (int i = 0; i < query.Length; i++)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(query[i]) == UnicodeCategory.OtherLetter)
                {
                    return true;
                }
            }
            return false;
        }

        // 0: upper/lower case letter, 1: decimal digit, 2: other letter, 3: anything else
        internal static int GetCharType(string queryStrClr, int i)
        {
            // Works per UTF-16 code unit, so each surrogate half has category Surrogate and maps
            // to 3.
            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(queryStrClr[i]);
            switch (category)
            {
                case UnicodeCategory.UppercaseLetter:
                case UnicodeCategory.LowercaseLetter:
                    return 0;
                case UnicodeCategory.DecimalDigitNumber:
                    return 1;
                case UnicodeCategory.OtherLetter:
                    return 2;
                default:
                    return 3;
            }
        }

        // every whitespace separated word becomes a required phrase query
        internal static Query BuildPhraseQueryByWords(string queryStrClr, string field, QueryParser parser)
        {
            // A null separator splits on any whitespace, and RemoveEmptyEntries drops empty
            // pieces, so "a  b" yields two words.
            string[] words = queryStrClr.Split((string[])null, StringSplitOptions.RemoveEmptyEntries);
            BooleanQuery boolQuery = new BooleanQuery();

            // Zero or one word takes the else branch, which uses the whole string unchanged.
            if (words.Length > 1)
            {
                foreach (string word in words)
                {
                    int slop = GetPhraseSlop(word, field);
                    Query wordQuery = parser.CreatePhraseQuery(field, word, slop);
                    // When the analyzer produces no terms, CreatePhraseQuery returns null and the
                    // word is skipped, so the result can be an empty BooleanQuery.
                    if (wordQuery != null)
                    {
                        boolQuery.Add(wordQuery, Occur.MUST);
                    }
                }
            }
            else
            {
                int slop = GetPhraseSlop(queryStrClr, field);
                Query phraseQuery = parser.CreatePhraseQuery(field, queryStrClr, slop);
                if (phraseQuery != null)
                {
                    boolQuery.Add(phraseQuery, Occur.MUST);
                }
            }

            return boolQuery;
        }

        internal static Query BuildPhraseQuery(string queryStrClr, string field, QueryParser parser)
        {
            if (!ContainsOtherLetter(queryStrClr))
            {
                // For "quick fox" the terms may match up to 5 positions apart.
                return parser.CreatePhraseQuery(field, queryStrClr, 5);
            }
            return BuildPhraseQueryByWords(queryStrClr, field, parser);
        }

        // adds the field query as optional clause, weighted by the field's boost
        internal static void AddBoostedQuery(BooleanQuery boolFiledQuery, Query query, IDictionary<string, float> boosts, string field)
        {
            if (query != null)
            {
                float boost = 1f;
                // A field missing from boosts keeps its existing Boost.
                if (boosts.ContainsKey(field) && boosts.TryGetValue(field, out boost))
                {
                    query.Boost = boost;
                }
                // With SHOULD, a match in any one field is enough, and matches in several fields
                // raise the score.
                boolFiledQuery.Add(query, Occur.SHOULD);
            }
        }
    }
}
