namespace FenlaNor.Plugin
{
    /// <summary>
    /// One result a plug-in's query gives back.
    /// </summary>
    public class Result
    {
        public string Title { get; set; }

        /// <summary>
        /// Absolute path or URI of the result's icon.
        /// </summary>
        public string IcoPath { get; set; }

        public string ForwardLink { get; set; }

        public string ForwardType { get; set; }

        public string Identity { get; set; }

        public string SnCode { get; set; }

        public int SubPos { get; set; }
    }
}
