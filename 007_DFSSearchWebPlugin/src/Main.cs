using System.Collections.Generic;
using System.IO;
using System.Linq;
using DFSSearchWebPlugin.SuggestionSources;
using FenlaNor.Plugin;

namespace DFSSearchWebPlugin
{
    /// <summary>
    /// Turns the suggestion service's answer for a query into plug-in results.
    /// </summary>
    public class Main
    {
        private const string SuggestionFrom = "PCclient";
        private readonly SuggestionSource suggestionSource = new Petal();
        private PluginInitContext context;

        public void Init(PluginInitContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Blocks until the suggestions arrive; any failure gives an empty list.
        /// </summary>
        public List<Result> QueryAsync(string query)
        {
            PluginMetadata metadata = context.CurrentPluginMetadata;
            string icoPath = Path.Combine(metadata.PluginDirectory, metadata.IcoPath);
            return suggestionSource.Suggestions(query, SuggestionFrom).Result.Select(suggestion => new Result
            {
                Title = suggestion.name,
                ForwardLink = suggestion.SugLink,
                ForwardType = suggestion.OfficialEngine,
                IcoPath = icoPath,
                Identity = suggestionSource.ToString(),
                SnCode = suggestion.SugSnCode,
                SubPos = suggestion.SugPos
            }).ToList();
        }
    }
}
