namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// An anim notify of a sequence: its time, layer and named properties.
    /// </summary>
    public interface IAnimNotify
    {
        string Name { get; }
        float Time { get; set; }
        float Duration { get; set; }
        string Comment { get; set; }
        int LayerId { get; set; }
        string ActualTypeName { get; }
        ObjectPropertyDictionary ObjectProperties { get; }

        /// <summary>
        /// True while the notify is out of its sequence (deleted, or its adding undone), so that
        /// it can be put back.
        /// </summary>
        bool IsTransient { get; set; }
    }
}
