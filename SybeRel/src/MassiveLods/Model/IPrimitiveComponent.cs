namespace JalraRia.SybeRel.MassiveLods.Model
{
    /// <summary>
    /// A primitive component in the editor's levels.
    /// </summary>
    public interface IPrimitiveComponent
    {
        string Name { get; }
        /// <summary>
        /// Identifies the component; rows compare by it.
        /// </summary>
        string FullyQualifiedName { get; }
        string Level { get; }
        float DistanceFromParent { get; }

        void SelectInUnreal();
        void RemoveFromParent();
    }
}
