using System.Collections.Generic;

namespace JalraRia.SybeRel.MassiveLods.Model
{
    /// <summary>
    /// A primitive component that acts as a massive LOD for its child components.
    /// </summary>
    public interface IMassiveLod : IPrimitiveComponent
    {
        string Tag { get; set; }
        IEnumerable<IPrimitiveComponent> Children { get; }

        /// <summary>
        /// True when the editor's selection holds components that can be added as children.
        /// </summary>
        bool CanAddUnrealSelection { get; }
        void AddUnrealSelection();
    }
}
