using System.Collections.Generic;
using System.ComponentModel;
using JalraRia.NinjaGUI;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// An anim sequence: its notifies and its named layers. Layers are known by name in
    /// LayerNames and by id in the notifies' LayerId.
    /// </summary>
    public interface IAnimSequence : INotifyPropertyChanged
    {
        string Name { get; }
        float Length { get; }
        CustomObservableCollection<IAnimNotify> AnimNotifies { get; }
        CustomObservableCollection<string> LayerNames { get; }
        string GetLayerName(int layerId);
        int GetLayerId(string layerName);
        LayerColor GetLayerColor(int layerId);
        void SetLayerColor(int layerId, LayerColor color);
        void OnSelected(ISkeletalMesh previewMesh);

        /// <summary>
        /// Creates one notify per type, time and layer id, and adds them to AnimNotifies.
        /// </summary>
        IEnumerable<IAnimNotify> AddNotifies(IEnumerable<string> types, IEnumerable<float> times, IEnumerable<int> layerIds);

        /// <summary>
        /// Creates a notify without adding it to AnimNotifies.
        /// </summary>
        IAnimNotify CreateNotify(string type, float time, int layerId);

        /// <summary>
        /// Creates a conditional notify with a child of the given type, without adding it to
        /// AnimNotifies.
        /// </summary>
        IAnimNotifyConditional CreateConditionalNotify(string childType, float time, int layerId);
    }
}
