// Stand-in of the native host's part of the anim notify editor (not the host's code): anim sets,
// anim sequences with their notify events and named layers, notifies and conditions as objects of
// classes with typed properties, skeletal meshes, the preview viewport client, the property window,
// and the editor's host window with its panel and callback handler, which hands the changes the
// host sends to the plug-in's exported function. Structs keep the raw offsets the
// plug-in reads (a sequence's notify events at +64, length at +100, layer names at +308 and ids at
// +320; a notify event's notify at +4; the viewport client's camera position at +20). Object
// natives (class, name, properties as text, construction, lookup) read and write the object model
// of Objects.cs. Engine sets sets, sequences, events and layers up; Module1 holds the natives.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Size = 24)]
internal unsafe struct UAnimSet
{
    [FieldOffset(0)]
    public AnimSequenceArray Sequences;

    [FieldOffset(12)]
    public FString PreviewSkelMeshName;
}

/// <summary>TArray of UAnimSequence*, read as m_Num and m_pElement.</summary>
[StructLayout(LayoutKind.Explicit, Size = 12)]
internal unsafe struct AnimSequenceArray
{
    [FieldOffset(0)]
    public TArray Array;

    [FieldOffset(4)]
    public int m_Num;

    public UAnimSequence** m_pElement
    {
        get
        {
            fixed (TArray* array = &Array)
            {
                return (UAnimSequence**)TArray.GetData(array, 0);
            }
        }
    }
}

[StructLayout(LayoutKind.Explicit, Size = 344)]
internal unsafe struct UAnimSequence
{
    [FieldOffset(64)]
    public NotifyEventArray Notifies;

    [FieldOffset(100)]
    public float SequenceLength;

    [FieldOffset(308)]
    public FStringArray LayerNames;

    [FieldOffset(320)]
    public IntArray LayerIds;

    /// <summary>Each layer's colour as ARGB, parallel to LayerIds; 0 until one is set.</summary>
    [FieldOffset(332)]
    public IntArray LayerColors;
}

[StructLayout(LayoutKind.Explicit, Size = 32)]
internal unsafe partial struct FAnimNotifyEvent
{
    [FieldOffset(0)]
    public float Time;

    [FieldOffset(4)]
    public UAnimNotify* Notify;

    [FieldOffset(12)]
    public FString Comment;

    [FieldOffset(24)]
    public float Duration;
}

/// <summary>
/// The notify classes' own data: the properties Name (FName at 0) and LayerId (int at 8), then the
/// mesh the editor previews the notify on.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
internal unsafe partial struct UAnimNotify
{
    [FieldOffset(16)]
    public USkeletalMesh* PreviewMesh;
}

/// <summary>
/// A notify that plays its child notify when its condition holds: the properties m_Notify at +80
/// and m_Condition, which on 64 bits cannot sit at +84 and is read by name.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 96)]
internal unsafe struct UNTAnimNotify_Conditional
{
    [FieldOffset(80)]
    public UAnimNotify* m_Notify;

    [FieldOffset(88)]
    public UNTAnimNotify_Condition* m_Condition;
}

internal struct UNTAnimNotify_Condition
{
}

internal struct USkeletalMesh
{
}

internal struct FVector
{
    public float X;
    public float Y;
    public float Z;
}

internal struct FRotator
{
    public int Pitch;
    public int Yaw;
    public int Roll;
}

/// <summary>The preview viewport: what it shows and plays, and its camera.</summary>
[StructLayout(LayoutKind.Explicit, Size = 120)]
internal unsafe struct NTAnimPreviewViewportClient
{
    [FieldOffset(20)]
    public FVector ViewLocation;

    [FieldOffset(32)]
    public FRotator ViewRotation;

    [FieldOffset(44)]
    public uint bLockCameraToMesh;

    [FieldOffset(48)]
    public uint bLoopPlayback;

    [FieldOffset(52)]
    public uint bShowFloor;

