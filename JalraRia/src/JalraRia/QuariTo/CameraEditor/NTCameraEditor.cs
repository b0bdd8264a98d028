/*
 * Hosts a WPF camera editor control as a child window of a native host panel and passes the host's
 * notifications (activation, resizing, selection and data changes) on to it. CreateControl must
 * run first: until then the control is null and every notification does nothing. A data change
 * either refreshes the control at once, by giving it a new camera proxy built from the current
 * editor mode, or sets a pending flag that the next host activation acts on. CreateControl also
 * allocates a native callback handler, which Dispose_Native releases.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Markup;

namespace JalraRia.QuariTo.CameraEditor
{
	internal partial class NTCameraEditor : IDisposable
	{
		/// <summary>
		/// Null until CreateControl; every On... method checks it before doing anything.
		/// </summary>
		JalraRia.SybeRel.CameraEditor.CameraEditorControl m_control;
		HwndSource m_hwndSource;

		/// <summary>
		/// Set true at construction and by OnHostWindowActivated, and false by
		/// OnHostWindowDeactivated.
		/// </summary>
		bool m_bHostWindowActive;
		/// <summary>
		/// Owned by this object: allocated in CreateControl and freed in Dispose_Native, which
		/// nulls it so a second disposal skips the free.
		/// </summary>
		unsafe CameraEditorCallbackHandler* m_externalCallbackHandler = null;
		/// <summary>
		/// Set by OnDataChangedExternally(false) and cleared by the next OnHostWindowActivated.
		/// </summary>
		bool m_bPendingExternalUpdate = false;

		public unsafe NTCameraEditor()
		{
			m_bHostWindowActive = true;
		}

		/// <summary>
		/// Shows the control in a child window of the host panel, and has the host send the
		/// editor's change events.
		/// </summary>
		public unsafe void CreateControl( HWND__* hostPanelWindow )
		{
			m_control = new JalraRia.SybeRel.CameraEditor.CameraEditorControl();

			// The HwndSource makes a child window under the host panel and shows the control
			// inside it.
			HwndSourceParameters parameters = new HwndSourceParameters( "CameraEditor" );
			parameters.ParentWindow = ( IntPtr ) hostPanelWindow;
			parameters.WindowStyle = 0x50000000;	// WS_CHILD | WS_VISIBLE
			m_hwndSource = new HwndSource( parameters );
			// The hook claims keyboard input so that keys reach the control rather than the host's
			// dialog handling.
			m_hwndSource.AddHook( MessageHookFunction );
			m_hwndSource.RootVisual = m_control;

			// Raw memory is allocated first and the handler is then constructed in it;
			// Dispose_Native undoes these two steps in reverse order.
			m_externalCallbackHandler = ( CameraEditorCallbackHandler* ) Module1.@new( ( uint ) sizeof( CameraEditorCallbackHandler ) );
			Module1.ConstructCameraEditorCallbackHandler( m_externalCallbackHandler );

			// Gives the control its first camera proxy straight away, so it never shows an empty
			// camera.
			this.OnCameraSelectionChangedExternally();
		}

		unsafe void Dispose_Native()
		{
			if( m_externalCallbackHandler != null )
			{
				Module1.DestructCameraEditorCallbackHandler( m_externalCallbackHandler );
				Module1.delete( m_externalCallbackHandler );
				m_externalCallbackHandler = null;
			}
		}

		void Dispose_Managed()
		{
			if( m_control != null )
			{
				(m_control as IDisposable)?.Dispose();
			}
		}

		/// <summary>
		/// Returns 0 before CreateControl; otherwise returns the child window's handle through
		/// ToInt32.
		/// </summary>
		public int GetWindowHandle()
		{
			if( m_hwndSource == null )
			{
				return 0;
			}

			return ( ( IntPtr ) m_hwndSource.Handle ).ToInt32();
		}

		public void OnHostWindowActivated()
		{
			m_bHostWindowActive = true;
			if( m_control != null )
			{
				m_control.Focus();
			}

			// A deferred update is applied here, unless game data is being changed. The flag is
			// cleared in both cases, so a skipped refresh is dropped and not retried.
			if( m_bPendingExternalUpdate )
			{
				if( ( m_control != null ) && !NTUtils.IsChangingGameData() )
				{
					this.OnCameraSelectionChangedExternally();
				}

				m_bPendingExternalUpdate = false;
			}
		}

		public void OnHostWindowDeactivated()
		{
			m_bHostWindowActive = false;
			NTUtils.PerformExpensiveUpdate();	// force expensive maps to undergo update since focus is lost
		}

		/// <summary>
		/// The WPF size is set and laid out first; the child window is then moved in the parent's
		/// coordinates. SWP_NOZORDER keeps its z-order.
		/// </summary>
		public unsafe void OnHostPanelResized(int newX, int newY, int newWidth, int newHeight)
		{
			if( m_control != null )
			{
				// change relative to parent window
				m_control.Width = newWidth;
				m_control.Height = newHeight;
				m_control.UpdateLayout();

				// m_hwndSource is set together with m_control in CreateControl, so it is non-null
				// here.
				IntPtr windowHandle = m_hwndSource.Handle;

				// change globally
				WindowsFunctions.SetWindowPos( ( void * ) windowHandle, IntPtr.Zero, newX, newY, newWidth, newHeight, WindowsFunctions.SWP_NOZORDER );
			}
		}

		/// <summary>
		/// Each call builds a new proxy from the current editor mode's camera and replaces the
		/// control's proxy with it.
		/// </summary>
		public unsafe void OnCameraSelectionChangedExternally()
		{
			if( m_control != null )
			{
				JalraRia.SybeRel.CameraEditor.ICamMappableProxy proxy = new NTCamMappableProxy( StaticValues.GetCameraMode( StaticValues.GEditorModeTools() ) );
				m_control.CameraProxy = proxy;
			}
		}

		public void OnControlPointsChangedExternally()
		{
			if( m_control != null )
			{
				m_control.OnControlPointsChangedExternally();
			}
		}

		public void OnControlPointSelectionChangedExternally()
		{
			if( m_control != null )
			{
				m_control.OnControlPointSelectionChangedExternally();
			}
		}

		public void OnScrubProgressChangedExternally()
		{
			if( m_control != null )
			{
				m_control.OnScrubProgressChangedExternally();
			}
		}

		/// <summary>
		/// With true, refreshes now unless game data is being changed, in which case nothing is
		/// recorded. With false, only marks the update as pending for the next activation.
		/// </summary>
		public void OnDataChangedExternally( bool updateImmediately )
		{
			if( updateImmediately )
			{
				if( ( m_control != null ) && !NTUtils.IsChangingGameData() )
				{
					this.OnCameraSelectionChangedExternally();
				}
			}
			else
			{
				m_bPendingExternalUpdate = true;
			}
		}

		/// <summary>
		/// Builds a new proxy on every get, in the same way as OnCameraSelectionChangedExternally.
		/// </summary>
		unsafe JalraRia.SybeRel.CameraEditor.ICamMappableProxy CameraProxy
		{
			get
			{
				return new NTCamMappableProxy( StaticValues.GetCameraMode( StaticValues.GEditorModeTools() ) );
			}
		}

		void RefreshAfterDataChangedExternally()
		{
			if( ( m_control != null ) && !NTUtils.IsChangingGameData() )
			{
				this.OnCameraSelectionChangedExternally();
			}
		}

		/// <summary>
		/// Answers only WM_GETDLGCODE, asking for all keys and characters. Every other message is
		/// left unhandled and returns zero.
		/// </summary>
		static IntPtr MessageHookFunction( IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool outHandled )
		{
			IntPtr returnValue = IntPtr.Zero;

			outHandled = false;
			switch( msg )
			{
				case 0x0087:	// WM_GETDLGCODE
				{
					outHandled = true;
					returnValue = ( IntPtr ) ( 0x0004 | 0x0080 );	// DLGC_WANTALLKEYS | DLGC_WANTCHARS
					break;
				}
			}

			return returnValue;
		}

		#region IDisposable
		/// <summary>
		/// The disposing path also disposes the control; both paths free the native callback
		/// handler.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// The control is disposed on the managed path only; Dispose_Native runs on both paths.
			if (disposing)
			{
				(m_control as IDisposable)?.Dispose();
			}
			Dispose_Native();

		}

		public void Dispose()
		{
			this.Dispose(true);
			// SuppressFinalize is called after disposing, so the disposing(false) path is not run
			// again for this object.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
