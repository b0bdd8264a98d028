namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>
	/// A link from one node to another; Target may be null.
	/// </summary>
	public interface ILink : IGraphObject
	{
		INode Source { get; }
		INode Target { get; }
	}
}
