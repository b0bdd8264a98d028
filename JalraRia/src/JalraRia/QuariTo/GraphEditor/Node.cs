using System;
using System.Collections.Generic;

namespace JalraRia.QuariTo.GraphEditor {
    using System.Runtime.InteropServices;
    using Exception = System.Exception;

    /// <summary>
    /// Defines a node implementation.
    /// </summary>
    partial class Node : JalraRia.SybeRel.GraphEditor.Model.INode, ITransientObject, IDisposable {
        /// <summary>
        /// Forwards to Init, which sets up the fields below. A dummy node is never reported as a
        /// descendant by FindDescendants.
        /// </summary>
        public unsafe Node(INTGraphEditor_Node_Interface* actualNodeInterface, Graph parentGraph, [MarshalAs(UnmanagedType.U1)] bool isDummy)
        {
            Init(actualNodeInterface, parentGraph, isDummy);
        }

        public unsafe Node(INTGraphEditor_Node_Interface* actualNodeInterface, Graph parentGraph)
        {
            Init(actualNodeInterface, parentGraph, false);
        }

        /// <summary>
        /// The id is the native node's address, so two wrappers of one native node are equal. The
        /// dummy node has no native node.
        /// </summary>
        private unsafe void Init(INTGraphEditor_Node_Interface* actualNodeInterface, Graph parentGraph, bool isDummy)
        {
            m_actualNodeInterface = actualNodeInterface;
            m_actualNodeObject = (actualNodeInterface != null) ? Module1.NodeGetObject(actualNodeInterface) : null;
            m_parentGraph = parentGraph;
            m_id = (IntPtr)actualNodeInterface;
            m_isDummy = isDummy;
            m_transientData = null;
        }

        public virtual unsafe String FriendlyName
        {
            get {
                return (m_actualNodeInterface != null) ? Module1.FStringToString(Module1.NodeGetFriendlyName(m_actualNodeInterface)) : String.Empty;
            }
            set {
                if (m_actualNodeInterface != null) {
                    FString friendlyName;
                    FString.Assign(&friendlyName, value);
                    Module1.NodeSetFriendlyName(m_actualNodeInterface, &friendlyName);
                    raise_FriendlyNameChanged();
                }
            }
        }

        public virtual unsafe String GroupName
        {
            get {
                return (m_actualNodeInterface != null) ? Module1.FStringToString(Module1.NodeGetGroupName(m_actualNodeInterface)) : String.Empty;
            }
            set {
                if (m_actualNodeInterface != null) {
                    FString groupName;
                    FString.Assign(&groupName, value);
                    Module1.NodeSetGroupName(m_actualNodeInterface, &groupName);
                }
            }
        }

        public virtual unsafe Double X
        {
            get {
                return (m_actualNodeInterface != null) ? Module1.NodeGetX(m_actualNodeInterface) : 0.0;
            }
            set {
                if (m_actualNodeInterface != null) {
                    Module1.NodeSetX(m_actualNodeInterface, (float)value);
                    raise_XChanged(value);
                }
            }
        }

        public virtual unsafe Double Y
        {
            get {
                return (m_actualNodeInterface != null) ? Module1.NodeGetY(m_actualNodeInterface) : 0.0;
            }
            set {
                if (m_actualNodeInterface != null) {
                    Module1.NodeSetY(m_actualNodeInterface, (float)value);
                    raise_YChanged(value);
                }
            }
        }

        /// <summary>
        /// The outgoing links, wrapped on first access in the native node's order; a link with no
        /// native target leads to the graph's dummy node.
        /// </summary>
        public virtual unsafe System.Collections.Generic.IEnumerable<JalraRia.SybeRel.GraphEditor.Model.ILink> Links
        {
            get {
                if (m_links == null) {
                    m_links = new List<JalraRia.SybeRel.GraphEditor.Model.ILink>();
                    for (int i = 0; (m_actualNodeInterface != null) && (i < Module1.NodeGetLinkCount(m_actualNodeInterface)); ++i) {
                        INTGraphEditor_Link_Interface* actualLinkInterface = Module1.NodeGetLink(m_actualNodeInterface, i);
                        INTGraphEditor_Node_Interface* actualTargetInterface = Module1.LinkGetTarget(actualLinkInterface);
                        m_links.Add(new Link(actualLinkInterface, this,
                                             (actualTargetInterface != null) ? m_parentGraph.GetNode(actualTargetInterface) : m_parentGraph.DummyNode));
                    }
                }

                return m_links;
            }
        }

        /// <summary>
        /// Puts the link on the native node at the index (-1: last), and in Links at the same place.
        /// </summary>
        internal unsafe void InsertLink(Link link, int index)
        {
            // Wrapped before the native list changes, so the link is not wrapped twice
            List<JalraRia.SybeRel.GraphEditor.Model.ILink> links = (List<JalraRia.SybeRel.GraphEditor.Model.ILink>)Links;
            links.Insert(Module1.NodeInsertLink(m_actualNodeInterface, link.ActualLinkInterface, index), link);
        }

        /// <summary>
        /// Takes the link off the native node and out of Links; returns the index it had.
        /// </summary>
        internal unsafe int RemoveLink(Link link)
        {
            ((List<JalraRia.SybeRel.GraphEditor.Model.ILink>)Links).Remove(link);
            return Module1.NodeRemoveLink(m_actualNodeInterface, link.ActualLinkInterface);
        }

