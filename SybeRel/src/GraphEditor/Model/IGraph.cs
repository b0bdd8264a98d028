using System;
using System.Collections.Generic;

namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>
	/// The graph an editor shows: its nodes and links, its root, and the changes made to them,
	/// each raised as an event.
	/// </summary>
	public interface IGraph
	{
		IEnumerable<INode> Nodes { get; }
		IEnumerable<ILink> Links { get; }
		INode RootNode { get; set; }
		INode DummyNode { get; }

		event NodeAction<INode> NodeAdded;
		event NodeAction<INode> NodeRemoved;
		event LinkAction<INode, ILink> LinkAdded;
		event LinkAction<INode, ILink> LinkRemoved;
		event Action<INode> RootChanged;
		event Action<IGraph> GraphRebuilt;

		/// <summary>Creates a node of the type at the position and adds it.</summary>
		INode AddNode(INodeType nodeType, double x, double y);

		/// <summary>Adds a node again that was removed from this graph or made for it.</summary>
		void AddNode(INode node);

		/// <summary>Adds a node that refers to an existing object of the type.</summary>
		INode AddExistingNode(INodeType nodeType, double x, double y);

		/// <summary>Why an existing node of the type cannot be added; null or empty if it can.</summary>
		string CanAddExistingNode(INodeType nodeType);

		ILink AddLink(INode source, INode target);
		void AddLink(ILink link);
		void RemoveNode(INode node);
		void RemoveLink(ILink link);

		/// <summary>False, with the reason, if other objects refer to the node or it refers to them.</summary>
		bool CanSafelyRemoveNode(INode node, out string reason);

		/// <summary>Builds the graph again from its source, then raises GraphRebuilt.</summary>
		void Rebuild();
	}
}
