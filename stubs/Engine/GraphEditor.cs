// Stand-in of the native host's side of the graph editor (not the host's code): the native graphs
// behind INTGraphEditor_Graph_Interface, INTGraphEditor_Node_Interface and
// INTGraphEditor_Link_Interface, each holding its UObject; the natives the plug-in calls on them
// (the calls Module1's Stub* functions show, plus making, adding and removing nodes and links, and
// the host's checks and rebuild); the editor's host window with its panel and property window,
// and its data-changed callback handler. A graph lists its nodes and its root; a node its
// outgoing links, X, Y, friendly and group name; a link its target (null for an empty link) and
// friendly name. Engine sets graphs up and holds the browser selection that "add existing node"
// takes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe struct INTGraphEditor_Graph_Interface
{
    public UObject* Object;

    /// <summary>INTGraphEditor_Node_Interface*, in graph order.</summary>
    public TArray Nodes;

    public INTGraphEditor_Node_Interface* RootNode;

    /// <summary>UClass* of the node types the graph takes; a node type's id is its index.</summary>
    public TArray NodeClasses;
}

internal unsafe struct INTGraphEditor_Node_Interface
{
    public UObject* Object;

    /// <summary>INTGraphEditor_Link_Interface*, the node's outgoing links in order.</summary>
    public TArray Links;

    public float X;

    public float Y;

    public FString FriendlyName;

    public FString GroupName;
}

internal unsafe struct INTGraphEditor_Link_Interface
{
    public UObject* Object;

    public INTGraphEditor_Node_Interface* Target;

    public FString FriendlyName;
}

/// <summary>
/// The plug-in's record of a node or link that is out of its graph (removed, or made and not yet
/// added): the index it had in its list, -1 for one made outside it.
/// </summary>
internal struct TransientData
{
    public int Index;
}

/// <summary>The objects a property window shows (TArray of UObject*).</summary>
internal struct ObjectSelection
{
    public TArray Objects;
}

internal struct WxPropertyWindowHost
{
    public TArray Objects;
}

/// <summary>
/// The graph editor's host frame (in the stand-in, its own window): the panel that holds the
/// editor's view and the property window beside it, at the offsets Module1 reads (the main window's
/// slot at 0x1b4 falls inside the 8-byte panel pointer on these machines and is not kept).
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x1c0)]
internal unsafe struct WxNTGraphEditorHostWindow
{
    [FieldOffset(0x1a8)]
    public int EditorId;

    [FieldOffset(0x1b0)]
    public WxNTHostPanel* HostPanel;

    [FieldOffset(0x1b8)]
    public WxPropertyWindowHost* PropertyWindow;
}

/// <summary>Registered for property changes; the editor id sits at offset 4, where Module1 reads it.</summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
internal struct NTGraphEditorCallbackHandler
{
    [FieldOffset(4)]
    public int Id;
}

internal static unsafe partial class Engine
{
    internal static readonly Dictionary<IntPtr, IntPtr> Graphs = new Dictionary<IntPtr, IntPtr>();

    /// <summary>The object selected in the host's browser; null when none.</summary>
    public static UObject* BrowserSelection;

    private static UClass* s_graphLinkClass;

    private static int s_graphObjectCount;

    internal static UClass* GraphLinkClass
    {
        get
        {
            if (s_graphLinkClass == null)
            {
                s_graphLinkClass = CreateClass("NTGraphEditor_Link", ObjectClass, 0);
            }
            return s_graphLinkClass;
        }
    }

    /// <summary>
    /// A graph object of that name and its empty native graph, taking nodes of the named classes
    /// (made when no class has the name).
    /// </summary>
    public static INTGraphEditor_Graph_Interface* CreateGraph(string name, params string[] nodeTypes)
    {
        var graph = (INTGraphEditor_Graph_Interface*)Module1.@new((uint)sizeof(INTGraphEditor_Graph_Interface));
        graph->Object = CreateObject(ObjectClass, name);
        foreach (string nodeType in nodeTypes)
        {
            UObject* nodeClass = FindObject(nodeType);
            if (nodeClass == null || GetClass(nodeClass) != s_classClass)
            {
                nodeClass = (UObject*)CreateClass(nodeType, ObjectClass, 0);
            }
            Module1.InsertPointer(&graph->NodeClasses, nodeClass, -1);
        }
        Graphs.Add((IntPtr)graph->Object, (IntPtr)graph);
        return graph;
    }

