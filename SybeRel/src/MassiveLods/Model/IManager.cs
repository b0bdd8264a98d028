using System.Collections.Generic;

namespace JalraRia.SybeRel.MassiveLods.Model
{
    /// <summary>
    /// Finds the massive LODs in the editor's levels.
    /// </summary>
    public interface IManager
    {
        /// <summary>
        /// The massive LODs found now; a snapshot that later changes do not reach.
        /// </summary>
        IEnumerable<IMassiveLod> MassiveLods { get; }
    }
}
