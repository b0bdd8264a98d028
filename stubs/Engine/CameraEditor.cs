// Stand-in of the native host's editor mode tools and camera edit mode (not the host's code):
// GEditorModeTools() and its camera mode, reached through StaticValues as the plug-in does; the
// mode's cameras (static, fully guided, guided with a locked point of interest), each with its
// control points, current point, scrub progress and auto update, and the one selected; the
// FNTEdModeCamera_* natives, which act on the selected camera. A control point or a static
// camera's view is the editor viewport's view when it is taken, and while a camera auto-updates,
// moving the viewport carries its current point along. As the host's mode does, each change of the
// selected camera, its control points, its current point or its scrub progress is told to the
// camera editor, while one is open, through the plug-in's exported
// Module1.CameraEditor_On*ChangedExternally. Also the camera editor's host window (a docked frame
// with its host panel) and its callback handler, which hands each event the host sends to the
// plug-in's exported function.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal struct FEditorModeTools
{
}

internal struct FNTEdModeCamera
{
}

internal struct CameraEditorCallbackHandler
{
}

[StructLayout(LayoutKind.Explicit, Size = 0x1b4)]
internal unsafe struct WxNTCameraEditorHostWindow
{
    [FieldOffset(0x1ac)]
    public WxNTHostPanel* HostPanel;
}

internal enum CameraKind
{
    Static,
    FullyGuided,
    GuidedMovementLockedPoi,
}

/// <summary>Where the editor viewport is and where it looks.</summary>
internal struct CameraView
{
    public float X, Y, Z, Pitch, Yaw;
}

internal class EdModeCamera
{
    public string Name;
    public CameraKind Kind;
    public IntPtr NameChars;
    public readonly List<CameraView> ControlPoints = new List<CameraView>();
    public int CurrentControlPoint = -1;
    public double ScrubProgress;
    public bool AutoUpdate;
    public CameraView StaticView;
    public int RemotePropagations;
}

internal class CameraModeRecord
{
    public readonly List<EdModeCamera> Cameras = new List<EdModeCamera>();
    public EdModeCamera Selected;
    public CameraView Viewport;
    public int CamerasMade;
}

/// <summary>The host's globals that the camera editor reads.</summary>
internal static unsafe class StaticValues
{
    public static FEditorModeTools* GEditorModeTools()
    {
        return Engine.EditorModeTools;
    }

    /// <summary>The camera mode that the mode tools hold.</summary>
    public static FNTEdModeCamera* GetCameraMode(FEditorModeTools* modeTools)
    {
        return Engine.CameraMode;
    }
}

internal static unsafe partial class Engine
{
    private static FEditorModeTools* s_editorModeTools;
    private static readonly Dictionary<IntPtr, CameraModeRecord> s_cameraModes = new Dictionary<IntPtr, CameraModeRecord>();
    private static readonly Dictionary<IntPtr, CallbackEventHandler> s_cameraEditorHandlers = new Dictionary<IntPtr, CallbackEventHandler>();
    private static readonly IntPtr s_noCameraName = Marshal.StringToHGlobalUni("");

    private static FNTEdModeCamera* s_cameraMode;

    public static FEditorModeTools* EditorModeTools
    {
        get
        {
            if (s_editorModeTools == null)
            {
                s_editorModeTools = (FEditorModeTools*)Module1.@new(1u);
            }
            return s_editorModeTools;
        }
    }

    public static FNTEdModeCamera* CameraMode
    {
        get
        {
            return s_cameraMode != null ? s_cameraMode : EnterCameraMode();
        }
    }

    /// <summary>The mode tools' camera mode becomes a new one, with no cameras.</summary>
    public static FNTEdModeCamera* EnterCameraMode()
    {
        s_cameraMode = (FNTEdModeCamera*)Module1.@new(1u);
        s_cameraModes.Add((IntPtr)s_cameraMode, new CameraModeRecord());
        return s_cameraMode;
    }

    public static CameraModeRecord GetCameraMode(FNTEdModeCamera* mode)
    {
        return s_cameraModes[(IntPtr)mode];
    }

    /// <summary>The user moves the viewport; an auto-updating camera's current point follows it.</summary>
    public static void MoveViewport(FNTEdModeCamera* mode, CameraView view)
    {
        CameraModeRecord record = GetCameraMode(mode);
        record.Viewport = view;
        EdModeCamera camera = record.Selected;
        if (camera != null && camera.AutoUpdate && camera.CurrentControlPoint != -1)
        {
            camera.ControlPoints[camera.CurrentControlPoint] = view;
            Engine.TellCameraEditor(Module1.CameraEditor_OnControlPointsChangedExternally);
        }
    }