    [FieldOffset(56)]
    public uint bShowParticles;

    [FieldOffset(60)]
    public float StartTime;

    [FieldOffset(64)]
    public float CurrentTime;

    [FieldOffset(68)]
    public uint bPlaying;

    [FieldOffset(72)]
    public USkeletalMesh* Mesh;

    [FieldOffset(80)]
    public USkeletalMesh* ExtraMesh;

    [FieldOffset(88)]
    public UAnimSet* AnimSet;

    [FieldOffset(96)]
    public UAnimSequence* AnimSequence;

    [FieldOffset(104)]
    public HWND__* Window;

    /// <summary>Handed back with the viewport's key presses: the id of the editor that owns it.</summary>
    [FieldOffset(112)]
    public void* UserData;
}

/// <summary>The host's property window: whether it is shown and the objects it edits.</summary>
internal struct NTPropertyEditorFrame
{
    public uint bShown;
    public AnimNotifyArray Objects;
}

[StructLayout(LayoutKind.Explicit, Size = 8)]
internal struct AnimNotifyEditorCallbackHandler
{
    [FieldOffset(4)]
    public int Id;
}

/// <summary>
/// The editor's frame: the window that holds the editor's panel (the WPF control goes in the panel)
/// and the preview viewport.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 464)]
internal unsafe struct WxNTAnimNotifyHostWindow
{
    [FieldOffset(0x1a8)]
    public int EditorId;

    [FieldOffset(0x1b0)]
    public wxWindow* ContainerWindow;

    [FieldOffset(0x1b8)]
    public WxNTHostPanel* HostPanel;

    [FieldOffset(0x1c0)]
    public NTAnimPreviewViewportClient* PreviewViewportClient;
}

/// <summary>The host panel's size callback: the panel's new place and size, and the editor id.</summary>
[UnmanagedFunctionPointer(CallingConvention.StdCall)]
internal delegate void HostPanelResizedCallback(int x, int y, int width, int height, int editorId);

internal static unsafe partial class Engine
{
    private static UClass* s_animSetClass;
    private static UClass* s_animSequenceClass;
    private static UClass* s_animNotifyClass;
    private static UClass* s_conditionalNotifyClass;
    private static UClass* s_notifyConditionClass;
    private static UClass* s_skeletalMeshClass;
    private static int s_constructedObjects;
    internal static readonly Dictionary<IntPtr, CallbackEventHandler> AnimNotifyEditorHandlers = new Dictionary<IntPtr, CallbackEventHandler>();
    internal static readonly Dictionary<IntPtr, KeyValuePair<IntPtr, int>> PanelResizeCallbacks = new Dictionary<IntPtr, KeyValuePair<IntPtr, int>>();

    /// <summary>The text the host's clipboard holds.</summary>
    public static string ClipboardText = string.Empty;

    public static UClass* AnimSetClass
    {
        get { return s_animSetClass != null ? s_animSetClass : (s_animSetClass = CreateClass("AnimSet", ObjectClass, sizeof(UAnimSet))); }
    }

    public static UClass* AnimSequenceClass
    {
        get { return s_animSequenceClass != null ? s_animSequenceClass : (s_animSequenceClass = CreateClass("AnimSequence", ObjectClass, sizeof(UAnimSequence))); }
    }

    /// <summary>The base class of the notifies; notify types derive from it and add properties past its size.</summary>
    public static UClass* AnimNotifyClass
    {
        get
        {
            if (s_animNotifyClass == null)
            {
                s_animNotifyClass = CreateClass("AnimNotify", ObjectClass, sizeof(UAnimNotify));
                AddProperty(s_animNotifyClass, "Name", PropertyKind.Name, 0);
                AddProperty(s_animNotifyClass, "LayerId", PropertyKind.Int, 8);
            }
            return s_animNotifyClass;
        }
    }

