/*
 * Holds one level's mining result: events are added one at a time with their referencer and extra
 * details, then the required sound banks are requested through the editor proxy.
 */
using System.Collections.Generic;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public interface ILevelResult
    {
        bool IsPersistentLevel { get; }

        string Name { get; }      

        void AddEvent(string soundEventName, string referencer, string extraInfo, string mineType);

        List<ISoundBankResult> GetRequiredSoundBanks(IUnrealEdProxy unrealEd);
    }
}
