// Stand-in of the native host's heap (not the host's code): Module1.@new and delete over
// Marshal.AllocHGlobal/FreeHGlobal. Blocks come zeroed and keep their address. The host keeps
// the list of the blocks it gave out, so deleting or releasing a block it does not hold (freed
// twice, or not from @new) throws instead of corrupting memory; Engine.IsAllocated reads it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>A native object of the host whose owner releases it before deleting it.</summary>
internal struct NativeObject
{
}

internal static unsafe partial class Engine
{
    public static bool IsAllocated(void* block)
    {
        lock (Module1.Allocations)
        {
            return Module1.Allocations.Contains((IntPtr)block);
        }
    }
}

unsafe internal partial class Module1
{
    internal static readonly HashSet<IntPtr> Allocations = new HashSet<IntPtr>();

    internal static unsafe void* @new(uint size)
    {
        IntPtr block = Marshal.AllocHGlobal((int)Math.Max(size, 1u));
        for (uint i = 0; i < size; i++)
        {
            ((byte*)block)[i] = 0;
        }
        lock (Allocations)
        {
            Allocations.Add(block);
        }
        return (void*)block;
    }

    /// <summary>
    /// Like the native delete, a null pointer is ignored.
    /// </summary>
    internal static unsafe void delete(void* block)
    {
        if (block != null)
        {
            lock (Allocations)
            {
                if (!Allocations.Remove((IntPtr)block))
                {
                    throw new InvalidOperationException("delete of a block that @new did not give out or that is already freed.");
                }
            }
            Marshal.FreeHGlobal((IntPtr)block);
        }
    }

    /// <summary>
    /// The stand-in's native objects hold nothing of their own to let go, so releasing only
    /// checks that the object is still alive.
    /// </summary>
    internal static unsafe void Release(NativeObject* nativeObject)
    {
        if (!Engine.IsAllocated(nativeObject))
        {
            throw new InvalidOperationException("Release of an object that is already freed.");
        }
    }
}
