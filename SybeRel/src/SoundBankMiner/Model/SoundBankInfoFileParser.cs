using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    /// <summary>
    /// Reads the bank definitions in the generated sound banks folder: one text file per bank,
    /// named after the bank, listing the bank's sound events one per line.
    /// </summary>
    class SoundBankInfoFileParser : ISoundBankInfoFileParser
    {
        internal const string InfoFileExtension = ".txt";

        public List<ISoundBank> GetSoundBanks(IUnrealEdProxy unrealEd)
        {
            string folder = unrealEd.WwiseGeneratedSoundBanksPath;
            // The tree's bank items find the bank files in the folder the definitions came from.
            SoundBankFileFinder.GeneratedSoundBanksPath = folder;
            // An unset or missing folder holds no definitions.
            if (!Directory.Exists(folder))
                return new List<ISoundBank>();

            return Directory.GetFiles(folder, "*" + InfoFileExtension).OrderBy(x => x)
                .Select(x => (ISoundBank)new SoundBank(Path.GetFileNameWithoutExtension(x),
                    File.ReadAllLines(x).Select(line => line.Trim()).Where(line => line.Length > 0).ToList()))
                .ToList();
        }
    }
}
