/*
 * Looks up a file for a sound bank name and returns it as a string.
 */
namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    interface ISoundBankFileFinder
    {
        string FindFile(string bankName);
    }
}
