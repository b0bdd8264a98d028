/*
 * Writes a sequence of level results to the file at a given path.
 */
using System.Collections.Generic;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public interface ILevelResultExporter
    {
        void Export(IEnumerable<ILevelResult> levelResults, string filePath);
    }
}
