using System;
using System.Collections.Generic;
using System.Linq;

namespace JalraRia.QuariTo.GraphEditor {
    using System.Runtime.InteropServices;
    using Exception = System.Exception;

    /// <summary>
    /// Helper class to duplicate graph objects
    /// </summary>
    class GraphObjectSerializer : JalraRia.SybeRel.GraphEditor.Model.IGraphObjectSerializer {
        /// <summary>
        /// Create a new friendly name (such as for a new, duplicated, graph
        ///  object
        /// </summary>
        private String FindFreeFriendlyName(
                JalraRia.SybeRel.GraphEditor.Model.IGraph graph,
                JalraRia.SybeRel.GraphEditor.Model.IGraphObject graphObject)
        {
            // Keep adding stuff to the name until we get one that's free

            String nameToTry = graphObject.FriendlyName;
            // Every candidate is built from the original name. For example, "Door" becomes "Door -
            // Copy", then "Door - Copy (2)", then "Door - Copy (3)".
            String suffix = " - Copy";
            Int32 i = 2;

            // The loop ends only once a free name is found. Because i keeps growing, a finite
            // graph always yields one eventually.
            while (IsFriendlyNameFree(graph, graphObject, nameToTry) == false) {
                // If the original already contains the suffix, the first retry jumps straight to
                // the numbered form. "Door - Copy" becomes "Door - Copy - Copy (2)".
                if (nameToTry.Contains(suffix) == false) {
                    nameToTry = String.Format("{0}{1}", graphObject.FriendlyName, suffix);
                }
                else {
                    nameToTry = String.Format("{0}{1} ({2})", graphObject.FriendlyName, suffix, i);
                    ++i;
                }
            }

            return (nameToTry);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsFriendlyNameFree(
                JalraRia.SybeRel.GraphEditor.Model.IGraph graph,
                JalraRia.SybeRel.GraphEditor.Model.IGraphObject graphObject,
                String nameToTry)
        {
            // Check nodes

            foreach (var testNode in graph.Nodes) {
                // The comparison is ordinal and case-sensitive. The object being copied is also in
                // the graph, so its own name always counts as taken.
                if (testNode.FriendlyName == nameToTry) {
                    return (false);
                }
            }

            // Check links

            foreach (var testLink in graph.Links) {
                if (testLink.FriendlyName == nameToTry) {
                    return (false);
                }
            }

            return (true);
        }

        private unsafe UObject* FindObjectDestination(JalraRia.SybeRel.GraphEditor.Model.IGraph parentGraph)
        {
            List<JalraRia.SybeRel.GraphEditor.Model.INode> nodes = new List<JalraRia.SybeRel.GraphEditor.Model.INode>(parentGraph.Nodes);
            JalraRia.SybeRel.GraphEditor.Model.INode firstNode = null;
            UObject* firstNodeObject = null;

            // An empty graph has no node to borrow from, so the graph's own native object is used.
            // This assumes parentGraph is a Graph.
            if (nodes.Count == 0) {
                // If there are no nodes in the graph then the parent graph is
                //  the correct destination object

                firstNodeObject = ((parentGraph as Graph).ActualGraphObject);
            }
            else {
                firstNode = nodes[0];
                // Prefer a node other than the root. The root is used only when it is the sole
                // node.
                if ((parentGraph.RootNode == firstNode) && (nodes.Count > 1)) {
                    firstNode = nodes[1];
                }

                // Must be a native node (as we're cloning a valid one)

                firstNodeObject = ((firstNode as Node).ActualNodeObject);
            }
            
            return Module1.dpc(firstNodeObject);
        }
    }
}
