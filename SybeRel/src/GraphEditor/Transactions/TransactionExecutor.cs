/*
 * Wraps each graph editing operation in a transaction object and hands it to the injected
 * transaction stack, so callers such as the editor view model can request edits without building
 * transactions themselves. Every public method follows the same order: construct the transaction
 * from its arguments, pass it to TransactionStack.Do, and, where the operation has a result, read
 * that result from the transaction afterwards. Operations on graph content take the IGraph model
 * or its nodes, while group operations, node moves and auto layout take view models.
 */
namespace JalraRia.SybeRel.GraphEditor.Transactions
{
    using System.Collections.Generic;
    using System.Windows;

    using JalraRia.NinjaGUI.Transactions;

    using JalraRia.SybeRel.GraphEditor.Model;
    using JalraRia.SybeRel.GraphEditor.ViewModel;

    public class TransactionExecutor : ITransactionExecutor
    {
        /// <summary>
        /// The stack is supplied from outside and kept for the executor's lifetime. Every method
        /// below passes its transaction to this stack rather than editing the graph itself.
        /// </summary>
        public TransactionExecutor(ITransactionStack transactionStack)
        {
            this.TransactionStack = transactionStack;
        }

        public ITransactionStack TransactionStack { get; private set; }

        public INode AddNode(IGraph graphModel, INodeType nodeType, double xPosition, double yPosition)
        {
            var transaction = new AddNodeTransaction(graphModel, nodeType, xPosition, yPosition);
            // The new node is read from the transaction only after Do returns, because the
            // transaction, not the executor, creates it.
            this.TransactionStack.Do(transaction);
            return transaction.NodeModelAdded;
        }

        public INode AddExistingNode(IGraph graphModel, INodeType nodeType, double xPosition, double yPosition)
        {
            var transaction = new AddExistingNodeTransaction(graphModel, nodeType, xPosition, yPosition);
            this.TransactionStack.Do(transaction);
            return transaction.ExistingNodeModelAdded;
        }

        public ILink AddLink(IGraph graphModel, INode sourceNodeModel, INode targetNodeModel)
        {
            var transaction = new AddLinkTransaction(graphModel, sourceNodeModel, targetNodeModel);
            this.TransactionStack.Do(transaction);
            return transaction.LinkModelAdded;
        }

        public List<IGraphObject> PasteGraphObjects(IGraph graphModel, IGraphObjectSerializer serializer, List<byte> clipboardData)
        {
            var transaction = new PasteGraphObjectsTransaction(graphModel, serializer, clipboardData);
            // The list of pasted objects is returned so the caller can find their view objects and
            // select them.
            this.TransactionStack.Do(transaction);
            return transaction.PastedGraphObjects;
        }

        public void PasteOntoGraphObject(IGraph graphModel, IGraphObjectSerializer serializer, List<byte> clipboardData, IGraphObject graphObject)
        {
            // Paste-onto returns nothing; the clipboard bytes, the serializer and the target
            // object all go to the transaction.
            var transaction = new PasteOntoGraphObjectTransaction(graphModel, serializer, clipboardData, graphObject);
            this.TransactionStack.Do(transaction);
        }

        public void RenameNode(INode nodeModel, string newName)
        {
            this.TransactionStack.Do(new RenameNodeTransaction(nodeModel, newName));
        }

        public void RenameGroup(IGroupViewModel groupModel, string newName)
        {
            this.TransactionStack.Do(new RenameGroupTransaction(groupModel, newName));
        }

        public void RemoveGraphObjects(IGraph graphModel, IEnumerable<IGraphObject> graphObjectsToRemove)
        {
            // The whole collection becomes one transaction, not one transaction per object.
            this.TransactionStack.Do(new RemoveGraphObjectsTransaction(graphModel, graphObjectsToRemove));
        }

        public void AddGroup(IGraphViewModel graphViewModel, IGroupViewModel groupToAdd, IEnumerable<INodeViewModel> nodesInGroup)
        {
            this.TransactionStack.Do(new AddGroupTransaction(graphViewModel, groupToAdd, nodesInGroup));
        }

        public void RemoveGroups(IGraphViewModel graphViewModel, IEnumerable<IGroupViewModel> groupsToRemove)
        {
            this.TransactionStack.Do(new RemoveGroupsTransaction(graphViewModel, groupsToRemove));
        }

        public void MoveNodes(IEnumerable<INodeViewModel> nodes, Vector delta)
        {
            // All the given nodes share one delta inside a single transaction.
            this.TransactionStack.Do(new MoveNodesTransaction(nodes, delta));
        }

        public void AutoLayout(IGraphViewModel graphViewModel)
        {
            this.TransactionStack.Do(new AutoLayoutTransaction(graphViewModel));
        }

        public void SetNodeAsRoot(IGraph graphModel, INode newRoot)
        {
            this.TransactionStack.Do(new SetNodeAsRootTransaction(graphModel, newRoot));
        }
    }
}