    internal static void AddCamera(FNTEdModeCamera* mode, CameraKind kind)
    {
        CameraModeRecord record = GetCameraMode(mode);
        string name = kind + "Camera_" + record.CamerasMade++;
        var camera = new EdModeCamera { Name = name, Kind = kind, NameChars = Marshal.StringToHGlobalUni(name), StaticView = record.Viewport };
        record.Cameras.Add(camera);
        record.Selected = camera;
        Engine.TellCameraEditor(Module1.CameraEditor_OnCameraSelectionChangedExternally);
    }

    internal static IntPtr GetSelectedCameraName(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = GetCameraMode(mode).Selected;
        return camera == null ? s_noCameraName : camera.NameChars;
    }

    /// <summary>Tells an open camera editor (its callback handler is registered) of a change.</summary>
    internal static void TellCameraEditor(Action export)
    {
        if (s_cameraEditorHandlers.Count > 0)
        {
            export();
        }
    }

    internal static void RegisterCameraEditorHandler(CameraEditorCallbackHandler* handler)
    {
        CallbackEventHandler send = (eventType, inObject) => Module1.OnCameraEventCallbackCameraEditor(handler, eventType, inObject);
        s_cameraEditorHandlers.Add((IntPtr)handler, send);
        foreach (ECallbackEventType eventType in new[] { ECallbackEventType.CALLBACK_MapChange, ECallbackEventType.CALLBACK_WorldChange, ECallbackEventType.CALLBACK_ObjectPropertyChanged, ECallbackEventType.CALLBACK_RefreshEditor })
        {
            RegisterCallback(eventType, send);
        }
    }

    internal static void UnregisterCameraEditorHandler(CameraEditorCallbackHandler* handler)
    {
        UnregisterCallback(s_cameraEditorHandlers[(IntPtr)handler]);
        s_cameraEditorHandlers.Remove((IntPtr)handler);
    }
}

unsafe internal partial class Module1
{
    private static EdModeCamera SelectedCam(FNTEdModeCamera* mode)
    {
        return Engine.GetCameraMode(mode).Selected;
    }

    private static EdModeCamera SelectedSplineCam(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        return camera != null && camera.Kind != CameraKind.Static ? camera : null;
    }

    internal static int FNTEdModeCamera_IsSelectedCamValid(FNTEdModeCamera* mode)
    {
        return SelectedCam(mode) != null ? 1 : 0;
    }

    internal static int FNTEdModeCamera_IsSelectedCamStaticType(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        return camera != null && camera.Kind == CameraKind.Static ? 1 : 0;
    }

    internal static int FNTEdModeCamera_IsSelectedCamSplineBasedType(FNTEdModeCamera* mode)
    {
        return SelectedSplineCam(mode) != null ? 1 : 0;
    }

    internal static int FNTEdModeCamera_IsSelectedCamAutoUpdatingControlPoint(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedSplineCam(mode);
        return camera != null && camera.AutoUpdate ? 1 : 0;
    }

    internal static void FNTEdModeCamera_SetAutoUpdateControlPoint(FNTEdModeCamera* mode, bool autoUpdate)
    {
        EdModeCamera camera = SelectedSplineCam(mode);
        if (camera != null)
        {
            camera.AutoUpdate = autoUpdate;
        }
    }

    internal static int FNTEdModeCamera_GetSelectedCamNumControlPoints(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        return camera != null ? camera.ControlPoints.Count : 0;
    }

    internal static int FNTEdModeCamera_GetSelectedCamCurrCtrlPt(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        return camera != null ? camera.CurrentControlPoint : -1;
    }

    /// <summary>-1 selects no point; an index past the points is ignored.</summary>
    internal static void FNTEdModeCamera_SetSelectedCamCurrCtrlPt(FNTEdModeCamera* mode, int index)
    {
        EdModeCamera camera = SelectedCam(mode);
        if (camera != null && index >= -1 && index < camera.ControlPoints.Count)
        {
            camera.CurrentControlPoint = index;
            Engine.TellCameraEditor(Module1.CameraEditor_OnControlPointSelectionChangedExternally);
        }
    }

    internal static double FNTEdModeCamera_GetSelectedCamScrubProgress(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        return camera != null ? camera.ScrubProgress : 0.0;
    }

    /// <summary>Progress runs from 0 to 1 along the spline; values past either end are clamped.</summary>
    internal static void FNTEdModeCamera_SetSelectedCamScrubProgress(FNTEdModeCamera* mode, double progress)
    {
        EdModeCamera camera = SelectedSplineCam(mode);
        if (camera != null)
        {
            camera.ScrubProgress = Math.Max(0.0, Math.Min(1.0, progress));
            Engine.TellCameraEditor(Module1.CameraEditor_OnScrubProgressChangedExternally);
        }
    }

