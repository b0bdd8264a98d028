namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Collapses a group of the graph into one node and expands it again.
	/// </summary>
	public interface INodeGrouper
	{
		void CollapseGroup(IGroupViewModel groupViewModel, IGraphViewModel graphViewModel);
		void ExpandGroup(IGroupViewModel groupViewModel, IGraphViewModel graphViewModel);
	}
}
