/*
 * A named sound bank with a read-only collection of its sound event names.
 */
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public interface ISoundBank
    {
        string Name { get; }
        ReadOnlyCollection<string> SoundEvents { get; }
    }
}
