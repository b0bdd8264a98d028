namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// One thing a search found.
	/// </summary>
	public interface ISearchResult
	{
		object UserData { get; }
	}
}
