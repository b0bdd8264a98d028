using System;
using System.Collections.Generic;
using JalraRia.SybeRel.MassiveLods.Model;

namespace JalraRia.QuariTo.MassiveLods
{
    /// <summary>
    /// Wraps a native primitive component.
    /// </summary>
    class PrimitiveComponent : IPrimitiveComponent
    {
        // Byte offset of the native field that is cleared when detaching from the parent
        const Int32 ParentReferenceOffset = 240;

        /// <summary>
        /// Stores the native pointer without taking ownership. Nothing here frees it.
        /// </summary>
        public unsafe PrimitiveComponent(UPrimitiveComponent* realComponent)
        {
            m_component = realComponent;
        }

        public unsafe UPrimitiveComponent* RealPrimitiveComponent
        {
            get {
                return m_component;
            }
        }

        /// <summary>
        /// Writes four zero bytes at that offset in the native component. This depends on the
        /// native layout matching ParentReferenceOffset.
        /// </summary>
        public virtual unsafe void RemoveFromParent()
        {
            *(Int32*) ((byte*) m_component + ParentReferenceOffset) = 0;
        }

        unsafe UPrimitiveComponent* m_component;
        String m_cachedName;
        String m_cachedFullyQualifiedName;
    }

    /// <summary>
    /// A primitive component that acts as a massive LOD.
    /// </summary>
    class MassiveLod : PrimitiveComponent, IMassiveLod
    {
        public unsafe MassiveLod(UPrimitiveComponent* realComponent)
            : base(realComponent)
        {
        }
    }

    /// <summary>
    /// Manages the massive LODs.
    /// </summary>
    class Manager : IManager
    {
        public Manager()
        {
        }

        /// <summary>
        /// Matches by native pointer identity. Returns null when the component is not in the
        /// collection.
        /// </summary>
        private unsafe MassiveLod Find(List<MassiveLod> collection, UPrimitiveComponent* component)
        {
            foreach (MassiveLod massiveLod in collection) {
                if (massiveLod.RealPrimitiveComponent == component) {
                    return (massiveLod);
                }
            }

            return (null);
        }

        /// <summary>
        /// Returns a read-only snapshot, so later changes to the collection are not reflected in
        /// it.
        /// </summary>
        private IEnumerable<IMassiveLod> CastToInterface(List<MassiveLod> collection)
        {
            List<IMassiveLod> result = new List<IMassiveLod>();
            foreach (MassiveLod massiveLod in collection) {
                result.Add(massiveLod);
            }

            return (result.AsReadOnly());
        }
    }
}
