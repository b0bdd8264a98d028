/*
 * Checks the graph editor's undo steps and view-model wiring using Moq mocks. Renames run through
 * a TransactionExecutor onto a TransactionStack, an add-existing-node transaction rewrites its
 * description once Do runs, and a MainControlViewModel only picks up a graph view model after the
 * editor's graph is set. Each test builds its own stack and mocks, so the tests share no state.
 */
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.Transactions;
using JalraRia.SybeRel.GraphEditor.ViewModel;
using Moq;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// The graph editor's own rules, over stand-in models (the real ones are JalraRia's).
    /// </summary>
    public class GraphEditorTests
    {
        /// <summary>
        /// The view models that start renames can't load under Mono (their mouse handlers take
        /// PresentationCore types), so the renames go straight to the executor, as they do.
        /// </summary>
        [Fact]
        public void RenamesAreUndoStepsNamedAfterTheOldName()
        {
            var node = new Mock<INode>();
            // SetupProperty makes FriendlyName a real get/set property that starts at "A", so the
            // rename's write and the later undo can both be observed.
            node.SetupProperty(x => x.FriendlyName, "A");
            var group = new Mock<IGroupViewModel>();
            group.SetupProperty(x => x.FriendlyName, "G");
            var stack = new TransactionStack();
            var executor = new TransactionExecutor(stack);

            executor.RenameNode(node.Object, "B");
            Assert.Equal("B", node.Object.FriendlyName);
            // The description is built from the old name "A" and the new name "B".
            // PendingUndoTransaction is the step that Undo reverts next.
            Assert.Equal("Rename \"A\" to \"B\"", stack.PendingUndoTransaction.Description);
            stack.Undo();
            Assert.Equal("A", node.Object.FriendlyName);
            // Redo reapplies the same transaction, so the name returns to "B" instead of staying
            // at the undone "A".
            stack.Redo();
            Assert.Equal("B", node.Object.FriendlyName);

            executor.RenameGroup(group.Object, "H");
            Assert.Equal("Rename \"G\" to \"H\"", stack.PendingUndoTransaction.Description);
        }

        [Fact]
        public void AddedExistingNodeIsDescribedByTypeThenByName()
        {
            var nodeType = new NodeType(1, "NTActionGraph_NodeDef");
            var graph = new Mock<IGraph>();
            // The mock answers only the exact arguments (nodeType, 10, 20), so the transaction
            // must pass the values it was built with.
            graph.Setup(x => x.AddExistingNode(nodeType, 10, 20)).Returns(Mock.Of<INode>(x => x.FriendlyName == "Door"));
            var transaction = new AddExistingNodeTransaction(graph.Object, nodeType, 10, 20);

            // Before Do there is no node yet, so the description can only name the type.
            Assert.Equal("Add existing node of type \"NTActionGraph_NodeDef\"", transaction.Description);
            transaction.Do();
            Assert.Equal("Add existing node \"Door\"", transaction.Description);
        }

        [Fact]
        public void MainControlViewModelMadeBeforeTheGraphGetsItOnceSet()
        {
            var graphViewModel = Mock.Of<IGraphViewModel>();
            // The editor view model and the page share this factory. It returns graphViewModel for
            // null because SetGraph is later called with null.
            var viewModelFactory = Mock.Of<IViewModelFactory>(x => x.CreateGraphViewModel(null) == graphViewModel);
            var editorViewModel = new EditorViewModel(null, viewModelFactory, null);
            var viewModel = new MainControlViewModel(editorViewModel, new TransactionStack(), viewModelFactory);

            Assert.Null(viewModel.GraphViewModel);
            // The graph is set after the page already exists, and the page must still receive it.
            editorViewModel.SetGraph(null);
            Assert.Same(graphViewModel, viewModel.GraphViewModel);
        }
    }
}
