// Stand-in for the GraphSharp WPF graph controls (no registry here serves them): the canvas that
// shows a graph with one control per vertex and per edge; the positions come from the Sugiyama
// layered layout algorithm of GraphShape (NuGet GraphShape 1.2.1, GraphSharp's layout core).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using GraphShape.Algorithms.Layout;
using QuikGraph;

namespace GraphSharp.Controls
{
    /// <summary>
    /// Shows Graph: a VertexControl for each vertex and an EdgeControl for each edge, kept in step
    /// as the graph changes. When Graph is set, and after each change, Layout runs once the new
    /// controls have been measured: false for a new graph, true for a change.
    /// </summary>
    public class GraphLayout<TVertex, TEdge, TGraph> : GraphCanvas
        where TVertex : class
        where TEdge : IEdge<TVertex>
        where TGraph : class, IBidirectionalGraph<TVertex, TEdge>
    {
        public static readonly DependencyProperty GraphProperty = DependencyProperty.Register(
            "Graph", typeof(TGraph), typeof(GraphLayout<TVertex, TEdge, TGraph>),
            new PropertyMetadata(null, (d, e) => ((GraphLayout<TVertex, TEdge, TGraph>)d).OnGraphChanged((TGraph)e.OldValue, (TGraph)e.NewValue)));

        private readonly Dictionary<TVertex, VertexControl> vertexControls = new Dictionary<TVertex, VertexControl>();

        private readonly Dictionary<TEdge, EdgeControl> edgeControls = new Dictionary<TEdge, EdgeControl>();

        private bool layoutPending;

        private bool layoutContinues;

        public TGraph Graph
        {
            get { return (TGraph)GetValue(GraphProperty); }
            set { SetValue(GraphProperty, value); }
        }

        /// <summary>The control of the vertex, or null if the graph has no such vertex.</summary>
        public VertexControl GetVertexControl(TVertex vertex)
        {
            VertexControl control;
            vertexControls.TryGetValue(vertex, out control);
            return control;
        }

        /// <summary>The control of the edge, or null if the graph has no such edge.</summary>
        public EdgeControl GetEdgeControl(TEdge edge)
        {
            EdgeControl control;
            edgeControls.TryGetValue(edge, out control);
            return control;
        }

        /// <summary>
        /// Places every vertex control at the position the layout algorithm computes for it from
        /// the graph and the controls' sizes, then calls OnLayoutFinished. The layered algorithm
        /// lays the graph out afresh, whether or not the layout continues.
        /// </summary>
        protected virtual void Layout(bool continueLayout)
        {
            var sizes = new Dictionary<TVertex, GraphShape.Size>();
            foreach (KeyValuePair<TVertex, VertexControl> pair in vertexControls)
            {
                pair.Value.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                sizes[pair.Key] = new GraphShape.Size(pair.Value.DesiredSize.Width, pair.Value.DesiredSize.Height);
            }
            var algorithm = new SugiyamaLayoutAlgorithm<TVertex, TEdge, TGraph>(Graph, sizes, new SugiyamaLayoutParameters { LayerGap = 40 });
            algorithm.Compute();
            // The algorithm gives the centre of each vertex.
            foreach (KeyValuePair<TVertex, GraphShape.Point> pair in algorithm.VerticesPositions)
            {
                VertexControl control = vertexControls[pair.Key];
                SetX(control, pair.Value.X - control.DesiredSize.Width / 2);
                SetY(control, pair.Value.Y - control.DesiredSize.Height / 2);
            }
            OnLayoutFinished();
        }

        /// <summary>Called when Layout has placed the vertices.</summary>
        protected virtual void OnLayoutFinished()
        {
        }

        private void OnGraphChanged(TGraph oldGraph, TGraph newGraph)
        {
            var oldSet = oldGraph as IMutableVertexAndEdgeSet<TVertex, TEdge>;
            if (oldSet != null)
            {
                oldSet.VertexAdded -= OnVertexAdded;
                oldSet.VertexRemoved -= OnVertexRemoved;
                oldSet.EdgeAdded -= OnEdgeAdded;
                oldSet.EdgeRemoved -= OnEdgeRemoved;
            }
            Children.Clear();
            vertexControls.Clear();
            edgeControls.Clear();
            if (newGraph == null)
            {
                return;
            }
            foreach (TVertex vertex in newGraph.Vertices)
            {
                AddVertexControl(vertex);
            }
            foreach (TEdge edge in newGraph.Edges)
            {
                AddEdgeControl(edge);
            }
            var newSet = newGraph as IMutableVertexAndEdgeSet<TVertex, TEdge>;
            if (newSet != null)
            {
                newSet.VertexAdded += OnVertexAdded;
                newSet.VertexRemoved += OnVertexRemoved;
                newSet.EdgeAdded += OnEdgeAdded;
                newSet.EdgeRemoved += OnEdgeRemoved;
            }
            LayoutLater(false);
        }

        private void AddVertexControl(TVertex vertex)
        {
            var control = new VertexControl { Vertex = vertex, Content = vertex, DataContext = vertex, RootCanvas = this };
            vertexControls[vertex] = control;
            Children.Add(control);
        }

        private void AddEdgeControl(TEdge edge)
        {
            var control = new EdgeControl { DataContext = edge, Source = GetVertexControl(edge.Source), Target = GetVertexControl(edge.Target) };
            edgeControls[edge] = control;
            // Edges go first, under the vertices.
            Children.Insert(0, control);
        }

        private void OnVertexAdded(TVertex vertex)
        {
            AddVertexControl(vertex);
            LayoutLater(true);
        }

        private void OnVertexRemoved(TVertex vertex)
        {
            Children.Remove(vertexControls[vertex]);
            vertexControls.Remove(vertex);
            LayoutLater(true);
        }

        private void OnEdgeAdded(TEdge edge)
        {
            AddEdgeControl(edge);
            LayoutLater(true);
        }

        private void OnEdgeRemoved(TEdge edge)
        {
            Children.Remove(edgeControls[edge]);
            edgeControls.Remove(edge);
            LayoutLater(true);
        }

        /// <summary>
        /// Runs Layout once, after WPF has measured and arranged the new controls, if there is still
        /// a graph; requests made before it runs join it, continuing only if all of them continue.
        /// </summary>
        private void LayoutLater(bool continueLayout)
        {
            layoutContinues = (!layoutPending || layoutContinues) && continueLayout;
            if (!layoutPending)
            {
                layoutPending = true;
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    layoutPending = false;
                    if (Graph != null)
                    {
                        Layout(layoutContinues);
                    }
                }));
            }
        }
    }
}
