/*
 * Runs the graph editor's jobs on a native graph built anew for each test: nodes A, B and C,
 * linked A to B to C to nothing, with A as root, wrapped in a managed Graph. The model reads and
 * writes through to the native nodes and links via Module1, so tests check results either on the
 * model or as text from NativeLinks. OpenScreen composes executor, editor, screen and graph view
 * over the one TransactionStack, so the screen's undo and redo replay what the executor recorded.
 * Tests that need no screen use the model or a bare executor directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.QuariTo.GraphEditor;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.Transactions;
using JalraRia.SybeRel.GraphEditor.ViewModel;
using Moq;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// The graph editor's jobs on a stand-in native graph, through the real Graph, the
    /// transactions and the view models that load under Mono. The editor itself (its fields are
    /// WPF types) and the node, group and link view models (their mouse handlers take
    /// PresentationCore types) do not load here: ViewModels stands in for the last three, each
    /// showing its model as NodeViewModel does.
    /// </summary>
    public unsafe class GraphEditorJobTests
    {
        /// <summary>
        /// Passed to CreateGraph and NodeType, and quoted back in the message asking for a browser
        /// selection.
        /// </summary>
        private const string NodeType = "NTActionGraph_NodeDef";

        // G: A (10, 20) -> B "next", B -> C, C -> empty; A is the root.
        private readonly INTGraphEditor_Graph_Interface* native;
        /// <summary>
        /// Kept so tests can read the native fields after the model or a command changes them.
        /// </summary>
        private readonly INTGraphEditor_Node_Interface* a, b, c;
        private readonly Graph graph;
        /// <summary>
        /// Shared by every executor a test makes, by the screen's undo and redo, and by assertions
        /// on PendingUndoTransaction.
        /// </summary>
        private readonly TransactionStack stack = new TransactionStack();
        /// <summary>
        /// Null until OpenScreen, or a test, sets it.
        /// </summary>
        private TransactionExecutor executor;
        private EditorViewModel editor;
        private MainControlViewModel screen;
        private GraphViewModel view;

        public GraphEditorJobTests()
        {
            native = Engine.CreateGraph("G", NodeType);
            UClass* nodeClass = Module1.GraphGetNodeClass(native, 0);
            // Speed is added only when the node class lacks it, so building the fixture again over
            // the same class doesn't add it twice.
            if (Engine.FindProperty(nodeClass, "Speed") == null)
            {
                Engine.AddProperty(nodeClass, "Speed", PropertyKind.Int, 0);
            }
            a = AddNativeNode("A", 10, 20);
            b = AddNativeNode("B", 0, 0);
            c = AddNativeNode("C", 0, 0);
            FString.Assign(&AddNativeLink(a, b)->FriendlyName, "next");
            AddNativeLink(b, c);
            // A link with a null target is the empty link; the model shows its target as the
            // graph's DummyNode.
            AddNativeLink(c, null);
            // Set before the Graph is made, so the model sees A as its root.
            native->RootNode = a;
            // Wrapped last, once the native graph is complete.
            graph = new Graph(native);
        }

        private INTGraphEditor_Node_Interface* AddNativeNode(string name, float x, float y)
        {
            // The graph's object is the new node's outer; inserting at -1 places it after the
            // existing nodes, as the order in NativeLinks shows.
            INTGraphEditor_Node_Interface* node = Module1.GraphCreateNode(native, Module1.GraphGetNodeClass(native, 0), native->Object);
            FString.Assign(&node->FriendlyName, name);
            node->X = x;
            node->Y = y;
            Module1.GraphInsertNode(native, node, -1);
            return node;
        }

        private INTGraphEditor_Link_Interface* AddNativeLink(INTGraphEditor_Node_Interface* source, INTGraphEditor_Node_Interface* target)
        {
            // The source is the node the link is inserted into; a null target makes an empty link.
            INTGraphEditor_Link_Interface* link = Module1.GraphCreateLink(native, native->Object);
            link->Target = target;
            Module1.NodeInsertLink(source, link, -1);
            return link;
        }

        /// <summary>The native graph as text: "A>B,B>C,C>" (each node's links in order; ">" alone for a node with none).</summary>
        private string NativeLinks()
        {
            var text = new List<string>();
            for (int i = 0; i < native->Nodes.Num; i++)
            {
                INTGraphEditor_Node_Interface* node = Module1.GraphGetNode(native, i);
                var targets = new List<string>();
                for (int j = 0; j < node->Links.Num; j++)
                {
                    INTGraphEditor_Node_Interface* target = Module1.NodeGetLink(node, j)->Target;
                    // Each link prints as "source>target", with nothing after ">" when the target
                    // is null.
                    targets.Add(Module1.FStringToString(&node->FriendlyName) + ">" + (target == null ? "" : Module1.FStringToString(&target->FriendlyName)));
                }
                // A node with no links also prints "Name>", so C's empty link and Door's lack of
                // links look alike: "C>" and "Door>".
                text.Add(targets.Count > 0 ? string.Join(",", targets) : Module1.FStringToString(&node->FriendlyName) + ">");
            }
            return string.Join(",", text);
        }

        private INode Node(string name)
        {
            // Single throws when no node, or more than one, has the name.
            return graph.Nodes.Single(x => x.FriendlyName == name);
        }

        private INodeViewModel View(INode node)
        {
            // Finds the one vertex whose models hold the node; the mocks below give each node view
            // model exactly that node.
            return view.Vertices.Single(x => x.GraphObjectModels.Contains(node));
        }

        /// <summary>The screen as CompositionRoot composes it, on the graph.</summary>
        private void OpenScreen()
        {
            // A new executor over the shared stack, so earlier steps in the test stay undoable
            // from the screen.
            executor = new TransactionExecutor(stack);
            var viewModels = new ViewModels(executor);
            // The serializer is the only IEditor member set up; copy and paste use it.
            editor = new EditorViewModel(Mock.Of<IEditor>(x => x.CreateGraphObjectSerializer() == new GraphObjectSerializer()), viewModels, new ClipboardProxy());
            screen = new MainControlViewModel(editor, stack, viewModels);
            // The cast holds because CreateGraphViewModel below always returns a GraphViewModel.
            view = (GraphViewModel)editor.SetGraph(graph);
        }

        private class ViewModels : IViewModelFactory
        {
            private readonly ITransactionExecutor executor;
            private readonly ViewModelFactory factory;

            public ViewModels(ITransactionExecutor executor)
            {
                this.executor = executor;
                // The real factory serves only the search control; the other view models come from
                // this class.
                factory = new ViewModelFactory(executor, null, null, null, new NodeGrouper());
            }

            public IGraphViewModel CreateGraphViewModel(IGraph graphModel)
            {
                // GraphViewModel gets this factory, so the node, group and link view models it
                // makes are the mocks below.
                return new GraphViewModel(graphModel, this, executor, null, null, null, new NodeGrouper());
            }

            public INodeViewModel CreateNodeViewModel(INode node)
            {
                var viewModel = new Mock<INodeViewModel>();
                // Called first so the specific setups after it take precedence, while properties
                // left unset, such as IsRoot and IsHidden, still keep what is written to them.
                viewModel.SetupAllProperties();
                viewModel.Setup(x => x.GraphObjectModels).Returns(new[] { node });
                // Read on each access, so a rename of the model shows in the view model.
                viewModel.Setup(x => x.FriendlyName).Returns(() => node.FriendlyName);
                viewModel.Setup(x => x.IsDummy).Returns(node.IsDummy);
                // The set both stores the value for the getter and writes it to the node.
                viewModel.SetupProperty(x => x.GroupName, node.GroupName).SetupSet(x => x.GroupName = It.IsAny<string>()).Callback<string>(value => node.GroupName = value);
                // Position reads and writes go straight to the node, so moves and layouts reach
                // the native node.
                viewModel.SetupGet(x => x.X).Returns(() => node.X);
                viewModel.SetupSet(x => x.X = It.IsAny<double>()).Callback<double>(value => node.X = value);
                viewModel.SetupGet(x => x.Y).Returns(() => node.Y);
                viewModel.SetupSet(x => x.Y = It.IsAny<double>()).Callback<double>(value => node.Y = value);
                return Selectable(viewModel);
            }

            public IGroupViewModel CreateGroupViewModel(IEnumerable<INodeViewModel> childNodeViewModels, string name)
            {
                // A group has no model objects; this is why PasteOnto can't run with a group
                // selected.
                return Mock.Of<IGroupViewModel>(x => x.Name == name && x.GraphObjectModels == new IGraphObject[0]);
            }

            public ILinkViewModel CreateLinkViewModel(ILink link, INodeViewModel source, INodeViewModel target, ILinkViewModel parent = null)
            {
                var viewModel = new Mock<ILinkViewModel>();
                // Lets the mock also be cast to IDisposable.
                viewModel.As<IDisposable>();
                // One list backs both LinkModels and GraphObjectModels, so the two always agree.
                var links = new List<ILink> { link };
                viewModel.Setup(x => x.LinkModels).Returns(links);
                viewModel.Setup(x => x.GraphObjectModels).Returns(links);
                viewModel.Setup(x => x.Source).Returns(source);
                viewModel.Setup(x => x.Target).Returns(target);
                viewModel.Setup(x => x.Children).Returns(new ReadOnlyObservableCollection<ILinkViewModel>(new ObservableCollection<ILinkViewModel>()));
                return Selectable(viewModel);
            }

            /// <summary>Selecting sets IsSelected and raises SelectionChanged, as InteractableObject does.</summary>
            private static T Selectable<T>(Mock<T> viewModel) where T : class, IInteractableObject
            {
                // Each mock keeps its own selection state in this closure.
                bool selected = false;
                viewModel.Setup(x => x.IsSelected).Returns(() => selected);
                viewModel.Setup(x => x.Select(It.IsAny<bool>())).Callback<bool>(replaces =>
                {
                    selected = true;
                    // Raised with the mock as sender, selected as true, and the caller's replaces
                    // flag passed on.
                    viewModel.Raise(x => x.SelectionChanged += null, viewModel.Object, true, replaces);
                });
                viewModel.Setup(x => x.Deselect()).Callback(() =>
                {
                    selected = false;
                    viewModel.Raise(x => x.SelectionChanged += null, viewModel.Object, false, false);
                });
                return viewModel.Object;
            }

            public ISearchControlViewModel CreateSearchControlViewModel(IGraphViewModel graphViewModel)
            {
                return factory.CreateSearchControlViewModel(graphViewModel);
            }

            public ISelectionBoxViewModel CreateSelectionBoxViewModel(IGraphViewModel graphViewModel)
            {
                // No selection box is made; the tests never need one.
                return null;
            }
        }

        [Fact]
        public void ModelFollowsItsNativeGraph()
        {
            // Inserting A again lists it twice in the native graph; the group name set after the
            // Graph was built still shows, so the model reads native fields on demand.
            Module1.GraphInsertNode(native, a, -1);
            FString.Assign(&a->GroupName, "Grp");

            Assert.Equal("G", graph.Name);
            // A is listed twice, and wrapped once.
            Assert.Equal(new[] { "A", "B", "C" }, graph.Nodes.Select(x => x.FriendlyName));
            INode nodeA = Node("A");
            Assert.Equal(new[] { 10.0, 20.0 }, new[] { nodeA.X, nodeA.Y });
            Assert.Equal("Grp", nodeA.GroupName);
            Assert.Same(nodeA, graph.RootNode);

            ILink next = nodeA.Links.Single();
            Assert.Equal("next", next.FriendlyName);
            Assert.Same(nodeA, next.Source);
            Assert.Same(Node("B"), next.Target);
            // C's empty link targets the graph's DummyNode, not null.
            Assert.Same(graph.DummyNode, Node("C").Links.Single().Target);
            // Three links: A to B, B to C and C's empty link.
            Assert.Equal(3, graph.Links.Count());
            // From A the descendants are B then C; the dummy node is not among them.
            Assert.Equal(new[] { "B", "C" }, ((Node)nodeA).FindDescendants().Select(x => x.FriendlyName));

            // Two wrappers of one native node or link are equal; of two, not.
            var again = new Node(a, graph);
            // A new wrapper over the same native node is equal and hashes alike, so equality
            // follows the native pointer, not the wrapper.
            Assert.True(again.Equals(nodeA));
            Assert.Equal(nodeA.GetHashCode(), again.GetHashCode());
            Assert.False(again.Equals(Node("B")));
            // Links compare the same way: a new wrapper over A's first link equals the model's
            // link.
            Assert.True(new Link(Module1.NodeGetLink(a, 0), again).Equals(next));
        }

        [Fact]
        public void ModelWritesThroughToItsNativeGraphAndTellsItsListeners()
        {
            INode nodeB = Node("B");
            ILink next = Node("A").Links.Single();
            var heard = new List<string>();
            nodeB.FriendlyNameChanged += () => heard.Add("name " + nodeB.FriendlyName);
            nodeB.XChanged += x => heard.Add("x " + x);
            next.FriendlyNameChanged += () => heard.Add("link " + next.FriendlyName);
            graph.RootChanged += root => heard.Add("root " + root.FriendlyName);

            // GroupName and Y have no listeners here, so they add nothing to heard.
            nodeB.FriendlyName = "Bee";
            nodeB.GroupName = "G2";
            nodeB.X = 5;
            nodeB.Y = 6;
            next.FriendlyName = "then";
            graph.RootNode = nodeB;
            // The host's property window changed the link's object.
            graph.OnObjectChangedExternally(Module1.NodeGetLink(a, 0)->Object);

            Assert.Equal("Bee", Module1.FStringToString(&b->FriendlyName));
            Assert.Equal("G2", Module1.FStringToString(&b->GroupName));
            Assert.Equal(new[] { 5f, 6f }, new[] { b->X, b->Y });
            Assert.Equal("then", Module1.FStringToString(&Module1.NodeGetLink(a, 0)->FriendlyName));
            Assert.True(native->RootNode == b);
            // The external change to the link's object raises its FriendlyNameChanged again,
            // giving the second "link then".
            Assert.Equal(new[] { "name Bee", "x 5", "link then", "root Bee", "link then" }, heard);
        }

        /// <summary>
        /// Undoing an added node goes through GraphViewModel.UnregisterNodeHandlers, which names
        /// GroupViewModel (no load under Mono), so nodes are only added here.
        /// </summary>
        [Fact]
        public void AddedNodesAndLinksAreUndoStepsSeenInTheNativeGraph()
        {
            OpenScreen();
            var nodeType = new NodeType(0, NodeType);
            // The new node is appended at native index 3 at the given position.
            INode added = executor.AddNode(graph, nodeType, 30, 40);
            Assert.Equal(new[] { 30f, 40f }, new[] { Module1.GraphGetNode(native, 3)->X, Module1.GraphGetNode(native, 3)->Y });
            added.FriendlyName = "D";
            // The description has the name set after the add, so it is built from the node's
            // current name.
            Assert.Equal("Add node \"D\"", stack.PendingUndoTransaction.Description);

            // Add existing node takes the browser selection: an object of the type, not in the graph.
            Engine.BrowserSelection = null;
            // No selection, the graph's own node A, and then an object of the node class outside
            // the graph: only the last can be added.
            Assert.Equal("Select a " + NodeType + " in the browser first.", graph.CanAddExistingNode(nodeType));
            Engine.BrowserSelection = a->Object;
            Assert.EndsWith(" is already in the graph.", graph.CanAddExistingNode(nodeType));
            Engine.BrowserSelection = Engine.CreateObject(Module1.GraphGetNodeClass(native, 0), "Door");
            Assert.Equal("", graph.CanAddExistingNode(nodeType));
            // Appended at index 4 around the selected object itself, not a copy.
            INode door = executor.AddExistingNode(graph, nodeType, 0, 0);
            Assert.True(Module1.GraphGetNode(native, 4)->Object == Engine.BrowserSelection);
            Assert.Same(door, View(door).GraphObjectModels.Single());

            executor.AddLink(graph, added, Node("A"));
            view.Select(View(added));
            view.LinkSelectedToSelfCommand.Execute(null);
            view.CreateEmptyLinksForSelectedCommand.Execute(null);
            // D now has links to A, to itself and an empty link; Door has none.
            Assert.Equal("A>B,B>C,C>,D>A,D>D,D>,Door>", NativeLinks());
            // Three edges start at D: to A, to itself, and to the hidden dummy vertex.
            Assert.Equal(3, view.Edges.Count(x => x.Source == View(added)));
            Assert.True(View(graph.DummyNode).IsHidden);

            // D's link to itself is both incoming and outgoing: selected once, so one deselect clears it.
            view.SelectIncomingAndOutgoingLinksCommand.Execute(null);
            ILinkViewModel toSelf = view.Edges.Single(x => x.Source == View(added) && x.Target == View(added));
            view.Deselect(toSelf);
            Assert.DoesNotContain(toSelf, view.SelectedObjects);

            // The command takes the link view models to remove as its parameter.
            view.RemoveLinksCommand.Execute(view.Edges.Where(x => x.Source == View(added) && x.Target == View(added)).ToList());
            Assert.Equal("A>B,B>C,C>,D>A,D>,Door>", NativeLinks());
            screen.UndoCommand.Execute(null);
            // Undo puts D's link to itself back in its old place, between D>A and D>.
            Assert.Equal("A>B,B>C,C>,D>A,D>D,D>,Door>", NativeLinks());
            // These undo the empty link, the link to itself and the link to A, leaving both added
            // nodes.
            for (int i = 0; i < 3; i++)
            {
                screen.UndoCommand.Execute(null);
            }
            Assert.Equal("A>B,B>C,C>,D>,Door>", NativeLinks());
            // A to B, B to C and C's empty link remain.
            Assert.Equal(3, view.Edges.Count());
            screen.RedoCommand.Execute(null);
            // Redo makes the link to A again; it is now the step that undo would take.
            Assert.Equal("A>B,B>C,C>,D>A,Door>", NativeLinks());
            Assert.Equal("Add link from \"D\" to \"A\"", stack.PendingUndoTransaction.Description);
        }

        [Fact]
        public void RemovalWarnsOfReferencersAndUndoPutsNodesAndLinksBackInPlace()
        {
            UClass* referencerClass = Engine.CreateClass("Referencer", Engine.ObjectClass, 0);
            Engine.AddProperty(referencerClass, "Target", PropertyKind.Object, 0);
            *(UObject**)Engine.CreateObject(referencerClass, "Trigger") = c->Object;
            string reason;
            // C is held by Trigger's object property, so removal is refused with that name; B has
            // no such referencer and gets an empty reason.
            Assert.False(graph.CanSafelyRemoveNode(Node("C"), out reason));
            Assert.Equal("Referenced by Trigger", reason);
            Assert.True(graph.CanSafelyRemoveNode(Node("B"), out reason));
            Assert.Equal("", reason);

            // A bare executor: removal and undo need no screen.
            executor = new TransactionExecutor(stack);
            INode nodeB = Node("B");
            executor.RemoveGraphObjects(graph, new[] { nodeB });
            Assert.Equal("Remove \"B\"", stack.PendingUndoTransaction.Description);
            // Removing B also drops A's link to it and B's own link to C; C's empty link still
            // prints "C>".
            Assert.Equal("A>,C>", NativeLinks());
            Assert.Equal(new[] { "A", "C" }, graph.Nodes.Select(x => x.FriendlyName));
            // The removed node is kept, marked transient, for undo.
            Assert.True(((ITransientObject)nodeB).IsTransient);

            stack.Undo();
            // Undo puts B and both links back in their old places.
            Assert.Equal("A>B,B>C,C>", NativeLinks());
            Assert.Equal(new[] { "A", "B", "C" }, graph.Nodes.Select(x => x.FriendlyName));
            Assert.False(((ITransientObject)nodeB).IsTransient);

            // The editor's teardown disposes the graph with the objects kept for undo.
            stack.Redo();
            graph.Dispose();
            Assert.False(((ITransientObject)nodeB).IsTransient);
        }

        [Fact]
        public void RootRenameMoveGroupAndAutoLayoutReachTheNativeNodes()
        {
            OpenScreen();
            view.Select(View(Node("B")));
            view.SetSelectedAsRootCommand.Execute(null);
            // The command writes the native root, and only B's view reports IsRoot.
            Assert.True(native->RootNode == b);
            Assert.Equal(new[] { false, true, false }, new[] { "A", "B", "C" }.Select(x => View(Node(x)).IsRoot));

            executor.RenameNode(Node("B"), "Bee");
            Assert.Equal("Bee", Module1.FStringToString(&b->FriendlyName));

            // A moves by (5, 6): from (10, 20) to (15, 26).
            executor.MoveNodes(new[] { View(Node("A")) }, new Vector(5, 6));
            Assert.Equal(new[] { 15f, 26f }, new[] { a->X, a->Y });

            // The layout moves the nodes when asked; undo puts them back.
            view.ForceRelayoutRequested += () => View(Node("A")).X = 100;
            // The command raises ForceRelayoutRequested, whose handler here moves A through its
            // view model; undo going back to 15 shows the old positions were recorded before the
            // layout.
            view.AutoLayoutCommand.Execute(null);
            Assert.Equal(100f, a->X);
            screen.UndoCommand.Execute(null);
            Assert.Equal(15f, a->X);

            view.Select(new IInteractableObject[] { View(Node("A")), View(Node("C")) }, true);
            view.AddGroupFromSelectedCommand.Execute(null);
            // The group name ends in ".Group"; A and C share it, and B, not selected, keeps none.
            string group = Module1.FStringToString(&a->GroupName);
            Assert.EndsWith(".Group", group);
            Assert.Equal(group, Module1.FStringToString(&c->GroupName));
            Assert.Equal("", Module1.FStringToString(&b->GroupName));
        }

        [Fact]
        public void CopyPasteAndPasteOntoMakeNativeCopies()
        {
            OpenScreen();
            *(int*)a->Object = 5;
            *(int*)b->Object = 1;
            // A and B are copied with the link between them.
            view.Select(new IInteractableObject[] { View(Node("A")), View(Node("B")) }, true);
            editor.CopySelectedCommand.Execute(null);
            editor.PasteCommand.Execute(null);

            // The copies are named " - Copy", and their link targets B's copy; the copy of B shows
            // no link to C, which was not copied.
            Assert.Equal("A>B,B>C,C>,A - Copy>B - Copy,B - Copy>", NativeLinks());
            INTGraphEditor_Node_Interface* copy = Module1.GraphGetNode(native, 3);
            // The copy lands at (30, 40), not A's (10, 20), and carries A's first int, 5.
            Assert.Equal(new[] { 30f, 40f, 5f }, new[] { copy->X, copy->Y, *(int*)copy->Object });
            // Copies are made inside the graph's object.
            Assert.True(Engine.GetOuter(copy->Object) == native->Object);
            Assert.Equal("next", Module1.FStringToString(&Module1.NodeGetLink(copy, 0)->FriendlyName));
            // The pasted nodes and their link are left selected.
            Assert.Equal(new[] { "A - Copy", "B - Copy", "next" }, view.SelectedObjects.Select(x => x.GraphObjectModels.Single().FriendlyName));

            // Paste onto B: A's properties, undone.
            view.Select(View(Node("B")));
            // PasteOnto gives B the copied A's property values but not its name; undo restores B's
            // 1.
            editor.PasteOntoCommand.Execute(null);
            Assert.Equal(5, *(int*)b->Object);
            screen.UndoCommand.Execute(null);
            Assert.Equal(1, *(int*)b->Object);
            Assert.Equal("B", Module1.FStringToString(&b->FriendlyName));

            // A group holds no model object to paste onto.
            view.AddGroupFromSelectedCommand.Execute(null);
            view.Select(view.Vertices.OfType<IGroupViewModel>().Single());
            Assert.False(editor.PasteOntoCommand.CanExecute(null));
        }

        [Fact]
        public void SearchSelectsTheNodesFoundByName()
        {
            // Renamed before the screen opens, so "b" matches both B and Bc: the match ignores
            // case.
            FString.Assign(&c->FriendlyName, "Bc");
            OpenScreen();
            var search = (SearchControlViewModel)screen.SearchControlViewModel;
            search.Query = "b";
            Assert.Equal(2, search.Results.Count);
            // Setting the query selects the first result; NextResult moves to the next.
            Assert.Same(View(Node("B")), view.SelectedObjects.Single());
            search.NextResultCommand.Execute(null);
            Assert.Same(View(Node("Bc")), view.SelectedObjects.Single());
        }

        [Fact]
        public void RebuildMendsTheNativeGraphAndTheViewShowsIt()
        {
            // Created in the graph but never inserted, so B links to a node outside the graph.
            INTGraphEditor_Node_Interface* outside = Module1.GraphCreateNode(native, Module1.GraphGetNodeClass(native, 0), native->Object);
            AddNativeLink(b, outside);
            Module1.GraphInsertNode(native, a, -1);
            OpenScreen();
            // Set after the screen opens, so the root points outside the graph.
            native->RootNode = outside;

            view.RebuildCommand.Execute(null);
            // Rebuild drops A's second listing, makes B's link to the outside node empty (B>), and
            // clears the root, which was not in the graph.
            Assert.Equal("A>B,B>C,B>,C>", NativeLinks());
            Assert.True(native->RootNode == null);
            // The vertex with the empty name is the dummy.
            Assert.Equal(new[] { "A", "B", "C", "" }, view.Vertices.Select(x => x.FriendlyName));
            // A to B, B to C, and the empty links of B and C.
            Assert.Equal(4, view.Edges.Count());
            // All objects are the three non-dummy vertices plus four edges: seven, without the
            // dummy vertex.
            Assert.Equal(view.Vertices.Count(x => !x.IsDummy) + 4, view.AllObjects.Count);
        }
    }
}
