using System;
using System.Collections.Generic;

namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>
	/// A node of a graph: its position, the group it is shown in and its outgoing links. The
	/// graph's dummy node is the hidden target of empty links.
	/// </summary>
	public interface INode : IGraphObject
	{
		string GroupName { get; set; }
		double X { get; set; }
		double Y { get; set; }
		bool IsDummy { get; }
		IEnumerable<ILink> Links { get; }

		event Action<double> XChanged;
		event Action<double> YChanged;
	}
}
