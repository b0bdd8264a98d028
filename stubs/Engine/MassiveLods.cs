// Stand-in of the native host's primitive components and editor selection, as the massive LODs
// page uses them (not the host's code). A primitive component is an object of the class
// "PrimitiveComponent" whose outer is its level (one of GWorld's, see World.cs); the host lists
// the components of the loaded levels in the order they were added. A component may be a
// massive LOD (a UBOOL and a tag name) and may belong to one (its parent): the parent reference
// keeps the 32-bit layout, 4 bytes at 240 that are zero for none, here a handle into the host's
// list (index + 1). The component's bounds origin places it. The editor selection is a list of
// components. The massive LODs page's host window is opaque here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The native half of the massive LODs page, which holds the managed page: its gcroot after the
/// vtable pointer, where Module1 reads it.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 12)]
internal struct NTMassiveLodsPage
{
    [FieldOffset(4)]
    public msclr.MassiveLodsPageRoot Page;
}

/// <summary>The host's window of the massive LODs page.</summary>
internal struct WxNTMassiveLodsPageHost
{
}

[StructLayout(LayoutKind.Explicit, Size = 268)]
internal struct UPrimitiveComponent
{
    [FieldOffset(240)]
    public int MassiveLodParent;

    [FieldOffset(244)]
    public int bMassiveLod;

    [FieldOffset(248)]
    public FName MassiveLodTag;

    [FieldOffset(256)]
    public float OriginX;

    [FieldOffset(260)]
    public float OriginY;

    [FieldOffset(264)]
    public float OriginZ;
}

internal static unsafe partial class Engine
{
    private static UClass* s_primitiveComponentClass;

    public static readonly List<IntPtr> PrimitiveComponents = new List<IntPtr>();

    /// <summary>The editor's selection.</summary>
    public static readonly List<IntPtr> SelectedComponents = new List<IntPtr>();

    public static UPrimitiveComponent* AddPrimitiveComponent(ULevel* level, string name, float x, float y, float z)
    {
        if (s_primitiveComponentClass == null)
        {
            s_primitiveComponentClass = CreateClass("PrimitiveComponent", ObjectClass, sizeof(UPrimitiveComponent));
        }
        var component = (UPrimitiveComponent*)CreateObject(s_primitiveComponentClass, name, (UObject*)level);
        component->OriginX = x;
        component->OriginY = y;
        component->OriginZ = z;
        PrimitiveComponents.Add((IntPtr)component);
        return component;
    }

    /// <summary>The levels are unloaded: no component is listed or selected.</summary>
    public static void UnloadLevels()
    {
        PrimitiveComponents.Clear();
        SelectedComponents.Clear();
    }
}

unsafe internal partial class Module1
{
    internal static int GetNumPrimitiveComponents()
    {
        return Engine.PrimitiveComponents.Count;
    }

    internal static UPrimitiveComponent* GetPrimitiveComponent(int index)
    {
        return (UPrimitiveComponent*)Engine.PrimitiveComponents[index];
    }

    /// <summary>The massive LOD the component belongs to; null for none.</summary>
    internal static UPrimitiveComponent* GetMassiveLodParent(UPrimitiveComponent* component)
    {
        int handle = component->MassiveLodParent;
        return handle == 0 ? null : (UPrimitiveComponent*)Engine.PrimitiveComponents[handle - 1];
    }

    internal static void SetMassiveLodParent(UPrimitiveComponent* component, UPrimitiveComponent* parent)
    {
        component->MassiveLodParent = parent == null ? 0 : Engine.PrimitiveComponents.IndexOf((IntPtr)parent) + 1;
    }

    internal static int GetNumSelectedComponents()
    {
        return Engine.SelectedComponents.Count;
    }

    internal static UPrimitiveComponent* GetSelectedComponent(int index)
    {
        return (UPrimitiveComponent*)Engine.SelectedComponents[index];
    }

    internal static void SelectNone()
    {
        Engine.SelectedComponents.Clear();
    }

    internal static void SelectComponent(UPrimitiveComponent* component)
    {
        if (!Engine.SelectedComponents.Contains((IntPtr)component))
        {
            Engine.SelectedComponents.Add((IntPtr)component);
        }
    }
}
