/*
 * Holds a node type's id and display name, set once by the constructor.
 */
namespace JalraRia.SybeRel.GraphEditor.Model
{
	public class NodeType : INodeType
	{
		public int Id { get; private set; }
		public string Name { get; private set; }

		public NodeType(int id, string friendlyName)
		{
			Id = id;
			Name = friendlyName;
		}
	}
}
