using System.Collections.Generic;

namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>
	/// The editor a graph is opened in: the node types it offers and its clipboard serializer.
	/// </summary>
	public interface IEditor
	{
		IEnumerable<INodeType> NodeTypes { get; }

		IGraphObjectSerializer CreateGraphObjectSerializer();
	}
}
