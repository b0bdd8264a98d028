namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    /// <summary>
    /// The file system calls of the miner's screens; for testability.
    /// </summary>
    interface IFileSystemProxy
    {
        long GetFileSize(string path);
        void WriteAllText(string path, string text);
    }
}
