/*
 * Writes a tab-separated text file that maps level keys to the sound events each level needs. For
 * each level result, it asks the level for its required sound banks through the editor proxy. It
 * then walks each bank's required events and writes one line for every distinct mine type among
 * that event's referencers. Lines collect in one StringBuilder and are written once, at the end,
 * through the file system proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NinjaUtil;
using System.Diagnostics.CodeAnalysis;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public class LevelResultExporter : ILevelResultExporter
    {
        private IUnrealEdProxy UnrealEdProxy;
        private IFileSystemProxy FsProxy;
        public LevelResultExporter(IUnrealEdProxy unrealEdProxy) : this(unrealEdProxy, new FileSystemProxy()) { }
        /// <summary>
        /// Lets code in the same assembly supply its own file system proxy in place of the default
        /// one.
        /// </summary>
        internal LevelResultExporter(IUnrealEdProxy unrealEdProxy, IFileSystemProxy fsProxy)
        {
            this.UnrealEdProxy = unrealEdProxy;
            this.FsProxy = fsProxy;
        }
        public void Export(IEnumerable<ILevelResult> levelResults, string filePath)
        {
            StringBuilder builder = new StringBuilder();
            foreach (ILevelResult levelResult in levelResults)
            {
                List<ISoundBankResult> requiredSoundBanks = levelResult.GetRequiredSoundBanks(UnrealEdProxy);
                foreach (ISoundBankResult soundBankResult in requiredSoundBanks)
                {
                    foreach (ISoundEventResult soundEventResult in soundBankResult.RequiredSoundEvents)
                    {
                        // Distinct keeps one line per mine type, even when several referencers of
                        // an event share that type.
                        IEnumerable<string> uniqueMineTypes = soundEventResult.Referencers.Select(x => x.MineType).Distinct();
                        foreach (string mineType in uniqueMineTypes)
                        {
                            // For mine type "A", level "L1" and event "E", the written line is
                            // A_L1, a tab, then "E" in quotes.
                            string levelKey = String.Format("{0}_{1}", mineType, levelResult.Name);
                            builder.AppendLineFormat("{0}\t\"{1}\"", levelKey, soundEventResult.Name);
                        }
                    }
                }
            }
            // The file is written only after every level is processed, so an empty input still
            // writes empty text.
            FsProxy.WriteAllText(filePath, builder.ToString());
        }
    }
}