    public static UClass* ConditionalNotifyClass
    {
        get
        {
            if (s_conditionalNotifyClass == null)
            {
                s_conditionalNotifyClass = CreateClass("NTAnimNotify_Conditional", AnimNotifyClass, sizeof(UNTAnimNotify_Conditional));
                AddProperty(s_conditionalNotifyClass, "m_Notify", PropertyKind.Object, 80);
                AddProperty(s_conditionalNotifyClass, "m_Condition", PropertyKind.Object, 88);
            }
            return s_conditionalNotifyClass;
        }
    }

    /// <summary>The base class of the conditions; condition types derive from it.</summary>
    public static UClass* NotifyConditionClass
    {
        get { return s_notifyConditionClass != null ? s_notifyConditionClass : (s_notifyConditionClass = CreateClass("NTAnimNotify_Condition", ObjectClass, 0)); }
    }

    public static UClass* SkeletalMeshClass
    {
        get { return s_skeletalMeshClass != null ? s_skeletalMeshClass : (s_skeletalMeshClass = CreateClass("SkeletalMesh", ObjectClass, 0)); }
    }

    /// <summary>
    /// A new object of the class, named after it and numbered; a "Name" property of the class holds
    /// the name too.
    /// </summary>
    public static UObject* ConstructObject(UClass* objectClass, UObject* outer)
    {
        string name = GetName((UObject*)objectClass) + "_" + s_constructedObjects++;
        UObject* obj = CreateObject(objectClass, name, outer);
        UProperty* nameProperty = FindProperty(objectClass, "Name");
        if (nameProperty != null && IsA((UObject*)nameProperty, PropertyClass(PropertyKind.Name)))
        {
            SetValue(obj, nameProperty, name);
        }
        return obj;
    }

    /// <summary>The objects of the class or of classes derived from it, in the order they were made.</summary>
    public static List<IntPtr> GetObjectsOfClass(UClass* objectClass)
    {
        List<IntPtr> objects = new List<IntPtr>();
        foreach (IntPtr obj in s_records.Keys)
        {
            if (IsA((UObject*)obj, objectClass))
            {
                objects.Add(obj);
            }
        }
        return objects;
    }

    public static UAnimSet* CreateAnimSet(string name, string previewMeshName)
    {
        UAnimSet* animSet = (UAnimSet*)CreateObject(AnimSetClass, name);
        FString.Assign(&animSet->PreviewSkelMeshName, previewMeshName);
        return animSet;
    }

    public static UAnimSequence* AddAnimSequence(UAnimSet* animSet, string name, float length)
    {
        UAnimSequence* sequence = (UAnimSequence*)CreateObject(AnimSequenceClass, name, (UObject*)animSet);
        sequence->SequenceLength = length;
        int index = TArray.Add(&animSet->Sequences.Array, 1, sizeof(UAnimSequence*));
        animSet->Sequences.m_pElement[index] = sequence;
        return sequence;
    }

    /// <summary>Appends an event that plays the notify at the time.</summary>
    public static FAnimNotifyEvent* AddNotifyEvent(UAnimSequence* sequence, UAnimNotify* notify, float time)
    {
        FAnimNotifyEvent* notifyEvent = Module1.GetArrayElement(&sequence->Notifies, TArray.Add(&sequence->Notifies.Array, 1, sizeof(FAnimNotifyEvent)));
        notifyEvent->Notify = notify;
        notifyEvent->Time = time;
        return notifyEvent;
    }

    public static void AddLayer(UAnimSequence* sequence, string name, int id)
    {
        FString.Assign(Module1.GetArrayElement(&sequence->LayerNames, TArray.Add(&sequence->LayerNames.Array, 1, sizeof(FString))), name);
        *Module1.GetArrayElement(&sequence->LayerIds, TArray.Add(&sequence->LayerIds.Array, 1, sizeof(int))) = id;
        TArray.Add(&sequence->LayerColors.Array, 1, sizeof(int));
    }

