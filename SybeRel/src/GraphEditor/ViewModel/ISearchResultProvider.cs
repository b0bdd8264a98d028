using System.Collections.Generic;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Finds what matches a search query.
	/// </summary>
	public interface ISearchResultProvider
	{
		List<ISearchResult> GetResults(string query);
	}
}
