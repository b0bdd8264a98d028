namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// The view model of the editor's main control.
	/// </summary>
	public interface IMainControlViewModel
	{
	}
}
