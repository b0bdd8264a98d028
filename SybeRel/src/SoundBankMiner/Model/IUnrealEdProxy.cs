/*
 * Exposes the path to the Wwise generated sound banks and lets callers view an editor object by
 * name.
 */
namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public interface IUnrealEdProxy
    {
        string WwiseGeneratedSoundBanksPath { get; }

        void ViewObject(string objectName);
    }
}