    internal static string NextGraphObjectName(UClass* objectClass)
    {
        return GetName((UObject*)objectClass) + "_" + s_graphObjectCount++;
    }

    /// <summary>The names of the objects whose object properties refer to the target.</summary>
    internal static List<string> FindReferencers(UObject* target)
    {
        var names = new List<string>();
        foreach (KeyValuePair<IntPtr, ObjectRecord> entry in s_records)
        {
            if (Module1.GetReferencedObjects((UObject*)entry.Key).Contains((IntPtr)target))
            {
                names.Add(entry.Value.Name);
            }
        }
        return names;
    }
}

unsafe internal partial class Module1
{
    /// <summary>The native graph behind the object; null when the object is no graph.</summary>
    internal static unsafe INTGraphEditor_Graph_Interface* GetGraphInterface(UObject* inObject)
    {
        IntPtr graph;
        return Engine.Graphs.TryGetValue((IntPtr)inObject, out graph) ? (INTGraphEditor_Graph_Interface*)graph : null;
    }

    // Graph.
    internal static unsafe UObject* GraphGetObject(INTGraphEditor_Graph_Interface* graph)
    {
        return graph->Object;
    }

    internal static unsafe int GraphGetNodeCount(INTGraphEditor_Graph_Interface* graph)
    {
        return graph->Nodes.Num;
    }

    internal static unsafe INTGraphEditor_Node_Interface* GraphGetNode(INTGraphEditor_Graph_Interface* graph, int index)
    {
        return (INTGraphEditor_Node_Interface*)GetPointer(&graph->Nodes, index);
    }

    internal static unsafe INTGraphEditor_Node_Interface* GraphGetRootNode(INTGraphEditor_Graph_Interface* graph)
    {
        return graph->RootNode;
    }

    internal static unsafe void GraphSetRootNode(INTGraphEditor_Graph_Interface* graph, INTGraphEditor_Node_Interface* node)
    {
        graph->RootNode = node;
    }

    internal static unsafe int GraphGetNodeClassCount(INTGraphEditor_Graph_Interface* graph)
    {
        return graph->NodeClasses.Num;
    }

    internal static unsafe UClass* GraphGetNodeClass(INTGraphEditor_Graph_Interface* graph, int nodeTypeId)
    {
        return (UClass*)GetPointer(&graph->NodeClasses, nodeTypeId);
    }

    /// <summary>
    /// A node of the class, its object in outer, out of the graph until inserted; its friendly
    /// name is its object's name.
    /// </summary>
    internal static unsafe INTGraphEditor_Node_Interface* GraphCreateNode(INTGraphEditor_Graph_Interface* graph, UClass* nodeClass, UObject* outer)
    {
        return NewNode(Engine.CreateObject(nodeClass, Engine.NextGraphObjectName(nodeClass), outer));
    }

    /// <summary>
    /// Why the browser selection cannot be added as a node of the class; empty when it can.
    /// </summary>
    internal static unsafe void GraphCanAddExistingNode(INTGraphEditor_Graph_Interface* graph, UClass* nodeClass, FString* reasonOut)
    {
        string reason = "";
        if (!Engine.IsA(Engine.BrowserSelection, nodeClass))
        {
            reason = "Select a " + Engine.GetName((UObject*)nodeClass) + " in the browser first.";
        }
        else
        {
            for (int i = 0; i < graph->Nodes.Num; i++)
            {
                if (GraphGetNode(graph, i)->Object == Engine.BrowserSelection)
                {
                    reason = Engine.GetName(Engine.BrowserSelection) + " is already in the graph.";
                }
            }
        }
        FString.Assign(reasonOut, reason);
    }

    /// <summary>A node over the browser selection, out of the graph; null when it cannot be added.</summary>
    internal static unsafe INTGraphEditor_Node_Interface* GraphCreateExistingNode(INTGraphEditor_Graph_Interface* graph, UClass* nodeClass)
    {
        FString reason;
        GraphCanAddExistingNode(graph, nodeClass, &reason);
        return reason.Chars.Num == 0 ? NewNode(Engine.BrowserSelection) : null;
    }

    /// <summary>Inserts the node at the index (past the end or -1: last); returns where it went.</summary>
    internal static unsafe int GraphInsertNode(INTGraphEditor_Graph_Interface* graph, INTGraphEditor_Node_Interface* node, int index)
    {
        return InsertPointer(&graph->Nodes, node, index);
    }

