// Stand-in of the native host's small structs and natives that the plug-in's entry points tear
// down, copy or fill (not the host's code): vector and version constants, leaderboard results,
// selection set elements, duplication parameters, the export inner-object context, the
// releasable handles, and the massive LODs page's gcroot slot.
using System;
using System.Runtime.InteropServices;

internal struct VectorRegister
{
    public float X;
    public float Y;
    public float Z;
    public float W;
}

/// <summary>A leaderboard's entries: a TArray.</summary>
internal struct LeaderboardEntries
{
    public TArray Array;
}

/// <summary>Five values at +0, +4 (a byte), +8, +12 and +16, then the entries.</summary>
[StructLayout(LayoutKind.Explicit, Size = 32)]
internal struct FNTLeaderboardResult
{
    [FieldOffset(20)]
    public LeaderboardEntries Entries;
}

internal struct ObjectSelectionSet
{
    /// <summary>An element of a selection set: its selection after the vtable pointer.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    internal struct FElement
    {
        [FieldOffset(4)]
        public ObjectSelection Selection;
    }
}

/// <summary>The duplicates made so far: a TArray of (original, duplicate) UObject* pairs.</summary>
internal struct DuplicationState
{
    public TArray Pairs;
}

[StructLayout(LayoutKind.Explicit, Size = 52)]
internal struct FObjectDuplicationParameters
{
    [FieldOffset(40)]
    public DuplicationState DuplicationSeed;
}

/// <summary>The export's inner-object context: a TArray of UObject*.</summary>
internal struct ExportObjectState
{
    public TArray Objects;
}

internal struct FExportObjectInnerContext
{
    public ExportObjectState State;
}

/// <summary>A handle holding a reference on a native object.</summary>
internal unsafe struct ReleasableBase
{
    public NativeObject* Object;
}

/// <summary>A handle holding a reference on a native resource.</summary>
internal unsafe struct ReleasableResourceBase
{
    public NativeObject* Resource;
}

internal struct ExportHandle
{
    public ReleasableBase Base;
}

internal struct ReleasableHandle
{
    public ReleasableBase Base;
}

internal struct ReleasableReference
{
    public ReleasableBase Base;
}

internal struct ResourceHandle
{
    public ReleasableResourceBase Base;
}

internal struct ResourceReference
{
    public ReleasableResourceBase Base;
}

internal struct ResourcePointer
{
    public ReleasableResourceBase Base;
}

namespace msclr
{
    /// <summary>gcroot of MNTMassiveLodsPage.</summary>
    internal unsafe struct MassiveLodsPageRoot
    {
        public void* _handle;
    }
}

/// <summary>The same gcroot slot, as the page's getters name it.</summary>
internal unsafe struct MassiveLodsPageHandle
{
    public void* _handle;
}

unsafe internal partial class Module1
{
    internal static VectorRegister MakeVectorRegister(float x, float y, float z, float w)
    {
        return new VectorRegister { X = x, Y = y, Z = z, W = w };
    }

    internal static Version MakeVersion(int major, int minor, int build, int revision)
    {
        return new Version(major, minor, build, revision);
    }

    internal static unsafe void CopyLeaderboardEntries(LeaderboardEntries* target, LeaderboardEntries* source)
    {
        TArray.Copy(&target->Array, &source->Array);
    }

    internal static unsafe void DestroyObjectSelection(ObjectSelection* selection)
    {
        TArray.Remove(&selection->Objects, 0, selection->Objects.Num);
    }

    internal static unsafe void DestroyDuplicationState(DuplicationState* state)
    {
        TArray.Remove(&state->Pairs, 0, state->Pairs.Num);
    }

    internal static unsafe void DestroyExportObjectState(ExportObjectState* state)
    {
        TArray.Remove(&state->Objects, 0, state->Objects.Num);
    }

    /// <summary>The context's constructor: it starts with no objects.</summary>
    internal static unsafe void ConstructExportObjectState(ExportObjectState* state)
    {
        *state = default(ExportObjectState);
    }

    /// <summary>Lets go of the handle's reference.</summary>
    internal static unsafe void DestroyReleasable(ReleasableBase* handle)
    {
        if (handle->Object != null)
        {
            Release(handle->Object);
            handle->Object = null;
        }
    }

    internal static unsafe void DestroyReleasableResource(ReleasableResourceBase* handle)
    {
        if (handle->Resource != null)
        {
            Release(handle->Resource);
            handle->Resource = null;
        }
    }

    internal static unsafe msclr.MassiveLodsPageRoot* SetMassiveLodsPageRoot(msclr.MassiveLodsPageRoot* root, MNTMassiveLodsPage page)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = page;
        return root;
    }

    internal static unsafe MNTMassiveLodsPage GetMassiveLodsPage(MassiveLodsPageHandle* root)
    {
        return (MNTMassiveLodsPage)GCHandle.FromIntPtr(new IntPtr(root->_handle)).Target;
    }
}
