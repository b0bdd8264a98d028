/*
 * Exposes the node and link view models built over one graph model, the selection they share, and
 * the executor through which edits to that graph run. Views listen to its group and focus events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.Transactions;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// The graph as shown: node and link view models over the graph model, and the selection.
	/// </summary>
	public interface IGraphViewModel
	{
		IEnumerable<INodeViewModel> Vertices { get; }
		IEnumerable<ILinkViewModel> Edges { get; }
		ObservableCollection<IInteractableObject> SelectedObjects { get; }
		IGraph GraphModel { get; }
		ITransactionExecutor TransactionExecutor { get; }

		event Action<IGroupViewModel> GroupCollapsed;
		event Action<IGroupViewModel> GroupExpanded;
		event Action FocusOnSelectedRequested;

		void Select(IInteractableObject obj);
		void ClearSelection();
		/// <summary>
		/// Creates a link view model that has no link model, the case LinkViewModel allows for a
		/// link to or from a collapsed group.
		/// </summary>
		ILinkViewModel AddLinkWithNoModel(INodeViewModel source, INodeViewModel target);
		void AddGroup(IGroupViewModel groupViewModel);
		void RemoveGroup(IGroupViewModel groupViewModel);
		void ForceRelayout();
	}
}
