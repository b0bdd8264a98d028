/*
 * Pastes notifies from clipboard text into a sequence on a given layer, optionally at a given
 * time, as an undoable step. The first Do turns the text into notify objects through
 * AnimNotifySerializer and keeps them as PastedNotifies. Undo flags them transient and removes
 * them, and redo puts the same objects back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class PasteNotifiesTransaction : Transaction
    {
        private IAnimNotifyEditorControl EditorControl { get; set; }
        private IAnimSequence ParentSequence { get; set; }
        private string ClipboardData { get; set; }
        private float? TimeToPasteAt { get; set; }
        private int LayerId { get; set; }

        public ReadOnlyCollection<IAnimNotify> PastedNotifies { get; private set; }

        public PasteNotifiesTransaction(IAnimNotifyEditorControl editorControl, IAnimSequence parentSequence, string clipboardData, int layerId, float? timeToPasteAt)
        {
            EditorControl = editorControl;
            ParentSequence = parentSequence;
            ClipboardData = clipboardData;
            LayerId = layerId;
            TimeToPasteAt = timeToPasteAt;
            PastedNotifies = null;
        }

        public override string Description
        {
            // PastedNotifies is null before the first Do, so until then the description reads
            // Paste Notifies.
            get { return string.Format("Paste {0}", (PastedNotifies != null) && (PastedNotifies.Count == 1) ? "Notify" : "Notifies"); }
        }

        public override void Do()
        {
            if (PastedNotifies == null)
            {
                // This branch does not itself add the results to AnimNotifies; only the redo
                // branch below calls AddRange.
                PastedNotifies = AnimNotifySerializer.Deserialize(ClipboardData, ParentSequence, EditorControl.EditorContext, LayerId, TimeToPasteAt).AsReadOnly();
            }
            else
            {
                ParentSequence.AnimNotifies.AddRange(PastedNotifies);
                foreach (IAnimNotify notify in PastedNotifies)
                {
                    notify.IsTransient = false;
                }
            }

            // Both the first Do and every redo select the pasted notifies.
            EditorControl.SelectNotifies(PastedNotifies);
        }

        public override void Undo()
        {
            foreach (IAnimNotify notify in PastedNotifies)
            {
                notify.IsTransient = true;
            }

            ParentSequence.AnimNotifies.RemoveRange(PastedNotifies);
        }
    }
}
