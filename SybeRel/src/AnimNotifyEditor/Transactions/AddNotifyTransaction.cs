/*
 * Adds a plain notify of a named type to a sequence as an undoable step. The first Do creates it
 * through ParentSequence.CreateNotify and keeps it in NewNotify for the caller to read. Undo flags
 * it transient and removes it from AnimNotifies.
 */
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class AddNotifyTransaction : Transaction
    {
        private IAnimNotifyEditorControl EditorControl { get; set; }
        private IAnimSequence ParentSequence { get; set; }
        private string NotifyType { get; set; }
        private int LayerId { get; set; }
        private float TimeToAddAt { get; set; }
        public IAnimNotify NewNotify { get; private set; }

        public AddNotifyTransaction(IAnimNotifyEditorControl editorControl, IAnimSequence parentSequence, string notifyType, int layerId, float timeToAddAt)
        {
            EditorControl = editorControl;
            ParentSequence = parentSequence;
            NotifyType = notifyType;
            LayerId = layerId;
            TimeToAddAt = timeToAddAt;
        }

        public override string Description
        {
            get { return string.Format("Add Notify"); }
        }

        public override void Do()
        {
            if (NewNotify == null)
            {
                NewNotify = ParentSequence.CreateNotify(NotifyType, TimeToAddAt, LayerId);
                ParentSequence.AnimNotifies.Add(NewNotify);
            }
            else
            {
                // On redo the stored instance is re-added rather than recreated, then unflagged
                // and selected. The first Do neither selects it nor sets IsTransient.
                ParentSequence.AnimNotifies.Add(NewNotify);
                NewNotify.IsTransient = false;
                EditorControl.SelectNotifies(new[] { NewNotify });
            }
        }

        public override void Undo()
        {
            NewNotify.IsTransient = true;
            ParentSequence.AnimNotifies.Remove(NewNotify);
        }
    }
}
