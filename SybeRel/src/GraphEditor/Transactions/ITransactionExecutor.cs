/*
 * Declares the graph edits behind the editor's commands. Adding, linking, pasting, renaming nodes,
 * removing objects and setting the root take the graph model. Grouping, moving and layout take
 * view models instead.
 */
namespace JalraRia.SybeRel.GraphEditor.Transactions
{
    using System.Collections.Generic;
    using System.Windows;

    using JalraRia.SybeRel.GraphEditor.Model;
    using JalraRia.SybeRel.GraphEditor.ViewModel;

    /// <summary>
    /// Runs each edit of the graph as an undoable transaction.
    /// </summary>
    public interface ITransactionExecutor
    {
        INode AddNode(IGraph graphModel, INodeType nodeType, double xPosition, double yPosition);
        INode AddExistingNode(IGraph graphModel, INodeType nodeType, double xPosition, double yPosition);
        ILink AddLink(IGraph graphModel, INode sourceNodeModel, INode targetNodeModel);
        /// <summary>
        /// The serializer turns the clipboard bytes into new objects of the graph; the returned
        /// list holds the objects the paste produced.
        /// </summary>
        List<IGraphObject> PasteGraphObjects(IGraph graphModel, IGraphObjectSerializer serializer, List<byte> clipboardData);
        /// <summary>
        /// Writes the clipboard data onto an object that already exists, rather than creating new
        /// ones, so it has nothing to return.
        /// </summary>
        void PasteOntoGraphObject(IGraph graphModel, IGraphObjectSerializer serializer, List<byte> clipboardData, IGraphObject graphObject);
        void RenameNode(INode nodeModel, string newName);
        void RenameGroup(IGroupViewModel groupModel, string newName);
        void RemoveGraphObjects(IGraph graphModel, IEnumerable<IGraphObject> graphObjectsToRemove);
        void AddGroup(IGraphViewModel graphViewModel, IGroupViewModel groupToAdd, IEnumerable<INodeViewModel> nodesInGroup);
        void RemoveGroups(IGraphViewModel graphViewModel, IEnumerable<IGroupViewModel> groupsToRemove);
        /// <summary>
        /// One delta is passed for the whole set of nodes.
        /// </summary>
        void MoveNodes(IEnumerable<INodeViewModel> nodes, Vector delta);
        void AutoLayout(IGraphViewModel graphViewModel);
        void SetNodeAsRoot(IGraph graphModel, INode newRoot);
    }
}
