/*
 * Owns the native object held by the base handle: when the pointer is replaced or disposed, the
 * old object is released and then deleted through Module1. Dispose() frees it and suppresses
 * finalization; the non-disposing path calls FinalizeNative instead.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal partial class OwnedNativeHandle : NativeHandle, IDisposable
{
	private unsafe void Destroy()
	{
		NativeObject* nativePointer = NativePointer;
		if (nativePointer != null)
		{
			Module1.Release(nativePointer);
			Module1.delete(nativePointer);
		}
		NativePointer = null;
	}

	public override unsafe void Reset(NativeObject* InNativePointer)
	{
		// Skipping an equal pointer stops Reset with the current object from deleting the object
		// it would then store.
		if (InNativePointer != NativePointer)
		{
			NativeObject* nativePointer = NativePointer;
			if (nativePointer != null)
			{
				Module1.Release(nativePointer);
				Module1.delete(nativePointer);
			}
			NativePointer = InNativePointer;
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			NativeObject* nativePointer = NativePointer;
			if (nativePointer != null)
			{
				Module1.Release(nativePointer);
				Module1.delete(nativePointer);
			}
			NativePointer = null;
		}
		else
		{
			FinalizeNative();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
