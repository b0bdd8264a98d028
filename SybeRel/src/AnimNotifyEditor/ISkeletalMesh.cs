using System;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A mesh to preview sequences on, ordered by name.
    /// </summary>
    public interface ISkeletalMesh : IComparable
    {
        string Name { get; }
    }
}
