/*
 * Shared base for graph paste steps. It checks and stores the graph, the serializer and a copy of
 * the clipboard bytes. HandleDeserializedObjects puts deserialized nodes and links into the graph
 * and records which ones were added, and PastedGraphObjects reports those records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.Transactions
{
    public abstract class AbstractPasteTransaction : Transaction
    {
        protected IGraph GraphModel;
        protected IGraphObjectSerializer Serializer;
        protected List<byte> ClipboardData;
        protected List<INode> NodesAdded;
        protected List<ILink> LinksAdded;

        public AbstractPasteTransaction(IGraph graphModel, IGraphObjectSerializer serializer, List<byte> clipboardData)
        {
            if (graphModel == null)
            {
                throw new ArgumentNullException("graphModel");
            }
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }
            if (clipboardData == null)
            {
                throw new ArgumentNullException("clipboardData");
            }

            GraphModel = graphModel;
            Serializer = serializer;
            // The bytes are copied, so later changes to the caller's list do not affect this step.
            ClipboardData = new List<byte>(clipboardData);
        }

        public List<IGraphObject> PastedGraphObjects
        {
            get
            {
                // A new list is built on each call, with nodes first and links after. Before
                // HandleDeserializedObjects has run, it is empty.
                List<IGraphObject> pastedObjects = new List<IGraphObject>();
                if (NodesAdded != null)
                {
                    pastedObjects.AddRange(NodesAdded.Cast<IGraphObject>());
                }
                if (LinksAdded != null)
                {
                    pastedObjects.AddRange(LinksAdded.Cast<IGraphObject>());
                }
                return pastedObjects;
            }
        }

        protected void HandleDeserializedObjects(IEnumerable<IGraphObject> deserializedObjects)
        {
            // add nodes
            NodesAdded = deserializedObjects.OfType<INode>().ToList();
            foreach (var newNode in NodesAdded)
            {
                // Each pasted node is moved 20 units right and 20 down, so a node copied from
                // (100, 50) lands at (120, 70).
                newNode.X += 20;
                newNode.Y += 20;

                GraphModel.AddNode(newNode);
            }

            // add links
            LinksAdded = new List<ILink>();
            // Links are added only after all nodes are in the graph. A link whose Source is a
            // dummy is neither added nor recorded in LinksAdded.
            foreach (var link in deserializedObjects.OfType<ILink>())
            {
                if (!link.Source.IsDummy)
                {
                    GraphModel.AddLink(link);
                    LinksAdded.Add(link);
                }
            }
        }
    }
}
