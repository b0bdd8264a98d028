/*
 * A static registry that creates, finds and destroys graph editors by integer id. CreateInstance
 * gives each editor the next id, registers it with the shared composition root, and then builds
 * and shows a native host window whose panel holds the editor's screen. The host window pointer is
 * assigned to the editor only after CreateControl has run inside CreateAndShowHostWindow.
 * DestroyInstance disposes an editor and removes it from the list; an unknown id does nothing.
 */
using System.Collections.Generic;
using JalraRia.SybeRel.GraphEditor.Model;
using JalraRia.SybeRel.GraphEditor.ViewModel;

namespace JalraRia.QuariTo.GraphEditor
{
	partial class EditorFactory
	{
		/// <summary>
		/// A single composition root serves all editors and resolves a bootstrap for each one.
		/// </summary>
		static CompositionRoot m_compositionRoot = new CompositionRoot();
		static List<Editor> m_instances;
		static List<Editor> Instances
		{
			get
			{
				if( m_instances == null )
				{
					m_instances = new List<Editor>();
				}

				return m_instances;
			}
		}

		/// <summary>
		/// Ids are pre-incremented, so the first editor gets 1. An id is never reused after its
		/// editor is destroyed.
		/// </summary>
		static int m_pendingId = 0;
		public static unsafe Editor CreateInstance( Graph graph )
		{
			++m_pendingId;
			Editor newEditor = new Editor( graph, m_pendingId );

			if( m_instances == null )
			{
				m_instances = new List<Editor>();
			}

			m_instances.Add( newEditor );

			// Registration comes before CreateAndShowHostWindow, which resolves a bootstrap from
			// the same root.
			m_compositionRoot.RegisterEditor( newEditor );
			newEditor.HostWindow = CreateAndShowHostWindow( newEditor );
			return newEditor;
		}

		/// <summary>
		/// A linear search through the list; returns null when no editor has that id.
		/// </summary>
		public static Editor FindInstance( int editorId )
		{
			if( m_instances == null )
			{
				m_instances = new List<Editor>();
			}

			foreach( Editor editor in m_instances )
			{
				if( editor.Id == editorId )
				{
					return editor;
				}
			}

			return null;
		}

		/// <summary>
		/// The host frame for the editor, with the editor's screen in its panel, shown.
		/// </summary>
		static unsafe WxNTGraphEditorHostWindow* CreateAndShowHostWindow( Editor editor )
		{
			// Raw allocation followed by construction in place with the editor's id.
			WxNTGraphEditorHostWindow* hostWindow = (WxNTGraphEditorHostWindow*) Module1.@new( (uint) sizeof( WxNTGraphEditorHostWindow ) );
			Module1.WxNTGraphEditorHostWindow_Construct( hostWindow, editor.Id );
			editor.CreateControl( hostWindow, m_compositionRoot.ResolveBootstrap() );
			Module1.ShowWindow( (HWND__*) hostWindow, 1 );	// SW_SHOWNORMAL
			return hostWindow;
		}

		public static void DestroyInstance( int editorId )
		{
			// Disposing happens before removal, so the editor is still in the list while it tears
			// down.
			Editor found = FindInstance( editorId );
			if( found != null )
			{
				found.Dispose();

				if( m_instances == null )
				{
					m_instances = new List<Editor>();
				}

				m_instances.Remove( found );
			}
		}
	}
}
