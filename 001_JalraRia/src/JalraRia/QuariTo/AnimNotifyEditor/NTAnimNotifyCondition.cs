using JalraRia.SybeRel.AnimNotifyEditor;
using JalraRia.SybeRel;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    /// <summary>
    /// Managed class that wraps up an UNTAnimNotifyCondition unmanaged object.
    /// </summary>
    unsafe partial class NTAnimNotifyCondition : IAnimNotifyCondition
    {
        /// <summary>
        /// Keeps the native pointer without taking ownership, then builds the property dictionary
        /// right away, so ObjectProperties is filled once construction ends.
        /// </summary>
        public unsafe NTAnimNotifyCondition(UNTAnimNotify_Condition* actualCondition, IAnimNotify parentNotify)
        {
            // Save ptr to UAnimNotify object
            m_actualCondition = actualCondition;
            m_parentNotify = parentNotify;

            // Build up the array of object properties
            CreateObjectProperties();
        }

        #region IAnimNotifyCondition Members

        public virtual ObjectPropertyDictionary ObjectProperties
        {
            get { return m_objectProperties; }
        }

        #endregion

        /// <summary>
        /// Returns the wrapped native pointer as passed to the constructor.
        /// </summary>
        public unsafe UNTAnimNotify_Condition* GetActualCondition()
        {
            return m_actualCondition;
        }

        private IAnimNotify m_parentNotify;
        private unsafe UNTAnimNotify_Condition* m_actualCondition;
        private ObjectPropertyDictionary m_objectProperties;
    }
}
