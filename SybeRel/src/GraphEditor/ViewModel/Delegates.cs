using System.Collections.Generic;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>Raised by an object when it is selected or deselected.</summary>
	public delegate void InteractableSelectionChangedHandler(IInteractableObject interactableObject, bool newSelectionStatus, bool replacesSelection);

	/// <summary>Raised by a graph view model with the objects selected now.</summary>
	public delegate void SelectionChangedEventHandler(IEnumerable<IInteractableObject> selectedObjects);

	/// <summary>Raised by a graph view model when nothing in it is selected, so the graph itself is.</summary>
	public delegate void GraphSelectedEventHandler(IGraph graph);

	/// <summary>Raised by a search control when its selected result has changed.</summary>
	public delegate void SearchResultSelectionChangedAction();

	/// <summary>Raised by a search control when its results have been updated.</summary>
	public delegate void SearchResultsUpdatedAction();
}
