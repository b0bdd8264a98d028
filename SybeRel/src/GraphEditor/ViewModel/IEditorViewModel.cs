namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// The editor's view model, holding the view model of the graph being edited.
	/// </summary>
	public interface IEditorViewModel
	{
		IGraphViewModel GraphViewModel { get; }
	}
}
