/*
 * Names a sound bank together with a read-only collection of the sound events it requires.
 */
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public interface ISoundBankResult
    {
        string Name { get; }
        ReadOnlyCollection<ISoundEventResult> RequiredSoundEvents { get; }
    }
}
