namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    /// <summary>
    /// Contains information about a search result.
    /// </summary>
    public class SearchResult : ISearchResult
    {
        /// <summary>
        /// The data that the search was trying to find, e.g. a node instance if searching nodes, or a node type if searching node types.
        /// </summary>
        public object UserData { get; set; }
    }
}
