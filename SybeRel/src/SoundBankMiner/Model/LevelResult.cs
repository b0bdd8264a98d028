using System.Collections.Generic;
using System.Linq;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    /// <summary>
    /// The sound events that the miner found in one level, each with the objects that reference
    /// it. The banks the level needs are worked out from the bank definitions when asked for.
    /// </summary>
    public class LevelResult : ILevelResult
    {
        // A referencer found again, under the same object name and extra info, is kept once
        // (ReferencerInfo compares those two).
        Dictionary<string, HashSet<ReferencerInfo>> Events = new Dictionary<string, HashSet<ReferencerInfo>>();

        public bool IsPersistentLevel { get; private set; }

        public string Name { get; private set; }

        public LevelResult(string name, bool isPersistentLevel)
        {
            Name = name;
            IsPersistentLevel = isPersistentLevel;
        }

        public void AddEvent(string soundEventName, string referencer, string extraInfo, string mineType)
        {
            HashSet<ReferencerInfo> referencers;
            if (!Events.TryGetValue(soundEventName, out referencers))
            {
                referencers = new HashSet<ReferencerInfo>();
                Events.Add(soundEventName, referencers);
            }
            referencers.Add(new ReferencerInfo(referencer, extraInfo, mineType));
        }

        /// <summary>
        /// Each bank that holds at least one of the level's events, with those events. An event
        /// in two banks is listed under both; an event in no bank is not listed.
        /// </summary>
        public List<ISoundBankResult> GetRequiredSoundBanks(IUnrealEdProxy unrealEd)
        {
            var result = new List<ISoundBankResult>();
            foreach (ISoundBank soundBank in new SoundBankInfoFileParser().GetSoundBanks(unrealEd))
            {
                List<ISoundEventResult> requiredEvents = soundBank.SoundEvents.Where(Events.ContainsKey)
                    .Select(x => (ISoundEventResult)new SoundEventResult(x, Events[x].ToList())).ToList();
                if (requiredEvents.Count > 0)
                    result.Add(new SoundBankResult(soundBank.Name, requiredEvents));
            }
            return result;
        }
    }
}
