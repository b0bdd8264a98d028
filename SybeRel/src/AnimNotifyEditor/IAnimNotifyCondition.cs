namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// The condition of a conditional notify, with its named properties.
    /// </summary>
    public interface IAnimNotifyCondition
    {
        ObjectPropertyDictionary ObjectProperties { get; }
    }
}
