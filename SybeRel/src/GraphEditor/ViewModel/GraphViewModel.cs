namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using JalraRia.NinjaGUI.Commands;
    using JalraRia.SybeRel.GraphEditor.Model;
    using JalraRia.SybeRel.GraphEditor.Transactions;
    using QuickGraph;

    /// <summary>
    /// Visual model for the graph, derived from a QuickGraph BidirectionalGraph
    /// </summary>
    public class GraphViewModel : BidirectionalGraph<INodeViewModel, ILinkViewModel>, IGraphViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Groups and ungroups nodes.
        /// </summary>
        private INodeGrouper NodeGrouper;

        /// <summary>
        /// The data model for the graph.
        /// </summary>
        private IGraph graphModel;

        private bool isLinking;

        private INodeViewModel linkingStartNode;

        private INodeViewModel linkingEndNode;

        private Point linkingEndPoint = new Point();

        private ICommand mouseDownCommand;

        private ICommand mouseUpCommand;

        private ICommand mouseMoveCommand;

        /// <summary>
        /// The node on which the current drag operation was started.
        /// </summary>
        private INodeViewModel OriginalDraggedNode;

        /// <summary>
        /// Whether the node on which the current drag operation was started was selected beforehand.
        /// </summary>
        private bool OriginalDraggedNodeWasSelected;

        /// <summary>
        /// The nodes that are currently being dragged.
        /// </summary>
        private List<INodeViewModel> NodesBeingDragged = new List<INodeViewModel>();

        /// <summary>
        /// Prevents selection changes from re-entering each other.
        /// </summary>
        private EventSynchronizer ChangeSelectionSynchronizer = new EventSynchronizer();

        /// <summary>
        /// The no-op delegates let the events be invoked without null checks. Subscribers cannot
        /// remove these initial lambdas, so the delegates never become null.
        /// </summary>
        private Action forceRelayoutRequested = () => { };

        private Action focusOnSelectedRequested = () => { };

        private Action<IGroupViewModel> groupCollapsedEvent = groupViewModel => { };

        private Action<IGroupViewModel> groupExpandedEvent = groupViewModel => { };

        private Action<INodeViewModel, double> nodeXChangedEvent = (nodeViewModel, value) => { };

        private Action<INodeViewModel, double> nodeYChangedEvent = (nodeViewModel, value) => { };

        /// <summary>
        /// Creates the view model for the specified graph.
        /// </summary>
        /// <param name="graphModel">The data model for the graph.</param>
        /// <param name="viewModelFactory">The instantiator of the view models.</param>
        /// <param name="transactionExecutor">The executor from which the instructions are executed.</param>
        /// <param name="nodeTypeFactory">The node type factory.</param>
        /// <param name="dialogFactory">The dialog factory.</param>
        /// <param name="inputProvider">Provides user input.</param>
        /// <param name="nodeGrouper">Groups and ungroups nodes.</param>
        public GraphViewModel(IGraph graphModel, IViewModelFactory viewModelFactory, ITransactionExecutor transactionExecutor, INodeTypeFactory nodeTypeFactory, IDialogFactory dialogFactory, IInputProvider inputProvider, INodeGrouper nodeGrouper)
        {
            // The collections must exist before GraphModel is assigned, because its setter clears
            // SelectedObjects and fills AllObjects.
            SelectedObjects = new ObservableCollection<IInteractableObject>();
            AllObjects = new ObservableCollection<IInteractableObject>();
            ViewModelFactory = viewModelFactory;
            TransactionExecutor = transactionExecutor;
            NodeTypeFactory = nodeTypeFactory;
            DialogFactory = dialogFactory;
            InputProvider = inputProvider;
            // ViewModelFactory has to be assigned first, because the selection box is created
            // through it and receives this graph.
            SelectionBox = ViewModelFactory.CreateSelectionBoxViewModel(this);
            NodeGrouper = nodeGrouper;

            AddNewNodeCommand = new RelayCommand(AddNewNode, CanAddNewNode);
            AddExistingNodeCommand = new RelayCommand(AddExistingNode, CanAddExistingNode);
            AddGroupFromSelectedCommand = new RelayCommand(AddGroupFromSelected, CanAddGroupFromSelected);
            RenameSelectedCommand = new RelayCommand(RenameSelected, CanRenameSelected);
            RemoveSelectedCommand = new RelayCommand(RemoveSelected, CanRemoveSelected);
            RemoveLinksCommand = new RelayCommand<IEnumerable<ILinkViewModel>>(RemoveLinks);
            SetSelectedAsRootCommand = new RelayCommand(SetSelectedAsRoot, CanSetSelectedAsRoot);
            LinkSelectedToSelfCommand = new RelayCommand(LinkSelectedToSelf, CanLinkSelectedToSelf);
            CreateEmptyLinksForSelectedCommand = new RelayCommand(CreateEmptyLinksForSelected, CanCreateEmptyLinksForSelected);
            RebuildCommand = new RelayCommand(Rebuild);
            AutoLayoutCommand = new RelayCommand(AutoLayout);
            FocusOnSelectedCommand = new RelayCommand(FocusOnSelected, CanFocusOnSelected);
            SelectIncomingLinksCommand = new RelayCommand(SelectIncomingLinks, CanSelectIncomingLinks);
            SelectOutgoingLinksCommand = new RelayCommand(SelectOutgoingLinks, CanSelectOutgoingLinks);
            SelectIncomingAndOutgoingLinksCommand = new RelayCommand(SelectIncomingAndOutgoingLinks, CanSelectIncomingAndOutgoingLinks);

            // The handler is hooked before GraphModel is assigned, so the setter's
            // SelectedObjects.Clear already runs through it.
            SelectedObjects.CollectionChanged += SelectedObjects_CollectionChanged;

            // This must stay last, because the setter uses the factory, the collections and the
            // selection handler set up above.
            GraphModel = graphModel;
        }

        /// <summary>
        /// Event that will be fired when any object's selection status is changed
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        public event GraphSelectedEventHandler GraphSelected;

        /// <summary>
        /// The instantiator of the view model.
        /// </summary>
        public IViewModelFactory ViewModelFactory { get; private set; }

        /// <summary>
        /// The executor from which the instructions are executed.
        /// </summary>
        public ITransactionExecutor TransactionExecutor { get; private set; }

        /// <summary>
        /// The node type factory
        /// </summary>
        public INodeTypeFactory NodeTypeFactory { get; private set; }

        /// <summary>
        /// The dialog factory
        /// </summary>
        public IDialogFactory DialogFactory { get; private set; }

        /// <summary>
        /// Provides user input.
        /// </summary>
        public IInputProvider InputProvider { get; private set; }

        /// <summary>
        /// The view model for the selection box.
        /// </summary>
        public ISelectionBoxViewModel SelectionBox { get; private set; }

        /// <summary>
        /// Contains every INodeViewModel and ILinkViewModel in the graph. So, all children are included separately.
        /// </summary>
        public ObservableCollection<IInteractableObject> AllObjects { get; private set; }

        /// <summary>
        /// Adds an IInteractableObject to the all objects list.
        /// </summary>
        /// <param name="obj">The object to add.</param>
        private void AddToAllObjects(IInteractableObject obj)
        {
            AllObjects.Add(obj);
        }

        /// <summary>
        /// Recursively adds the contents of the link and it's children to the all objects list.
        /// </summary>
        /// <param name="linkViewModel">The link to add.</param>
        private void AddToAllObjects(ILinkViewModel linkViewModel)
        {
            // Each child is inserted directly after its parent, so siblings end up in reverse
            // order. For parent P with children A and B, A goes to P+1 and then B goes to P+1,
            // giving P, B, A. If the parent is not listed, IndexOf returns -1 and the child goes
            // to index 0.
            if (linkViewModel.Parent != null)
            {
                int indexOfParent = AllObjects.IndexOf(linkViewModel.Parent);
                AllObjects.Insert(indexOfParent + 1, linkViewModel);
            }
            else
            {
                AllObjects.Add(linkViewModel);
            }

            // Children are added after their parent, so the parent's index is known. The link then
            // subscribes to its own Children collection so that later child changes stay mirrored
            // in AllObjects.
            foreach (ILinkViewModel child in linkViewModel.Children)
            {
                AddToAllObjects(child);
            }

            ((INotifyCollectionChanged)linkViewModel.Children).CollectionChanged += LinkViewModelChildren_CollectionChanged;
        }

        /// <summary>
        /// Removes an object from the all objects list.
        /// </summary>
        /// <param name="obj">The object to remove.</param>
        private void RemoveFromAllObjects(IInteractableObject obj)
        {
            AllObjects.Remove(obj);
        }

        /// <summary>
        /// Recursively removes the contents of this link and it's children from the all objects list.
        /// </summary>
        /// <param name="linkViewModel">The link to remove.</param>
        private void RemoveFromAllObjects(ILinkViewModel linkViewModel)
        {
            ((INotifyCollectionChanged)linkViewModel.Children).CollectionChanged -= LinkViewModelChildren_CollectionChanged;

            foreach (ILinkViewModel child in linkViewModel.Children)
            {
                RemoveFromAllObjects(child);
            }

            // The cast picks the plain overload. Without it, overload resolution would choose the
            // ILinkViewModel overload again and recurse without end.
            RemoveFromAllObjects((IInteractableObject)linkViewModel);
        }

        /// <summary>
        /// Called when a link's child link collection has added or removed child links.
        /// </summary>
        /// <param name="sender">Sender of this event.</param>
        /// <param name="e">Collection change info.</param>
        private void LinkViewModelChildren_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (ILinkViewModel child in e.NewItems)
                {
                    AddToAllObjects(child);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                foreach (ILinkViewModel child in e.OldItems)
                {
                    RemoveFromAllObjects(child);
                }

                CleanMultiLinkOrphans();
            }
            else
            {
                // Must clean up ALL objects here instead of simply relying on the actual parents, as this event is only called when the
                // child has already been RESET on the parent. In other words, this CAN be called with a Add/Remove action even if no change occurs.
                var allObjectLinkViewModels = AllObjects.OfType<ILinkViewModel>().ToArray();
                // The snapshot is taken before any removal, so this first pass drops every link
                // whose parent is listed, including children nested at any depth. Only top-level
                // links remain listed afterwards.
                foreach (ILinkViewModel objLink in allObjectLinkViewModels)
                {
                    if (objLink.Parent != null && allObjectLinkViewModels.Contains(objLink.Parent))
                    {
                        AllObjects.Remove(objLink);
                    }
                }

                // The second pass re-adds the children of the remaining top-level links.
                // AddToAllObjects recurses into grandchildren, and the Contains check skips
                // children that are already listed. The loop walks the array, so changing
                // AllObjects inside it is allowed.
                allObjectLinkViewModels = AllObjects.OfType<ILinkViewModel>().ToArray();
                IEnumerable<ILinkViewModel> childrenOfLinks = allObjectLinkViewModels.SelectMany(x => x.Children);
                foreach (ILinkViewModel child in childrenOfLinks)
                {
                    if (!AllObjects.Contains(child))
                    {
                        AddToAllObjects(child);
                    }
                }

                CleanMultiLinkOrphans();
            }
        }

        /// <summary>
        /// Somehow, there seems to be instances where a child of a link becomes an orphan, with no parent.
        /// In those cases, call this method to find any orphans and delete them.
        /// </summary>
        private void CleanMultiLinkOrphans()
        {
            // A child link whose parent has exactly one child is removed from the list. The parent
            // alone stands for it. With children [A], A is dropped; with children [A, B], both
            // stay listed. The array snapshot allows removal during the loop.
            ILinkViewModel[] allObjectLinkViewModels = AllObjects.OfType<ILinkViewModel>().ToArray();
            foreach (ILinkViewModel objLink in allObjectLinkViewModels)
            {
                if (objLink.Parent != null && objLink.Parent.Children.Count == 1)
                {
                    AllObjects.Remove(objLink);
                }
            }
        }

        /// <summary>
        /// Gets or sets the data model for the graph
        /// </summary>
        public IGraph GraphModel
        {
            get
            {
                return graphModel;
            }
            
            private set
            {
                // The old model's handlers are detached first, so a replaced model no longer
                // updates this view.
                if (graphModel != null)
                {
                    graphModel.NodeAdded -= ModelVertexAdded;
                    graphModel.NodeRemoved -= ModelVertexRemoved;
                    graphModel.LinkAdded -= ModelEdgeAdded;
                    graphModel.LinkRemoved -= ModelEdgeRemoved;
                    graphModel.RootChanged -= ModelRootChanged;
                    graphModel.GraphRebuilt -= GraphReloaded;
                }
                
                graphModel = value;

                Clear();

                if (graphModel != null)
                {
                    // Links are loaded first, and AddLink creates the view models for their
                    // endpoint nodes. The loop below then only adds nodes that no link reached.
                    foreach (ILink link in graphModel.Links)
                    {
                        AddLink(link);
                    }

                    // add nodes that don't have links
                    foreach (INode node in graphModel.Nodes.Except(Vertices.SelectMany(x => x.GraphObjectModels).Cast<INode>()))
                    {
                        AddNode(node);
                    }

                    // Groups are built after every node view model exists, because ApplyGroups
                    // reads group names from the vertices.
                    this.ApplyGroups();

                    // Handlers are attached only after the initial load, so the load itself does
                    // not raise add events that would create duplicate view models.
                    graphModel.NodeAdded += ModelVertexAdded;
                    graphModel.NodeRemoved += ModelVertexRemoved;
                    graphModel.LinkAdded += ModelEdgeAdded;
                    graphModel.LinkRemoved += ModelEdgeRemoved;
                    graphModel.RootChanged += ModelRootChanged;
                    graphModel.GraphRebuilt += GraphReloaded;
                }

                // clearing all nodes creates an erroneous selected object list so we override here
                SelectedObjects.Clear();

                OnPropertyChanged("GraphModel");
            }
        }

        /// <summary>
        /// Creates a link between the two specified nodes where the underlying model is null.
        /// </summary>
        /// <param name="source">The view model of the source node.</param>
        /// <param name="target">The view model of the target node.</param>
        /// <returns>The link view model.</returns>
        public ILinkViewModel AddLinkWithNoModel(INodeViewModel source, INodeViewModel target)
        {
            // null graph model
            ILinkViewModel newLink = ViewModelFactory.CreateLinkViewModel(null, source, target, null);
            AddEdge(newLink);
            return newLink;
        }

        public void AddGroup(IGroupViewModel groupViewModel)
        {
            // The group vertex is not listed in AllObjects.
            AddVertex(groupViewModel);
            RegisterNodeHandlers(groupViewModel);
        }

        public void RemoveGroup(IGroupViewModel groupViewModel)
        {
            // Expand has to run before RemoveVertex, because the override disposes the group.
            groupViewModel.Expand();
            RemoveVertex(groupViewModel);
            UnregisterNodeHandlers(groupViewModel);
        }

        /// <summary>
        /// Requests the graph control to be redrawn to reflect any changes in the graph.
        /// </summary>
        public event Action ForceRelayoutRequested
        {
            add
            {
                forceRelayoutRequested += value;
            }

            remove
            {
                forceRelayoutRequested -= value;
            }
        }

        /// <summary>
        /// Forces the graph to be redrawn to reflect any changes.
        /// </summary>
        public void ForceRelayout()
        {
            forceRelayoutRequested();
        }

        #region Model-related Stuff

        /// <summary>
        /// Gets the objects that are currently selected.
        /// </summary>
        public ObservableCollection<IInteractableObject> SelectedObjects { get; private set; }

        /// <summary>
        /// Loads the view graph again from the rebuilt model.
        /// </summary>
        private void GraphReloaded(IGraph graph)
        {
            AllObjects.Clear();
            GraphModel = graph;
        }

        /// <summary>
        /// Attaches a vertex to the graph
        /// </summary>
        /// <param name="node">The data model for the vertex to be added</param>
        /// <returns>The visual model for the vertex</returns>
        private INodeViewModel AddNode(INode node)
        {
            INodeViewModel nodeViewModel = ViewModelFactory.CreateNodeViewModel(node);
            // The root check uses reference equality with the model's RootNode.
            if (node == GraphModel.RootNode)
            {
                nodeViewModel.IsRoot = true;
            }

            // Dummy nodes are hidden and, as checked below, never listed in AllObjects.
            if (node.IsDummy)
            {
                nodeViewModel.IsHidden = true;
            }

            AddVertex(nodeViewModel);
            RegisterNodeHandlers(nodeViewModel);
            if (!nodeViewModel.IsDummy)
            {
                AddToAllObjects(nodeViewModel);
            }

            return nodeViewModel;
        }

        /// <summary>
        /// Hooks up node event handlers.
        /// </summary>
        /// <param name="nodeViewModel">The node to hook up.</param>
        private void RegisterNodeHandlers(INodeViewModel nodeViewModel)
        {
            nodeViewModel.SelectionChanged += Interactable_SelectionChanged;
            nodeViewModel.MouseEntered += Node_MouseEntered;
            nodeViewModel.MouseLeft += Node_MouseLeft;
            nodeViewModel.RequestingDragStart += Node_RequestingDragStart;
            nodeViewModel.XChanged += Node_XChanged;
            nodeViewModel.YChanged += Node_YChanged;

            // Groups additionally get collapse and expand handlers.
            if (nodeViewModel is IGroupViewModel)
            {
                IGroupViewModel group = nodeViewModel as IGroupViewModel;
                group.CollapseRequested += Group_CollapseRequested;
                group.ExpandRequested += Group_ExpandRequested;
            }
        }

        /// <summary>
        /// Unhooks node event handlers.
        /// </summary>
        /// <param name="nodeViewModel">The node to unhook.</param>
        private void UnregisterNodeHandlers(INodeViewModel nodeViewModel)
        {
            nodeViewModel.SelectionChanged -= Interactable_SelectionChanged;
            nodeViewModel.MouseEntered -= Node_MouseEntered;
            nodeViewModel.MouseLeft -= Node_MouseLeft;
            nodeViewModel.RequestingDragStart -= Node_RequestingDragStart;
            nodeViewModel.XChanged -= Node_XChanged;
            nodeViewModel.YChanged -= Node_YChanged;

            if (nodeViewModel is GroupViewModel)
            {
                GroupViewModel group = nodeViewModel as GroupViewModel;
                group.CollapseRequested -= Group_CollapseRequested;
                group.ExpandRequested -= Group_ExpandRequested;
            }
        }

        /// <summary>
        /// Call back method for when a node has been added to the graph model
        /// </summary>
        /// <param name="node">The data model for the vertex that has been added</param>
        private void ModelVertexAdded(INode node)
        {
            AddNode(node);
        }

        /// <summary>
        /// Call back method for when a vertex has been removed from the graph model
        /// </summary>
        /// <param name="node">The data model for the vertex that has been removed</param>
        private void ModelVertexRemoved(INode node)
        {
            // we remove it from the selection list as dangling data ref will cause a CRASH
            Deselect(Vertices.First(x => x.GraphObjectModels.Contains(node)));

            // A view model must hold the removed node, because the First call above throws
            // otherwise. That call deselects only the first match, while this loop removes every
            // vertex holding the node. ToList is needed because RemoveVertex changes Vertices.
            foreach (INodeViewModel vertex in Vertices.Where(x => x.GraphObjectModels.Contains(node)).ToList())
            {
                UnregisterNodeHandlers(vertex);
                RemoveVertex(vertex);
                RemoveFromAllObjects(vertex);
            }
        }

        public override bool RemoveVertex(INodeViewModel v)
        {
            // Every vertex removed through this override is disposed before it leaves the graph,
            // including groups removed by RemoveGroup.
            v.Dispose();
            return base.RemoveVertex(v);
        }

        /// <summary>
        /// Reacts to a link being added to the event map model.
        /// </summary>
        /// <param name="link">The link being added.</param>
        private void ModelEdgeAdded(ILink link)
        {
            AddLink(link);
        }

        private void AddLink(ILink link)
        {
            // we check if there is already an visual link representing the data link
            // if so we add the new link model to the existing visual link models
            ILinkViewModel linkViewModel = Edges.FirstOrDefault(x => x.LinksBetweenSameNodes(link) && !x.LinkModels.Contains(link));
            if (linkViewModel != null)
            {
                linkViewModel.LinkModels.Add(link);
                return;
            }

            // create or get view models for the source and target nodes
            INodeViewModel vmSourceNode = Vertices.FirstOrDefault(x => x.GraphObjectModels.Contains(link.Source));
            // Endpoint view models are created on demand, which is why the GraphModel setter can
            // load links before nodes.
            if (vmSourceNode == null)
            {
                vmSourceNode = AddNode(link.Source);
            }

            INodeViewModel vmTargetNode = null;
            // A link may have no target, and its view model is then created with a null target
            // node.
            if (link.Target != null)
            {
                vmTargetNode = Vertices.FirstOrDefault(x => x.GraphObjectModels.Contains(link.Target));
                if (vmTargetNode == null)
                {
                    vmTargetNode = AddNode(link.Target);
                }
            }

            ILinkViewModel newLink = ViewModelFactory.CreateLinkViewModel(link, vmSourceNode, vmTargetNode, null);
            AddEdge(newLink);
            RegisterLinkHandlers(newLink);
            AddToAllObjects(newLink);
        }

        private void RegisterLinkHandlers(ILinkViewModel newLink)
        {
            newLink.SelectionChanged += Interactable_SelectionChanged;
        }

        private void UnregisterLinkHandlers(ILinkViewModel link)
        {
            link.SelectionChanged -= Interactable_SelectionChanged;
        }

        /// <summary>
        /// Reacts to a link being removed from the event map model.
        /// </summary>
        /// <param name="linkModel">The link being removed.</param>
        private void ModelEdgeRemoved(ILink linkModel)
        {
            // ToList is needed because RemoveEdge changes Edges during the loop.
            List<ILinkViewModel> applicableLinks = Edges.Where(x => x.LinkModels.Contains(linkModel)).ToList();
            foreach (var link in applicableLinks)
            {
                Deselect(link);
                link.LinkModels.Remove(linkModel);
                // The visual link is removed only when it no longer stands for any data link.
                // Deselection happens first, while the view model is still live.
                if (link.LinkModels.Count == 0)
                {
                    UnregisterLinkHandlers(link);
                    RemoveEdge(link);
                    RemoveFromAllObjects(link);
                }
            }
        }

        private void ModelRootChanged(INode newRootModel)
        {
            // Every vertex is recomputed, so the previous root loses IsRoot without being tracked
            // separately. ToList snapshots the vertices before assigning.
            Vertices.ToList().ForEach(nodeViewModel => nodeViewModel.IsRoot = nodeViewModel.GraphObjectModels.Contains(newRootModel));
        }

        public override bool RemoveEdge(ILinkViewModel e)
        {
            ((IDisposable)e).Dispose();
            return base.RemoveEdge(e);
        }

        #endregion

        #region Property Notification Methods

        /// <summary>
        /// Notify Property changed event 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fire the PropertyChanged event for the specified Property
        /// </summary>
        /// <param name="propertyName">The name of the property that has been changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local, so an unsubscription between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Selection Logic

        /// <summary>
        /// Occurs when an object of the graph has requested a change of its selection status.
        /// </summary>
        /// <param name="interactable">The object whose selection status changes.</param>
        /// <param name="newSelectionStatus">Whether the object is to be selected.</param>
        /// <param name="replacesSelection">Whether the object replaces the current selection.</param>
        private void Interactable_SelectionChanged(IInteractableObject interactable, bool newSelectionStatus, bool replacesSelection)
        {
            if (newSelectionStatus)
            {
                Select(interactable, replacesSelection);
                return;
            }

            Deselect(interactable);
        }

        /// <summary>
        /// Occurs when the colleciton of selected objects changes.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void SelectedObjects_CollectionChanged(
            object sender, 
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Select, Deselect and ClearSelection hold the synchronizer while they edit
            // SelectedObjects, so their own edits are ignored here. Only edits made from outside
            // those methods reach the body, including the Clear in the GraphModel setter.
            if (ChangeSelectionSynchronizer.InUse)
            {
                return;
            }

            using (ChangeSelectionSynchronizer.Use())
            {
                UpdateSelectedObjectsStatus();
                SignalSelectionChanged(SelectedObjects.ToArray());

                if (SelectedObjects.Count == 0)
                {
                    SignalGraphSelected(this.graphModel);
                }
            }
        }

        /// <summary>
        /// Undo selection of what's currently selected
        /// </summary>
        public void ClearSelection()
        {
            // When called from a handler that runs while the synchronizer is in use, this does
            // nothing, and the selection stays as it is.
            if (ChangeSelectionSynchronizer.InUse)
            {
                return;
            }

            using (ChangeSelectionSynchronizer.Use())
            {
                SelectedObjects.Clear();
                UpdateSelectedObjectsStatus();
                SignalSelectionChanged(new List<IInteractableObject>(0));
                SignalGraphSelected(this.graphModel);
            }
        }

        /// <summary>
        /// Selects the specified object
        /// </summary>
        /// <param name="obj">The object to select.</param>
        public void Select(IInteractableObject obj)
        {
            Select(obj, true);
        }

        /// <summary>
        /// Selects the specified object
        /// </summary>
        /// <param name="obj">The object to select.</param>
        /// <param name="replaceSelection">
        /// If true, the current selection will be replaced by the object.
        /// If false, the object will be added to the current selection.
        /// </param>
        public void Select(IInteractableObject obj, bool replaceSelection)
        {
            Select(new List<IInteractableObject>() { obj }, replaceSelection);
        }

        /// <summary>
        /// Selects the specified objects
        /// </summary>
        /// <param name="objects">The objects to select.</param>
        /// <param name="replaceSelection">
        /// If true, the current selection will be replaced by the objects.
        /// If false, the objects will be added to the current selection.
        /// </param>
        public void Select(IEnumerable<IInteractableObject> objects, bool replaceSelection)
        {
            if (ChangeSelectionSynchronizer.InUse)
            {
                return;
            }

            using (ChangeSelectionSynchronizer.Use())
            {
                // The comparison is order-sensitive: [A,B] against a selection of [B,A] does not
                // return early. Returning inside the using block still releases the synchronizer.
                if (SelectedObjects.SequenceEqual(objects))
                {
                    return;
                }

                if (replaceSelection)
                {
                    SelectedObjects.Clear();
                }

                // After a replacing Clear nothing is still contained, so every requested object is
                // added, once even when it is requested twice. The filter only matters when adding
                // to an existing selection.
                List<IInteractableObject> selectedObjects = objects.Where(x => !this.SelectedObjects.Contains(x)).Distinct().ToList();
                foreach (IInteractableObject selectedObject in selectedObjects)
                {
                    SelectedObjects.Add(selectedObject);
                }

                UpdateSelectedObjectsStatus();

                // A replace may have removed objects even when nothing new was added, so it always
                // signals. Select(empty, true) therefore clears, signals an empty list and then
                // signals the graph as selected.
                if (selectedObjects.Count > 0 || replaceSelection)
                {
                    SignalSelectionChanged(SelectedObjects.ToList());
                }

                if (SelectedObjects.Count == 0)
                {
                    SignalGraphSelected(this.graphModel);
                }
            }
        }

        /// <summary>
        /// Deselects the specified object
        /// </summary>
        /// <param name="obj">The object to deselect</param>
        public void Deselect(IInteractableObject obj)
        {
            if (ChangeSelectionSynchronizer.InUse)
            {
                return;
            }

            using (ChangeSelectionSynchronizer.Use())
            {
                if (!SelectedObjects.Contains(obj))
                {
                    return;
                }

                SelectedObjects.Remove(obj);
                UpdateSelectedObjectsStatus();
                SignalSelectionChanged(SelectedObjects.ToList());

                if (SelectedObjects.Count == 0)
                {
                    SignalGraphSelected(this.graphModel);
                }
            }
        }

        /// <summary>
        /// Updates the selection status for all the objects
        /// </summary>
        private void UpdateSelectedObjectsStatus()
        {
            IEnumerable<IInteractableObject> nodes = Vertices.Cast<IInteractableObject>();
            // The links include only the direct children of edges, and Union removes duplicates.
            // Grandchild links are not updated here.
            IEnumerable<IInteractableObject> links = Edges.Union(Edges.SelectMany(x => x.Children)).Cast<IInteractableObject>();
            IEnumerable<IInteractableObject> allObjects = nodes.Union(links);

            // replicate the changes to the graph
            foreach (IInteractableObject currentObject in allObjects)
            {
                bool isSelected = SelectedObjects.Contains(currentObject);
                // Only objects whose flag differs are touched. The Select or Deselect call on an
                // object raises its SelectionChanged event, which comes back through
                // Interactable_SelectionChanged while the synchronizer is in use and is dropped.
                // This stops it from echoing into another selection change.
                if (isSelected && !currentObject.IsSelected)
                {
                    currentObject.Select(false);
                }
                else if (!isSelected && currentObject.IsSelected)
                {
                    currentObject.Deselect();
                }
            }
        }

        /// <summary>
        /// Notify graph selection changed 
        /// </summary>
        private void SignalSelectionChanged(IEnumerable<IInteractableObject> selectedObjects)
        {
            if (SelectionChanged != null)
            {
                this.SelectionChanged(selectedObjects);
            }

            // NodeMenuItemsVisibility depends on the selection, so it is re-raised with every
            // selection signal.
            OnPropertyChanged("NodeMenuItemsVisibility");
        }

        private void SignalGraphSelected(IGraph graph)
        {
            if (GraphSelected != null)
            {
                GraphSelected(graph);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The command to add a new node.
        /// </summary>
        public ICommand AddNewNodeCommand { get; private set; }

        private void AddNewNode()
        {
            Point mousePos = this.InputProvider.GetMousePosition();
            // A null result means the transaction produced no node, and nothing more happens.
            INode newNodeModel = TransactionExecutor.AddNode(GraphModel, NodeTypeFactory.DefaultNodeType, mousePos.X, mousePos.Y);
            if (newNodeModel == null)
            {
                return;
            }

            // This depends on ModelVertexAdded having created the view model while the transaction
            // ran, or First throws. The name is set on the view model after the transaction.
            INodeViewModel newNodeViewModel = Vertices.First(x => x.GraphObjectModels.Contains(newNodeModel));
            newNodeViewModel.FriendlyName = "New Node";
        }

        /// <summary>
        /// Determines the ability to add a new node.
        /// </summary>
        private bool CanAddNewNode()
        {
            return true;
        }

        /// <summary>
        /// The command to add an existing node.
        /// </summary>
        public ICommand AddExistingNodeCommand { get; private set; }

        private void AddExistingNode()
        {
            // A non-empty string is the reason for refusal, shown to the user. A null or empty
            // string means the node may be added.
            string cannotAddReason = GraphModel.CanAddExistingNode(NodeTypeFactory.DefaultNodeType);
            if (!string.IsNullOrEmpty(cannotAddReason))
            {
                DialogFactory.ShowOkMessageBox(cannotAddReason, "Cannot Add Node", MessageBoxImage.Warning);
                return;
            }

            Point mousePos = this.InputProvider.GetMousePosition();
            TransactionExecutor.AddExistingNode(GraphModel, NodeTypeFactory.DefaultNodeType, mousePos.X, mousePos.Y);
        }

        /// <summary>
        /// Determines the ability to add an existing node.
        /// </summary>
        private bool CanAddExistingNode()
        {
            return true;
        }

        /// <summary>
        /// The command to add a group from the current selection.
        /// </summary>
        public ICommand AddGroupFromSelectedCommand { get; private set; }

        private void AddGroupFromSelected()
        {
            var nodeViewModels = SelectedObjects.OfType<INodeViewModel>().ToList();
            // A fresh GUID followed by ".Group" gives each new group a distinct name, such as
            // "{guid}.Group".
            string groupName = string.Format("{0}.Group", Guid.NewGuid().ToString());
            IGroupViewModel groupViewModel = ViewModelFactory.CreateGroupViewModel(nodeViewModels, groupName);
            TransactionExecutor.AddGroup(this, groupViewModel, nodeViewModels);
        }

        /// <summary>
        /// Determines the ability to add a group from the current selection.
        /// </summary>
        private bool CanAddGroupFromSelected()
        {
            // Selected groups are ignored. At least one other node must be selected, and none may
            // already have a group name.
            IEnumerable<INodeViewModel> selectedViewModels = SelectedObjects.OfType<INodeViewModel>().Except(SelectedObjects.OfType<IGroupViewModel>().Cast<INodeViewModel>());
            if (selectedViewModels.Count() == 0)
            {
                return false;
            }

            return selectedViewModels.All(x => string.IsNullOrEmpty(x.GroupName));
        }

        /// <summary>
        /// The command to rename the current selection.
        /// </summary>
        public ICommand RenameSelectedCommand { get; private set; }

        private void RenameSelected()
        {
            // This relies on CanRenameSelected: exactly one selected object with exactly one
            // model.
            SelectedObjects.First().StartRenameCommand.Execute(null);
        }

        /// <summary>
        /// Determines the ability to rename the current selection.
        /// </summary>
        private bool CanRenameSelected()
        {
            return SelectedObjects.Count == 1 && SelectedObjects.First().GraphObjectModels.Count() == 1;
        }

        /// <summary>
        /// The command to remove the current selection.
        /// </summary>
        public ICommand RemoveSelectedCommand { get; private set; }

        private void RemoveSelected()
        {
            // Models and groups are collected before ClearSelection empties SelectedObjects. The
            // selection stays cleared even if the user cancels below.
            var graphObjectsToRemove = SelectedObjects.SelectMany(x => x.GraphObjectModels).ToList();
            var groupsToRemove = SelectedObjects.OfType<IGroupViewModel>().ToList();
            ClearSelection();

            if (graphObjectsToRemove.Count > 0)
            {
                // check for warnings from removing the current nodes
                var removingNodes = graphObjectsToRemove.OfType<INode>().ToList();
                Dictionary<INode, string> nodeDeleteWarnings = new Dictionary<INode, string>();
                foreach (INode node in removingNodes)
                {
                    string removeReason = string.Empty;
                    if (!GraphModel.CanSafelyRemoveNode(node, out removeReason))
                    {
                        nodeDeleteWarnings[node] = removeReason;
                    }
                }

                // Cancelling the warning dialog also skips the group removal.
                if (nodeDeleteWarnings.Count > 0 && !this.DialogFactory.ShowDeleteNodesWarning(nodeDeleteWarnings))
                {
                    return;
                }

                // execute the remove transaction
                TransactionExecutor.RemoveGraphObjects(GraphModel, graphObjectsToRemove);
            }

            if (groupsToRemove.Count > 0)
            {
                // Groups are removed after the graph objects, through their own transaction.
                TransactionExecutor.RemoveGroups(this, groupsToRemove);
            }
        }

        /// <summary>
        /// Determines the ability to remove the current selection.
        /// </summary>
        private bool CanRemoveSelected()
        {
            return SelectedObjects.Count > 0;
        }

        /// <summary>
        /// The command to remove a collection of links.
        /// </summary>
        public ICommand RemoveLinksCommand { get; private set; }

        private void RemoveLinks(IEnumerable<ILinkViewModel> linkViewModels)
        {
            ClearSelection();

            var graphObjectsToRemove = linkViewModels.SelectMany(linkViewModel => linkViewModel.GraphObjectModels);
            TransactionExecutor.RemoveGraphObjects(GraphModel, graphObjectsToRemove);
        }

        /// <summary>
        /// The command to set selected node as root.
        /// </summary>
        public ICommand SetSelectedAsRootCommand { get; private set; }

        private void SetSelectedAsRoot()
        {
            // This relies on CanSetSelectedAsRoot: one selected node. Only its first model becomes
            // the root.
            var nodeToSetAsRoot = (SelectedObjects.First() as INodeViewModel).GraphObjectModels.First() as INode;
            TransactionExecutor.SetNodeAsRoot(GraphModel, nodeToSetAsRoot);
        }

        /// <summary>
        /// Determines the ability to set the selected node as root.
        /// </summary>
        private bool CanSetSelectedAsRoot()
        {
            List<IInteractableObject> selectedObjects = SelectedObjects.ToList();
            return (selectedObjects.Count == 1 && selectedObjects[0] is INodeViewModel);
        }

        /// <summary>
        /// The command to link selected nodes back to themselves.
        /// </summary>
        public ICommand LinkSelectedToSelfCommand { get; private set; }

        private void LinkSelectedToSelf()
        {
            IEnumerable<INodeViewModel> selectedNodes = SelectedObjects.OfType<INodeViewModel>();
            // Each selected node gets one self-link from its first model. The list is a snapshot,
            // so selection changes while links are added do not affect the loop.
            selectedNodes.ToList().ForEach(x => TransactionExecutor.AddLink(GraphModel, x.GraphObjectModels.First() as INode, x.GraphObjectModels.First() as INode));
        }

        /// <summary>
        /// Determines the ability to link selected nodes back to themselves.
        /// </summary>
        private bool CanLinkSelectedToSelf()
        {
            List<INodeViewModel> selectedNodes = SelectedObjects.OfType<INodeViewModel>().ToList();
            return (selectedNodes.Count > 0);
        }

        /// <summary>
        /// The command to create an emtpy link.
        /// </summary>
        public ICommand CreateEmptyLinksForSelectedCommand { get; private set; }

        private void CreateEmptyLinksForSelected()
        {
            List<INodeViewModel> nodes = SelectedObjects.OfType<INodeViewModel>().ToList();
            // Each link targets the model's dummy node. Dummy nodes are hidden and kept out of
            // AllObjects by AddNode.
            nodes.ToList().ForEach(x => TransactionExecutor.AddLink(GraphModel, x.GraphObjectModels.First() as INode, GraphModel.DummyNode));
        }

        /// <summary>
        /// Determines the ability to create an empty link.
        /// </summary>
        private bool CanCreateEmptyLinksForSelected()
        {
            List<INodeViewModel> nodes = SelectedObjects.OfType<INodeViewModel>().ToList();
            return (nodes.Count > 0);
        }

        /// <summary>
        /// Rebuilds the graph from its underlying model, fixing structure errors.
        /// </summary>
        public ICommand RebuildCommand { get; private set; }

        private void Rebuild()
        {
            // The model then raises GraphRebuilt, which GraphReloaded answers by loading the view
            // graph again.
            GraphModel.Rebuild();
        }

        /// <summary>
        /// The command to auto layout the graph
        /// </summary>
        public ICommand AutoLayoutCommand { get; private set; }

        private void AutoLayout()
        {
            TransactionExecutor.AutoLayout(this);
        }

        /// <summary>
        /// The command to focus on the current selection.
        /// </summary>
        public ICommand FocusOnSelectedCommand { get; private set; }

        /// <summary>
        /// Occurs when the view model has requested that the active view be focused on the current selection.
        /// </summary>
        public event Action FocusOnSelectedRequested
        {
            add
            {
                focusOnSelectedRequested += value;
            }

            remove
            {
                focusOnSelectedRequested -= value;
            }
        }

        /// <summary>
        /// Focuses on current selection.
        /// </summary>
        private void FocusOnSelected()
        {
            focusOnSelectedRequested();
        }

        /// <summary>
        /// Determines the ability to focus on the current selecton.
        /// </summary>
        private bool CanFocusOnSelected()
        {
            return SelectedObjects.Count > 0;
        }

        /// <summary>
        /// The command to select incoming links for the current selection.
        /// </summary>
        public ICommand SelectIncomingLinksCommand { get; private set; }

        private void SelectIncomingLinks()
        {
            // The new selection is the incoming links plus the selected nodes, so previously
            // selected links are dropped. Nothing changes when there are no incoming links.
            var incomingLinks = SelectedObjects.OfType<INodeViewModel>().SelectMany(x => InEdges(x)).OfType<IInteractableObject>().ToList();
            if (incomingLinks.Count > 0)
            {
                var newSelection = incomingLinks.Concat(SelectedObjects.OfType<INodeViewModel>().Cast<IInteractableObject>()).ToList();
                Select(newSelection, true);
            }
        }

        /// <summary>
        /// Determines the ability to select incoming links for the current selection.
        /// </summary>
        private bool CanSelectIncomingLinks()
        {
            return true;
        }

        /// <summary>
        /// The command to select outgoing links for the current selection.
        /// </summary>
        public ICommand SelectOutgoingLinksCommand { get; private set; }

        private void SelectOutgoingLinks()
        {
            var outgoingLinks = SelectedObjects.OfType<INodeViewModel>().SelectMany(x => OutEdges(x)).OfType<IInteractableObject>().ToList();
            if (outgoingLinks.Count > 0)
            {
                var newSelection = outgoingLinks.Concat(SelectedObjects.OfType<INodeViewModel>().Cast<IInteractableObject>()).ToList();
                Select(newSelection, true);
            }
        }

        /// <summary>
        /// Determines the ability to select outgoing links for the current selection.
        /// </summary>
        private bool CanSelectOutgoingLinks()
        {
            return true;
        }

        /// <summary>
        /// The command to select incoming AND outgoing links for the current selection.
        /// </summary>
        public ICommand SelectIncomingAndOutgoingLinksCommand { get; private set; }

        private void SelectIncomingAndOutgoingLinks()
        {
            var incomingAndOutgoingLinks = SelectedObjects.OfType<INodeViewModel>().SelectMany(x => InEdges(x).Concat(OutEdges(x))).OfType<IInteractableObject>().ToList();
            if (incomingAndOutgoingLinks.Count > 0)
            {
                var newSelection = incomingAndOutgoingLinks.Concat(SelectedObjects.OfType<INodeViewModel>().Cast<IInteractableObject>()).ToList();
                Select(newSelection, true);
            }
        }

        /// <summary>
        /// Determines the ability to select incoming AND outgoing links for the current selection.
        /// </summary>
        private bool CanSelectIncomingAndOutgoingLinks()
        {
            return true;
        }

        /// <summary>
        /// Gets the visibility of menu items relating to node editing. Menu items will be hidden
        /// when the only items selected are links.
        /// </summary>
        public Visibility NodeMenuItemsVisibility
        {
            get
            {
                // The items are collapsed whenever no node is selected, including when nothing is
                // selected.
                int selectedNodesCount = SelectedObjects.OfType<INodeViewModel>().Count();
                return selectedNodesCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        #region Extra properties

        /// <summary>
        /// Whether or not the user is currently creating a new link between two nodes.
        /// </summary>
        public bool IsLinking
        {
            get
            {
                return isLinking;
            }

            private set
            {
                isLinking = value;
                // Ending linking clears both nodes. Clearing the start node also resets
                // LinkingEndPoint to the empty start point.
                if (!value)
                {
                    LinkingStartNode = null;
                    LinkingEndNode = null;
                }

                OnPropertyChanged("IsLinking");
            }
        }

        /// <summary>
        /// Gets the start point of a link that the user is currently creating, if there is one.
        /// </summary>
        public Point LinkingStartPoint
        {
            get
            {
                if (LinkingStartNode != null)
                {
                    // With no start node this returns the default point (0,0).
                    return new Point(LinkingStartNode.X, LinkingStartNode.Y);
                }

                return new Point();
            }
        }

        /// <summary>
        /// Gets the end point of the link that the user is currently creating, if there is one.
        /// </summary>
        public Point LinkingEndPoint
        {
            get
            {
                // A snapped end node takes precedence over the free mouse position.
                if (LinkingEndNode != null)
                {
                    return new Point(LinkingEndNode.X, LinkingEndNode.Y);
                }
                return linkingEndPoint;
            }

            set
            {
                linkingEndPoint = value;
                OnPropertyChanged("LinkingEndPoint");
                // Dotted names are raised as well, for bindings on the point's parts.
                OnPropertyChanged("LinkingEndPoint.X");
                OnPropertyChanged("LinkingEndPoint.Y");
            }
        }

        /// <summary>
        /// Gets the opacity of a visual link being drawn inbetween two nodes.
        /// </summary>
        public double LinkingOpacity
        {
            get
            {
                if (LinkingEndNode != null)
                {
                    // The line is more opaque while it is snapped to a target node (0.6) than
                    // while it follows the mouse (0.2).
                    return 0.6;
                }

                return 0.2;
            }
        }

        /// <summary>
        /// Gets or sets the start node of a link that the user is currently creating, if there is one.
        /// </summary>
        public INodeViewModel LinkingStartNode
        {
            get
            {
                return linkingStartNode;
            }

            private set
            {
                linkingStartNode = value;
                OnPropertyChanged("LinkingStartNode");
                OnPropertyChanged("LinkingStartNode.ActualWidth");
                OnPropertyChanged("LinkingStartNode.ActualWidth");
                OnPropertyChanged("LinkingStartPoint");
                OnPropertyChanged("LinkingStartPoint.X");
                OnPropertyChanged("LinkingStartPoint.Y");
                // The end point is reset to the new start, so the line being drawn begins with
                // zero length. This also raises change notices for LinkingEndPoint.
                LinkingEndPoint = LinkingStartPoint;
            }
        }

        /// <summary>
        /// Gets or sets the end node of a link that the user is currently creating, if there is one.
        /// </summary>
        public INodeViewModel LinkingEndNode
        {
            get
            {
                return linkingEndNode;
            }

            private set
            {
                linkingEndNode = value;
                OnPropertyChanged("LinkingEndNode");
                OnPropertyChanged("LinkingEndNode.ActualWidth");
                OnPropertyChanged("LinkingEndNode.ActualWidth");
                OnPropertyChanged("LinkingEndPoint");
                OnPropertyChanged("LinkingEndPoint.X");
                OnPropertyChanged("LinkingEndPoint.Y");
                OnPropertyChanged("LinkingOpacity");
            }
        }

        /// <summary>
        /// Occurs when the mouse enters the boundaries of a node.
        /// </summary>
        /// <param name="nodeViewModel">The node which the mouse is entering.</param>
        private void Node_MouseEntered(INodeViewModel nodeViewModel)
        {
            if (!IsLinking)
            {
                return;
            }

            // Re-entering the start node cancels linking. Non-linkable nodes never become the end
            // node.
            if (nodeViewModel == LinkingStartNode)
            {
                IsLinking = false;
                return;
            }

            if (nodeViewModel.IsLinkable)
            {
                LinkingEndNode = nodeViewModel;
            }
        }

        /// <summary>
        /// Occurs when the mouse leaves the boundaries of a node.
        /// </summary>
        /// <param name="nodeViewModel">The node which the mouse is leaving.</param>
        private void Node_MouseLeft(INodeViewModel nodeViewModel)
        {
            // Linking starts only by leaving a linkable node with the left button held while no
            // nodes are being dragged. Leaving the snapped end node during linking detaches the
            // line from it.
            if (!this.InputProvider.IsLeftButtonPressed())
            {
                // the user hasn't pressed the left mouse button
                return;
            }

            if (NodesBeingDragged.Count > 0)
            {
                // the user is dragging nodes
                return;
            }

            if (IsLinking)
            {
                if (nodeViewModel == LinkingEndNode)
                {
                    LinkingEndNode = null;
                }
            }
            else if (nodeViewModel.IsLinkable)
            {
                IsLinking = true;
                LinkingStartNode = nodeViewModel;
            }
        }

        /// <summary>
        /// Updates the linking operation.
        /// </summary>
        private void UpdateLinking()
        {
            Point mousePos = this.InputProvider.GetMousePosition();
            LinkingEndPoint = new Point(mousePos.X, mousePos.Y);
        }

        /// <summary>
        /// Finalizes the linking operation.
        /// </summary>
        private void FinishLinking()
        {
            // A link is created only when both ends are set and linkable. Linking mode ends either
            // way.
            if (LinkingStartNode != null && LinkingStartNode.IsLinkable && LinkingEndNode != null && LinkingEndNode.IsLinkable)
            {
                TransactionExecutor.AddLink(GraphModel, LinkingStartNode.GraphObjectModels.First() as INode, LinkingEndNode.GraphObjectModels.First() as INode);
            }

            IsLinking = false;
        }

        #endregion

        #region Group Stuff

        private void ApplyGroups()
        {
            // Every vertex's models must be INode, or the Cast throws when the query runs.
            var graphObjects = this.Vertices.SelectMany(x => x.GraphObjectModels).Cast<INode>();
            var groups = graphObjects.Where(x => !string.IsNullOrEmpty(x.GroupName)).Select(x => x.GroupName).Distinct().ToList();

            foreach (var group in groups)
            {
                // Names are compared case-insensitively under the current culture. Existing groups
                // are skipped, so running this again adds no duplicates.
                IGroupViewModel existingGroup = this.Vertices.OfType<IGroupViewModel>().FirstOrDefault(x => string.Equals(x.Name, group, StringComparison.CurrentCultureIgnoreCase));
                if (existingGroup == null)
                {
                    var applicableNodeViewModels = this.Vertices.Where(x => x.GraphObjectModels.Cast<INode>().Any(n => string.Equals(n.GroupName, group, StringComparison.CurrentCultureIgnoreCase))).ToList();
                    var groupViewModel = ViewModelFactory.CreateGroupViewModel(applicableNodeViewModels, group);
                    AddGroup(groupViewModel);
                }
            }
        }

        /// <summary>
        /// Occurs when a group is collapsed.
        /// </summary>
        public event Action<IGroupViewModel> GroupCollapsed
        {
            add { groupCollapsedEvent += value; }
            remove { groupCollapsedEvent -= value; }
        }

        /// <summary>
        /// Occurs when a group is expanded.
        /// </summary>
        public event Action<IGroupViewModel> GroupExpanded
        {
            add { groupExpandedEvent += value; }
            remove { groupExpandedEvent -= value; }
        }

        /// <summary>
        /// Occurs when a group view model has requested a collapse.
        /// </summary>
        /// <param name="groupViewModel">The group to collapse.</param>
        private void Group_CollapseRequested(IGroupViewModel groupViewModel)
        {
            // The grouper acts before the event is raised, so listeners see the collapsed state.
            NodeGrouper.CollapseGroup(groupViewModel, this);
            groupCollapsedEvent(groupViewModel);
        }

        /// <summary>
        /// Occurs when a group view model has requested an expansion.
        /// </summary>
        /// <param name="groupViewModel">The group to expand.</param>
        private void Group_ExpandRequested(IGroupViewModel groupViewModel)
        {
            // The grouper acts before the event is raised, so listeners see the expanded state.
            NodeGrouper.ExpandGroup(groupViewModel, this);
            groupExpandedEvent(groupViewModel);
        }

        #endregion

        #region Interactions

        /// <summary>
        /// The command to execute when the mouse has been pressed.
        /// </summary>
        public ICommand MouseDownCommand
        {
            get
            {
                // The command is created once and the same instance is returned on every later
                // call.
                if (mouseDownCommand == null)
                {
                    mouseDownCommand = new RelayCommand<MouseButtonEventArgs>(HandleMouseDown);
                }

                return mouseDownCommand;
            }
        }

        /// <summary>
        /// Handles the mouse press operation.
        /// </summary>
        /// <param name="e">The mouse button arguments.</param>
        private void HandleMouseDown(MouseButtonEventArgs e)
        {
            // A left press starts a selection box and a middle press starts canvas dragging. Other
            // buttons do nothing.
            if (this.InputProvider.IsLeftButtonPressed())
            {
                StartSelectionBox();
            }
            else if (this.InputProvider.IsMiddleButtonPressed())
            {
                StartCanvasDragging();
            }
        }

        /// <summary>
        /// The command to execute when the mouse has been released.
        /// </summary>
        public virtual ICommand MouseUpCommand
        {
            get
            {
                if (mouseUpCommand == null)
                {
                    mouseUpCommand = new RelayCommand<MouseEventArgs>(HandleMouseUp);
                }

                return mouseUpCommand;
            }
        }

        /// <summary>
        /// Handles the mouse release operation.
        /// </summary>
        /// <param name="e">The mouse button arguments.</param>
        private void HandleMouseUp(MouseEventArgs e)
        {
            // Only one operation finishes per release, checked in this order: canvas drag, node
            // drag, selection box, then linking.
            if (DraggingCanvas)
            {
                StopCanvasDragging();
            }
            else if (NodesBeingDragged.Count > 0)
            {
                StopNodeDragging();
            }
            else if (SelectionBox.IsActive)
            {
                FinishSelectionBox();
            }
            else if (IsLinking)
            {
                FinishLinking();
            }
        }

        /// <summary>
        /// The command to execute when the mouse has moved.
        /// </summary>
        public virtual ICommand MouseMoveCommand
        {
            get
            {
                if (mouseMoveCommand == null)
                {
                    mouseMoveCommand = new RelayCommand<MouseEventArgs>(HandleMouseMove);
                }

                return mouseMoveCommand;
            }
        }

        /// <summary>
        /// Handles the mouse move operation.
        /// </summary>
        /// <param name="e">The mouse movement arguments.</param>
        private void HandleMouseMove(MouseEventArgs e)
        {
            if (DraggingCanvas)
            {
                UpdateCanvasDragging();
            }
            else if (NodesBeingDragged.Count > 0)
            {
                UpdateNodeDragging();
            }
            else if (SelectionBox.IsActive)
            {
                UpdateSelectionBox();
            }
            else if (IsLinking)
            {
                UpdateLinking();
            }

            // The arguments may be null when the command is run without an event.
            if (e != null)
            {
                e.Handled = true; // stop any other handlers from receiving the event
            }
        }

        /// <summary>
        /// Initiates the selection box operation.
        /// </summary>
        private void StartSelectionBox()
        {
            var mousePos = this.InputProvider.GetMousePosition();

            SelectionBox.IsActive = true;
            SelectionBox.StartCorner = new Vector(mousePos.X, mousePos.Y);
            // The box starts with zero size at the press point.
            SelectionBox.EndCorner = SelectionBox.StartCorner;
            this.InputProvider.CaptureMouse();
        }

        /// <summary>
        /// Updates the selection box operation.
        /// </summary>
        private void UpdateSelectionBox()
        {
            var mousePos = this.InputProvider.GetMousePosition();
            SelectionBox.EndCorner = new Vector(mousePos.X, mousePos.Y);
        }

        /// <summary>
        /// Finalizes the selection box operation.
        /// </summary>
        private void FinishSelectionBox()
        {
            this.InputProvider.ReleaseMouseCapture();
            // Holding LeftCtrl adds the boxed objects to the existing selection instead of
            // replacing it. Selection happens before the box is deactivated.
            bool deselectExisting = !this.InputProvider.IsKeyPressed(Key.LeftCtrl);
            SelectionBox.SelectObjectsUnderBox(deselectExisting);
            SelectionBox.IsActive = false;
        }

        /// <summary>
        /// Occurs when the mouse has pressed on a node to start dragging it.
        /// </summary>
        /// <param name="node">The node being dragged.</param>
        private void Node_RequestingDragStart(INodeViewModel node)
        {
            OriginalDraggedNode = node;
            // The earlier selection state is kept so that a click without movement in
            // StopNodeDragging can toggle the node under Ctrl.
            OriginalDraggedNodeWasSelected = node.IsSelected;
            if (!OriginalDraggedNodeWasSelected)
            {
                // Pressing an unselected node replaces the selection unless either Ctrl key is
                // held. Pressing an already selected node leaves a multi-selection intact, so all
                // selected nodes move together.
                bool clearOtherSelections = !this.InputProvider.IsKeyPressed(Key.LeftCtrl, Key.RightCtrl);
                Select(OriginalDraggedNode, clearOtherSelections);
            }

            NodesBeingDragged.Clear();
            // Every selected node is dragged, not just the pressed one.
            NodesBeingDragged.AddRange(SelectedObjects.OfType<INodeViewModel>());
            var mousePos = this.InputProvider.GetGlobalMousePosition();
            // The start position gives the total delta on release, and the last position gives the
            // incremental delta per move. Both use global mouse coordinates.
            NodeDragStartPosition = mousePos;
            LastNodeDragPosition = mousePos;

            // The mouse is captured so that moves and the release still arrive when the pointer
            // leaves the control.
            this.InputProvider.CaptureMouse();
        }

        /// <summary>
        /// Updates the position of currently dragged nodes.
        /// </summary>
        private void UpdateNodeDragging()
        {
            if (NodesBeingDragged.Count == 0)
            {
                return;
            }

            var mouseGlobalPos = this.InputProvider.GetGlobalMousePosition();
            // This delta is incremental since the previous move, not since the start. For example,
            // if the last position was (100,100) and the mouse is now at (103,98), every dragged
            // node moves by (+3,-2).
            Vector delta = mouseGlobalPos - LastNodeDragPosition;
            NodesBeingDragged.ForEach(node =>
            {
                node.X += delta.X;
                node.Y += delta.Y;
            });
            LastNodeDragPosition = mouseGlobalPos;
        }

        /// <summary>
        /// Finalizes the dragging of any currently dragged nodes.
        /// </summary>
        private void StopNodeDragging()
        {
            var mouseGlobalPos = this.InputProvider.GetGlobalMousePosition();
            // This delta is total since the press, unlike the incremental delta in
            // UpdateNodeDragging. It must be read before anything is cleared.
            Vector delta = mouseGlobalPos - NodeDragStartPosition;
            INodeViewModel originalDraggedNode = OriginalDraggedNode;
            // The list is copied before NodesBeingDragged is cleared. Clearing it first makes
            // HandleMouseMove and HandleMouseUp stop routing to node dragging before selection
            // changes or the transaction run.
            INodeViewModel[] nodesBeingDragged = NodesBeingDragged.ToArray();

            NodesBeingDragged.Clear();
            OriginalDraggedNode = null;

            this.InputProvider.ReleaseMouseCapture();

            if (nodesBeingDragged.Length == 0)
            {
                return;
            }
            else if (delta.Length == 0f)
            {
                // the mouse wasn't moved - meaning that the node only needs to be selected
                if (this.InputProvider.IsKeyPressed(Key.LeftCtrl, Key.RightCtrl))
                {
                    if (OriginalDraggedNodeWasSelected)
                    {
                        Deselect(originalDraggedNode);
                    }
                    else
                    {
                        Select(originalDraggedNode, false);
                    }
                }
                else
                {
                    Select(originalDraggedNode, true);
                }
            }
            else
            {
                // move the view model's back and create a new transaction to perform the move
                foreach (var node in nodesBeingDragged)
                {
                    // The nodes are moved back by the total delta so that the MoveNodes
                    // transaction applies the whole move from the original positions as one
                    // undoable step. For example, with the drag started at (200,150) and released
                    // at (230,140), delta is (30,-10). A node shown at (80,40) is reset to
                    // (50,50), and the transaction then moves it by (30,-10).
                    node.X -= delta.X;
                    node.Y -= delta.Y;
                }

                TransactionExecutor.MoveNodes(nodesBeingDragged, delta);
            }
        }

        /// <summary>
        /// Holds the position of the mouse since the canvas dragging operation has been started.
        /// </summary>
        private Point MouseDragStartPoint;

        /// <summary>
        /// Holds the scroll viewer offset when the canvas dragging operation was started.
        /// </summary>
        private Point ScrollStartOffset;

        /// <summary>
        /// Whether a canvas dragging operation is underway.
        /// </summary>
        private bool DraggingCanvas;

        /// <summary>
        /// Starts dragging the canvas.
        /// </summary>
        private void StartCanvasDragging()
        {
            MouseDragStartPoint = this.InputProvider.GetGlobalMousePosition();
            ScrollStartOffset.X = this.InputProvider.ScrollViewerHorizontalOffset;
            ScrollStartOffset.Y = this.InputProvider.ScrollViewerVerticalOffset;

            // The scroll cursor appears only when the content exceeds the viewport in width or
            // height.
            if (this.InputProvider.ScrollViewerExtentWidth > this.InputProvider.ScrollViewerViewportWidth ||
                this.InputProvider.ScrollViewerExtentHeight > this.InputProvider.ScrollViewerViewportHeight)
            {
                this.InputProvider.SetMouseCursor(Cursors.ScrollAll);
            }
            else
            {
                this.InputProvider.SetMouseCursor(Cursors.Arrow);
            }

            this.InputProvider.CaptureMouse();

            DraggingCanvas = true;
        }

        /// <summary>
        /// Updates the camvas dragging operation.
        /// </summary>
        private void UpdateCanvasDragging()
        {
            // Moves are ignored once capture is lost or no canvas drag is active.
            if (!this.InputProvider.IsMouseCaptured() || !DraggingCanvas)
            {
                return;
            }

            Point globalMousePos = this.InputProvider.GetGlobalMousePosition();
            // Both branches reduce to start minus current, so the scroll offset moves opposite to
            // the pointer. For example, with the start at X 500 and the pointer at 520, delta.X is
            // -20 and the horizontal offset ends 20 below its start value, so the content follows
            // the pointer.
            Point delta = new Point((globalMousePos.X > MouseDragStartPoint.X) ? -(globalMousePos.X - MouseDragStartPoint.X) : (MouseDragStartPoint.X - globalMousePos.X), 
                                    (globalMousePos.Y > MouseDragStartPoint.Y) ? -(globalMousePos.Y - MouseDragStartPoint.Y) : (MouseDragStartPoint.Y - globalMousePos.Y));
            
            this.InputProvider.ScrollViewerHorizontalOffset = ScrollStartOffset.X + delta.X;
            this.InputProvider.ScrollViewerVerticalOffset = ScrollStartOffset.Y + delta.Y;
        }

        /// <summary>
        /// Finalizes the canvas dragging operation.
        /// </summary>
        private void StopCanvasDragging()
        {
            if (!this.InputProvider.IsMouseCaptured() || !DraggingCanvas)
            {
                return;
            }

            this.InputProvider.SetMouseCursor(Cursors.Arrow);
            this.InputProvider.ReleaseMouseCapture();
            DraggingCanvas = false;
        }
        #endregion

        #region Drag Events

        /// <summary>
        /// Holds the start point of the current node drag operation.
        /// </summary>
        private Point NodeDragStartPosition;

        /// <summary>
        /// Holds the last point of the drag operation for resetting purposes.
        /// </summary>
        private Point LastNodeDragPosition;

        /// <summary>
        /// Occurs when a node's X has changed.
        /// </summary>
        public event Action<INodeViewModel, double> NodeXChanged
        {
            add { nodeXChangedEvent += value; }
            remove { nodeXChangedEvent -= value; }
        }

        /// <summary>
        /// This fires for every increment during a node drag and again when StopNodeDragging moves
        /// nodes back.
        /// </summary>
        private void Node_XChanged(INodeViewModel nodeViewModel, double value)
        {
            nodeXChangedEvent(nodeViewModel, value);
        }

        /// <summary>
        /// Occurs when a node's Y has changed.
        /// </summary>
        public event Action<INodeViewModel, double> NodeYChanged
        {
            add { nodeYChangedEvent += value; }
            remove { nodeYChangedEvent -= value; }
        }
        private void Node_YChanged(INodeViewModel nodeViewModel, double value)
        {
            nodeYChangedEvent(nodeViewModel, value);
        }

        #endregion
    }
}
