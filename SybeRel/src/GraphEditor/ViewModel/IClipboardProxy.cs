using System.Collections.Generic;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Holds the copied graph objects' data.
	/// </summary>
	public interface IClipboardProxy
	{
		bool HasData { get; }
		List<byte> Data { get; set; }
	}
}
