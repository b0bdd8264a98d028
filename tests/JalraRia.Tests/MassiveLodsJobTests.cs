/*
 * Builds a small level through Engine and checks the massive-LOD page's rows against it. Each row
 * reads its name, tag, level and children from native components, and edits made through a row or
 * its model write back to them. The constructor unloads every level first, so each test starts
 * from the same Forest level: TreesLod parents Tree and Bush, and Rock has no parent. RefreshAll
 * rereads the levels after native changes.
 */
using System;
using System.Linq;
using JalraRia.QuariTo.MassiveLods;
using JalraRia.SybeRel.MassiveLods.ViewModel;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// The massive LODs page's view model over the real Manager, as MNTMassiveLodsPage joins them,
    /// on the host's levels: a massive LOD with two children, and a loose component. The page's
    /// dialogs are WPF message boxes, which Mono cannot show, so none is given.
    /// </summary>
    public unsafe class MassiveLodsJobTests
    {
        /// <summary>
        /// These are the native components the tests compare against or select. Bush is reached
        /// only through its row.
        /// </summary>
        readonly UPrimitiveComponent* m_lod;
        readonly UPrimitiveComponent* m_tree;
        readonly UPrimitiveComponent* m_rock;
        readonly MainControlViewModel m_page;

        public MassiveLodsJobTests()
        {
            // Tests share Engine's static state, so levels left over from an earlier test are
            // cleared first.
            Engine.UnloadLevels();
            ULevel* level = Engine.CreateWorld("Forest")->PersistentLevel;
            m_lod = Engine.AddPrimitiveComponent(level, "TreesLod", 0, 0, 0);
            // Marking TreesLod as a massive LOD is what gives it a row; Tree, Bush and Rock stay
            // plain components.
            m_lod->bMassiveLod = 1;
            m_lod->MassiveLodTag = new FName("Far");
            m_tree = Engine.AddPrimitiveComponent(level, "Tree", 3, 4, 0);
            Module1.SetMassiveLodParent(m_tree, m_lod);
            Module1.SetMassiveLodParent(Engine.AddPrimitiveComponent(level, "Bush", 0, 0, 2), m_lod);
            m_rock = Engine.AddPrimitiveComponent(level, "Rock", 1, 1, 1);
            m_page = new MainControlViewModel(new Manager(), null);
        }

        MassiveLodRow Row
        {
            // The row is read afresh on every use, so after RefreshAll it returns the new first
            // row.
            get { return m_page.MassiveLods[0]; }
        }

        [Fact]
        public void RowsListTheMassiveLodsWithTheirChildrenAndFollowNewOnes()
        {
            Assert.Equal("TreesLod", Row.NameColumn);
            Assert.Equal("Far", Row.TagColumn);
            Assert.Equal("Forest", Row.LevelColumn);
            Assert.Equal("Forest.TreesLod", Row.ToolTipText);
            Assert.Equal(2, Row.ChildCountColumn);
            Assert.Equal(new[] { "Tree", "Bush" }, Row.ChildComponents.Select(x => x.NameColumn));
            // Distances are measured from the LOD at the origin: Tree at (3,4,0) gives
            // sqrt(9+16)=5, and Bush at (0,0,2) gives 2.
            Assert.Equal(new[] { 5f, 2f }, Row.ChildComponents.Select(x => x.DistanceColumn));
            Assert.Equal("Forest", Row.ChildComponents[0].LevelColumn);

            // Bush is selected before the refresh to check that the selection survives RefreshAll.
            Row.ChildComponents[1].IsSelected = true;
            // ReedsLod sits in a new streaming level and has no children.
            UPrimitiveComponent* reeds = Engine.AddPrimitiveComponent(Engine.AddStreamingLevel("Lake"), "ReedsLod", 0, 0, 0);
            reeds->bMassiveLod = 1;
            m_page.RefreshAll();
            Assert.Equal(new[] { "Bush" }, Row.Selection.Select(x => x.NameColumn));
            Assert.Equal(new[] { "Forest", "Lake" }, m_page.MassiveLods.Select(x => x.LevelColumn));
            Assert.Equal(0, m_page.MassiveLods[1].ChildCountColumn);
        }

        [Fact]
        public void AfterAMapReloadTheRowsShowAndEditTheNewMapsComponents()
        {
            Engine.UnloadLevels();
            ULevel* level = Engine.CreateWorld("Forest")->PersistentLevel;
            UPrimitiveComponent* lod = Engine.AddPrimitiveComponent(level, "TreesLod", 0, 0, 0);
            lod->bMassiveLod = 1;
            lod->MassiveLodTag = new FName("New");
            Module1.SetMassiveLodParent(Engine.AddPrimitiveComponent(level, "Tree", 3, 4, 0), lod);
            // After the reload, the refresh must show the new TreesLod with its single child, not
            // the old one.
            m_page.RefreshAll();

            Assert.Equal(new object[] { "New", 1 }, new object[] { Row.TagColumn, Row.ChildCountColumn });
            Row.TagColumn = "Near";
            // The tag edit reaches only the new component; m_lod from the unloaded map keeps
            // "Far".
            Assert.Equal(new[] { "Near", "Far" }, new[] { lod->MassiveLodTag.ToString(), m_lod->MassiveLodTag.ToString() });
        }

        [Fact]
        public void SelectInEditorMakesTheComponentTheWholeSelection()
        {
            // Rock is already selected, so the command must replace the selection rather than add
            // to it.
            Engine.SelectedComponents.Add((IntPtr)m_rock);
            Row.ChildComponents[0].SelectInUnrealCommand.Execute(null);
            Assert.Equal(new[] { (IntPtr)m_tree }, Engine.SelectedComponents);

            Row.SelectInUnrealCommand.Execute(null);
            Assert.Equal(new[] { (IntPtr)m_lod }, Engine.SelectedComponents);
        }

        /// <summary>
        /// The row's command shows "There is no relevant selection in Unreal to add." when
        /// CanAddUnrealSelection is false, else adds and selects the new rows; Mono cannot compile
        /// it (it names a WPF type), so the model is driven and the page refreshed as the host does.
        /// </summary>
        [Fact]
        public void OnlyASelectionOfOtherComponentsCanBeAdded()
        {
            // Nothing is selected, so there is nothing to add.
            Assert.False(Row.MassiveLodModel.CanAddUnrealSelection);
            Engine.SelectedComponents.Add((IntPtr)m_lod);
            Engine.SelectedComponents.Add((IntPtr)m_tree);
            // Neither the LOD itself nor its existing child Tree counts as addable.
            Assert.False(Row.MassiveLodModel.CanAddUnrealSelection);

            Engine.SelectedComponents.Add((IntPtr)m_rock);
            // Rock is neither, so the selection becomes addable.
            Assert.True(Row.MassiveLodModel.CanAddUnrealSelection);
            Row.MassiveLodModel.AddUnrealSelection();
            // The model changes only the native parent; the rows change after the refresh.
            m_page.RefreshAll();

            Assert.Equal(new[] { "Tree", "Bush", "Rock" }, Row.ChildComponents.Select(x => x.NameColumn));
            Assert.True(Module1.GetMassiveLodParent(m_rock) == m_lod);
            // Rock is now a child, so the same selection has nothing left to add.
            Assert.False(Row.MassiveLodModel.CanAddUnrealSelection);
        }

        [Fact]
        public void RemoveSelectedDetachesTheChildrenAndRetagWritesTheTag()
        {
            Assert.False(Row.RemoveSelectedCommand.CanExecute(null));
            Row.ChildComponents[0].IsSelected = true;
            Assert.True(Row.RemoveSelectedCommand.CanExecute(null));
            Row.RemoveSelectedCommand.Execute(null);

            // Removing Tree updates the row at once, with no RefreshAll, and empties the
            // selection.
            Assert.Equal(new[] { "Bush" }, Row.ChildComponents.Select(x => x.NameColumn));
            Assert.Empty(Row.Selection);
            Assert.True(Module1.GetMassiveLodParent(m_tree) == null);

            Row.TagColumn = "Near";
            Assert.Equal("Near", m_lod->MassiveLodTag.ToString());
            // A fresh page over a new Manager also reads "Near", so the tag lives on the component
            // and not in the row.
            Assert.Equal("Near", new MainControlViewModel(new Manager(), null).MassiveLods[0].TagColumn);
        }
    }
}
