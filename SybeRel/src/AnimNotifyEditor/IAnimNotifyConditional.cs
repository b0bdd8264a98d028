namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A notify that fires its child notify when its condition holds.
    /// </summary>
    public interface IAnimNotifyConditional : IAnimNotify
    {
        IAnimNotify Child { get; }
        IAnimNotifyCondition Condition { get; }
    }
}
