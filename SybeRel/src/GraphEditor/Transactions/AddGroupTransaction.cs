/*
 * Creates a group in a graph view model from a set of node view models as an undoable step. Do
 * tags each member node with the group's name and then adds the group. Undo removes the group and
 * clears the tags.
 */
using System;
using System.Collections.Generic;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
    public class AddGroupTransaction : Transaction
    {
        private IGraphViewModel GraphViewModel { get; set; }
        private IGroupViewModel GroupToAdd { get; set; }
        private List<INodeViewModel> NodesInGroup { get; set; }
        private bool HasDone { get; set; }

        public override string Description
        {
            get { return "Create group"; }
        }

        public AddGroupTransaction(IGraphViewModel graphViewModel, IGroupViewModel groupToAdd, IEnumerable<INodeViewModel> nodesInGroup)
        {
            if (graphViewModel == null)
            {
                throw new ArgumentNullException("graphViewModel");
            }
            if (groupToAdd == null)
            {
                throw new ArgumentNullException("groupToAdd");    
            }
            if (nodesInGroup == null)
            {
                throw new ArgumentNullException("nodesInGroup");
            }

            GraphViewModel = graphViewModel;
            GroupToAdd = groupToAdd;
            // The member list is copied, so later changes to the caller's collection do not change
            // which nodes are tagged or untagged.
            NodesInGroup = new List<INodeViewModel>(nodesInGroup);
        }

        public override void Do()
        {
            HasDone = true;

            // The group's Name is read at the time of Do, so the tags carry whatever name the
            // group has then.
            NodesInGroup.ForEach(x => x.GroupName = GroupToAdd.Name);
            GraphViewModel.AddGroup(GroupToAdd);
        }

        public override void Undo()
        {
            if (!HasDone)
            {
                throw new InvalidOperationException("Attempted to undo a transaction that hasn't been done");
            }
            
            GraphViewModel.RemoveGroup(GroupToAdd);
            // Every member ends with an empty GroupName, whatever group it had before Do.
            NodesInGroup.ForEach(x => x.GroupName = string.Empty);
        }
    }
}
