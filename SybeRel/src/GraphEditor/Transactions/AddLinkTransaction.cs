/*
 * Adds a link between two graph nodes as an undoable step. Do asks the graph to create the link
 * and keeps the result in LinkModelAdded, which Undo then removes. Description names both nodes by
 * their friendly names, for example Add link from "A" to "B".
 */
using System;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
    public class AddLinkTransaction : Transaction
    {
        private IGraph GraphModel { get; set; }
        private INode SourceNodeModel { get; set; }
        private INode TargetNodeModel { get; set; }
        public ILink LinkModelAdded { get; private set; }

        public override string Description
        {
            get
            {
                return string.Format(@"Add link from ""{0}"" to ""{1}""", SourceNodeModel.FriendlyName, TargetNodeModel.FriendlyName);
            }
        }

        public AddLinkTransaction(IGraph graphModel, INode sourceNodeModel, INode targetNodeModel)
        {
            if (graphModel == null || sourceNodeModel == null || targetNodeModel == null)
            {
                // No parameter name is given, so the exception does not say which of the three
                // arguments was null.
                throw new ArgumentNullException();
            }

            GraphModel = graphModel;
            SourceNodeModel = sourceNodeModel;
            TargetNodeModel = targetNodeModel;
        }

        public override void Do()
        {
            // Each Do, including a redo, asks the graph for a link again and keeps whatever it
            // returns. LinkModelAdded therefore refers to the most recent one.
            LinkModelAdded = GraphModel.AddLink(SourceNodeModel, TargetNodeModel);
        }

        public override void Undo()
        {
            // A null LinkModelAdded marks a step that has not been done yet.
            if (LinkModelAdded == null)
            {
                throw new InvalidOperationException("Attempted to undo a transaction that hasn't been done");
            }
            GraphModel.RemoveLink(LinkModelAdded);
        }
    }
}
