/*
 * Manages one camera editor through static state. CreateInstance allocates and constructs a native
 * host window and hands that window's panel handle to the editor so it can build its control
 * there. DestroyInstance disposes the editor and clears both static fields, which lets a later
 * CreateInstance start again. The external-change methods forward to the editor only while one
 * exists.
 */
using System.Windows.Interop;

namespace JalraRia.QuariTo.CameraEditor
{
    /// <summary>
    /// Holds at most one camera editor. Every external notification is dropped while no instance
    /// exists.
    /// </summary>
    internal class NTCameraEditorFactory
    {
        private static NTCameraEditor m_instance;
        private static unsafe WxNTCameraEditorHostWindow* m_hostWindow;

        /// <summary>
        /// A second request while the editor exists makes no other.
        /// </summary>
        public static unsafe void CreateInstance()
        {
            if ( m_instance == null )
            {
                m_instance = new NTCameraEditor();
                // The instance is stored before the window is built, so Instance already returns
                // the editor while its control is being created.
                m_hostWindow = CreateAndShowHostWindow( m_instance );
            }
        }

        /// <summary>
        /// The host owns its window and destroys it itself; only the editor is disposed here.
        /// </summary>
        public static unsafe void DestroyInstance()
        {
            if ( m_instance != null )
            {
                m_instance.Dispose();
                m_instance = null;
                m_hostWindow = null;
            }
        }

        static unsafe WxNTCameraEditorHostWindow* CreateAndShowHostWindow( NTCameraEditor editor )
        {
            // Raw memory sized for the window comes from the native allocator and is constructed
            // in place by the next call. The panel is read only after that construction.
            WxNTCameraEditorHostWindow* hostWindow = ( WxNTCameraEditorHostWindow* ) Module1.@new( ( uint ) sizeof( WxNTCameraEditorHostWindow ) );
            Module1.WxNTCameraEditorHostWindow_Construct( hostWindow );
            editor.CreateControl( Module1.WxNTHostPanel_GetHandle( hostWindow->HostPanel ) );
            return hostWindow;
        }

        public static void OnCameraSelectionChangedExternally()
        {
            if ( m_instance != null )
            {
                m_instance.OnCameraSelectionChangedExternally();
            }
        }

        public static void OnControlPointsChangedExternally()
        {
            if ( m_instance != null )
            {
                m_instance.OnControlPointsChangedExternally();
            }
        }

        public static void OnControlPointSelectionChangedExternally()
        {
            if ( m_instance != null )
            {
                m_instance.OnControlPointSelectionChangedExternally();
            }
        }

        public static void OnScrubProgressChangedExternally()
        {
            if ( m_instance != null )
            {
                m_instance.OnScrubProgressChangedExternally();
            }
        }

        public static NTCameraEditor Instance
        {
            get
            {
                // Null before the first CreateInstance and after DestroyInstance.
                return m_instance;
            }
        }
    }
}
