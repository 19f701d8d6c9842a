using LibSearchEngine.service;

namespace LibSearchEngine
{
    static partial class QueryHelper
    {
        // the name field's n-grams sit one position per character, so a word matches there as written;
        // other fields allow one position wherever the word changes character type (e.g. "win10系统")
        internal static int GetPhraseSlop(string queryStrClr, string field)
        {
            if (field == Constant.SDK_SEARCH_FIELD_NAME)
            {
                return 0;
            }
            int slop = 0;
            for (int i = 1; i < queryStrClr.Length; i++)
            {
                if (GetCharType(queryStrClr, i) != GetCharType(queryStrClr, i - 1))
                {
                    slop++;
                }
            }
            return slop;
        }
    }
}
