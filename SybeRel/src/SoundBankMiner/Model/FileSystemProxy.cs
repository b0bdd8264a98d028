/*
 * Hands file size lookups and whole-file text writes to System.IO's FileInfo and File, behind
 * IFileSystemProxy.
 */
using System.IO;

namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    class FileSystemProxy : IFileSystemProxy
    {
        public long GetFileSize(string path)
        {
            return new FileInfo(path).Length;
        }

        public void WriteAllText(string path, string text)
        {
            File.WriteAllText(path, text);
        }
    }
}
