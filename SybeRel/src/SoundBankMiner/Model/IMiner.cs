/*
 * Mines the current world into a list of per-level results under given options, reports progress
 * as text through an event, and saves results.
 */
using System;
using System.Collections.Generic;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public interface IMiner
    {
        event Action<string> ProgressChanged;

        List<ILevelResult> MineCurrentWorld(MineOptions mineOptions);
        void SaveResults(IEnumerable<ILevelResult> results);
    }
}
