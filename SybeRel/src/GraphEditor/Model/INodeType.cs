namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>
	/// A kind of node that can be added to a graph.
	/// </summary>
	public interface INodeType
	{
		int Id { get; }
		string Name { get; }
	}
}
