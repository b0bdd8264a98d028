/*
 * Wraps one native anim notify for the editor. It exposes the notify's name, time, duration,
 * comment and layer id from one of two sources: normally the property wrappers built over the
 * notify's class and its sequence event, and, while transient, a native block this object
 * allocates and owns. The constructor builds the property dictionary once, and the layer id
 * property is kept out of it, so it is reached only through LayerId. Setting IsTransient to true
 * copies the current values into the block and registers the notify with its parent, which must be
 * an NTAnimSequence. Setting it to false unregisters the notify and frees the block.
 */
using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
internal partial class NTAnimNotify : IAnimNotify, IDisposable
{
    /// <summary>
    /// Native notify object; its class supplies the properties wrapped in CreateObjectProperties,
    /// and the sequence's events point at it.
    /// </summary>
    protected unsafe UAnimNotify* m_actualNotify;

    /// <summary>
    /// Native sequence whose event array the Time, Duration and Comment wrappers search for this
    /// notify on every access.
    /// </summary>
    protected unsafe UAnimSequence* m_actualParentSequence;

    /// <summary>
    /// Managed parent; SetTransient and SetNonTransient cast it to NTAnimSequence to register and
    /// unregister this notify.
    /// </summary>
    protected IAnimSequence m_parentSequence;

    /// <summary>
    /// Filled once by the constructor with every wrapped class property except LayerId, plus the
    /// three event wrappers.
    /// </summary>
    protected ObjectPropertyDictionary m_objectProperties;

    /// <summary>
    /// Set only if the notify's class has a property named LayerId; the non-transient LayerId
    /// getter and setter go through it.
    /// </summary>
    protected NTObjectProperty_Int m_layerIdProperty;

    /// <summary>
    /// Non-null exactly while transient, which is how IsTransient is decided; this object owns it
    /// and frees it in SetNonTransient or Dispose.
    /// </summary>
    protected unsafe AnimNotifyTransientData* m_transientData;

    public virtual unsafe string Name
    {
        get
        {
            if (IsTransient)
            {
                // While transient, the name comes from the FString copied into the block at offset
                // 12 by SetTransient.
                return new string(Module1.GetFStringChars((FString*)((byte*)this.m_transientData + 12)));
            }
            // Otherwise it is the notify class's own property named Name.
            return this.ObjectProperties["Name"].StringValue;
        }
    }

    public virtual unsafe float Time
    {
        get
        {
            if (this.IsTransient)
            {
                return *(float*)((byte*)this.m_transientData + 24);
            }
            // float.Parse uses the current culture, matching the event wrapper, which formats the
            // time with the current culture.
            return float.Parse(this.ObjectProperties["Time"].StringValue);
        }
        set
        {
            // Always writes through the Time event wrapper, even while transient; that wrapper
            // drops the write when the notify has no event, so the kept copy is not changed.
            this.ObjectProperties["Time"].StringValue = string.Format("{0}", value);
        }
    }

    public virtual unsafe float Duration
    {
        get
        {
            if (this.IsTransient)
            {
                return *(float*)((byte*)this.m_transientData + 28);
            }
            return float.Parse(this.ObjectProperties["Duration"].StringValue);
        }
        set
        {
            this.ObjectProperties["Duration"].StringValue = string.Format("{0}", value);
        }
    }

    public virtual unsafe string Comment
    {
        get
        {
            if (IsTransient)
            {
                return new string(Module1.GetFStringChars((FString*)((byte*)this.m_transientData + 32)));
            }
            return this.ObjectProperties["Comment"].StringValue;
        }
        set
        {
            // string.Format with "{0}" turns a null comment into an empty string before it reaches
            // the wrapper.
            this.ObjectProperties["Comment"].StringValue = string.Format("{0}", value);
        }
    }

    public virtual unsafe int LayerId
    {
        get
        {
            if (this.IsTransient)
            {
                return *(int*)((byte*)this.m_transientData + 44);
            }
            // Non-transient: parsed from the separate LayerId property, which is not in
            // ObjectProperties.
            return int.Parse(this.m_layerIdProperty.StringValue);
        }
        set
        {
            this.m_layerIdProperty.StringValue = string.Format("{0}", value);
        }
    }

    /// <summary>
    /// The name of the notify's class, e.g. NTAnimNotify_Footstep.
    /// </summary>
    public virtual unsafe string ActualTypeName
    {
        get
        {
            // Resolves the notify's native class and returns that class object's name.
            return Module1.GetObjectName((UObject*)Module1.UObject_GetClass((UObject*)this.m_actualNotify));
        }
    }

    public virtual ObjectPropertyDictionary ObjectProperties
    {
        get
        {
            return this.m_objectProperties;
        }
    }

