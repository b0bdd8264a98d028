using System;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// A group of nodes, known by its unique name; it asks to be collapsed into one node or
	/// expanded again.
	/// </summary>
	public interface IGroupViewModel : INodeViewModel
	{
		string Name { get; }
		bool IsExpanded { get; }

		event Action<IGroupViewModel> CollapseRequested;
		event Action<IGroupViewModel> ExpandRequested;

		void Expand();
	}
}
