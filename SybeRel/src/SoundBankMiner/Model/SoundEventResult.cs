/*
 * One required sound event with each referencer the level recorded for it, already merged by
 * LevelResult's sets, exposed through a read-only wrapper over the given list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    class SoundEventResult : ISoundEventResult
    {
        public string Name { get; private set; }
        public ReadOnlyCollection<ReferencerInfo> Referencers { get; private set; }

        public SoundEventResult(string name, List<ReferencerInfo> referencers)
        {
            Name = name;
            Referencers = referencers.AsReadOnly();
        }
    }
}
