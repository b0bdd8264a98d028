using System;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// A node shown on the graph: its position and size, its state, and the mouse events that
	/// start linking and dragging.
	/// </summary>
	public interface INodeViewModel : IInteractableObject, IDisposable
	{
		double X { get; set; }
		double Y { get; set; }
		double Width { get; set; }
		double Height { get; set; }
		bool IsRoot { get; set; }
		bool IsDummy { get; }
		bool IsSearchResult { get; set; }
		bool IsLinkable { get; }
		string GroupName { get; set; }

		event Action<INodeViewModel, double> XChanged;
		event Action<INodeViewModel, double> YChanged;
		event Action<INodeViewModel> MouseEntered;
		event Action<INodeViewModel> MouseLeft;
		event Action<INodeViewModel> RequestingDragStart;
	}
}
