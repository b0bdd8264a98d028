using JalraRia.SybeRel.MassiveLods.Model;

namespace JalraRia.SybeRel.MassiveLods.ViewModel
{
    // No interface as it is not expected that more than one implementation will exist.
    public class ComponentRow : RowViewModel
    {
        // The current Model - exposed for view binding - object-private.
        public IPrimitiveComponent ComponentModel { get; private set; }

        /// <summary>
        /// Row for one child component of a MassiveLOD; equality and hashing go by the model's
        /// FullyQualifiedName, so a rebuilt row matches the row it replaces.
        /// </summary>
        public ComponentRow(IPrimitiveComponent componentModel)
            : base(componentModel)
        {
            this.ComponentModel = componentModel;
        }

        #region Column Exposers - as they avoid excessively complex binding expressions
        public string NameColumn
        {
            get { return this.ComponentModel.Name; }
            // No setter as an existing MassiveLOD component's Name cannot be changed.
        }

        public string LevelColumn
        {
            get { return this.ComponentModel.Level; }
            // No setter as an existing MassiveLOD component's Level cannot be changed.
        }

        public float DistanceColumn
        {
            get { return this.ComponentModel.DistanceFromParent; }
            // No setter as an existing MassiveLOD component's DistanceFromParent cannot be changed.
        }
        #endregion Column Exposers - as they avoid excessively complex binding expressions

        public string ToolTipText
        {
            get { return this.ComponentModel.FullyQualifiedName; }
        }

        /// <summary>
        /// Rows wrapping different model objects with the same FullyQualifiedName compare equal;
        /// Except and selection restore in MassiveLodRow depend on this.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ComponentRow))
                return false;

            // Not really fully-qualyfied, but reasonably commensurate
            return (obj as ComponentRow).ComponentModel.FullyQualifiedName ==
                   this.ComponentModel.FullyQualifiedName;
        }

        /// <summary>
        /// Must stay consistent with Equals, so it hashes the same FullyQualifiedName string.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ComponentModel.FullyQualifiedName.GetHashCode();
        }
    }
}
