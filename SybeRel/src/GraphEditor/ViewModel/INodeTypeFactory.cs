using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Gives the node types new nodes are made of.
	/// </summary>
	public interface INodeTypeFactory
	{
		INodeType DefaultNodeType { get; }
	}
}
