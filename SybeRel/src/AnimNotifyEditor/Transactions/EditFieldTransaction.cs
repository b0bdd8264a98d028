/*
 * Sets one string value on several object properties as an undoable step, and Undo restores each
 * property's own earlier value. Successive edits to the same properties can be merged into one
 * step through IsCombinable and Combine.
 */
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor.Transactions
{
    internal class EditFieldTransaction : Transaction
    {
        private List<BaseObjectProperty> FieldsToSet { get; set; }
        private List<string> OldValues { get; set; }
        private string NewValue { get; set; }

        public EditFieldTransaction(IEnumerable<BaseObjectProperty> fieldsToSet, IEnumerable<string> oldValues, string newValue)
        {
            FieldsToSet = fieldsToSet.ToList();
            // OldValues is matched to FieldsToSet by position, so the two must have the same
            // length and order.
            OldValues = oldValues.ToList();
            NewValue = newValue;
        }

        public override string Description
        {
            get { return "Edit Field"; }
        }

        public override void Do()
        {
            foreach (BaseObjectProperty field in FieldsToSet)
            {
                field.StringValue = NewValue;
            }
        }

        public override void Undo()
        {
            for (int i = 0; i < FieldsToSet.Count; ++i)
            {
                FieldsToSet[i].StringValue = OldValues[i];
            }
        }

        public override bool IsCombinable(ITransaction otherTransaction)
        {
            EditFieldTransaction candidate = otherTransaction as EditFieldTransaction;
            if (candidate == null)
            {
                return false;
            }

            // Combinable only with another field edit over the same properties in the same order,
            // compared item by item with default equality.
            return FieldsToSet.SequenceEqual(candidate.FieldsToSet);
        }

        public override void Combine(ITransaction otherTransaction)
        {
            EditFieldTransaction candidate = otherTransaction as EditFieldTransaction;

            // The merged step keeps its own OldValues and takes the later NewValue. Edits typing
            // "a", then "ab", then "abc" become one step whose Undo restores the value from before
            // "a".
            NewValue = candidate.NewValue;
        }
    }
}
