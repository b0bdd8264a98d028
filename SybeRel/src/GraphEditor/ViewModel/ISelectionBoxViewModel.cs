using System.Windows;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// The rubber-band box dragged over the graph to select what lies under it.
	/// </summary>
	public interface ISelectionBoxViewModel
	{
		bool IsActive { get; set; }
		Vector StartCorner { get; set; }
		Vector EndCorner { get; set; }

		void SelectObjectsUnderBox(bool replaceSelection);
	}
}
