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
        /// Writes the nodes, then the links, one record each: a node's type, friendly name and
        /// position, a link's source and target (their index among the nodes, -1 when not among
        /// them) and friendly name, then the object's properties, a name and a value each.
        /// </summary>
        public unsafe IEnumerable<Byte> Serialize(IEnumerable<JalraRia.SybeRel.GraphEditor.Model.IGraphObject> graphObjects)
        {
            List<Node> nodes = graphObjects.OfType<Node>().ToList();
            List<List<String>> records = new List<List<String>>();
            foreach (Node node in nodes) {
                records.Add(new List<String> {
                    "Node",
                    Module1.GetObjectName((UObject*)Module1.NodeGetClass(node.ActualNodeInterface)),
                    node.FriendlyName,
                    node.X.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
                    node.Y.ToString("R", System.Globalization.CultureInfo.InvariantCulture) });
                AddProperties(records.Last(), node.ActualNodeObject);
            }

            foreach (Link link in graphObjects.OfType<Link>()) {
                records.Add(new List<String> {
                    "Link",
                    Module1.IndexOfNode(nodes, link.Source as Node).ToString(),
                    Module1.IndexOfNode(nodes, link.Target as Node).ToString(),
                    link.FriendlyName });
                AddProperties(records.Last(), link.ActualLinkObject);
            }

            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
            foreach (List<String> record in records) {
                writer.Write(record.Count);
                record.ForEach(writer.Write);
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Makes new native objects from the data, out of the graph, in the destination of its
        /// nodes: nodes under a free friendly name, links between the new nodes (the dummy node
        /// where an end was not copied).
        /// </summary>
        public unsafe IEnumerable<JalraRia.SybeRel.GraphEditor.Model.IGraphObject> Deserialize(
                List<Byte> data,
                JalraRia.SybeRel.GraphEditor.Model.IGraph graph)
        {
            Graph parentGraph = (graph as Graph);
            UObject* destination = FindObjectDestination(graph);
            List<Node> nodes = new List<Node>();
            List<JalraRia.SybeRel.GraphEditor.Model.IGraphObject> graphObjects = new List<JalraRia.SybeRel.GraphEditor.Model.IGraphObject>();

            foreach (String[] record in ReadRecords(data)) {
                if (record[0] == "Node") {
                    Node node = parentGraph.CreateNode(Module1.GraphCreateNode(parentGraph.ActualGraphInterface, FindNodeClass(parentGraph, record[1]), destination));
                    node.FriendlyName = record[2];
                    node.FriendlyName = FindFreeFriendlyName(graph, node);
                    node.X = Double.Parse(record[3], System.Globalization.CultureInfo.InvariantCulture);
                    node.Y = Double.Parse(record[4], System.Globalization.CultureInfo.InvariantCulture);
                    SetProperties(node.ActualNodeObject, record, 5);
                    nodes.Add(node);
                    graphObjects.Add(node);
                }
                else {
                    Int32 source = Int32.Parse(record[1]);
                    Int32 target = Int32.Parse(record[2]);
                    Link link = parentGraph.CreateLink((source >= 0) ? nodes[source] : graph.DummyNode, (target >= 0) ? nodes[target] : graph.DummyNode, destination);
                    link.FriendlyName = record[3];
                    SetProperties(link.ActualLinkObject, record, 4);
                    graphObjects.Add(link);
                }
            }

            return graphObjects;
        }

        /// <summary>
        /// Sets the properties of the first object of the data that is of the target's kind on the
        /// target. Nothing new is made.
        /// </summary>
        public unsafe IEnumerable<JalraRia.SybeRel.GraphEditor.Model.IGraphObject> DeserializeOnto(
                List<Byte> data,
                JalraRia.SybeRel.GraphEditor.Model.IGraphObject graphObject,
                JalraRia.SybeRel.GraphEditor.Model.IGraph graph)
        {
            String kind = (graphObject is Node) ? "Node" : "Link";
            String[] record = ReadRecords(data).FirstOrDefault(x => x[0] == kind);
            if (record != null) {
                if (graphObject is Node) {
                    SetProperties((graphObject as Node).ActualNodeObject, record, 5);
                }
                else {
                    SetProperties((graphObject as Link).ActualLinkObject, record, 4);
                }
            }

            return new List<JalraRia.SybeRel.GraphEditor.Model.IGraphObject>();
        }

        private static List<String[]> ReadRecords(List<Byte> data)
        {
            List<String[]> records = new List<String[]>();
            System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(data.ToArray()));
            while (reader.BaseStream.Position < reader.BaseStream.Length) {
                String[] record = new String[reader.ReadInt32()];
                for (Int32 i = 0; i < record.Length; ++i) {
                    record[i] = reader.ReadString();
                }
                records.Add(record);
            }

            return records;
        }

        private static unsafe UClass* FindNodeClass(Graph graph, String typeName)
        {
            UClass* nodeClass = null;
            for (Int32 i = 0; i < Module1.GraphGetNodeClassCount(graph.ActualGraphInterface); ++i) {
                if (Module1.GetObjectName((UObject*)Module1.GraphGetNodeClass(graph.ActualGraphInterface, i)) == typeName) {
                    nodeClass = Module1.GraphGetNodeClass(graph.ActualGraphInterface, i);
                }
            }

            return nodeClass;
        }

        private static unsafe void AddProperties(List<String> record, UObject* actualObject)
        {
            UProperty* property;
            for (Int32 i = 0; (property = Module1.UClass_GetProperty(Module1.UObject_GetClass(actualObject), i)) != null; ++i) {
                record.Add(Module1.GetObjectName((UObject*)property));
                record.Add(Module1.UProperty_ExportText(property, actualObject));
            }
        }

        /// <summary>
        /// Sets the properties that the record names from its field first on, and the object's class
        /// has.
        /// </summary>
        private static unsafe void SetProperties(UObject* actualObject, String[] record, Int32 first)
        {
            for (Int32 field = first; field + 1 < record.Length; field += 2) {
                UProperty* property;
                for (Int32 i = 0; (property = Module1.UClass_GetProperty(Module1.UObject_GetClass(actualObject), i)) != null; ++i) {
                    if (Module1.GetObjectName((UObject*)property) == record[field]) {
                        Module1.UProperty_ImportText(property, actualObject, record[field + 1]);
                    }
                }
            }
        }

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
            
            return Module1.GetOuter(firstNodeObject);
        }
    }
}