    /// <summary>The host moves or resizes an editor's panel: the panel's size callback hears of it.</summary>
    public static void ResizeHostPanel(WxNTHostPanel* panel, int x, int y, int width, int height)
    {
        WindowsFunctions.SetWindowPos(panel, IntPtr.Zero, x, y, width, height, WindowsFunctions.SWP_NOZORDER);
        KeyValuePair<IntPtr, int> callback;
        if (PanelResizeCallbacks.TryGetValue((IntPtr)panel, out callback))
        {
            ((HostPanelResizedCallback)Marshal.GetDelegateForFunctionPointer(callback.Key, typeof(HostPanelResizedCallback)))(x, y, width, height, callback.Value);
        }
    }
}

unsafe internal partial class Module1
{
    // Objects, classes and properties.
    internal static unsafe UClass* UObject_GetClass(UObject* obj)
    {
        return Engine.GetClass(obj);
    }

    /// <summary>The class's properties by index, inherited ones first; null past the last.</summary>
    internal static unsafe UProperty* UClass_GetProperty(UClass* objectClass, int index)
    {
        return Engine.GetProperty(objectClass, index);
    }

    internal static unsafe int UClass_IsChildOf(UClass* objectClass, UClass* someBase)
    {
        return Engine.IsChildOf(objectClass, someBase) ? 1 : 0;
    }

    internal static unsafe string UProperty_GetMetaData(UProperty* property)
    {
        return Engine.GetMetaData(property);
    }

    internal static unsafe int UProperty_GetOffset(UProperty* property)
    {
        return Engine.GetPropertyOffset(property);
    }

    /// <summary>The property's value in the object as text.</summary>
    internal static unsafe string UProperty_ExportText(UProperty* property, UObject* obj)
    {
        return Engine.GetValue(obj, property);
    }

    /// <summary>Sets the property's value in the object from text; 0, and nothing set, when the text does not fit.</summary>
    internal static unsafe int UProperty_ImportText(UProperty* property, UObject* obj, string text)
    {
        return Engine.SetValue(obj, property, text) ? 1 : 0;
    }

    /// <summary>The class of that name; null if none.</summary>
    internal static unsafe UClass* StaticFindClass(string name)
    {
        UObject* found = Engine.FindObject(name);
        return Engine.IsA(found, UClass_StaticClass()) ? (UClass*)found : null;
    }

    internal static unsafe UObject* StaticConstructObject(UClass* objectClass, UObject* outer)
    {
        return Engine.ConstructObject(objectClass, outer);
    }

    /// <summary>The object of the class with that name, once loaded; null if there is none.</summary>
    internal static unsafe UObject* StaticLoadObject(UClass* objectClass, string name)
    {
        UObject* found = Engine.FindObject(name);
        return Engine.IsA(found, objectClass) ? found : null;
    }

    /// <summary>The objects of the class and of the classes derived from it.</summary>
    internal static unsafe List<IntPtr> GetObjectsOfClass(UClass* objectClass)
    {
        return Engine.GetObjectsOfClass(objectClass);
    }

    internal static unsafe UClass* UClass_StaticClass()
    {
        return Engine.GetClass((UObject*)Engine.ObjectClass);
    }

    internal static unsafe UClass* UAnimSet_StaticClass()
    {
        return Engine.AnimSetClass;
    }

    internal static unsafe UClass* USkeletalMesh_StaticClass()
    {
        return Engine.SkeletalMeshClass;
    }

    internal static unsafe UClass* UAnimNotify_StaticClass()
    {
        return Engine.AnimNotifyClass;
    }

    internal static unsafe UClass* UNTAnimNotify_Condition_StaticClass()
    {
        return Engine.NotifyConditionClass;
    }

    /// <summary>The class of the conditional notifies.</summary>
    internal static unsafe UClass* UNTAnimNotify_Conditional_StaticClass()
    {
        return Engine.ConditionalNotifyClass;
    }