        /// <summary>
        /// Marks the node as out of its graph, remembering the index it had (-1 when made outside).
        /// </summary>
        internal unsafe void MakeTransient(int index)
        {
            m_transientData = (TransientData*)Module1.@new((uint)sizeof(TransientData));
            m_transientData->Index = index;
        }

        /// <summary>
        /// Marks the node as back in its graph; returns the index it had.
        /// </summary>
        internal unsafe int MakeNonTransient()
        {
            int index = m_transientData->Index;
            CleanupNativeObject();
            return index;
        }

        public virtual event JalraRia.SybeRel.GraphEditor.Model.FriendlyNameChangedAction FriendlyNameChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_FriendlyNameChanged()
        {
            // Copy the handler to a local first, so a subscriber removed after the null check
            // cannot leave a null delegate to be invoked.
            JalraRia.SybeRel.GraphEditor.Model.FriendlyNameChangedAction handler = this.FriendlyNameChanged;
            if (handler != null) {
                handler();
            }
        }

        public virtual event Action<Double> XChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_XChanged(Double x)
        {
            // Same local copy as in raise_FriendlyNameChanged, so a concurrent unsubscribe cannot
            // null the delegate after the check.
            Action<Double> handler = this.XChanged;
            if (handler != null) {
                handler(x);
            }
        }

        public virtual event Action<Double> YChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_YChanged(Double y)
        {
            Action<Double> handler = this.YChanged;
            if (handler != null) {
                handler(y);
            }
        }

        public virtual bool IsDummy {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_isDummy;
            }
        }

        public virtual unsafe bool IsTransient {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // A node is transient exactly when native transient data is attached to it.
                return (m_transientData != null);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object other)
        {
            // Only another Node can be equal to this one. Any other type, or null, returns false.
            Node otherNode = (other as Node);
            if (otherNode == null) {
                return false;
            }

            return m_id.Equals(otherNode.m_id);
        }

        public override int GetHashCode()
        {
            return m_id.GetHashCode();
        }

        public unsafe INTGraphEditor_Node_Interface* ActualNodeInterface
        {
            get {
                return m_actualNodeInterface;
            }
        }

        public unsafe UObject* ActualNodeObject
        {
            get {
                return m_actualNodeObject;
            }
        }

        /// <summary>
        /// Depth-first walk over outgoing links, appending to the shared list. Null targets and
        /// dummy targets are skipped, so nothing reachable only through them is collected either.
        /// </summary>
        private unsafe void FindDescendants(
                System.Collections.Generic.IList<JalraRia.SybeRel.GraphEditor.Model.INode> descendants)
        {
            foreach (var link in Links) {
                if ((link.Target != null) && (link.Target.IsDummy == false)) {
                    // See if this node already exists in the list of descendants

                    bool foundDuplicate = false;
                    // Duplicates are matched by native interface pointer, not by Equals. This
                    // check is also what stops the walk from looping forever on cyclic graphs.
                    foreach (Node testDescendant in descendants) {
                        if (testDescendant.m_actualNodeInterface == ((Node)link.Target).m_actualNodeInterface) {
                            // Duplicate found

                            foundDuplicate = true;
                        }
                    }

                    if (!foundDuplicate) {
                        // The target is added before recursing into it, so a link that leads back
                        // to it is seen as a duplicate.
                        descendants.Add(link.Target);

                        // Ask the node at the end of the link to see what its
                        //  descendants are
                        ((Node)link.Target).FindDescendants(descendants);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list for a node without links, with results in depth-first discovery
        /// order. The starting node appears only if a cycle leads back to it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<JalraRia.SybeRel.GraphEditor.Model.INode> FindDescendants()
        {
            List<JalraRia.SybeRel.GraphEditor.Model.INode> descendants = new List<JalraRia.SybeRel.GraphEditor.Model.INode>();
            FindDescendants(descendants);
            return (descendants);
        }

        internal Graph ParentGraph
        {
            get {
                return m_parentGraph;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool memberAlreadyDisposed)
        {
            // True runs the full DestroyNodeImplementation. False cleans up only the native
            // object, for the finalizer path.
            if (memberAlreadyDisposed) {
                DestroyNodeImplementation();
            }
            else {
                CleanupNativeObject();
            }
        }

        private void DestroyNodeImplementation()
        {
            m_links = null;
            CleanupNativeObject();
        }

        /// <summary>
        /// Frees the transient record; the native node belongs to the host.
        /// </summary>
        private unsafe void CleanupNativeObject()
        {
            Module1.delete(m_transientData);
            m_transientData = null;
        }

        public void Dispose()
        {
            // Suppress finalization only after the full teardown, so native cleanup does not run a
            // second time.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Holds the implementation of the INode interface that this wrapper
        ///  hides away.
        /// </summary>
        unsafe INTGraphEditor_Node_Interface* m_actualNodeInterface;
        unsafe UObject* m_actualNodeObject;

        Graph m_parentGraph;
        List<JalraRia.SybeRel.GraphEditor.Model.ILink> m_links;

        // Identifier of the node, must be unique across the graph
        System.ValueType m_id;

        // Set if this node is dummy
        Boolean m_isDummy;

        // Null for non-transients; set otherwise
        unsafe TransientData* m_transientData;
    }
}
