/*
 * Native editor code calls these static Module1 entry points, which pass each event or query on to
 * managed editor windows, panels and services and return their results. Managed objects are
 * reached through root structs whose _handle field stores a GCHandle as a raw pointer. A root is
 * constructed with an empty handle, given a target by Assign, read by Get or Deref, and freed by
 * Destruct, in that order. Handle_Reset and Handle_Assign swap the window a root holds and dispose
 * the previous one first. Shared state includes the cached WelcomeScreen and NewMapScreen
 * pointers, the editor factories that hold live editors by id or as a single Instance, and the
 * vector and version globals set by the Init methods.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

//=============================================================================
//  FLandscapeEditWindow Exported Functions
//=============================================================================

#region FLandscapeEditWindow Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// Routes an editor callback event to the landscape window. Events other than the five listed
    /// cases fall out of the switch with no effect.
    /// </summary>
    internal static unsafe void LandscapeEditWindow_Send(FLandscapeEditWindow* self, ECallbackEventType Event)
    {
        // If the root holds no window yet, or was reset to null, the event is dropped rather than
        // forwarded.
        if (LandscapeEditWindowRoot_Get(&self->WindowControl) != null)
        {
            // The root visual is read before the switch so both modal cases can toggle the same
            // element. The map, world and property cases don't use it.
            FrameworkElement rootVisual = (FrameworkElement)LandscapeEditWindowRoot_Get(&self->WindowControl).GetRootVisual();
            switch (Event)
            {
                // Map, world and object property changes all share one action: the landscape list
                // is rebuilt.
                case ECallbackEventType.CALLBACK_MapChange:
                case ECallbackEventType.CALLBACK_WorldChange:
                case ECallbackEventType.CALLBACK_ObjectPropertyChanged:
                    LandscapeEditWindowRoot_Get(&self->WindowControl).UpdateLandscapeList();
                    break;
                case ECallbackEventType.CALLBACK_EditorPreModal:
                    // Disabling the root element blocks input to the whole window while a modal
                    // dialog runs. It stays disabled until a matching PostModal event arrives, so
                    // the two events must come in pairs.
                    rootVisual.IsEnabled = false;
                    break;
                case ECallbackEventType.CALLBACK_EditorPostModal:
                    rootVisual.IsEnabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Forwards the name of the newly selected tool set. As with the other Notify methods, nothing
    /// happens when the root holds no window.
    /// </summary>
    internal static unsafe void LandscapeEditWindow_NotifyCurrentToolChanged(FLandscapeEditWindow* self, FString* ToolSetName)
    {
        if (LandscapeEditWindowRoot_Get(&self->WindowControl) != null)
        {
            // The native FString is converted by FStringToString before crossing into managed code.
            LandscapeEditWindowRoot_Get(&self->WindowControl).NotifyCurrentToolChanged(FStringToString(ToolSetName));
        }
    }

    internal static unsafe void LandscapeEditWindow_NotifyMaskEnableChanged(FLandscapeEditWindow* self, uint bEnabled)
    {
        if (LandscapeEditWindowRoot_Get(&self->WindowControl) != null)
        {
            // The native flag is an integer, so any nonzero value counts as enabled: 1 and 2 both
            // give true, and only 0 gives false.
            bool enabled = bEnabled != 0u;
            LandscapeEditWindowRoot_Get(&self->WindowControl).NotifyMaskEnableChanged(enabled);
        }
    }

    /// <summary>
    /// The radius is passed through as given, with no range checking here.
    /// </summary>
    internal static unsafe void LandscapeEditWindow_NotifyBrushSizeChanged(FLandscapeEditWindow* self, float Radius)
    {
        if (LandscapeEditWindowRoot_Get(&self->WindowControl) != null)
        {
            LandscapeEditWindowRoot_Get(&self->WindowControl).NotifyBrushSizeChanged(Radius);
        }
    }

    /// <summary>
    /// Same forward as the brush radius, but for a whole-number component size.
    /// </summary>
    internal static unsafe void LandscapeEditWindow_NotifyBrushComponentSizeChanged(FLandscapeEditWindow* self, int Size)
    {
        if (LandscapeEditWindowRoot_Get(&self->WindowControl) != null)
        {
            LandscapeEditWindowRoot_Get(&self->WindowControl).NotifyBrushComponentSizeChanged(Size);
        }
    }

}

#endregion // FLandscapeEditWindow Exported Function Wrappers

//=============================================================================
//  Managed Handle Helpers
//=============================================================================

#region Managed Handle Helpers

unsafe internal partial class Module1
{

    /// <summary>
    /// Allocates a Normal GCHandle whose target starts as null and stores it in the native root as
    /// a raw pointer. The handle keeps any later target reachable by the collector until Destruct
    /// frees it. Each root must be constructed once before Assign, Get or Deref use it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ConsolidateObjectsPanelRoot* ConsolidateObjectsPanelRoot_Construct(ConsolidateObjectsPanelRoot* root)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        root->_handle = handle.ToPointer();
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void ConsolidateObjectsPanelRoot_Destruct(ConsolidateObjectsPanelRoot* root)
    {
        // Rebuilds the GCHandle from the stored pointer so it can be freed. The target object
        // itself is not disposed here.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        // Clearing _handle marks the root as freed. Get and Assign after this have no live handle
        // to decode, so Destruct must be the last call on a root.
        root->_handle = null;
    }

    /// <summary>
    /// Replaces the handle's target in place. The old panel is only released, never disposed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ConsolidateObjectsPanelRoot* ConsolidateObjectsPanelRoot_Assign(ConsolidateObjectsPanelRoot* root, MConsolidateObjectsPanel panel)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = panel;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MConsolidateObjectsPanel ConsolidateObjectsPanelRoot_Get(ConsolidateObjectsPanelRoot* root)
    {
        // Returns null until Assign has stored a panel.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MConsolidateObjectsPanel)handle.Target;
    }

    /// <summary>
    /// Same body as ConsolidateObjectsPanelRoot_Get: both read the handle's current target without
    /// changing it.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe MConsolidateObjectsPanel ConsolidateObjectsPanelRoot_Deref(ConsolidateObjectsPanelRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MConsolidateObjectsPanel)handle.Target;
    }

    /// <summary>
    /// Same Construct pattern as the consolidate panel root: an empty Normal handle is stored in
    /// _handle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe FileSystemNotificationRoot* FileSystemNotificationRoot_Construct(FileSystemNotificationRoot* root)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        root->_handle = handle.ToPointer();
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FileSystemNotificationRoot_Destruct(FileSystemNotificationRoot* root)
    {
        // Frees the handle for the file-system notification wrapper. The wrapper object is not
        // disposed by this call.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        root->_handle = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe FileSystemNotificationRoot* FileSystemNotificationRoot_Assign(FileSystemNotificationRoot* root, MFileSystemNotificationWrapper wrapper)
    {
        // Stores the wrapper as the handle's target, replacing any earlier target without
        // disposing it.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = wrapper;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MFileSystemNotificationWrapper FileSystemNotificationRoot_Get(FileSystemNotificationRoot* root)
    {
        // Returns null when no wrapper has been assigned.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MFileSystemNotificationWrapper)handle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MFileSystemNotificationWrapper FileSystemNotificationRoot_Deref(FileSystemNotificationRoot* root)
    {
        // Identical to FileSystemNotificationRoot_Get.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MFileSystemNotificationWrapper)handle.Target;
    }

    /// <summary>
    /// Makes the root hold the given window and disposes the window it held before. The GCHandle
    /// itself is kept; only its target changes.
    /// </summary>
    internal static unsafe void LightingToolsWindowHandle_Reset(msclr.LightingToolsWindowHandle* autoHandle, MLightingToolsWindow window)
    {
        // The comparison is by reference, so passing the window already held does nothing and that
        // window is not disposed. For example, Reset(h, w) while h holds w leaves w alive and
        // stored.
        if (!object.ReferenceEquals(LightingToolsWindowRoot_Get(&autoHandle->m_handle), window))
        {
            if (LightingToolsWindowRoot_Get(&autoHandle->m_handle) != null)
            {
                IDisposable disposable = LightingToolsWindowRoot_Get(&autoHandle->m_handle);
                if (disposable != null)
                {
                    // The old window is disposed before the new one is stored, so the two are
                    // never in the root together.
                    disposable.Dispose();
                }
            }
            // A null window is accepted: after the old one is disposed, the root's target becomes
            // null, and later Get calls return null.
            LightingToolsWindowRoot_Assign(&autoHandle->m_handle, window);
        }
    }

    /// <summary>
    /// Same swap-and-dispose logic as LightingToolsWindowHandle_Reset, applied to the landscape
    /// edit window.
    /// </summary>
    internal static unsafe void LandscapeEditWindowHandle_Reset(msclr.LandscapeEditWindowHandle* autoHandle, MLandscapeEditWindow window)
    {
        if (!object.ReferenceEquals(LandscapeEditWindowRoot_Get(&autoHandle->m_handle), window))
        {
            if (LandscapeEditWindowRoot_Get(&autoHandle->m_handle) != null)
            {
                IDisposable disposable = LandscapeEditWindowRoot_Get(&autoHandle->m_handle);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // After this, LandscapeEditWindow_Send and the Notify methods reach the new window. If
            // it is null, they ignore further events.
            LandscapeEditWindowRoot_Assign(&autoHandle->m_handle, window);
        }
    }

    /// <summary>
    /// Behaves like LightingToolsWindowHandle_Reset but returns the same autoHandle pointer, so the
    /// call can be chained like an assignment.
    /// </summary>
    internal static unsafe msclr.LightingToolsWindowHandle* LightingToolsWindowHandle_Assign(msclr.LightingToolsWindowHandle* autoHandle, MLightingToolsWindow window)
    {
        if (!object.ReferenceEquals(LightingToolsWindowRoot_Get(&autoHandle->m_handle), window))
        {
            if (LightingToolsWindowRoot_Get(&autoHandle->m_handle) != null)
            {
                IDisposable disposable = LightingToolsWindowRoot_Get(&autoHandle->m_handle);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            LightingToolsWindowRoot_Assign(&autoHandle->m_handle, window);
        }
        return autoHandle;
    }

    /// <summary>
    /// Frees the lighting tools root's handle without disposing the window it points to. Disposal
    /// happens only through the Reset and Assign helpers.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void LightingToolsWindowRoot_Destruct(LightingToolsWindowRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        root->_handle = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe LightingToolsWindowRoot* LightingToolsWindowRoot_Assign(LightingToolsWindowRoot* root, MLightingToolsWindow window)
    {
        // Plain target replacement. The handle helpers call it after disposing the previous
        // window.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = window;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MLightingToolsWindow LightingToolsWindowRoot_Get(LightingToolsWindowRoot* root)
    {
        // Returns the window or null. The handle helpers rely on this to decide whether there is
        // anything to dispose.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MLightingToolsWindow)handle.Target;
    }

    /// <summary>
    /// Chaining variant of LandscapeEditWindowHandle_Reset, with the same dispose-then-store
    /// behavior.
    /// </summary>
    internal static unsafe msclr.LandscapeEditWindowHandle* LandscapeEditWindowHandle_Assign(msclr.LandscapeEditWindowHandle* autoHandle, MLandscapeEditWindow window)
    {
        if (!object.ReferenceEquals(LandscapeEditWindowRoot_Get(&autoHandle->m_handle), window))
        {
            if (LandscapeEditWindowRoot_Get(&autoHandle->m_handle) != null)
            {
                IDisposable disposable = LandscapeEditWindowRoot_Get(&autoHandle->m_handle);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            LandscapeEditWindowRoot_Assign(&autoHandle->m_handle, window);
        }
        return autoHandle;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void LandscapeEditWindowRoot_Destruct(LandscapeEditWindowRoot* root)
    {
        // Frees the landscape root's handle. After this, LandscapeEditWindowRoot_Get, which
        // LandscapeEditWindow_Send also uses, must not be called on this root.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        root->_handle = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe LandscapeEditWindowRoot* LandscapeEditWindowRoot_Assign(LandscapeEditWindowRoot* root, MLandscapeEditWindow window)
    {
        // Sets the window seen by every LandscapeEditWindow_* forwarder.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = window;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MLandscapeEditWindow LandscapeEditWindowRoot_Get(LandscapeEditWindowRoot* root)
    {
        // A null result here is what makes the landscape forwarders skip their work.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MLandscapeEditWindow)handle.Target;
    }

}

#endregion // Managed Handle Helpers

//=============================================================================
//  FWelcomeScreen / FNewMapScreen Exported Functions
//=============================================================================

#region FWelcomeScreen Exported Function Wrappers

unsafe internal partial class Module1
{

    internal static unsafe void ShowWelcomeScreen()
    {
        // The welcome screen is created once on first call and cached in WelcomeScreen; later calls
        // reuse it and only re-show the panel, so the screen is never rebuilt.
        if (WelcomeScreen == null)
        {
            // Raw native allocation of 12 bytes; the constructor FWelcomeScreen_Construct runs on this
            // memory separately, so the size must match the native FWelcomeScreen layout.
            FWelcomeScreen* memory = (FWelcomeScreen*)@new(12u);
            // Set only after FWelcomeScreen_Construct returns, which lets the finally block tell a
            // throw apart from success.
            bool constructed = false;
            FWelcomeScreen* newScreen;
            try
            {
                // When @new returns null, the constructor is skipped and newScreen is null, yet
                // constructed still becomes true, so nothing is deleted.
                newScreen = memory != null ? FWelcomeScreen_Construct(memory) : null;
                constructed = true;
            }
            finally
            {
                // constructed stays false only when FWelcomeScreen_Construct threw, so memory is freed
                // only on that path; on success ownership passes to WelcomeScreen.
                if (!constructed)
                {
                    delete((void*)memory);
                }
            }
            // Stored only after the try/finally, so WelcomeScreen never points at a screen whose
            // constructor threw.
            WelcomeScreen = newScreen;
        }
        FWelcomeScreen* screen = WelcomeScreen;
        // The managed panel held by the screen's WelcomeScreenPanel root becomes the host frame's
        // content, and the frame is shown. Both roots are read through their GCHandles on every
        // call.
        HostFrameRoot_Get(&screen->HostFrame).SetContentAndShow(WelcomeScreenPanelRoot_Get(&screen->WelcomeScreenPanel));
    }

    /// <summary>
    /// Unlike LandscapeEditWindow_Send, modal state is applied to the native host frame window
    /// through its handle rather than to a managed element. Every other event is ignored.
    /// </summary>
    internal static unsafe void WelcomeScreen_Send(FWelcomeScreen* self, ECallbackEventType Event)
    {
        if (Event != ECallbackEventType.CALLBACK_EditorPreModal)
        {
            if (Event == ECallbackEventType.CALLBACK_EditorPostModal)
            {
                // EnableWindow with 1 re-enables input to the host frame after a modal dialog
                // closes.
                EnableWindow(HostFrameRoot_Get(&self->HostFrame).GetWindowHandle(), 1);
            }
        }
        else
        {
            // Passing 0 disables the frame while a modal dialog is open, matching the 1 passed on
            // PostModal.
            EnableWindow(HostFrameRoot_Get(&self->HostFrame).GetWindowHandle(), 0);
        }
    }

    /// <summary>
    /// Tears down the cached new-map screen: runs its native destructor, frees its memory, then
    /// clears NewMapScreen so a later call is a no-op.
    /// </summary>
    internal static unsafe void DestroyNewMapScreen()
    {
        // The pointer is copied before FNewMapScreen_Destruct runs so the same address is handed to
        // delete afterwards.
        FNewMapScreen* screen = NewMapScreen;
        if (NewMapScreen != null)
        {
            // The destructor runs first, so the screen's own cleanup finishes before delete
            // releases its memory.
            FNewMapScreen_Destruct(NewMapScreen);
            delete((void*)screen);
        }
        // NewMapScreen is cleared on both paths, so calling this twice never destroys or frees the
        // same screen twice.
        NewMapScreen = null;
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe WelcomeScreenPanelRoot* WelcomeScreenPanelRoot_Construct(WelcomeScreenPanelRoot* root)
    {
        // Same empty-handle construction used by every root type here. The welcome panel is set
        // later through WelcomeScreenPanelRoot_Assign.
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        root->_handle = handle.ToPointer();
        return root;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void WelcomeScreenPanelRoot_Destruct(WelcomeScreenPanelRoot* root)
    {
        // Frees the welcome panel handle. The panel itself is not disposed.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        root->_handle = null;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe WelcomeScreenPanelRoot* WelcomeScreenPanelRoot_Assign(WelcomeScreenPanelRoot* root, MWelcomeScreenPanel panel)
    {
        // Replaces the target only, as with the other roots.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = panel;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MWelcomeScreenPanel WelcomeScreenPanelRoot_Get(WelcomeScreenPanelRoot* root)
    {
        // ShowWelcomeScreen reads the panel through this on each call.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MWelcomeScreenPanel)handle.Target;
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe NewMapPanelRoot* NewMapPanelRoot_Construct(NewMapPanelRoot* root)
    {
        // Empty-handle construction for the new-map panel root.
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        root->_handle = handle.ToPointer();
        return root;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void NewMapPanelRoot_Destruct(NewMapPanelRoot* root)
    {
        // Frees the new-map panel handle and clears _handle, so this must be the last call on the
        // root.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        root->_handle = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe NewMapPanelRoot* NewMapPanelRoot_Assign(NewMapPanelRoot* root, MNewMapPanel panel)
    {
        // Replaces the stored panel without disposing the previous one.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = panel;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MNewMapPanel NewMapPanelRoot_Get(NewMapPanelRoot* root)
    {
        // Returns the assigned panel, or null before Assign.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MNewMapPanel)handle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MNewMapPanel NewMapPanelRoot_Deref(NewMapPanelRoot* root)
    {
        // Same body as NewMapPanelRoot_Get.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MNewMapPanel)handle.Target;
    }

}

#endregion // FWelcomeScreen Exported Function Wrappers

//=============================================================================
//  FFoliageEditWindow Exported Functions
//=============================================================================

#region FFoliageEditWindow Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// Unlike the landscape forwarders, this has no null check, so the foliage root must already
    /// hold a window.
    /// </summary>
    internal static unsafe void FoliageEditWindow_SaveWindowSettings(FFoliageEditWindow* self)
    {
        FoliageEditWindowRoot_Get(&self->WindowControl).SaveWindowSettings();
    }

    /// <summary>
    /// Handles two events and ignores all others.
    /// </summary>
    internal static unsafe void FoliageEditWindow_Send(FFoliageEditWindow* self, ECallbackEventType Event)
    {
        if (Event != ECallbackEventType.CALLBACK_NewCurrentLevel)
        {
            if (Event == ECallbackEventType.CALLBACK_RefreshEditor)
            {
                // A plain editor refresh only rebuilds the mesh list.
                FoliageEditWindowRoot_Get(&self->WindowControl).RefreshMeshList();
            }
        }
        else
        {
            // On a new current level, the window is told about the level first and the mesh list
            // is refreshed after, so the refresh sees the new level.
            FoliageEditWindowRoot_Get(&self->WindowControl).NotifyNewCurrentLevel();
            FoliageEditWindowRoot_Get(&self->WindowControl).RefreshMeshList();
        }
    }

    /// <summary>
    /// Raises a change notification on the window's foliage mesh value rather than rebuilding the
    /// list directly.
    /// </summary>
    internal static unsafe void FoliageEditWindow_NotifyFoliageMeshesChanged(FFoliageEditWindow* self)
    {
        FoliageEditWindowRoot_Get(&self->WindowControl).FoliageMeshesValue.NotifyChanged();
    }

    internal static unsafe void FoliageEditWindowHandle_Reset(msclr.FoliageEditWindowHandle* autoHandle, MFoliageEditWindow window)
    {
        // Reference comparison, as in the lighting and landscape helpers: reassigning the current
        // window leaves it untouched.
        if (!object.ReferenceEquals(FoliageEditWindowRoot_Get(&autoHandle->m_handle), window))
        {
            if (FoliageEditWindowRoot_Get(&autoHandle->m_handle) != null)
            {
                IDisposable disposable = FoliageEditWindowRoot_Get(&autoHandle->m_handle);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The new window, or null, is stored after the previous one has been disposed.
            FoliageEditWindowRoot_Assign(&autoHandle->m_handle, window);
        }
    }

    /// <summary>
    /// Chaining variant of FoliageEditWindowHandle_Reset that returns the autoHandle it was given.
    /// </summary>
    internal static unsafe msclr.FoliageEditWindowHandle* FoliageEditWindowHandle_Assign(msclr.FoliageEditWindowHandle* autoHandle, MFoliageEditWindow window)
    {
        if (!object.ReferenceEquals(FoliageEditWindowRoot_Get(&autoHandle->m_handle), window))
        {
            if (FoliageEditWindowRoot_Get(&autoHandle->m_handle) != null)
            {
                IDisposable disposable = FoliageEditWindowRoot_Get(&autoHandle->m_handle);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            FoliageEditWindowRoot_Assign(&autoHandle->m_handle, window);
        }
        return autoHandle;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FoliageEditWindowRoot_Destruct(FoliageEditWindowRoot* root)
    {
        // Frees the foliage root handle without disposing its window.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        root->_handle = null;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe FoliageEditWindowRoot* FoliageEditWindowRoot_Assign(FoliageEditWindowRoot* root, MFoliageEditWindow window)
    {
        // Sets the window read by all FoliageEditWindow_* forwarders.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Target = window;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe MFoliageEditWindow FoliageEditWindowRoot_Get(FoliageEditWindowRoot* root)
    {
        // Returns the window, or null before Assign.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (MFoliageEditWindow)handle.Target;
    }

}

#endregion // FFoliageEditWindow Exported Function Wrappers

//=============================================================================
//  Swarm Interface Exported Functions
//=============================================================================

#region Swarm Interface Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// Fills all four 32-bit parts from the arguments in order and returns the same pointer, like a
    /// placement constructor.
    /// </summary>
    internal static unsafe NSwarm.FGuid* FGuid_Construct(NSwarm.FGuid* guid, uint InA, uint InB, uint InC, uint InD)
    {
        guid->A = InA;
        guid->B = InB;
        guid->C = InC;
        guid->D = InD;
        return guid;
    }

    /// <summary>
    /// Sets only the version and type fields. Any other fields of the struct are left as they were.
    /// </summary>
    internal static unsafe NSwarm.FMessage* FMessage_Construct(NSwarm.FMessage* message, NSwarm.TSwarmVersionValue NewVersion, NSwarm.TMessageType NewType)
    {
        message->Version = NewVersion;
        message->Type = NewType;
        return message;
    }

    internal static unsafe NSwarm.FInfoMessage* FInfoMessage_Construct(NSwarm.FInfoMessage* message, char* InTextMessage)
    {
        // Info messages always get version 1.0 and the info type. Only the text varies.
        message->Version = NSwarm.TSwarmVersionValue.VERSION_1_0;
        message->Type = NSwarm.TMessageType.MESSAGE_INFO;
        // Only the pointer is stored, not a copy of the text, so the caller's character buffer
        // must stay valid for as long as the message is used.
        message->TextMessage = InTextMessage;
        return message;
    }

    internal static unsafe NSwarm.FTaskRequestResponse* FTaskRequestResponse_Construct(NSwarm.FTaskRequestResponse* response, NSwarm.TTaskRequestResponseType NewResponseType)
    {
        // Version and message type are fixed; only the response kind varies per call.
        response->Version = NSwarm.TSwarmVersionValue.VERSION_1_0;
        response->Type = NSwarm.TMessageType.MESSAGE_TASK_REQUEST_RESPONSE;
        response->ResponseType = NewResponseType;
        return response;
    }

    internal static unsafe int SwarmInterfaceImpl_CloseConnection(NSwarm.FSwarmInterfaceImpl* self)
    {
        // Returns the managed implementation's integer result unchanged.
        return SwarmInterfaceManagedImplRoot_Get(&self->ManagedSwarmInterface).CloseConnection();
    }

    internal static unsafe int SwarmInterfaceImpl_SendMessage(NSwarm.FSwarmInterfaceImpl* self, NSwarm.FMessage* Message)
    {
        // The native message pointer is handed to the managed implementation as is.
        return SwarmInterfaceManagedImplRoot_Get(&self->ManagedSwarmInterface).SendMessage(Message);
    }

    internal static unsafe int SwarmInterfaceImpl_Log(NSwarm.FSwarmInterfaceImpl* self, NSwarm.TVerbosityLevel Verbosity, uint TextColour, char* Message)
    {
        // A null text pointer returns the null-pointer error code without reaching the managed
        // implementation.
        if (Message == null)
        {
            return AgentInterface.Constants.ERROR_NULL_POINTER;
        }
        // Builds a managed string by reading characters up to the terminating null.
        string text = new string(Message);
        // The colour arrives as a packed ARGB value reinterpreted as int. For example, 0xFFFF0000
        // becomes -65536, which FromArgb reads as alpha 255, red 255, green 0, blue 0: an opaque
        // red.
        System.Drawing.Color colour = System.Drawing.Color.FromArgb((int)TextColour);
        return SwarmInterfaceManagedImplRoot_Get(&self->ManagedSwarmInterface).Log(Verbosity, colour, text);
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe SwarmInterfaceManagedImplRoot* SwarmInterfaceManagedImplRoot_Construct(SwarmInterfaceManagedImplRoot* root)
    {
        // Empty-handle construction for the Swarm managed implementation root.
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        root->_handle = handle.ToPointer();
        return root;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void SwarmInterfaceManagedImplRoot_Destruct(SwarmInterfaceManagedImplRoot* root)
    {
        // Frees the handle. After this, the three SwarmInterfaceImpl_* forwarders can no longer
        // reach the implementation through this root.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        handle.Free();
        root->_handle = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe SwarmInterfaceManagedImplRoot* SwarmInterfaceManagedImplRoot_Assign(SwarmInterfaceManagedImplRoot* root, NSwarm.FSwarmInterfaceManagedImpl impl)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        // Stores the managed implementation that CloseConnection, SendMessage and Log forward to.
        handle.Target = impl;
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe NSwarm.FSwarmInterfaceManagedImpl SwarmInterfaceManagedImplRoot_Get(SwarmInterfaceManagedImplRoot* root)
    {
        // Each Swarm forwarder calls this on every use, without a null check on the result.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(root->_handle));
        return (NSwarm.FSwarmInterfaceManagedImpl)handle.Target;
    }

}

#endregion // Swarm Interface Exported Function Wrappers

//=============================================================================
//  Global Constant Initializers
//=============================================================================

#region Global Constant Initializers

unsafe internal partial class Module1
{

    // The constants filled below; the InitVector* and InitSdkVersion* of Module1.NativeHelpers.cs fill
    // the same values under their own names.
    internal static VectorRegister VectorUnitW, VectorTinySmallNumber, VectorSignFlipW, VectorSignFlipXYZ, VectorSignFlipYW,
        VectorSignFlipZW, VectorSignFlipXW, VectorKindaSmallNumber, VectorOneSecondary;

    /// <summary>
    /// Each global keeps its default value until its Init method runs, so the Init methods must run
    /// before these are read.
    /// </summary>
    internal static Version Version2_3_3_1, Version2_3_3_0, Version2_2_0_0, Version2_3_3_1Secondary, Version2_3_0_0,
        Version2_3_1_32, Version2_3_2_32;

    internal static void InitVectorUnitW()
    {
        // Zero in the first three values and 1 in the fourth.
        VectorUnitW = MakeVectorRegister(0f, 0f, 0f, 1f);
    }

    /// <summary>
    /// Small-number epsilon of 1e-8 in every lane. (InitVectorSmallNumber is the 1e-5 one,
    /// InitVectorKindaSmallNumber here.)
    /// </summary>
    internal static void InitVectorTinySmallNumber()
    {
        VectorTinySmallNumber = MakeVectorRegister(1e-08f, 1e-08f, 1e-08f, 1e-08f);
    }

    internal static void InitVectorSignFlipW()
    {
        // -1 only in the fourth of the four values and 1 in the rest.
        VectorSignFlipW = MakeVectorRegister(1f, 1f, 1f, -1f);
    }

    internal static void InitVectorSignFlipXYZ()
    {
        // -1 in the first three values and 1 in the fourth, the reverse of VectorSignFlipW.
        VectorSignFlipXYZ = MakeVectorRegister(-1f, -1f, -1f, 1f);
    }

    internal static void InitVectorSignFlipYW()
    {
        // -1 in the second and fourth values and 1 in the first and third.
        VectorSignFlipYW = MakeVectorRegister(1f, -1f, 1f, -1f);
    }

    internal static void InitVectorSignFlipZW()
    {
        // -1 in the third and fourth values.
        VectorSignFlipZW = MakeVectorRegister(1f, 1f, -1f, -1f);
    }

    internal static void InitVectorSignFlipXW()
    {
        // -1 in the first and fourth values.
        VectorSignFlipXW = MakeVectorRegister(-1f, 1f, 1f, -1f);
    }

    internal static void InitVectorKindaSmallNumber()
    {
        // 1e-05 in all four values, a thousand times VectorTinySmallNumber's 1e-08.
        VectorKindaSmallNumber = MakeVectorRegister(1e-05f, 1e-05f, 1e-05f, 1e-05f);
    }

    internal static void InitVectorOneSecondary()
    {
        // All four values set to 1.
        VectorOneSecondary = MakeVectorRegister(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Version tuples are passed as four parts in order; Version2_3_3_1 and Version2_3_3_1Secondary
    /// hold the same value but are separate globals.
    /// </summary>
    internal static void InitVersion2_3_3_1()
    {
        Version2_3_3_1 = MakeVersion(2, 3, 3, 1);
    }

    internal static void InitVersion2_3_3_0()
    {
        // Same first three parts as Version2_3_3_1 but a last part of 0.
        Version2_3_3_0 = MakeVersion(2, 3, 3, 0);
    }

    internal static void InitVersion2_2_0_0()
    {
        // Two major and minor parts followed by two zero parts.
        Version2_2_0_0 = MakeVersion(2, 2, 0, 0);
    }

    internal static void InitVersion2_3_3_1Secondary()
    {
        // Built from the same four parts as Version2_3_3_1.
        Version2_3_3_1Secondary = MakeVersion(2, 3, 3, 1);
    }

    internal static void InitVersion2_3_0_0()
    {
        Version2_3_0_0 = MakeVersion(2, 3, 0, 0);
    }

    internal static void InitVersion2_3_1_32()
    {
        // Version2_3_1_32 and Version2_3_2_32 differ only in their third part.
        Version2_3_1_32 = MakeVersion(2, 3, 1, 32);
    }

    internal static void InitVersion2_3_2_32()
    {
        Version2_3_2_32 = MakeVersion(2, 3, 2, 32);
    }

}

#endregion // Global Constant Initializers

//=============================================================================
//  NTCameraEditor Exported Functions
//=============================================================================

#region NTCameraEditor Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// Delegates to the factory whose Instance the camera callbacks below read.
    /// </summary>
    internal static void CameraEditor_CreateInstance()
    {
        JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.CreateInstance();
    }

    /// <summary>
    /// After this, the callbacks that read NTCameraEditorFactory.Instance skip their work if it
    /// returns null.
    /// </summary>
    internal static void CameraEditor_DestroyInstance()
    {
        JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.DestroyInstance();
    }

	/// <summary>
	/// Forwarded to the factory with no arguments. The same holds for the three notifications that
	/// follow.
	/// </summary>
	internal static void CameraEditor_OnCameraSelectionChangedExternally()
	{
		JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.OnCameraSelectionChangedExternally();
	}

	internal static void CameraEditor_OnControlPointsChangedExternally()
	{
		JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.OnControlPointsChangedExternally();
	}

	internal static void CameraEditor_OnControlPointSelectionChangedExternally()
	{
		JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.OnControlPointSelectionChangedExternally();
	}

	internal static void CameraEditor_OnScrubProgressChangedExternally()
	{
		JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.OnScrubProgressChangedExternally();
	}

}
#endregion // NTCameraEditor Exported Function Wrappers

#region CameraEditorCallbackHandler Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// Ignores the handler, event type and object: any camera callback makes the current editor
    /// reload through OnDataChangedExternally(false).
    /// </summary>
    internal static unsafe void OnCameraEventCallbackCameraEditor(CameraEditorCallbackHandler *  callbackHandler,
                                                                  ECallbackEventType             editorEvent,
                                                                  UObject *                      inObject)
    {
        JalraRia.QuariTo.CameraEditor.NTCameraEditor ntCameraEditor =
            JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.Instance;
        // With no live camera editor, the callback does nothing.
        if (ntCameraEditor != null)
        {
            ntCameraEditor.OnDataChangedExternally(false);
        }
    }

    /// <summary>
    /// editorId is not used: the resize always goes to the factory's single Instance, unlike the
    /// graph editor's lookup by id.
    /// </summary>
    internal static void OnHostPanelResizedCallbackCameraEditor(int newX, int newY, int newWidth, int newHeight, int editorId)
    {
        JalraRia.QuariTo.CameraEditor.NTCameraEditor ntCameraEditor =
            JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.Instance;
        if (ntCameraEditor != null)
        {
            ntCameraEditor.OnHostPanelResized(newX, newY, newWidth, newHeight);
        }
    }

    /// <summary>
    /// Also ignores editorId and destroys the factory's instance outright.
    /// </summary>
    internal static void OnHostWindowDestroyedCallbackCameraEditor(int editorId)
    {
        JalraRia.QuariTo.CameraEditor.NTCameraEditorFactory.DestroyInstance();
    }

}
#endregion // CameraEditorCallbackHandler Exported Function Wrappers

#region NTCameraEditorHostWindow Exported Function Wrappers

unsafe internal partial class Module1
{

    internal static unsafe wxWindow* WxNTCameraEditorHostWindow_GetContainerWindow(WxNTCameraEditorHostWindow* self)
    {
        // Returns the host window's own address reinterpreted as a wxWindow. The anim notify host
        // window instead returns a separately stored ContainerWindow.
        return (wxWindow*)self;
    }

    internal static unsafe WxNTHostPanel* WxNTCameraEditorHostWindow_GetHostPanel(WxNTCameraEditorHostWindow* self)
    {
        // Returns the stored host panel pointer without checking it.
        return self->HostPanel;
    }

}

#endregion // NTCameraEditorHostWindow Exported Function Wrappers


//=============================================================================
//  NTAnimNotifyEditor Exported Functions
//=============================================================================

unsafe internal partial class Module1
{

    internal static unsafe void ShowAnimNotifyEditor(UAnimSet* animSet, UAnimSequence* animSequence, UAnimNotify* notify) 
    {
        // All three native pointers are passed on unchanged to the factory.
        JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditorFactory.CreateInstance(animSet, animSequence, notify);
    }
}

#region NTAnimNotifyHostWindow Exported Function Wrappers
unsafe internal partial class Module1
{
    /// <summary>
    /// Anim notify editors are looked up and destroyed by id, unlike the single camera editor
    /// instance.
    /// </summary>
    internal static void OnHostWindowDestroyedCallback(int editorId)
    {
        JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditorFactory.DestroyInstance(editorId);
    }

    /// <summary>
    /// The bool is marshalled as one byte (U1), matching a native one-byte boolean rather than the
    /// four-byte default.
    /// </summary>
    internal static void OnHostWindowActivatedCallback(int editorId, [MarshalAs(UnmanagedType.U1)]bool active)
    {
        JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditor ntAnimNotifyEditor =
        JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditorFactory.FindInstance(editorId);
        // An id with no live editor is ignored.
        if (ntAnimNotifyEditor != null)
        {
            if (active)
            {
                ntAnimNotifyEditor.OnHostWindowActivated();
            }
            else
            {
                ntAnimNotifyEditor.OnHostWindowDeactivated();
            }
        }
    }
}

#endregion // NTAnimNotifyHostWindow Exported Function Wrappers

//=============================================================================
//  NTAnimNotifyEditor Exported Function Wrappers
//=============================================================================

#region NTAnimNotifyEditor Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// userData itself is the lookup key, passed to the factory's FindInstance overload that takes
    /// a pointer.
    /// </summary>
    internal static unsafe void OnPreviewViewportKeyPressedStatic(FName key, void* userData)
    {
        JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditor ntAnimNotifyEditor =
            JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditorFactory.FindInstance(userData);
        if (ntAnimNotifyEditor != null)
        {
            ntAnimNotifyEditor.OnPreviewViewportKeyPressed(key);
        }
    }
}
#endregion // NTAnimNotifyEditor Exported Function Wrappers

//=============================================================================
//  NTAnimNotifyEditorIndirectCallbackHandler Exported Functions
//=============================================================================

#region NTAnimNotifyEditorIndirectCallbackHandler Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// Looks the editor up by the handler's Id and ignores the event type and object, so every
    /// callback that reaches it triggers a refresh.
    /// </summary>
    internal static unsafe void OnAnimNotifyCallback(AnimNotifyEditorCallbackHandler * callbackHandler, ECallbackEventType editorEvent, UObject * inObject)
    {
        JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditor ntAnimNotifyEditor =
            JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditorFactory.FindInstance(callbackHandler->Id);
        if (ntAnimNotifyEditor != null)
        {
            ntAnimNotifyEditor.OnDataChangedExternally();
        }
    }
}
#endregion // NTAnimNotifyEditorIndirectCallbackHandler Exported Function Wrappers

//==============================================================================
// WxNTAnimNotifyHostWindow
//==============================================================================

#region Wx WxNTAnimNotifyHostWindow Wrappers

unsafe internal partial class Module1
{
    internal static unsafe wxWindow* WxNTAnimNotifyHostWindow_GetContainerWindow(WxNTAnimNotifyHostWindow* self)
    {
        // Returns the stored container window field, not the host window itself.
        return self->ContainerWindow;
    }

    internal static unsafe WxNTHostPanel* WxNTAnimNotifyHostWindow_GetHostPanel(WxNTAnimNotifyHostWindow* self)
    {
        return self->HostPanel;
    }
}

#endregion

//=============================================================================
//  NTGraphEditor Exported Function Wrappers
//=============================================================================

#region NTGraphEditor Exported Function Wrappers

unsafe internal partial class Module1
{

    /// <summary>
    /// A graph editor opens only when GetGraphInterface returns a graph interface for the object;
    /// otherwise nothing is created.
    /// </summary>
    internal static unsafe void NTGraphEditorFactory_CreateInstance(UObject * inObject)
    {
        INTGraphEditor_Graph_Interface * nativeInterface = GetGraphInterface(inObject);
        if (nativeInterface != null)
        {
            // The native interface is wrapped in a managed Graph before the editor factory
            // receives it.
            JalraRia.QuariTo.GraphEditor.EditorFactory.CreateInstance(new JalraRia.QuariTo.GraphEditor.Graph(nativeInterface));
        }
    }

}

#endregion // NTGraphEditor Exported Function Wrappers

//=============================================================================
//  NTGraphEditorCallbackHandler Exported Functions
//=============================================================================

#region NTGraphEditorCallbackHandler Exported Function Wrappers

unsafe internal partial class Module1
{

    internal static unsafe void OnDataChangedCallbackNTGraphEditor(NTGraphEditorCallbackHandler * callbackHandler, ECallbackEventType editorEvent, UObject * inObject)
    {
        // Only property-change events are forwarded; every other event type is dropped before any
        // lookup.
        if (editorEvent == ECallbackEventType.CALLBACK_ObjectPropertyChanged)
        {
            JalraRia.QuariTo.GraphEditor.Editor editor =
            JalraRia.QuariTo.GraphEditor.EditorFactory.FindInstance(callbackHandler->Id);
            if (editor != null)
            {
                // Unlike the anim notify callback, the changed object is passed on to the editor.
                editor.OnDataChangedExternally(inObject);
            }
        }
    }

}

#endregion // NTGraphEditorCallbackHandler Exported Function Wrappers

//=============================================================================
//  NTHostWindow Exported Functions
//=============================================================================

#region NTHostWindow Exported Function Wrappers

unsafe internal partial class Module1
{

    internal static unsafe void WxNTHostPanel_Destruct(WxNTHostPanel* panel)
    {
        // The host panel pointer is reinterpreted as a wxPanel and run through its destructor.
        wxPanel_Destruct((wxPanel*)panel);
    }

    internal static unsafe void WxNTHostWindow_Destruct(WxNTHostWindow* window)
    {
    }

    /// <summary>
    /// Returns the editor id stored in the host window.
    /// </summary>
    internal static unsafe int WxNTHostWindow_GetEditorId(WxNTHostWindow* window)
    {
        return window->EditorId;
    }

    /// <summary>
    /// Looks the editor up by id, and an id with no live editor is ignored.
    /// </summary>
    internal static void OnHostPanelResizedCallbackGraphEditor(int newX, int newY, int newWidth, int newHeight, int editorId)
    {
        JalraRia.QuariTo.GraphEditor.Editor editor =
            JalraRia.QuariTo.GraphEditor.EditorFactory.FindInstance(editorId);
        if (editor != null)
        {
            editor.OnHostPanelResized(newX, newY, newWidth, newHeight);
        }
    }

    /// <summary>
    /// The activation flag is a one-byte bool, as in OnHostWindowActivatedCallback. True and false
    /// call opposite handlers.
    /// </summary>
    internal static void OnHostWindowActivatedCallbackGraphEditor(int editorId, [MarshalAs(UnmanagedType.U1)]bool active)
    {
        JalraRia.QuariTo.GraphEditor.Editor editor =
            JalraRia.QuariTo.GraphEditor.EditorFactory.FindInstance(editorId);
        if (editor != null)
        {
            if (active)
            {
                editor.OnHostWindowActivated();
            }
            else
            {
                editor.OnHostWindowDeactivated();
            }
        }
    }

}

#endregion // NTHostWindow Exported Function Wrappers

#region FExportObjectInnerContext Exported Function Wrappers

unsafe internal partial class Module1
{

    internal static unsafe void FExportObjectInnerContext_Construct(FExportObjectInnerContext * context)
    {
        // The context memory is reinterpreted as ExportObjectState and initialized through
        // ConstructExportObjectState.
        ConstructExportObjectState((ExportObjectState*)context);
    }

}
#endregion // FExportObjectInnerContext Exported Function Wrappers

//=============================================================================
//  FObjectDuplicationParameters Exported Function Wrappers
//=============================================================================

#region FObjectDuplicationParameters Wrappers

unsafe internal partial class Module1
{

    internal static unsafe void FObjectDuplicationParameters_Destruct(FObjectDuplicationParameters * parameters)
    {
        // Only the DuplicationSeed member is torn down here, by passing its address to
        // DestroyDuplicationState.
        DestroyDuplicationState(&parameters->DuplicationSeed);
    }
}
#endregion // FObjectDuplicationParameters Wrappers
