/*
 * Drives Module1's native-style helpers through raw pointers: gcroot wrappers holding a managed
 * object, auto-handles that dispose what they replace, deleting destructors steered by a flag, a
 * leaderboard copy assignment, and static constant initialisers. Memory comes from Module1.@new,
 * and Engine tracks whether a block is still allocated, so the tests can check frees directly.
 */
using System;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// Module1's handle helpers, native teardown and constants, called as the host's native side
    /// calls them.
    /// </summary>
    public unsafe class HostHandlesTests
    {
        [Fact]
        public void GcrootHoldsItsObjectUntilDestructed()
        {
            // The block is raw memory, so Construct must run before any Get or Assign. A freshly
            // constructed root holds no object, hence the null.
            var root = (ConsolidateObjectsPanelRoot*)Module1.@new((uint)sizeof(ConsolidateObjectsPanelRoot));
            Module1.ConsolidateObjectsPanelRoot_Construct(root);
            Assert.Null(Module1.ConsolidateObjectsPanelRoot_Get(root));
            var panel = new MConsolidateObjectsPanel();
            Module1.ConsolidateObjectsPanelRoot_Assign(root, panel);
            Assert.Same(panel, Module1.ConsolidateObjectsPanelRoot_Get(root));
            Assert.Same(panel, Module1.ConsolidateObjectsPanelRoot_Deref(root));
            // Destruct clears the handle field. After that, Get throws InvalidOperationException
            // instead of returning null, which separates a destroyed root from an empty one.
            Module1.ConsolidateObjectsPanelRoot_Destruct(root);
            Assert.True(root->_handle == null);
            Assert.Throws<InvalidOperationException>(() => Module1.ConsolidateObjectsPanelRoot_Get(root));
        }

        [Fact]
        public void AutoHandleDisposesWhatItLetsGoOnce()
        {
            msclr.LightingToolsWindowHandle handle = default(msclr.LightingToolsWindowHandle);
            Engine.ConstructRoot(&handle.m_handle._handle);
            var first = new MLightingToolsWindow();
            var second = new MLightingToolsWindow();
            // Assign returns the handle's own address, the way an assignment operator returns its
            // left side.
            Assert.True(Module1.LightingToolsWindowHandle_Assign(&handle, first) == &handle);
            // Resetting to the object already held must not dispose it, so first has still
            // received nothing.
            Module1.LightingToolsWindowHandle_Reset(&handle, first);
            Assert.Empty(first.Received);

            // Assigning a different object disposes the old one, exactly once.
            Module1.LightingToolsWindowHandle_Assign(&handle, second);
            Assert.Equal(new[] { "Dispose" }, first.Received);
            Assert.Same(second, Module1.LightingToolsWindowRoot_Get(&handle.m_handle));

            Module1.LightingToolsWindowHandle_Reset(&handle, null);
            // The second Reset to null finds nothing held, so second is disposed only once across
            // both calls.
            Module1.LightingToolsWindowHandle_Reset(&handle, null);
            Assert.Equal(new[] { "Dispose" }, second.Received);
            Assert.Null(Module1.LightingToolsWindowRoot_Get(&handle.m_handle));
            // The handle is a local, so only its inner root needs destructing; there is no block
            // to free.
            Module1.LightingToolsWindowRoot_Destruct(&handle.m_handle);
        }

        [Fact]
        public void DeletingDestructorsReleaseAndFreeOnlyWhenAsked()
        {
            var held = (NativeObject*)Module1.@new(8u);
            var export = (ExportHandle*)Module1.@new((uint)sizeof(ExportHandle));
            export->Base.Object = held;
            // With flag 0, the destructor releases the held object and clears the pointer. It
            // leaves the block allocated and returns the same pointer.
            Assert.True(Module1.DeleteExportHandle(export, 0u) == export);
            Assert.True(export->Base.Object == null);
            Assert.True(Engine.IsAllocated(export));
            // With flag 1, the same call also frees the block.
            Module1.DeleteExportHandle(export, 1u);
            Assert.False(Engine.IsAllocated(export));

            var resource = (ResourceHandle*)Module1.@new((uint)sizeof(ResourceHandle));
            resource->Base.Resource = held;
            // Flag 3 frees the block as well. The test then frees held itself once both handles
            // have let go of it.
            Module1.DeleteResourceHandle(resource, 3u);
            Assert.False(Engine.IsAllocated(resource));
            Module1.delete(held);

            var element = (ObjectSelectionSet.FElement*)Module1.@new((uint)sizeof(ObjectSelectionSet.FElement));
            // Adding two pointer-sized slots makes the element's array non-empty before teardown.
            TArray.Add(&element->Selection.Objects, 2, sizeof(UObject*));
            // Flag 0 empties the element's object array but does not free the element.
            Module1.DeleteSelectionElement(element, 0u);
            Assert.Equal(0, element->Selection.Objects.Num);
            Module1.DeleteSelectionElement(element, 1u);
            Assert.False(Engine.IsAllocated(element));
        }

        [Fact]
        public void LeaderboardResultCopiesItsValuesAndItsOwnEntries()
        {
            // Both results start zeroed. Raw writes then set source's bytes at offsets 0, 4 and
            // 16.
            FNTLeaderboardResult source = default(FNTLeaderboardResult), target = default(FNTLeaderboardResult);
            *(int*)&source = 7;
            *((byte*)&source + 4) = 1;
            *(int*)((byte*)&source + 16) = 300;
            // Add returns the index of the first new slot, so index + 1 addresses the second one.
            int index = TArray.Add(&source.Entries.Array, 2, sizeof(int));
            *(int*)TArray.GetData(&source.Entries.Array, index + 1) = 42;
            // Target starts with five entries, so the copy must replace its array rather than
            // append to it.
            TArray.Add(&target.Entries.Array, 5, sizeof(int));

            Assert.True(Module1.AssignLeaderboardResult(&target, &source) == &target);
            *(int*)TArray.GetData(&source.Entries.Array, 1) = 0;
            Assert.Equal(7, *(int*)&target);
            Assert.Equal(1, *((byte*)&target + 4));
            Assert.Equal(300, *(int*)((byte*)&target + 16));
            Assert.Equal(2, target.Entries.Array.Num);
            Assert.Equal(42, *(int*)TArray.GetData(&target.Entries.Array, 1));
        }

        [Fact]
        public void ConstantsKeepBothMeaningsOfTheSmallNumber()
        {
            // Each constant has its own initialiser, so every one of them runs before any value is
            // read.
            Module1.InitVectorSmallNumber();
            Module1.InitVectorTinySmallNumber();
            Module1.InitVectorKindaSmallNumber();
            Module1.InitVectorTinyThreshold();
            Module1.InitVectorNegateXyz();
            Module1.InitSdkVersion2_3_1_32();
            Module1.InitVersion2_3_1_32();
            // 1e-5 shows up under both VectorSmallNumber and VectorKindaSmallNumber, and 1e-8
            // under both VectorTinySmallNumber and VectorTinyThreshold. The test checks one lane
            // of each.
            Assert.Equal(1e-5f, Module1.VectorSmallNumber.W);
            Assert.Equal(1e-5f, Module1.VectorKindaSmallNumber.X);
            Assert.Equal(1e-8f, Module1.VectorTinySmallNumber.Y);
            Assert.Equal(1e-8f, Module1.VectorTinyThreshold.Z);
            Assert.Equal(new[] { -1f, -1f, -1f, 1f }, new[] { Module1.VectorNegateXyz.X, Module1.VectorNegateXyz.Y, Module1.VectorNegateXyz.Z, Module1.VectorNegateXyz.W });
            Assert.Equal(new Version(2, 3, 1, 32), Module1.SdkVersion2_3_1_32);
            // The SDK version and the plain version are set by separate initialisers but must come
            // out equal.
            Assert.Equal(Module1.SdkVersion2_3_1_32, Module1.Version2_3_1_32);
        }
    }
}
