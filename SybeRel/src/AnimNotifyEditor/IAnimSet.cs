using System.Collections.Generic;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// An anim set: its sequences and the name of the mesh they are made for.
    /// </summary>
    public interface IAnimSet
    {
        string Name { get; }
        string MeshName { get; }
        List<IAnimSequence> AnimSequences { get; }
        void EnsureMeshLoaded();
    }
}
