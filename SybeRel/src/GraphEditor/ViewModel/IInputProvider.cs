using System.Windows;
using System.Windows.Input;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// The mouse, keyboard and scrolling state of the graph view, for the view models.
	/// </summary>
	public interface IInputProvider
	{
		Point GetMousePosition();
		Point GetGlobalMousePosition();
		bool IsLeftButtonPressed();
		bool IsRightButtonPressed();
		bool IsMiddleButtonPressed();
		void CaptureMouse();
		void ReleaseMouseCapture();
		bool IsMouseCaptured();
		void SetMouseCursor(Cursor cursor);
		bool IsKeyPressed(params Key[] keys);

		double ScrollViewerHorizontalOffset { get; set; }
		double ScrollViewerVerticalOffset { get; set; }
		double ScrollViewerViewportWidth { get; }
		double ScrollViewerViewportHeight { get; }
		double ScrollViewerExtentWidth { get; }
		double ScrollViewerExtentHeight { get; }
	}
}
