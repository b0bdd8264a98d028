namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>Raised by a graph object when its friendly name has changed.</summary>
	public delegate void FriendlyNameChangedAction();

	/// <summary>Raised by a graph when a node has been added to it or removed from it.</summary>
	public delegate void NodeAction<TNode>(TNode node);

	/// <summary>Raised by a graph when a link between its nodes has been added or removed.</summary>
	public delegate void LinkAction<TNode, TLink>(TLink link);
}
