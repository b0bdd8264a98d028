using System;
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// A search box with its results, one of which is selected (SelectedResultIndex counts from 1,
	/// 0 is none).
	/// </summary>
	public interface ISearchControlViewModel
	{
		int SelectedResultIndex { get; }
		ReadOnlyCollection<ISearchResult> Results { get; }

		event SearchResultSelectionChangedAction SelectionChanged;
		event SearchResultsUpdatedAction ResultsUpdated;
		event Action<ISearchControlViewModel> FocusRequested;

		void RefreshResults();
	}
}
