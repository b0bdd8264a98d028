/*
 * Static helpers that let native editor code reach managed tool windows, and that read or write
 * fields of native objects at fixed byte offsets. Host windows, callback handlers and graph, node
 * and link records are accessed through pointer arithmetic, so each offset must match the native
 * layout of the type being cast. Editor callbacks go either to the camera editor singleton or to a
 * graph editor found by the id stored at offset 4 of its handler. The MassiveLods page keeps its
 * managed object behind a GCHandle slot at offset 4 of the native page, and every page method
 * reaches the managed object through that slot. Vector, version and flag statics stay at their
 * defaults until their Init methods run, and the Destroy and Delete methods tear objects down
 * through a base type, with Delete also freeing memory when bit 0 of flags is set.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using JalraRia.QuariTo.CameraEditor;
using JalraRia.QuariTo.GraphEditor;
using JalraRia.SybeRel.SoundBankMiner;

internal partial class Module1
{
    // Methods
    internal static unsafe wxWindow* GetAnimNotifyMainWindow(WxNTAnimNotifyHostWindow* self)
    {
        // Reads the window pointer stored at byte 0x1b0 of the anim notify host. The host panel is
        // at 0x1b4 and the side window at 440 (0x1b8), so the three pointer slots sit 4 bytes
        // apart, which matches a 4-byte pointer size.
        return *((wxWindow**) ((byte*) self + 0x1b0));
    }

    internal static unsafe WxNTHostPanel* GetAnimNotifyHostPanel(WxNTAnimNotifyHostWindow* self)
    {
        // The host panel pointer is the slot 4 bytes after the main window slot read by
        // GetAnimNotifyMainWindow.
        return *((WxNTHostPanel**) ((byte*) self + 0x1b4));
    }

    internal static unsafe wxWindow* GetAnimNotifySideWindow(WxNTAnimNotifyHostWindow* self)
    {
        // 440 decimal is 0x1b8, the slot right after the host panel pointer at 0x1b4.
        return *((wxWindow**) ((byte*) self + 440));
    }

    internal static unsafe void DestroyExportObjectInnerContext(FExportObjectInnerContext* self)
    {
        // The whole context is cast to ExportObjectState, so the state begins at offset 0 and its
        // destroy helper receives the same address.
        DestroyExportObjectState(((ExportObjectState*) self));
    }

    internal static void CreateCameraEditor()
    {
        // This and the next four entry points forward straight to static members of
        // NTCameraEditorFactory and keep no state in this class. Creation and destruction
        // therefore go through the factory, and the factory decides what happens on a repeat call.
        NTCameraEditorFactory.CreateInstance();
    }

    internal static void DestroyCameraEditor()
    {
        NTCameraEditorFactory.DestroyInstance();
    }

    internal static void NotifyCameraSelectionChanged()
    {
        // External change notices carry no data: the factory method receives no arguments from
        // here, so it must find what changed on its own.
        NTCameraEditorFactory.OnCameraSelectionChangedExternally();
    }

    internal static void NotifyControlPointsChanged()
    {
        NTCameraEditorFactory.OnControlPointsChangedExternally();
    }

    internal static void NotifyControlPointSelectionChanged()
    {
        NTCameraEditorFactory.OnControlPointSelectionChangedExternally();
    }

    internal static void NotifyScrubProgressChanged()
    {
        NTCameraEditorFactory.OnScrubProgressChangedExternally();
    }

    internal static void OnHostWindowActivatedCallbackCameraEditor(int editorId, [MarshalAs(UnmanagedType.U1)] bool active)
    {
        // Instance is null when no camera editor currently exists. In that case the activation
        // change is dropped instead of being queued for later.
        NTCameraEditor instance = NTCameraEditorFactory.Instance;
        if (instance == null)
        {
            return;
        }
        // A true flag routes to OnHostWindowActivated and false to OnHostWindowDeactivated, so
        // each window focus change reaches exactly one of the two handlers.
        if (active)
        {
            instance.OnHostWindowActivated();
        }
        else
        {
            instance.OnHostWindowDeactivated();
        }
    }

    internal static unsafe void OnCameraEditorCallback(CameraEditorCallbackHandler* self, ECallbackEventType editorEvent, UObject* inObject)
    {
        NTCameraEditor instance = NTCameraEditorFactory.Instance;
        if (instance != null)
        {
            // Both editorEvent and inObject are ignored. Every callback, whatever its type, makes
            // the existing editor reload through OnDataChangedExternally(false), and with no
            // editor the call does nothing.
            instance.OnDataChangedExternally(false);
        }
    }

    internal static unsafe wxWindow* GetCameraEditorWindow(WxNTCameraEditorHostWindow* self)
    {
        // The camera host window is used as its own wxWindow: the pointer comes back unchanged,
        // which requires the wxWindow part to start at offset 0.
        return (wxWindow*) self;
    }

    internal static unsafe WxNTHostPanel* GetCameraEditorHostPanel(WxNTCameraEditorHostWindow* self)
    {
        // The camera host panel pointer is at 0x1ac. That is 4 bytes past the 0x1a8 offset that
        // GetHostWindowId reads on WxNTHostWindow.
        return *((WxNTHostPanel**) ((byte*) self + 0x1ac));
    }

    internal static unsafe int GetCallbackHandlerEditorId(NTExternalCallbackHandler* self)
    {
        // The editor id is the int at offset 4. OnGraphEditorCallback reads the same offset
        // directly from its own handler type to find its editor.
        return *((int*) ((byte*) self + 4));
    }

    internal static unsafe int GetHostWindowId(WxNTHostWindow* self)
    {
        // Reads the int id at 0x1a8 of the host window, just before the camera panel pointer slot
        // at 0x1ac.
        return *((int*) ((byte*) self + 0x1a8));
    }

    internal static unsafe void SetPropertyWindowObjectArray(WxPropertyWindowHost* propertyWindow, ObjectSelection* actualObjectSelection)
    {
        // Forwards the selection with the fixed third argument 1u, so callers cannot choose any
        // other value for it.
        SetPropertyWindowObjects(propertyWindow, actualObjectSelection, 1u);
    }

    internal static unsafe void OnGraphEditorCallback(NTGraphEditorCallbackHandler* self, ECallbackEventType editorEvent, UObject* inObject)
    {
        // Only property-change events are acted on; every other event type returns without any
        // lookup.
        if (editorEvent == ECallbackEventType.CALLBACK_ObjectPropertyChanged)
        {
            // The editor id at offset 4 of the handler selects which graph editor to notify,
            // because several graph editors can exist at once, unlike the single camera editor.
            Editor editor = EditorFactory.FindInstance(*((int*) ((byte*) self + 4)));
            // FindInstance gives null when no editor has that id, for example after
            // OnHostWindowDestroyedCallbackGraphEditor removed it. The change is then ignored.
            if (editor != null)
            {
                // Unlike the camera path, the changed object is passed on, so the graph editor can
                // react to that one object only.
                editor.OnDataChangedExternally(inObject);
            }
        }
    }

    internal static unsafe void DestroyObjectDuplicationParameters(FObjectDuplicationParameters* self)
    {
        // The duplication state begins 40 bytes into the parameters block. Only that part is
        // destroyed here, and the bytes before it are not touched.
        DestroyDuplicationState(((DuplicationState*) ((byte*) self + 40)));
    }

    internal static void OnHostWindowDestroyedCallbackGraphEditor(int editorId)
    {
        // Removes the editor registered under editorId. After this, callbacks carrying that id
        // find nothing in OnGraphEditorCallback and are ignored.
        EditorFactory.DestroyInstance(editorId);
    }

    internal static unsafe void* DeleteSelectionElement(ObjectSelectionSet.FElement* self, uint flags)
    {
        // The element's ObjectSelection starts at offset 4, after a leading 4-byte field.
        DestroyObjectSelection((ObjectSelection*) ((byte*) self + 4));
        // The low bit of flags asks for the storage to be freed as well. When it is clear, the
        // object is only torn down in place and its memory belongs to the caller. self is returned
        // either way.
        if ((flags & 1) != 0)
        {
            delete(self);
        }
        return self;
    }

    /// <summary>
    /// Copies field by field instead of as one block: ints at offsets 0, 8, 12 and 16, and a single
    /// byte at offset 4. Bytes 5 to 7 of self are left as they were, and the entries at 20 go
    /// through their own helper.
    /// </summary>
    [SpecialName]
    internal static unsafe FNTLeaderboardResult* AssignLeaderboardResult(FNTLeaderboardResult* self, FNTLeaderboardResult* source)
    {
        *((int*) self) = (*((int*) source));
        *((byte*) self + 4) = (*((byte*) source + 4));
        *((int*) ((byte*) self + 8)) = (*((int*) ((byte*) source + 8)));
        *((int*) ((byte*) self + 12)) = (*((int*) ((byte*) source + 12)));
        *((int*) ((byte*) self + 0x10)) = (*((int*) ((byte*) source + 0x10)));
        // Entries at offset 20 go through CopyLeaderboardEntries instead of a raw copy, so that
        // the entry list is copied by its own helper rather than duplicated byte by byte. self is
        // returned to allow chained assignment.
        CopyLeaderboardEntries((LeaderboardEntries*) ((byte*) self + 20), (LeaderboardEntries*) ((byte*) source + 20));
        return self;
    }

    /// <summary>
    /// Each register keeps its type's default value until its Init method below runs, so every Init
    /// must be called before the register is read. VectorOne and VectorOnes end up holding the same
    /// four 1s.
    /// </summary>
    internal static VectorRegister VectorZero, VectorOne, Vector0001, VectorTinyThreshold, VectorHundredth, VectorNegateW,
        VectorHalf, VectorNegateXyz, VectorNegateYw, VectorNegateZw, VectorNegateXw, VectorSmallNumber, VectorOnes;

    /// <summary>
    /// System.Version is a class, so each field stays null until its Init method runs.
    /// SdkVersion2_3_3_1 and ClientVersion2_3_3_1 get equal values but are separate objects.
    /// </summary>
    internal static System.Version SdkVersion2_3_3_1, SdkVersion2_3_3_0, SdkVersion2_2_0_0, ClientVersion2_3_3_1,
        SdkVersion2_3_0_0, SdkVersion2_3_1_32, SdkVersion2_3_2_32;

    /// <summary>
    /// Starts false and is set to true only by InitNodeTestsFlag; nothing here sets it back to
    /// false.
    /// </summary>
    internal static bool NodeTestsFlag;

    internal static void InitVectorZero()
    {
        // Each Init method fills one static field by passing four floats to MakeVectorRegister and
        // overwrites whatever that field held. Running one again rebuilds the same value.
        VectorZero = MakeVectorRegister(0f, 0f, 0f, 0f);
    }

    internal static void InitVectorOne()
    {
        VectorOne = MakeVectorRegister(1f, 1f, 1f, 1f);
    }

    internal static void InitVector0001()
    {
        Vector0001 = MakeVectorRegister(0f, 0f, 0f, 1f);
    }

    internal static void InitVectorTinyThreshold()
    {
        // 1E-08 in every lane. VectorSmallNumber uses 1E-05, so it is 1000 times larger than this
        // threshold.
        VectorTinyThreshold = MakeVectorRegister(1E-08f, 1E-08f, 1E-08f, 1E-08f);
    }

    internal static void InitVectorHundredth()
    {
        // 0.01 in every lane, one hundredth, just as the name says.
        VectorHundredth = MakeVectorRegister(0.01f, 0.01f, 0.01f, 0.01f);
    }

    internal static void InitVectorNegateW()
    {
        // -1 is only in the fourth argument, the opposite sign pattern of VectorNegateXyz.
        VectorNegateW = MakeVectorRegister(1f, 1f, 1f, -1f);
    }

    internal static void InitVectorHalf()
    {
        VectorHalf = MakeVectorRegister(0.5f, 0.5f, 0.5f, 0.5f);
    }

    internal static void InitVectorNegateXyz()
    {
        // -1 in the first three arguments and 1 in the fourth.
        VectorNegateXyz = MakeVectorRegister(-1f, -1f, -1f, 1f);
    }

    internal static void InitVectorNegateYw()
    {
        // -1 in the second and fourth arguments.
        VectorNegateYw = MakeVectorRegister(1f, -1f, 1f, -1f);
    }

    internal static void InitVectorNegateZw()
    {
        // -1 in the third and fourth arguments.
        VectorNegateZw = MakeVectorRegister(1f, 1f, -1f, -1f);
    }

    internal static void InitVectorNegateXw()
    {
        // -1 in the first and fourth arguments, and 1 in the middle two.
        VectorNegateXw = MakeVectorRegister(-1f, 1f, 1f, -1f);
    }

    internal static void InitVectorSmallNumber()
    {
        // 1E-05 in every lane, which is larger than VectorTinyThreshold.
        VectorSmallNumber = MakeVectorRegister(1E-05f, 1E-05f, 1E-05f, 1E-05f);
    }

    internal static void InitVectorOnes()
    {
        // Same four 1s as VectorOne, but held in a separate field with its own initializer.
        VectorOnes = MakeVectorRegister(1f, 1f, 1f, 1f);
    }

    internal static void InitSdkVersion2_3_3_1()
    {
        // Each version Init builds a four-part value with MakeVersion in major, minor, build,
        // revision argument order and stores it in its field.
        SdkVersion2_3_3_1 = MakeVersion(2, 3, 3, 1);
    }

    internal static void InitSdkVersion2_3_3_0()
    {
        SdkVersion2_3_3_0 = MakeVersion(2, 3, 3, 0);
    }

    internal static void InitSdkVersion2_2_0_0()
    {
        SdkVersion2_2_0_0 = MakeVersion(2, 2, 0, 0);
    }

    internal static void InitClientVersion2_3_3_1()
    {
        // Same four parts as SdkVersion2_3_3_1, but kept in its own field.
        ClientVersion2_3_3_1 = MakeVersion(2, 3, 3, 1);
    }

    internal static void InitSdkVersion2_3_0_0()
    {
        SdkVersion2_3_0_0 = MakeVersion(2, 3, 0, 0);
    }

    internal static void InitSdkVersion2_3_1_32()
    {
        // 0x20 is 32, the last part of the field name.
        SdkVersion2_3_1_32 = MakeVersion(2, 3, 1, 0x20);
    }

    internal static void InitSdkVersion2_3_2_32()
    {
        SdkVersion2_3_2_32 = MakeVersion(2, 3, 2, 0x20);
    }

    internal static int IndexOfNode(List<Node> list, Node searchItem)
    {
        // index counts the items already passed, so it equals the position of the current item
        // when a match is found.
        int index = 0;
        using (List<Node>.Enumerator enumerator = list.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                // Matches by reference identity, not Equals. An equal but separate Node is not
                // found, and a null searchItem matches the first null entry. For example,
                // searching [a, b, a] for a returns 0.
                if (ReferenceEquals(enumerator.Current, searchItem))
                {
                    return index;
                }
                index += 1;
            }
        }
        // Returns -1 when the list is empty or holds no matching reference. A null list fails
        // earlier, at GetEnumerator.
        return -1;
    }

    internal static unsafe wxWindow* GetGraphEditorMainWindow(WxNTGraphEditorHostWindow* self)
    {
        // On the graph host the main window is at 0x1b4 and the host panel at 0x1b0, the reverse
        // of the anim notify host order.
        return *((wxWindow**) ((byte*) self + 0x1b4));
    }

    internal static unsafe WxNTHostPanel* GetGraphEditorHostPanel(WxNTGraphEditorHostWindow* self)
    {
        return *((WxNTHostPanel**) ((byte*) self + 0x1b0));
    }

    internal static unsafe WxPropertyWindowHost* GetGraphEditorPropertyWindow(WxNTGraphEditorHostWindow* self)
    {
        // The property window pointer is at 440 (0x1b8), right after the main window slot.
        return *((WxPropertyWindowHost**) ((byte*) self + 440));
    }

    internal static unsafe void SerializeGraphEditorHostWindow(WxNTGraphEditorHostWindow* self, FArchive* ar)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetTestResultsFlag(UnitTest.TestResults* self)
    {
        // Any nonzero byte at offset 0x10 counts as true. Only zero gives false.
        return *((byte*) self + 0x10) != 0;
    }

    internal static unsafe INTGraphEditor_Node_Interface* StubGraphGetRootNode(StubActualGraph* self)
    {
        // The root node pointer sits at offset 20 of the graph, and StubGraphSetRootNode writes
        // the same slot.
        return *((INTGraphEditor_Node_Interface**) ((byte*) self + 20));
    }

    /// <summary>
    /// Overwrites the root pointer at offset 20 and does not release or check the node that was
    /// there before.
    /// </summary>
    internal static unsafe void StubGraphSetRootNode(StubActualGraph* self, INTGraphEditor_Node_Interface* node)
    {
        *((INTGraphEditor_Node_Interface**) ((byte*) self + 20)) = node;
    }

    internal static unsafe void StubGraphGetNodes(StubActualGraph* self, StubNodeList* nodesOut)
    {
        // The node list lives at offset 8 of the graph, and StubGraphClearNodes empties the same
        // list.
        int index = 0;
        StubNodeList* nodesIn = (StubNodeList*) ((byte*) self + 8);
        // The count check before the do-while keeps an empty list from reading index 0. With three
        // nodes, indices 0, 1 and 2 are appended in order.
        if (0 < StubNodeListCount(nodesIn))
        {
            do
            {
                // Appends to nodesOut without clearing it first, so nodes the caller already had
                // stay in front.
                StubNodeListAdd(nodesOut, StubNodeListGet(nodesIn, index));
                index += 1;
            }
            while (index < StubNodeListCount(nodesIn));
        }
    }

    internal static unsafe void StubGraphClearNodes(StubActualGraph* self)
    {
        // Empties the same offset-8 list that StubGraphGetNodes copies from, passing a fixed
        // second argument of 0.
        StubNodeListEmpty(((StubNodeList*) ((byte*) self + 8)), 0);
    }

    internal static unsafe UObject* StubGraphGetObject(StubActualGraph* self)
    {
        // The object pointer is at offset 4 here, and StubNodeGetObject and StubLinkGetObject read
        // the same offset on their own types.
        return *((UObject**) ((byte*) self + 4));
    }

    internal static unsafe UClass* StubNodeGetClass(StubActualNode* self)
    {
        // Returns null for every node, whatever self holds.
        return null;
    }

    internal static unsafe void StubNodeGetLinks(StubActualNode* self, StubLinkList* linksOut)
    {
        int index = 0;
        // The link list sits at offset 8 of the node, the same offset the graph uses for its node
        // list. The copy follows the same guarded, append-only loop as StubGraphGetNodes.
        StubLinkList* linksIn = (StubLinkList*) ((byte*) self + 8);
        if (0 < StubLinkListCount(linksIn))
        {
            do
            {
                StubLinkListAdd(linksOut, StubLinkListGet(linksIn, index));
                index += 1;
            }
            while (index < StubLinkListCount(linksIn));
        }
    }

    internal static unsafe void StubNodeClearLinks(StubActualNode* self)
    {
        // Empties the offset-8 link list that StubNodeGetLinks reads, passing a fixed second
        // argument of 0.
        StubLinkListEmpty(((StubLinkList*) ((byte*) self + 8)), 0);
    }

    internal static unsafe float StubNodeGetX(StubActualNode* self)
    {
        // X is the float at offset 20 and Y the float at 24 (0x18), so the two coordinates sit
        // next to each other.
        return *((float*) ((byte*) self + 20));
    }

    internal static unsafe float StubNodeGetY(StubActualNode* self)
    {
        return *((float*) ((byte*) self + 0x18));
    }

    /// <summary>
    /// Writes the same offset-20 slot that StubNodeGetX reads, so a set followed by a get returns x
    /// unchanged.
    /// </summary>
    internal static unsafe void StubNodeSetX(StubActualNode* self, float x)
    {
        *((float*) ((byte*) self + 20)) = x;
    }

    /// <summary>
    /// Writes the offset-24 slot that StubNodeGetY reads.
    /// </summary>
    internal static unsafe void StubNodeSetY(StubActualNode* self, float y)
    {
        *((float*) ((byte*) self + 0x18)) = y;
    }

    internal static unsafe void StubNodeSetFriendlyName(StubActualNode* self, FString* friendlyName)
    {
        // The friendly name string starts at 28 (0x1c) and the group name at 40, so the friendly
        // name takes the 12 bytes between them.
        AssignString(((FString*) ((byte*) self + 0x1c)), friendlyName);
    }

    internal static unsafe void StubNodeSetGroupName(StubActualNode* self, FString* groupName)
    {
        // The group name FString at offset 40 is filled through AssignString, the same way as the
        // friendly name.
        AssignString(((FString*) ((byte*) self + 40)), groupName);
    }

    internal static unsafe UObject* StubNodeGetObject(StubActualNode* self)
    {
        return *((UObject**) ((byte*) self + 4));
    }

    internal static unsafe INTGraphEditor_Node_Interface* StubLinkGetTarget(StubActualLink* self)
    {
        // The link target pointer is at offset 8, and StubLinkSetTarget writes the same slot.
        return *((INTGraphEditor_Node_Interface**) ((byte*) self + 8));
    }

    internal static unsafe void StubLinkSetTarget(StubActualLink* self, INTGraphEditor_Node_Interface* target)
    {
        *((INTGraphEditor_Node_Interface**) ((byte*) self + 8)) = target;
    }

    internal static unsafe void StubLinkSetFriendlyName(StubActualLink* self, FString* friendlyName)
    {
        // The link friendly name sits at 24 (0x18), not at the node's 28, because the link layout
        // is different.
        AssignString(((FString*) ((byte*) self + 0x18)), friendlyName);
    }

    internal static unsafe UObject* StubLinkGetObject(StubActualLink* self)
    {
        // Like graphs and nodes, links keep their object pointer at offset 4.
        return *((UObject**) ((byte*) self + 4));
    }

    internal static void _RegisterNativeUnitTest_NTGraphEditor_Editor_Tests()
    {
    }

    internal static unsafe void DestroyDuplicateGraphObjectsTest(NTGraphEditor_Editor_Tests.TestNTGraphEditor_Editor_TestFixtureDuplicateGraphObjects* self)
    {
        // Each test object is destroyed by casting it to UnitTest.Test and calling DestroyTest.
        // Its matching Helper type is destroyed through its fixture base, graph, link or node, by
        // the method after it.
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyDuplicateGraphObjectsTestHelper(NTGraphEditor_Editor_Tests.NTGraphEditor_Editor_TestFixtureDuplicateGraphObjectsHelper* self)
    {
        // Helpers are torn down through their fixture type rather than UnitTest.Test, so the
        // fixture's own destroy helper runs.
        DestroyEditorTestFixture((NTGraphEditor_Editor_TestFixture*) self);
    }

    internal static void _RegisterNativeUnitTest_NTGraphEditor_Graph_Tests()
    {
    }

    internal static unsafe void DestroyGraphNameTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureName_MatchesActualGraphName* self)
    {
        // Same pairing for the graph tests: the test goes to DestroyTest and its helper to
        // DestroyGraphTestFixture.
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphNameTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureName_MatchesActualGraphNameHelper* self)
    {
        // Every graph test helper uses DestroyGraphTestFixture, whatever graph behavior its test
        // checks.
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphActualInterfaceTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureActualGraphInterface_MatchesArgumentPassedToConstructor* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphActualInterfaceTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureActualGraphInterface_MatchesArgumentPassedToConstructorHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphActualObjectTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureActualGraphObject_MatchesArgumentPassedToConstructor* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphActualObjectTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureActualGraphObject_MatchesArgumentPassedToConstructorHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphNodesPopulatedTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureNodes_PopulatedFromActualGraphInterfacesNodesCollection* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphNodesPopulatedTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureNodes_PopulatedFromActualGraphInterfacesNodesCollectionHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphDuplicateNodeTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureNodes_DuplicateNodeInSourceList_OnlyContainsDuplicatedNodeOnce* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphDuplicateNodeTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureNodes_DuplicateNodeInSourceList_OnlyContainsDuplicatedNodeOnceHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphConvertTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureConvert* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphConvertTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureConvertHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphRootNodeGetTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureRootNodeGet* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphRootNodeGetTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureRootNodeGetHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphRootNodeSetTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureRootNodeSet* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphRootNodeSetTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureRootNodeSetHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphAddLinkToListTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToLinksList* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphAddLinkToListTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToLinksListHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static unsafe void DestroyGraphAddLinkToSourceNodeTest(NTGraphEditor_Graph_Tests.TestNTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToSourceNodesLinksList* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyGraphAddLinkToSourceNodeTestHelper(NTGraphEditor_Graph_Tests.NTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToSourceNodesLinksListHelper* self)
    {
        DestroyGraphTestFixture((NTGraphEditor_Graph_TestFixture*) self);
    }

    internal static void _RegisterNativeUnitTest_NTGraphEditor_Link_Tests()
    {
    }

    internal static unsafe void DestroyLinkSourceTest(NTGraphEditor_Link_Tests.TestNTGraphEditor_Link_TestFixtureSource_MatchesArgumentGivenInConstructor* self)
    {
        // Link tests follow the same pattern: DestroyTest for the test and DestroyLinkTestFixture
        // for its helper.
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyLinkSourceTestHelper(NTGraphEditor_Link_Tests.NTGraphEditor_Link_TestFixtureSource_MatchesArgumentGivenInConstructorHelper* self)
    {
        DestroyLinkTestFixture((NTGraphEditor_Link_TestFixture*) self);
    }

    internal static unsafe void DestroyLinkTargetTest(NTGraphEditor_Link_Tests.TestNTGraphEditor_Link_TestFixtureTarget_MatchesArgumentGivenInConstructor* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyLinkTargetTestHelper(NTGraphEditor_Link_Tests.NTGraphEditor_Link_TestFixtureTarget_MatchesArgumentGivenInConstructorHelper* self)
    {
        DestroyLinkTestFixture((NTGraphEditor_Link_TestFixture*) self);
    }

    internal static unsafe void DestroyLinkActualInterfaceTest(NTGraphEditor_Link_Tests.TestNTGraphEditor_Link_TestFixtureActualLinkInterface_MatchesArgumentGivenInConstructor* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyLinkActualInterfaceTestHelper(NTGraphEditor_Link_Tests.NTGraphEditor_Link_TestFixtureActualLinkInterface_MatchesArgumentGivenInConstructorHelper* self)
    {
        DestroyLinkTestFixture((NTGraphEditor_Link_TestFixture*) self);
    }

    internal static unsafe void DestroyLinkActualObjectTest(NTGraphEditor_Link_Tests.TestNTGraphEditor_Link_TestFixtureActualLinkObject_MatchesArgumentGivenInConstructor* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyLinkActualObjectTestHelper(NTGraphEditor_Link_Tests.NTGraphEditor_Link_TestFixtureActualLinkObject_MatchesArgumentGivenInConstructorHelper* self)
    {
        DestroyLinkTestFixture((NTGraphEditor_Link_TestFixture*) self);
    }

    internal static unsafe void DestroyLinkEqualsTest(NTGraphEditor_Link_Tests.TestNTGraphEditor_Link_TestFixtureEquals* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyLinkEqualsTestHelper(NTGraphEditor_Link_Tests.NTGraphEditor_Link_TestFixtureEqualsHelper* self)
    {
        DestroyLinkTestFixture((NTGraphEditor_Link_TestFixture*) self);
    }

    internal static void _RegisterNativeUnitTest_NTGraphEditor_Node_Tests()
    {
    }

    internal static unsafe void DestroyNodeFriendlyNameGetterTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureFriendlyName_GetterReturnsActualObjectFriendlyName* self)
    {
        // Node tests pair DestroyTest with DestroyNodeTestFixture in the same way.
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeFriendlyNameGetterTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureFriendlyName_GetterReturnsActualObjectFriendlyNameHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeFriendlyNameSetterTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureFriendlyName_SetterSetsActualObjectFriendlyName* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeFriendlyNameSetterTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureFriendlyName_SetterSetsActualObjectFriendlyNameHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static void InitNodeTestsFlag()
    {
        // Sets the shared NodeTestsFlag field. Calling it more than once leaves the field true.
        NodeTestsFlag = true;
    }

    internal static unsafe void DestroyNodeFriendlyNameChangedTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureFriendlyName_SetterFiresFriendlyNameChangedAction* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeFriendlyNameChangedTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureFriendlyName_SetterFiresFriendlyNameChangedActionHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeGroupNameGetterTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureGroupName_GetterReturnsActualObjectGroupName* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeGroupNameGetterTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureGroupName_GetterReturnsActualObjectGroupNameHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeGroupNameSetterTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureGroupName_SetterSetsActualObjectGroupName* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeGroupNameSetterTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureGroupName_SetterSetsActualObjectGroupNameHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeEqualsTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureEquals* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeEqualsTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureEqualsHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeLinksTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureLinks* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeLinksTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureLinksHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeFindDescendantsTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureFindDescendants* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeFindDescendantsTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureFindDescendantsHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeXTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureX_GetsAndSetsAcualNodeX* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeXTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureX_GetsAndSetsAcualNodeXHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe void DestroyNodeYTest(NTGraphEditor_Node_Tests.TestNTGraphEditor_Node_TestFixtureY_GetsAndSetsAcualNodeX* self)
    {
        DestroyTest((UnitTest.Test*) self);
    }

    internal static unsafe void DestroyNodeYTestHelper(NTGraphEditor_Node_Tests.NTGraphEditor_Node_TestFixtureY_GetsAndSetsAcualNodeXHelper* self)
    {
        DestroyNodeTestFixture((NTGraphEditor_Node_TestFixture*) self);
    }

    internal static unsafe uint InitMassiveLodsPage(NTMassiveLodsPage* self, WxNTMassiveLodsPageHost* InParentHost, HWND__* InParentWindowHandle)
    {
        // The managed page root slot sits at offset 4 of the native page. Every later page method
        // reads this same slot as a MassiveLodsPageHandle.
        msclr.MassiveLodsPageRoot* massiveLodsPagePtr = (msclr.MassiveLodsPageRoot*) ((byte*) self + 4);
        // The managed wrapper is stored in the slot before Init runs, so that init code calling
        // back into the page through self can already reach it.
        SetMassiveLodsPageRoot(massiveLodsPagePtr, new MNTMassiveLodsPage(self));
        // The page is fetched back through the slot instead of through a local variable, and the
        // uint from its own InitMassiveLodsPage is returned to the caller.
        return GetMassiveLodsPage((MassiveLodsPageHandle*) massiveLodsPagePtr).InitMassiveLodsPage(InParentHost, InParentWindowHandle);
    }

    internal static unsafe void ShowMassiveLodsPage(NTMassiveLodsPage* self, uint bShow)
    {
        // 5 and 0 are the Win32 ShowWindow commands SW_SHOW and SW_HIDE. Any nonzero bShow shows
        // the window.
        int nCmdShow = bShow != 0 ? 5 : 0;
        // There is no null check here, so InitMassiveLodsPage must have filled the slot before
        // this runs.
        ShowWindow(GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).GetWindowHandle(), nCmdShow);
    }

    internal static unsafe void RefreshMassiveLodsPage(NTMassiveLodsPage* self)
    {
        // Refresh is the lighter update; RefreshAll is also used after a map load in
        // OnMassiveLodsPageCallback.
        GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).Refresh();
    }

    internal static unsafe void RefreshAllMassiveLodsPage(NTMassiveLodsPage* self)
    {
        GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).RefreshAll();
    }

    internal static unsafe void ResizeMassiveLodsPage(NTMassiveLodsPage* self, HWND__* hWndParent, int x, int y, int Width, int Height)
    {
        // The parent handle and rectangle are passed on unchanged; no bounds or size checks happen
        // here.
        GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).Resize(hWndParent, x, y, Width, Height);
    }

    internal static unsafe void FocusMassiveLodsPage(NTMassiveLodsPage* self)
    {
        // Unlike Show, Refresh and Resize, this checks that the slot holds a page before using it,
        // so it is safe to call before init.
        if (GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)) != null)
        {
            GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).SetFocus();
            // The page is refreshed right after it gets focus, so it shows current data when the
            // user reaches it.
            GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).Refresh();
        }
    }

    internal static unsafe void OnMassiveLodsPageCallback(NTMassiveLodsPage* self, ECallbackEventType Event)
    {
        if (GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)) != null)
        {
            // The cast throws if the root visual is not a FrameworkElement, since IsEnabled is set
            // through that type.
            FrameworkElement rootVisual = (FrameworkElement)GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).GetRootVisual();
            if (Event == ECallbackEventType.CALLBACK_PreLoadMap)
            {
                // The page is disabled while a map loads, so the user cannot act on data that is
                // being replaced. The early return skips the post-load check.
                rootVisual.IsEnabled = false;
                return;
            }
            if (Event == ECallbackEventType.CALLBACK_PostLoadMap)
            {
                // After the load the page is enabled again and fully refreshed. Events other than
                // pre-load and post-load change nothing.
                rootVisual.IsEnabled = true;
                GetMassiveLodsPage((MassiveLodsPageHandle*) ((byte*) self + 4)).RefreshAll();
            }
        }
    }

    internal static uint MineCurrentWorldSoundBanks()
    {
        // A new Miner and default MineOptions are created on each call, so no mining settings
        // carry over from one call to the next.
        JalraRia.QuariTo.SoundBankMiner.Miner miner = new JalraRia.QuariTo.SoundBankMiner.Miner();
        JalraRia.SybeRel.SoundBankMiner.Model.MineOptions options = new JalraRia.SybeRel.SoundBankMiner.Model.MineOptions();
        miner.MineCurrentWorld(options);
        // Returns 1 whenever MineCurrentWorld returns normally; an exception from it passes out
        // instead.
        return 1;
    }

    internal static void ShowSoundBankMiner()
    {
        // The main window receives a fresh Miner together with an UnrealEdProxy, which
        // MainWindowBootstrap.Show takes as its second argument.
        MainWindowBootstrap.Show(new JalraRia.QuariTo.SoundBankMiner.Miner(), new JalraRia.QuariTo.SoundBankMiner.UnrealEdProxy());
    }

    internal static void ShutdownSoundBankMiner()
    {
        // Shuts the window down through the same MainWindowBootstrap that ShowSoundBankMiner used.
        MainWindowBootstrap.Shutdown();
    }

    internal static unsafe void* DeleteExportHandle(ExportHandle* self, uint flags)
    {
        // This follows the same rule as DeleteSelectionElement: the releasable part is always
        // destroyed, and the memory is freed only when bit 0 of flags is set.
        DestroyReleasable(((ReleasableBase*) self));
        if ((flags & 1) != 0)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void DestroyExportHandle(ExportHandle* self)
    {
        // Same teardown as DeleteExportHandle, but without freeing memory, for handles whose
        // storage belongs to someone else.
        DestroyReleasable((ReleasableBase*) self);
    }

    internal static unsafe void DestroyReleasableHandle(ReleasableHandle* self)
    {
        // Releasable handles and references share the ReleasableBase teardown with export handles.
        DestroyReleasable((ReleasableBase*) self);
    }

    internal static unsafe void DestroyReleasableReference(ReleasableReference* self)
    {
        DestroyReleasable((ReleasableBase*) self);
    }

    internal static unsafe void* DeleteResourceHandle(ResourceHandle* self, uint flags)
    {
        // The resource base is destroyed first, and the block is freed only when bit 0 of flags is
        // set. Freeing before destroying would run teardown on released memory.
        DestroyReleasableResource(((ReleasableResourceBase*) self));
        if ((flags & 1) != 0)
        {
            delete(self);
        }
        return self;
    }

    internal static unsafe void DestroyResourceHandle(ResourceHandle* self)
    {
        // The non-deleting forms for resource handles, references and pointers all use
        // DestroyReleasableResource and never free memory.
        DestroyReleasableResource((ReleasableResourceBase*) self);
    }

    internal static unsafe void DestroyResourceReference(ResourceReference* self)
    {
        DestroyReleasableResource((ReleasableResourceBase*) self);
    }

    internal static unsafe void DestroyResourcePointer(ResourcePointer* self)
    {
        DestroyReleasableResource((ReleasableResourceBase*) self);
    }

    internal static unsafe msclr.MassiveLodsPageRoot* InitMassiveLodsPageRoot(msclr.MassiveLodsPageRoot* self, MNTMassiveLodsPage page)
    {
        // The GCHandle keeps the managed page alive while native memory holds it, because the
        // collector cannot see native pointers. Its IntPtr is written into the first pointer-sized
        // slot of self. The handle stays allocated until someone frees it explicitly.
        GCHandle handle = GCHandle.Alloc(page);
        *(void**) self = GCHandle.ToIntPtr(handle).ToPointer();
        return self;
    }

    internal static unsafe msclr.MassiveLodsPageRoot* AssignMassiveLodsPageRoot(msclr.MassiveLodsPageRoot* self, MNTMassiveLodsPage page)
    {
        // Assignment swaps in a new page through SetMassiveLodsPageRoot and returns self, in the
        // same way InitMassiveLodsPage sets the slot.
        return SetMassiveLodsPageRoot(self, page);
    }

    internal static unsafe MNTMassiveLodsPage MassiveLodsPageRootArrow(msclr.MassiveLodsPageRoot* self)
    {
        // Reads the same handle slot as MassiveLodsPageRootValue; the two give the same page.
        return GetMassiveLodsPage((MassiveLodsPageHandle*) self);
    }

    internal static unsafe MNTMassiveLodsPage MassiveLodsPageRootValue(msclr.MassiveLodsPageRoot* self)
    {
        // Identical to MassiveLodsPageRootArrow; both read the page stored behind the root slot
        // through GetMassiveLodsPage.
        return GetMassiveLodsPage((MassiveLodsPageHandle*) self);
    }
}
