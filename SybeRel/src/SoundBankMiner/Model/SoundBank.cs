/*
 * Holds one bank's name and the event names its definition file lists; the event list is wrapped
 * read-only, not copied, so later changes to it show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    class SoundBank : ISoundBank
    {
        public string Name { get; private set; }
        public ReadOnlyCollection<string> SoundEvents { get; private set; }

        public SoundBank(string name, List<string> soundEvents)
        {
            Name = name;
            SoundEvents = soundEvents.AsReadOnly();
        }
    }
}
