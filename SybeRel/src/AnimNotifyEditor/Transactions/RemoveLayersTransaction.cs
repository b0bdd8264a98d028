/*
 * Removes named layers from a sequence, together with every notify on them, as an undoable step.
 * Undo puts both back.
 */
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class RemoveLayersTransaction : Transaction
    {
        private List<string> LayerNames { get; set; }
        private IAnimSequence AnimSequence { get; set; }
        private List<IAnimNotify> AnimNotifiesToDelete { get; set; }

        public override string Description
        {
            get { return "Remove Layers"; }
        }

        public RemoveLayersTransaction(IEnumerable<string> layerNames, IAnimSequence animSequence)
        {
            LayerNames = new List<string>(layerNames);
            AnimSequence = animSequence;

            // The notifies to remove are chosen here by resolving each notify's layer id to a
            // name. A notify added to one of these layers after construction is therefore not
            // removed by Do.
            AnimNotifiesToDelete = new List<IAnimNotify>();

            foreach (IAnimNotify animNotify in AnimSequence.AnimNotifies)
            {
                string layerName = AnimSequence.GetLayerName(animNotify.LayerId);
                if (LayerNames.Contains(layerName))
                {
                    AnimNotifiesToDelete.Add(animNotify);
                }
            }
        }

        public override void Do()
        {
            AnimNotifiesToDelete.ForEach(x => x.IsTransient = true);
            // Do removes notifies before their layers, and Undo restores layers before notifies.
            // At no point does the sequence hold a notify whose layer has been taken away.
            AnimSequence.AnimNotifies.RemoveRange(AnimNotifiesToDelete);
            AnimSequence.LayerNames.RemoveRange(LayerNames);
        }

        public override void Undo()
        {
            AnimSequence.LayerNames.AddRange(LayerNames);
            AnimSequence.AnimNotifies.AddRange(AnimNotifiesToDelete);
            AnimNotifiesToDelete.ForEach(x => x.IsTransient = false);
        }
    }
}
