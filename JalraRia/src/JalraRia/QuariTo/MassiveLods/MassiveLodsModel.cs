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

        public virtual unsafe String Name
        {
            get {
                if (m_cachedName == null) {
                    m_cachedName = Module1.GetObjectName((UObject*) m_component);
                }

                return (m_cachedName);
            }
        }

        /// <summary>
        /// The names of the component's outers, outermost first, and its own, joined by dots.
        /// </summary>
        public virtual unsafe String FullyQualifiedName
        {
            get {
                if (m_cachedFullyQualifiedName == null) {
                    String name = Name;
                    for (UObject* outer = Module1.GetOuter((UObject*) m_component); outer != null; outer = Module1.GetOuter(outer)) {
                        name = Module1.GetObjectName(outer) + "." + name;
                    }
                    m_cachedFullyQualifiedName = name;
                }

                return (m_cachedFullyQualifiedName);
            }
        }

        /// <summary>
        /// The name of the component's outermost object, the level it was saved in.
        /// </summary>
        public virtual unsafe String Level
        {
            get {
                UObject* level = Module1.GetOuter((UObject*) m_component);
                while (level != null && Module1.GetOuter(level) != null) {
                    level = Module1.GetOuter(level);
                }

                return (level == null ? String.Empty : Module1.GetObjectName(level));
            }
        }

        /// <summary>
        /// Distance between the bounds origins of the component and its massive LOD; 0 without one.
        /// </summary>
        public virtual unsafe float DistanceFromParent
        {
            get {
                UPrimitiveComponent* parent = Module1.GetMassiveLodParent(m_component);
                if (parent == null) {
                    return (0.0f);
                }

                float dx = m_component->OriginX - parent->OriginX;
                float dy = m_component->OriginY - parent->OriginY;
                float dz = m_component->OriginZ - parent->OriginZ;
                return ((float) Math.Sqrt(dx * dx + dy * dy + dz * dz));
            }
        }

        /// <summary>
        /// The component becomes the editor's whole selection.
        /// </summary>
        public virtual unsafe void SelectInUnreal()
        {
            Module1.SelectNone();
            Module1.SelectComponent(m_component);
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

        public virtual unsafe String Tag
        {
            get {
                return (RealPrimitiveComponent->MassiveLodTag.ToString());
            }
            set {
                RealPrimitiveComponent->MassiveLodTag = new FName(value);
            }
        }

        /// <summary>
        /// The components of the loaded levels whose massive LOD this is; new wrappers each time.
        /// </summary>
        public virtual unsafe IEnumerable<IPrimitiveComponent> Children
        {
            get {
                List<IPrimitiveComponent> children = new List<IPrimitiveComponent>();
                int count = Module1.GetNumPrimitiveComponents();
                for (int i = 0; i < count; i++) {
                    UPrimitiveComponent* component = Module1.GetPrimitiveComponent(i);
                    if (Module1.GetMassiveLodParent(component) == RealPrimitiveComponent) {
                        children.Add(new PrimitiveComponent(component));
                    }
                }

                return (children.AsReadOnly());
            }
        }

        public virtual bool CanAddUnrealSelection
        {
            get {
                return (SelectionToAdd().Count > 0);
            }
        }

        public virtual unsafe void AddUnrealSelection()
        {
            foreach (IntPtr component in SelectionToAdd()) {
                Module1.SetMassiveLodParent((UPrimitiveComponent*) component, RealPrimitiveComponent);
            }
        }

        /// <summary>
        /// The selected components that are no massive LOD and not yet this one's children; a
        /// child of another massive LOD moves to this one.
        /// </summary>
        unsafe List<IntPtr> SelectionToAdd()
        {
            List<IntPtr> result = new List<IntPtr>();
            int count = Module1.GetNumSelectedComponents();
            for (int i = 0; i < count; i++) {
                UPrimitiveComponent* component = Module1.GetSelectedComponent(i);
                if (component->bMassiveLod == 0 && Module1.GetMassiveLodParent(component) != RealPrimitiveComponent) {
                    result.Add((IntPtr) component);
                }
            }

            return (result);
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
        /// The massive LODs of the loaded levels. A component found before keeps its wrapper.
        /// </summary>
        public virtual unsafe IEnumerable<IMassiveLod> MassiveLods
        {
            get {
                List<MassiveLod> found = new List<MassiveLod>();
                int count = Module1.GetNumPrimitiveComponents();
                for (int i = 0; i < count; i++) {
                    UPrimitiveComponent* component = Module1.GetPrimitiveComponent(i);
                    if (component->bMassiveLod != 0) {
                        found.Add(Find(m_massiveLods, component) ?? new MassiveLod(component));
                    }
                }
                m_massiveLods = found;

                return (CastToInterface(m_massiveLods));
            }
        }

        List<MassiveLod> m_massiveLods = new List<MassiveLod>();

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
