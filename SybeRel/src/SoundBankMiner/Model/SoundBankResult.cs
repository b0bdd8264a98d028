/*
 * One bank a level needs, as LevelResult.GetRequiredSoundBanks builds it: the bank's name and the
 * level's events found in that bank, exposed through a read-only wrapper.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    class SoundBankResult : ISoundBankResult
    {
        public string Name { get; private set; }
        public ReadOnlyCollection<ISoundEventResult> RequiredSoundEvents { get; private set; }

        public SoundBankResult(string name, List<ISoundEventResult> requiredSoundEvents)
        {
            Name = name;
            RequiredSoundEvents = requiredSoundEvents.AsReadOnly();
        }
    }
}
