/*
 * Builds a list of sound banks, taking the editor proxy as input.
 */
using System.Collections.Generic;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    interface ISoundBankInfoFileParser
    {
        List<ISoundBank> GetSoundBanks(IUnrealEdProxy unrealEd);
    }
}
