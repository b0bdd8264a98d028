// Stand-in of the native side's unit tests of the graph editor (not the host's code): the test
// and fixture types whose destructors the plug-in exports, the stub graph, nodes and links those
// tests build (read by the plug-in's Stub* functions at their 32-bit offsets, so opaque here), and
// the stub graph's node and link lists. The test objects hold nothing of their own, so their
// destructors have nothing to let go.

namespace UnitTest
{
    internal struct Test
    {
    }

    internal struct TestResults
    {
    }
}

internal struct NTGraphEditor_Editor_TestFixture
{
}

internal struct NTGraphEditor_Graph_TestFixture
{
}

internal struct NTGraphEditor_Link_TestFixture
{
}

internal struct NTGraphEditor_Node_TestFixture
{
}

namespace NTGraphEditor_Editor_Tests
{
    internal struct NTGraphEditor_Editor_TestFixtureDuplicateGraphObjectsHelper
    {
    }

    internal struct TestNTGraphEditor_Editor_TestFixtureDuplicateGraphObjects
    {
    }
}

namespace NTGraphEditor_Graph_Tests
{
    internal struct NTGraphEditor_Graph_TestFixtureActualGraphInterface_MatchesArgumentPassedToConstructorHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureActualGraphObject_MatchesArgumentPassedToConstructorHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToLinksListHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToSourceNodesLinksListHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureConvertHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureName_MatchesActualGraphNameHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureNodes_DuplicateNodeInSourceList_OnlyContainsDuplicatedNodeOnceHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureNodes_PopulatedFromActualGraphInterfacesNodesCollectionHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureRootNodeGetHelper
    {
    }

    internal struct NTGraphEditor_Graph_TestFixtureRootNodeSetHelper
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureActualGraphInterface_MatchesArgumentPassedToConstructor
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureActualGraphObject_MatchesArgumentPassedToConstructor
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToLinksList
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureAddLink_AddsLinkToSourceNodesLinksList
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureConvert
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureName_MatchesActualGraphName
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureNodes_DuplicateNodeInSourceList_OnlyContainsDuplicatedNodeOnce
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureNodes_PopulatedFromActualGraphInterfacesNodesCollection
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureRootNodeGet
    {
    }

    internal struct TestNTGraphEditor_Graph_TestFixtureRootNodeSet
    {
    }
}

namespace NTGraphEditor_Link_Tests
{
    internal struct NTGraphEditor_Link_TestFixtureActualLinkInterface_MatchesArgumentGivenInConstructorHelper
    {
    }

    internal struct NTGraphEditor_Link_TestFixtureActualLinkObject_MatchesArgumentGivenInConstructorHelper
    {
    }

    internal struct NTGraphEditor_Link_TestFixtureEqualsHelper
    {
    }

    internal struct NTGraphEditor_Link_TestFixtureSource_MatchesArgumentGivenInConstructorHelper
    {
    }

    internal struct NTGraphEditor_Link_TestFixtureTarget_MatchesArgumentGivenInConstructorHelper
    {
    }

    internal struct TestNTGraphEditor_Link_TestFixtureActualLinkInterface_MatchesArgumentGivenInConstructor
    {
    }

    internal struct TestNTGraphEditor_Link_TestFixtureActualLinkObject_MatchesArgumentGivenInConstructor
    {
    }

    internal struct TestNTGraphEditor_Link_TestFixtureEquals
    {
    }

    internal struct TestNTGraphEditor_Link_TestFixtureSource_MatchesArgumentGivenInConstructor
    {
    }

    internal struct TestNTGraphEditor_Link_TestFixtureTarget_MatchesArgumentGivenInConstructor
    {
    }
}

namespace NTGraphEditor_Node_Tests
{
    internal struct NTGraphEditor_Node_TestFixtureEqualsHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureFindDescendantsHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureFriendlyName_GetterReturnsActualObjectFriendlyNameHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureFriendlyName_SetterFiresFriendlyNameChangedActionHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureFriendlyName_SetterSetsActualObjectFriendlyNameHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureGroupName_GetterReturnsActualObjectGroupNameHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureGroupName_SetterSetsActualObjectGroupNameHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureLinksHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureX_GetsAndSetsAcualNodeXHelper
    {
    }

