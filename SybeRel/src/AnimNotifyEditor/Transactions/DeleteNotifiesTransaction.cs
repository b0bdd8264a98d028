/*
 * Removes a set of notifies from a sequence as an undoable step. The notifies are flagged
 * transient while they are out; Undo restores, unflags and reselects them. The same captured list
 * drives Do, Undo and the singular or plural Description.
 */
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class DeleteNotifiesTransaction : Transaction
    {
        private IAnimSequence AnimSequence { get; set; }
        private IEnumerable<IAnimNotify> AnimNotifiesToDelete { get; set; }
        private IAnimNotifyEditorControl EditorControl { get; set; }

        public DeleteNotifiesTransaction(IAnimNotifyEditorControl editorControl, IAnimSequence animSequence, IEnumerable<IAnimNotify> animNotifiesToDelete)
        {
            EditorControl = editorControl;
            AnimSequence = animSequence;
            // The list is copied here, so later changes to the caller's collection, such as a
            // changing selection, cannot alter what is deleted or restored.
            AnimNotifiesToDelete = animNotifiesToDelete.ToList();
        }

        public override string Description
        {
            get { return string.Format("Delete {0}", AnimNotifiesToDelete.Count() == 1 ? "Notify" : "Notifies"); }
        }

        public override void Do()
        {
            foreach (IAnimNotify toDelete in AnimNotifiesToDelete)
            {
                toDelete.IsTransient = true;
            }

             AnimSequence.AnimNotifies.RemoveRange(AnimNotifiesToDelete);
        }

        public override void Undo()
        {
            AnimSequence.AnimNotifies.AddRange(AnimNotifiesToDelete);
            foreach (IAnimNotify toDelete in AnimNotifiesToDelete)
            {
                toDelete.IsTransient = false;
            }

            // Only Undo changes the selection; Do leaves it as it was.
            EditorControl.SelectNotifies(AnimNotifiesToDelete);
        }
    }
}
