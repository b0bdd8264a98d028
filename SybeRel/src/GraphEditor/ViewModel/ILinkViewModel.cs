using System.Collections.Generic;
using System.Collections.ObjectModel;
using JalraRia.SybeRel.GraphEditor.Model;
using QuickGraph;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// A link shown on the graph. It stands for every link model between its two nodes; when it
	/// stands for several, each has a child link view model whose Parent is this one.
	/// </summary>
	public interface ILinkViewModel : IInteractableObject, IEdge<INodeViewModel>
	{
		ILinkViewModel Parent { get; }
		ReadOnlyObservableCollection<ILinkViewModel> Children { get; }
		IList<ILink> LinkModels { get; }
		bool IsLinkToSelf { get; }
		bool IsEmptyLink { get; }

		/// <summary>Whether the link model runs between the same two nodes as this link.</summary>
		bool LinksBetweenSameNodes(ILink linkModel);
	}
}
