namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// The animation preview, as the notify table reads it.
    /// </summary>
    public interface IAnimPreviewer
    {
        float CurrentTime { get; }
    }
}
