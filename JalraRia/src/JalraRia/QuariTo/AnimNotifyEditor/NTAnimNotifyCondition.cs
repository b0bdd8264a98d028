/*
 * Wraps a native notify condition so the properties of its class can be edited as typed wrappers.
 * The constructor stores the native condition and the parent notify, then builds the property
 * dictionary right away. It walks the class's properties by index until the lookup returns null
 * and maps each one to a wrapper whose owner is the condition and whose parent notify is the
 * condition's parent. Kinds with no matching wrapper are left out of the dictionary.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
internal partial class NTAnimNotifyCondition : IAnimNotifyCondition
{
    /// <summary>
    /// Passed to every property wrapper as its parent notify.
    /// </summary>
    private IAnimNotify m_parentNotify;

    /// <summary>
    /// Native condition whose fields the wrappers read and write; each wrapper gets it as its
    /// owner.
    /// </summary>
    private unsafe UNTAnimNotify_Condition* m_actualCondition;

    private ObjectPropertyDictionary m_objectProperties;

    public virtual ObjectPropertyDictionary ObjectProperties
    {
        get
        {
            return this.m_objectProperties;
        }
    }

    public unsafe NTAnimNotifyCondition(UNTAnimNotify_Condition* actualCondition, IAnimNotify parentNotify)
    {
        m_actualCondition = actualCondition;
        m_parentNotify = parentNotify;
        // Runs last, since each wrapper captures m_parentNotify and the condition pointer when it
        // is created.
        CreateObjectProperties();
    }

    public unsafe UNTAnimNotify_Condition* GetActualCondition()
    {
        return this.m_actualCondition;
    }

    /// <summary>
    /// Wraps each property of the condition's class.
    /// </summary>
    private unsafe void CreateObjectProperties()
    {
        this.m_objectProperties = new ObjectPropertyDictionary();
        UProperty* actualProp;
        // The first null from UClass_GetProperty ends the walk; a class with no properties leaves
        // the dictionary empty.
        for (int i = 0; (actualProp = Module1.UClass_GetProperty(Module1.UObject_GetClass((UObject*)this.m_actualCondition), i)) != null; i++)
        {
            BaseObjectProperty property = CreateObjectProperty((UObject*)this.m_actualCondition, actualProp);
            // Null marks an unsupported kind, so the dictionary holds only wrapped properties.
            if (property != null)
            {
                this.m_objectProperties.Add(property);
            }
        }
    }

    /// <summary>
    /// Same type mapping as the notify version, but the owner is supplied by the caller and the
    /// parent notify is the condition's parent; returns null for unsupported kinds.
    /// </summary>
    private unsafe BaseObjectProperty CreateObjectProperty(UObject* owner, UProperty* actualProp)
    {
        if (Module1.CastToBoolProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_Bool(actualProp, owner, m_parentNotify);
        }
        if (Module1.CastToFloatProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_Float(actualProp, owner, m_parentNotify);
        }
        if (Module1.CastToIntProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_Int(actualProp, owner, m_parentNotify);
        }
        if (Module1.CastToObjectProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_UObject(actualProp, owner, m_parentNotify);
        }
        // String and name properties share one wrapper.
        if (Module1.CastToStrProperty((UObject*)actualProp) != null || Module1.CastToNameProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_String(actualProp, owner, m_parentNotify);
        }
        return null;
    }
}
}
