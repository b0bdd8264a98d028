/*
 * Binds one native property to the owner object that holds its value and to the notify it belongs
 * to. Values are read and written as text through the property's export and import, so every kind
 * is handled as a string here. An accepted write that changes the exported text raises the change
 * signal and then sends the host a property-changed notice for the owner through NTUtils. This
 * base reports every property as enabled, editable and of string type.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Runtime.InteropServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
internal class NTObjectProperty_Base : BaseObjectProperty
{
    protected unsafe UProperty* m_property;

    /// <summary>
    /// Object that holds the value: the notify itself, or a condition when the condition creates
    /// the wrapper.
    /// </summary>
    protected unsafe UObject* m_owner;

    protected IAnimNotify m_parentAnimNotify;

    protected string storedBRefValue;

    public override unsafe string Name
    {
        get
        {
            return Module1.GetObjectName((UObject*)this.m_property);
        }
    }

    public override unsafe string MetaData
    {
        get
        {
            return Module1.UProperty_GetMetaData(this.m_property);
        }
    }

    /// <summary>
    /// The property's value in the owner, as text. A write that the property takes and that changes
    /// the value signals the change; other writes leave the value as it is.
    /// </summary>
    public override unsafe string StringValue
    {
        get
        {
            return Module1.UProperty_ExportText(this.m_property, this.m_owner);
        }
        set
        {
            // Taken before the import so the exported text can be compared afterwards; writing
            // text that exports the same as before raises no signal.
            string oldValue = StringValue;
            // A zero result from the import skips the signal.
            if (Module1.UProperty_ImportText(this.m_property, this.m_owner, value) != 0 && StringValue != oldValue)
            {
                // The new value is read again so listeners get the exported text rather than the
                // raw input.
                SignalStringValueChanged(oldValue, StringValue);
            }
        }
    }

    public override bool IsEnabled
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return true;
        }
    }

    public override bool IsEditable
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return true;
        }
    }

    public override Type TypeRepresented
    {
        get
        {
            return typeof(string);
        }
    }

    public override IAnimNotify ParentAnimNotify
    {
        get
        {
            return this.m_parentAnimNotify;
        }
    }

    public unsafe NTObjectProperty_Base(UProperty* prop, UObject* owner, IAnimNotify parentAnimNotify)
    {
        this.m_property = prop;
        this.m_owner = owner;
        this.m_parentAnimNotify = parentAnimNotify;
        this.storedBRefValue = null;
    }

    /// <summary>
    /// Every value change flags the owning object as changed game data.
    /// </summary>
    protected override void SignalStringValueChanged(string oldValue, string newValue)
    {
        base.SignalStringValueChanged(oldValue, newValue);
        // Runs after the base signal, so its listeners see the change before the host's notice
        // goes out.
        OnOwnerChanged();
    }

    protected unsafe void OnOwnerChanged()
    {
        // Sends ObjectPropertyChanged for the owner while the changing flag is set, and marks an
        // expensive update as pending.
        NTUtils.NotifyGameDataChanged(this.m_owner);
    }
}
}
