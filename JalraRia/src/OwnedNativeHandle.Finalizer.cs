internal partial class OwnedNativeHandle
{
	/// <summary>
	/// A handle that was never disposed frees its object when it is collected.
	/// </summary>
	~OwnedNativeHandle()
	{
		Dispose(false);
	}

	private void FinalizeNative()
	{
		Destroy();
	}
}
