using System.Collections.Generic;
using System.Windows.Input;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Something on the graph that can be selected and renamed: a node, a group or a link, with the
	/// model objects it stands for.
	/// </summary>
	public interface IInteractableObject
	{
		bool IsSelected { get; }
		bool IsHidden { get; set; }
		string FriendlyName { get; set; }
		IEnumerable<IGraphObject> GraphObjectModels { get; }
		ICommand StartRenameCommand { get; }

		event InteractableSelectionChangedHandler SelectionChanged;

		void Select(bool replacesSelection);
		void Deselect();
	}
}
