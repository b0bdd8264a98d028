// Stand-in of the native host's own windows and panels that the plug-in drives (not the host's
// code): the landscape, foliage and lighting-tools windows, the welcome and new-map screens with
// their frames and panels, the consolidate-objects panel and the file-system notification
// wrapper; the native structs that hold them through GCHandle slots (the native side's gcroot
// and auto_gcroot), the natives that build and tear the screens down, and the generic host
// window. Each managed window keeps the calls it gets, in order, in Received, so what the plug-in
// told it can be read back.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// gcroot slots: one GCHandle, as a pointer, in a native struct.

/// <summary>gcroot of MConsolidateObjectsPanel.</summary>
internal unsafe struct ConsolidateObjectsPanelRoot
{
    public void* _handle;
}

/// <summary>gcroot of MFileSystemNotificationWrapper.</summary>
internal unsafe struct FileSystemNotificationRoot
{
    public void* _handle;
}

/// <summary>gcroot of MLightingToolsWindow.</summary>
internal unsafe struct LightingToolsWindowRoot
{
    public void* _handle;
}

/// <summary>gcroot of MLandscapeEditWindow.</summary>
internal unsafe struct LandscapeEditWindowRoot
{
    public void* _handle;
}

/// <summary>gcroot of MWelcomeScreenPanel.</summary>
internal unsafe struct WelcomeScreenPanelRoot
{
    public void* _handle;
}

/// <summary>gcroot of MNewMapPanel.</summary>
internal unsafe struct NewMapPanelRoot
{
    public void* _handle;
}

/// <summary>gcroot of MFoliageEditWindow.</summary>
internal unsafe struct FoliageEditWindowRoot
{
    public void* _handle;
}

namespace msclr
{
    // auto_gcroot slots: a gcroot whose holder disposes the object it lets go.
    internal struct LightingToolsWindowHandle
    {
        public LightingToolsWindowRoot m_handle;
    }

    internal struct LandscapeEditWindowHandle
    {
        public LandscapeEditWindowRoot m_handle;
    }

    internal struct FoliageEditWindowHandle
    {
        public FoliageEditWindowRoot m_handle;
    }
}

internal struct FLandscapeEditWindow
{
    public LandscapeEditWindowRoot WindowControl;
}

internal struct FFoliageEditWindow
{
    public FoliageEditWindowRoot WindowControl;
}

/// <summary>
/// A frame's index in the host's table of frames (4 bytes, so that the welcome screen keeps the
/// 12 bytes the plug-in allocates for it).
/// </summary>
internal struct HostFrameRoot
{
    public int Index;
}

[StructLayout(LayoutKind.Explicit, Size = 12)]
internal struct FWelcomeScreen
{
    [FieldOffset(0)]
    public HostFrameRoot HostFrame;

    [FieldOffset(4)]
    public WelcomeScreenPanelRoot WelcomeScreenPanel;
}

internal struct FNewMapScreen
{
    public HostFrameRoot HostFrame;
    public NewMapPanelRoot NewMapPanel;
}

/// <summary>The generic host window of the plug-in's editors: its editor's id at 0x1a8.</summary>
[StructLayout(LayoutKind.Explicit, Size = 0x1ac)]
internal struct WxNTHostWindow
{
    [FieldOffset(0x1a8)]
    public int EditorId;
}

/// <summary>The editors' callback handlers: the editor's id after the vtable pointer.</summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
internal struct NTExternalCallbackHandler
{
    [FieldOffset(4)]
    public int Id;
}

/// <summary>A top-level frame of the host that shows one managed panel.</summary>
internal unsafe class MHostFrame
{
    private readonly HWND__* m_window;

    public object Content;

    public MHostFrame(HWND__* window)
    {
        m_window = window;
    }

    public HWND__* GetWindowHandle()
    {
        return m_window;
    }

    public void SetContentAndShow(object content)
    {
        Content = content;
        Engine.GetWindow(m_window).Shown = true;
    }

    public void Close()
    {
        Content = null;
        Engine.GetWindow(m_window).Shown = false;
    }
}

/// <summary>The host's managed windows: each keeps the calls it gets.</summary>
internal class MHostManagedWindow : IDisposable
{
    public readonly List<string> Received = new List<string>();

    public void Dispose()
    {
        Received.Add("Dispose");
    }
}

internal class MLandscapeEditWindow : MHostManagedWindow
{
    private object m_rootVisual;

    /// <summary>The window's WPF content, made on first use.</summary>
    public object GetRootVisual()
    {
        return m_rootVisual ?? (m_rootVisual = new System.Windows.Controls.Grid());
    }

    public void UpdateLandscapeList()
    {
        Received.Add("UpdateLandscapeList");
    }

    public void NotifyCurrentToolChanged(string toolSetName)
    {
        Received.Add("NotifyCurrentToolChanged " + toolSetName);
    }

    public void NotifyMaskEnableChanged(bool enabled)
    {
        Received.Add("NotifyMaskEnableChanged " + enabled);
    }

