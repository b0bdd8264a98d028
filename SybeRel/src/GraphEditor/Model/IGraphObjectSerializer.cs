using System.Collections.Generic;

namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>
	/// Turns graph objects into bytes for the clipboard, and bytes back into new objects of a
	/// graph or onto an existing one.
	/// </summary>
	public interface IGraphObjectSerializer
	{
		IEnumerable<byte> Serialize(IEnumerable<IGraphObject> graphObjects);

		IEnumerable<IGraphObject> Deserialize(List<byte> data, IGraph graph);

		/// <summary>Writes the data onto the object; returns the objects this added to the graph.</summary>
		IEnumerable<IGraphObject> DeserializeOnto(List<byte> data, IGraphObject graphObject, IGraph graph);
	}
}
