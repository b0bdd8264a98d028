/*
 * Puts a WPF UserControl inside a native panel. An HwndSource child window of the panel's handle
 * carries the control, and a native resize callback keeps both matched to the panel's area. Native
 * code holds only a function pointer to that callback, so a GCHandle keeps its delegate alive
 * until disposal. Dispose closes the child window, disposes the control if it is disposable and
 * frees the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Interop;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal class NTHostPanelWrapper : IDisposable
    {
        private const uint SWP_NOZORDER = 0x0004;
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;

        /// <summary>
        /// Keeps the resize delegate reachable while the panel may call it; freed in
        /// DisposeResources.
        /// </summary>
        private GCHandle m_panelResizeCallback;
        private HwndSource m_hWnd;
        private UserControl m_control;
        private unsafe WxNTHostPanel* m_panel;

        [DllImport( "user32.dll" )]
        private static extern bool SetWindowPos( IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags );

        /// <summary>
        /// Hosts the control in a child window of the native panel, which from now on tells the
        /// wrapper its place and size, with the editor's id.
        /// </summary>
        unsafe public NTHostPanelWrapper( UserControl control, WxNTHostPanel* panel, int editorId )
        {
            m_control = control;
            m_panel = panel;

            HwndSourceParameters parameters = new HwndSourceParameters( "NTHostPanel" );
            parameters.ParentWindow = ( IntPtr )Module1.WxNTHostPanel_GetHandle( panel );
            // As a child of the panel, the window moves and clips with it; WS_VISIBLE shows it at
            // once.
            parameters.WindowStyle = WS_CHILD | WS_VISIBLE;
            m_hWnd = new HwndSource( parameters );
            m_hWnd.RootVisual = control;

            ResizeCallbackManaged resizeCallback = new ResizeCallbackManaged( OnPanelResized );
            m_panelResizeCallback = GCHandle.Alloc( resizeCallback );
            // The editor id goes to the panel with the function pointer; OnPanelResized takes an
            // editorId argument but ignores it.
            Module1.WxNTHostPanel_SetResizeCallback( panel, Marshal.GetFunctionPointerForDelegate( resizeCallback ), editorId );
        }

        private void DisposeResources()
        {
            if ( m_hWnd != null ) 
            {
                // The child window closes before the control is disposed.
                m_hWnd.Dispose();
            }
            if ( m_control is IDisposable ) 
            {
                ( ( IDisposable )m_control ).Dispose();
            }
            m_panelResizeCallback.Free();
        }

        public void AddHook( HwndSourceHook hook )
        {
            m_hWnd.AddHook( hook );
        }

        public HwndSource GetHandle()
        {
            return m_hWnd;
        }

        public UserControl GetControl()
        {
            return m_control;
        }

        unsafe public WxNTHostPanel* GetPanel()
        {
            return m_panel;
        }

        unsafe void OnPanelResized( int x, int y, int width, int height, int editorId )
        {
            if ( m_control != null )
            {
                // The control is sized and laid out first, then the child window is moved to x, y
                // at the same size; SWP_NOZORDER keeps its stacking order.
                m_control.Width = width;
                m_control.Height = height;
                m_control.UpdateLayout();

                SetWindowPos( m_hWnd.Handle, IntPtr.Zero, x, y, width, height, SWP_NOZORDER );
            }
        }

        private delegate void ResizeCallbackManaged( int x, int y, int width, int height, int editorId );

        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            if ( disposing ) 
            {
                DisposeResources();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}