    public void NotifyBrushSizeChanged(float radius)
    {
        Received.Add("NotifyBrushSizeChanged " + radius);
    }

    public void NotifyBrushComponentSizeChanged(int size)
    {
        Received.Add("NotifyBrushComponentSizeChanged " + size);
    }
}

internal class MFoliageEditWindow : MHostManagedWindow
{
    /// <summary>The mesh list the window binds to.</summary>
    public readonly MObservableValue FoliageMeshesValue;

    public MFoliageEditWindow()
    {
        FoliageMeshesValue = new MObservableValue(this, "FoliageMeshesValue");
    }

    public void SaveWindowSettings()
    {
        Received.Add("SaveWindowSettings");
    }

    public void RefreshMeshList()
    {
        Received.Add("RefreshMeshList");
    }

    public void NotifyNewCurrentLevel()
    {
        Received.Add("NotifyNewCurrentLevel");
    }
}

/// <summary>A value a window binds to; NotifyChanged tells the window it changed.</summary>
internal class MObservableValue
{
    private readonly MHostManagedWindow m_owner;

    private readonly string m_name;

    public MObservableValue(MHostManagedWindow owner, string name)
    {
        m_owner = owner;
        m_name = name;
    }

    public void NotifyChanged()
    {
        m_owner.Received.Add(m_name + " changed");
    }
}

internal class MLightingToolsWindow : MHostManagedWindow
{
}

internal class MWelcomeScreenPanel
{
}

internal class MNewMapPanel
{
}

internal class MConsolidateObjectsPanel
{
}

internal class MFileSystemNotificationWrapper
{
}

internal static unsafe partial class Engine
{
    private static readonly List<MHostFrame> s_frames = new List<MHostFrame> { null };

    /// <summary>
    /// A gcroot slot's construction, for the slots the plug-in has no Construct for
    /// (LightingToolsWindowRoot, LandscapeEditWindowRoot, FoliageEditWindowRoot): a handle with no
    /// object.
    /// </summary>
    public static void ConstructRoot(void** handle)
    {
        *handle = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToPointer();
    }

    /// <summary>A new hidden top-level frame.</summary>
    public static HostFrameRoot CreateFrame()
    {
        lock (s_frames)
        {
            s_frames.Add(new MHostFrame(CreateWindowHandle(null, 0, 0, 800, 600)));
            return new HostFrameRoot { Index = s_frames.Count - 1 };
        }
    }

    public static MHostFrame GetFrame(int index)
    {
        lock (s_frames)
        {
            return s_frames[index];
        }
    }

    public static void ForgetWindow(void* handle)
    {
        lock (s_windows)
        {
            s_windows.Remove((IntPtr)handle);
        }
    }

    /// <summary>
    /// Opens the new-map screen as the host does: the plug-in's NewMapScreen holds it until
    /// DestroyNewMapScreen.
    /// </summary>
    public static FNewMapScreen* ShowNewMapScreen()
    {
        var screen = (FNewMapScreen*)Module1.@new((uint)sizeof(FNewMapScreen));
        screen->HostFrame = CreateFrame();
        Module1.NewMapPanelRoot_Construct(&screen->NewMapPanel);
        Module1.NewMapPanelRoot_Assign(&screen->NewMapPanel, new MNewMapPanel());
        Module1.HostFrameRoot_Get(&screen->HostFrame).SetContentAndShow(Module1.NewMapPanelRoot_Deref(&screen->NewMapPanel));
        Module1.NewMapScreen = screen;
        return screen;
    }
}

unsafe internal partial class Module1
{
    /// <summary>The welcome screen, made on the first ShowWelcomeScreen.</summary>
    internal static FWelcomeScreen* WelcomeScreen;

    /// <summary>The open new-map screen, or null.</summary>
    internal static FNewMapScreen* NewMapScreen;

    /// <summary>FWelcomeScreen's constructor: a hidden frame, and the welcome panel in its gcroot.</summary>
    internal static unsafe FWelcomeScreen* FWelcomeScreen_Construct(FWelcomeScreen* screen)
    {
        screen->HostFrame = Engine.CreateFrame();
        WelcomeScreenPanelRoot_Construct(&screen->WelcomeScreenPanel);
        WelcomeScreenPanelRoot_Assign(&screen->WelcomeScreenPanel, new MWelcomeScreenPanel());
        return screen;
    }

    /// <summary>FNewMapScreen's destructor: closes its frame and frees the panel's gcroot.</summary>
    internal static unsafe void FNewMapScreen_Destruct(FNewMapScreen* screen)
    {
        HostFrameRoot_Get(&screen->HostFrame).Close();
        NewMapPanelRoot_Destruct(&screen->NewMapPanel);
    }

    internal static unsafe MHostFrame HostFrameRoot_Get(HostFrameRoot* frame)
    {
        return Engine.GetFrame(frame->Index);
    }

    /// <summary>wxPanel's destructor: the host forgets the panel's window.</summary>
    internal static unsafe void wxPanel_Destruct(wxPanel* panel)
    {
        Engine.ForgetWindow(panel);
    }
}