    internal struct NTGraphEditor_Node_TestFixtureY_GetsAndSetsAcualNodeXHelper
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureEquals
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureFindDescendants
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureFriendlyName_GetterReturnsActualObjectFriendlyName
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureFriendlyName_SetterFiresFriendlyNameChangedAction
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureFriendlyName_SetterSetsActualObjectFriendlyName
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureGroupName_GetterReturnsActualObjectGroupName
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureGroupName_SetterSetsActualObjectGroupName
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureLinks
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureX_GetsAndSetsAcualNodeX
    {
    }

    internal struct TestNTGraphEditor_Node_TestFixtureY_GetsAndSetsAcualNodeX
    {
    }
}
internal struct StubActualGraph
{
}

internal struct StubActualNode
{
}

internal struct StubActualLink
{
}

/// <summary>A TArray of INTGraphEditor_Node_Interface*.</summary>
internal struct StubNodeList
{
    public TArray Array;
}

/// <summary>A TArray of INTGraphEditor_Link_Interface*.</summary>
internal struct StubLinkList
{
    public TArray Array;
}

internal struct FArchive
{
}

unsafe internal partial class Module1
{
    internal static unsafe void DestroyTest(UnitTest.Test* test)
    {
    }

    internal static unsafe void DestroyEditorTestFixture(NTGraphEditor_Editor_TestFixture* fixture)
    {
    }

    internal static unsafe void DestroyGraphTestFixture(NTGraphEditor_Graph_TestFixture* fixture)
    {
    }

    internal static unsafe void DestroyLinkTestFixture(NTGraphEditor_Link_TestFixture* fixture)
    {
    }

    internal static unsafe void DestroyNodeTestFixture(NTGraphEditor_Node_TestFixture* fixture)
    {
    }

    internal static unsafe int StubNodeListCount(StubNodeList* list)
    {
        return list->Array.Num;
    }

    internal static unsafe void StubNodeListAdd(StubNodeList* list, INTGraphEditor_Node_Interface* node)
    {
        int index = TArray.Add(&list->Array, 1, sizeof(INTGraphEditor_Node_Interface*));
        *(INTGraphEditor_Node_Interface**)TArray.GetData(&list->Array, index) = node;
    }

    internal static unsafe INTGraphEditor_Node_Interface* StubNodeListGet(StubNodeList* list, int index)
    {
        return *(INTGraphEditor_Node_Interface**)TArray.GetData(&list->Array, index);
    }

    /// <summary>Removes every node; the slack the caller asks to keep is the host's concern.</summary>
    internal static unsafe void StubNodeListEmpty(StubNodeList* list, int slack)
    {
        TArray.Remove(&list->Array, 0, list->Array.Num);
    }

    internal static unsafe int StubLinkListCount(StubLinkList* list)
    {
        return list->Array.Num;
    }

    internal static unsafe void StubLinkListAdd(StubLinkList* list, INTGraphEditor_Link_Interface* link)
    {
        int index = TArray.Add(&list->Array, 1, sizeof(INTGraphEditor_Link_Interface*));
        *(INTGraphEditor_Link_Interface**)TArray.GetData(&list->Array, index) = link;
    }

    internal static unsafe INTGraphEditor_Link_Interface* StubLinkListGet(StubLinkList* list, int index)
    {
        return *(INTGraphEditor_Link_Interface**)TArray.GetData(&list->Array, index);
    }

    /// <summary>
    /// Like StubNodeListEmpty, this ignores slack and only removes every link, so the count drops
    /// to zero.
    /// </summary>
    internal static unsafe void StubLinkListEmpty(StubLinkList* list, int slack)
    {
        TArray.Remove(&list->Array, 0, list->Array.Num);
    }
}
