/*
 * Names a sound event together with a read-only collection of the referencers recorded for it.
 */
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public interface ISoundEventResult
    {
        string Name { get; }
        ReadOnlyCollection<ReferencerInfo> Referencers { get; }
    }
}
