using System;

namespace FenlaNor
{
    public class MatchResult
    {
        public int Score { get; set; }
    }

    /// <summary>
    /// Case-insensitive fuzzy matching of a query against a name, its nickname and, for Chinese
    /// names, their pinyin and pinyin initials. The best of these decides the score: 100 equal,
    /// 90 prefix, 80 contained at a word start, 70 contained elsewhere, up to 60 for the query's
    /// characters in order with gaps between them (spaces in the query are skipped), 0 no match.
    /// </summary>
    public class StringMatcher
    {
        public static StringMatcher Instance { get; set; }

        public static MatchResult FuzzySearch(string query, string name, string nickName, string pyin, string pyinFirst, bool hasCN)
        {
            int score = Math.Max(Match(query, name), Match(query, nickName));
            if (hasCN)
            {
                score = Math.Max(score, Math.Max(Match(query, pyin), Match(query, pyinFirst)));
            }
            return new MatchResult { Score = score };
        }

        private static int Match(string query, string text)
        {
            if (string.IsNullOrWhiteSpace(query) || string.IsNullOrEmpty(text))
            {
                return 0;
            }
            string q = query.Trim().ToLowerInvariant();
            string t = text.ToLowerInvariant();
            if (t == q)
            {
                return 100;
            }
            int index = t.IndexOf(q, StringComparison.Ordinal);
            if (index == 0)
            {
                return 90;
            }
            if (index > 0)
            {
                return char.IsWhiteSpace(t[index - 1]) ? 80 : 70;
            }

            int first = -1, last = -1, matched = 0, position = 0;
            foreach (char c in q)
            {
                if (char.IsWhiteSpace(c))
                {
                    continue;
                }
                position = t.IndexOf(c, position);
                if (position < 0)
                {
                    return 0;
                }
                if (first < 0)
                {
                    first = position;
                }
                last = position;
                matched++;
                position++;
            }
            return matched == 0 ? 0 : Math.Max(1, 60 * matched / (last - first + 1));
        }
    }
}
