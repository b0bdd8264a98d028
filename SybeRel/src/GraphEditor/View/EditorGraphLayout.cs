using System;
using System.Collections.Generic;
using System.Linq;
using GraphSharp;
using GraphSharp.Controls;
using QuickGraph;
using JalraRia.SybeRel.GraphEditor.ViewModel;
using System.Windows;

namespace JalraRia.SybeRel.GraphEditor.View
{
    /// <summary>
    /// Lays out the graph but keeps positions stored in the node view models: view-model X/Y and
    /// the canvas position of each VertexControl are mirrored both ways, guarded so one update does
    /// not echo back.
    /// </summary>
    public class EditorGraphLayout : GraphLayout<INodeViewModel, ILinkViewModel, GraphViewModel>
    {
        /** Raised when the layout is completed. */
        public event Action LayoutFinished = () => { };

        /// <summary>
        /// Shared guard for both sync directions; while in use, position events from the other side
        /// are dropped, so a canvas move that sets node.X does not come back as a NodeXChanged and
        /// set the canvas again.
        /// </summary>
        EventSynchronizer PositionChangeSynchronizer = new EventSynchronizer();

        /**
         * Constructor.
         */
        public EditorGraphLayout()
            : base()
        {
            // Registered per class, so every VertexControl's position change is routed to the
            // static handler, which finds the owning layout through the control's RootCanvas.
            EventManager.RegisterClassHandler(typeof(VertexControl), GraphCanvas.PositionChangedEvent,
                new PositionChangedEventHandler(EditorGraphLayout.OnViewNodePositionChanged));

            ForcedLayout = false;
        }

        /**
         * @see GraphLayout::Layout()
         */
        protected override void Layout(bool continueLayout)
        {
            //This is a hack until I can work out why the graph keeps resetting its layout when it's too big
            if (ForcedLayout || !NodesHaveBeenPositioned())
            {
                // The base layout algorithm only runs when forced or when every node still sits at
                // (0,0); otherwise the stored positions would be overwritten.
                base.Layout(continueLayout);
            }

            //Temporarily disable these events
            Graph.SelectionChanged -= new SelectionChangedEventHandler(Graph_SelectionChanged);
            // Unsubscribing before subscribing keeps exactly one handler per event, since Layout
            // runs many times; it also stops ViewModelToView from firing them while it writes
            // positions.
            Graph.ForceRelayoutRequested -= new Action(Graph_ForceRelayoutRequested);
            Graph.NodeXChanged -= new Action<INodeViewModel, double>(Graph_NodeXChanged);
            Graph.NodeYChanged -= new Action<INodeViewModel, double>(Graph_NodeYChanged);
            Graph.VertexAdded -= new VertexAction<INodeViewModel>(Graph_NodeAdded);

            //Assign the view model node positions to the view nodes
            ViewModelToView();

            Graph.SelectionChanged += new SelectionChangedEventHandler(Graph_SelectionChanged);
            Graph.ForceRelayoutRequested += new Action(Graph_ForceRelayoutRequested);
            Graph.NodeXChanged += new Action<INodeViewModel, double>(Graph_NodeXChanged);
            Graph.NodeYChanged += new Action<INodeViewModel, double>(Graph_NodeYChanged);
            Graph.VertexAdded += new VertexAction<INodeViewModel>(Graph_NodeAdded);
        }

        /**
         * @see GraphLayout::OnLayoutFinished()
         */
        protected override void OnLayoutFinished()
        {
            base.OnLayoutFinished();
            LayoutFinished();
        }

        private bool ForcedLayout
        {
            get;
            set;
        }

        /**
         * Finds out if the nodes are currently not positioned at (0,0)
         */
        private bool NodesHaveBeenPositioned()
        {
            // True if at least one node is off the origin, e.g. a single node at (0,15) is enough
            // to skip the automatic layout for the whole graph.
            return Graph.Vertices.Any(nvm => nvm.X != 0 || nvm.Y != 0);
        }

        /**
         * Invokes a forced layout, which ignores that VMs have been positioned already
         */
        void Graph_ForceRelayoutRequested()
        {
            ForcedLayout = true;
            Layout(false);
            // Reset straight after so later ordinary layouts keep the stored positions again.
            ForcedLayout = false;
        }

        /**
         * Distributes the X and Y defined in the view-model (when the graph was in the ViewModel),
         * across all the view nodes, so they appear where actually defined.
         */
        void ViewModelToView()
        {
            foreach (var viewModelNode in Graph.Vertices)
            {
                VertexControl viewNode = GetVertexControl(viewModelNode);
                if (viewNode != null)
                {
                    GraphCanvas.SetX(viewNode, viewModelNode.X);
                    GraphCanvas.SetY(viewNode, viewModelNode.Y);
                    // Size flows the other way, from the rendered control back to the view model.
                    viewModelNode.Width = viewNode.ActualWidth;
                    viewModelNode.Height = viewNode.ActualHeight;
                }
            }
            SetNodeZIndicies();
        }

        /**
         * Called when the graph view model's selection is changed.
         * Brings the first selected node into view and updates the Z indices.
         */
        void Graph_SelectionChanged(IEnumerable<IInteractableObject> selected)
        {
            foreach (var selectedObject in selected)
            {
                if (selectedObject is INodeViewModel)
                {
                    var viewNode = GetVertexControl(selectedObject as INodeViewModel);
                    if (viewNode != null)
                    {
                        viewNode.BringIntoView();
                        // Only the first selected node that has a control is scrolled into view.
                        break;
                    }
                }
            }
            SetNodeZIndicies();
        }

