using System.Collections.Generic;
using System.Linq;
using System;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    /// <summary>
    /// Provides search results matching node name queries. By default, all node name comparisons are case-insensitive.
    /// </summary>
    public class NodeSearchResultProvider : ISearchResultProvider
    {
        /// <summary>Provides search results based on node names when searching a graph.</summary>
        /// <param name="graphViewModel">The graph view model containing the nodes whose names will be compared against a query.</param>
        public NodeSearchResultProvider(IGraphViewModel graphViewModel)
        {
            GraphViewModel = graphViewModel;
        }

        private IGraphViewModel GraphViewModel;

        /// <summary>Returns a list of results matching the given query through case-insensitive, substring comparison.</summary>
        public List<ISearchResult> GetResults(string query)
        {
            List<ISearchResult> results = new List<ISearchResult>();
            // A null or empty query yields an empty list rather than matching every node, since
            // every name contains the empty string.
            if (String.IsNullOrEmpty(query))
            {
                return results;
            }

            foreach (INodeViewModel nodeViewModel in GraphViewModel.Vertices)
            {
                // Both sides are lowered with the current culture, so "NodeDef" matches the query
                // "def"; a null FriendlyName would throw here.
                if (nodeViewModel.FriendlyName.ToLower().Contains(query.ToLower()))
                {
                    var result = new SearchResult();
                    if (!nodeViewModel.IsHidden)
                    {
                        // If the node is visible add it to the search results.
                        result.UserData = nodeViewModel;
                    }
                    else
                    {
                        // Otherwise, search for the parent node and add that instead.
                        IGroupViewModel groupViewModel = GraphViewModel.Vertices
                            .OfType<IGroupViewModel>().FirstOrDefault(x => String.Equals(x.Name, nodeViewModel.GroupName, StringComparison.CurrentCultureIgnoreCase));
                        if (groupViewModel != null)
                        {
                            result.UserData = groupViewModel;
                        }
                        else
                        {
                            // If we couldn't find the parent or the node itself, give up and don't add this node as a search result.
                            continue;
                        }
                    }

                    // Only reached when UserData has been set, so every result carries either the
                    // node or its group.
                    results.Add(result);
                }
            }

            return results;
        }
    }
}
