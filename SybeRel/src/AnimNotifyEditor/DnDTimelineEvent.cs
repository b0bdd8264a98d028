namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// The marker that shows where a dragged item would be dropped on a timeline.
    /// </summary>
    public class DnDTimelineEvent : TimelineEvent
    {
    }
}
