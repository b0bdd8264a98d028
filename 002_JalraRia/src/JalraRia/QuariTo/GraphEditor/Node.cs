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
        protected virtual void raise_XChanged(Double value0)
        {
            // Same local copy as in raise_FriendlyNameChanged, so a concurrent unsubscribe cannot
            // null the delegate after the check.
            Action<Double> handler = this.XChanged;
            if (handler != null) {
                handler(value0);
            }
        }

        public virtual event Action<Double> YChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_YChanged(Double value0)
        {
            Action<Double> handler = this.YChanged;
            if (handler != null) {
                handler(value0);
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

            return (m_id == otherNode.m_id);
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
