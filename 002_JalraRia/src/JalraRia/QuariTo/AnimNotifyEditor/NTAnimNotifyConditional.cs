using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal partial class NTAnimNotifyConditional : NTAnimNotify, IAnimNotifyConditional
    {
        /// <summary>
        /// Wrapped notify that this conditional forwards to.
        /// </summary>
        private IAnimNotify m_child;

        private IAnimNotifyCondition m_condition;

        public virtual IAnimNotify Child
        {
            get
            {
                return this.m_child;
            }
        }

        public virtual string ActualChildTypeName
        {
            get
            {
                // Throws if there is no child.
                return this.m_child.ActualTypeName;
            }
        }

        public virtual IAnimNotifyCondition Condition
        {
            get
            {
                return this.m_condition;
            }
        }
    }
}
