using System.Linq;
using System.Windows;
using System.Windows.Input;
using JalraRia.SybeRel.GraphEditor.View;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Provides view model access to the graph layout's mouse events and states.
	/// </summary>
	public class InputProvider : IInputProvider
	{
		/// <summary>
		/// Construct an input provider for the input control.
		/// </summary>
		/// <param name="view">The main control hosting the graph layout.</param>
		public InputProvider( MainControl view )
		{
			View = view;
		}

		/// <summary>
		/// Accessor of the underlying view.
		/// </summary>
		public MainControl View
		{
			get;
			private set;
		}

		/// <summary>
		/// Accessor of the underlying graph view.
		/// </summary>
		private EditorGraphLayout GraphView
		{
			get
			{
				return View.InnerGraphLayout;
			}
		}

		/// <summary>
		/// Get the position of the mouse in space in the underlying graph canvas.
		/// </summary>
		public Point GetMousePosition()
		{
			// Mouse.GetPosition is relative to the layout's visible origin, so TopLeft is added to
			// reach canvas space; e.g. a position of (10, 5) with TopLeft (-200, 40) gives (-190,
			// 45).
			Point position = Mouse.GetPosition( View.InnerGraphLayout );
			return new Point( position.X + View.InnerGraphLayout.TopLeft.X, position.Y + View.InnerGraphLayout.TopLeft.Y );
		}

		/// <summary>
		/// Get the global position of the mouse relative to the graph, not the offset in the scroll area, in case we need stable/consistent placement.
		/// </summary>
		public Point GetGlobalMousePosition()
		{
			Point mousePosition = GetMousePosition();
			// Subtracting the scroll offsets undoes scrolling; e.g. canvas point (300, 120) with
			// offsets (100, 20) gives (200, 100).
			mousePosition = new Point( mousePosition.X - View.ScrollViewer.HorizontalOffset, mousePosition.Y - View.ScrollViewer.VerticalOffset );
			return mousePosition;
		}

		/// <summary>
		/// Test if this view's left button is currently down.
		/// </summary>
		public bool IsLeftButtonPressed()
		{
			return Mouse.LeftButton == MouseButtonState.Pressed;
		}

		/// <summary>
		/// Test if this view's right button is currently down.
		/// </summary>
		public bool IsRightButtonPressed()
		{
			return Mouse.RightButton == MouseButtonState.Pressed;
		}

		/// <summary>
		/// Test if this view's middle button is currently down.
		/// </summary>
		public bool IsMiddleButtonPressed()
		{
			return Mouse.MiddleButton == MouseButtonState.Pressed;
		}

		/// <summary>
		/// Capture the mouse.
		/// </summary>
		public void CaptureMouse()
		{
			// early out if our graph control is already in a capture state
			// mouse capture is inherited by child controls and does not need to be captured
			if ( GraphView.IsMouseCaptureWithin )
			{
				// IsMouseCaptureWithin is also true when a child element holds capture, so this
				// avoids stealing capture from that child.
				return;
			}

			GraphView.CaptureMouse();
		}

		/// <summary>
		/// Release mouse capture if this view is capturing it.
		/// </summary>
		public void ReleaseMouseCapture()
		{
			if ( GraphView.IsMouseCaptured )
			{
				GraphView.ReleaseMouseCapture();
			}
		}

		/// <summary>
		/// Test if this view is capturing the mouse.
		/// </summary>
		public bool IsMouseCaptured()
		{
			return GraphView.IsMouseCaptured;
		}

		/// <summary>
		/// Capture the mouse.
		/// </summary>
		public void CaptureMouse( IInputElement inputElement )
		{
			// Checks capture on the graph view, not on inputElement, so an element cannot take
			// capture while the graph view holds it.
			if ( inputElement != null && !IsMouseCaptured() )
			{
				inputElement.CaptureMouse();
			}
		}

		/// <summary>
		/// Release mouse capture if this view is capturing it.
		/// </summary>
		public void ReleaseMouseCapture( IInputElement inputElement )
		{
			if ( IsMouseCaptured( inputElement ) )
			{
				inputElement.ReleaseMouseCapture();
			}
		}

		/// <summary>
		/// Test if this view is capturing the mouse.
		/// </summary>
		public bool IsMouseCaptured( IInputElement inputElement )
		{
			if ( inputElement != null && inputElement.IsMouseCaptured )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Get the current cursor for the mouse.
		/// </summary>
		public Cursor GetMouseCursor()
		{
			return View.Cursor;
		}

		/// <summary>
		/// Set the current cursor for the mouse.
		/// </summary>
		public void SetMouseCursor( Cursor cursor )
		{
			View.Cursor = cursor;
		}

		/// <summary>
		/// Test whether any of the provided keys is currently down.
		/// </summary>
		public bool IsKeyPressed( params Key[] keys )
		{
			// True if any one key is down; with no keys passed it returns false.
			return keys.Any( x => Keyboard.IsKeyDown( x ) );
		}

		/// <summary>
		/// Forwarding accessors for the scroll viewer offsets.
		/// </summary>
		public double ScrollViewerHorizontalOffset
		{
			get
			{
				return View.ScrollViewer.HorizontalOffset;
			}
			set
			{
				// ScrollToHorizontalOffset queues the scroll, so reading the getter right after
				// setting may still return the old offset.
				View.ScrollViewer.ScrollToHorizontalOffset( value );
			}
		}
		public double ScrollViewerVerticalOffset
		{
			get
			{
				return View.ScrollViewer.VerticalOffset;
			}
			set
			{
				View.ScrollViewer.ScrollToVerticalOffset( value );
			}
		}
		public double ScrollViewerViewportWidth
		{
			get
			{
				return View.ScrollViewer.ViewportWidth;
			}
		}
		public double ScrollViewerViewportHeight
		{
			get
			{
				return View.ScrollViewer.ViewportHeight;
			}
		}
		public double ScrollViewerExtentWidth
		{
			get
			{
				return View.ScrollViewer.ExtentWidth;
			}
		}
		public double ScrollViewerExtentHeight
		{
			get
			{
				return View.ScrollViewer.ExtentHeight;
			}
		}
	}
}