        /**
         * Sets the Z indicies of all nodes so they're displayed correctly
         */
        void SetNodeZIndicies()
        {
            foreach (var element in Graph.Vertices.Cast<IInteractableObject>().Concat(Graph.Edges.Cast<IInteractableObject>()))
            {
                // Z order, lowest to highest: -1 ungrouped item, 0 unselected group, 1 member of
                // unselected groups, 2 selected group, 3 member of a selected group, 4 selected
                // item. Members therefore always draw above their own group.
                int zIndex = -1;
                if (element.IsSelected)
                {
                    if (element is IGroupViewModel)
                    {
                        zIndex = 2;
                    }
                    else
                    {
                        zIndex = 4;
                    }
                }
                else
                {
                    IGroupViewModel group = element as IGroupViewModel;
                    if (group != null)
                    {
                        zIndex = 0;
                    }
                    else
                    {
                        // Groups are matched by name, so a node whose GroupName matches several
                        // groups counts every one of them.
                        List<IGroupViewModel> associatedGroups = FindAssociatedGroups(element);
                        if (associatedGroups.Count > 0)
                        {
                            zIndex = (associatedGroups.Any(x => x.IsSelected)) ? 3 : 1;
                        }
                    }
                }

                // Non-nodes are treated as links; anything that is neither yields a null control
                // and is skipped.
                var control = ((element is INodeViewModel) ?
                    (System.Windows.Controls.Control)GetVertexControl(element as INodeViewModel) : (System.Windows.Controls.Control)GetEdgeControl(element as ILinkViewModel));
                if (control != null)
                {
                    System.Windows.Controls.Panel.SetZIndex(control, zIndex);
                }
            }
        }

        /**
         * Find out if the interactable object (node or link) is a member of a group or several groups
         */
        List<IGroupViewModel> FindAssociatedGroups(IInteractableObject interactable)
        {
            if (interactable is INodeViewModel && !(interactable is IGroupViewModel))
            {
                INodeViewModel node = interactable as INodeViewModel;

                if (string.IsNullOrEmpty(node.GroupName))
                {
                    return new List<IGroupViewModel>();
                }
                return
                    (from vertex in Graph.Vertices.OfType<IGroupViewModel>()
                     where string.Equals(vertex.Name, node.GroupName)
                     select vertex).ToList();
            }
            else if (interactable is ILinkViewModel)
            {
                ILinkViewModel link = interactable as ILinkViewModel;
                // A link belongs to the groups of both endpoints; a group shared by both appears
                // twice, which only matters for the Count and Any checks below.
                List<IGroupViewModel> sourceGroups = FindAssociatedGroups(link.Source);
                sourceGroups.AddRange(FindAssociatedGroups(link.Target));
                return sourceGroups;
            }

            // Groups themselves, and any other object, have no associated groups.
            return new List<IGroupViewModel>();
        }

        static void OnViewNodePositionChanged(object sender, PositionChangedEventArgs args)
        {
            var viewNode = sender as VertexControl;
            var layout = (viewNode.RootCanvas as EditorGraphLayout);
            layout.OnViewNodePositionChanged(viewNode, args.XChange, args.YChange);
        }

        void OnViewNodePositionChanged(VertexControl viewNode, double xChange, double yChange)
        {
            // This move was caused by a view-model change already being applied, so it must not be
            // written back.
            if (PositionChangeSynchronizer.InUse)
            {
                return;
            }
            else if (viewNode.Vertex is IGroupViewModel)
            {
                // Position changes of groups are ignored
                return;
            }

            using (PositionChangeSynchronizer.Use())
            {
                var node = viewNode.Vertex as INodeViewModel;

                double x = GraphCanvas.GetX(viewNode);
                // Canvas coordinates can be NaN or infinite before a control is placed; those are
                // not copied so the model keeps its last real position.
                if (!double.IsNaN(x) && !double.IsInfinity(x))
                {
                    node.X = x;
                }
                double y = GraphCanvas.GetY(viewNode);
                if (!double.IsNaN(y) && !double.IsInfinity(y))
                {
                    node.Y = y;
                }
            }
        }

        /** Raised when a node is moved in the layout. */
        public event Action<VertexControl, double, double> GraphPositioningChanged = (d, e, n) => { };

        /**
         * Called when the X value is changed in the view model.
         * Assigns the value of X to the graph
         */
        void Graph_NodeXChanged(INodeViewModel nodeViewModel, double value)
        {
            if (PositionChangeSynchronizer.InUse)
            {
                return;
            }
            using (PositionChangeSynchronizer.Use())
            {
                VertexControl viewNode = GetVertexControl(nodeViewModel);
                if (viewNode == null)
                {
                    return;
                }

                // Delta is taken before SetX so listeners get how far the node moved, e.g. from
                // 100 to 130 gives 30.
                double xChange = value - GraphCanvas.GetX(viewNode);
                GraphCanvas.SetX(viewNode, value);

                GraphPositioningChanged(viewNode, xChange, 0);
            }
        }

        /**
         * Called when the Y value is changed in the view model.
         * Assigns the value of Y to the graph
         */
        void Graph_NodeYChanged(INodeViewModel nodeViewModel, double value)
        {
            if (PositionChangeSynchronizer.InUse)
            {
                return;
            }
            using (PositionChangeSynchronizer.Use())
            {
                VertexControl viewNode = GetVertexControl(nodeViewModel);
                if (viewNode == null)
                {
                    return;
                }

                double yChange = value - GraphCanvas.GetY(viewNode);
                GraphCanvas.SetY(viewNode, value);

                GraphPositioningChanged(viewNode, 0, yChange);
            }
        }

        /**
         * Called when a node is added to the graph view model.
         * Raises the layout finished event.
         */
        void Graph_NodeAdded(INodeViewModel nodeViewModel)
        {
            // A new node is reported as a finished layout so listeners refresh as they would after
            // layout.
            LayoutFinished();
        }
    }
}
