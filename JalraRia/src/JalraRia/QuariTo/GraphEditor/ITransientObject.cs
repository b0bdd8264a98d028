namespace JalraRia.QuariTo.GraphEditor
{
	/// <summary>
	/// A graph object that can be out of its graph: removed (and kept for undo), or made and not yet
	/// added.
	/// </summary>
	interface ITransientObject
	{
		bool IsTransient { get; }
	}
}
