/*
 * Moves notifies to new times as an undoable step. The old and new time of each notify are kept in
 * lists that run parallel to the notify list. Repeated moves of the same notifies can be folded
 * into a single step.
 */
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class MoveNotifiesTransaction : Transaction
    {
        private List<IAnimNotify> AnimNotifiesToMove { get; set; }
        private List<float> OldTimes { get; set; }
        private List<float> NewTimes { get; set; }

        public MoveNotifiesTransaction(IEnumerable<IAnimNotify> animNotifiesToMove, IEnumerable<float> oldTimes, IEnumerable<float> newTimes)
        {
            AnimNotifiesToMove = animNotifiesToMove.ToList();
            OldTimes = oldTimes.ToList();
            // All three lists are copied and matched by index: entry i of OldTimes and of NewTimes
            // belongs to notify i.
            NewTimes = newTimes.ToList();
        }

        public override string Description
        {
            get { return string.Format("Move {0}", AnimNotifiesToMove.Count() == 1  ? "Notify" : "Notifies"); }
        }

        public override void Do()
        {
            for (int i = 0; i < AnimNotifiesToMove.Count; ++i)
            {
                AnimNotifiesToMove[i].Time = NewTimes[i];
            }
        }

        public override void Undo()
        {
            for (int i = 0; i < AnimNotifiesToMove.Count; ++i)
            {
                AnimNotifiesToMove[i].Time = OldTimes[i];
            }
        }

        public override bool IsCombinable(ITransaction otherTransaction)
        {
            MoveNotifiesTransaction candidate = otherTransaction as MoveNotifiesTransaction;
            if (candidate == null)
            {
                return false;
            }

            // Requires the same notifies in the same order, since times are applied by position.
            return AnimNotifiesToMove.SequenceEqual(candidate.AnimNotifiesToMove);
        }

        public override void Combine(ITransaction otherTransaction)
        {
            MoveNotifiesTransaction candidate = otherTransaction as MoveNotifiesTransaction;
            if (candidate == null)
            {
                return;
            }

            // Only the end times are replaced. A move from 1.0 to 1.2 followed by one to 1.5
            // becomes a single step from 1.0 to 1.5. Copying the list keeps it from being shared
            // with the later step.
            NewTimes = candidate.NewTimes.ToList();
        }
    }
}
