using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Runtime.InteropServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
internal class NTObjectProperty_Base : BaseObjectProperty
{
    protected unsafe UProperty* m_property;

    protected unsafe UObject* m_owner;

    protected IAnimNotify m_parentAnimNotify;

    protected string storedBRefValue;

    /// <summary>
    /// The base wrapper holds no value: it reads as empty and ignores writes.
    /// </summary>
    public override string StringValue
    {
        get
        {
            return "";
        }
        set
        {}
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
        OnOwnerChanged();
    }

    protected unsafe void OnOwnerChanged()
    {
        NTUtils.NotifyGameDataChanged(this.m_owner);
    }
}
}
