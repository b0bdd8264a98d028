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
                return m_instance;
            }
        }
    }
}
