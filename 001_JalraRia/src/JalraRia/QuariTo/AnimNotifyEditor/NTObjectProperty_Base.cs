using System;
using System.Runtime.InteropServices;
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    class NTObjectProperty_Base : BaseObjectProperty
    {
        /// <summary>
        /// Creates a new PropertyWrapper object that wraps up information relating to an UProperty.
        /// </summary>
        /// <param name="prop">Ptr to the UProperty that the UProperty relates to.</param>
        /// <param name="owner">Ptr to the UObject that owns the property.</param>
        /// <param name="parentAnimNotify">Reference to parent IAnimNotify object that contains this object within its list of ObjectProperties.</param>
        public unsafe NTObjectProperty_Base(UProperty* prop, UObject* owner, IAnimNotify parentAnimNotify)
        {
            // Stores raw pointers only; this wrapper never frees the property or its owner.
            m_property = prop;
            m_owner = owner;
            m_parentAnimNotify = parentAnimNotify;
            CachedString = null;
        }

        #region Implementation of ObjectPropertyBase

        public override string StringValue
        {
            get
            {
                // The base reports an empty string and ignores writes, so subclasses that hold a
                // real value must override both accessors.
                return "";
            }
            set
            {
                // Do nothing by default
            }
        }

        public override bool IsEnabled
        {
            // Marshalled as a single byte so native callers read the result as a one-byte bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        public override bool IsEditable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        public override Type TypeRepresented
        {
            get { return typeof(string); }
        }

        public override IAnimNotify ParentAnimNotify
        {
            get { return m_parentAnimNotify; }
        }

        #endregion // Implementation of ObjectPropertyBase

        #region Overrides of BaseObjectProperty

        /// <summary>
        /// Every string change also marks the game data as changed, after the base has sent its own
        /// notification.
        /// </summary>
        protected override void SignalStringValueChanged(string oldValue, string newValue)
        {
            base.SignalStringValueChanged(oldValue, newValue);
            OnOwnerChanged();
        }

        /// <summary>
        /// Marks the object that owns this property as being dirty. Useful when updating properties.
        /// </summary>
        protected unsafe void OnOwnerChanged()
        {
            // Marks the game data as changed for every property alike; the owner pointer is not
            // used here.
            NTUtils.NotifyGameDataChanged();
        }

        #endregion // Overrides of BaseObjectProperty

        #region Protected fields

        protected unsafe UProperty* m_property;
        protected unsafe UObject* m_owner;
        protected IAnimNotify m_parentAnimNotify;
        protected string CachedString;

        #endregion // Protected fields
    }
}
