/*
 * Holds a raw pointer to a native object without freeing it: Reset replaces it, Get returns it,
 * and IsValid reports whether it is non-null.
 */
using System;
using System.Runtime.InteropServices;

internal class NativeHandle
{
	protected unsafe NativeObject* NativePointer;

	public unsafe NativeHandle()
	{
		NativePointer = null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsValid()
	{
		if ((nint)NativePointer == 0)
		{
			return false;
		}
		return true;
	}

	public unsafe NativeObject* Get()
	{
		return NativePointer;
	}

	/// <summary>
	/// Virtual, so a derived handle can free the old object before storing the new one.
	/// </summary>
	public virtual unsafe void Reset(NativeObject* InNativePointer)
	{
		NativePointer = InNativePointer;
	}
}
