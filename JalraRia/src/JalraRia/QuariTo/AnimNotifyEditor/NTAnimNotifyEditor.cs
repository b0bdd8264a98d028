/*
 * Builds and runs one notify editor: CreateEditor opens a native host window, wraps its viewport
 * client in a previewer, makes the context, hosts the WPF control in the window's panel and
 * registers a native callback handler, all under the id GetHashCode returns. CreateEditor has to
 * run before SetInitialSelection, RefreshAfterDataChangedExternally and DestroyEditor, because
 * they read the wrapper and context it sets. Outside data changes are applied at once or held in
 * m_bPendingExternalUpdate until the window is next activated. Deactivation flushes NTUtils'
 * pending expensive update.
 */
using System;
using System.Collections.Generic;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;

using msclr;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal partial class NTAnimNotifyEditor : IDisposable
    {
        /// <summary>
        /// Win32 message the dialog manager sends to ask which input a window wants;
        /// MessageHookFunction answers it with the three DLGC flags below.
        /// </summary>
        private const int WM_GETDLGCODE = 0x0087;
        private const int DLGC_WANTARROWS = 0x0001;
        private const int DLGC_HASSETSEL = 0x0008;
        private const int DLGC_WANTCHARS = 0x0080;

        private NTHostPanelWrapper m_mainControlHostWrapper;
        /// <summary>
        /// Made in CreateEditor and freed in FinalizeEditor, which nulls it so that a later call
        /// does nothing.
        /// </summary>
        unsafe private AnimNotifyEditorCallbackHandler* m_externalCallbackHandler;
        /// <summary>
        /// Starts true, so an outside change that comes before the first activation notice
        /// refreshes at once instead of waiting.
        /// </summary>
        private bool m_bHostWindowActive;
        private bool m_bPendingExternalUpdate;
        private NTAnimPreviewer m_previewer;
        private NTAnimNotifyEditorContext m_editorContext;

        unsafe public NTAnimNotifyEditor()
        {
            m_bHostWindowActive = true;
            m_externalCallbackHandler = null;
            m_bPendingExternalUpdate = false;
        }

        /// <summary>
        /// Opens the editor in a new native host window: the preview viewport, the context, the WPF
        /// control in the window's panel, and the handler of outside changes, all under the editor's
        /// id.
        /// </summary>
        unsafe public void CreateEditor()
        {
            // The id lets native callbacks find this object again, because the factory's
            // FindInstance compares it with GetHashCode.
            int editorId = GetHashCode();
            WxNTAnimNotifyHostWindow* hostWindow = Module1.WxNTAnimNotifyHostWindow_Create( editorId );
            NTAnimPreviewViewportClient* previewViewportClient = hostWindow->PreviewViewportClient;

            m_previewer = new NTAnimPreviewer( previewViewportClient );
            m_editorContext = new NTAnimNotifyEditorContext();
            AnimNotifyEditorControl control = new AnimNotifyEditorControl( m_editorContext, m_previewer, ( IntPtr )previewViewportClient->Window );
            m_mainControlHostWrapper = new NTHostPanelWrapper( control, hostWindow->HostPanel, editorId );
            m_mainControlHostWrapper.AddHook( MessageHookFunction );
            m_externalCallbackHandler = Module1.AnimNotifyEditorCallbackHandler_Create( editorId );
        }

        /// <summary>
        /// Selects, top down, the wrappers whose native pointers equal the ones given. The sequence
        /// is searched only in the set just selected, and the notify only in that sequence. Reading
        /// AnimSets here builds the context's set list on first use. A null sequence or notify
        /// leaves that level as it was.
        /// </summary>
        unsafe public void SetInitialSelection( UAnimSet* nativeAnimSet, UAnimSequence* nativeAnimSequence, UAnimNotify* nativeNotify )
        {
            AnimNotifyEditorControl control = ( AnimNotifyEditorControl )m_mainControlHostWrapper.GetControl();

            foreach ( IAnimSet animSet in m_editorContext.AnimSets )
            {
                if ( ( ( NTAnimSet )animSet ).GetActualAnimSet() == nativeAnimSet )
                {
                    control.SelectedAnimSet = animSet;
                    break;
                }
            }

            if ( nativeAnimSequence != null )
            {
                foreach ( IAnimSequence animSequence in control.SelectedAnimSet.AnimSequences )
                {
                    if ( ( ( NTAnimSequence )animSequence ).GetActualAnimSequence() == nativeAnimSequence )
                    {
                        control.SelectedAnimSequence = animSequence;
                        break;
                    }
                }
            }

            if ( nativeNotify != null )
            {
                foreach ( IAnimNotify notify in control.SelectedAnimSequence.AnimNotifies )
                {
                    if ( ( ( NTAnimNotify )notify ).GetActualNotify() == nativeNotify )
                    {
                        List<IAnimNotify> notifiesToSelect = new List<IAnimNotify>();
                        notifiesToSelect.Add( notify );
                        control.SelectNotifies( notifiesToSelect );
                        break;
                    }
                }
            }
        }

        public void OnHostWindowActivated()
        {
            NTHostPanelWrapper hostWrapper = m_mainControlHostWrapper;
            if ( hostWrapper != null )
            {
                m_bHostWindowActive = true;

                if ( hostWrapper.GetControl() != null )
                {
                    hostWrapper.GetControl().Focus();
                }
                // The flag is cleared even when the refresh skipped its work because this process
                // was changing game data at that moment.
                if ( m_bPendingExternalUpdate )
                {
                    RefreshAfterDataChangedExternally();
                    m_bPendingExternalUpdate = false;
                }
            }
        }

        /// <summary>
        /// Expensive updates queued by NTUtils.NotifyGameDataChanged while the window was in use go
        /// out once here, as the user leaves it.
        /// </summary>
        public void OnHostWindowDeactivated()
        {
            m_bHostWindowActive = false;

            NTUtils.PerformExpensiveUpdate();
        }

        /// <summary>
        /// Changes this process makes itself are ignored. Others refresh the editor at once while its
        /// host window is active, and are deferred until the window is next activated otherwise.
        /// </summary>
        public void OnDataChangedExternally()
        {
            // True while NTUtils sends this process's own change notice, so the echo of an edit
            // made in this editor does not rebuild it.
            if ( !NTUtils.IsChangingGameData() )
            {
                if ( m_bHostWindowActive )
                {
                    RefreshAfterDataChangedExternally();
                }
                else
                {
                    m_bPendingExternalUpdate = true;
                }
            }
        }

        public void OnPreviewViewportKeyPressed( FName key )
        {
            m_previewer.OnPreviewViewportKeyPressed( key );
        }

        /// <summary>
        /// Clears the context's cached lists so they are rebuilt from the native objects on the
        /// next read, then has the control read them again. The game-data test is repeated because
        /// the deferred path through OnHostWindowActivated reaches here without passing
        /// OnDataChangedExternally's test.
        /// </summary>
        private void RefreshAfterDataChangedExternally()
        {
            AnimNotifyEditorControl control = ( AnimNotifyEditorControl )m_mainControlHostWrapper.GetControl();

            if ( control != null )
            {
                if ( !NTUtils.IsChangingGameData() )
                {
                    m_editorContext.Refresh();
                    control.OnDataChangedExternally();
                }
            }
        }

        /// <summary>
        /// Static, and shared by every editor's child window. Only WM_GETDLGCODE is claimed, so
        /// arrow keys and typed characters reach the WPF control. For any other message it returns
        /// zero with outHandled false, and the source handles the message as usual.
        /// </summary>
        private static IntPtr MessageHookFunction( IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool outHandled )
        {
            IntPtr ret = IntPtr.Zero;
            outHandled = false;

            switch ( msg )
            {
                case WM_GETDLGCODE:
                    outHandled = true;
                    // 0x0001 | 0x0008 | 0x0080 gives 0x0089.
                    ret = new IntPtr( DLGC_WANTARROWS | DLGC_HASSETSEL | DLGC_WANTCHARS );
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Takes the control out of the host window (the control keeps the camera and disposes the
        /// previewer), then lets go of the context and of the native callback handler.
        /// </summary>
        private void DestroyEditor()
        {
            // The wrapper goes first, which disposes the control while the context it was built on
            // is still alive.
            m_mainControlHostWrapper.Dispose();
            m_editorContext.Dispose();
            FinalizeEditor();
        }

        unsafe private void FinalizeEditor()
        {
            if ( m_externalCallbackHandler != null )
            {
                Module1.AnimNotifyEditorCallbackHandler_Destroy( m_externalCallbackHandler );
                m_externalCallbackHandler = null;
            }
        }

        /// <summary>
        /// With disposing false, only the native handler is released, since FinalizeEditor touches
        /// no managed member but that pointer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            if ( disposing )
            {
                DestroyEditor();
            }
            else
            {
                FinalizeEditor();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}
