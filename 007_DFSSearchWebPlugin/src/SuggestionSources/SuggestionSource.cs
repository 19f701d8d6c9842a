/*
 * Abstract contract for suggestion providers: a query and a caller tag go in, and a suggestion
 * list comes out asynchronously.
 */
namespace DFSSearchWebPlugin.SuggestionSources
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public abstract class SuggestionSource
    {
        public abstract Task<List<SuggestionInfo>> Suggestions(string query, string from);
    }
}
