// Stand-in for the QuickGraph library (no registry here serves it): the part of its surface that
// the graph editor uses, under the namespace the files import. The graph itself is QuikGraph's
// (its successor, NuGet QuikGraph 2.5.0), so GraphSharp's layout can read it as a QuikGraph graph.
namespace QuickGraph
{
    public delegate void VertexAction<TVertex>(TVertex vertex);

    /// <summary>A directed edge from Source to Target.</summary>
    public interface IEdge<TVertex> : QuikGraph.IEdge<TVertex>
    {
    }

    /// <summary>
    /// A directed graph that lists both the out-edges and the in-edges of each vertex. AddVertex,
    /// RemoveVertex, AddEdge and RemoveEdge can be overridden; Clear removes everything without
    /// going through them.
    /// </summary>
    public class BidirectionalGraph<TVertex, TEdge> : QuikGraph.BidirectionalGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>Raised after a vertex has been added.</summary>
        public new event VertexAction<TVertex> VertexAdded;

        protected override void OnVertexAdded(TVertex vertex)
        {
            base.OnVertexAdded(vertex);
            VertexAdded?.Invoke(vertex);
        }
    }
}