    /// <summary>Takes the node out of the list; returns the index it had, -1 when it was not there.</summary>
    internal static unsafe int GraphRemoveNode(INTGraphEditor_Graph_Interface* graph, INTGraphEditor_Node_Interface* node)
    {
        return RemovePointer(&graph->Nodes, node);
    }

    /// <summary>
    /// False, with the referencers named in the reason, when other objects refer to the node's
    /// object.
    /// </summary>
    internal static unsafe int GraphCanSafelyRemoveNode(INTGraphEditor_Graph_Interface* graph, INTGraphEditor_Node_Interface* node, FString* reasonOut)
    {
        List<string> referencers = Engine.FindReferencers(node->Object);
        FString.Assign(reasonOut, referencers.Count == 0 ? "" : "Referenced by " + string.Join(", ", referencers));
        return referencers.Count == 0 ? 1 : 0;
    }

    /// <summary>
    /// Mends the graph's structure: a node listed twice is kept once, a root out of the graph is
    /// dropped, and links to nodes out of the graph become empty links.
    /// </summary>
    internal static unsafe void GraphRebuild(INTGraphEditor_Graph_Interface* graph)
    {
        var nodes = new List<IntPtr>();
        for (int i = 0; i < graph->Nodes.Num; i++)
        {
            if (nodes.Contains((IntPtr)GraphGetNode(graph, i)))
            {
                TArray.Remove(&graph->Nodes, i--, 1);
            }
            else
            {
                nodes.Add((IntPtr)GraphGetNode(graph, i));
            }
        }
        if (!nodes.Contains((IntPtr)graph->RootNode))
        {
            graph->RootNode = null;
        }
        foreach (IntPtr node in nodes)
        {
            for (int i = 0; i < NodeGetLinkCount((INTGraphEditor_Node_Interface*)node); i++)
            {
                INTGraphEditor_Link_Interface* link = NodeGetLink((INTGraphEditor_Node_Interface*)node, i);
                if (!nodes.Contains((IntPtr)link->Target))
                {
                    link->Target = null;
                }
            }
        }
    }

    /// <summary>A link with no target, its object in outer, on no node until inserted.</summary>
    internal static unsafe INTGraphEditor_Link_Interface* GraphCreateLink(INTGraphEditor_Graph_Interface* graph, UObject* outer)
    {
        var link = (INTGraphEditor_Link_Interface*)@new((uint)sizeof(INTGraphEditor_Link_Interface));
        link->Object = Engine.CreateObject(Engine.GraphLinkClass, Engine.NextGraphObjectName(Engine.GraphLinkClass), outer);
        return link;
    }

    // Node.
    internal static unsafe UObject* NodeGetObject(INTGraphEditor_Node_Interface* node)
    {
        return node->Object;
    }

    internal static unsafe UClass* NodeGetClass(INTGraphEditor_Node_Interface* node)
    {
        return Engine.GetClass(node->Object);
    }

    internal static unsafe int NodeGetLinkCount(INTGraphEditor_Node_Interface* node)
    {
        return node->Links.Num;
    }

    internal static unsafe INTGraphEditor_Link_Interface* NodeGetLink(INTGraphEditor_Node_Interface* node, int index)
    {
        return (INTGraphEditor_Link_Interface*)GetPointer(&node->Links, index);
    }

    /// <summary>Inserts the link at the index (past the end or -1: last); returns where it went.</summary>
    internal static unsafe int NodeInsertLink(INTGraphEditor_Node_Interface* node, INTGraphEditor_Link_Interface* link, int index)
    {
        return InsertPointer(&node->Links, link, index);
    }

    /// <summary>Takes the link off the node; returns the index it had, -1 when it was not there.</summary>
    internal static unsafe int NodeRemoveLink(INTGraphEditor_Node_Interface* node, INTGraphEditor_Link_Interface* link)
    {
        return RemovePointer(&node->Links, link);
    }

    internal static unsafe float NodeGetX(INTGraphEditor_Node_Interface* node)
    {
        return node->X;
    }

    internal static unsafe float NodeGetY(INTGraphEditor_Node_Interface* node)
    {
        return node->Y;
    }

    internal static unsafe void NodeSetX(INTGraphEditor_Node_Interface* node, float x)
    {
        node->X = x;
    }

    internal static unsafe void NodeSetY(INTGraphEditor_Node_Interface* node, float y)
    {
        node->Y = y;
    }