    /// <summary>The mesh the property window offers the notify's bones and sockets from.</summary>
    internal static unsafe void UAnimNotify_SetPreviewMesh(UAnimNotify* notify, USkeletalMesh* mesh)
    {
        notify->PreviewMesh = mesh;
    }

    internal static string appClipboardPaste()
    {
        return Engine.ClipboardText;
    }

    // The preview viewport client. Flags are 1 for true.
    internal static unsafe uint NTAnimPreviewViewportClient_LockCameraToMesh(NTAnimPreviewViewportClient* client)
    {
        return client->bLockCameraToMesh;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetLockCameraToMesh(NTAnimPreviewViewportClient* client, uint value)
    {
        client->bLockCameraToMesh = value;
    }

    internal static unsafe uint NTAnimPreviewViewportClient_LoopPlayback(NTAnimPreviewViewportClient* client)
    {
        return client->bLoopPlayback;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetLoopPlayback(NTAnimPreviewViewportClient* client, uint value)
    {
        client->bLoopPlayback = value;
    }

    internal static unsafe uint NTAnimPreviewViewportClient_ShowFloor(NTAnimPreviewViewportClient* client)
    {
        return client->bShowFloor;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetShowFloor(NTAnimPreviewViewportClient* client, uint value)
    {
        client->bShowFloor = value;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetShowParticles(NTAnimPreviewViewportClient* client, uint value)
    {
        client->bShowParticles = value;
    }

    internal static unsafe float NTAnimPreviewViewportClient_GetStartTime(NTAnimPreviewViewportClient* client)
    {
        return client->StartTime;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetStartTime(NTAnimPreviewViewportClient* client, float time)
    {
        client->StartTime = time;
    }

    internal static unsafe float NTAnimPreviewViewportClient_GetCurrentTime(NTAnimPreviewViewportClient* client)
    {
        return client->CurrentTime;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetCurrentTime(NTAnimPreviewViewportClient* client, float time)
    {
        client->CurrentTime = time;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetMesh(NTAnimPreviewViewportClient* client, USkeletalMesh* mesh)
    {
        client->Mesh = mesh;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetExtraMesh(NTAnimPreviewViewportClient* client, USkeletalMesh* mesh)
    {
        client->ExtraMesh = mesh;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetAnimSet(NTAnimPreviewViewportClient* client, UAnimSet* animSet)
    {
        client->AnimSet = animSet;
    }

    internal static unsafe void NTAnimPreviewViewportClient_SetAnimSequence(NTAnimPreviewViewportClient* client, UAnimSequence* sequence)
    {
        client->AnimSequence = sequence;
    }

    internal static unsafe void NTAnimPreviewViewportClient_Play(NTAnimPreviewViewportClient* client)
    {
        client->bPlaying = 1;
    }

    internal static unsafe void NTAnimPreviewViewportClient_Pause(NTAnimPreviewViewportClient* client)
    {
        client->bPlaying = 0;
    }

    internal static unsafe void NTAnimPreviewViewportClient_Stop(NTAnimPreviewViewportClient* client)
    {
        client->bPlaying = 0;
    }

    internal static unsafe uint NTAnimPreviewViewportClient_IsPlaying(NTAnimPreviewViewportClient* client)
    {
        return client->bPlaying;
    }

    internal static unsafe void FVector_Init(FVector* vector, float x, float y, float z)
    {
        vector->X = x;
        vector->Y = y;
        vector->Z = z;
    }

    // The property window.
    internal static unsafe NTPropertyEditorFrame* NTPropertyEditorFrame_Create()
    {
        return (NTPropertyEditorFrame*)@new((uint)sizeof(NTPropertyEditorFrame));
    }

    internal static unsafe uint NTPropertyEditorFrame_IsShown(NTPropertyEditorFrame* frame)
    {
        return frame->bShown;
    }

    internal static unsafe void NTPropertyEditorFrame_Show(NTPropertyEditorFrame* frame, uint show)
    {
        frame->bShown = show;
    }

    /// <summary>The window edits the objects in the array from now on.</summary>
    internal static unsafe void NTPropertyEditorFrame_SetObjects(NTPropertyEditorFrame* frame, AnimNotifyArray* objects)
    {
        frame->Objects.Array.Num = 0;
        for (int i = 0; i < objects->Array.Num; i++)
        {
            *GetArrayElement(&frame->Objects, TArray.Add(&frame->Objects.Array, 1, sizeof(UAnimNotify*))) = *GetArrayElement(objects, i);
        }
    }

    internal static unsafe void NTPropertyEditorFrame_Destroy(NTPropertyEditorFrame* frame)
    {
        delete(frame);
    }

    // The editor's host window, panel and callback handler.

    /// <summary>
    /// Opens the editor's frame, shown, with its panel and its preview viewport (whose key presses
    /// carry the editor id).
    /// </summary>
    internal static unsafe WxNTAnimNotifyHostWindow* WxNTAnimNotifyHostWindow_Create(int editorId)
    {
        WxNTAnimNotifyHostWindow* hostWindow = (WxNTAnimNotifyHostWindow*)@new((uint)sizeof(WxNTAnimNotifyHostWindow));
        SetWindowPos((HWND__*)hostWindow, null, 0, 0, 1024, 768, WindowsFunctions.SWP_NOZORDER);
        hostWindow->EditorId = editorId;
        hostWindow->ContainerWindow = (wxWindow*)Engine.CreateWindowHandle((HWND__*)hostWindow, 0, 0, 1024, 768);
        hostWindow->HostPanel = (WxNTHostPanel*)Engine.CreateWindowHandle((HWND__*)hostWindow->ContainerWindow, 0, 0, 1024, 768);
        NTAnimPreviewViewportClient* client = (NTAnimPreviewViewportClient*)@new((uint)sizeof(NTAnimPreviewViewportClient));
        client->Window = Engine.CreateWindowHandle((HWND__*)hostWindow->ContainerWindow, 0, 0, 320, 240);
        client->UserData = (void*)(IntPtr)editorId;
        hostWindow->PreviewViewportClient = client;
        ShowWindow((HWND__*)hostWindow, 1);
        return hostWindow;
    }

    /// <summary>
    /// The panel calls back with its place and size whenever they change, and once now.
    /// </summary>
    internal static unsafe void WxNTHostPanel_SetResizeCallback(WxNTHostPanel* panel, IntPtr callback, int editorId)
    {
        Engine.PanelResizeCallbacks[(IntPtr)panel] = new KeyValuePair<IntPtr, int>(callback, editorId);
        WindowRecord window = Engine.GetWindow(panel);
        Engine.ResizeHostPanel(panel, window.X, window.Y, window.Width, window.Height);
    }

    /// <summary>
    /// A handler that hands each change of an object's properties to the plug-in's exported
    /// function.
    /// </summary>
    internal static unsafe AnimNotifyEditorCallbackHandler* AnimNotifyEditorCallbackHandler_Create(int editorId)
    {
        AnimNotifyEditorCallbackHandler* handler = (AnimNotifyEditorCallbackHandler*)@new((uint)sizeof(AnimNotifyEditorCallbackHandler));
        handler->Id = editorId;
        CallbackEventHandler send = (eventType, inObject) => OnAnimNotifyCallback(handler, eventType, inObject);
        Engine.AnimNotifyEditorHandlers.Add((IntPtr)handler, send);
        Engine.RegisterCallback(ECallbackEventType.CALLBACK_ObjectPropertyChanged, send);
        return handler;
    }

    internal static unsafe void AnimNotifyEditorCallbackHandler_Destroy(AnimNotifyEditorCallbackHandler* handler)
    {
        Engine.UnregisterCallback(Engine.AnimNotifyEditorHandlers[(IntPtr)handler]);
        Engine.AnimNotifyEditorHandlers.Remove((IntPtr)handler);
        delete(handler);
    }
}
