/*
 * Creates each kind of view model the graph editor uses, from the graph, its nodes and links, or
 * from other view models.
 */
using System.Collections.Generic;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Creates the editor's view models.
	/// </summary>
	public interface IViewModelFactory
	{
		IGraphViewModel CreateGraphViewModel(IGraph graphModel);
		INodeViewModel CreateNodeViewModel(INode nodeModel);
		IGroupViewModel CreateGroupViewModel(IEnumerable<INodeViewModel> childNodeViewModels, string name);
		/// <summary>
		/// Parent is null for a top-level link; LinkViewModel passes itself here when it makes one
		/// child per link model.
		/// </summary>
		ILinkViewModel CreateLinkViewModel(ILink linkModel, INodeViewModel source, INodeViewModel target, ILinkViewModel parent = null);
		ISearchControlViewModel CreateSearchControlViewModel(IGraphViewModel graphViewModel);
		ISelectionBoxViewModel CreateSelectionBoxViewModel(IGraphViewModel graphViewModel);
	}
}
