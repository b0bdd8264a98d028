/*
 * Wraps one native graph-editor link for the managed graph model. The constructors record the
 * native link interface, its object and the managed source and target nodes. Identity is the
 * interface address, so Equals and GetHashCode treat two wrappers of one native link as the same
 * link. FriendlyName reads and writes the native name and raises FriendlyNameChanged on each set,
 * as OnChangedExternally also does. MakeTransient and MakeNonTransient allocate and free a native
 * record holding the index the link had; IsTransient is true only while that record exists, and
 * disposal frees that record without touching the native link.
 */
using System;

namespace JalraRia.QuariTo.GraphEditor {
    using System.Runtime.InteropServices;
    using Exception = System.Exception;

    /// <summary>
    /// Defines a link implementation.
    /// </summary>
    partial class Link : JalraRia.SybeRel.GraphEditor.Model.ILink, ITransientObject, IDisposable {
        /// <summary>
        /// Source and target are stored as given; they are not looked up from the native link.
        /// </summary>
        public unsafe Link(INTGraphEditor_Link_Interface* actualLinkInterface,
                          JalraRia.SybeRel.GraphEditor.Model.INode sourceNode,
                          JalraRia.SybeRel.GraphEditor.Model.INode targetNode)
        {
            Init(actualLinkInterface, sourceNode, targetNode);
        }

        /// <summary>
        /// A link built this way has a null Target.
        /// </summary>
        public unsafe Link(INTGraphEditor_Link_Interface* actualLinkInterface,
                          JalraRia.SybeRel.GraphEditor.Model.INode sourceNode)
        {
            Init(actualLinkInterface, sourceNode, null);
        }

        /// <summary>
        /// The id is the native link's address, so two wrappers of one native link are equal.
        /// </summary>
        private unsafe void Init(INTGraphEditor_Link_Interface* actualLinkInterface,
                                 JalraRia.SybeRel.GraphEditor.Model.INode sourceNode,
                                 JalraRia.SybeRel.GraphEditor.Model.INode targetNode)
        {
            m_actualLinkInterface = actualLinkInterface;
            // The native object is fetched once here, and ActualLinkObject returns this cached
            // pointer.
            m_actualLinkObject = Module1.LinkGetObject(actualLinkInterface);
            m_sourceNode = sourceNode;
            m_targetNode = targetNode;
            m_id = (IntPtr)actualLinkInterface;
            // Starts non-transient, so IsTransient is false until MakeTransient runs.
            m_transientData = null;
        }

        public virtual unsafe String FriendlyName
        {
            get {
                // Read from the native link on each access rather than cached, so a rename made
                // natively is seen at once.
                return Module1.FStringToString(Module1.LinkGetFriendlyName(m_actualLinkInterface));
            }
            set {
                FString friendlyName;
                // The managed string is copied into a native FString on the stack, and its address
                // is passed to the native setter.
                FString.Assign(&friendlyName, value);
                Module1.LinkSetFriendlyName(m_actualLinkInterface, &friendlyName);
                // Raised after the native name is written, so handlers that read FriendlyName get
                // the new value.
                raise_FriendlyNameChanged();
            }
        }

        /// <summary>
        /// Marks the link as off its node, remembering the index it had (-1 when made outside).
        /// </summary>
        internal unsafe void MakeTransient(int index)
        {
            // The record is native memory; CleanupNativeObject releases it, reached through
            // MakeNonTransient or Dispose.
            m_transientData = (TransientData*)Module1.@new((uint)sizeof(TransientData));
            m_transientData->Index = index;
        }

        /// <summary>
        /// Marks the link as back on its node; returns the index it had.
        /// </summary>
        internal unsafe int MakeNonTransient()
        {
            // Precondition: the link is transient, since the record is read here. The index is
            // taken before CleanupNativeObject frees the record and nulls the pointer.
            int index = m_transientData->Index;
            CleanupNativeObject();
            return index;
        }

        public virtual event JalraRia.SybeRel.GraphEditor.Model.FriendlyNameChangedAction FriendlyNameChanged;

        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_FriendlyNameChanged()
        {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot turn the call into a null invocation.
            JalraRia.SybeRel.GraphEditor.Model.FriendlyNameChangedAction handler = this.FriendlyNameChanged;
            if (handler != null) {
                handler();
            }
        }

        public virtual JalraRia.SybeRel.GraphEditor.Model.INode Source
        {
            get {
                return m_sourceNode;
            }
        }

        public virtual JalraRia.SybeRel.GraphEditor.Model.INode Target
        {
            get {
                return m_targetNode;
            }
        }

        public virtual unsafe bool IsTransient
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // True exactly while a transient record is allocated.
                return (m_transientData != null);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object other)
        {
            Link otherLink = (other as Link);
            if (otherLink == null) {
                return false;
            }

            // m_id holds a boxed IntPtr, so Equals compares addresses by value. Wrappers made
            // separately, for example by Node.Links and by the serializer, therefore compare
            // equal.
            return m_id.Equals(otherLink.m_id);
        }

        public override int GetHashCode()
        {
            // Hashes the same address, consistent with Equals, so List.Remove in Node.RemoveLink
            // and hashed collections find the matching wrapper.
            return m_id.GetHashCode();
        }

        /// <summary>
        /// Raises FriendlyNameChanged without writing the name, for renames made on the native link
        /// by other code.
        /// </summary>
        public void OnChangedExternally()
        {
            raise_FriendlyNameChanged();
        }

        public unsafe INTGraphEditor_Link_Interface* ActualLinkInterface
        {
            get {
                return m_actualLinkInterface;
            }
        }

        public unsafe UObject* ActualLinkObject
        {
            get {
                return m_actualLinkObject;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool memberAlreadyDisposed)
        {
            // Both branches end in CleanupNativeObject, which only frees the transient record.
            if (memberAlreadyDisposed) {
                DestroyLinkImplementation();
            }
            else {
                // Cleanup unmanaged resources _only_
                CleanupNativeObject();
            }
        }

        private void DestroyLinkImplementation()
        {
            CleanupNativeObject();
        }

        /// <summary>
        /// Frees the transient record; the native link belongs to the host.
        /// </summary>
        private unsafe void CleanupNativeObject()
        {
            // Nulling the pointer afterwards makes IsTransient false.
            Module1.delete(m_transientData);
            m_transientData = null;
        }

        public void Dispose()
        {
            // Finalization is suppressed because the transient record has already been freed.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Holds the implementation of the ILink interface that this wrapper
        ///  hides away.
        /// </summary>
        unsafe INTGraphEditor_Link_Interface* m_actualLinkInterface;
        /// <summary>
        /// Native object behind the link, cached in Init; the serializer reads and writes its
        /// properties through it.
        /// </summary>
        unsafe UObject* m_actualLinkObject;

        /// <summary>
        /// Managed ends of the link; Node.Links passes the graph's dummy node as the target when
        /// the native link has none.
        /// </summary>
        JalraRia.SybeRel.GraphEditor.Model.INode m_sourceNode;
        JalraRia.SybeRel.GraphEditor.Model.INode m_targetNode;
        
        // Identifier of the link, must be unique across the graph
        System.ValueType m_id;

        // Null for non-transients; set otherwise
        unsafe TransientData* m_transientData;
    }
}
