/*
 * Renames one layer of a sequence as an undoable step by replacing its entry in the layer list. Do
 * finds the layer by its old name and Undo finds it by its new name; each throws when the name is
 * absent.
 */
using System;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    public class RenameLayerTransaction : Transaction
    {
        private IAnimSequence AnimSequence { get; set; }
        private string NewName { get; set; }
        private string OldName { get; set; }

        private bool HasDone { get; set; }

        public override string Description
        {
            get { return string.Format("Rename layer \"{0}\" to \"{1}\"", OldName, NewName); }
        }

        public RenameLayerTransaction(string newName, string oldName, IAnimSequence animSequence)
        {
            AnimSequence = animSequence;
            NewName = newName;
            OldName = oldName;
        }

        public override void Do()
        {
            HasDone = true;

            int layerIndex = AnimSequence.LayerNames.IndexOf(OldName);
            if (layerIndex == -1)
            {
                throw new Exception(string.Format("Unable to find layer \"{0}\" in anim sequence", OldName));
            }

            // Replacing the entry at its index keeps the layer's position, so the order of the
            // list is unchanged.
            AnimSequence.LayerNames[layerIndex] = NewName;
        }

        public override void Undo()
        {
            // HasDone is set at the start of Do and is the only guard against an Undo that comes
            // before any Do.
            if (!HasDone)
            {
                throw new InvalidOperationException("Attempted to undo a transaction that hasn't been done");
            }

            // Undo looks up NewName, so if a later step renamed this layer again, that step must
            // be undone first.
            int layerIndex = AnimSequence.LayerNames.IndexOf(NewName);
            if (layerIndex == -1)
            {
                throw new Exception(string.Format("Unable to find layer \"{0}\" in anim sequence", NewName));
            }

            AnimSequence.LayerNames[layerIndex] = OldName;
        }
    }
}