    internal static unsafe FString* NodeGetFriendlyName(INTGraphEditor_Node_Interface* node)
    {
        return &node->FriendlyName;
    }

    internal static unsafe void NodeSetFriendlyName(INTGraphEditor_Node_Interface* node, FString* friendlyName)
    {
        AssignString(&node->FriendlyName, friendlyName);
    }

    internal static unsafe FString* NodeGetGroupName(INTGraphEditor_Node_Interface* node)
    {
        return &node->GroupName;
    }

    internal static unsafe void NodeSetGroupName(INTGraphEditor_Node_Interface* node, FString* groupName)
    {
        AssignString(&node->GroupName, groupName);
    }

    // Link.
    internal static unsafe UObject* LinkGetObject(INTGraphEditor_Link_Interface* link)
    {
        return link->Object;
    }

    internal static unsafe INTGraphEditor_Node_Interface* LinkGetTarget(INTGraphEditor_Link_Interface* link)
    {
        return link->Target;
    }

    internal static unsafe void LinkSetTarget(INTGraphEditor_Link_Interface* link, INTGraphEditor_Node_Interface* target)
    {
        link->Target = target;
    }

    internal static unsafe FString* LinkGetFriendlyName(INTGraphEditor_Link_Interface* link)
    {
        return &link->FriendlyName;
    }

    internal static unsafe void LinkSetFriendlyName(INTGraphEditor_Link_Interface* link, FString* friendlyName)
    {
        AssignString(&link->FriendlyName, friendlyName);
    }

    // Host window, property window and callback handler.

    /// <summary>
    /// Makes the editor's frame, not yet shown, with its host panel (a child window) and its
    /// property window.
    /// </summary>
    internal static unsafe void WxNTGraphEditorHostWindow_Construct(WxNTGraphEditorHostWindow* self, int editorId)
    {
        WindowRecord frame = Engine.GetWindow(self);
        frame.Width = 1024;
        frame.Height = 768;
        self->EditorId = editorId;
        self->HostPanel = (WxNTHostPanel*)Engine.CreateWindowHandle((HWND__*)self, 0, 0, 768, frame.Height);
        Engine.GetWindow(self->HostPanel).Shown = true;
        self->PropertyWindow = (WxPropertyWindowHost*)@new((uint)sizeof(WxPropertyWindowHost));
    }

    internal static unsafe void ObjectSelectionAdd(ObjectSelection* selection, UObject* obj)
    {
        InsertPointer(&selection->Objects, obj, -1);
    }

    /// <summary>The property window shows the selection's objects from now on.</summary>
    internal static unsafe void SetPropertyWindowObjects(WxPropertyWindowHost* propertyWindow, ObjectSelection* selection, uint expand)
    {
        TArray.Copy(&propertyWindow->Objects, &selection->Objects);
    }

    /// <summary>
    /// Registers the handler for property changes, for the editor id. The host hands each one to
    /// the plug-in's exported function.
    /// </summary>
    internal static unsafe void ConstructGraphEditorCallbackHandler(NTGraphEditorCallbackHandler* handler, int editorId)
    {
        handler->Id = editorId;
        Engine.RegisterCallback(ECallbackEventType.CALLBACK_ObjectPropertyChanged, (eventType, inObject) => OnDataChangedCallbackNTGraphEditor(handler, eventType, inObject));
    }

    private static unsafe INTGraphEditor_Node_Interface* NewNode(UObject* obj)
    {
        var node = (INTGraphEditor_Node_Interface*)@new((uint)sizeof(INTGraphEditor_Node_Interface));
        node->Object = obj;
        FString.Assign(&node->FriendlyName, Engine.GetName(obj));
        return node;
    }

    private static unsafe void* GetPointer(TArray* array, int index)
    {
        return *(void**)TArray.GetData(array, index);
    }

    internal static unsafe int InsertPointer(TArray* array, void* item, int index)
    {
        int last = TArray.Add(array, 1, sizeof(void*));
        if (index < 0 || index > last)
        {
            index = last;
        }
        for (int i = last; i > index; i--)
        {
            *(void**)TArray.GetData(array, i) = GetPointer(array, i - 1);
        }
        *(void**)TArray.GetData(array, index) = item;
        return index;
    }

    private static unsafe int RemovePointer(TArray* array, void* item)
    {
        for (int i = 0; i < array->Num; i++)
        {
            if (GetPointer(array, i) == item)
            {
                TArray.Remove(array, i, 1);
                return i;
            }
        }
        return -1;
    }
}
