/*
 * Hosts the graph editor's WPF view inside the panel of a native host window and ties it to one
 * graph and an id. EditorFactory constructs the editor, calls CreateControl from
 * CreateAndShowHostWindow, and only afterwards sets HostWindow. ShowInPropertyWindow dereferences
 * that pointer, so selection changes must not reach it before HostWindow is set. Selection changes
 * flow from the graph view model to the host's property window. Object changes from the host flow
 * through OnDataChangedExternally into the Graph. Node types are read from the native graph on
 * first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Interop;
using System.Windows.Controls;
using JalraRia.SybeRel.GraphEditor;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.View;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.QuariTo.GraphEditor
{
	partial class Editor : IEditor, IDisposable
	{
		/// <summary>
		/// Built on the first NodeTypes get and reused afterwards.
		/// </summary>
		List<INodeType> m_nodeTypes;
		IGraph m_graphToView;
		/// <summary>
		/// Assigned by EditorFactory; passed to the native callback handler and matched by
		/// FindInstance.
		/// </summary>
		int m_id;
		MainControl m_control;
		/// <summary>
		/// Stays null until the factory assigns it after CreateControl returns.
		/// </summary>
		unsafe WxNTGraphEditorHostWindow* m_hostWindow = null;
		bool m_bHostWindowActive;
		HwndSource m_hwndSource;
		/// <summary>
		/// Allocated in CreateControl with this editor's id.
		/// </summary>
		unsafe NTGraphEditorCallbackHandler* m_externalCallbackHandler = null;

		public unsafe Editor( IGraph graphToView, int id )
		{
			m_graphToView = graphToView;
			m_id = id;
		}

		/// <summary>
		/// Disposes both the control and the graph.
		/// </summary>
		void Dispose_Managed()
		{
			m_control.Dispose();
			(m_graphToView as IDisposable)?.Dispose();
		}

		/// <summary>
		/// Disposes only the graph.
		/// </summary>
		void Dispose_Native()
		{
			(m_graphToView as IDisposable)?.Dispose();
		}

		/// <summary>
		/// The node types the host's graph takes, in its order; a type's id is its index there.
		/// </summary>
		public virtual unsafe IEnumerable<INodeType> NodeTypes
		{
			get
			{
				if( m_nodeTypes == null )
				{
					m_nodeTypes = new List<INodeType>();
					// m_graphToView must be a Graph, because this cast throws otherwise.
					INTGraphEditor_Graph_Interface *actualGraphInterface = ( (Graph) m_graphToView ).ActualGraphInterface;
					// The native count is read again on each loop pass.
					for( int i = 0; i < Module1.GraphGetNodeClassCount( actualGraphInterface ); ++i )
					{
						// Each NodeType's id is its loop index i; Graph.AddNode passes that id
						// back to GraphGetNodeClass to get the class.
						m_nodeTypes.Add( new NodeType( i, Module1.GetObjectName( (UObject *) Module1.GraphGetNodeClass( actualGraphInterface, i ) ) ) );
					}
				}

				return m_nodeTypes;
			}
		}

		/// <summary>
		/// Shows the screen in the host window's panel: the view and view models that the bootstrap
		/// resolved, viewing this editor's graph. The selection goes to the property window, keys
		/// reach the view, and the host's property changes reach the graph.
		/// </summary>
		public unsafe void CreateControl( WxNTGraphEditorHostWindow *hostWindow, IBootstrap bootstrap )
		{
			m_control = bootstrap.View;
			// The graph is handed to the editor view model before the DataContext is set, so the
			// view binds to a model that already holds the graph.
			GraphViewModel graphViewModel = (GraphViewModel) ( (EditorViewModel) bootstrap.ViewModel.EditorViewModel ).SetGraph( m_graphToView );
			graphViewModel.SelectionChanged += OnSelectionChanged;
			m_control.DataContext = bootstrap.ViewModel;

			HwndSourceParameters parameters = new HwndSourceParameters( "GraphEditor" );
			// The child window is parented to the host panel's native handle.
			parameters.ParentWindow = (IntPtr) Module1.WxNTHostPanel_GetHandle( hostWindow->HostPanel );
			parameters.WindowStyle = 0x40000000 | 0x10000000;	// WS_CHILD | WS_VISIBLE
			m_hwndSource = new HwndSource( parameters );
			m_hwndSource.RootVisual = m_control;
			m_hwndSource.AddHook( MessageHookFunction );

			// Raw allocation followed by construction in place, tagged with this editor's id.
			m_externalCallbackHandler = (NTGraphEditorCallbackHandler *) Module1.@new( (uint) sizeof( NTGraphEditorCallbackHandler ) );
			Module1.ConstructGraphEditorCallbackHandler( m_externalCallbackHandler, m_id );
		}

		/// <summary>
		/// The host window's property window shows the native objects of the selected nodes and
		/// links.
		/// </summary>
		unsafe void ShowInPropertyWindow( IEnumerable<IInteractableObject> selection )
		{
			ObjectSelection objects = new ObjectSelection();
			// Flattens each selected item into the graph objects it stands for.
			foreach( IGraphObject graphObject in selection.SelectMany( x => x.GraphObjectModels ) )
			{
				// Any graph object that is not a Node is treated as a Link; objects with no native
				// object are skipped.
				UObject *actualObject = ( graphObject is Node ) ? ( (Node) graphObject ).ActualNodeObject : ( (Link) graphObject ).ActualLinkObject;
				if( actualObject != null )
				{
					Module1.ObjectSelectionAdd( &objects, actualObject );
				}
			}

			// Passes the gathered set to the host's property window, even when it is empty.
			Module1.SetPropertyWindowObjectArray( m_hostWindow->PropertyWindow, &objects );
		}

		public virtual IGraphObjectSerializer CreateGraphObjectSerializer()
		{
			return new GraphObjectSerializer();
		}

		public unsafe WxNTGraphEditorHostWindow* HostWindow
		{
			get { return m_hostWindow; }
			set { m_hostWindow = value; }
		}

		public int Id
		{
			get { return m_id; }
		}

		/// <summary>
		/// Same sequence as in the camera editor: WPF size and layout first, then the child
		/// window's position.
		/// </summary>
		public unsafe void OnHostPanelResized( int newX, int newY, int newWidth, int newHeight )
		{
			if( m_control != null )
			{
				// change relative to parent window
				m_control.Width = newWidth;
				m_control.Height = newHeight;
				m_control.UpdateLayout();

				// m_hwndSource is set in CreateControl together with m_control.
				IntPtr windowHandle = m_hwndSource.Handle;

				// change globally
				WindowsFunctions.SetWindowPos( ( void * ) windowHandle, IntPtr.Zero, newX, newY, newWidth, newHeight, WindowsFunctions.SWP_NOZORDER );
			}
		}

		/// <summary>
		/// Only restores focus; this editor keeps no deferred update to apply.
		/// </summary>
		public void OnHostWindowActivated()
		{
			m_bHostWindowActive = true;
			if( m_control != null )
			{
				m_control.Focus();
			}
		}

		public void OnHostWindowDeactivated()
		{
			m_bHostWindowActive = false;
			NTUtils.PerformExpensiveUpdate();	// force expensive maps to undergo update since focus is lost
		}

		/// <summary>
		/// The Graph notifies each link whose native object is the modified object.
		/// </summary>
		public unsafe void OnDataChangedExternally( UObject *modifiedObject )
		{
			((Graph) m_graphToView).OnObjectChangedExternally( modifiedObject );
		}

		void OnSelectionChanged( IEnumerable<IInteractableObject> selection )
		{
			this.ShowInPropertyWindow( selection );
		}

		/// <summary>
		/// Claims WM_GETDLGCODE so the view receives all keys and characters; other messages pass
		/// through with zero.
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
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// The disposing path disposes the control and the graph; the other path disposes only
			// the graph.
			if (disposing)
			{
				m_control.Dispose();
				(m_graphToView as IDisposable)?.Dispose();
			}
			else
			{
				Dispose_Native();
			}

		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