    public virtual unsafe bool IsTransient
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // Transient status is nothing more than whether the block exists.
            return (IntPtr)((void*)this.m_transientData) != IntPtr.Zero;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (value)
            {
                SetTransient();
            }
            else
            {
                SetNonTransient();
            }
        }
    }

    public unsafe NTAnimNotify(UAnimNotify* actualNotify, UAnimSequence* actualParentSequence, IAnimSequence parentSequence)
    {
        m_actualNotify = actualNotify;
        m_actualParentSequence = actualParentSequence;
        m_parentSequence = parentSequence;
        // Starts non-transient, so every value is read live from the native notify and its event.
        m_transientData = null;
        // Must run after the fields above, because the wrappers are built from m_actualNotify and
        // m_actualParentSequence.
        CreateObjectProperties();
    }

    public unsafe UAnimNotify* GetActualNotify()
    {
        return this.m_actualNotify;
    }

    public unsafe UAnimSequence* GetActualParentSequence()
    {
        return this.m_actualParentSequence;
    }

    protected unsafe BaseObjectProperty CreateObjectProperty(UProperty* actualProp)
    {
        // The casts are tried in this order and the first match wins; string and name properties
        // share the string wrapper, and any other kind returns null, which CreateObjectProperties
        // skips.
        if (Module1.CastToBoolProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_Bool(actualProp, (UObject*)m_actualNotify, this);
        }
        if (Module1.CastToFloatProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_Float(actualProp, (UObject*)m_actualNotify, this);
        }
        if (Module1.CastToIntProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_Int(actualProp, (UObject*)m_actualNotify, this);
        }
        if (Module1.CastToObjectProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_UObject(actualProp, (UObject*)m_actualNotify, this);
        }
        if (Module1.CastToStrProperty((UObject*)actualProp) != null || Module1.CastToNameProperty((UObject*)actualProp) != null)
        {
            return new NTObjectProperty_String(actualProp, (UObject*)m_actualNotify, this);
        }
        return null;
    }

    /// <summary>
    /// Wraps each property of the notify's class (the layer id is kept apart from the others), then
    /// the time, duration and comment of the notify's event.
    /// </summary>
    protected unsafe void CreateObjectProperties()
    {
        this.m_objectProperties = new ObjectPropertyDictionary();
        UProperty* actualProp;
        // Properties are fetched by index until UClass_GetProperty returns null, so the first null
        // ends the loop.
        for (int i = 0; (actualProp = Module1.UClass_GetProperty(Module1.UObject_GetClass((UObject*)this.m_actualNotify), i)) != null; i++)
        {
            BaseObjectProperty property = CreateObjectProperty(actualProp);
            // The name match is case-sensitive, and the cast assumes LayerId is an int property;
            // any other wrapper type throws InvalidCastException.
            if (property != null && property.Name == "LayerId")
            {
                this.m_layerIdProperty = (NTObjectProperty_Int)property;
            }
            else if (property != null)
            {
                this.m_objectProperties.Add(property);
            }
        }
        // These three are not class properties: they read the notify's entry in the sequence's
        // event array.
        this.m_objectProperties.Add(new NTObjectProperty_EventWrapper(this.m_actualNotify, this.m_actualParentSequence, MemberVar.Time, this));
        this.m_objectProperties.Add(new NTObjectProperty_EventWrapper(this.m_actualNotify, this.m_actualParentSequence, MemberVar.Duration, this));
        this.m_objectProperties.Add(new NTObjectProperty_EventWrapper(this.m_actualNotify, this.m_actualParentSequence, MemberVar.Comment, this));
    }

    /// <summary>
    /// Keeps the name, time, duration, comment and layer id while the notify is out of its sequence,
    /// whose event held them. A notify that is transient already keeps what it has.
    /// </summary>
    protected unsafe void SetTransient()
    {
        if (!IsTransient)
        {
            // The values below are read before m_transientData is set, so Name, Time and the rest
            // still take their non-transient path and copy the live values.
            AnimNotifyTransientData* data = (AnimNotifyTransientData*)Module1.@new((uint)sizeof(AnimNotifyTransientData));
            FString.Assign((FString*)((byte*)data + 12), Name);
            *(float*)((byte*)data + 24) = Time;
            *(float*)((byte*)data + 28) = Duration;
            FString.Assign((FString*)((byte*)data + 32), Comment);
            *(int*)((byte*)data + 44) = LayerId;
            // Assigning the block flips IsTransient, and the parent's reference lets its
            // ReleaseNotifies dispose this notify even while it is out of AnimNotifies.
            this.m_transientData = data;
            ((NTAnimSequence)this.m_parentSequence).AddTransientNotify(this);
        }
    }

    /// <summary>
    /// Back in its sequence, the notify reads its event and properties again.
    /// </summary>
    protected unsafe void SetNonTransient()
    {
        if (IsTransient)
        {
            ((NTAnimSequence)this.m_parentSequence).RemoveTransientNotify(this);
            // The parent forgets the notify before the block is freed; after this, the getters
            // read the event and properties again.
            Module1.delete(this.m_transientData);
            this.m_transientData = null;
        }
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Frees the block whether or not the notify is transient, without unregistering it from
        // the parent sequence.
        Module1.delete(this.m_transientData);
        this.m_transientData = null;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
}

/// <summary>
/// What a notify keeps while it is out of its sequence: its name (FString at 12), time (24),
/// duration (28), comment (FString at 32) and layer id (44).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct AnimNotifyTransientData
{
}
