using System.Collections.Generic;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// What the editor reads from the host: anim sets, meshes, notify types, the property window
    /// and the property serializer.
    /// </summary>
    public interface IAnimNotifyEditorContext
    {
        List<IAnimSet> AnimSets { get; }
        List<ISkeletalMesh> SkelMeshes { get; }
        List<string> NotifyTypes { get; }
        IPropertySerializer PropertySerializer { get; }
        bool IsPropertyWindowOpen { get; set; }
        void RefreshSkelMeshes();
        void UpdatePropertiesWindow(IEnumerable<IAnimNotify> notifies);
        string GetWwiseEventFromClipboard();
    }
}
