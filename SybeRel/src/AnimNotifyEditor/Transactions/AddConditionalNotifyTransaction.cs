/*
 * Adds a conditional notify of a given child type to a sequence, at a given time and layer, as an
 * undoable step. The first Do builds the notify through the sequence and exposes it as NewNotify.
 * Undo flags it transient and takes it out of AnimNotifies.
 */
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class AddConditionalNotifyTransaction: Transaction
    {
        private IAnimNotifyEditorControl EditorControl { get; set; }
        private IAnimSequence ParentSequence { get; set; }
        private string ChildNotifyType { get; set; }
        private int LayerId { get; set; }
        private float TimeToAddAt { get; set; }
        public IAnimNotifyConditional NewNotify { get; private set; }

        public AddConditionalNotifyTransaction(IAnimNotifyEditorControl editorControl, IAnimSequence parentSequence, string childNotifyType, int layerId, float timeToAddAt)
        {
            EditorControl = editorControl;
            ParentSequence = parentSequence;
            ChildNotifyType = childNotifyType;
            LayerId = layerId;
            TimeToAddAt = timeToAddAt;
        }

        public override string Description
        {
            get { return string.Format("Add Conditional Notify"); }
        }

        public override void Do()
        {
            if (NewNotify == null)
            {
                NewNotify = ParentSequence.CreateConditionalNotify(ChildNotifyType, TimeToAddAt, LayerId);
                ParentSequence.AnimNotifies.Add(NewNotify);
            }
            else
            {
                // Redo puts back the instance made on the first Do rather than creating another.
                // Other steps holding this notify, such as moves, therefore still refer to the
                // object in the sequence. Redo also unflags and selects it, which the first Do
                // does not do.
                ParentSequence.AnimNotifies.Add(NewNotify);
                NewNotify.IsTransient = false;
                EditorControl.SelectNotifies(new[] {NewNotify});
            }
        }

        public override void Undo()
        {
            NewNotify.IsTransient = true;
            ParentSequence.AnimNotifies.Remove(NewNotify);
        }
    }
}