    /// <summary>The new point, at the viewport's view, goes after the current one and becomes current.</summary>
    internal static void FNTEdModeCamera_AddControlPointToSelectedCam(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedSplineCam(mode);
        if (camera != null)
        {
            int index = camera.CurrentControlPoint == -1 ? camera.ControlPoints.Count : camera.CurrentControlPoint + 1;
            camera.ControlPoints.Insert(index, Engine.GetCameraMode(mode).Viewport);
            camera.CurrentControlPoint = index;
            Engine.TellCameraEditor(Module1.CameraEditor_OnControlPointsChangedExternally);
            Engine.TellCameraEditor(Module1.CameraEditor_OnControlPointSelectionChangedExternally);
        }
    }

    internal static void FNTEdModeCamera_UpdateCurrCtrlPtOnSelectedCam(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        if (camera != null && camera.CurrentControlPoint != -1)
        {
            camera.ControlPoints[camera.CurrentControlPoint] = Engine.GetCameraMode(mode).Viewport;
            Engine.TellCameraEditor(Module1.CameraEditor_OnControlPointsChangedExternally);
        }
    }

    /// <summary>After the current point goes, no point is current.</summary>
    internal static void FNTEdModeCamera_RemoveCurrCtrlPtFromSelectedCam(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        if (camera != null && camera.CurrentControlPoint != -1)
        {
            camera.ControlPoints.RemoveAt(camera.CurrentControlPoint);
            camera.CurrentControlPoint = -1;
            Engine.TellCameraEditor(Module1.CameraEditor_OnControlPointsChangedExternally);
            Engine.TellCameraEditor(Module1.CameraEditor_OnControlPointSelectionChangedExternally);
        }
    }

    internal static void FNTEdModeCamera_UpdateSelectedStaticCam(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        if (camera != null && camera.Kind == CameraKind.Static)
        {
            camera.StaticView = Engine.GetCameraMode(mode).Viewport;
        }
    }

    internal static void FNTEdModeCamera_CreateNewStaticCamera(FNTEdModeCamera* mode)
    {
        Engine.AddCamera(mode, CameraKind.Static);
    }

    internal static void FNTEdModeCamera_CreateNewFullyGuidedCamera(FNTEdModeCamera* mode)
    {
        Engine.AddCamera(mode, CameraKind.FullyGuided);
    }

    internal static void FNTEdModeCamera_CreateNewGuidedMovementLockedPoiCamera(FNTEdModeCamera* mode)
    {
        Engine.AddCamera(mode, CameraKind.GuidedMovementLockedPoi);
    }

    /// <summary>The selected camera goes with its splines; no camera is selected after.</summary>
    internal static void FNTEdModeCamera_DeleteSelectedCamera(FNTEdModeCamera* mode)
    {
        CameraModeRecord record = Engine.GetCameraMode(mode);
        record.Cameras.Remove(record.Selected);
        record.Selected = null;
        Engine.TellCameraEditor(Module1.CameraEditor_OnCameraSelectionChangedExternally);
    }

    /// <summary>Sends the selected camera to the running game.</summary>
    internal static void FNTEdModeCamera_RefreshRemotePropagation(FNTEdModeCamera* mode)
    {
        EdModeCamera camera = SelectedCam(mode);
        if (camera != null)
        {
            camera.RemotePropagations++;
        }
    }

    /// <summary>The selected camera's name, zero-terminated; "" when none is selected.</summary>
    internal static char* FNTEdModeCamera_GetSelectedCamName(FNTEdModeCamera* mode)
    {
        return (char*)Engine.GetSelectedCameraName(mode);
    }

    /// <summary>
    /// Makes the docked frame and its host panel, a child window, and shows them.
    /// </summary>
    internal static void WxNTCameraEditorHostWindow_Construct(WxNTCameraEditorHostWindow* self)
    {
        WindowRecord frame = Engine.GetWindow(self);
        frame.Width = 640;
        frame.Height = 240;
        frame.Shown = true;
        HWND__* panel = Engine.CreateWindowHandle((HWND__*)self, 0, 0, frame.Width, frame.Height);
        Engine.GetWindow(panel).Shown = true;
        self->HostPanel = (WxNTHostPanel*)panel;
    }

    /// <summary>The panel's window handle: in the stand-in, a host panel is its own window.</summary>
    internal static HWND__* WxNTHostPanel_GetHandle(WxNTHostPanel* panel)
    {
        return (HWND__*)panel;
    }

    /// <summary>Registers the handler for the editor's change events.</summary>
    internal static void ConstructCameraEditorCallbackHandler(CameraEditorCallbackHandler* handler)
    {
        Engine.RegisterCameraEditorHandler(handler);
    }

    internal static void DestructCameraEditorCallbackHandler(CameraEditorCallbackHandler* handler)
    {
        Engine.UnregisterCameraEditorHandler(handler);
    }
}
