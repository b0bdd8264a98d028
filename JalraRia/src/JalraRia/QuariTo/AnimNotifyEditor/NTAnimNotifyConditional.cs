/*
 * Wraps a native conditional notify as a managed notify that adds a condition and a child notify.
 * The base constructor wraps the notify itself, then this one points the "m_Condition" and
 * "m_Notify" object properties at the native condition and child and builds managed wrappers for
 * both.
 */
using JalraRia.SybeRel.AnimNotifyEditor;
using JalraRia.SybeRel;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    /// <summary>
    /// Managed representation of an NTAnimNotify class.
    /// </summary>
    class NTAnimNotifyConditional : NTAnimNotify, IAnimNotifyConditional
    {
        public unsafe NTAnimNotifyConditional(UAnimNotify* actualNotify, UNTAnimNotify_Condition* actualCondition, UAnimNotify* actualChildNotify, UAnimSequence* actualParentSequence, IAnimSequence parentSequence)
            : base(actualNotify, actualParentSequence, parentSequence)
        {
            // Stays true until every step succeeds, so any exception makes the finally block
            // release what the base constructor set up.
            bool failed = true;
            try
            {
                // Fix up managed object properties.
                ((NTObjectProperty_UObject)m_objectProperties["m_Condition"]).ObjectValue = (UObject*)actualCondition;
                m_condition = new NTAnimNotifyCondition(actualCondition, this);

                ((NTObjectProperty_UObject)m_objectProperties["m_Notify"]).ObjectValue = (UObject*)actualChildNotify;
                // The child reuses the parent sequence pointers stored by the base constructor.
                m_child = new NTAnimNotify(actualChildNotify, m_actualParentSequence, m_parentSequence);

                // The child takes this notify's layer so both report the same one.
                m_child.LayerId = LayerId;
                failed = false;
            }
            finally
            {
                if (failed)
                {
                    // Dispose of resources with the base dispose method
                    base.Dispose(true);
                }
            }
        }

        #region IAnimNotifyConditional Members

        public virtual IAnimNotify Child
        {
            get 
            {
                return m_child;
            }
        }

        public virtual string ActualChildTypeName
        {
            get 
            {
                return m_child.ActualTypeName;
            }
        }

        public virtual IAnimNotifyCondition Condition
        {
            get 
            {
                return m_condition;
            }
        }

        #endregion

        /* Contents */
        private IAnimNotify m_child = null;
        /// <summary>
        /// Both fields are set only by the constructor.
        /// </summary>
        private IAnimNotifyCondition m_condition = null;
    }
}
