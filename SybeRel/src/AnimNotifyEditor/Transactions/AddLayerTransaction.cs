/*
 * Adds one layer name to a sequence's layer list as an undoable step, and Undo removes it again.
 */
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class AddLayerTransaction : Transaction
    {
        private string LayerName { get; set; }
        private IAnimSequence AnimSequence { get; set; }

        public override string Description
        {
            get { return "Add Layer"; }
        }

        public AddLayerTransaction(string layerName, IAnimSequence animSequence)
        {
            LayerName = layerName;
            AnimSequence = animSequence;
        }

        public override void Do()
        {
            AnimSequence.LayerNames.Add(LayerName);
        }

        public override void Undo()
        {
            // Removal is by name, so Undo expects the layer still to be called LayerName. A later
            // rename of it has to be undone first.
            AnimSequence.LayerNames.Remove(LayerName);
        }
    }
}
