namespace JalraRia.SybeRel.GraphEditor.Model
{
	/// <summary>
	/// A node or a link of a graph, shown under its friendly name.
	/// </summary>
	public interface IGraphObject
	{
		string FriendlyName { get; set; }

		event FriendlyNameChangedAction FriendlyNameChanged;
	}
}
