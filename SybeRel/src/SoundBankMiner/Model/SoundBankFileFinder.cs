using System;
using System.IO;
using System.Linq;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    /// <summary>
    /// Finds a bank's file in the generated sound banks folder: the file named after the bank
    /// that is not its definition.
    /// </summary>
    class SoundBankFileFinder : ISoundBankFileFinder
    {
        /// <summary>
        /// Set by SoundBankInfoFileParser when it reads the bank definitions.
        /// </summary>
        internal static string GeneratedSoundBanksPath;

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public string FindFile(string bankName)
        {
            return Directory.GetFiles(GeneratedSoundBanksPath, bankName + ".*")
                .FirstOrDefault(x => !x.EndsWith(SoundBankInfoFileParser.InfoFileExtension, StringComparison.OrdinalIgnoreCase));
        }
    }
}
